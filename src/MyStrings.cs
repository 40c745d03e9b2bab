/*
 * Builds PlayerPrefs keys for best scores per game mode from the enum's integer value, with
 * "rapid" appended in rapid mode; CROSS gives "bestMode1" or "bestMode1rapid".
 */
using UnityEngine;

public class MyStrings
{


    /// <summary>
    /// Reads the mode and rapid flag from the live singletons and yields the same key GetModePPKey
    /// gives for those values.
    /// </summary>
    public static string CurrentModePPKey
    {
        get
        {
            if (!GameController.Instance.isRapidMode)
                return "bestMode" + (int)ModeController.Instance.mode;
            else
                return "bestMode" + (int)ModeController.Instance.mode + "rapid";
        }
    }

    public static string GetModePPKey(ModeController.GameMode mode, bool rapid = false)
    {
        if (!rapid)
            return "bestMode" + (int)mode;
        else
            return "bestMode" + (int)mode + "rapid";

    }


}
