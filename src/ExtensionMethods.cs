/*
 * Provides stateless extension helpers for strings, delegates, transforms, vectors, colors, floats
 * and collections, which the game and menu classes call.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public static class ExtensionMethods
{
    /// <summary>
    /// Only the listed pairs are replaced, in the order given. For example, ('ł','l') turns "zł"
    /// into "zl", and with no pairs the text is returned unchanged.
    /// </summary>
    public static string RemoveDiacritics(this string text, params KeyValuePair<char, char>[] chars)
    {

        foreach (var ch in chars)
        {
            text = text.Replace(ch.Key, ch.Value);
        }

        return text;
    }

    /// <summary>
    /// Without subscribers the delegate is null, and this method then does nothing instead of
    /// invoking it.
    /// </summary>
    public static void SafeInvoke<T>(this UnityAction<T> action, T value)
    {
        if (action != null)
        {
            action.Invoke(value);
        }
    }

    public static void SafeInvoke(this UnityAction action)
    {
        if (action != null)
        {
            action.Invoke();
        }
    }

    public static void ResetScale(this Transform transform)
    {
        transform.localScale = Vector3.one;
    }
    public static void ResetPosition(this Transform transform)
    {
        transform.localPosition = Vector3.zero;
    }
    /// <summary>
    /// The local flag chooses between localPosition and world position. In both cases the other two
    /// components are kept, and the same holds for SetX and SetY.
    /// </summary>
    public static void SetZ(this Transform transform, float z, bool local = false)
    {
        if (!local)
            transform.position = new Vector3(transform.position.x, transform.position.y, z);
        else
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, z);
    }

    public static void SetX(this Transform transform, float x, bool local = false)
    {
        if (!local)
            transform.position = new Vector3(x, transform.position.y, transform.position.z);
        else
            transform.localPosition = new Vector3(x, transform.localPosition.y, transform.localPosition.z);

    }
    public static void SetY(this Transform transform, float y, bool local = false)
    {
        if (!local)
            transform.position = new Vector3(transform.position.x, y, transform.position.z);
        else
            transform.localPosition = new Vector3(transform.localPosition.x, y, transform.localPosition.z);

    }
    public static Vector3 ModY(this Vector3 vector, float y)
    {
        return new Vector3(vector.x, y, vector.z);
    }
    public static Vector3 ModX(this Vector3 vector, float x)
    {
        return new Vector3(x, vector.y, vector.z);
    }

    /// <summary>
    /// This truncates rather than rounds, using the invariant-culture fixed-point text of the
    /// number. For example, 0.10299 with 3 places gives 0.102, and -1.5 with 0 places gives -1.
    /// </summary>
    public static float Floor(this float toRound, int decimalPlace)
    {

        float Rounded = Mathf.Floor(toRound);

        // The format gives up to nine decimals without trailing zeros, and the invariant culture
        // fixes the separator as '.'. A whole number such as 3.0 prints as "3", has no second
        // part, and returns Mathf.Floor(3) = 3.
        string[] parts = toRound.ToString("0.#########", CultureInfo.InvariantCulture).Split(".".ToCharArray());
        if (parts.Length < 2) return Rounded;

        string Decimal = parts[1];

        // Asking for more places than there are digits keeps all of them. For example, 0.5 with 3
        // places stays 0.5.
        Decimal = Decimal.Substring(0, decimalPlace <= Decimal.Length ? decimalPlace : Decimal.Length);

        float RoundedWithDecimal = float.Parse(parts[0] + "." + Decimal, CultureInfo.InvariantCulture);

        return RoundedWithDecimal;
    }

    public static T RandomElement<T>(this IEnumerable<T> collection)
    {
        List<T> asList = new List<T>(collection);
        // The int Random.Range excludes its maximum, so the index always lies within the list. An
        // empty collection has no valid index, and the indexer throws.
        return asList[Random.Range(0, asList.Count)];
    }

    public static string ConvertToString(this IEnumerable collection, string separator)
    {
        string convertedText = string.Empty;

        // Items whose text is empty are skipped, and a separator follows each kept item, including
        // the last. For example, [a, "", b] with "," gives "a,b,".
        foreach (var item in collection)
        {
            if (item.ToString() != string.Empty)
            {
                convertedText += item.ToString() + separator;
            }
        }

        return convertedText;
    }

    /// <summary>
    /// Color is a struct, so only the local copy is changed and then returned. ToClear works the
    /// same way.
    /// </summary>
    public static Color ToSolid(this Color color)
    {
        color.a = 1;
        return color;
    }
    public static Color ToClear(this Color color)
    {
        color.a = 0;
        return color;
    }

    public static Vector3 VectorMultiply(this Vector3 a, Vector3 b)
    {
        return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    }



    /// <summary>
    /// The flag chooses a closed or open interval. For example, 5 with min 5 and max 10 is true
    /// when inclusive and false when not.
    /// </summary>
    public static bool IsInRange(this float val, float min, float max, bool inclusive)
    {
        if (inclusive)
        {
            if (val >= min && val <= max)
                return true;
            else
                return false;
        }
        else
        {
            if (val > min && val < max)
                return true;
            else
                return false;
        }
    }
}
