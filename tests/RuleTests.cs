/*
 * Xunit tests drive whole games through the Play and Host helpers and check the game's rules by
 * the numbers it produces: block heights per mode, score and perfect combo, the rapid bonus, and
 * the leaderboard, achievement and ad calls seen in printed log lines. Each test starts a fresh
 * game with Play.Game, which can take a flag and a prefs callback that seeds saved values first.
 */
using Heyzap;
using UnityEngine;
using Xunit;
using Mode = ModeController.GameMode;

public class RuleTests
{
    /// <summary>
    /// Gives a point along the current block's path: t = 0 is its start, t = 1 its target, so
    /// At(0.63f) lies 63% of the way there.
    /// </summary>
    static Vector3 At(float t) => Vector3.Lerp(Play.Current.properties.startPosition, Play.Current.properties.targetPosition, t);

    [Fact]
    public void FloorsRiseEverySecondTowerBlockAndAfterRailCrossbarsAndSecondRails()
    {
        // Each pass checks the current block's height before landing it at its middle, so blocks
        // one and two share 0.5, three and four share 1.5, and the fifth is at 2.5.
        Play.Game(Mode.TOWER);
        foreach (float y in new[] { 0.5f, 0.5f, 1.5f, 1.5f, 2.5f })
        {
            Assert.Equal(y, Play.Current.transform.position.y, 3);
            Play.TapAt(Play.Mid(Play.Current));
            Play.NextBlock();
        }
        Play.Game(Mode.RAIL);
        foreach (float y in new[] { 1.5f, 2.5f, 2.5f, 3.5f })
        {
            Assert.Equal(y, Play.Current.transform.position.y, 3);
            // Only the first rail block (id 0) lands at its middle; later blocks land 63% along
            // their path.
            Play.TapAt(Play.Current.id == 0 ? Play.Mid(Play.Current) : At(0.63f));
            Play.NextBlock();
        }
    }

    [Fact]
    public void RailRailsNeverCountPerfectButKeepTheComboAndTheCrossbarAimsBetweenThem()
    {
        Play.Game(Mode.RAIL);
        Play.TapAt(Play.Mid(Play.Current));
        Play.NextBlock();
        Play.TapAt(At(0.63f));
        Play.NextBlock();
        // This landing is shifted 0.6 along x from the 63% point and still lifts the score to 4
        // with a combo of 1.
        Play.TapAt(At(0.63f) + new Vector3(0.6f, 0, 0));
        Assert.Equal(4, Play.Gc.score);
        Assert.Equal(1, Play.Gc.perfectCombo);
        Play.NextBlock();
        Play.TapAt(Play.Mid(Play.Current));
        // A landing at the middle adds one point but resets the combo to 0.
        Assert.Equal(5, Play.Gc.score);
        Assert.Equal(0, Play.Gc.perfectCombo);
    }

    [Fact]
    public void LadderAimsAboveTheBlockBeforeAndTubeAcceptsHalfATurn()
    {
        Play.Game(Mode.LADDER);
        // The first ladder block lands 42% along its path before the next one lands at its middle,
        // for a score of 2.
        Play.TapAt(At(0.42f));
        Play.NextBlock();
        Play.TapAt(Play.Mid(Play.Current));
        Assert.Equal(2, Play.Gc.score);

        Play.Game(Mode.TUBE);
        // Host.Tap lands the first tube block without aiming, and its rotation is saved so the
        // next can be aimed half a turn about y from it.
        Host.Tap();
        Quaternion first = Play.Current.transform.rotation;
        Play.NextBlock();
        Play.TapAtTurn(first * Quaternion.Euler(0, 180, 0));
        Assert.Equal(3, Play.Gc.score);
    }

    [Theory]
    [InlineData(false, 22)]
    [InlineData(true, 44)]
    public void TheTenthPerfectInARowIsAmazingAndAPlainLandingEndsTheRun(bool rapid, int score)
    {
        // Ten middle landings score 22 with the flag off and 44 with it on, and the bonus text
        // shows +4 or +8.
        Play.Game(Mode.CROSS, rapid);
        for (int i = 0; i < 10; i++)
        {
            Play.TapAt(Play.Mid(Play.Current));
            Play.NextBlock();
        }
        Assert.Equal(score, Play.Gc.score);
        Assert.Equal("AMAZING!\n+" + (rapid ? 8 : 4) + " ", Play.Text("bonusR"));
        // Landing 1 unit from the middle toward the start is not perfect, so the combo drops to 0.
        Play.TapAt(Vector3.MoveTowards(Play.Mid(Play.Current), Play.Current.properties.startPosition, 1f));
        Assert.Equal(0, Play.Gc.perfectCombo);
    }

    [Fact]
    public void HardcoreLosesATubeBlockTurningPastAFullTurnAndSubmitsToItsOwnBoard()
    {
        Play.Game(Mode.TUBE, true);
        Host.Tap();
        Play.NextBlock();
        Block turning = Play.Current;
        // The block is left turning with no tap; after 100 frames play goes on, and the game must
        // end within a limit of 40.
        Host.Frames(100);
        Assert.Equal(GameController.GamePhase.PLAYING, Play.Gc.phase);
        Play.Until(() => Play.Gc.phase == GameController.GamePhase.END, 40);
        // Unity's == treats a destroyed object as null, so this checks that the block was removed.
        Assert.True(turning == null);
        Assert.True(Play.Printed("[gplay] submit score 2 to CgkIlb_mode0_rapid"));
    }

    [Fact]
    public void AchievementsUnlockAtEachThresholdReached()
    {
        Play.Game(Mode.CROSS, prefs: () =>
        {
            // The saved totals sit just under 500 points, 10 games and 10 perfect hits, so one
            // landing and a game over cross those thresholds.
            PlayerPrefs.SetInt("totalScore", 497);
            PlayerPrefs.SetInt("totalGames", 9);
            PlayerPrefs.SetInt("totalPerfectHits", 9);
        });
        Play.TapAt(Play.Mid(Play.Current));
        Play.NextBlock();
        Play.GameOver();
        foreach (string id in new[] { "500_points_total", "1_games", "10_games", "10_perfect_hits" })
            Assert.True(Play.Printed("[gplay] unlock achievement CgkIach_" + id + "\n"), id);
        foreach (string id in new[] { "20_points", "2000_points_total", "50_games", "50_perfect_hits" })
            Assert.False(Play.Printed("[gplay] unlock achievement CgkIach_" + id + "\n"), id);
    }

    [Fact]
    public void AdsSkipOwnersOfNoAdsAndFollowTheFavouredNetwork()
    {
        Play.Game(Mode.CROSS, prefs: () =>
        {
            PlayerPrefs.SetInt("adCount", 9);
            GameActions.sessionGames = 1;
            BuildyBlocksSoomlaAssets.NO_ADS_LTVG.Give(1);
        });
        Play.GameOver();
        Host.Frames(200);
        // The quoted " shown" suffix catches any named placement being shown.
        Assert.False(Play.Printed("[ads] banner shown") || Play.Printed("[ads] interstitial shown") || Play.Printed("\" shown"));
        Assert.Null(GameObject.Find("noads"));

        Play.Game(Mode.CROSS, prefs: () => { PlayerPrefs.SetInt("adCount", 9); GameActions.sessionGames = 1; });
        // With no-ads not owned and TapJoy favoured, the TapJoy placement shows, no interstitial
        // does, and adCount returns to 0.
        Umbrella.TapJoyWrapper.Manager.favorTapJoy = true;
        Play.GameOver();
        Host.Frames(100);
        Assert.True(Play.Printed("[tapjoy] placement \"Buildy Blocks Game Over\" shown"));
        Assert.False(Play.Printed("[ads] interstitial shown"));
        Assert.Equal(0, PlayerPrefs.GetInt("adCount"));

        Play.Game(Mode.CROSS, prefs: () => { PlayerPrefs.SetInt("adCount", 9); GameActions.sessionGames = 1; });
        // After HeyzapAds.Reset the TapJoy placement is still expected and adCount is again 0.
        HeyzapAds.Reset();
        Play.GameOver();
        Host.Frames(100);
        Assert.True(Play.Printed("[tapjoy] placement \"Buildy Blocks Game Over\" shown"));
        Assert.Equal(0, PlayerPrefs.GetInt("adCount"));
    }
}
