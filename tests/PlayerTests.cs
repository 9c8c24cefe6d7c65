/*
 * Exercises two players in Game: the host's own player and Ana's remote one. It covers movement,
 * dashing, the mouse pointer, cameras and name tags, map hiding, death, NPC hiding and GetPos. The
 * constructor hosts, joins Ana and runs the first Game frame, so every test starts with both
 * players spawned. me is the first Player(Clone) found and ana the second. Where Ana's own value
 * matters, her component is set directly instead of through a command.
 */
using System;
using System.IO;
using System.Linq;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using Xunit;

public class PlayerTests : GameTest
{
    readonly GameObject me, ana;

    // Hosted, Ana joined, and the first Game frame run.
    public PlayerTests()
    {
        Host();
        Run("join Ana");
        EnterGame();
        var players = Program.Find("Player(Clone)");
        (me, ana) = (players[0], players[1]);
    }

    /// <summary>
    /// Gives the world position of a named child, such as Pointer.
    /// </summary>
    static Vector3 At(GameObject player, string child) => player.transform.Find(child).position;

    [Fact]
    public void AxesMoveTheOwnedPlayerAndSetItsAnimationAndShiftDashes()
    {
        foreach (GameObject player in new[] { me, ana })
        {
            Vector3 p = player.transform.position;
            Assert.True(player.transform.Find("Model").gameObject.activeSelf);
            // Each player spawns on whole cells from 0 to 4 on both axes, with its Model shown.
            Assert.True(p.x == (int)p.x && p.y == (int)p.y && p.x >= 0 && p.x <= 4 && p.y >= 0 && p.y <= 4, p.ToString());
        }
        Vector3 start = me.transform.position, anaStart = ana.transform.position;
        Animator animator = me.transform.Find("Model").GetComponent<Animator>();
        Run("axis Horizontal 1", "frames 50");
        // Horizontal is held at 1 for 50 frames. The expected gain is speed 2 times a step of 0.02
        // times axis 1, that is 0.04, checked to three places.
        Assert.Equal(start.x + 2f * 0.02f * 1f, me.transform.position.x, 3);
        Assert.True(animator.GetBool("IsRunningRight"));
        // Only the owned player moves; Ana stays at her start.
        Assert.Equal(anaStart, ana.transform.position);
        Run("axis Horizontal 0", "axis Vertical -1", "frames 1");
        // Switching to Vertical -1 must set running down and clear running right on the next
        // frame.
        Assert.True(animator.GetBool("IsRunningDown") && !animator.GetBool("IsRunningRight"));

        float y = me.transform.position.y;
        // Shift, with Vertical -1 still held, dashes down. 30 frames later the drop must be 2.4 to
        // 2.7 units.
        Run("key LeftShift", "frames 30");
        Assert.InRange(y - me.transform.position.y, 2.4f, 2.7f);
    }

    [Fact]
    public void ASecondDashWithinTwoSecondsDoesNothing()
    {
        // A first dash is made so that the second Shift falls inside the cooldown.
        Run("axis Horizontal 1", "key LeftShift", "frames 30");
        float x = me.transform.position.x;
        Run("key LeftShift", "frames 30");
        // The second Shift must add no dash. Comparing to one decimal place leaves room for the
        // ordinary walking of the held axis.
        Assert.Equal(x, me.transform.position.x, 1);
        // 50 more frames end the cooldown, so this third Shift must dash again.
        Run("frames 50", "key LeftShift", "frames 30");
        Assert.InRange(me.transform.position.x - x, 2.4f, 2.7f);
    }

    [Fact]
    public void ThePointerFacesTheMouseAtDistanceThree()
    {
        Vector3 p = me.transform.position;
        // The mouse is 324 pixels right and 432 up from the screen centre at 960, 540. That offset
        // has length 540 and direction (0.6, 0.8), so at distance 3 the pointer lands 1.8 right
        // and 2.4 up from the player.
        Run("mouse 1284 972", "frames 1");
        Assert.Equal(p.x + 1.8f, At(me, "Pointer").x, 3);
        Assert.Equal(p.y + 2.4f, At(me, "Pointer").y, 3);
        // atan2(0.8, 0.6) is 53.13 degrees, and the rotation is that angle minus 90 about z, so
        // the pointer's up side faces the mouse. Only z and w are compared, because x and y are
        // zero for a pure z rotation.
        Quaternion expected = Quaternion.AngleAxis(53.1301f - 90f, Vector3.forward), rotation = me.transform.Find("Pointer").rotation;
        Assert.Equal(expected.z, rotation.z, 3);
        Assert.Equal(expected.w, rotation.w, 3);
        Assert.False(Cursor.visible);
        // Ana's pointer is off because this player does not own her.
        Assert.False(ana.transform.Find("Pointer").gameObject.activeSelf);

        var drawn = new StringWriter();
        TextWriter console = Console.Out;
        // Console.Out is captured while OnDrawGizmos runs so the text of the drawn sphere can be
        // checked. The original writer is put back in the finally.
        Console.SetOut(drawn);
        try { Run("call Player(Clone) PlayerRotationController.OnDrawGizmos"); }
        finally { Console.SetOut(console); }
        // The sphere's centre is 3, 3 from the player, with radius 2, in black.
        Assert.Contains($"center {p + new Vector3(3, 3)} radius 2 {Color.black}", drawn.ToString());
    }

    [Fact]
    public void TheMouseOnThePlayerLeavesThePointerAsItWas()
    {
        Run("mouse 1284 972", "frames 1");
        Vector3 pointer = At(me, "Pointer");
        // The mouse at the screen centre, where the player is, gives no direction, so the pointer
        // must stay where the earlier mouse left it.
        Run("mouse 960 540", "frames 1");
        Assert.Equal(pointer, At(me, "Pointer"));
    }

    [Fact]
    public void OnlyTheOwnersCameraLivesAndEachPlayerGetsOneNameTag()
    {
        // Only the owner's CameraHolder is active.
        Assert.True(me.transform.Find("CameraHolder").gameObject.activeSelf);
        Assert.False(ana.transform.Find("CameraHolder").gameObject.activeSelf);
        Run("frames 2");
        // After 2 frames each player has one tag, in player order, under the Canvas.
        var tags = Program.Find("NameTagText(Clone)").Select(t => t.GetComponent<TextMeshProUGUI>()).ToArray();
        Assert.Equal(new[] { me.GetComponent<PlayerObjectController>().PlayerName, "Ana" }, tags.Select(t => t.text));
        Assert.All(tags, t => Assert.Equal("Canvas", t.transform.parent.name));
        // The host's tag sits at the screen centre, 960, 540, while Ana's sits at her world
        // position.
        Assert.Equal(new Vector3(960, 540), tags[0].transform.position);
        Assert.Equal(ana.transform.position, tags[1].transform.position);

        Tilemap[] maps = Get("Grid").GetComponentsInChildren<Tilemap>(true);
        Run("set Player(Clone) CameraMirrorController.usingCamOcc true");
        // Ana's holder is off here, so her view must not hide or show the maps.
        ana.GetComponent<CameraMirrorController>().usingCamOcc = true;
        // At -100, -100, outside the painted world, the first six maps must be hidden and the last
        // three kept shown.
        me.transform.position = new Vector3(-100, -100);
        Run("frames 1");
        Assert.Equal(new[] { false, false, false, false, false, false, true, true, true }, maps.Select(m => m.gameObject.activeSelf));
        // At 200.5, 200.5 the player is in cell 200, 200, and each of the first six maps that has
        // a tile there must be shown.
        me.transform.position = new Vector3(200.5f, 200.5f);
        Run("frames 1");
        Assert.All(maps.Take(6).Where(m => m.HasTile(new Vector3Int(200, 200, 0))), m => Assert.True(m.gameObject.activeSelf));
    }

    [Fact]
    public void AtZeroLifeThePlayerStopsAndTheDeathPanelShows()
    {
        // Each player's LifeManager writes the one LifeBar.
        ana.GetComponent<LifeManager>().life = 40;
        // The command reaches the host's player. Ana's value was set to the same 40, so the shared
        // LifeBar reads 40 whichever player writes last.
        Run("set Player(Clone) LifeManager.life 40", "frames 1");
        Assert.Equal(40, Get<Slider>("LifeBar").value);
        CinemachineVirtualCamera lens = me.GetComponentInChildren<CinemachineVirtualCamera>();
        float fieldOfView = lens.m_Lens.FieldOfView;
        Assert.False(Get("DeathPanel").activeSelf);
        // 50 frames after life reaches 0, the Winter and Arrow children must be hidden, movement
        // disabled, the lens field of view widened by 1 and the DeathPanel shown.
        Run("set Player(Clone) LifeManager.life 0", "frames 50");
        Assert.False(me.transform.Find("Winter").gameObject.activeSelf || me.transform.Find("Arrow").gameObject.activeSelf);
        Assert.False(me.GetComponent<PlayerMovementController>().enabled);
        Assert.Equal(fieldOfView + 1f, lens.m_Lens.FieldOfView, 2);
        Assert.True(Get("DeathPanel").activeSelf);
    }

    [Fact]
    public void NpcsFartherThanDistAreHiddenForTheOwner()
    {
        Run("frames 1");
        var npcs = Program.Find("RhinoBeetle(Clone)").Concat(Program.Find("Frog(Clone)")).ToList();
        // At least one NPC must be hidden, so the loop below checks both the shown and the hidden
        // side.
        Assert.Contains(npcs, n => !n.activeSelf);
        // NPCs within 1 unit of the 50-unit limit are skipped, so rounding at the edge cannot
        // decide the result. Every other NPC must be shown exactly when it is within 50 units.
        foreach (GameObject npc in npcs.Where(n => Math.Abs(Vector3.Distance(n.transform.position, me.transform.position) - 50) > 1))
            Assert.Equal(Vector3.Distance(npc.transform.position, me.transform.position) <= 50, npc.activeSelf);
    }

    [Fact]
    public void GetPosStoresAndReturnsThePosition()
    {
        me.transform.position = new Vector3(1, 2);
        GetPos getPos = me.GetComponent<GetPos>();
        // ThisPos must both return the position and store it in pos.
        Assert.Equal(new Vector3(1, 2), getPos.ThisPos());
        Assert.Equal(new Vector3(1, 2), getPos.pos);
    }
}
