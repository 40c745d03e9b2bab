/*
 * Tests the menu scene through Play.Menu, which clears static state, applies an optional prefs
 * callback and starts on scene 0. The helpers find objects by name and read tower states, labels,
 * floor and UI colours, and the root "Blocks" objects that an unlock explosion leaves. The tests
 * cover dragging the camera between the towers, unlocking towers by placed blocks, by purchase or
 * through the page link, and the store loader with its alerts. They also cover sound, ads and
 * consent, the shared colour scheme, clouds and UI effects, and some then load scene 1 to check
 * what carries over.
 */
using System.Collections.Generic;
using System.Linq;
using Soomla.Store;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Mode = ModeController.GameMode;
using S = DemoTower.ModeState;

public class MenuTests
{
    static DemoTower T(string n) => GameObject.Find(n).GetComponent<DemoTower>();
    static float CamX => Camera.main.transform.position.x;
    static Image Loader => GameObject.Find("iapLoader").GetComponent<Image>();
    /// <summary>
    /// Each test that unlocks a tower expects exactly one such root, so a replayed explosion would
    /// show up as two.
    /// </summary>
    static int Booms => Object.FindObjectsOfType<Transform>().Count(t => t.name == "Blocks" && t.parent == null);
    /// <summary>
    /// Answers a native dialog with YES. The tests expect true right after a store failure and
    /// false otherwise, reading it as whether an alert was showing.
    /// </summary>
    static bool Alert() => MobileNativeDialog.Answer(MNDialogResult.YES);
    /// <summary>
    /// Child 0 of a tower is its floor, gray from the grayscale list when locked and the scheme's
    /// floor colour when unlocked.
    /// </summary>
    static Color Floor(string n) => GameObject.Find(n).transform.GetChild(0).GetComponent<Renderer>().material.color;
    static Color Col(string n) => GameObject.Find(n).GetComponent<Graphic>().color;
    static void Loaded(int scene) => Play.Until(() => Engine.loadedScene == scene);
    // The touch released on a tower, without Host.Click's extra frame in which the store answers.
    static void Release(string n) => GameObject.Find(n).SendMessage("OnMouseUp");

    [Fact]
    public void DragSlidesFlingsAndEasesBackWhileTheHintFades()
    {
        Play.Menu();
        // A drag of -1000 moves the camera to between 11.5 and 13. The fling carries it past 25
        // within 30 frames, and it then eases back to rest at 25.
        Host.Drag(-1000);
        Assert.InRange(CamX, 11.5f, 13f);
        Host.Frames(30);
        Assert.True(CamX > 25f);
        Host.Frames(150);
        Assert.Equal(25f, CamX, 1);
        Assert.True(Col("swipe").a < 0.01f);
        // Dragged 2500 the other way, it overshoots below -20 and eases back to -8. There the
        // swipe hint, faded out at 25, is fully opaque again.
        Host.Drag(2500);
        Assert.True(CamX < -20f);
        Host.Frames(150);
        Assert.Equal(-8f, CamX, 1);
        Assert.Equal(1f, Col("swipe").a, 2);
    }

    [Fact]
    public void TowersShowLockedOrUnlockedAndANewUnlockExplodesOnce()
    {
        // The 50 placed blocks unlock the tower with no explosion played yet. The rail is owned
        // through MODE3 and its explosion is marked as played, and the ladder stays locked.
        Play.Menu(() =>
        {
            PlayerPrefs.SetInt("placedBlocks", 50);
            PlayerPrefs.SetInt("bestMode1", 7);
            BuildyBlocksSoomlaAssets.MODE3.Give(1);
            PlayerPrefs.SetInt("playedBoom3", 1);
        });
        Assert.Equal(S.UNLOCKED_NOBOOMED, T("tower").state);
        Assert.Equal(S.UNLOCKED_BOOMED, T("rail").state);
        Assert.Equal(S.LOCKED, T("ladder").state);
        // The locked ladder shows a block count of 150 on a gray floor, and the cross shows its
        // stored best, 7.
        Assert.Equal("150", T("ladder").blocks.text);
        Assert.Equal(ColorManager.Instance.grayScale[2], Floor("ladder"));
        Assert.Equal("7", T("cross").best.text);
        Assert.Equal(ColorManager.currentScheme.floorColor, Floor("cross"));
        Assert.InRange(T("cross").cubes.Cast<Transform>().Count(c => c.gameObject.activeSelf), 1, 5);
        // Within 40 frames the ladder's price has arrived. The tower has also played its explosion
        // and saved playedBoom2, so the explosion won't play again, and its best reads 0 as none
        // is stored.
        Host.Frames(40);
        Assert.Equal("$0.99", T("ladder").price.text);
        Assert.Equal(S.UNLOCKED_BOOMED, T("tower").state);
        Assert.Equal(1, PlayerPrefs.GetInt("playedBoom2"));
        Assert.Equal("0", T("tower").best.text);
        Host.Frames(60);
        // Only the tower's explosion exists, since the rail's was already marked as played.
        Assert.Equal(1, Booms);
        Assert.Empty(Play.errors);
    }

    [Fact]
    public void ClickingAnUnlockedTowerFadesIntoThatMode()
    {
        Play.Menu(() => PlayerPrefs.SetInt("placedBlocks", 50));
        // The click saves the mode at once, but the scene changes only after the fade, and the
        // loaded game is in TOWER mode.
        Host.Click("tower");
        Assert.Equal(2, PlayerPrefs.GetInt("currentMode"));
        Assert.Equal(0, Engine.loadedScene);
        Loaded(1);
        Assert.Equal(Mode.TOWER, ModeController.Instance.mode);
    }

    [Fact]
    public void BuyingALockedTowerShowsTheLoaderUntilTheStoreAnswers()
    {
        Play.Menu();
        // Releasing a locked tower starts a purchase, with the loader and spinner shown and
        // canLoad false. The store answers in the next frame: the loader hides, canLoad returns,
        // and an unpaid answer raises no alert.
        Release("rail");
        Assert.True(Loader.enabled && GameObject.Find("spinner"));
        Assert.False(MenuController.Instance.canLoad);
        Host.Frames(1);
        Assert.False(Loader.enabled || GameObject.Find("spinner"));
        Assert.True(MenuController.Instance.canLoad);
        Assert.False(Alert());
        Release("rail");
        // A store error raised before the answer shows one alert and hides the loader. The answer
        // a frame later adds no second alert, and the rail stays locked.
        StoreEvents.OnUnexpectedStoreError(1);
        Assert.True(Alert());
        Assert.False(Loader.enabled);
        Host.Frames(1);
        Assert.False(Alert());
        Assert.Equal(S.LOCKED, T("rail").state);
        // With the market answering "mode2" as paid, buying the tower unlocks it and plays its
        // explosion once, while the rail stays locked.
        Market.AnswerPaid("mode2");
        Host.Click("tower");
        Host.Frames(40);
        Assert.Equal(S.UNLOCKED_BOOMED, T("tower").state);
        Assert.Equal(1, PlayerPrefs.GetInt("playedBoom2"));
        Assert.Equal(1, Booms);
        Assert.Equal(S.LOCKED, T("rail").state);
        Assert.Empty(Play.errors);
    }

    [Theory]
    [InlineData("like")]
    [InlineData("tube")]
    public void TubeUnlocksThroughThePage(string button)
    {
        Play.Menu();
        // Both buttons open the page link, but the tube unlocks only later. Within 60 frames
        // MODE0's balance is 1 and its explosion has played once.
        Host.Click(button);
        Assert.True(Play.Printed("[app] open fb://page/"));
        Assert.Equal(S.LOCKED, T("tube").state);
        Host.Frames(60);
        Assert.Equal(1, BuildyBlocksSoomlaAssets.MODE0.GetBalance());
        Assert.Equal(S.UNLOCKED_BOOMED, T("tube").state);
        Assert.Equal(1, PlayerPrefs.GetInt("playedBoom0"));
        Assert.Equal(1, Booms);
    }

    [Fact]
    public void SoundButtonFlipsPrefIconAndMute()
    {
        Play.Menu();
        var src = SoundManager.Instance.GetComponent<AudioSource>();
        var icon = GameObject.Find("sound").GetComponent<Image>();
        // Each click flips the soundOff pref, the icon sprite and the AudioSource mute together,
        // and the next click restores all three.
        Host.Click("sound");
        Assert.True(PlayerPrefs.GetInt("soundOff") == 1 && icon.sprite.name == "soundOff" && src.mute);
        Host.Click("sound");
        Assert.False(PlayerPrefs.GetInt("soundOff") == 1 || icon.sprite.name == "soundOff" || src.mute);
    }

    [Fact]
    public void AchievementsSignInThenShow()
    {
        Play.Menu();
        Host.Click("achievements");
        Assert.True(GooglePlayConnection.Instance.IsConnected);
        Assert.False(Play.Printed("achievements shown"));
        Host.Click("achievements");
        Assert.True(Play.Printed("[gplay] achievements shown"));
    }

    [Fact]
    public void NoAdsAsksTheStoreAndAdsStayWhenUnpaid()
    {
        Play.Menu();
        Host.Click("noads");
        // The store answers on the next frame. Unpaid, the no-ads balance stays 0 and the button
        // remains.
        Host.Frames(1);
        Assert.True(Play.Printed("[store] buy no_ads: market answered unpaid"));
        Assert.Equal(0, BuildyBlocksSoomlaAssets.NO_ADS_LTVG.GetBalance());
        Assert.NotNull(GameObject.Find("noads"));
    }

    [Fact]
    public void RestoreAsksTheStoreAndOnlyAFailureShowsTheAlert()
    {
        Play.Menu();
        Host.Click("restore");
        Assert.True(Play.Printed("[store] restore transactions"));
        Assert.False(Alert());
        // The click without Host's extra frame, so the failure arrives before the market's answer.
        GameObject.Find("restore").GetComponent<Button>().onClick.Invoke();
        // Only the failed restore raises the alert and hides the loader, and the market's answer a
        // frame later adds none.
        StoreEvents.OnRestoreTransactionsFinished(false);
        Assert.True(Alert());
        Assert.False(Loader.enabled);
        Host.Frames(1);
        Assert.False(Alert());
    }

    [Fact]
    public void RateOpensTheStorePage()
    {
        Play.Menu();
        Host.Click("rate");
        Assert.True(Play.Printed("[app] open market://details?id=com.example.buildyblocks"));
    }

    [Fact]
    public void BackKeyAsksBeforeQuitting()
    {
        Play.Menu();
        // Each Escape opens a confirm dialog. Answering no leaves the app running, and answering
        // yes requests quit.
        Host.Key(KeyCode.Escape);
        Assert.True(Host.Answer(false));
        Assert.False(Engine.quitRequested);
        Host.Key(KeyCode.Escape);
        Assert.True(Host.Answer(true));
        Assert.True(Engine.quitRequested);
    }

    [Fact]
    public void MenuAdsConsentBannerAndTestSuite()
    {
        // With shouldLoadBanner set, the menu shows the consent popup and, within 100 frames, a
        // banner that lifts the buttons to 65.
        Play.Menu(() => MenuController.shouldLoadBanner = true);
        Assert.True(Play.Printed("[consent] popup shown"));
        Host.Frames(100);
        Assert.Equal(65f, GameObject.Find("buts").GetComponent<RectTransform>().anchoredPosition.y);
        Host.Click("hztest");
        Assert.True(Play.Printed("[ads] mediation test suite shown"));
        // The second Play.Menu starts a fresh console capture, so the consent check covers only
        // this start. Owning no-ads skips consent and removes the no-ads button.
        Play.Menu(() => BuildyBlocksSoomlaAssets.NO_ADS_LTVG.Give(1));
        Assert.False(Play.Printed("[consent]"));
        Assert.Null(GameObject.Find("noads"));
    }

    [Fact]
    public void OneSchemePaintsBothScenesAndRandomizersRecolour()
    {
        Play.Menu();
        var s = ColorManager.currentScheme;
        Assert.Equal(s.textColor, Col("news"));
        Assert.Equal(s.outlineColor, Col("sound"));
        Assert.Equal(s.bg, GameObject.Find("bgGrad").GetComponent<SpriteRenderer>().sprite);
        GameObject cube = T("cross").cubes.GetChild(0).gameObject;
        var seen = new HashSet<Color>();
        // Over 900 frames, each time cube 0 of the cross tower turns active again its colour is
        // recorded. More than one colour must appear, all from ColorManager's palette.
        for (int i = 0; i < 900; i++)
        {
            bool was = cube.activeSelf;
            Host.Frames(1);
            if (!was && cube.activeSelf) seen.Add(cube.GetComponent<Renderer>().material.color);
        }
        Assert.True(seen.Count > 1);
        Assert.Subset(ColorManager.Instance.colors.ToHashSet(), seen);
        // ColorManager.currentScheme is static, so the game scene paints its score text and ground
        // from the same scheme object.
        Host.Click("cross");
        Loaded(1);
        Assert.Same(s, ColorManager.currentScheme);
        Assert.Equal(s.textColor, Col("score"));
        Assert.Equal(s.floorColor, GameObject.Find("ground").GetComponent<Renderer>().sharedMaterial.color);
    }

    [Fact]
    public void CloudsSpawnEachSecondDriftAndTheOldestGoPast40()
    {
        Play.Menu();
        var clouds = CloudSpawner.Instance.clouds;
        Cloud first = clouds[0];
        float x = first.transform.position.x;
        // After 130 frames three clouds exist, and the first has moved 0.15 per frame, 130 × 0.15
        // = 19.5 along x.
        Host.Frames(130);
        Assert.Equal(3, clouds.Count);
        Assert.Equal(x + 130 * 0.15f, first.transform.position.x, 1);
        // After 2700 more frames the list holds 40 clouds and the first is destroyed, which
        // Unity's bool check on a destroyed object reports as false.
        Host.Frames(2700);
        Assert.Equal(40, clouds.Count);
        Assert.False(first);
        // In a hardcore game the clouds move at a speed between 2 and 4.
        Play.Game(Mode.CROSS, true);
        Assert.InRange(CloudSpawner.Instance.clouds[0].speed, 2f, 4f);
    }

    [Fact]
    public void FlashingFadesBillboardScrollsAndMoverSlidesAtGameOver()
    {
        Play.Menu();
        // Within 30 frames the news shows a scrolled slice of its message, and tapToPlay then
        // fades to 0 and back to 1.
        Play.Until(() => Play.Text("news") == "R NEW: HARDCORE MODE IN EVERY TOWE", 30);
        Play.Until(() => Col("tapToPlay").a == 0f, 60);
        Play.Until(() => Col("tapToPlay").a == 1f, 60);
        // A UIEffect added at alpha 1 must not hang, so two frames run on a task with a 5 second
        // limit.
        UIEffect still = GameObject.Find("swipe").AddComponent<UIEffect>();
        still.alpha = 1f;
        Assert.True(System.Threading.Tasks.Task.Run(() => Host.Frames(2)).Wait(5000), "flashing at its own alpha froze");
        Play.Game(Mode.CROSS);
        // The end panel's first child is taken before game over. It starts 400 below its place and
        // slides there within 80 frames.
        var buts = (RectTransform)Object.FindObjectOfType<GameActions>().endPanel.transform.GetChild(0);
        Play.GameOver();
        Assert.Equal(-400f, buts.anchoredPosition.y);
        Play.Until(() => buts.anchoredPosition == Vector2.zero, 80);
    }

    [Fact]
    public void OneSoundManagerPlaysEachClipUnlessSoundIsOff()
    {
        Play.Menu();
        var sm = SoundManager.Instance;
        // The menu's SoundManager survives the load into the game scene as the only one, and the
        // click and play sounds are printed.
        Host.Click("cross");
        Loaded(1);
        Host.Frames(1);
        Assert.Same(sm, Object.FindObjectsOfType<SoundManager>().Single());
        Assert.True(Play.Printed("[sound] click") && Play.Printed("[sound] play"));
        // With soundOff stored, the manager starts muted and no sound line is printed.
        Play.Menu(() => PlayerPrefs.SetInt("soundOff", 1));
        Host.Click("cross");
        Loaded(1);
        Assert.True(SoundManager.Instance.GetComponent<AudioSource>().mute);
        Assert.False(Play.Printed("[sound]"));
    }
}
