/*
 * Drives the main menu scene. On the first-time path Awake starts the ad and offer SDKs; Start
 * then applies the sound settings, initialises the store, and shows a bottom banner and UCP only
 * while the no-ads good has a zero balance. Each button handler plays a random menu click before
 * loading a mode, opening achievements, buying, rating, liking, toggling sound or restoring
 * purchases. EnableLock and DisableLock show or hide the "iapLoader" overlay and flip canLoad.
 * Each frame, Update fades the swipe hint by camera position, handles the Escape quit dialog, and
 * lets Fire1 drag the camera, fling it on release and ease it back inside minCamX..maxCamX.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Heyzap;
using Soomla.Store;
using Umbrella.TapJoyWrapper.Privacy;
using System.Linq;
using TheNextFlow.UnityPlugins;
using SA.Pattern;

public class MenuController : MySingleton<MenuController>
{
    /// <summary>
    /// Horizontal bounds for the menu camera: Update fades the swipe hint across this range, and
    /// SnapCamera eases the camera back when it passes either end.
    /// </summary>
    public float minCamX = -8f, maxCamX = 25f;
    public Image soundIm;
    public Graphic swipeText;
    public Sprite soundOn, soundOff;
    /// <summary>
    /// Static, so it survives reloading the scene; Awake only starts the SDKs while it is true.
    /// </summary>
    public static bool firstTime = true;
    public static Umbrella.TapJoyWrapper.PlacementWrapper placementGameOver;
    public static int placedBlocks;
    /// <summary>
    /// Start requests a banner only when this is set and the no-ads good is not owned.
    /// </summary>
    public static bool shouldLoadBanner;
    /// <summary>
    /// EnableLock clears this and DisableLock sets it again while the purchase overlay is shown.
    /// </summary>
    public bool canLoad = true;
    private Vector3 touchStart;
    private Vector3 camOriginPosition;
    public Transform mainCam;
    /// <summary>
    /// Pointer movement in pixels over the last held frame; on release it becomes the fling force.
    /// </summary>
    public float currCamInertiaSpeed;
    public float previousFrameInputX;
    public float snapSpeed;
    /// <summary>
    /// Stops a second quit dialog from opening while one is on screen; the dialog callback sets it
    /// back.
    /// </summary>
    private bool canBackQuit = true;

    private void Awake()
    {
        Application.targetFrameRate = 60;
        if (firstTime)
        {
            HeyzapAds.Start("HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);
            placementGameOver = new Umbrella.TapJoyWrapper.PlacementWrapper("Buildy Blocks Game Over");
            Umbrella.TapJoyWrapper.Manager.Init();
        }
        else
            return;
    }
    void Start()
    {
        SoundManager.UpdateSoundSettings();
        // Update replaces this with the camera's local position on every new press.
        camOriginPosition = mainCam.transform.position;
        UpdateSoundIcon();

        if (!SoomlaStore.Initialized)
        {
            SoomlaStore.Initialize(new BuildyBlocksSoomlaAssets());
        }


        // When "buts" exists, this stops any UIMover animation on it and pins its anchored
        // position at (0, 65), overriding a move in progress.
        HZBannerAd.AdDisplayListener listener = new HZBannerAd.AdDisplayListener(delegate (string state, string tag)
        {

            GameObject c = GameObject.Find("buts");
            if (c != null)
            {
                if (c.GetComponent<UIMover>())
                {
                    c.GetComponent<UIMover>().StopAllCoroutines();
                }

                c.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 65);
            }

        }
        );

        // A zero balance means the no-ads good is not owned.
        if (shouldLoadBanner && BuildyBlocksSoomlaAssets.NO_ADS_LTVG.GetBalance() == 0)
        {
            HZBannerAd.SetDisplayListener(listener);
            HZBannerAd.ShowWithOptions(new HZBannerShowOptions() { Position = HZBannerShowOptions.POSITION_BOTTOM });
        }

        if (BuildyBlocksSoomlaAssets.NO_ADS_LTVG.GetBalance() != 0)
        {
            GameObject.Find("noads").SetActive(false);
        }
        // GetInt returns 0 when the key has never been saved.
        placedBlocks = PlayerPrefs.GetInt("placedBlocks");

        if (BuildyBlocksSoomlaAssets.NO_ADS_LTVG.GetBalance() == 0)
        {
            UCP.Show("com.example.buildyblocks");
        }
    }
    /// <summary>
    /// Stores the chosen mode under "currentMode", then fades to scene index 1 with 0.3 s out and
    /// 0.3 s in.
    /// </summary>
    public void LoadMode(int mode)
    {
        UCP.Hide();

        PlayerPrefs.SetInt("currentMode", mode);
        AutoFade.LoadLevel(1, 0.3f, 0.3f, Color.black);
        SoundManager.PlaySound(SoundManager.Instance.menuClicks.RandomElement());

        // Destroys the current banner and swaps in a listener that destroys any banner reporting
        // "loaded" after this point.
        HZBannerAd.Destroy();
        HZBannerAd.SetDisplayListener(new HZBannerAd.AdDisplayListener(delegate (string state, string tag)
        {

            if (state == "loaded")
            {
                HZBannerAd.Destroy();
            }

        }));
    }

    public void ShowAchivements()
    {
        SoundManager.PlaySound(SoundManager.Instance.menuClicks.RandomElement());

        // When not connected, this tap only starts a connection and the achievements UI is not
        // shown.
        if (GooglePlayConnection.Instance.IsConnected)
        {
            GooglePlayManager.Instance.ShowAchievementsUI();
        }
        else
        {
            GooglePlayConnection.Instance.Connect();
        }

    }
    public void BuyNoAds()
    {
        SoundManager.PlaySound(SoundManager.Instance.menuClicks.RandomElement());

        BuildyBlocksSoomlaAssets.NO_ADS_LTVG.Buy("noads");
    }
    public void Rate()
    {
        SoundManager.PlaySound(SoundManager.Instance.menuClicks.RandomElement());
        Application.OpenURL("market://details?id=com.example.buildyblocks");
    }
    public void Like()
    {
        SoundManager.PlaySound(SoundManager.Instance.menuClicks.RandomElement());

        // First throws if no DemoTower in TUBE mode is in the scene; the coroutine is started by
        // name on that tower.
        FindObjectsOfType<DemoTower>().First(t => t.mode == ModeController.GameMode.TUBE).StartCoroutine("LikeUnlock");

        Application.OpenURL("fb://page/000000000000000");
    }

    public void ShowHZ()
    {
        HeyzapAds.ShowMediationTestSuite();
    }
    public void SwitchSounds()
    {
        // soundState is true when the stored flag is 0 (sound on), so the branch swaps 0 and 1;
        // any other stored value counts as off and is reset to 0.
        bool soundState = PlayerPrefs.GetInt("soundOff") == 0;

        if (soundState)
        {
            PlayerPrefs.SetInt("soundOff", 1);

        }
        else
        {
            PlayerPrefs.SetInt("soundOff", 0);

        }

        UpdateSoundIcon();
        SoundManager.UpdateSoundSettings();
    }
    /// <summary>
    /// Only a stored 0 shows the on sprite; any other value shows the off sprite.
    /// </summary>
    void UpdateSoundIcon()
    {
        if (PlayerPrefs.GetInt("soundOff") == 0)
        {
            soundIm.sprite = soundOn;

        }
        else
        {
            soundIm.sprite = soundOff;
        }
    }

    public void RestoreIAP()
    {
        SoomlaStore.RestoreTransactions();
        // OnRestoreResult removes this subscription once it runs.
        StoreEvents.OnRestoreTransactionsFinished += OnRestoreResult;
    }
    /// <summary>
    /// Requires an "iapLoader" object with at least one child, or the lookups throw.
    /// </summary>
    public void DisableLock()
    {
        var lc = GameObject.Find("iapLoader");

        lc.GetComponent<Image>().enabled = false;
        lc.transform.GetChild(0).gameObject.SetActive(false);

        MySingleton<MenuController>.Instance.canLoad = true;
    }
    public void EnableLock()
    {
        var lc = GameObject.Find("iapLoader");



        lc.GetComponent<Image>().enabled = true;
        lc.transform.GetChild(0).gameObject.SetActive(true);

        // The spinner child takes the current colour scheme's text colour.
        lc.transform.GetChild(0).GetComponent<Image>().color = ColorManager.currentScheme.textColor;

        MySingleton<MenuController>.Instance.canLoad = false;
    }

    /// <summary>
    /// On failure this lifts the lock and shows an alert; on success it leaves the lock unchanged.
    /// </summary>
    public void OnRestoreResult(bool success)
    {

        if (!success)
        {


            DisableLock();

            MobileNativePopups.OpenAlertDialog("Oops", "Something went wrong! Check your connection and try again!", "Okay", () => { });
        }

        StoreEvents.OnRestoreTransactionsFinished -= OnRestoreResult;
    }
    void Update()
    {
        // InverseLerp clamps to 0..1, so the hint is solid at or below minCamX and clear at or
        // above maxCamX; with -8 and 25, x = 8.5 gives 0.5.
        swipeText.color = Color.Lerp(swipeText.color.ToSolid(), swipeText.color.ToClear(), Mathf.InverseLerp(minCamX, maxCamX, mainCam.transform.localPosition.x));

        if (Input.GetKeyUp(KeyCode.Escape) && canBackQuit)
        {
            canBackQuit = false;
            MobileNativeDialog md = new MobileNativeDialog("Warning", "Are you sure you want to quit?", "YES", "NO");
            md.OnComplete += (t) =>
            {
                if (t == MNDialogResult.YES)
                    Application.Quit();

                canBackQuit = true;
            };
        }
        // A new press records the start point and camera origin and stops any leftover fling.
        if (Input.GetButtonDown("Fire1"))
        {
            touchStart = Input.mousePosition;
            previousFrameInputX = Input.mousePosition.x;
            camOriginPosition = mainCam.transform.localPosition;
            mainCam.GetComponent<Rigidbody>().velocity = Vector3.zero;
        }

        if (Input.GetButtonUp("Fire1"))
        {
            // The force opposes the last frame's pointer delta times 50 along the camera's local
            // x; a last step of -4 px gives +200.
            mainCam.GetComponent<Rigidbody>().AddRelativeForce(-currCamInertiaSpeed * 50, 0, 0);
        }

        if (Input.GetButton("Fire1"))
        {
            currCamInertiaSpeed = Input.mousePosition.x - previousFrameInputX;
            previousFrameInputX = Input.mousePosition.x;
            var touchDelta = Input.mousePosition - touchStart;

            // Every 50 pixels of drag moves the camera one unit the opposite way from the press
            // origin; 100 px right puts it 2 units left.
            mainCam.transform.SetX(camOriginPosition.x - touchDelta.x / 50F);

        }
        else
        {
            // Snapping runs on every frame the button is up, including while a fling is still
            // moving.
            SnapCamera();
        }


    }
    /// <summary>
    /// Outside the bounds, this zeroes velocity and closes a tenth of the overshoot each frame, so
    /// the camera slows as it nears the edge: 10 units past gives steps of 1, 0.9, 0.81. Inside the
    /// bounds it does nothing.
    /// </summary>
    void SnapCamera()
    {
        if (mainCam.transform.localPosition.x < minCamX)
        {
            mainCam.GetComponent<Rigidbody>().velocity = Vector3.zero;
            float distance = Mathf.Abs(mainCam.transform.localPosition.x - minCamX);
            snapSpeed = distance / 10;
            mainCam.transform.SetX(Mathf.MoveTowards(mainCam.transform.localPosition.x, minCamX, snapSpeed));
        }
        else if (mainCam.transform.localPosition.x > maxCamX)
        {
            mainCam.GetComponent<Rigidbody>().velocity = Vector3.zero;
            float distance = Mathf.Abs(mainCam.transform.localPosition.x - maxCamX);
            snapSpeed = distance / 10;
            mainCam.transform.SetX(Mathf.MoveTowards(mainCam.transform.localPosition.x, maxCamX, snapSpeed));

        }
    }
    /// <summary>
    /// True once the pointer is more than 10 screen pixels from where the last press began.
    /// </summary>
    public bool WasTouchMoved()
    {
        if (Vector2.Distance(touchStart, Input.mousePosition) > 10f)
            return true;

        return false;
    }


}
