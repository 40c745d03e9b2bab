using System;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays Unity's host part: loads scene 0, runs frames of 1/60 s and feeds the player's taps,
/// drags, clicks, keys and dialog answers.
/// </summary>
public static class Host
{
    public static void Start()
    {
        Scenes.Register();
        Engine.LoadScene(0);
        Frames(1);
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count && !Engine.quitRequested; i++) Engine.Frame();
    }

    public static void Tap()
    {
        Input.SetButton("Fire1", true);
        Frames(1);
        Input.SetButton("Fire1", false);
        Frames(1);
    }

    /// <summary>
    /// Presses, moves the pointer dx pixels over five frames, and releases.
    /// </summary>
    public static void Drag(float dx)
    {
        Input.SetButton("Fire1", true);
        Frames(1);
        for (int i = 0; i < 5; i++)
        {
            Input.mousePosition += new Vector3(dx / 5, 0, 0);
            Frames(1);
        }
        Input.SetButton("Fire1", false);
        Frames(1);
    }

    /// <summary>
    /// The active object's Button, else a touch released on it. False when no such object is
    /// active.
    /// </summary>
    public static bool Click(string name)
    {
        GameObject go = GameObject.Find(name);
        if (go == null) return false;
        if (go.GetComponent<Button>() is Button button)
            button.onClick.Invoke();
        else
        {
            Input.SetButton("Fire1", true);
            Frames(1);
            Input.SetButton("Fire1", false);
            Frames(1);
            go.SendMessage("OnMouseUp");
        }
        Frames(1);
        return true;
    }

    public static void Key(KeyCode key)
    {
        Input.SetKey(key, true);
        Frames(1);
        Input.SetKey(key, false);
        Frames(1);
    }

    public static bool Answer(bool yes)
    {
        bool open = MobileNativeDialog.Answer(yes ? MNDialogResult.YES : MNDialogResult.NO);
        Frames(1);
        return open;
    }

    /// <summary>
    /// Runs one command line; false when it is not understood or names nothing.
    /// </summary>
    public static bool Run(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        string arg = words.Length > 1 ? words[1] : string.Empty;
        switch (words[0])
        {
            case "tap": Tap(); return true;
            case "wait" when int.TryParse(arg, out int n): Frames(n); return true;
            case "drag" when float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float dx): Drag(dx); return true;
            case "click" when arg != string.Empty: return Click(arg);
            case "key" when arg == "escape": Key(KeyCode.Escape); return true;
            case "answer" when arg == "yes" || arg == "no": return Answer(arg == "yes");
            default: return false;
        }
    }

    /// <summary>
    /// The camera's position and every visible text, one a line.
    /// </summary>
    public static string Screen()
    {
        var sb = new StringBuilder();
        Camera cam = Camera.main;
        sb.AppendLine("camera " + (cam ? cam.transform.position.ToString() : "none"));
        foreach (var (name, text) in Texts()) sb.AppendLine("[" + name + "] " + text);
        return sb.ToString();
    }

    public static (string name, string text)[] Texts() =>
        UnityEngine.Object.FindObjectsOfType<Behaviour>()
            .Where(b => b.enabled && (b is Text t && t.color.a > 0.01f || b is TMP_Text))
            .Select(b => (b.name, (b is Text t ? t.text : ((TMP_Text)b).text).Replace('\n', ' ').Trim()))
            .Where(p => p.Item2 != string.Empty)
            .ToArray();
}
