/*
 * Tests single gameplay components on hand-built GameObjects, with no scene loaded, by advancing
 * the engine loop with Engine.Frame and Engine.Run and then reading the fields that each component
 * exposes. Zone builds circular trigger areas whose names pick the current directions. Each test
 * builds its own objects after the constructor's reset, and the xUnit attribute below turns off
 * parallel runs so the tests run one at a time.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The stand-ins hold static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The jobs that need no scene: each class on GameObjects run by the loop.
/// </summary>
public class ComponentTests
{
    /// <summary>
    /// xUnit creates a new class instance for every test, so this reset runs before each test and
    /// no objects are left over from an earlier one.
    /// </summary>
    public ComponentTests()
    {
        Engine.Reset();
    }

    /// <summary>
    /// Builds a circular trigger zone at (x, y, 0). Drifting objects read their current directions
    /// from the zone's name, so the name carries the meaning, for example
    /// "Collision_water_up_right".
    /// </summary>
    static GameObject Zone(string name, float x, float y, float radius)
    {
        GameObject zone = new GameObject(name);
        zone.transform.position = new Vector3(x, y, 0);
        CircleCollider2D c = zone.AddComponent<CircleCollider2D>();
        c.radius = radius;
        c.isTrigger = true;
        return zone;
    }

    [Fact]
    public void DriftingObjectFollowsCurrentsUpToMaxVelocity()
    {
        GameObject barrel = new GameObject("Barrel");
        Rigidbody2D body = barrel.AddComponent<Rigidbody2D>();
        barrel.AddComponent<CircleCollider2D>();
        FollowingCurrents currents = barrel.AddComponent<FollowingCurrents>();
        // A speed cap of 0.5 sits below what the current reaches in two seconds, so the cap is
        // what the later assertions test.
        currents.maxVelocity = 0.5f;
        Zone("Collision_water_up_right", 0, 0, 50);

        Engine.Run(0.1f);
        // The barrel starts at the origin, inside the radius-50 zone, so both of the name's bits
        // are set. The two unit directions make a diagonal, and the expected 0.707 is its per-axis
        // share, 1/√2.
        Assert.Equal((int)(Directions.UP | Directions.RIGHT), currents.directions);
        Assert.Equal(0.707f, currents.waterForceVelocity, 2);

        Engine.Run(2);
        // The speed settles at the 0.5 cap, and equal x and y show that the 45° direction holds
        // while the cap applies.
        Assert.Equal(0.5f, body.velocity.magnitude, 3);
        Assert.Equal(body.velocity.x, body.velocity.y, 3);

        // (100, 100) lies more than 50 from the zone's centre, so the barrel leaves the zone,
        // which clears its directions after one frame.
        body.position = new Vector2(100, 100);
        Engine.Frame();
        Assert.Equal(0, currents.directions);
    }

    [Fact]
    public void CamerasFollowTheirTargets()
    {
        GameObject raft = new GameObject("Radeau");
        GameObject lerping = new GameObject("Camera");
        lerping.transform.position = new Vector3(0, 0, -10);
        CameraLerp lerp = lerping.AddComponent<CameraLerp>();
        lerp.target = raft;
        lerp.factor = 0.25f;
        GameObject follower = new GameObject("Background Camera");
        follower.transform.position = new Vector3(1, 2, -5);
        follower.AddComponent<CameraController>().background = raft;

        // This first frame runs while the raft is still at the origin, so the follower's offset of
        // (1, 2, -5) is measured against (0, 0, 0).
        Engine.Frame();
        raft.transform.position = new Vector3(8, 4, 3);
        Engine.Frame();
        Engine.Frame();

        // Each step covers a quarter of the remaining gap: 8 * (1 - 0.75 * 0.75).
        Assert.Equal(3.5f, lerping.transform.position.x, 4);
        Assert.Equal(1.75f, lerping.transform.position.y, 4);
        Assert.Equal(-10, lerping.transform.position.z);
        // The follower keeps its starting offset: raft (8, 4, 3) plus (1, 2, -5) gives (9, 6, -2),
        // with z included, unlike the lerping camera.
        Assert.True(follower.transform.position == new Vector3(9, 6, -2));
    }

    [Fact]
    public void RotateMeTurnsAboutZ()
    {
        GameObject wheel = new GameObject("Whirlpool");
        wheel.AddComponent<RotateMe>().angularVelocity = 90;

        // At 90 degrees per second, one second of steps gives exactly 90 degrees about z.
        Engine.Run(1);

        Assert.Equal(90, wheel.transform.rotation.eulerAngles.z, 2);
    }

    [Fact]
    public void ForceTriggersMakesEveryColliderBelowATrigger()
    {
        GameObject currents = new GameObject("Currents");
        CircleCollider2D own = currents.AddComponent<CircleCollider2D>();
        GameObject zone = new GameObject("Collision_water_up");
        zone.transform.parent = currents.transform;
        CircleCollider2D child = zone.AddComponent<CircleCollider2D>();
        currents.AddComponent<ForceTriggers>();

        Engine.Frame();

        // The component is added to the parent, yet the child zone's collider is also switched to
        // a trigger.
        Assert.True(own.isTrigger && child.isTrigger);
    }

    [Fact]
    public void LifebarPicksTheFrameOfTheClampedRatio()
    {
        GameObject bar = new GameObject("Lifebar");
        SpriteRenderer renderer = bar.AddComponent<SpriteRenderer>();
        Lifebar lifebar = bar.AddComponent<Lifebar>();
        lifebar.sprites = new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite(), new Sprite() };
        // One frame lets the Lifebar start before SetFrame is called on it.
        Engine.Frame();

        // With 5 sprites the index is ratio * 4: 0.6 * 4 = 2.4, which truncates to frame 2.
        lifebar.SetFrame(0.6f);
        Assert.Same(lifebar.sprites[2], renderer.sprite);
        // A ratio of 3 is clamped to 1, giving the last frame, 4. Next, -1 is clamped to 0, giving
        // frame 0.
        lifebar.SetFrame(3);
        Assert.Same(lifebar.sprites[4], renderer.sprite);
        Sprite first = lifebar.sprites[0];
        lifebar.SetFrame(-1);
        Assert.Same(first, renderer.sprite);

        // With an empty sprite array, SetFrame leaves the renderer's current sprite in place and
        // does not fail.
        lifebar.sprites = new Sprite[0];
        lifebar.SetFrame(1);
        Assert.Same(first, renderer.sprite);
    }

    [Fact]
    public void LeftoverImportLogsAnErrorEveryFrame()
    {
        GameObject map = new GameObject("Map");
        map.AddComponent<Tiled2Unity.ImportBehaviour>().Tiled2UnityXmlPath = "Maps/raft.xml";
        // Console.Error is restored in the finally block, so a failing run cannot leave the error
        // stream redirected for later tests.
        TextWriter stderr = Console.Error;
        StringWriter log = new StringWriter();
        Console.SetError(log);
        try
        {
            Engine.Run(0.04f);
        }
        finally
        {
            Console.SetError(stderr);
        }

        string[] lines = log.ToString().Trim().Split('\n');
        // Run(0.04) spans two steps of 0.02 s, so one error per frame gives two lines. Each line
        // must name the path and end with the GameObject's name.
        Assert.Equal(2, lines.Length);
        Assert.All(lines, l => Assert.Matches("Error: .*'Maps/raft.xml'.* Map$", l.Trim()));
    }
}
