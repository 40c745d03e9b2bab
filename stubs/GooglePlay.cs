// Stand-in for the Android Native (Stan's Assets) plugin: Google Play sign-in, scores and
// achievements, and the share sheet. Nothing leaves the device.
using UnityEngine;

namespace SA.Pattern
{
    public class Singleton<T> where T : new()
    {
        static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null) instance = new T();
                return instance;
            }
        }
    }
}

// Named by usings in the game; nothing in them is used.
namespace SA.Android.GMS.Games { internal static class GamesPlaceholder { } }
namespace SA.Android.App { internal static class AppPlaceholder { } }
namespace SA.iOS.StoreKit { internal static class StoreKitPlaceholder { } }

public class GooglePlayConnection : SA.Pattern.Singleton<GooglePlayConnection>
{
    public bool IsConnected { get; private set; }

    public void Connect()
    {
        Debug.Log(IsConnected ? "[gplay] connect: already signed in" : "[gplay] connect: signed in");
        IsConnected = true;
    }

    // Test hook: sign out.
    public static void Reset()
    {
        Instance.IsConnected = false;
    }
}

public class GooglePlayManager : SA.Pattern.Singleton<GooglePlayManager>
{
    public void SubmitScoreById(string id, long score)
    {
        Debug.Log("[gplay] submit score " + score + " to " + id);
    }

    public void UnlockAchievementById(string id)
    {
        Debug.Log("[gplay] unlock achievement " + id);
    }

    public void ShowLeaderBoardsUI()
    {
        Debug.Log("[gplay] leaderboards shown");
    }

    public void ShowAchievementsUI()
    {
        Debug.Log("[gplay] achievements shown");
    }
}

public static class AndroidSocialGate
{
    public static void StartShareIntent(string caption, string message, Texture2D image, string packageNamePattern)
    {
        string size = image == null ? "no image" : "image " + image.width + "x" + image.height;
        Debug.Log("[share] \"" + caption + "\": " + message + " (" + size + ")");
    }
}
