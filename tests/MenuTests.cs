/*
 * Checks the main menu scene and the objects set up at start: the snapping of the idle sprites,
 * the sword's timing, the log file, cursor handling, quitting and the dropdown sample. Every test
 * begins in MainMenu, in a fresh data folder.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void IdleObjectsLandOnWholeCellsAndTheCursorShows()
    {
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        GameObject[] idles = new[] { "Idle1", "Idle2", "Idle3" }.Select(Get).ToArray();
        // 0.5, 0.5 is off the grid, so after one frame each idle object must sit on whole numbers
        // from -10 to 9.
        foreach (GameObject idle in idles) idle.transform.position = new Vector3(0.5f, 0.5f);
        // The cursor is hidden first so the assert shows that one frame turns it back on.
        Cursor.visible = false;
        Run("frames 1");
        foreach (GameObject idle in idles)
        {
            Vector3 p = idle.transform.position;
            Assert.True(p.x == (int)p.x && p.y == (int)p.y && p.x >= -10 && p.x <= 9 && p.y >= -10 && p.y <= 9, p.ToString());
        }
        Assert.True(Cursor.visible);
    }

    [Fact]
    public void TheSwordWindsEveryTwoToFiveSeconds()
    {
        Run("frames 300");
        // Prepending 0 makes the first gap run from the start. Every gap must lie between 2 and 5
        // seconds, with a little slack for frame rounding.
        float[] times = Get<Animator>("Sword").triggers.Where(t => t.name == "wind").Select(t => t.time).Prepend(0f).ToArray();
        Assert.True(times.Length > 1);
        Assert.All(times.Zip(times.Skip(1), (a, b) => b - a), gap => Assert.InRange(gap, 1.98f, 5.04f));
    }

    [Fact]
    public void TheLogFileHoldsThisRunOnlyAndOneConsoleManagerStays()
    {
        string log = Path.Combine(dataPath, "log.txt");
        Run("frames 1");
        // Reset followed by Start gives a second run in the same folder. The log is rewritten in
        // between, so the new run must drop that text.
        Engine.Reset();
        File.WriteAllText(log, "earlier run");
        Program.Start();
        Run("frames 1", "focus true");
        Host();
        // Only one ConsoleManager may exist after the restart and the move to the lobby.
        Assert.Single(Program.Find("ConsoleManager"));
        // FileShare.ReadWrite allows reading even if the program still has the file open for
        // writing.
        using var reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
        string text = reader.ReadToEnd();
        Assert.DoesNotContain("earlier run", text);
        Assert.Matches(@"\d+:\d+:\d+ \[Log\] Application is focussed", text);
        Assert.Contains("[Exception] DirectoryNotFoundException", text);
    }

    [Fact]
    public void QuitEndsTheRunAndFocusConfinesTheCursor()
    {
        Run("focus true");
        // Focus confines the cursor, and losing focus frees it again.
        Assert.Equal(CursorLockMode.Confined, Cursor.lockState);
        Run("focus false");
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Run("call NetworkManager CustomNetworkManager.QuitGame");
        Assert.True(Application.QuitRequested);
    }

    [Fact]
    public void TheDropdownSampleWritesBothValuesOrTheError()
    {
        Run("set DropdownSample/Dropdown TMP_Dropdown.value 2", "set DropdownSample/DropdownWithPlaceholder TMP_Dropdown.value 1",
            "call DropdownSample DropdownSample.OnButtonClick");
        Assert.Equal("Selected values:\n2 - 1", Get<TextMeshProUGUI>("DropdownSample/Text").text);
        // A value of -1 means nothing is chosen on the placeholder dropdown, which must give the
        // error text instead.
        Run("set DropdownSample/DropdownWithPlaceholder TMP_Dropdown.value -1", "call DropdownSample DropdownSample.OnButtonClick");
        Assert.Equal("Error: Please make a selection", Get<TextMeshProUGUI>("DropdownSample/Text").text);
    }
}
