/*
 * Checks player save data, screen fitting for the design area, the Hashtable wrapper and the
 * singleton base. The save tests read, overwrite and corrupt player.data under persistentDataPath,
 * then reload it through Player.LoadData. xUnit creates a new instance for each test and calls
 * Dispose afterwards, so DeviceId, which one test changes, is restored for the tests that follow.
 */
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using H = Assets.Scripts.Utils.Hashtable;
using M = ResolutionManager.ResolutionScale;

public class ProgressTests : GameTest, System.IDisposable
{
    /// <summary>
    /// This captures the device id before any test changes it, so Dispose can restore it.
    /// </summary>
    readonly string device = Host.DeviceId;

    public void Dispose() { Host.DeviceId = device; }

    static string Save { get { return Path.Combine(Application.persistentDataPath, "player.data"); } }

    static void Reload()
    {
        Player.Info = null;
        Player.LoadData();
    }

    [Fact]
    public void ProgressStartsFromDefaultAndSavesEncrypted()
    {
        Load("menu");
        // No save file exists until progress changes, and UnlockMap is what writes it.
        Assert.False(File.Exists(Save));
        Assert.Equal(0, Player.Info.CurrentMapOpen);
        Assert.Equal(0.6f, Player.AudioValue);
        Assert.Equal(0.4f, Player.MusicValue);
        Assert.Empty(Player.Info.ListMapInfos);
        Player.UnlockMap(0, 2);
        var lines = File.ReadAllLines(Save);
        // The first line is a version tag. The second line holds the data without readable field
        // names.
        Assert.Equal("1.0", lines[0]);
        Assert.DoesNotContain("CurrentMapOpen", lines[1]);
        Reload();
        Assert.Equal(1, Player.Info.CurrentMapOpen);
        Assert.Equal(2, Player.GetMapInfo(0).Star);
    }

    [Fact]
    public void OldVersionOtherDeviceOrBrokenSaveLoadsDefault()
    {
        Load("menu");
        Player.UnlockMap(0, 3);
        var good = File.ReadAllText(Save);
        System.Action<string> check = text =>
        {
            File.WriteAllText(Save, text);
            Player.Info.CurrentMapOpen = 9;
            Player.LoadData();
            Assert.Equal(0, Player.Info.CurrentMapOpen);
            Assert.Null(Player.GetMapInfo(0));
        };
        // An older version, text that cannot be read, missing data and a file from another device
        // must each load the defaults. The defaults replace the 9 set in memory.
        check("0.9" + good.Substring(3));
        check("1.0\nnot a cipher text\n");
        check("1.0\n");
        Host.DeviceId = "another-device";
        check(good);
    }

    [Fact]
    public void ReplayNeverLowersStarsOrOpenMaps()
    {
        Load("menu");
        // Lower stars for map 0 keep the 3. Unlocking map 2 opens maps up to 3, and a later unlock
        // of map 1 does not lower that. The entries keep the order in which they were added: 0, 2,
        // 1.
        Player.UnlockMap(0, 3);
        Player.UnlockMap(0, 1);
        Player.UnlockMap(2, 1);
        Player.UnlockMap(1, 2);
        Reload();
        Assert.Equal(3, Player.Info.CurrentMapOpen);
        Assert.Equal(3, Player.GetMapInfo(0).Star);
        Assert.Equal(new[] { 0, 2, 1 }, Player.Info.ListMapInfos.Select(i => i.Id));
    }

    static void Fit(M mode, float size, float left)
    {
        var r = ResolutionManager.Instance;
        r.ScaleType = mode;
        // After the mode is set, CalcPosition recomputes the camera size and left edge, which are
        // checked to three decimal places.
        r.CalcPosition();
        Assert.Equal(size, Camera.main.orthographicSize, 3);
        Assert.Equal(left, r.LeftPosition(), 3);
    }

    static Transform Scaled()
    {
        // The component gets a single 16:9 step and disables itself after one frame. Its scale
        // then shows whether the current ratio matched that step.
        var s = Scenes.Make("bg", null, typeof(ScaleForAspectRatio)).GetComponent<ScaleForAspectRatio>();
        Host.Set(s, "AspectRatioInputs", new[] { "16:9" });
        Host.Set(s, "AspectRatioScaleStep", new[] { new Vector3(2, 2, 1) });
        Host.Frame();
        Assert.False(s.enabled);
        return s.transform;
    }

    [Fact]
    public void ScreenFitsDesignAreaInEachScaleMode()
    {
        Host.SetScreen(800, 600);
        Load("menu");
        Assert.Equal(3f, Camera.main.orthographicSize, 3);
        Assert.Equal("4:3", ResolutionManager.Instance.AspectRatio);
        // At 4:3 no step matches, so the scale becomes (1, 1.25, 1). Height mode gives size 2.4
        // with a left edge of 0.8, and Width mode keeps 3 and 0.
        Assert.Equal(new Vector3(1, 1.25f, 1), Scaled().localScale);
        Fit(M.Height, 2.4f, 0.8f);
        Fit(M.Width, 3f, 0);
        Host.SetScreen(1600, 900);
        // At 1600×900, Auto gives size 2.4 with a left edge near -0.2667, the 16:9 step (2, 2, 1)
        // applies, and Width mode gives 2.25.
        Fit(M.Auto, 2.4f, -0.2667f);
        Assert.Equal("16:9", ResolutionManager.Instance.AspectRatio);
        Assert.Equal(new Vector3(2, 2, 1), Scaled().localScale);
        Fit(M.Width, 2.25f, 0);
    }

    class Solo : SA_Singleton<Solo> { }

    [Fact]
    public void HashtableReadsMissingAsNullAndYieldsEntries()
    {
        // Values set through the indexer and through IDictionary land in the same table. Missing
        // keys read as null on both paths. Both enumerations see 1 and 2, so the total is 6.
        var h = new H { ["a"] = 1 };
        ((IDictionary)h)["b"] = 2;
        Assert.Null(h["x"]);
        Assert.Null(((IDictionary)h)["x"]);
        var n = 0;
        foreach (DictionaryEntry e in (IEnumerable)h) n += (int)e.Value;
        foreach (DictionaryEntry e in h) n += (int)h[e.Key];
        Assert.Equal(6, n);
    }

    [Fact]
    public void SingletonIsMadeOnceAndGoneForGoodAfterDestroy()
    {
        // Instance creates an object named after the type and returns the same one each time.
        // After it is destroyed, Instance stays null even when a new Solo is added.
        var s = Solo.Instance;
        Assert.Equal("Solo", s.name);
        Assert.Same(s, Solo.Instance);
        Object.DestroyImmediate(s.gameObject);
        Scenes.Make("again", null, typeof(Solo));
        Assert.Null(Solo.Instance);
    }
}
