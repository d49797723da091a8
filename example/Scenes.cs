/*
 * Builds the two scenes in code for the example. Register hands the menu and game builders to
 * Host, and each builder creates the camera, settings, managers, prefabs and UI that the game
 * scripts look up. It fills serialized fields either directly or through Host.Set by field name.
 * Make and Prefab are the shared helpers, and Map builds the one level layout the game scene uses
 * for all three map slots. Several names chosen here, such as rocket, start, lock and star1 to
 * star3, are the exact strings the game code searches for.
 */
using System;
using Assets.Scripts;
using Assets.Scripts.Wind;
using Assets.Scripts.Wind.Audio;
using Assets.Scripts.Wind.Mono;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The objects the "menu" and "game" scene files hold: objects, prefabs and field values, no game logic.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        Host.RegisterScene("menu", Menu);
        Host.RegisterScene("game", Game);
    }

    /// <summary>
    /// Makes an object with the given components; because worldPositionStays is false, a child
    /// under a non-null parent keeps its own local position, rotation and scale.
    /// </summary>
    public static GameObject Make(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    public static GameObject Prefab(string name, params Type[] components)
    {
        return Host.Prefab(Make(name, null, components));
    }

    public static AudioClip Clip(string name) { return new AudioClip(name, 0.5f); }
    /// <summary>
    /// A 20 by 20 pixel sprite at 100 pixels per unit, so 0.2 world units square; each call gives a
    /// new instance.
    /// </summary>
    public static Sprite Blank() { return new Sprite(new Rect(0, 0, 20, 20), 100); }

    /// <summary>
    /// Both scenes share this setup; only the game scene passes shake, adding the CameraShake that
    /// UIManager.ShakeCamera looks for.
    /// </summary>
    static GameSettingMono Common(bool shake)
    {
        var camera = Make("Main Camera", null, typeof(Camera));
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 0, -10);
        if (shake)
        {
            var cameraShake = camera.AddComponent<CameraShake>();
            cameraShake.ShakeAmmount = 0.1f;
            cameraShake.ShakeTime = 0.5f;
        }
        Make("ResolutionManager", null, typeof(ResolutionManager)).GetComponent<ResolutionManager>().ScaleType = ResolutionManager.ResolutionScale.Auto;

        var setting = Make("GameSetting", null, typeof(GameSettingMono)).GetComponent<GameSettingMono>();
        setting.Version = "1.0";
        setting.TotalMap = 3;
        setting.GameName = "Frozen Targets";
        setting.StoreAndroidUrl = "https://store.example/android/frozen-targets";
        setting.StoreIOSUrl = "https://store.example/ios/frozen-targets";
        setting.StoreWindowsUrl = "https://store.example/windows/frozen-targets";
        setting.FacebookUrl = "https://social.example/facebook/frozen-targets";
        setting.TwitterUrl = "https://social.example/twitter/frozen-targets";
        return setting;
    }

    static void Button(string name, Transform parent, UnityAction onClick)
    {
        Make(name, parent, typeof(ButtonSound)).GetComponent<Button>().onClick.AddListener(onClick);
    }

    static void Menu()
    {
        var setting = Common(false);
        var rate = Make("RateMyApp", null, typeof(RateMyApp)).GetComponent<RateMyApp>();
        rate.PopUpRateOnExit = true;
        rate.PopUpConfirmOnExit = true;

        var canvas = Make("Canvas", null, typeof(RectTransform));
        var menu = Make("MainMenu", null, typeof(MainMenu)).GetComponent<MainMenu>();
        menu._rate = rate;
        menu._setting = setting;
        menu.MainPanel = Make("MainPanel", canvas.transform, typeof(Animator));
        menu.MapPanel = Make("MapPanel", canvas.transform);
        menu.ShopPanel = Make("ShopPanel", canvas.transform);
        menu.ShopPanel.SetActive(false);
        Button("shop", menu.MainPanel.transform, menu.ShopMenuClick);
        Button("rate", menu.MainPanel.transform, menu.GotoRate);
        Button("facebook", menu.MainPanel.transform, menu.GotoFacebook);
        Button("twitter", menu.MainPanel.transform, menu.GotoTwitter);
        Button("close", menu.ShopPanel.transform, menu.ExitShopPanelClick);

        // The item's children must be named lock and star1 to star3, since UIMapList.CreateMap and
        // Program find them by name on every copy.
        var item = Prefab("item", typeof(RectTransform), typeof(Button));
        Make("lock", item.transform);
        for (var n = 1; n <= 3; n++) Make("star" + n, item.transform);
        var list = Make("content", Make("listitem", menu.MapPanel.transform).transform, typeof(UIMapList));
        Host.Set(list.GetComponent<UIMapList>(), "_itemPrefab", item.GetComponent<Button>());

        var audio = Make("AudioPanel", canvas.transform, typeof(AudioPanel));
        Make("disable", Make("audio", audio.transform, typeof(Button)).transform);
        Make("disable", Make("music", audio.transform, typeof(Button)).transform);

        // The collider lets a tap hit the play sprite; its _onTap event calls
        // MainMenu.PlayGameClick.
        var play = Make("play", null, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Sprite2DTapEvent));
        var onTap = new UnityEvent();
        onTap.AddListener(menu.PlayGameClick);
        Host.Set(play.GetComponent<Sprite2DTapEvent>(), "_onTap", onTap);
    }

    static void Game()
    {
        Common(true);
        // These prefab names matter: ObjectPool matches free objects by name, and GameManager asks
        // the pool for rocket by name.
        var dot = Prefab("dot", typeof(SpriteRenderer));
        var sound = Prefab("sound", typeof(AudioSource), typeof(AudioMono));
        var explosion = Prefab("explosion", typeof(ParticleSystem), typeof(ParticleAutoDestroy));
        explosion.GetComponent<ParticleSystem>().duration = 0.5f;

        var rocket = Prefab("rocket", typeof(Rigidbody2D), typeof(PolygonCollider2D), typeof(ConstantForce2D), typeof(Animator));
        rocket.tag = "Rocket";
        rocket.transform.localScale = new Vector3(0.5f, 0.25f, 1);
        Make("effect", rocket.transform, typeof(ParticleSystem));
        Make("bg", rocket.transform, typeof(SpriteRenderer));
        var rk = rocket.AddComponent<Rocket>();
        rk.TrajectoryPrefab = dot;
        rk.MinX = -10;
        rk.MaxX = 10;
        rk.MinY = -6;
        rk.MaxY = 8;
        Host.Set(rk, "DistanceDrawPath", 0.5f);
        Host.Set(rk, "_speedShoot", 60f);
        Host.Set(rk, "_effectBomb", explosion);
        Host.Set(rk, "_shootAudio", Clip("shoot"));
        Host.Set(rk, "_bombAudio", Clip("bomb"));

        var pool = Make("ObjectPool", null, typeof(ObjectPool)).GetComponent<ObjectPool>();
        // With pooledAmount 3, ObjectPool.Start prewarms 3 copies of each of the three prefabs, 9
        // inactive objects in all.
        Host.Set(pool, "pooledObjects", new[] { rocket, dot, sound });
        Host.Set(pool, "pooledAmount", 3);
        // AudioManager takes its sound objects from the pool through this prefab, so it uses the
        // prewarmed sound copies.
        Host.Set(Make("AudioManager", null, typeof(AudioManager)).GetComponent<AudioManager>(), "_soundPrefab", sound);
        Host.Set(Make("UIManager", null, typeof(UIManager)).GetComponent<UIManager>(), "_targetStarPosition", new Vector3(-3.5f, 2f, 0));

        var game = Make("GameManager", null, typeof(GameManager)).GetComponent<GameManager>();
        var map = Map();
        // One layout serves all three map ids; GameManager.Start instantiates the entry at
        // PlayerData.MapId, so each play gets a fresh copy.
        game.Maps = new[] { map, map, map };
        game.ShootForce = 1200;
        // With NumRocket 3 the player can fire three times before GameManager can declare a loss.
        game.NumRocket = 3;
        game.WinPanel = Make("WinPanel", null);
        game.WinPanel.SetActive(false);
        game.LosePanel = Make("LosePanel", null);
        game.LosePanel.SetActive(false);
    }

    /// <summary>One map: a "start", a frozen target resting on a bar, and a star on the way to it.</summary>
    public static GameObject Map()
    {
        var map = Prefab("map");
        // Rockets leave from this point, which GameManager._fire finds by the name start; from
        // (-3, 0) toward the target at (3, 0), the shot angle is 0 degrees.
        Make("start", map.transform).transform.position = new Vector3(-3, 0);

        var bar = Make("bar", map.transform, typeof(PatternBar));
        bar.tag = "Pattern";
        bar.transform.position = new Vector3(3, -0.35f);
        // The bar's collider is 0.3 high around y -0.35, so its top edge is at -0.2. That is where
        // the bottom of the target's 0.4-high collider, centred at y 0, lies, so the target rests
        // on the bar.
        bar.GetComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.3f);
        var pattern = bar.GetComponent<PatternBar>();
        pattern.CenterSprite = Blank();
        pattern.LeftCorner = CornerType.NoThing;
        pattern.RightCorner = CornerType.NoThing;

        var target = Make("target", map.transform, typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(Target));
        target.tag = "Target";
        target.transform.position = new Vector3(3, 0);
        target.GetComponent<BoxCollider2D>().size = new Vector2(0.4f, 0.4f);
        var frozen = target.GetComponent<Target>();
        frozen.FrostSprite = Blank();
        // Separate sprite instances let Program tell thawed from frozen by comparing references.
        frozen.NormalSprite = Blank();
        Host.Set(frozen, "itemObj", Prefab("thaw", typeof(ParticleSystem), typeof(ParticleAutoDestroy)));
        Host.Set(frozen, "clips", new[] { Clip("thawed") });

        // Its position is left at the map's origin, on the straight line between start and target,
        // and the trigger collider lets a rocket pass through it.
        var star = Make("star", map.transform, typeof(SpriteRenderer), typeof(Animator), typeof(BoxCollider2D), typeof(Star));
        star.GetComponent<BoxCollider2D>().isTrigger = true;
        Make("effect", star.transform, typeof(ParticleSystem));
        Host.Set(star.GetComponent<Star>(), "sound", Clip("star"));
        return map;
    }
}
