/*
 * Drives the menu and game scenes through a test host: the tests press buttons found by child
 * path, tap screen points or press Escape, advance simulated time, and then check panel
 * visibility, pop-up state, saved preferences, opened links and audio volumes. The host, player
 * data and pop-up state come from the base class and are shared by every helper. Delayed panel
 * changes can be seen only after time is advanced with RunSeconds or RunFrames. Exit, rate and
 * quit flows move forward only when a pop-up is answered through PopUp.Answer.
 */
using System.Collections.Generic;
using Assets.Scripts;
using Assets.Scripts.Wind.Audio;
using Assets.Scripts.Wind.Mono;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using R = NativeExtensions.PopUp.PopUpGate.PopUpResult;

public class MenuTests : GameTest
{
    /// <summary>
    /// The title that the exit confirmation pop-up must show; it is compared with PopUp.Title after
    /// Escape.
    /// </summary>
    const string Ok = "Confirm Exit?";

    /// <summary>
    /// Each call loads the menu scene again, so the audio test looks up its panel a second time
    /// after calling this twice.
    /// </summary>
    static MainMenu Menu()
    {
        Load("menu");
        return Object.FindObjectOfType<MainMenu>();
    }

    /// <summary>
    /// Transform.Find takes a slash-separated child path, and a wrong path ends in a
    /// NullReferenceException. The click invokes onClick directly, without going through input.
    /// </summary>
    static void Click(GameObject panel, string path) { panel.transform.Find(path).GetComponent<Button>().onClick.Invoke(); }
    static bool On(GameObject panel, string path) { return panel.transform.Find(path).gameObject.activeSelf; }
    /// <summary>
    /// The exit counter is kept in the RateNumber preference, and it is read here directly.
    /// </summary>
    static int Exits() { return PlayerPrefs.GetInt("RateNumber"); }

    /// <summary>
    /// The frame after the key press lets code that polls input react before the test asserts.
    /// </summary>
    static void Esc()
    {
        Host.PressKey(KeyCode.Escape);
        Host.Frame();
    }

    [Fact]
    public void PlayListsMapsAndOpenMapLoadsGame()
    {
        var m = Menu();
        // Two stars on map 0 also open map 1, so the list is expected to hold three entries: two
        // playable and one locked.
        Player.UnlockMap(0, 2);
        m.PlayGameClick();
        // The map panel appears only after a delay. It is still hidden at 1.1 s and shown with its
        // list built by 1.3 s.
        Host.RunSeconds(1.1f);
        Assert.False(m.MapPanel.activeSelf);
        Host.RunSeconds(0.2f);
        var list = m.MapPanel.transform.Find("listitem/content").gameObject;
        Assert.Equal(3, list.transform.childCount);
        Assert.True(On(list, "0/star2") && !On(list, "0/star3") && !On(list, "1/lock") && On(list, "2/lock"));
        // Clicking the locked third map must not start a game.
        Click(list, "2");
        Host.Frame();
        Assert.Null(Object.FindObjectOfType<GameManager>());
        // Map 1 is open, so within two frames it sets Player.MapId, loads the game scene and
        // removes the menu.
        Click(list, "1");
        Host.RunFrames(2);
        Assert.Equal(1, Player.MapId);
        Assert.NotNull(Object.FindObjectOfType<GameManager>().CurrentMap);
        Assert.Null(Object.FindObjectOfType<MainMenu>());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TapOnPlaySpriteStartsPlay()
    {
        var m = Menu();
        // The taps at the origin before this frame and the tap away from the sprite at (3, 2) must
        // all leave the main panel showing.
        Host.Tap(Camera.main.WorldToScreenPoint(Vector3.zero));
        Host.Tap(Camera.main.WorldToScreenPoint(Vector3.zero));
        Host.Frame();
        TapAt(new Vector3(3, 2));
        Assert.True(m.IsMainPanelActive());
        var taps = 0;
        // Listening on the sprite's private _onTap event shows that the later tap fires it exactly
        // once over five frames.
        Host.Get<UnityEvent>(Object.FindObjectOfType<Sprite2DTapEvent>(), "_onTap").AddListener(() => taps++);
        Host.Tap(Camera.main.WorldToScreenPoint(Vector3.zero), 5);
        Host.RunFrames(5);
        Assert.Equal(1, taps);
        Assert.False(m.IsMainPanelActive());
        Host.RunSeconds(1.3f);
        Assert.True(m.MapPanel.activeSelf);
    }

    [Fact]
    public void ShopOpensAfterHideAndCloseShowsMainPanel()
    {
        var m = Menu();
        // The shop opens only after the main panel hides: it is inactive at 1.1 s and active by
        // 1.3 s. A facebook click during that change opens no link.
        Click(m.MainPanel, "shop");
        Host.RunSeconds(1.1f);
        Assert.False(m.ShopPanel.activeSelf);
        Click(m.MainPanel, "facebook");
        Assert.Empty(Host.OpenedUrls);
        Host.RunSeconds(0.2f);
        Assert.True(m.ShopPanel.activeSelf);
        // Close hides the shop and shows the main panel at once, with no time advanced.
        Click(m.ShopPanel, "close");
        Assert.False(m.ShopPanel.activeSelf);
        Assert.True(m.IsMainPanelActive());
    }

    [Fact]
    public void RateAndSocialButtonsOpenTheirLinks()
    {
        var m = Menu();
        // The store link follows the current platform, so Android is set before the rate click.
        Host.Platform = RuntimePlatform.Android;
        Click(m.MainPanel, "rate");
        Assert.Equal("https://store.example/android/frozen-targets", PopUp.Url);
        // Answering Success marks the player as rating, both in Player.Info and in the IsRating
        // preference, and does not quit.
        PopUp.Answer(R.Success);
        Assert.True(Player.Info.IsRating);
        Assert.Equal(1, PlayerPrefs.GetInt("IsRating"));
        Assert.False(Host.QuitCalled);
        Host.Platform = RuntimePlatform.IPhonePlayer;
        Assert.Equal("https://store.example/ios/frozen-targets", GameSetting.StoreAppUrl);
        // Each social click waits 1.1 s first, because a link opened within one second of the
        // previous one is dropped.
        Host.RunSeconds(1.1f);
        Click(m.MainPanel, "facebook");
        Host.RunSeconds(1.1f);
        Click(m.MainPanel, "twitter");
        Assert.Equal(new[] { GameSetting.FacebookUrl, GameSetting.TwitterUrl }, Host.OpenedUrls);
    }

    [Fact]
    public void EscapeCountsExitsConfirmsQuitsAndCountsPlay()
    {
        // Two cancelled confirmations count two exits. The third Escape resets the count to 0 and
        // shows the rate pop-up with the store link. Cancelling that pop-up leads to the exit
        // confirmation, and answering Success there quits.
        Menu();
        for (var i = 0; i < 2; i++)
        {
            Esc();
            Assert.Equal(Ok, PopUp.Title);
            PopUp.Answer(R.Cancel);
        }
        Assert.Equal(2, Exits());
        Assert.False(Host.QuitCalled);
        Esc();
        Assert.Equal(0, Exits());
        Assert.Equal(GameSetting.StoreAppUrl, PopUp.Url);
        PopUp.Answer(R.Cancel);
        Assert.Equal(Ok, PopUp.Title);
        PopUp.Answer(R.Success);
        Assert.True(Host.QuitCalled);
        Host.Frame();
        // Reloading the saved data after the quit shows one counted play.
        Player.Info = null;
        Player.LoadData();
        Assert.Equal(1, Player.Info.NumPlay);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void RatingFromExitPromptQuitsAndStopsCounting()
    {
        // Starting with two counted exits makes the next Escape show the rate prompt. Answering
        // Success there quits and marks the player as rating.
        PlayerPrefs.SetInt("RateNumber", 2);
        Menu();
        Esc();
        Assert.NotNull(PopUp.Url);
        PopUp.Answer(R.Success);
        Assert.True(Host.QuitCalled);
        Assert.True(Player.Info.IsRating);
        // Once the player has rated, Escape resets the count but shows only the exit confirmation.
        PopUp.Answer(R.Cancel);
        Esc();
        Assert.Equal(0, Exits());
        Assert.Equal(Ok, PopUp.Title);
    }

    [Fact]
    public void WithoutConfirmExitQuitsOnceTheRatePromptIsAnsweredAndRateOffNeverPrompts()
    {
        PlayerPrefs.SetInt("RateNumber", 2);
        Menu();
        var rate = Object.FindObjectOfType<RateMyApp>();
        // With the confirmation off, the app quits as soon as the rate prompt is answered, even
        // when the answer is Cancel.
        rate.PopUpConfirmOnExit = false;
        Esc();
        Assert.Equal(GameSetting.StoreAppUrl, PopUp.Url);
        Assert.False(Host.QuitCalled);
        PopUp.Answer(R.Cancel);
        Assert.True(Host.QuitCalled);
        Host.QuitCalled = false;
        // With the rate prompt also off, three Escapes quit without any pop-up and leave the count
        // at 0.
        rate.PopUpRateOnExit = false;
        for (var i = 0; i < 3; i++) Esc();
        Assert.Equal(0, Exits());
        Assert.False(PopUp.IsShowing);
        Assert.True(Host.QuitCalled);
    }

    [Fact]
    public void MutedSoundPlaysSilentWhileUnmutedMusicPlays()
    {
        Menu();
        var a = Object.FindObjectOfType<AudioPanel>().gameObject;
        // Clicking both toggles mutes both and shows both disable overlays. A second music click
        // unmutes music only.
        Click(a, "audio");
        Click(a, "music");
        Assert.True(On(a, "audio/disable") && On(a, "music/disable"));
        Assert.Equal(0f, Player.MusicValue);
        Click(a, "music");
        Assert.False(On(a, "music/disable"));
        Load("game");
        var sounds = Host.Get<Dictionary<int, AudioMono>>(AudioManager.Instance, "_sounds");
        // With audio muted and music unmuted, the first clip plays at volume 0. The clip played
        // with both flags true plays at 0.4, the music default.
        var s = AudioManager.Instance.PlayAudio(Scenes.Clip("s"), false, false);
        var u = AudioManager.Instance.PlayAudio(Scenes.Clip("u"), true, true);
        Assert.Equal(0f, sounds[s].GetComponent<AudioSource>().volume);
        Assert.Equal(0.4f, sounds[u].GetComponent<AudioSource>().volume);
        // A null clip returns id 0 and adds no entry, so _sounds still holds two entries.
        Assert.Equal(0, AudioManager.Instance.PlayAudio(null, false, false));
        Assert.Equal(2, sounds.Count);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void SoundStoppedBeforeItsEndLeavesTheNextSoundInItsSlotPlaying()
    {
        Load("game");
        var am = AudioManager.Instance;
        var sounds = Host.Get<Dictionary<int, AudioMono>>(am, "_sounds");
        // Clip b takes over clip a's slot, and by 0.45 s the slot is inactive. A new 2-second clip
        // c is given the same slot and must still be playing 0.5 s later, so the end of an earlier
        // clip does not stop the sound that now owns the slot.
        var slot = sounds[am.PlayOnlyOneSound(Scenes.Clip("a"))];
        Host.Frame();
        am.PlayOnlyOneSound(Scenes.Clip("b"));
        Host.RunSeconds(0.45f);
        Assert.False(slot.gameObject.activeSelf);
        Assert.Same(slot, sounds[am.PlayAudio(new AudioClip("c", 2), false, false)]);
        Host.RunSeconds(0.5f);
        Assert.True(slot.gameObject.activeSelf && slot.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void AudioToggleRestoresDefaultAndSavedMuteShowsOverlay()
    {
        Menu();
        var a = Object.FindObjectOfType<AudioPanel>().gameObject;
        // Muting audio stores 0, and unmuting restores the 0.6 default rather than the earlier
        // 0.9.
        Player.AudioValue = 0.9f;
        Click(a, "audio");
        Assert.Equal(0f, Player.AudioValue);
        Click(a, "audio");
        Assert.Equal(0.6f, Player.AudioValue);
        // The saved music value of 0 is what the reloaded menu shows, not the unsaved 0.4.
        Player.MusicValue = 0;
        Player.SaveData();
        Player.MusicValue = 0.4f;
        Menu();
        a = Object.FindObjectOfType<AudioPanel>().gameObject;
        Assert.True(On(a, "music/disable") && !On(a, "audio/disable"));
    }

    [Fact]
    public void LinkWithinOneSecondOfLastIsDropped()
    {
        // Time is advanced past the first second so that link a opens. Link b, one frame after a,
        // is dropped. Link c, 49 frames after a, is also dropped. Link d, two frames later, opens,
        // so a dropped link does not restart the window.
        Host.RunSeconds(1.1f);
        UiApplication.OpenURL("a");
        Host.Frame();
        UiApplication.OpenURL("b");
        Host.RunFrames(48);
        UiApplication.OpenURL("c");
        Host.RunFrames(2);
        UiApplication.OpenURL("d");
        Assert.Equal(new[] { "a", "d" }, Host.OpenedUrls);
    }
}
