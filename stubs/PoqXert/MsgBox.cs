// Stand-in for PoqXert's MessageBox asset (PoqXert.MessageBox) and its FlipMotion namespace. A shown box is an active
// root object named "MSG(Clone)", as the asset's prefab copy is, holding its title, message and one child per button
// (each with a Text caption and a Button); `Press` (or a click on a button) closes it and calls the script's callback.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PoqXert.MessageBox
{
    public enum MsgBoxButtons { OK, OK_CANCEL, YES_NO, YES_NO_CANCEL }
    public enum MsgBoxStyle { None, Information, Question, Warning }
    public enum DialogResult { OK, YES, NO, CANCEL }
    public delegate void DialogResultMethod(int id, DialogResult btn);

    // Some callers name the style "MessageBoxIcon".
    public static class MessageBoxIcon
    {
        public const MsgBoxStyle NONE = MsgBoxStyle.None;
    }

    public class MsgBox : MonoBehaviour
    {
        // Ids that callers pass for the kind of box they show.
        public static class BoxType
        {
            public const int STANDARD = 0, POLISH = 1;
        }

        static MsgBox current;

        public int id;
        public MsgBoxStyle style;
        DialogResultMethod callback;
        DialogResult[] results;
        string[] captions;

        public static bool isOpen { get { return current != null; } }

        public static void Show(int id, string message, string title, DialogResultMethod method, bool modal = false,
            string yesBtnText = "", string noBtnText = "", string cancelBtnText = "")
        {
            Show(id, message, title, MsgBoxButtons.OK, MsgBoxStyle.Information, method, modal, yesBtnText, noBtnText, cancelBtnText);
        }

        // The captions go to the buttons in order; an empty one leaves the button's own name.
        public static void Show(int id, string message, string title, MsgBoxButtons buttons, MsgBoxStyle style, DialogResultMethod method,
            bool modal = false, string yesBtnText = "", string noBtnText = "", string cancelBtnText = "")
        {
            Close();
            DialogResult[] results =
                buttons == MsgBoxButtons.OK ? new[] { DialogResult.OK } :
                buttons == MsgBoxButtons.OK_CANCEL ? new[] { DialogResult.OK, DialogResult.CANCEL } :
                buttons == MsgBoxButtons.YES_NO ? new[] { DialogResult.YES, DialogResult.NO } :
                new[] { DialogResult.YES, DialogResult.NO, DialogResult.CANCEL };
            string[] texts = { yesBtnText, noBtnText, cancelBtnText };
            string[] captions = new string[results.Length];
            for (int i = 0; i < results.Length; i++) captions[i] = string.IsNullOrEmpty(texts[i]) ? results[i].ToString() : texts[i];

            GameObject box = new GameObject("MSG(Clone)");
            AddText(box, "Title", title);
            AddText(box, "Message", message);
            current = box.AddComponent<MsgBox>();
            current.id = id;
            current.style = style;
            current.callback = method;
            current.results = results;
            current.captions = captions;
            MsgBox shown = current;
            for (int i = 0; i < results.Length; i++)
            {
                string name = results[i].ToString();
                AddText(box, name, captions[i]).gameObject.AddComponent<Button>().onClick.AddListener(() => shown.Press(name));
            }
            Console.WriteLine("[MsgBox] " + title + ": " + message + " [" + string.Join(", ", captions) + "]");
        }

        // A child holding a text (the title, the message, a button caption); the native popups show theirs the same way.
        internal static Text AddText(GameObject parent, string name, string text)
        {
            GameObject g = new GameObject(name);
            g.transform.SetParent(parent.transform, false);
            Text t = g.AddComponent<Text>();
            t.text = text ?? "";
            return t;
        }

        public static void Close()
        {
            if (current != null) DestroyImmediate(current.gameObject);
            current = null;
        }

        // button: OK, YES, NO, CANCEL, or a button's caption.
        public void Press(string button)
        {
            int i = Array.FindIndex(results, r => r.ToString().Equals(button, StringComparison.OrdinalIgnoreCase));
            if (i < 0) i = Array.FindIndex(captions, c => c.Trim().Equals(button.Trim(), StringComparison.OrdinalIgnoreCase));
            if (i < 0) { Debug.LogWarning("[MsgBox] no button " + button); return; }
            if (current == this) current = null;
            DestroyImmediate(gameObject);
            callback?.Invoke(id, results[i]);
        }
    }
}

namespace PoqXert.FlipMotion
{
    // Nothing of FlipMotion is called; scripts only import its namespace.
    internal static class FlipMotion { }
}
