/*
 * Drives the "game" scene through the test host, where the tests tap the screen, step frames or
 * seconds, and read or write private fields by name through Host.Get and Host.Set. They assert
 * what the game does with rockets: launch speed, steering, pooling, trail dots, launchers and
 * bars, and how a map ends in the win or lose panel and what gets saved. The helpers read the
 * object pool and the current map anew on each call, so their answers follow scene reloads and
 * destroyed objects.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Wind.Utils;
using UnityEngine;
using Xunit;

public class GameTests : GameTest
{
    static GameManager G { get { return GameManager.Instance; } }
    /// <summary>
    /// Searched again on every access, so after a reload or a destroy it reports the current map's
    /// target, or null.
    /// </summary>
    static Target T { get { return G.CurrentMap.GetComponentInChildren<Target>(); } }
    /// <summary>
    /// The first test asserts that rockets start at (-3, 0), so Up lies straight above the launch
    /// point and a shot at it flies vertically. Aim lies up and to the right.
    /// </summary>
    static readonly Vector3 Up = new Vector3(-3, 2);
    static readonly Vector3 Aim = new Vector3(-1, 1.4f);

    /// <summary>
    /// Reads the pool's private list by name. The truthiness check drops destroyed entries, and
    /// only active objects with an exact name match are kept.
    /// </summary>
    static List<GameObject> Live(string name)
    {
        return Host.Get<List<GameObject>>(ObjectPool.current, "_pool").Where(o => o && o.activeSelf && o.name == name).ToList();
    }

    /// <summary>
    /// Single() fails the test unless exactly one rocket of that name is active after the tap.
    /// </summary>
    static Rocket Fire(Vector3 at)
    {
        TapAt(at);
        return Live("rocket").Single().GetComponent<Rocket>();
    }

    static Vector2 Force(Rocket r) { return r.GetComponent<ConstantForce2D>().force; }
    static Vector2 Speed(Rocket r) { return r.GetComponent<Rigidbody2D>().velocity; }

    /// <summary>
    /// A tolerance of 0.01 absorbs float error from normalising and scaling vectors.
    /// </summary>
    static void Near(Vector2 expected, Vector2 actual)
    {
        Assert.True((expected - actual).magnitude < 0.01f, expected + " != " + actual);
    }

    /// <summary>
    /// Gives up after 100 frames and then fails through the final assert rather than looping
    /// forever.
    /// </summary>
    static void Until(System.Func<bool> done)
    {
        for (var i = 0; i < 100 && !done(); i++) Host.Frame();
        Assert.True(done());
    }

    /// <summary>
    /// Builds an unplaced launcher prefab with a 0.5 by 0.5 collider. The angle sets its firing
    /// direction: the tests expect 90 to push up and 0 to push right.
    /// </summary>
    static GameObject Launcher(float angle)
    {
        var p = Scenes.Prefab("launcher", typeof(BoxCollider2D), typeof(StaticRocket));
        Scenes.Make("bg", p.transform, typeof(SpriteRenderer));
        p.GetComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
        p.transform.eulerAngles = new Vector3(0, 0, angle);
        return p;
    }

    [Fact]
    public void TapFiresRocketWithTrailThatSteersAndReturnsToPoolWithItsDotsThenAMissLeavesTheWorldAndLoses()
    {
        Load("game");
        // Two shots, so the first miss leaves a shot and the loss only comes after the second
        // rocket is lost.
        G.NumRocket = 2;
        var r = Fire(Aim);
        Assert.Equal(new Vector3(-3, 0), r.transform.position);
        // For a tap at Aim (-1, 1.4) from (-3, 0), the direction is (2, 1.4) normalised, and the
        // launch speed is 24 along it.
        Near(((Vector2)(Aim - r.transform.position)).normalized * 24, Speed(r));
        Host.RunSeconds(0.5f);
        Assert.InRange(r.transform.eulerAngles.z - MathUtils.GetAngleFromVector(Speed(r)), -1, 1);
        var dots = Live("dot");
        Assert.True(dots.Count > 2);
        // Comparing against the x-sorted list means the pool holds the dots in the order they were
        // laid along the path.
        Assert.Equal(dots.OrderBy(d => d.transform.position.x), dots);
        TapAt(new Vector3(9, 7));
        // A tap after launch steers by setting a constant force of 60 toward the tap point instead
        // of firing a second rocket.
        Near(((Vector2)(new Vector3(9, 7) - r.transform.position)).normalized * 60, Force(r));
        Assert.Single(Live("rocket"));
        Host.RunSeconds(20);
        Assert.False(r.gameObject.activeSelf);
        Assert.All(dots, d => Assert.False(d.activeSelf));
        Assert.Empty(Live("dot"));

        // The rocket that left the world is reused from the pool rather than a new one being made.
        Assert.Same(r, Fire(Up));
        Near(new Vector2(0, 24), Speed(r));
        Until(() => !r.gameObject.activeSelf);
        // The rocket is switched off somewhere between heights 8 and 9 on its vertical climb.
        Assert.InRange(r.transform.position.y, 8, 9);
        Assert.Empty(Live("dot"));
        // Together with the next step, this places the lose panel between about 2.96 and 3.02
        // seconds after the last rocket is gone.
        Host.RunSeconds(2.96f);
        Assert.False(G.LosePanel.activeSelf);
        Host.RunSeconds(0.06f);
        Assert.True(G.LosePanel.activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void HitTargetThawsAndWinsAfterCheckWhileMissedLastShotLoses()
    {
        Load("game");
        // With the star gone, the win must save zero stars for map 0.
        Object.Destroy(G.CurrentMap.GetComponentInChildren<Star>().gameObject);
        var t = T;
        TapAt(t.transform.position);
        Host.RunSeconds(1);
        Assert.Same(t.NormalSprite, t.GetComponent<SpriteRenderer>().sprite);
        // The win panel appears between 3 and 4 seconds after the tap, not at the moment of the
        // hit.
        Host.RunSeconds(2);
        Assert.False(G.WinPanel.activeSelf);
        Host.RunSeconds(1);
        Assert.True(G.WinPanel.activeSelf);
        Assert.Equal(1, Player.Info.CurrentMapOpen);
        Assert.Equal(0, Player.GetMapInfo(0).Star);

        // Reloading gives a fresh map with the target frozen again. With one shot that misses, the
        // map ends lost and never won.
        Load("game");
        G.NumRocket = 1;
        TapAt(Up);
        Host.RunSeconds(21);
        Assert.True(G.LosePanel.activeSelf);
        Assert.False(G.WinPanel.activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void RocketPassingStarSendsItToCounterAndWinSavesIt()
    {
        Load("game");
        var s = G.CurrentMap.GetComponentInChildren<Star>();
        TapAt(T.transform.position);
        // onHit is private, so it is read by name. The star then takes about two seconds to reach
        // the counter and be destroyed.
        Until(() => Host.Get<bool>(s, "onHit"));
        Host.RunSeconds(1.9f);
        Assert.True(s && Vector3.Distance(s.transform.position, UIManager.Instance.TargetStarPosition) < 0.5f);
        Host.RunSeconds(0.2f);
        Assert.True(s == null);
        Host.RunSeconds(3);
        Assert.True(G.WinPanel.activeSelf);
        Assert.Equal(1, Player.GetMapInfo(0).Star);
    }

    [Fact]
    public void BarTilesItsColliderAndRocketHittingItExplodesLeavingTargetFrozen()
    {
        Load("game");
        var p = Scenes.Prefab("wall", typeof(PatternBar));
        p.GetComponent<BoxCollider2D>().size = new Vector2(1.7f, 0.2f);
        var pb = p.GetComponent<PatternBar>();
        pb.LeftSprite = Scenes.Blank();
        pb.RightSprite = Scenes.Blank();
        // The centre tiles asserted below sit 0.4 apart, between a left end tile at -0.75 and a
        // right end tile at 0.65.
        pb.CenterSprite = new Sprite(new Rect(0, 0, 40, 20), 100);
        pb.LeftCorner = pb.RightCorner = CornerType.NoCorner;
        var bar = Place(p, new Vector3(1.5f, 0));
        var r = Fire(T.transform.position);
        var fake = G.CurrentMap.transform.FindChild("__Fake__" + bar.name);
        var tiles = fake.GetComponentsInChildren<SpriteRenderer>();
        Assert.Equal(new[] { pb.LeftSprite, pb.CenterSprite, pb.CenterSprite, pb.CenterSprite, pb.RightSprite }, tiles.Select(s => s.sprite));
        // Rounded to two places so float error in the tile layout does not fail the exact
        // comparison.
        Assert.Equal(new[] { -0.75f, -0.45f, -0.05f, 0.35f, 0.65f }, tiles.Select(s => (float)System.Math.Round(s.transform.localPosition.x, 2)));
        Assert.Equal(new Vector3(1.5f, 0), fake.position);

        // The rocket blows up on the bar before passing its right end at x 0.65, so it never
        // reaches the target, which stays frozen.
        Until(() => r.IsBombed);
        Assert.True(r.transform.position.x < 0.65f);
        Host.RunSeconds(5);
        Assert.NotSame(T.NormalSprite, T.GetComponent<SpriteRenderer>().sprite);
        Assert.False(G.WinPanel.activeSelf);
    }

    [Fact]
    public void LauncherTakesOverRocketAndFiresWhenFrozenTargetHitsIt()
    {
        Load("game");
        // Placed between the launch point (-3, 0) and the target, so the rocket reaches it first.
        var a = Place(Launcher(90), new Vector3(-1, 0));
        var r = Fire(T.transform.position);
        Until(() => a == null);
        Assert.Equal(new Vector3(-1, 0), r.transform.position);
        // The launcher is destroyed, the rocket is moved to its position, and a force of 55 along
        // the launcher's 90-degree direction points straight up.
        Near(new Vector2(0, 55), Force(r));
        Host.RunSeconds(0.3f);
        Assert.Equal(-1, r.transform.position.x, 2);
        Assert.True(r.transform.position.y > 1);
        Host.RunSeconds(0.7f);
        Assert.False(r.gameObject.activeSelf);

        // Placed so that the target, thawed by the upward flight's outcome, moves left into it.
        // After 1.1 seconds the launcher fires a fresh default rocket along 0 degrees.
        var b = Place(Launcher(0), new Vector3(3.45f, 0));
        Host.Frame();
        Assert.True(T.GetComponent<Rigidbody2D>().velocity.x < -1);
        Host.RunSeconds(0.9f);
        Assert.Empty(Live("rocket"));
        Host.RunSeconds(0.2f);
        var n = Live("rocket").Single().GetComponent<Rocket>();
        Assert.True(b == null);
        // The new shot gets the default id and a rightward force of 55 from the launcher's height.
        Assert.Equal(Rocket.DefaultRocketId, n.Id);
        Assert.Equal(0, n.transform.position.y, 1);
        Near(new Vector2(55, 0), Force(n));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TappedRotatorTurnsByItsAngleOverHalfSecondWithoutFiring()
    {
        Load("game");
        var p = Scenes.Prefab("turner", typeof(BoxCollider2D), typeof(RotateWhenTap));
        // _angle is private, so it is set by name. The turn is 90 degrees per tap, starting from
        // 300.
        Host.Set(p.GetComponent<RotateWhenTap>(), "_angle", 90f);
        p.transform.eulerAngles = new Vector3(0, 0, 300);
        var o = Place(p, new Vector3(0, 2)).transform;
        TapAt(o.position);
        Host.RunSeconds(0.24f);
        Assert.InRange(o.eulerAngles.z, 301, 359);
        TapAt(o.position);
        Host.RunSeconds(0.3f);
        // 300 + 90 = 390, which wraps to 30. The second tap, made mid-turn, adds nothing: the
        // expected angle is 30, not 120.
        Assert.Equal(30, o.eulerAngles.z, 1);
        TapAt(o.position);
        Host.RunSeconds(0.6f);
        Assert.Equal(120, o.eulerAngles.z, 1);
        Assert.Empty(Live("rocket"));
    }

    [Fact]
    public void RocketSteersOnceOnlyAfterHalfSecondAndLivesTwoSecondsMorePerSteer()
    {
        Load("game");
        var r = Fire(Aim);
        // At 0.2 seconds after launch the tap is ignored: no force and no new rocket.
        Host.RunSeconds(0.2f);
        TapAt(new Vector3(3.5f, -2));
        Near(Vector2.zero, Force(r));
        Assert.Single(Live("rocket"));
        Host.RunSeconds(0.3f);
        // At 0.5 seconds steering is accepted. The next tap, at 1.0 second, leaves the force
        // unchanged, so only one steer counts.
        TapAt(new Vector3(9, 7));
        var steered = Force(r);
        Assert.True(steered.x > 30);
        Host.RunSeconds(0.5f);
        TapAt(new Vector3(3.5f, -2));
        Near(steered, Force(r));
        Assert.Single(Live("rocket"));
        // The rocket is still active 16.9 seconds after firing and gone by 17.0.
        Host.RunSeconds(15.9f);
        Assert.True(r.gameObject.activeSelf);
        Host.RunSeconds(0.1f);
        Assert.False(r.gameObject.activeSelf);

        // A press held over the next 30 frames fires a new rocket but does not give it any
        // steering force.
        Host.Tap(Camera.main.WorldToScreenPoint(Aim), 30);
        Host.RunFrames(30);
        Near(Vector2.zero, Force(Live("rocket").Single().GetComponent<Rocket>()));
    }

    [Fact]
    public void FinishCheckPlaysOnWhileShotsRemainWinsOnLastShotAndEndsMapOnce()
    {
        Load("game");
        // Two shots: after the first miss the game goes on with no panel, so the finish check
        // waits for the last shot.
        G.NumRocket = 2;
        TapAt(Up);
        Host.RunSeconds(21);
        Assert.False(G.LosePanel.activeSelf || G.WinPanel.activeSelf);
        TapAt(T.transform.position);
        Host.RunSeconds(4);
        Assert.True(G.WinPanel.activeSelf);
        // Once the map is won, a forced loss does not show the lose panel and a further tap fires
        // nothing.
        G.ForceLose();
        TapAt(Up);
        Assert.False(G.LosePanel.activeSelf);
        Assert.Empty(Live("rocket"));
    }

    [Fact]
    public void FrozenTargetFallingOutOfWorldLosesAtOnce()
    {
        Load("game");
        var t = T;
        // Dropping the target below y = -100 ends the map as lost within one frame and destroys
        // the target.
        t.transform.position = new Vector3(3, -101);
        Host.Frame();
        Assert.True(G.LosePanel.activeSelf);
        Assert.True(t == null);
        TapAt(Up);
        Assert.Empty(Live("rocket"));
    }

    [Fact]
    public void LauncherIgnoresBombedAndNonCollidingRockets()
    {
        Load("game");
        var r = Fire(T.transform.position);
        Until(() => r.IsBombed);
        var at = r.transform.position;
        // The launcher sits just beside a rocket that has already exploded. It neither takes the
        // rocket over nor is destroyed.
        var a = Place(Launcher(90), at - new Vector3(0.3f, 0));
        Host.RunFrames(2);
        Assert.True(a);
        Near(Vector2.zero, Force(r));

        Host.RunSeconds(0.2f);
        var b = Place(Launcher(0), new Vector3(-3, 2));
        r = Fire(Up);
        // With collision turned off, the rocket passes the launcher at (-3, 2) and falls back
        // below it without gaining any force.
        r.DisableCollisiion(0);
        Host.RunSeconds(0.5f);
        Assert.True(b);
        Assert.True(r.transform.position.y < 2);
        Near(Vector2.zero, Force(r));
    }
}
