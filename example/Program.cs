// Does Unity's part: builds in code the scene that a Unity scene would hold, then plays frames of 1/60 s.
using System;
using System.Linq;
using Bugs;
using Targets;
using UnityEngine;

var spawner = new GameObject("Spawner", typeof(RectTransform), typeof(BugSpawner)).GetComponent<BugSpawner>();
spawner.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 300);
// Marked as a prefab, this object is neither started nor found by tag; only the copies made from
// it play.
var prefab = new GameObject("Bug", typeof(Bug), typeof(Collider2D)) { prefab = true, tag = "Bug" };
prefab.GetComponent<Bug>().speed = 40;
spawner.bugs = new[] { prefab };
spawner.spawnLimit = 3;
spawner.spawnDepth = 20;
spawner.spawnUp = spawner.spawnDown = spawner.spawnLeft = spawner.spawnRight = true;
spawner.spawnDelayMinimum = 1;
spawner.spawnDelayMaximum = 2;
TargetBase Target(string name, float x, int health)
{
    var target = new GameObject(name, typeof(TargetBase), typeof(Collider2D)) { tag = "Target" }.GetComponent<TargetBase>();
    target.transform.position = new Vector3(x, 150, 0);
    target.GetComponent<Collider2D>().radius = 10;
    target.maxHealth = health;
    return target;
}
// Health stays 0 until the first frame's Start copies maxHealth into it, so Apple begins with 4
// and Pear with 40.
var targets = new[] { Target("Apple", 120, 4), Target("Pear", 300, 40) };
spawner.SetActive(true);

Bug[] Bugs() => GameObject.FindGameObjectsWithTag("Bug").Select(o => o.GetComponent<Bug>()).ToArray();
// 24 passes of 60 frames play 1440 frames, and the scene is printed after every simulated second.
for (int second = 1; second <= 24; second++)
{
    for (int frame = 0; frame < 60; frame++)
    {
        Loop.Play(1 / 60f);
    }
    // t != null goes through UnityEngine.Object's operator, so a target destroyed in an earlier
    // frame is left out.
    Console.WriteLine($"{second} s: " + string.Join(", ", targets.Where(t => t != null).Select(t => $"{t.gameObject.name} {t.health} hp")));
    foreach (var bug in Bugs())
    {
        var target = bug.GetCurrentTarget();
        // A null current target is printed as latched on.
        Console.WriteLine($"  bug at ({bug.transform.position.x:0}, {bug.transform.position.y:0}) " + (target == null ? "latched on" : "seeks " + target.gameObject.name));
    }
    if (second == 20)
    {
        Bugs()[0].TakeDamage(1);
        Console.WriteLine("Squashed the first bug");
    }
}
