using System.Linq;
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
        foreach (GameObject idle in idles) idle.transform.position = new Vector3(0.5f, 0.5f);
        Cursor.visible = false;
        Run("frames 1");
        foreach (GameObject idle in idles)
        {
            Vector3 p = idle.transform.position;
            Assert.True(p.x == (int)p.x && p.y == (int)p.y && p.x >= -10 && p.x <= 9 && p.y >= -10 && p.y <= 9, p.ToString());
        }
        Assert.True(Cursor.visible);
    }
}
