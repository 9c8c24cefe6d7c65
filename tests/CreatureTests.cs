/*
 * Drives frogs and rhino beetles in a hosted Game scene frame by frame and checks how they wander,
 * chase, kill and are removed. The constructor hosts, enters the world and widens the player's
 * show distance so that no NPC is hidden. Pair then cuts the NPCs down to one frog and two beetles
 * at known offsets, and each test moves them further before stepping frames. FramesUntil lets a
 * test wait for an event without fixing its exact frame, and it fails if its bound runs out first.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class CreatureTests : GameTest
{
    readonly GameObject me;

    public CreatureTests()
    {
        Host();
        EnterGame();
        // Get takes the first match, and only the host is present, so this is the local player.
        me = Get("Player(Clone)");
        // Keeps every NPC shown, so all of them run.
        Run("set Player(Clone) ActiveGameObjects.dist 1000");
    }

    /// <summary>
    /// The lookup runs afresh on each call, so Pair always sees the NPCs that exist at that moment.
    /// </summary>
    static GameObject[] All(string name) => Program.Find(name).ToArray();
    float FromMe(GameObject npc) => Vector3.Distance(npc.transform.position, me.transform.position);

    // Runs frames one at a time until done() holds, at most max frames.
    static void FramesUntil(System.Func<bool> done, int max)
    {
        // The condition is checked before each frame, so one that already holds costs no frames.
        // The Assert after the loop makes running out of frames fail the test rather than pass
        // silently.
        for (int i = 0; i < max && !done(); i++) Run("frames 1");
        Assert.True(done());
    }

    // Keeps one frog, far from the player, and a RhinoBeetle three units to its right (and one more).
    (GameObject frog, GameObject bug, GameObject other) Pair()
    {
        // The frog is picked more than 20 units from the player so the player stays out of its
        // fights. First throws if no frog is that far away.
        GameObject frog = All("Frog(Clone)").First(f => FromMe(f) > 20);
        GameObject[] bugs = All("RhinoBeetle(Clone)").Take(2).ToArray();
        // Every other frog and beetle is destroyed so only these three can take part. Except
        // compares references, so the three kept objects survive.
        foreach (GameObject npc in All("Frog(Clone)").Concat(All("RhinoBeetle(Clone)")).Except(bugs.Append(frog))) Object.Destroy(npc);
        // The near beetle is placed 3 units right of the frog. The second is placed 30 units
        // right, far from both.
        bugs[0].transform.position = frog.transform.position + new Vector3(3, 0);
        bugs[1].transform.position = frog.transform.position + new Vector3(30, 0);
        // One frame lets the destroys take effect and lets the NPCs see their new positions before
        // any test reads them.
        Run("frames 1");
        return (frog, bugs[0], bugs[1]);
    }

    [Fact]
    public void ABugWalksToANearWalkablePointFacingIt()
    {
        (_, GameObject bug, GameObject still) = Pair();
        // The walker is put 10 units above the other beetle, which is then frozen so its position
        // is a fixed reference.
        bug.transform.position = still.transform.position + new Vector3(0, 10);
        Vector3 from = bug.transform.position, stillAt = still.transform.position;
        // With canMove false the second beetle must stay where it is, and the last assert checks
        // that it never moved.
        still.GetComponent<BugNavMesh>().canMove = false;
        NavMeshAgent agent = bug.GetComponent<NavMeshAgent>();
        FramesUntil(() => agent.hasPath, 300);

        Vector3 to = agent.destination;
        // The chosen point must lie on the nav mesh, sampled within 0.01, and within 5 units of
        // where the bug started.
        Assert.True(NavMesh.SamplePosition(to, out _, 0.01f, NavMesh.AllAreas));
        Assert.InRange(Vector2.Distance(from, to), 0f, 5f);
        Vector2 direction = ((Vector2)(to - from)).normalized;
        Animator animator = bug.GetComponent<Animator>();
        // The animator flags follow the heading. For a heading of (0.6, -0.8), Down is set, Right
        // is set because |x| > 0.5, Up is not, and flipX stays false because x is not negative.
        Assert.Equal((direction.y > 0.5f, direction.x > 0.5f || direction.x < -0.5f, direction.y < -0.5f, direction.x < 0),
            (animator.GetBool("Up"), animator.GetBool("Right"), animator.GetBool("Down"), bug.GetComponent<SpriteRenderer>().flipX));
        // It may pick a new point before it gets there; it arrives at one of them.
        FramesUntil(() => !agent.hasPath, 1000);
        // Arrival means its final position is itself a walkable point.
        Assert.True(NavMesh.SamplePosition(bug.transform.position, out _, 0.01f, NavMesh.AllAreas));
        Assert.Equal(stillAt, still.transform.position);
    }

    [Fact]
    public void ABugDiesNearAPlayerOrAFrogAndGoesASecondLater()
    {
        (GameObject frog, GameObject nearFrog, GameObject nearPlayer) = Pair();
        // This puts one bug 2 units from the frog and the other 0.4 units from the player, and
        // both must be killed within one frame.
        nearFrog.transform.position = frog.transform.position + new Vector3(2, 0);
        nearPlayer.transform.position = me.transform.position + new Vector3(0.4f, 0);
        Run("frames 1");
        foreach (GameObject bug in new[] { nearFrog, nearPlayer })
        {
            // Each bug must have fired its Death trigger and stopped moving.
            Assert.Contains(bug.GetComponent<Animator>().triggers, t => t.name == "Death");
            Assert.False(bug.GetComponent<BugNavMesh>().canMove);
        }
        // After the killing frame, 48 more frames leave both bugs alive and 3 more remove them.
        // This window of 49 to 51 frames brackets the one-second delay.
        Run("frames 48");
        // Comparing with null uses UnityEngine.Object's overloaded equality, so a destroyed object
        // reads as null even though the reference remains.
        Assert.True(nearFrog != null && nearPlayer != null);
        Run("frames 3");
        Assert.True(nearFrog == null && nearPlayer == null);
    }

    [Fact]
    public void AFrogChasesARhinoBeetleAndKillsIt()
    {
        (GameObject frog, GameObject bug, _) = Pair();
        NavMeshAgent agent = frog.GetComponent<NavMeshAgent>();
        // Once the frog has a path it is hunting, and its speed must then be 2.
        FramesUntil(() => agent.hasPath, 300);
        Assert.Equal(2f, agent.speed);
        Animator frogAnimator = frog.GetComponent<Animator>();
        // This allows up to 200 frames for the Attack trigger. At that point the beetle must
        // already carry its Death trigger and be stopped.
        FramesUntil(() => frogAnimator.triggers.Any(t => t.name == "Attack"), 200);
        Assert.Contains(bug.GetComponent<Animator>().triggers, t => t.name == "Death");
        Assert.False(bug.GetComponent<BugNavMesh>().canMove);
        // 52 frames leave room for the one-second removal shown in the death test.
        FramesUntil(() => bug == null, 52);
    }

    [Fact]
    public void AfterAKillTheFrogGoesBackToItsFirstSpeedAndWanders()
    {
        (GameObject frog, GameObject bug, _) = Pair();
        NavMeshAgent agent = frog.GetComponent<NavMeshAgent>();
        FramesUntil(() => frog.GetComponent<Animator>().triggers.Any(t => t.name == "Attack"), 500);
        // The check follows the Attack trigger, so by then the speed must already be back at 1.5,
        // down from the chase speed of 2.
        Assert.Equal(1.5f, agent.speed);
        // The destination at the kill is kept, so the wait below ends only when the frog picks a
        // point at least 0.01 away. The speed must still be 1.5 at that point.
        Vector3 killedAt = agent.destination;
        FramesUntil(() => Vector3.Distance(agent.destination, killedAt) > 0.01f, 300);
        Assert.Equal(1.5f, agent.speed);
    }
}
