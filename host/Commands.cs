// The typed commands of the start (README lists them): what a player's taps and typing would do.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Commands
{
    /// <summary>
    /// Unscaled time before which Ready stays false; it starts at -1 so commands run at once, and
    /// only "wait" moves it forward.
    /// </summary>
    float waitUntil = -1f;

    public bool Ready { get { return Time.unscaledTime >= waitUntil; } }

    /// <summary>
    /// Splits on spaces outside double quotes and drops the quotes, so `set Name "a b"` gives
    /// ["set", "Name", "a b"]; runs of spaces give no empty parts, but a bare "" gives one empty
    /// part.
    /// </summary>
    public static List<string> Split(string line)
    {
        List<string> parts = new List<string>();
        StringBuilder current = null;
        bool quoted = false;
        foreach (char c in line)
        {
            if (c == '"') { quoted = !quoted; current = current ?? new StringBuilder(); }
            else if (c == ' ' && !quoted) { if (current != null) parts.Add(current.ToString()); current = null; }
            else (current = current ?? new StringBuilder()).Append(c);
        }
        if (current != null) parts.Add(current.ToString());
        return parts;
    }

    public void Run(string line)
    {
        line = line.Trim();
        // Blank lines and lines starting with # are skipped without being echoed.
        if (line.Length == 0 || line.StartsWith("#")) return;
        Console.WriteLine("> " + line);
        List<string> p = Split(line);
        // Every part after the second, rejoined with single spaces: `set F "x  y" z` gives "x  y
        // z".
        string rest = p.Count > 2 ? string.Join(" ", p.Skip(2)) : "";
        try
        {
            // A missing argument makes the List indexer throw ArgumentOutOfRangeException, a kind
            // of ArgumentException, so it is reported below instead of ending the program.
            switch (p[0])
            {
                case "click": Click(Active(p[1])); break;
                case "call":
                    GameObject target = Active(p[1]);
                    if (target == null) break;
                    // With four or more parts, everything from the fourth is joined into one
                    // string argument.
                    if (p.Count > 3) target.SendMessage(p[2], string.Join(" ", p.Skip(3)));
                    else target.SendMessage(p[2]);
                    break;
                case "set":
                    InputField field = Active(p[1])?.GetComponent<InputField>();
                    if (field == null) break;
                    field.text = rest;
                    // Raises onEndEdit after setting the text, as when a player finishes typing.
                    field.onEndEdit.Invoke(rest);
                    break;
                case "show":
                    GameObject shown = Lookup(p[1], true);
                    if (shown == null) Console.WriteLine("[Host] no object " + p[1]);
                    else Show(shown, 0);
                    break;
                // Uses the invariant culture, so "0.5" parses the same everywhere; until the time
                // passes, Ready is false.
                case "wait": waitUntil = Time.unscaledTime + float.Parse(p[1], System.Globalization.CultureInfo.InvariantCulture); break;
                // The key name is matched without regard to case.
                case "key": Input.Press((KeyCode)Enum.Parse(typeof(KeyCode), p[1], true)); break;
                case "quit": Application.Quit(); break;
                default: Console.WriteLine("[Host] unknown command " + p[0]); break;
            }
        }
        catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
        {
            Console.WriteLine("[Host] cannot run '" + line + "': " + e.Message);
        }
    }

    // A tap reaches only what is on screen: an active object.
    static GameObject Active(string name)
    {
        GameObject g = Lookup(name, false);
        if (g == null) Console.WriteLine("[Host] no active object " + name);
        return g;
    }

    // A name or path; a number in a path is a child index ("Language/2/1" for the second row of a list).
    public static GameObject Lookup(string path, bool includeInactive)
    {
        string[] parts = path.Split('/');
        // The first segment made only of digits; segments before it are found by name together.
        int n = Array.FindIndex(parts, p => p.Length > 0 && p.All(char.IsDigit));
        if (n < 0) return Engine.Find(path, includeInactive);
        // Example "Language/2/1": n is 1, so "Language" is looked up, then its child 2, then that
        // child's child 1; a path starting with a number finds nothing.
        Transform t = n == 0 ? null : Engine.Find(string.Join("/", parts.Take(n)), includeInactive)?.transform;
        for (int i = n; i < parts.Length && t != null; i++)
        {
            int index;
            // A name after an index is looked up with Transform.Find; an index past childCount
            // gives null and ends the walk.
            t = !int.TryParse(parts[i], out index) ? t.Find(parts[i]) : index < t.childCount ? t.GetChild(index) : null;
        }
        // An object not active in the hierarchy counts as absent unless includeInactive is set.
        return t == null || !includeInactive && !t.gameObject.activeInHierarchy ? null : t.gameObject;
    }

    static void Click(GameObject g)
    {
        if (g == null) return;
        Button button = g.GetComponents<Button>().FirstOrDefault();
        Toggle toggle = g.GetComponents<Toggle>().FirstOrDefault();
        EventTrigger trigger = g.GetComponents<EventTrigger>().FirstOrDefault();
        // Only the first Button is used, then a Toggle, then an EventTrigger, and only then any
        // pointer-click handler.
        if (button != null)
        {
            if (button.IsInteractable()) button.onClick.Invoke();
            else Console.WriteLine("[Host] " + g.name + " is not interactable");
        }
        else if (toggle != null) toggle.isOn = !toggle.isOn;
        else if (trigger != null)
        {
            // Iterates over a copy, so a callback that changes the triggers does not disturb the
            // loop.
            foreach (EventTrigger.Entry e in trigger.triggers.Where(t => t.eventID == EventTriggerType.PointerClick).ToList())
                e.callback.Invoke(new PointerEventData(EventSystem.current));
        }
        else
        {
            PointerEventData data = new PointerEventData(EventSystem.current);
            if (!ExecuteEvents.Execute(g, data, ExecuteEvents.pointerClickHandler)) Console.WriteLine("[Host] nothing to tap on " + g.name);
        }
    }

    public static void Show(GameObject g, int depth)
    {
        StringBuilder sb = new StringBuilder(new string(' ', depth * 2) + g.name);
        if (!g.activeSelf) sb.Append(" [inactive]");
        List<string> parts = new List<string>();
        foreach (Component c in g.GetComponents<Component>())
        {
            string d = c.Describe();
            if (d != null) parts.Add(d);
            else if (c.GetType().Assembly != typeof(Engine).Assembly) parts.Add(c.GetType().Name);
        }
        if (parts.Count > 0) sb.Append(": " + string.Join(", ", parts));
        Console.WriteLine(sb.ToString());
        // An inactive child is printed but its children are not; the starting object is always
        // expanded.
        if (!g.activeSelf && depth > 0) return;
        for (int i = 0; i < g.transform.childCount; i++) Show(g.transform.GetChild(i).gameObject, depth + 1);
    }
}
