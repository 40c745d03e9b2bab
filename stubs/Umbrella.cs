// Stand-in for the Umbrella plugins: server-side settings, the Tapjoy ad wrapper and the Tapjoy
// consent popup. There is no server here, so every setting falls back to its default.
using UnityEngine;

namespace Umbrella
{
    public static class ServerSettings
    {
        public static class Manager
        {
            // The server's value for key, else the fallback. Nothing fetches values here.
            public static T Get<T>(string key, T fallback)
            {
                Debug.Log("[settings] " + key + ": no server value, using " + fallback);
                return fallback;
            }
        }
    }
}

namespace Umbrella.TapJoyWrapper
{
    public static class Manager
    {
        // Whether Tapjoy is tried before Heyzap for full-screen ads.
        public static bool favorTapJoy;

        public static void Init()
        {
            Debug.Log("[tapjoy] initialized, favorTapJoy " + favorTapJoy);
        }
    }

    public class PlacementWrapper
    {
        public string name;

        public PlacementWrapper(string name)
        {
            this.name = name;
            Debug.Log("[tapjoy] placement \"" + name + "\" created");
        }

        // Says whether the placement was shown. The game passes no callback.
        public bool Show(System.Action callback)
        {
            Debug.Log("[tapjoy] placement \"" + name + "\" shown");
            return true;
        }
    }
}

namespace Umbrella.TapJoyWrapper.Privacy
{
    // The user consent popup.
    public static class UCP
    {
        public static void Show(string appId)
        {
            Debug.Log("[consent] popup shown for " + appId);
        }

        public static void Hide()
        {
            Debug.Log("[consent] popup hidden");
        }
    }
}
