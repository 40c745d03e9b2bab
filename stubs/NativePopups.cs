// Stand-in for the native popup plugins: an alert with one button and a yes/no dialog. Nothing is
// drawn; the host answers the open popup with MobileNativeDialog.Answer.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TheNextFlow.UnityPlugins
{
    public static class MobileNativePopups
    {
        // The callback runs when the alert is dismissed.
        public static void OpenAlertDialog(string title, string message, string cancel, Action onCancel)
        {
            Debug.Log("[popup] alert \"" + title + "\": " + message + " [" + cancel + "]");
            MobileNativeDialog.Open(title, r => { if (onCancel != null) onCancel(); });
        }
    }
}

public enum MNDialogResult { YES, NO }

public class MobileNativeDialog
{
    // One popup is open at a time; later ones wait their turn.
    static readonly Queue<KeyValuePair<string, Action<MNDialogResult>>> open = new Queue<KeyValuePair<string, Action<MNDialogResult>>>();

    public event Action<MNDialogResult> OnComplete;

    public MobileNativeDialog(string title, string message, string yes, string no)
    {
        Debug.Log("[popup] dialog \"" + title + "\": " + message + " [" + yes + "/" + no + "]");
        Open(title, r => { if (OnComplete != null) OnComplete(r); });
    }

    internal static void Open(string title, Action<MNDialogResult> complete)
    {
        open.Enqueue(new KeyValuePair<string, Action<MNDialogResult>>(title, complete));
    }

    // Host hook: answers the open dialog (or dismisses the open alert). False if none is open.
    public static bool Answer(MNDialogResult result)
    {
        if (open.Count == 0) return false;
        var popup = open.Dequeue();
        Debug.Log("[popup] \"" + popup.Key + "\" answered " + result);
        popup.Value(result);
        return true;
    }

    // Test hook: closes every popup without answering.
    public static void Reset()
    {
        open.Clear();
    }
}
