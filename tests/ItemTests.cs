/*
 * Builds game items at run time from bare prefabs, by adding components and setting their private
 * fields by name, then places them in the loaded map and checks their behaviour frame by frame.
 * The items covered are time bombs, gates, dragged gates, ropes, UI tweens and small helper
 * components. Gates must be placed and given a frame to register before GameManager can pair them,
 * so most tests place them, step one frame, then act. Moving targets come from Mover, which has no
 * gravity, so their paths through gates stay straight and predictable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Wind.Audio;
using Assets.Scripts.Wind.Mono;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ItemTests : GameTest
{
    static GameObject Add(GameObject g, Type[] t) { foreach (var c in t) g.AddComponent(c); return g; }
    static GameObject Pf(string n, params Type[] t) { return Add(Scenes.Prefab(n), t); }
    static GameObject Kid(GameObject p, string n, params Type[] t) { return Add(Scenes.Make(n, p.transform), t); }
    /// <summary>
    /// Takes alternating field names and values, so the arguments must come in pairs.
    /// </summary>
    static void S(object o, params object[] kv) { for (var i = 0; i < kv.Length; i += 2) Host.Set(o, (string)kv[i], kv[i + 1]); }
    static Vector3 V(float x, float y) { return new Vector3(x, y); }
    /// <summary>
    /// isFrost is private, so it is read by name.
    /// </summary>
    static bool Frost(GameObject t) { return Host.Get<bool>(t.GetComponent<Target>(), "isFrost"); }

    static GameObject Mover(Vector3 at, Vector3 velocity)
    {
        var t = Pf("t", typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(Target));
        t.tag = "Target";
        // Zero gravity keeps the target moving in a straight line at the given velocity. The empty
        // clip array gives Target something to read without any audio.
        t.GetComponent<Rigidbody2D>().gravityScale = 0;
        S(t.GetComponent<Target>(), "clips", new AudioClip[0]);
        var go = Place(t, at);
        go.GetComponent<Rigidbody2D>().velocity = velocity;
        return go;
    }

    /// <summary>
    /// The paths flag sets the gate's pathFinding field and also decides placement. With false, the
    /// unplaced prefab's Gate is returned so it can serve as a drag prefab.
    /// </summary>
    static Gate G(float x, float y, float angle, bool paths = true)
    {
        var g = Pf("gate", typeof(BoxCollider2D), typeof(Gate));
        g.GetComponent<BoxCollider2D>().isTrigger = true;
        g.transform.eulerAngles = new Vector3(0, 0, angle);
        S(g.GetComponent<Gate>(), "pathFinding", paths);
        return paths ? Place(g, V(x, y)).GetComponent<Gate>() : g.GetComponent<Gate>();
    }

    /// <summary>
    /// A null digit set yields a plain bomb. Otherwise a timed bomb is built with a tick sound and
    /// a text child whose SpriteFont draws the given digit sprites. The blast settings are set
    /// through the NormalBomb lookup in both cases.
    /// </summary>
    static GameObject Bomb(Sprite[] digits)
    {
        var b = Pf("bomb", typeof(BoxCollider2D), digits == null ? typeof(NormalBomb) : typeof(TimeBomb));
        S(b.GetComponent<NormalBomb>(), "_explosionForce", 100f, "_upForce", 0f);
        if (digits == null) return b;
        S(b.GetComponent<NormalBomb>(), "timerSound", Scenes.Clip("tick"));
        S(Kid(b, "text", typeof(SpriteFont)).GetComponent<SpriteFont>(), "_sprites", digits);
        return b;
    }

    [Fact]
    public void TimeBombCountsDownThenBlastThawsPushesChainsAndShakes()
    {
        Load("game");
        // Ten separately created sprites, so IndexOf on the shown sprite recovers which digit is
        // on display.
        var sp = Enumerable.Range(0, 10).Select(_ => Scenes.Blank()).ToArray();
        var b = Place(Bomb(sp), V(-3, 2));
        var chain = Place(Bomb(null), V(-3, 4)).GetComponent<NormalBomb>();
        var near = Mover(V(-1, 2), Vector3.zero);
        var far = GameManager.Instance.CurrentMap.transform.Find("target").gameObject;
        var cam = Camera.main.transform;
        var rest = cam.localPosition;
        var tb = b.GetComponent<TimeBomb>();
        var text = b.transform.Find("text");
        var digits = new List<int>();
        GameManager.Instance.NumRocket = 1;
        TapAt(V(-3, 2));
        // Steps until the bomb's private detonation flag is set, recording the digit each frame
        // while the text is shown.
        for (var i = 0; i < 400 && !Host.Get<bool>(tb, "tacDungDaCham"); i++)
        {
            Host.Frame();
            if (text.gameObject.activeSelf) digits.Add(Array.IndexOf(sp, text.GetChild(0).GetComponent<SpriteRenderer>().sprite));
        }
        // The countdown runs 6 down to 1 over roughly 300 shown frames, and the bomb must not end
        // the map by itself.
        Assert.Equal(new[] { 6, 5, 4, 3, 2, 1 }, digits.Distinct());
        Assert.InRange(digits.Count, 295, 305);
        Assert.False(GameManager.Instance.LosePanel.activeSelf);
        // The looping tick is looked up in the audio manager's private table by the bomb's own
        // audio index. It has stopped within 0.36 seconds.
        var loop = Host.Get<Dictionary<int, AudioMono>>(AudioManager.Instance, "_sounds")[Host.Get<int>(tb, "audioIndex")];
        Host.RunSeconds(0.36f);
        Assert.False(loop.gameObject.activeSelf || loop.GetComponent<AudioSource>().isPlaying);

        Host.RunSeconds(0.18f);
        Assert.True(b == null);
        Assert.False(Frost(near));
        // The near target at x = -1 lies right of the bomb at x = -3. It is thawed and pushed
        // right, while the far map target keeps its frost and stays still.
        Assert.True(near.GetComponent<Rigidbody2D>().velocity.x > 0);
        Assert.True(Frost(far));
        Assert.Equal(Vector2.zero, far.GetComponent<Rigidbody2D>().velocity);
        Assert.True(Host.Get<bool>(chain, "tacDungDaCham"));
        Assert.NotEqual(rest, cam.localPosition);
        // By then the chained bomb is destroyed too and the camera has come back to rest from the
        // shake.
        Host.RunSeconds(1.1f);
        Assert.True(chain == null);
        Assert.Equal(rest, cam.localPosition);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void PairedGatesSendRocketsAndTargetsOutTheOtherSideTurned()
    {
        Load("game");
        // Gate a has angle 0 and gate b has angle 90. The second assert below expects b to be a's
        // output.
        var a = G(-3, 2, 0);
        var b = G(-6, -3, 90);
        Host.Frame();
        Assert.True(a.IsGateOpen && b.IsGateOpen);
        Assert.Same(b, GameManager.Instance.GetGateOutput(a.GateIndex));
        TapAt(V(-3, 2));
        var rk = Host.Get<Rocket>(GameManager.Instance, "_rocket");
        // The rocket rises from below into a, and comes out near b at (-6, -3) instead of
        // continuing upward.
        for (var i = 0; i < 30 && rk.transform.position.y > -1; i++) Host.Frame();
        Assert.True(Vector3.Distance(rk.transform.position, b.transform.position) < 1);
        Host.RunSeconds(0.25f);
        Assert.InRange(rk.GetComponent<Rigidbody2D>().velocity.x, 23, 24);

        // A target entering a with velocity (5, 0) leaves b moving at (0, -5): same speed, turned.
        var t = Mover(V(-4.6f, 2), V(5, 0));
        Host.RunSeconds(0.2f);
        Assert.True(Vector3.Distance(t.transform.position, b.transform.position) < 1.5f);
        Assert.True((t.GetComponent<Rigidbody2D>().velocity - new Vector2(0, -5)).magnitude < 0.01f);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void DraggedGateSnapsBesideNearestBarAndRegisters()
    {
        Load("game");
        var canvas = Scenes.Make("canvas", null, typeof(RectTransform));
        var slot = Scenes.Make("slot", Scenes.Make("panel", canvas.transform).transform);
        // The icon sits under slot, panel and canvas. A later assert checks that it returns to the
        // slot after the drag.
        var h = Scenes.Make("icon", slot.transform, typeof(CanvasGroup), typeof(GateDragHandler)).GetComponent<GateDragHandler>();
        S(h, "gatePrefab", G(0, 0, 0, false).gameObject, "canvasTransform", canvas.transform);
        // Runs one full drag with a frame after each phase and returns the handler's private
        // clone, which is null when the drop is rejected.
        Func<Vector3, GameObject> drag = world =>
        {
            var e = new PointerEventData { position = Camera.main.WorldToScreenPoint(world) };
            h.OnBeginDrag(e);
            Host.Frame();
            h.OnDrag(e);
            Host.Frame();
            h.OnEndDrag(e);
            Host.Frame();
            return Host.Get<GameObject>(h, "gateClone");
        };
        // With no bars placed, the drop at (3, -2) snaps to (3, -0.7) with a 180-degree turn and
        // becomes what GetGateOutput(1) returns.
        var gate = drag(V(3, -2));
        Assert.Equal(V(3, -0.7f), gate.transform.position);
        Assert.Equal(180, gate.transform.eulerAngles.z, 3);
        Assert.Same(gate.GetComponent<Gate>(), GameManager.Instance.GetGateOutput(1));
        Assert.Same(slot.transform, h.transform.parent);
        // Both bars get the Pattern tag, which the snapping looks for.
        var floor = Pf("floor", typeof(BoxCollider2D));
        var wall = Pf("wall", typeof(BoxCollider2D));
        floor.tag = wall.tag = "Pattern";
        floor.GetComponent<BoxCollider2D>().size = new Vector2(3, 0.3f);
        wall.GetComponent<BoxCollider2D>().size = new Vector2(2.4f, 0.3f);
        wall.transform.eulerAngles = new Vector3(0, 0, 90);
        Place(floor, V(-2.2f, -1.8f));
        Place(wall, V(-0.8f, 0.6f));
        // The floor's top edge is at -1.8 + 0.15 = -1.65, which is 1.25 below the drop. The
        // upright wall's near edge is at x = -0.95, which is 1.55 away. The gate snaps above the
        // floor, at y = -1.45, unrotated.
        gate = drag(V(-2.5f, -0.4f));
        Assert.True(Vector3.Distance(V(-2.5f, -1.45f), gate.transform.position) < 0.01f);
        Assert.Equal(0, gate.transform.eulerAngles.z, 3);
        // A drop far from any bar at (-7, 4) keeps no gate.
        Assert.True(drag(V(-7, 4)) == null);
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// The item hangs from one distance joint. A breakable rope gets a second joint, so the test
    /// can check that every joint is released.
    /// </summary>
    static GameObject Rope(bool breakOnHit)
    {
        var r = Pf("rope", typeof(Rope2D));
        S(r.GetComponent<Rope2D>(), "_breakWhenCollisiionItem", breakOnHit);
        var item = Kid(r, "item", typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(DistanceJoint2D));
        if (breakOnHit) item.AddComponent<DistanceJoint2D>();
        return r;
    }

    [Fact]
    public void RopeHoldsItsItemUntilBrokenOrHitWhenBreakable()
    {
        // No frames are run and Place is not used. The rope is parented to the first map by hand.
        SceneManager.LoadScene("game");
        var rope = Rope(false);
        rope.transform.SetParent(GameManager.Instance.Maps[0].transform);
        rope.transform.position = V(5, 3);
        // The tap link sits 1.5 above the rope. Its UnityEvent is wired straight to BreakChain.
        var link = Kid(rope, "link", typeof(BoxCollider2D), typeof(Sprite2DTapEvent));
        link.transform.localPosition = V(0, 1.5f);
        var cut = new UnityEvent();
        cut.AddListener(rope.GetComponent<Rope2D>().BreakChain);
        S(link.GetComponent<Sprite2DTapEvent>(), "_onTap", cut);
        // Ten frames with the chain intact leave the item exactly at the rope's position.
        Host.RunFrames(10);
        var item = GameManager.Instance.CurrentMap.transform.Find("rope/item");
        Assert.Equal(V(5, 3), item.position);
        // (5, 4.5) is the link's world position, so the tap breaks the chain and the item drops
        // below y = 2.9.
        TapAt(V(5, 4.5f));
        Host.RunFrames(10);
        Assert.True(item.position.y < 2.9f);

        // A tap at (-3, 2) fires a rocket up from (-3, 0) into the breakable rope's item. Within
        // 0.4 seconds every joint on it is disabled.
        var joints = Place(Rope(true), V(-3, 2)).transform.Find("item").GetComponents<DistanceJoint2D>();
        TapAt(V(-3, 2));
        Host.RunSeconds(0.4f);
        Assert.All(joints, j => Assert.False(j.enabled));
    }

    [Fact]
    public void UiTweenReachesEndValuesAndReverses()
    {
        Load("game");
        var go = Scenes.Make("panel", null, typeof(Image), typeof(LeanTweenUI));
        var tw = go.GetComponent<LeanTweenUI>();
        // Move, scale, rotate and colour each run for 0.4 seconds, with an ease-out quad forward
        // and an ease-in quad in reverse.
        S(tw, "m_Move", true, "m_MoveEndPos", new Vector2(100, 50), "m_MoveSpeed", 0.4f, "m_Scale", true, "source", Vector3.one,
            "m_ScaleEnd", new Vector3(2, 2, 1), "m_ScaleSpeed", 0.4f, "m_Rotate", true, "m_RotateEndRot", new Vector3(0, 0, 90),
            "m_RotateSpeed", 0.4f, "m_Color", true, "m_ColorSpeed", 0.4f, "Move_Ease_Type", LeanTweenType.easeOutQuad, "Reverse_Ease_Type", LeanTweenType.easeInQuad);
        tw.TweenOnStart = true;
        var rt = (RectTransform)go.transform;
        var img = go.GetComponent<Image>();
        // At 0.2 seconds the move is still running. By 0.5 seconds every channel has reached its
        // end value.
        Host.RunSeconds(0.2f);
        Assert.NotEqual(new Vector2(100, 50), rt.anchoredPosition);
        Host.RunSeconds(0.3f);
        Assert.Equal(new Vector2(100, 50), rt.anchoredPosition);
        Assert.Equal(new Vector3(2, 2, 1), rt.localScale);
        Assert.Equal(90, rt.localEulerAngles.z, 3);
        Assert.Equal(Color.black, img.color);
        tw.ReverseTween();
        Host.RunSeconds(0.2f);
        // Halfway through the 0.4-second reverse, an ease-in quad gives 0.5 × 0.5 = 0.25, inside
        // the asserted range for red going from black back to white.
        Assert.InRange(img.color.r, 0.2f, 0.3f);
        Host.RunSeconds(0.3f);
        Assert.Equal(Vector2.zero, rt.anchoredPosition);
        Assert.Equal(Vector3.one, rt.localScale);
        Assert.Equal(0, rt.localEulerAngles.z, 3);
        Assert.Equal(Color.white, img.color);

        // TweenOnEnable together with TweenChild makes enabling the panel start its child's tween.
        var panel = Pf("panel", typeof(RectTransform), typeof(LeanTweenUI));
        panel.GetComponent<LeanTweenUI>().TweenOnEnable = panel.GetComponent<LeanTweenUI>().TweenChild = true;
        var kid = Kid(panel, "kid", typeof(Image), typeof(LeanTweenUI));
        S(kid.GetComponent<LeanTweenUI>(), "m_Move", true, "m_MoveEndPos", new Vector2(10, 5), "m_MoveSpeed", 0.2f, "m_Color", true, "m_ColorSpeed", 0.2f);
        // The panel is deactivated before Instantiate, so the copy starts inactive and
        // SetActive(true) is what triggers the tweens.
        panel.SetActive(false);
        var shown = UnityEngine.Object.Instantiate(panel);
        shown.SetActive(true);
        Host.RunSeconds(0.3f);
        Assert.Equal(new Vector2(10, 5), ((RectTransform)shown.transform.GetChild(0)).anchoredPosition);
        Assert.Equal(Color.black, shown.transform.GetChild(0).GetComponent<Image>().color);
        // The added child is inactive. Reset on the parent still sets it to its Source value (1,
        // 1), while the active child returns to zero.
        var asleep = Scenes.Make("asleep", shown.transform);
        asleep.SetActive(false);
        S(asleep.AddComponent<LeanTweenUI>(), "m_Move", true, "Source", Vector2.one);
        shown.GetComponent<LeanTweenUI>().Reset();
        Assert.Equal(Vector2.zero, ((RectTransform)shown.transform.GetChild(0)).anchoredPosition);
        Assert.Equal(Vector2.one, ((RectTransform)asleep.transform).anchoredPosition);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void SmallHelpersPoolDestroySortPickHideAndShow()
    {
        Load("game");
        var pd = Pf("pd", typeof(PoolDestroyer));
        S(pd.GetComponent<PoolDestroyer>(), "destroyOnAwake", true, "awakeDestroyDelay", 0.3f);
        var pa = Pf("pa", typeof(ParticleSystem), typeof(ParticleAutoDestroy));
        // Duration 0.2 plus a start delay of 0.1. The asserts below find the particle object still
        // present at 0.36 seconds and gone by 0.44.
        pa.GetComponent<ParticleSystem>().duration = 0.2f;
        pa.GetComponent<ParticleSystem>().startDelay = 0.1f;
        var so = Pf("so", typeof(ParticleSystem), typeof(SpriteRenderer), typeof(ParticeSorting));
        Kid(so, "c", typeof(ParticleSystem), typeof(SpriteRenderer));
        S(so.GetComponent<ParticeSorting>(), "LayerName", "FX", "LayerOrder", 7, "IsApplyForChild", true);
        var sprites = new List<Sprite> { Scenes.Blank(), Scenes.Blank() };
        var rb = Pf("rb", typeof(SpriteRenderer), typeof(RandomBackground));
        S(rb.GetComponent<RandomBackground>(), "ListSprite", sprites, "isRandomOnStart", true);
        // The platform is set to Windows before the PlattformDisable copies are made, so only
        // HideWindow matters for them.
        Host.Platform = RuntimePlatform.WindowsPlayer;
        var pl = Pf("pl", typeof(PlattformDisable));
        pl.GetComponent<PlattformDisable>().HideAndroid = true;
        // Copied while only HideAndroid is set, so this copy stays active. The copy made after
        // HideWindow is set starts hidden.
        var shown = UnityEngine.Object.Instantiate(pl);
        pl.GetComponent<PlattformDisable>().HideWindow = true;
        var st = Pf("st", typeof(StarEffect));
        Kid(st, "star_bar", typeof(Animator));
        st.GetComponent<StarEffect>().Delay = 0.3f;
        var g = new[] { pd, pa, so, rb, st }.Select(p => Place(p, V(0, -4))).ToArray();
        var hidden = UnityEngine.Object.Instantiate(pl);
        var bar = g[4].transform.Find("star_bar").GetComponent<Animator>();

        // At 0.26 seconds the pool destroyer and the star effect, both set to 0.3, have not acted
        // yet. Sorting and the background pick have already been applied.
        Host.RunSeconds(0.26f);
        Assert.True(g[0].activeSelf);
        Assert.False(bar.IsTriggerSet("show"));
        Assert.All(g[2].GetComponentsInChildren<SpriteRenderer>(), r => Assert.Equal(("FX", 7), (r.sortingLayerName, r.sortingOrder)));
        Assert.Contains(g[3].GetComponent<SpriteRenderer>().sprite, sprites);
        Assert.False(g[3].GetComponent<RandomBackground>().enabled);
        Assert.True(shown.activeSelf);
        Assert.False(hidden.activeSelf);
        // At 0.36 seconds the 0.3-second delays have passed: the pooled object is off and the star
        // bar's show trigger is set.
        Host.RunSeconds(0.1f);
        Assert.False(g[0].activeSelf);
        Assert.True(bar.IsTriggerSet("show"));
        Assert.True(g[1] != null);
        Host.RunSeconds(0.08f);
        Assert.True(g[1] == null);
    }

    [Fact]
    public void GatesPairInRegisterOrderAndUnpairedOneStaysShut()
    {
        Load("game");
        var g = new[] { G(-6, 3, 0), G(-4, 3, 0), G(-2, 3, 0) };
        Host.Frame();
        var gm = GameManager.Instance;
        // Indices follow placement order. Gates 0 and 1 pair with each other, and gate 2 has no
        // partner and stays shut.
        Assert.Equal(new[] { 0, 1, 2 }, g.Select(x => x.GateIndex));
        Assert.Same(g[1], gm.GetGateOutput(0));
        Assert.Same(g[0], gm.GetGateOutput(1));
        Assert.Null(gm.GetGateOutput(2));
        Assert.False(g[2].IsGateOpen);
        // The next gate registered pairs with the waiting gate 2 and opens both.
        var d = G(0, 3, 0);
        Host.Frame();
        Assert.Same(d, gm.GetGateOutput(2));
        Assert.True(g[2].IsGateOpen && d.IsGateOpen);
    }

    [Fact]
    public void OutputGateSendsNothingForASecondAfterSending()
    {
        Load("game");
        var a = G(-3, 2, 0);
        var b = G(3, 3, 0);
        Host.Frame();
        // This target goes in at a and out at b. The asserts below expect b to stay shut
        // afterwards.
        var t1 = Mover(V(-4.6f, 2), V(5, 0));
        Host.RunSeconds(0.2f);
        Assert.True(t1.transform.position.x > 1);
        Assert.False(b.IsGateOpen);
        Host.RunSeconds(0.4f);
        // About 0.6 seconds after sending, t2 moves up into b while it is still shut, so it stays
        // near x = 3 instead of being sent to a. b opens again by 1.0 second.
        var t2 = Mover(V(3, 1.4f), V(0, 5));
        Host.RunSeconds(0.2f);
        Assert.True(t2.transform.position.x > 2);
        Assert.False(b.IsGateOpen);
        Host.RunSeconds(0.4f);
        Assert.True(b.IsGateOpen);
    }

    [Fact]
    public void GateLeavesRestingAndJointHeldBodiesInPlace()
    {
        Load("game");
        var a = G(-3, 2, 0);
        var b = G(3, 3, 0);
        Host.Frame();
        // A target resting still inside a's trigger is not sent anywhere.
        var t = Mover(V(-3, 2), Vector3.zero);
        Host.RunFrames(2);
        Assert.Equal(V(-3, 2), t.transform.position);
        // While a joint is enabled, OutAnotherObject leaves the body where it is, even when it is
        // moving. With the joint disabled, it moves the body to b at (3, 3).
        var j = t.AddComponent<DistanceJoint2D>();
        t.GetComponent<Rigidbody2D>().velocity = V(1, 0);
        b.OutAnotherObject(a.gameObject, t);
        Assert.Equal(V(-3, 2), t.transform.position);
        j.enabled = false;
        b.OutAnotherObject(a.gameObject, t);
        Assert.Equal(V(3, 3), t.transform.position);
    }
}
