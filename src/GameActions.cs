/*
 * Drives the game-scene UI. The score text is updated after each built block. On game over the
 * class counts the game and the shared "adCount", shows the end panel after a delay, slides the
 * score and chooses between a banner and an interstitial. That choice depends on the no-ads
 * balance, the server "adFrequency" value (default 5) and sessionGames. Restart, menu, no-ads and
 * leaderboard actions are exposed for buttons, and the touch-to-restart hook is attached only
 * after the score animation ends.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using Heyzap;
using Umbrella;

public class GameActions : MySingleton<GameActions>
{

    public GameObject score;
    public GameObject endPanel;
    public Text scoreT;
    public Text bestT;
    /// <summary>
    /// Being static, this count survives scene reloads, and interstitials need it to be above 1.
    /// </summary>
    public static int sessionGames;


    void Awake()
    {
        EventsManager.Instance.onGameOver += OnGameOver;
        EventsManager.Instance.onBlockBuild += (b) =>
        {
            scoreT.text = GameController.Instance.score + string.Empty;
        };

    }

    void Start()
    {
        endPanel.gameObject.SetActive(false);
        UpdateUI();

    }

    void OnGameOver()
    {
        sessionGames++;
        // The counter grows each game and is set back to 0 when an interstitial shows or the
        // placement reports shown.
        PlayerPrefs.SetInt("adCount", PlayerPrefs.GetInt("adCount") + 1);

        StartCoroutine(WaitForGameOverUI());


        // When a banner loads, the "buts" object is fixed at y = 65 and its UIMover is stopped, so
        // it stays above the banner.
        HZBannerAd.AdDisplayListener bannerListener = (string state, string tag) =>
        {
            if (state == "loaded")
            {
                GameObject but = GameObject.Find("buts");

                if (but != null)
                {
                    if (but.GetComponent<UIMover>())
                    {
                        but.GetComponent<UIMover>().StopAllCoroutines();
                        but.GetComponent<UIMover>().canMove = false;
                    }
                    but.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 65);
                }

            }
        };

        // This is the same condition that WaitForGameOverUI uses for interstitials. For example,
        // with adFrequency 5, adCount 5 and sessionGames 2 no banner is shown here, because an
        // interstitial is due.
        bool showInt = BuildyBlocksSoomlaAssets.NO_ADS_LTVG.GetBalance() == 0 && PlayerPrefs.GetInt("adCount") >= ServerSettings.Manager.Get<long>("adFrequency", 5) && sessionGames > 1;
        if (!showInt && BuildyBlocksSoomlaAssets.NO_ADS_LTVG.GetBalance() == 0)
        {
            HZBannerAd.SetDisplayListener(bannerListener);
            HZBannerAd.ShowWithOptions(new HZBannerShowOptions
            {
                Position = HZBannerShowOptions.POSITION_BOTTOM
            });
        }

    }

    /// <summary>
    /// After one second this shows the panel and hides "noads" if it is owned. It then starts the
    /// score slide, refreshes the best score and returns every UIMover to its origin.
    /// </summary>
    IEnumerator WaitForGameOverUI()
    {
        yield return new WaitForSeconds(1f);
        endPanel.gameObject.SetActive(true);

        if (BuildyBlocksSoomlaAssets.NO_ADS_LTVG.GetBalance() != 0)
        {
            GameObject.Find("noads").SetActive(false);
        }

        StartCoroutine(MoveScore());

        UpdateUI();

        foreach (UIMover mov in FindObjectsOfType<UIMover>())
        {
            mov.MoveToOrigin();
        }
        // Game time is paused while an interstitial is shown and resumed when it hides.
        HZInterstitialAd.AdDisplayListener interListener = (string state, string tag) =>
        {
            if (state == "show")
            {
                PlayerPrefs.SetInt("adCount", 0);

                Time.timeScale = 0;
            }
            else if (state == "hide")
            {
                Time.timeScale = 1;
            }
        };

        if (BuildyBlocksSoomlaAssets.NO_ADS_LTVG.GetBalance() == 0 && PlayerPrefs.GetInt("adCount") >= ServerSettings.Manager.Get<long>("adFrequency", 5) && sessionGames > 1)
        {
            HZBannerAd.Destroy();

            // When favorTapJoy is set, the placement is tried first and the interstitial is the
            // fallback. Otherwise the interstitial is used if available, and the placement is the
            // fallback.
            if (Umbrella.TapJoyWrapper.Manager.favorTapJoy)
            {
                print("TAPJOY FAVOR: " + Umbrella.TapJoyWrapper.Manager.favorTapJoy);

                if (MenuController.placementGameOver.Show(null))
                {
                    PlayerPrefs.SetInt("adCount", 0);

                }
                else
                {
                    HZInterstitialAd.SetDisplayListener(interListener);
                    HZInterstitialAd.Show();



                }
            }
            else
            {


                if (HZInterstitialAd.IsAvailable())
                {
                    HZInterstitialAd.SetDisplayListener(interListener);
                    HZInterstitialAd.Show();

                }
                else
                {
                    if (MenuController.placementGameOver.Show(null))
                        PlayerPrefs.SetInt("adCount", 0);

                }

            }


        }
    }

    public static void Restart()
    {
        HZBannerAd.Destroy();


        // The listener also destroys any banner that finishes loading after the scene change
        // starts.
        HZBannerAd.SetDisplayListener((string state, string tag) =>
        {
            if (state == "loaded") HZBannerAd.Destroy();
        });

        ColorManager.RandomizeScheme();
        SoundManager.PlaySound(SoundManager.Instance.menuClicks.RandomElement());

        AutoFade.LoadLevel(1, 0.25f, 0.25f, Color.black);

    }

    public void BackToMenu()
    {
        HZBannerAd.Destroy();

        SoundManager.PlaySound(SoundManager.Instance.menuClicks.RandomElement());

        HZBannerAd.SetDisplayListener((string state, string tag) =>
        {
            if (state == "loaded") HZBannerAd.Destroy();
        });

        // Setting this flag tells the menu to load a banner again, which Restart does not do.
        MenuController.shouldLoadBanner = true;

        ColorManager.RandomizeScheme();

        AutoFade.LoadLevel(0, 0.25f, 0.25f, Color.black);
    }


    IEnumerator MoveScore()
    {
        RectTransform scRect = score.GetComponent<RectTransform>();
        // Both anchors move by 0.03 per frame toward 0.1 and 0.5, and the truncated minimum x is
        // compared with 0.1. A touch before the one-second wait ends does not restart.
        while (scRect.anchorMin.x.Floor(3) != 0.1f)
        {
            scRect.anchorMin = new Vector2(Mathf.MoveTowards(scRect.anchorMin.x, 0.1f, 0.03f), scRect.anchorMin.y);
            scRect.anchorMax = new Vector2(Mathf.MoveTowards(scRect.anchorMax.x, 0.5f, 0.03f), scRect.anchorMax.y);
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(1f);
        TouchController.Instance.onTouch += Restart;
    }
    public void UpdateUI()
    {
        bestT.text = GameController.Instance.currentHighscore + string.Empty;
    }

    public void BuyNoAds()
    {

        SoundManager.PlaySound(SoundManager.Instance.menuClicks.RandomElement());
        BuildyBlocksSoomlaAssets.NO_ADS_LTVG.Buy("noads");


    }

    /// <summary>
    /// The "bonusR" text is put at its anchor, made opaque and shown. After 0.2 seconds it rises 4
    /// units per frame while its alpha drops by 0.08, so it fades out after 13 frames.
    /// </summary>
    public IEnumerator PopBonus(string toShow)
    {

        Transform bon = GameObject.Find("bonusR").transform;
        bon.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        bon.ResetScale();
        Text t = bon.GetComponent<Text>();
        t.color = t.color.ToSolid();
        bon.GetComponent<Text>().text = toShow;
        while (bon.transform.localScale != Vector3.one)
        {
            bon.transform.localScale = Vector3.MoveTowards(bon.transform.localScale, Vector3.one, 0.2f);
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSeconds(0.2f);

        while (t.color != t.color.ToClear())
        {
            bon.transform.Translate(0, 4, 0);
            t.color = Vector4.MoveTowards(t.color, t.color.ToClear(), 0.08f);
            yield return new WaitForEndOfFrame();
        }

    }

    public void ShowLeads()
    {
        SoundManager.PlaySound(SoundManager.Instance.menuClicks.RandomElement());

        // When not connected, this only starts the connection, so the leaderboard needs another
        // tap.
        bool isLoggedIn = SA.Pattern.Singleton<GooglePlayConnection>.Instance.IsConnected;
        if (isLoggedIn)
        {
            SA.Pattern.Singleton<GooglePlayManager>.Instance.ShowLeaderBoardsUI();
        }
        else
        {
            SA.Pattern.Singleton<GooglePlayConnection>.Instance.Connect();
        }

    }

}
