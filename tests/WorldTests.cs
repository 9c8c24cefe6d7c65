/*
 * Checks how worlds are made and read. The lobby buttons save their settings, and StartGame fills
 * a load bar before the scene change. A seed must always yield the same 400 by 400 map, painted,
 * baked and peopled. A saved world must load as written, and a chosen world with no file must be
 * made again. A baker with no surface only logs an error. Worlds are stored one row per line, with
 * cells split by commas, and each cell is a number that picks a tilemap.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NavMeshPlus.Components;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using Xunit;

public class WorldTests : GameTest
{
    string WorldFile(string name) => Path.Combine(dataPath, "Worlds", name + ".world");

    /// <summary>
    /// Writes the four PlayerPrefs keys before hosting. Loading "true" asks for the named world to
    /// be read instead of made.
    /// </summary>
    static void Settings(string size, string name, string seed, string loading = "false")
    {
        PlayerPrefs.SetString("MapSize", size);
        PlayerPrefs.SetString("MapName", name);
        PlayerPrefs.SetString("MapSeed", seed);
        PlayerPrefs.SetString("Loading", loading);
    }

    [Fact]
    public void SettingsAreStoredOnTheirButtons()
    {
        Host();
        // The lobby fills the seed box with a number from 0 to 9999.
        Assert.InRange(int.Parse(Get<TMP_InputField>("LobbyController/Seed").text), 0, 9999);
        Run("set LobbyController/Size TMP_InputField.text 450", "call LobbyController WorldSettingManager.ObtenerTextoBotonSize",
            "set LobbyController/Name TMP_InputField.text Isla", "call LobbyController WorldSettingManager.ObtenerTextoBotonName",
            "set LobbyController/Seed TMP_InputField.text 42", "call LobbyController WorldSettingManager.ObtenerTextoBotonSeed");
        // PlayerPrefs.txt holds key=value lines, and Subset only needs these three to be among
        // them.
        string[] saved = File.ReadAllLines(Path.Combine(dataPath, "PlayerPrefs.txt"));
        Assert.Subset(saved.ToHashSet(), new HashSet<string> { "MapSize=450", "MapName=Isla", "MapSeed=42" });
    }

    [Fact]
    public void StartGameFillsTheLoadBarOverOneSecondThenOpensGame()
    {
        Host();
        Run("call NetworkManager CustomNetworkManager.StartGame Game");
        // StartGame shows the LoadPanel at once and changes the scene later.
        Assert.True(Get("Canvas/LoadPanel").activeSelf);
        Slider slider = Get<Slider>("LoadSlider");
        Run("frames 25");
        // After 25 frames, halfway, the bar must be near 0.5.
        Assert.InRange(slider.value, 0.45f, 0.55f);
        int frames = 25;
        // Frames are stepped one at a time to find when Game becomes active. It must take 49 to 51
        // frames, and the bar must then be full.
        while (SceneManager.GetActiveScene().name != "Game" && frames < 60)
        {
            Run("frames 1");
            frames++;
        }
        Assert.InRange(frames, 49, 51);
        Assert.Equal(1f, slider.value);
    }

    [Fact]
    public void ASeedMakesTheSameWorldOfAtLeast400AndItIsPaintedBakedAndPeopled()
    {
        // Size 100 still yields 400 rows of 400 cells, which is the least size allowed.
        Settings("100", "a", "7");
        Host();
        EnterGame();
        string[][] rows = File.ReadAllText(WorldFile("a")).Split('\n').Select(r => r.Split(',')).ToArray();
        Assert.Equal(400, rows.Length);
        Assert.All(rows, r => Assert.Equal(400, r.Length));
        // The map must hold more than one distinct cell value, so it is not uniform.
        Assert.True(rows.SelectMany(r => r).Distinct().Count() > 1);
        // The cell value indexes this array: 0 and 1 both mean WaterMap, 2 means PlainMap, and so
        // on up to 6, SwampMap. Each cell i, j must have a tile on its map.
        Tilemap[] maps = new[] { "WaterMap", "WaterMap", "PlainMap", "DesertMap", "SnowMap", "DarkPlainsMap", "SwampMap" }.Select(m => Get<Tilemap>("Grid/" + m)).ToArray();
        for (int i = 0; i < 400; i++)
            for (int j = 0; j < 400; j++)
                Assert.True(maps[int.Parse(rows[i][j])].HasTile(new Vector3Int(i, j, 0)));
        Assert.True(NavMesh.SamplePosition(new Vector3(200.3f, 200.3f), out NavMeshHit hit, 1f, NavMesh.AllAreas));
        // A point near 200, 200 must snap to the cell centre 200.5, 200.5, which shows the nav
        // mesh was baked over the painted cells.
        Assert.Equal(new Vector3(200.5f, 200.5f), hit.position);
        foreach (GameObject npc in Program.Find("RhinoBeetle(Clone)").Concat(Program.Find("Frog(Clone)")))
            Assert.Contains(maps.Skip(2), m => m.HasTile(m.WorldToCell(npc.transform.position)));
        int bugs = Program.Find("RhinoBeetle(Clone)").Count;
        Run("call SpawnManager SpawnManager.SpawnObjects");
        // Calling SpawnObjects again must add between half and twice the first count of beetles.
        Assert.InRange(Program.Find("RhinoBeetle(Clone)").Count - bugs, bugs / 2, bugs * 2);
        string decoration = Decoration();

        string first = File.ReadAllText(WorldFile("a"));
        Program.Start();
        Settings("100", "b", "7");
        Host();
        EnterGame();
        // A restart with another name but the same seed must write exactly the same file text.
        Assert.Equal(first, File.ReadAllText(WorldFile("b")));

        Program.Start();
        Settings("100", "a", "7", "true");
        Host();
        EnterGame();
        // With Loading "true", world a is read back, and its decoration must match the decoration
        // from the first run.
        Assert.Equal(decoration, Decoration());
    }

    /// <summary>
    /// Joins the tile names of the three decoration maps over all 400 by 400 cells into one string,
    /// with empty cells as null. Index c gives cell c / 400, c % 400, so c = 401 is cell 1, 1.
    /// </summary>
    static string Decoration() => string.Join(",", new[] { "Nature", "NatureNotCollider", "NatureNotColliderUp" }.Select(m => Get<Tilemap>("Grid/" + m))
        .SelectMany(m => Enumerable.Range(0, 400 * 400).Select(c => m.GetTile(new Vector3Int(c / 400, c % 400, 0))?.name)));

    [Fact]
    public void AChosenSavedWorldLoadsUnchanged()
    {
        Directory.CreateDirectory(Path.Combine(dataPath, "Worlds"));
        // Rows 0 to 199 are all 2 and rows 200 to 399 are all 6. The row is the x index, as in the
        // seed test, so x 10 lands on PlainMap and x 300 on SwampMap.
        string map = string.Join("\n", Enumerable.Range(0, 400).Select(i => string.Join(",", Enumerable.Repeat(i < 200 ? "2" : "6", 400))));
        File.WriteAllText(WorldFile("Isla"), map);
        Host();
        // The lobby lists the saved world as a button object named after it.
        Assert.Equal("Isla", Get<TextMeshProUGUI>("Isla/Text").text);
        // 52 frames cover the one-second load bar.
        Run("call Isla WorldReaderButton.SelectWorld true", "call NetworkManager CustomNetworkManager.StartGame Game", "frames 52");

        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        Assert.Equal(map, File.ReadAllText(WorldFile("Isla")));
        // The file must be left as written, and no other world file may be made.
        Assert.Single(Directory.GetFiles(Path.Combine(dataPath, "Worlds")));
        Assert.True(Get<Tilemap>("Grid/PlainMap").HasTile(new Vector3Int(10, 300, 0)));
        Assert.True(Get<Tilemap>("Grid/SwampMap").HasTile(new Vector3Int(300, 10, 0)));
        Assert.False(Get<Tilemap>("Grid/SwampMap").HasTile(new Vector3Int(10, 300, 0)));
        // Loading goes back to false once the world is read.
        Assert.Equal("false", PlayerPrefs.GetString("Loading"));
    }

    [Fact]
    public void AChosenWorldWhoseFileIsGoneIsGenerated()
    {
        // Loading is "true" but there is no Gone file, so the world must be generated and saved
        // under that name.
        Settings("400", "Gone", "3", "true");
        Host();
        EnterGame();
        Assert.True(File.Exists(WorldFile("Gone")));
        Assert.Equal("false", PlayerPrefs.GetString("Loading"));
    }

    [Fact]
    public void TheBakerWithoutASurfaceLogsItsErrorAndCreaturesStillSpawn()
    {
        var errors = new List<string>();
        Host();
        Run("call NetworkManager CustomNetworkManager.ServerChangeScene Game");
        // The surface is cleared after the scene change but before Game's first frame, where the
        // world is made.
        Get<NavMeshBaker>("Grid").navMeshSurface = null;
        // The handler catches only errors logged from this point on.
        Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Error) errors.Add(text); };
        Run("frames 1");
        Assert.Contains("NavMeshSurface no asignado en el inspector.", errors);
        // Creatures must still spawn despite the error.
        Assert.NotEmpty(Program.Find("RhinoBeetle(Clone)"));
    }
}
