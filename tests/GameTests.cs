/*
 * Plays rounds of the game scene through the Play helpers. Play.Game clears the static state and
 * writes the mode prefs, then lets an optional callback override them before it loads scene 1 and
 * steps one frame. Taps are timed by watching the current block's motion frame by frame. Each test
 * then checks GameController fields, UI texts found by object name, PlayerPrefs and the lines
 * printed to the captured console. Play.errors collects messages logged as exceptions, so an empty
 * list means no script threw during the round.
 */
using UnityEngine;
using Xunit;
using Mode = ModeController.GameMode;

public class GameTests
{
    /// <summary>
    /// Each mode plays a perfect tap, a plain tap and a miss. In TUBE the first tap comes at once
    /// and scores 1 instead of the perfect 2. Its second tap waits until the block has turned to
    /// within 3 degrees of the first block, and that scores 2. So both kinds reach 3 after two
    /// taps: 2 + 1 for CROSS, 1 + 2 for TUBE.
    /// </summary>
    [Theory]
    [InlineData(Mode.CROSS)]
    [InlineData(Mode.TUBE)]
    [InlineData(Mode.TOWER)]
    [InlineData(Mode.RAIL)]
    [InlineData(Mode.LADDER)]
    public void RoundScoresPerfectAndPlainBlocks(Mode mode)
    {
        Play.Game(mode);
        Block first = Play.Current;
        float camY = Camera.main.transform.position.y;
        if (mode == Mode.TUBE) Host.Tap();
        else Play.TapAt(Play.Mid(first));
        int firstScore = mode == Mode.TUBE ? 1 : 2;
        Assert.Equal(firstScore, Play.Gc.score);
        // The perfect label holds a newline and a trailing space after "+2", so the string must
        // match exactly.
        Assert.Equal(mode == Mode.TUBE ? "+1" : "PERFECT!\n+2 ", Play.Text("bonusR"));
        Play.NextBlock();
        // The score label is read only after the next block spawns, when it shows the first tap's
        // points as plain digits.
        Assert.Equal(firstScore + string.Empty, Play.Text("score"));
        Block second = Play.Current;
        if (mode == Mode.TUBE) Play.TapAtTurn(first.transform.rotation);
        else Play.TapAt(Vector3.MoveTowards(Play.Mid(second), second.properties.startPosition, 1f));
        Assert.Equal(firstScore + (mode == Mode.TUBE ? 2 : 1), Play.Gc.score);
        // Compared to 3 decimal places, the second TUBE block ends at the first block's yaw.
        if (mode == Mode.TUBE) Assert.Equal(first.transform.eulerAngles.y, second.transform.eulerAngles.y, 3);
        Play.NextBlock();
        // Thirty frames after the second placement the round is still running and the camera has
        // risen above its starting height.
        Host.Frames(30);
        Assert.Equal(GameController.GamePhase.PLAYING, Play.Gc.phase);
        Assert.True(Camera.main.transform.position.y > camY);
        Play.GameOver();
        // The leaderboard id ends with the mode's integer value, so each mode submits to its own
        // board.
        Assert.True(Play.Printed("[gplay] submit score " + Play.Gc.score + " to CgkIlb_mode" + (int)mode + "\n"));
        Assert.Empty(Play.errors);
    }

    [Fact]
    public void GameOverAddsTotalsOnceThenTapRestarts()
    {
        // Play.Game writes totalGames 1 first, so the callback only adds a stored best of 5, which
        // this round's 3 points do not beat.
        Play.Game(Mode.CROSS, prefs: () => PlayerPrefs.SetInt("bestMode1", 5));
        Play.TapAt(Play.Mid(Play.Current));
        Play.NextBlock();
        Play.GameOver();
        // After 200 frames the end screen has settled, and a listener added then sees no block
        // fall in 10 more frames.
        Host.Frames(200);
        int falls = 0;
        EventsManager.Instance.onBlockFall += () => falls++;
        Host.Frames(10);
        Assert.Equal(0, falls);
        Assert.Equal(5, PlayerPrefs.GetInt("bestMode1"));
        Assert.Equal(Play.Gc.blockCount, PlayerPrefs.GetInt("placedBlocks"));
        // totalGames goes from 1 to 2 and the totals hold this round only, 3 points with one
        // perfect hit, so the end is counted once although frames keep running.
        Assert.Equal(2, PlayerPrefs.GetInt("totalGames"));
        Assert.Equal(3, PlayerPrefs.GetInt("totalScore"));
        Assert.Equal(1, PlayerPrefs.GetInt("totalPerfectHits"));
        Assert.True(Play.Printed("[gplay] unlock achievement CgkIach_1_games"));
        Assert.True(Play.Printed("[gplay] submit score 3 to CgkIlb_mode1\n"));
        Assert.True(Camera.main.fieldOfView > 60f);
        Assert.NotNull(GameObject.Find("endPanel"));
        Assert.Equal(0.1f, GameObject.Find("score").GetComponent<RectTransform>().anchorMin.x);
        // Floor to a number of decimals: -1.5 to 2 places stays -1.5, and 1.5E-05 to 1 place
        // becomes 0.
        Assert.Equal(-1.5f, (-1.5f).Floor(2));
        Assert.Equal(0f, 1.5E-05f.Floor(1));
        // Keeping the old controller lets Reloaded wait for a new GameController, which shows that
        // the tap reloaded the scene.
        GameController old = Play.Gc;
        Host.Tap();
        Play.Reloaded(old);
        Assert.Equal(GameController.GamePhase.PLAYING, Play.Gc.phase);
        Assert.Empty(Play.errors);
    }

    [Fact]
    public void PassingTheBestShowsNewHighscoreOnceAndSavesIt()
    {
        Play.Game(Mode.CROSS);
        Play.TapAt(Play.Mid(Play.Current));
        Assert.Equal("PERFECT!\n+2 ", Play.Text("bonusR"));
        // A second Play.Game resets everything. With a stored best of 1, the first perfect tap
        // reaches 2 and passes it.
        Play.Game(Mode.CROSS, prefs: () => PlayerPrefs.SetInt("bestMode1", 1));
        Play.TapAt(Play.Mid(Play.Current));
        Assert.Equal("NEW HIGHSCORE!", Play.Text("bonusR"));
        Assert.Equal("2", Play.Text("best"));
        Play.NextBlock();
        Play.TapAt(Play.Mid(Play.Current));
        // The next perfect hit shows the usual text again, so the highscore text appears once per
        // round while the best label keeps following the score.
        Assert.Equal("PERFECT!\n+2 ", Play.Text("bonusR"));
        Assert.Equal("4", Play.Text("best"));
        Play.NextBlock();
        Play.GameOver();
        // As in the other tests, the miss adds one more point, and the final 5 is saved as the
        // best.
        Assert.Equal(5, PlayerPrefs.GetInt("bestMode1"));
    }

    [Fact]
    public void HardcoreDoublesPointsFadesBlocksLosesLateOnesAndKeepsItsOwnBest()
    {
        Play.Game(Mode.CROSS);
        GameController old = Play.Gc;
        // Clicking rapid reloads the game scene, so the test waits for a new controller before
        // reading it.
        Host.Click("rapid");
        Play.Reloaded(old);
        Assert.True(Play.Gc.isRapidMode);
        Assert.Equal("HARDCORE MODE", Play.Text("rapidLabel"));
        Assert.NotNull(GameObject.Find("rapidInfoText"));
        Play.TapAt(Play.Mid(Play.Current));
        // In hardcore a perfect hit scores 4, twice the normal 2.
        Assert.Equal(4, Play.Gc.score);
        Play.NextBlock();
        Host.Frames(10);
        // Ten frames after it spawns, the new block's material alpha is below 1.
        Assert.True(Play.Current.GetComponent<Renderer>().material.color.a < 1f);
        // No tap is made, and the round still ends by itself.
        Play.Until(() => Play.Gc.phase == GameController.GamePhase.END);
        // Hardcore keeps its best under a key with a "rapid" suffix and leaves the normal best at
        // 0.
        Assert.Equal(4, PlayerPrefs.GetInt("bestMode1rapid"));
        Assert.Equal(0, PlayerPrefs.GetInt("bestMode1"));
        Host.Frames(200);
        old = Play.Gc;
        // After the end screen settles, a tap restarts the round still in hardcore. A second click
        // on rapid switches back and reloads once more.
        Host.Tap();
        Play.Reloaded(old);
        old = Play.Gc;
        Host.Click("rapid");
        Play.Reloaded(old);
        Assert.False(Play.Gc.isRapidMode);
        Assert.Equal("NORMAL MODE", Play.Text("rapidLabel"));
    }

    [Fact]
    public void ShareOpensTheSheetWithAnImageOfTheRound()
    {
        Play.Game(Mode.CROSS);
        Play.GameOver();
        Host.Frames(100);
        Host.Click("share");
        // Only the miss scored, so the share panel shows 1.
        Assert.Equal("1", Play.Text("shareScore"));
        // The shared image's background pixel equals the scheme's background colour made solid.
        Assert.Equal(ColorManager.currentScheme.bgColor.ToSolid(), Play.Gc.shareImage.GetPixel(5, 5));
        Assert.True(Play.Printed("[share] \"Buildy Blocks\": I love Buildy Blocks! (image 720x640)"));
    }

    [Fact]
    public void BackToMenuShowsTheNewBestAndCountsPlacedBlocks()
    {
        Play.Game(Mode.CROSS);
        Play.TapAt(Play.Mid(Play.Current));
        Play.NextBlock();
        Play.GameOver();
        Host.Frames(100);
        int placed = Play.Gc.blockCount;
        Host.Click("menu");
        // The menu button leads back to scene 0, and two more frames let the menu fill its tower
        // labels.
        Play.Until(() => Engine.loadedScene == 0);
        Host.Frames(2);
        Assert.Equal("3", GameObject.Find("crossBest").GetComponent<TMPro.TextMeshPro>().text);
        // The tower label counts down from 50 by the blocks placed in this round.
        Assert.Equal(50 - placed + string.Empty, GameObject.Find("towerBlocks").GetComponent<TMPro.TextMeshPro>().text);
    }

    [Fact]
    public void LeaderboardsSignInFirst()
    {
        Play.Game(Mode.CROSS);
        Play.GameOver();
        Host.Frames(100);
        // The first click only signs in, and the second, once connected, shows the leaderboards.
        Host.Click("leads");
        Assert.False(Play.Printed("[gplay] leaderboards shown"));
        Host.Click("leads");
        Assert.True(Play.Printed("[gplay] leaderboards shown"));
    }

    [Fact]
    public void GameOverAdsFullScreenFromTheSecondGameElseBanner()
    {
        // With sessionGames left at 0 by Reset, even a stored ad count of 10 gives only a banner.
        // The banner lifts the end buttons to 65 and adds 1 to the count.
        Play.Game(Mode.CROSS, prefs: () => PlayerPrefs.SetInt("adCount", 10));
        Play.GameOver();
        Host.Frames(150);
        Assert.Equal(65f, GameObject.Find("buts").GetComponent<RectTransform>().anchoredPosition.y);
        Assert.Equal(11, PlayerPrefs.GetInt("adCount"));

        // On the session's second game a count of 4 is enough for the full-screen path. The time
        // scale drops to 0, the count resets to 0, no banner shows, and the time scale later
        // returns to 1.
        Play.Game(Mode.CROSS, prefs: () => { PlayerPrefs.SetInt("adCount", 4); GameActions.sessionGames = 1; });
        Play.GameOver();
        Play.Until(() => Time.timeScale == 0f, 200);
        Assert.Equal(0, PlayerPrefs.GetInt("adCount"));
        Assert.False(Play.Printed("[ads] banner shown"));
        Play.Until(() => Time.timeScale == 1f, 400);
    }

    [Fact]
    public void PerfectInfoHoldsTheControlsUntilClicked()
    {
        // totalGames 0 overrides the 1 that Play.Game writes, so the first-game perfect-hit info
        // is shown.
        Play.Game(Mode.CROSS, prefs: () => PlayerPrefs.SetInt("totalGames", 0));
        // While the info is up, a tap scores nothing. Once the info is clicked it is destroyed,
        // and the next tap scores the usual 2.
        Host.Tap();
        Assert.Equal(0, Play.Gc.score);
        Host.Click("perfectInfo");
        Assert.Null(GameObject.Find("perfectInfo"));
        Play.TapAt(Play.Mid(Play.Current));
        Assert.Equal(2, Play.Gc.score);
    }
}
