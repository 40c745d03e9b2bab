/*
 * Runs one menu tower that stands for a game mode and shows whether that mode can be played. Start
 * calls SetState first, which uses the placed-block count, the store balance and a PlayerPrefs
 * flag to pick locked, newly unlocked or already unlocked, and the rest of Start branches on that
 * state. A tap loads the mode or begins an unlock. A purchase event or the page-visit route moves
 * the tower to UNLOCKED_NOBOOMED, and Boom plays the unlock explosion once. Boom stores the
 * "playedBoom" flag per mode, so later visits start directly in the looping build animation.
 */
using System.Collections;
using System.Collections.Generic;
using Soomla.Store;
using UnityEngine;
using TMPro;
using UnityEngine.Analytics;
using Soomla;
using TheNextFlow.UnityPlugins;

public class DemoTower : MonoBehaviour
{
    /// <summary>
    /// LOCKED means the block threshold is not met and the item is not owned. UNLOCKED_NOBOOMED
    /// means the tower is unlocked but its explosion has not been recorded yet. UNLOCKED_BOOMED
    /// means the explosion has played or the tower is not purchasable.
    /// </summary>
    public enum ModeState { LOCKED = 0, UNLOCKED_BOOMED = 1, UNLOCKED_NOBOOMED = 2 }
    public ModeState state;
    public Transform cubes;
    public TextMeshPro best;
    public TextMeshPro blocks;
    public TextMeshPro price;
    public ModeController.GameMode mode;
    /// <summary>
    /// This id is used for the balance check, the purchase, the price lookup and the match in
    /// OnPurchase.
    /// </summary>
    public string soomlaItemID;

    /// <summary>
    /// This value is compared with MenuController.placedBlocks. For example, with 500 needed and
    /// 320 placed the tower stays locked and the label shows 180.
    /// </summary>
    public int neededBlocks;
    /// <summary>
    /// When this is false, the tower is always unlocked, never subscribes to purchase events and
    /// keeps its blocks panel.
    /// </summary>
    public bool purchasable;

    private void Start()
    {
        // Start branches on state, so state must be set here before any of those branches read it.
        SetState();



        if (state == ModeState.UNLOCKED_BOOMED)
        {

            ColorColor();
            UpdateBest();
            StartCoroutine(BuildBlocks());
        }
        else if (state == ModeState.UNLOCKED_NOBOOMED)
        {
            ColorGray();
            StartCoroutine(WaitAndBoom());
        }
        else if (state == ModeState.LOCKED)
        {
            ColorGray();
            UpdateLockedInfo();
        }
    }

    private void SetState()
    {
        if (purchasable)
        {
            // Either reaching the block threshold or owning at least one unit of the item unlocks
            // the tower.
            if (neededBlocks - MenuController.placedBlocks <= 0 || StoreInventory.GetItemBalance(soomlaItemID) > 0)
            {


                // GetInt returns 0 for a key that does not exist, so the first time a mode unlocks
                // it gets UNLOCKED_NOBOOMED and plays its explosion.
                if (PlayerPrefs.GetInt("playedBoom" + (int)mode) == 0)
                {
                    state = ModeState.UNLOCKED_NOBOOMED;
                }
                else
                {
                    state = ModeState.UNLOCKED_BOOMED;
                }

            }
            else
            {
                state = ModeState.LOCKED;
            }
        }
        else
        {
            state = ModeState.UNLOCKED_BOOMED;
        }
    }

    /// <summary>
    /// The children are copied into a list first, so the show and hide passes use a fixed order.
    /// Cubes appear one by one with gaps of 0.3 to 0.7 seconds, then disappear in reverse order
    /// more quickly.
    /// </summary>
    IEnumerator BuildBlocks()
    {
        List<Transform> cubesTR = new List<Transform>();
        foreach (Transform cube in cubes)
        {
            cubesTR.Add(cube);
            cube.gameObject.SetActive(false);
        }

        foreach (Transform cube in cubesTR)
        {
            cube.gameObject.SetActive(true);
            yield return new WaitForSeconds(Random.Range(0.3f, 0.7f));
        }

        for (int i = cubesTR.Count - 1; i >= 0; i--)
        {
            cubesTR[i].gameObject.SetActive(false);
            yield return new WaitForSeconds(Random.Range(0.05f, 0.1f));
        }

        // Starting a fresh coroutine after the hide pass repeats the cycle for as long as the
        // object stays active.
        StartCoroutine(BuildBlocks());
    }

    IEnumerator WaitAndBoom()
    {
        yield return new WaitForSeconds(0.5f);
        Boom();
    }

    private void OnMouseUp()
    {

        // The tap is ignored unless the menu allows loading and the touch was not a drag.
        if (MenuController.Instance.canLoad && !MenuController.Instance.WasTouchMoved())
        {
            SoundManager.PlaySound(SoundManager.Instance.menuClicks.RandomElement());

            if (state != ModeState.LOCKED)
            {
                MenuController.Instance.LoadMode((int)mode);
            }
            else
            {
                // The tube mode is unlocked through the page-visit route instead of a store purchase.
                if (mode != ModeController.GameMode.TUBE)
                {
                    // The menu is locked and the four outcome handlers are attached. Each handler
                    // only releases the lock and detaches all four, and the unlock itself happens
                    // in OnPurchase.
                    StoreInventory.BuyItem(soomlaItemID);
                    MenuController.Instance.EnableLock();
                    StoreEvents.OnMarketPurchase += OnMarketPurchase;
                    StoreEvents.OnMarketPurchaseCancelled += OnMarketPurchaseCancelled;
                    StoreEvents.OnMarketPurchaseDeferred += OnMarketPurchaseDeferred;
                    StoreEvents.OnUnexpectedStoreError += OnMarketError;
                }
                else
                {
                    StartCoroutine(LikeUnlock());
                }
            }
        }
    }

    /// <summary>
    /// None of the market outcome handlers changes state. Each one only releases the menu lock and
    /// detaches the handlers.
    /// </summary>
    void OnMarketPurchaseDeferred(PurchasableVirtualItem pvi,string s)
    {
        MenuController.Instance.DisableLock();
        Unsub();
    }
    void OnMarketPurchaseCancelled(PurchasableVirtualItem pvi)
    {
        MenuController.Instance.DisableLock();
        Unsub();
    }
    void OnMarketPurchase(PurchasableVirtualItem pvi, string s, Dictionary<string,string> dict)
    {
        MenuController.Instance.DisableLock();
        Unsub();
    }
    void OnMarketError(int errorID)
    {
        // The dialog's callback is empty, so closing it does nothing more.
        MobileNativePopups.OpenAlertDialog("Oops", "Something went wrong! Check your connection and try again!", "Okay", () =>
        {
        });

        MenuController.Instance.DisableLock();
        Unsub();
    }
    /// <summary>
    /// All four handlers are removed together, so later store events from another purchase do not
    /// reach this tower.
    /// </summary>
    void Unsub()
    {
        StoreEvents.OnMarketPurchase -= OnMarketPurchase;
        StoreEvents.OnMarketPurchaseCancelled -= OnMarketPurchaseCancelled;
        StoreEvents.OnMarketPurchaseDeferred -= OnMarketPurchaseDeferred;
        StoreEvents.OnUnexpectedStoreError -= OnMarketError;
    }

    /// <summary>
    /// For purchasable towers this hides the needed-blocks panel, the grandparent of the blocks
    /// text. It then shows the best-score panel filled from the per-mode PlayerPrefs key.
    /// </summary>
    void UpdateBest()
    {
        if (purchasable)
        {
            blocks.transform.parent.parent.gameObject.SetActive(false);
        }
        best.transform.parent.gameObject.SetActive(true);
        best.text = PlayerPrefs.GetInt(MyStrings.GetModePPKey(mode, false)) + string.Empty;
    }
    void ColorGray()
    {
        // GetComponentsInChildren also includes this object's own renderer. Only the part named
        // "floor" gets grayScale[2], and every other part gets a random gray.
        foreach (MeshRenderer child in GetComponentsInChildren<MeshRenderer>())
        {
            child.material.color = child.name == "floor" ? MySingleton<ColorManager>.Instance.grayScale[2] : MySingleton<ColorManager>.Instance.grayScale.RandomElement();

        }
    }
    /// <summary>
    /// Only direct children are visited. Each cube under "Blocks" gets one random color that is
    /// shared by all of its renderers.
    /// </summary>
    void ColorColor()
    {
        foreach (Transform child in transform)
        {
            if (child.name == "floor")
            {
                child.GetComponent<Renderer>().material.color = ColorManager.currentScheme.floorColor;
            }
            else if (child.name == "Blocks")
            {
                foreach (Transform cube in child)
                {
                    Color color = MySingleton<ColorManager>.Instance.colors.RandomElement();

                    foreach (var re in cube.GetComponentsInChildren<Renderer>())
                    {
                        re.material.color = color;
                    }
                }
            }
        }
    }

    void UpdateLockedInfo()
    {
        // TUBE mode shows no needed-blocks count or price while locked.
        if (mode != ModeController.GameMode.TUBE)
        {
            blocks.transform.parent.parent.gameObject.SetActive(true);
            blocks.text = neededBlocks - MenuController.placedBlocks + string.Empty;

            StartCoroutine(SetPrice());
        }
    }

    IEnumerator LikeUnlock()
    {
        // The route runs only while MODE0 is not owned. The URL is opened, and after one second
        // the unit is granted and Boom plays, whatever happened on the opened page.
        if (BuildyBlocksSoomlaAssets.MODE0.GetBalance() == 0)
        {

            print("likeunlock");
            Application.OpenURL("fb://page/1000000000000000");
            yield return new WaitForSeconds(1f);


            BuildyBlocksSoomlaAssets.MODE0.Give(1);
            state = ModeState.UNLOCKED_NOBOOMED;
            Boom();
        }
    }

    IEnumerator SetPrice()
    {

        // The casts require the item to exist in StoreInfo and to be bought through the market.
        MarketItem item = ((StoreInfo.GetItemByItemId(soomlaItemID) as PurchasableVirtualItem).PurchaseType as PurchaseWithMarket).MarketItem;

        // The coroutine checks every frame until the store has filled in a non-null, non-empty
        // price string.
        yield return new WaitUntil(()=>IsMarketPriceSet(item));
        price.text = item.MarketPriceAndCurrency.RemoveDiacritics(new KeyValuePair<char, char>('ł', 'l'));
    }

    bool IsMarketPriceSet(MarketItem item)
    {
        string mps = item.MarketPriceAndCurrency;
        if (mps != string.Empty && mps != null) return true;
        return false;
    }

    /// <summary>
    /// This handler is attached in OnEnable only for purchasable towers. Purchases of other items
    /// are ignored, and a matching purchase starts the same delayed Boom used on first load.
    /// </summary>
    void OnPurchase(PurchasableVirtualItem pvi = null, string id = null)
    {
        if (pvi.ItemId == soomlaItemID)
        {
            state = ModeState.UNLOCKED_NOBOOMED;
            StartCoroutine(WaitAndBoom());
        }
    }

    /// <summary>
    /// Boom records the flag, switches to UNLOCKED_BOOMED and clones the cube group at the same
    /// pose. It turns the clone's direct children gray, then throws and shrinks them. Afterwards it
    /// colors the original tower and restarts the build loop.
    /// </summary>
    void Boom()
    {
        SoundManager.PlaySound(SoundManager.Instance.towerUnlock);
        PlayerPrefs.SetInt("playedBoom" + (int)mode, 1);
        state = ModeState.UNLOCKED_BOOMED;
        GameObject cubesOb = Instantiate(cubes.gameObject, cubes.position, cubes.rotation);

        foreach (Transform cube in cubesOb.transform)
        {

            if (cube.GetComponent<Renderer>())
            {
                cube.GetComponent<Renderer>().material.color = MySingleton<ColorManager>.Instance.grayScale.RandomElement();
            }
            if (cube.GetComponent<Rigidbody>())
            {
                cube.GetComponent<Rigidbody>().isKinematic = false;
                // With the int overloads, Random.Range excludes its maximum, so the force is 3000
                // to 5999 and the radius is 80 to 119. The explosion centre lies 65% of the way
                // from the collider's bounds minimum to its centre.
                cube.GetComponent<Rigidbody>().AddExplosionForce(Random.Range(3000, 6000), Vector3.Lerp(GetComponent<Collider>().bounds.min, GetComponent<Collider>().bounds.center, 0.65f), Random.Range(80, 120));
            }

            StartCoroutine(PopOut(cube));
        }


        Analytics.CustomEvent("Mode Unlocked", new Dictionary<string, object>
        {
            {"Mode",mode.ToString()}
        });

        ColorColor();
        UpdateBest();
        StartCoroutine(BuildBlocks());
    }

    IEnumerator PopOut(Transform t)
    {
        float speed = 0.05f;

        // MoveTowards moves the scale vector by at most 0.05 per frame. A scale of (1,1,1) has
        // length of about 1.732, so it reaches zero after 35 frames and the loop then ends.
        while (t.localScale != Vector3.zero)
        {
            t.localScale = Vector3.MoveTowards(t.localScale, Vector3.zero, speed);
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// This detach pairs with the attach in OnEnable, so a disabled tower no longer receives
    /// purchase events.
    /// </summary>
    private void OnDisable()
    {
        if (purchasable)
        {
            StoreEvents.OnItemPurchased -= OnPurchase;
        }
    }

    private void OnEnable()
    {

        if (purchasable)
        {
            StoreEvents.OnItemPurchased += OnPurchase;
        }
    }
}
