using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    static MenuStateController Menu => MenuStateController.Instance;

    static GameObject Screen(string state)
    {
        foreach (MenuState s in Menu.menuStateRoot.GetComponentsInChildren<MenuState>(true))
        {
            if (s.state == state) return s.gameObject;
        }
        return null;
    }

    static void Press(KeyCode key)
    {
        Input.SetKey(key, true);
        PlayerLoop.Step();
        Input.SetKey(key, false);
    }

    [Fact]
    public void TabOpensScreenAndEscapeAndBackLinkReturnThroughTheHierarchy()
    {
        var changes = new List<string>();
        Action<string> changed = changes.Add;
        MenuStateController.OnStateChanged += changed;
        try
        {
            TestWorld.BeginOnPlay();
            var tab = UnityEngine.Object.FindObjectsOfType<TabButtonHelper>().First(t => t.menuState == "RANKING_VIEW");
            tab.GetComponent<Button>().onClick.Invoke();
            TestWorld.WaitState("RANKING_VIEW");
            Assert.True(Screen("RANKING_VIEW").activeSelf);
            Assert.False(Screen("PLAY_VIEW").activeSelf);
            Assert.Equal(Color.white, tab.bg.color);

            Press(KeyCode.Escape);
            TestWorld.WaitState("PLAY_VIEW");
            Assert.True(Screen("PLAY_VIEW").activeSelf);
            Assert.False(Screen("RANKING_VIEW").activeSelf);

            // PLAY_VIEW blocks back: Escape there leaves the menu where it is.
            Press(KeyCode.Escape);
            PlayerLoop.Step();
            Assert.Equal("PLAY_VIEW", Menu.GetCurrentState());

            tab.OnTabButton();
            TestWorld.WaitState("RANKING_VIEW");
            Screen("RANKING_VIEW").transform.Find("BackButton").GetComponent<Button>().onClick.Invoke();
            TestWorld.WaitState("PLAY_VIEW");
            Assert.False(Screen("RANKING_VIEW").activeSelf);
            Assert.Equal(new[] { "LOGIN_VIEW", "PLAY_VIEW", "RANKING_VIEW", "PLAY_VIEW", "RANKING_VIEW", "PLAY_VIEW" }, changes.ToArray());
        }
        finally
        {
            MenuStateController.OnStateChanged -= changed;
        }
    }

    [Fact]
    public void EarlierStateCutsTheBackStackTournamentRedirectsPlayAndRefreshReloadsTheScreen()
    {
        TestWorld.BeginOnPlay();
        Menu.OpenState("DEBUG_VIEW");
        TestWorld.WaitState("DEBUG_VIEW");
        Menu.OpenState("LOGIN_VIEW");
        TestWorld.WaitState("LOGIN_VIEW");
        // Nothing left above LOGIN_VIEW to go back to.
        Menu.BackInHierarchy();
        PlayerLoop.Step();
        Assert.Equal("LOGIN_VIEW", Menu.GetCurrentState());

        TournamentMatchHandler.RecentPlayedTournament = 7;
        try
        {
            Menu.OpenState("PLAY_VIEW");
            TestWorld.WaitState("TOURNAMENT_HUB_VIEW");
            Assert.True(Screen("TOURNAMENT_HUB_VIEW").activeSelf);
            Assert.False(Screen("LOGIN_VIEW").activeSelf);
        }
        finally
        {
            TournamentMatchHandler.RecentPlayedTournament = 0;
        }

        Menu.OpenState("PLAY_VIEW");
        TestWorld.WaitState("PLAY_VIEW");
        User.Me.Username = "Renamed";
        Menu.Refresh();
        Assert.Equal("Renamed", UnityEngine.Object.FindObjectOfType<PlayViewController>().playerName.text);
    }
    [Fact]
    public void WhileAScreenSlidesInOtherOpensAndBackAreRefusedUnlessForced()
    {
        TestWorld.BeginOnPlay();
        Menu.OpenState("DEBUG_VIEW");
        Menu.OpenState("LOGIN_VIEW");
        Menu.BackInHierarchy();
        Assert.Equal("DEBUG_VIEW", Menu.GetCurrentState());
        Menu.BackInHierarchy(true);
        TestWorld.WaitState("PLAY_VIEW");
        Assert.False(Screen("DEBUG_VIEW").activeSelf);
    }

    [Fact]
    public void PopupLoadsOnceShowsShadowAndEscapeClosesItBeforeTheMenuGoesBackButNotAWaitPopup()
    {
        TestWorld.BeginOnPlay();
        Menu.OpenState("DEBUG_VIEW");
        TestWorld.WaitState("DEBUG_VIEW");
        var popups = PopupManager.Instance;
        PopupController info = popups.OpenPopup("InfoPopup");
        info.SetHeaderAndContent("Header", "Text");
        TestWorld.RunUntil(() => info.GetComponent<CanvasGroup>().interactable);
        Assert.True(info.gameObject.activeSelf);
        Assert.Equal("Header", info.header.text);
        Assert.Equal("Text", info.content.text);
        Assert.True(popups.shadow.activeSelf);

        Press(KeyCode.Escape);
        TestWorld.RunUntil(() => !info.gameObject.activeSelf && !popups.shadow.activeSelf);
        Assert.Equal("DEBUG_VIEW", Menu.GetCurrentState());

        PopupController wait = popups.OpenPopup("WaitPopup");
        TestWorld.RunUntil(() => wait.GetComponent<CanvasGroup>().interactable);
        Press(KeyCode.Escape);
        float pressed = Time.time;
        TestWorld.RunUntil(() => Time.time - pressed > 1f);
        Assert.True(wait.gameObject.activeSelf);
        Assert.Equal("DEBUG_VIEW", Menu.GetCurrentState());
        wait.Close();
        TestWorld.RunUntil(() => !wait.gameObject.activeSelf);

        Assert.Same(info, popups.OpenPopup("InfoPopup"));
        Assert.Null(popups.OpenPopup("UpdatePopup"));
        info.Close();
        TestWorld.RunUntil(() => !info.gameObject.activeSelf);
        Press(KeyCode.Escape);
        TestWorld.WaitState("PLAY_VIEW");
        // On PLAY_VIEW, which blocks back, Escape asks whether to quit instead.
        Press(KeyCode.Escape);
        Assert.True(popups.IsPopupOpen("ExitPopup"));
        Assert.Equal("PLAY_VIEW", Menu.GetCurrentState());
    }
    [Fact]
    public void NotificationShowsTextThenHidesAfterItsTime()
    {
        TestWorld.Begin();
        TestWorld.RunUntil(TestWorld.LoggedIn);
        GameObject notice = NotificationManager.Instance.notification;
        Assert.False(notice.activeSelf);
        NotificationManager.Instance.DisplayNotification("Tier claimed", 2f);
        float shown = Time.time;
        Assert.True(notice.activeSelf);
        Assert.Equal("Tier claimed", notice.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
        TestWorld.RunUntil(() => !notice.activeSelf);
        // It shrinks away over 0.2 s from 0.6 s before its time.
        Assert.True(Time.time - shown >= 1.6f);
    }
    [Fact]
    public void MenuAndLevelMusicPlayBySceneSoundsPlayByIdAtTheSavedVolumes()
    {
        TestWorld.Begin();
        PlayerPrefs.SetFloat("SOUND_VOLUME", 0.4f);
        PlayerPrefs.SetFloat("MUSIC_VOLUME", 0.3f);
        TestWorld.RunUntil(TestWorld.LoggedIn);

        AudioSource music = MusicManager.Instance.audioSource;
        Assert.True(music.isPlaying);
        Assert.Same(MusicManager.Instance.menuMusic, music.clip);
        Assert.Equal(0.3f, music.volume);

        SoundManager sounds = SoundManager.Instance;
        Assert.Equal(0.4f, sounds.sound2D.volume);
        Assert.Equal(0.4f, sounds.sound3D.volume);
        sounds.PlaySound2D("BUTTON");
        Assert.Equal("BUTTON", sounds.sound2D.oneShot.name);
        sounds.PlaySound3D("CANNON", new Vector3(1, 2, 3));
        Assert.Equal("CANNON", sounds.sound3D.oneShot.name);
        Assert.Equal(new Vector3(1, 2, 3), sounds.sound3D.transform.position);

        var other = new GameObject("LevelMusic").AddComponent<AudioSource>();
        other.gameObject.AddComponent<MusicVolumeHelper>();
        PlayerLoop.Step();
        Assert.Equal(0.3f, other.volume);
        PlayerPrefs.SetFloat("MUSIC_VOLUME", 0.7f);
        SettingsViewController.OnChangeMusicVolume();
        Assert.Equal(0.7f, other.volume);
        Assert.Equal(0.7f, music.volume);

        // In a level, its music starts with the intro.
        UnityEngine.SceneManagement.SceneManager.LoadScene("level1_race");
        PlayerLoop.Step();
        QuantumEvent.Dispatcher.Publish(new Quantum.EventOnLevelIntroStart());
        Assert.Same(Resources.Load<AudioClip>("Music/level1_race"), music.clip);
        Assert.True(music.isPlaying);
    }

    [Fact]
    public void ArtByNameIsABlankWhereMissingAndStaysCachedUntilUnloadAll()
    {
        TestWorld.Begin();
        TestWorld.RunUntil(TestWorld.LoggedIn);
        UIArtManager art = UIArtManager.Instance;
        Sprite gems = art.GetSprite("Shop/gems1");
        Assert.Equal("gems1", gems.name);
        Assert.Same(gems, art.GetSprite("Shop/gems1"));
        art.UnloadAll();
        Assert.NotSame(gems, art.GetSprite("Shop/gems1"));
    }
}
