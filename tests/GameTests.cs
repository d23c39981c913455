/*
 * Drives the game through Loop.Play at 60 frames a second and checks spawning, seeking, latching
 * and release. Helpers place targets on the x axis, bugs on the y axis and a spawner whose prefab
 * has speed 0; each test builds a scene, plays frames and asserts on positions, health and current
 * targets.
 */
using System;
using System.Linq;
using Bugs;
using Targets;
using UnityEngine;
using Xunit;

public class GameTests
{
    /// <summary>
    /// xUnit builds a new GameTests for each test, so this runs before every one; Loop's lists are
    /// static, and objects left by an earlier test would otherwise still play.
    /// </summary>
    public GameTests()
    {
        Loop.Clear();
    }

    private static void Play(float seconds)
    {
        // Counts whole frames: Play(2.5f) runs frames 0 to 149, 150 in all, and Play(1) runs 60.
        for (int frame = 0; frame < seconds * 60; frame++)
        {
            Loop.Play(1 / 60f);
        }
    }

    private static TargetBase Target(float x)
    {
        var target = new GameObject("Target", typeof(TargetBase), typeof(Collider2D)) { tag = "Target" }.GetComponent<TargetBase>();
        target.transform.position = new Vector3(x, 0, 0);
        // A bug's collider keeps the default radius .5, so it touches a target once their centres
        // are 5.5 or less apart.
        target.GetComponent<Collider2D>().radius = 5;
        return target;
    }

    private static Bug BugAt(float y)
    {
        var bug = new GameObject("Bug", typeof(Bug), typeof(Collider2D)).GetComponent<Bug>();
        bug.transform.position = new Vector3(0, y, 0);
        return bug;
    }

    // Drops bugs that stay where they land, on the top line of a 400 by 300 area with depth 20.
    private static BugSpawner Spawner()
    {
        Target(200);
        // This prefab has no Collider2D, so bugs copied from it never touch the target at x 200.
        var prefab = new GameObject("Bug", typeof(Bug)) { prefab = true, tag = "Bug" };
        prefab.GetComponent<Bug>().speed = 0;
        var spawner = new GameObject("Spawner", typeof(RectTransform), typeof(BugSpawner)).GetComponent<BugSpawner>();
        spawner.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 300);
        spawner.bugs = new[] { prefab };
        spawner.spawnLimit = 3;
        spawner.spawnDepth = 20;
        spawner.spawnUp = true;
        spawner.spawnDelayMinimum = .1;
        spawner.spawnDelayMaximum = .2;
        return spawner;
    }

    private static GameObject[] Dropped() => GameObject.FindGameObjectsWithTag("Bug");

    [Fact]
    public void ActiveSpawnerDropsUpToItsLimitOnItsLines()
    {
        var spawner = Spawner();
        Play(1);
        Assert.Empty(Dropped());
        spawner.SetActive(true);
        Play(2);
        Assert.Equal(3, Dropped().Select(bug => bug.transform.position.x).Distinct().Count());
        foreach (var bug in Dropped())
        {
            // Passes only when y is 280, the height 300 less the depth 20, z is 1 and x already
            // lies within 20 to 380.
            Assert.Equal(new Vector3(Math.Clamp(bug.transform.position.x, 20, 380), 280, 1), bug.transform.position);
        }
    }

    [Fact]
    public void SquashingADroppedBugLetsExactlyOneMoreDrop()
    {
        Spawner().SetActive(true);
        Play(2);
        var squashed = Dropped()[0].GetComponent<Bug>();
        squashed.TakeDamage(1);
        squashed.TakeDamage(1);
        Play(2);
        Assert.True(squashed == null);
        Assert.Equal(3, Dropped().Length);
    }

    [Fact]
    public void BugSeeksTheNearestTargetAndClosesIn()
    {
        Target(-100);
        var near = Target(50);
        Target(-50);
        var bug = BugAt(0);
        Loop.Play(1 / 60f);
        Assert.Same(near, bug.GetCurrentTarget());
        Assert.Equal(1, bug.GetDirection(1).x, 3);
        Assert.InRange(bug.GetDirection(0).x, -1e-3, 1);
        Play(3);
        Assert.InRange(Vector3.Distance(near.transform.position, bug.transform.position), 0, 30);
    }

    [Fact]
    public void BugsNeedTargetsAndTheTagIsReserved()
    {
        BugAt(0);
        // Send invokes with DoNotWrapExceptions, so the exception thrown in a bug's message
        // reaches Assert.Throws itself rather than wrapped in TargetInvocationException.
        Assert.Equal("there should be a target at all times!", Assert.Throws<Exception>(() => Loop.Play(1)).Message);
        Loop.Clear();
        Target(100);
        new GameObject("Rock", typeof(Collider2D)) { tag = "Target" };
        BugAt(0);
        Assert.Equal("Tag Target is reserved for targets", Assert.Throws<Exception>(() => Loop.Play(1 / 60f)).Message);
    }

    [Fact]
    public void BugLatchesOnChewsEachTickAndRidesAlong()
    {
        var target = Target(0);
        var bug = BugAt(-30);
        Play(2.5f);
        Assert.True(bug.GetCurrentTarget() == null);
        Assert.Equal(10, target.health);
        Play(4);
        Assert.Equal(8, target.health);
        var spot = bug.transform.position;
        target.transform.position = new Vector3(10, 0, 0);
        // One frame after the target moves by 10, TargetBase.Update has passed on its new position
        // and the bug must sit 10 further along.
        Loop.Play(1);
        Assert.Equal(spot + new Vector3(10, 0, 0), bug.transform.position);
    }

    [Fact]
    public void DyingBugsAndTargetsLetGo()
    {
        var first = Target(0);
        var other = Target(100);
        var dying = BugAt(-5);
        var released = BugAt(5);
        // Both bugs sit 5 from the first target, within 5.5, so this first frame starts everything
        // and they touch it.
        Loop.Play(1 / 60f);
        dying.TakeDamage(1);
        var spot = dying.transform.position;
        first.transform.position = new Vector3(3, 0, 0);
        Loop.Play(1 / 60f);
        Assert.Equal(spot, dying.transform.position);
        // maxHealth defaults to 10, so health falls to 0 and TargetBase.Die detaches the bugs
        // still attached and destroys the object at the end of the next frame.
        first.TakeDamage(10);
        Play(1);
        Assert.True(first == null);
        Assert.Same(other, released.GetCurrentTarget());
    }
}
