// Stand-in for the mobile native popups plugin: MobileNativeDialog (two buttons, OnComplete) and MobileNativeMessage
// (one OK button). A shown popup is an active root object named after its class, holding its title, message and one
// child per button (a Text caption and a Button); `Press` (YES, NO, OK or a caption) closes it and fires OnComplete.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public enum MNDialogResult { YES, NO, RATED, REMIND, DECLINED, CLOSED }

public class MobileNativeDialog
{
    public event Action<MNDialogResult> OnComplete;

    public MobileNativeDialog(string title, string message, string yes, string no)
    {
        NativePopup.Open("MobileNativeDialog", title, message, new[] { "YES", "NO" }, new[] { yes, no }, result => OnComplete?.Invoke((MNDialogResult)Enum.Parse(typeof(MNDialogResult), result)));
    }
}

public class MobileNativeMessage
{
    public MobileNativeMessage(string title, string message)
    {
        NativePopup.Open("MobileNativeMessage", title, message, new[] { "OK" }, new[] { "Ok" }, null);
    }
}

// The popup on screen.
public class NativePopup : MonoBehaviour
{
    string[] results, captions;
    Action<string> done;

    internal static void Open(string kind, string title, string message, string[] results, string[] captions, Action<string> done)
    {
        GameObject g = new GameObject(kind);
        PoqXert.MessageBox.MsgBox.AddText(g, "Title", title);
        PoqXert.MessageBox.MsgBox.AddText(g, "Message", message);
        NativePopup popup = g.AddComponent<NativePopup>();
        popup.results = results;
        popup.captions = captions;
        popup.done = done;
        for (int i = 0; i < results.Length; i++)
        {
            string name = results[i];
            PoqXert.MessageBox.MsgBox.AddText(g, name, captions[i]).gameObject.AddComponent<Button>().onClick.AddListener(() => popup.Press(name));
        }
        Console.WriteLine("[" + kind + "] " + title + ": " + message + " [" + string.Join(", ", captions) + "]");
    }

    public void Press(string button)
    {
        int i = Array.FindIndex(results, r => r.Equals(button, StringComparison.OrdinalIgnoreCase));
        if (i < 0) i = Array.FindIndex(captions, c => c != null && c.Trim().Equals(button.Trim(), StringComparison.OrdinalIgnoreCase));
        if (i < 0) { Debug.LogWarning("[" + name + "] no button " + button); return; }
        DestroyImmediate(gameObject);
        done?.Invoke(results[i]);
    }
}
