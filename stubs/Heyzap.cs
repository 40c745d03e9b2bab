// Stand-in for the Heyzap ads plugin: a fetchable interstitial that closes after 180 frames and a
// bottom banner that arrives 90 frames after it is asked for. Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Heyzap
{
    public static class HeyzapAds
    {
        public const int FLAG_NO_OPTIONS = 0;

        public static void Start(string publisherId, int flags)
        {
            // Only logs; the real HeyzapAds.Start initializes the Heyzap SDK for that publisher.
            Debug.Log("[ads] started for publisher " + publisherId + " (flags " + flags + ")");
        }

        public static void ShowMediationTestSuite()
        {
            // Only logs, where the real call opens Heyzap's mediation test interface.
            Debug.Log("[ads] mediation test suite shown");
        }

        // Test hook: no interstitial loaded, no banner, no listeners, no pending callbacks.
        public static void Reset()
        {
            HZInterstitialAd.available = false;
            HZInterstitialAd.listener = null;
            HZBannerAd.listener = null;
            HZBannerAd.shown = false;
            HZFrameTimer.Clear();
        }
    }

    public static class HZInterstitialAd
    {
        public delegate void AdDisplayListener(string state, string tag);

        internal static bool available;
        internal static AdDisplayListener listener;

        public static void SetDisplayListener(AdDisplayListener displayListener)
        {
            listener = displayListener;
            Debug.Log("[ads] interstitial listener set");
        }

        public static void Fetch()
        {
            // The ad is ready at once; the real SDK loads it over the network and makes it
            // available only later.
            available = true;
            Debug.Log("[ads] interstitial fetched");
        }

        public static bool IsAvailable()
        {
            Debug.Log("[ads] interstitial available: " + available);
            return available;
        }

        public static void Show()
        {
            if (!available)
            {
                Debug.Log("[ads] interstitial not shown: none fetched");
                return;
            }
            Debug.Log("[ads] interstitial shown");
            available = false;
            if (listener != null) listener("show", string.Empty);
            // The player closes the ad a while later.
            HZFrameTimer.After(180, "interstitial", () =>
            {
                if (listener != null) listener("hide", string.Empty);
            });
        }
    }

    public static class HZBannerAd
    {
        public delegate void AdDisplayListener(string state, string tag);

        internal static AdDisplayListener listener;
        internal static bool shown;

        public static void SetDisplayListener(AdDisplayListener displayListener)
        {
            listener = displayListener;
            Debug.Log("[ads] banner listener set");
        }

        public static void ShowWithOptions(HZBannerShowOptions options)
        {
            Debug.Log("[ads] banner shown at " + options.Position);
            shown = true;
            // The banner arrives later; whoever listens then hears it.
            HZFrameTimer.Cancel("banner");
            HZFrameTimer.After(90, "banner", () =>
            {
                if (listener != null) listener("loaded", string.Empty);
            });
        }

        public static void Destroy()
        {
            Debug.Log(shown ? "[ads] banner destroyed" : "[ads] banner destroy: no banner");
            shown = false;
            HZFrameTimer.Cancel("banner");
        }
    }

    public class HZBannerShowOptions
    {
        public const string POSITION_BOTTOM = "bottom";
        public string Position = POSITION_BOTTOM;
    }

    // Hidden object that counts frames for the delayed ad callbacks.
    internal class HZFrameTimer : MonoBehaviour
    {
        class Pending
        {
            public int frames;
            public string kind;
            public Action action;
        }

        static HZFrameTimer timer;
        readonly List<Pending> pending = new List<Pending>();

        public static void After(int frames, string kind, Action action)
        {
            if (timer == null)
            {
                timer = new GameObject("HZFrameTimer").AddComponent<HZFrameTimer>();
                DontDestroyOnLoad(timer.gameObject);
            }
            timer.pending.Add(new Pending { frames = frames, kind = kind, action = action });
        }

        public static void Cancel(string kind)
        {
            if (timer != null) timer.pending.RemoveAll(p => p.kind == kind);
        }

        public static void Clear()
        {
            if (timer != null)
            {
                timer.pending.Clear();
                Destroy(timer.gameObject);
            }
            timer = null;
        }

        void Update()
        {
            foreach (Pending p in pending.ToArray())
            {
                // Remove fails when an earlier callback this frame cancelled it.
                if (--p.frames <= 0 && pending.Remove(p))
                    p.action();
            }
        }
    }
}
