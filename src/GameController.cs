/*
 * Runs one round of a block-stacking game and everything around it. Awake loads the achievement-id
 * XML, turns on the saved mode's controller, subscribes to block events and restores rapid mode,
 * and Start spawns the first block. Each block stop checks the highscore and spawns the next block
 * after a short delay. The first fall while playing ends the round and raises game over, which
 * saves totals, reports achievements and leaderboard scores, and renders the tower into a texture
 * that Share later reads back into an image.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SocialPlatforms;
using SA.Android.GMS.Games;
using SA.Pattern;
using UnityEngine.Analytics;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Xml;
using SA.Android.App;
using SA.iOS.StoreKit;
using Umbrella;
using Umbrella.TapJoyWrapper;

public class GameController : MySingleton<GameController>
{
    public ModeController[] modeControllers;

    public enum GamePhase
    {
        MENU,
        PLAYING,
        END
    };

    public GamePhase phase;
    /// <summary>
    /// Chooses which allowed block prefab spawns next, by taking it modulo the number of allowed
    /// block properties.
    /// </summary>
    public int blockCount;
    public int score;
    public int totalPerfects;
    public Tower tower;
    public Transform perfectInfo;
    public Transform rapidModeInfo;
    public Transform rapidBut;
    public bool isRapidMode;
    public int noBounceCount;
    public int currentHighscore;
    public int preGameHighscore;
    public int perfectCombo;
    public Texture2D shareImage;
    /// <summary>
    /// Keeps the new-highscore effect to at most once per round.
    /// </summary>
    bool highscoreFlashed = false;
	public ShareImage.Generator shareGen;
	RenderTexture rt;
    public Material block;
    public Material blockTransparent;
    public List<GameObject> blocks = new List<GameObject> { };
    /// <summary>
    /// Cleared when the round ends, so a spawn still waiting in DelayedBlockSpawn adds no block
    /// afterwards.
    /// </summary>
    public bool spawningBlocks = true;
    /// <summary>
    /// Static, so it outlives scene reloads and the XML is parsed only on the first Awake.
    /// </summary>
    public static XmlDocument googlePlayAchievements;
    static System.Action<bool> ans;


    /// <summary>
    /// In each Android id, X is replaced by a threshold, so the points entry with threshold 50
    /// becomes "achievement_50_points".
    /// </summary>
    static AchievementsBundle[] achivs = new AchievementsBundle[]
    {
        new AchievementsBundle ("buildyblocks.scoreX", "achievement_X_points", new int[]{ 20, 50, 100, 200 }, AchievementsBundle.AchievementType.SINGLE_SCORE),
        new AchievementsBundle ("buildyblocks.scoreXtotal", "achievement_X_points_total", new int[]{ 500, 2000, 5000 }, AchievementsBundle.AchievementType.TOTAL_SCORE),
        new AchievementsBundle ("buildyblocks.gamesX", "achievement_X_games", new int[]{ 1, 10, 50, 100 }, AchievementsBundle.AchievementType.GAMES_PLAYED),
        new AchievementsBundle ("buildyblocks.perfectX", "achievement_X_perfect_hits", new int[]{ 10, 50, 100 }, AchievementsBundle.AchievementType.PERFECT_HITS)
    };

    void Awake()
    {

        if (googlePlayAchievements == null)
        {
            googlePlayAchievements = new XmlDocument();
            string ids = Resources.Load<TextAsset>("android_ids").text;
            print("LOADED RES IDS: " + ids);
            googlePlayAchievements.LoadXml(ids);
        }

        Manager.Init();

        // Twice the screen width; GetTowerTexture reads a texture of exactly this size, so the two
        // sizes must stay in step.
        rt = new RenderTexture(Screen.width * 2, Screen.height, 24);
        rt.Create();

		// The saved mode index defaults to CROSS, and First throws if no mode controller matches
		// it.
		ModeController.GameMode currMode = (ModeController.GameMode)PlayerPrefs.GetInt("currentMode", (int)ModeController.GameMode.CROSS);
        modeControllers.First(t => t.mode == currMode).gameObject.SetActive(true);
        //  этот монстр берет первый (обязательно единственный) соответствующий режиму модконтроллер и включает его

		Application.targetFrameRate = 60;
        
        EventsManager.Instance.onBlockFall += OnBlockFall;
        EventsManager.Instance.onBlockStop += OnBlockStop;
        EventsManager.Instance.onGameOver += OnGameOver;

        // Must come before ActivateRapidMode, which does nothing unless the phase is PLAYING.
        phase = GamePhase.PLAYING;

        // The button always offers the opposite mode, and both handlers save the flag and restart
        // the scene.
        if (PlayerPrefs.GetInt("isRapid") == 1)
        {
            ActivateRapidMode();
            rapidBut.GetComponent<Button>().onClick.AddListener(LoadToNormalMode);
            rapidBut.GetComponentInChildren<Text>().text = "HARDCORE MODE";
        }
        else
        {
            rapidBut.GetComponent<Button>().onClick.AddListener(LoadToRapidMode);
            rapidBut.GetComponentInChildren<Text>().text = "NORMAL MODE";
        }

        // preGameHighscore keeps the score to beat from before this round, so OnBlockStop can tell
        // a player's first round in a mode (value 0).
        currentHighscore = PlayerPrefs.GetInt(MyStrings.CurrentModePPKey);
        preGameHighscore = currentHighscore;

        
    }

    void OnDestroy()
    {
        // Each load makes a new render texture, so the old one is freed with its scene.
        rt.Release();
    }


    public void Start()
    {
        SoundManager.UpdateSoundSettings();

        // The sign-in result is ignored, and play goes on whether or not authentication succeeds.
        if (!Social.localUser.authenticated)
        {
            Social.localUser.Authenticate(t =>
            {
            });
        }

        SpawnBlock();
        SoundManager.PlaySound(SoundManager.Instance.play);
        // Needs SpawnBlock to run first, because it sets Block.currentBlock.
        MySingleton<CameraController>.Instance.SetCamOffset(Block.currentBlock.transform);
        FetchAds();
    }

    void SpawnBlock()
    {
        if (spawningBlocks)
        {
            // With three allowed properties, a blockCount of 4 selects index 1; an empty array
            // would make the modulo throw.
            GameObject g = Instantiate(MySingleton<ModeController>.Instance.allowedBlockProperties[blockCount % MySingleton<ModeController>.Instance.allowedBlockProperties.Length].blockPrefab);
            var b = g.GetComponent<Block>();
            blocks.Add(b.gameObject);
            // Listeners run before the block is parented to the tower and before it becomes
            // currentBlock.
            EventsManager.Instance.onBlockBuild.SafeInvoke(b);
            g.transform.parent = tower.transform;
            Block.currentBlock = g.GetComponent<Block>();
        }
    }

    IEnumerator DelayedBlockSpawn()
    {
        yield return new WaitForSeconds(0.05f);
        SpawnBlock();
    }

    void OnBlockFall()
    {
        // Only the first fall ends the round; later falls during the collapse find the phase at
        // END and are ignored.
        if (phase == GamePhase.PLAYING)
        {
            phase = GamePhase.END;
            spawningBlocks = false;
            // Frees every rigidbody in the scene so the whole tower can collapse.
            foreach (var r in FindObjectsOfType<Rigidbody>())
            {
                r.constraints = RigidbodyConstraints.None;
            }

            // The saved best for this mode is overwritten only when the round beats it.
            int hs = PlayerPrefs.GetInt(MyStrings.CurrentModePPKey);
            if (score > hs)
            {
                PlayerPrefs.SetInt(MyStrings.CurrentModePPKey, score);
            }

            EventsManager.Instance.onGameOver.SafeInvoke();
        }
    }

    void OnGameOver()
    {
        // The Rapid suffix splits analytics by mode, for example CROSS becomes "CROSSRapid".
        var mode = isRapidMode ? MySingleton<ModeController>.Instance.mode.ToString() + "Rapid" : MySingleton<ModeController>.Instance.mode.ToString();
		Analytics.CustomEvent("Game Over", new Dictionary<string, object>() {
			{ "Mode", mode },
			{ "Score", score }
		});
       
        SoundManager.PlaySound(SoundManager.Instance.gameOver);
        // Totals must be saved before ReportGameCenter, because the achievement bundles read them
        // back from PlayerPrefs.
        PlayerPrefs.SetInt("placedBlocks", PlayerPrefs.GetInt("placedBlocks") + blockCount);
        PlayerPrefs.SetInt("totalGames", PlayerPrefs.GetInt("totalGames") + 1);
        PlayerPrefs.SetInt("totalScore", PlayerPrefs.GetInt("totalScore") + score);
        PlayerPrefs.SetInt("totalPerfectHits", PlayerPrefs.GetInt("totalPerfectHits") + totalPerfects);
        ReportGameCenter();
        rapidModeInfo.gameObject.SetActive(false);
       
        StartCoroutine(WaitForScreenshot());
    }

    IEnumerator WaitForScreenshot()
    {
        // The camera controller clears isFoving when its move ends, and only then is the tower
        // rendered.
        MySingleton<CameraController>.Instance.isFoving = true;
        yield return new WaitUntil(() => !MySingleton<CameraController>.Instance.isFoving);
        ShotTower(Camera.main);
    }

	void ShotTower(Camera cam)
	{
		// Clears only depth, leaves out layers 8 and 9, and renders once into rt; the camera's
		// clear flags, culling mask and screen output are then restored.
		cam.clearFlags = CameraClearFlags.Depth;
		cam.cullingMask = ~((1 << 8) | (1 << 9));
		cam.targetTexture = rt;
		cam.Render();
		cam.clearFlags = CameraClearFlags.SolidColor;
		cam.cullingMask = -1;//everything
		cam.targetTexture = null;        
	}

	Texture2D GetTowerTexture(Camera cam)
	{
        // The active render texture is swapped in only to read its pixels, and the previous one is
        // put back afterwards.
        RenderTexture temp = RenderTexture.active;
        var tex = new Texture2D(Screen.width * 2, Screen.height);
        RenderTexture.active = rt;
		tex.ReadPixels(new Rect(0, 0, tex.width, tex.height), 0, 0);
        tex.Apply();
        RenderTexture.active = temp;
        return tex;
	}



    public void Share()
    {
		SoundManager.PlaySound(SoundManager.Instance.menuClicks.RandomElement());
		shareGen.gameObject.SetActive(true);
		// GetTowerTexture builds a new Texture2D from the last tower render on every share.
		shareGen.AssignGraphics(score, currentHighscore, ColorManager.currentScheme.bgColor.ToSolid(), GetTowerTexture(Camera.main), ColorManager.currentScheme.bg);
		shareImage = shareGen.Generate();

		// The share intent starts only if the generator returned an image.
		if (shareImage != null)
		{
			AndroidSocialGate.StartShareIntent("Buildy Blocks", "I love Buildy Blocks!", shareImage, string.Empty);
		}
    }
		
    /// <summary>
    /// Makes every pixel whose alpha is not exactly 1 opaque through the Color ToSolid extension.
    /// </summary>
    void ToSolid(Texture2D tex)
    {
        for (int x = 0; x < tex.width; x++)
        {
            for (int y = 0; y < tex.height; y++)
            {
                Color pxCol = tex.GetPixel(x, y);
                if (pxCol.a != 1f)
                {
                    tex.SetPixel(x, y, pxCol.ToSolid());
                }
            }
        }
    }

    void ReportGameCenter()
    {
        // Rapid rounds post to a separate leaderboard whose id ends in "rapid".
        string mod = isRapidMode ? "rapid" : string.Empty;

        foreach (var a in achivs)
        {
            a.ReportProgress();
        }

        Singleton<GooglePlayManager>.Instance.SubmitScoreById("YOUR_LEADERBOARD_ID", PlayerPrefs.GetInt("placedBlocks"));

        // The mode enum's integer is used, so mode value 2 in rapid mode gives
        // "leaderboard_2rapid".
        string id = "leaderboard_" + (int)MySingleton<ModeController>.Instance.mode + mod;
        // SelectSingleNode returns null when no entry has that name, so reading InnerText then
        // throws.
        string googleID = googlePlayAchievements.SelectSingleNode("//string[@name='" + id + "']").InnerText;

        Singleton<GooglePlayManager>.Instance.SubmitScoreById(googleID, score);
    }

    void FetchAds()
    {        
        // Interstitials are fetched only while the no-ads item balance is zero and no ad is
        // already loaded.
        if (BuildyBlocksSoomlaAssets.NO_ADS_LTVG.GetBalance() == 0)
        {
            if(!Heyzap.HZInterstitialAd.IsAvailable())
            Heyzap.HZInterstitialAd.Fetch();
        }
    }

    public void HidePerfectInfo()
    {
        perfectInfo.gameObject.SetActive(false);
        MySingleton<TouchController>.Instance.controlsEnabled = true;
    }

    void OnBlockStop(Block block)
    {
        // The mode button is hidden once the first block stops, so the mode cannot be switched
        // mid-round.
        if (rapidBut.gameObject.activeSelf)
        {
            rapidBut.gameObject.SetActive(false);
        }

        if (score > currentHighscore)
        {
            if (!highscoreFlashed)
            {
                // When the mode had no previous highscore, the score still updates but no effect
                // is shown.
                if (preGameHighscore != 0)
                {
                    highscoreFlashed = true;
                    ShowHighscoreEffect();
                }
            }
            currentHighscore = score;
            MySingleton<GameActions>.Instance.UpdateUI();
        }
        StartCoroutine(DelayedBlockSpawn());
    }

    void ShowHighscoreEffect()
    {
        SoundManager.PlaySound(SoundManager.Instance.highscore);
        GameObject.Find("bonusR").GetComponent<Text>().text = "NEW HIGHSCORE!";
        foreach (var b in blocks)
        {
            var bloscr = b.GetComponent<Block>();
            if (bloscr)
            {
                // Stops a block's running coroutines before FlashWhite starts, so flashes do not
                // overlap.
                bloscr.StopAllCoroutines();
                bloscr.StartCoroutine("FlashWhite");
            }
        }
    }

    public void ActivateRapidMode()
    {
        if (phase == GamePhase.PLAYING)
        {
            print("rapid on");
            isRapidMode = true;
            rapidModeInfo.gameObject.SetActive(true);
            MySingleton<ColorManager>.Instance.ApplyScheme();
        }
    }

    /// <summary>
    /// The saved flag is read in Awake after the restart, which chooses the mode and the button's
    /// handler.
    /// </summary>
    public void LoadToRapidMode()
    {
        PlayerPrefs.SetInt("isRapid", 1);
        GameActions.Restart();
    }

    public void LoadToNormalMode()
    {
        PlayerPrefs.SetInt("isRapid", 0);
        GameActions.Restart();
    }
}


/// <summary>
/// Holds one achievement family: a list of thresholds, and how to get the value they are compared
/// against.
/// </summary>
struct AchievementsBundle
{
    public enum AchievementType
    {
        SINGLE_SCORE,
        TOTAL_SCORE,
        GAMES_PLAYED,
        PERFECT_HITS
    }

    AchievementType type;
    int[] values;
    string iosID;
    string androidID;

    public AchievementsBundle(string _iosID, string _androidID, int[] _values, AchievementType _type)
    {
        type = _type;
        iosID = _iosID;
        values = _values;
        androidID = _androidID;
    }

    public void ReportProgress()
    {
        int val = GetValueToReport();
        // Every reached threshold is unlocked again on each report; a score of 60 unlocks the 20
        // and 50 entries.
        foreach (var v in values)
        {
            if (val >= v)
            {
                string id = androidID.Replace("X", v.ToString());
                string googleID = GameController.googlePlayAchievements.SelectSingleNode("//string[@name='" + id + "']").InnerText;
                Singleton<GooglePlayManager>.Instance.UnlockAchievementById(googleID);
            }
        }
    }

    int GetValueToReport()
    {
        switch (type)
        {
            case AchievementType.GAMES_PLAYED:
                return PlayerPrefs.GetInt("totalGames");

            case AchievementType.SINGLE_SCORE:
                return MySingleton<GameController>.Instance.score;

            case AchievementType.TOTAL_SCORE:
                return  PlayerPrefs.GetInt("totalScore");

            case AchievementType.PERFECT_HITS:
                return PlayerPrefs.GetInt("totalPerfectHits");
        }

        return 0;
    }
}
