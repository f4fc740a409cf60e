// The host's part: builds the scene, runs frames and reads the typed commands that README lists.
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        // DefaultThreadCurrentCulture covers threads started later and CurrentCulture the running
        // one. Together they make float.Parse here and in Data read '.' as the decimal point.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Data.Root = Data.FindRoot();
        // Any level number asked for rebuilds the same single scene.
        Host.loadLevel = level => Scene.Build();
        Scene.Build();
        Run(Console.In);
    }

    /// <summary>Reads commands until quit or the end of input.</summary>
    public static void Run(System.IO.TextReader input)
    {
        Frames(2);
        string line;
        // Host.quit is tested before the next read, so after quit no further input is consumed.
        while (!Host.quit && (line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            // A failing command, such as one with a missing argument or an unparsable number, is
            // reported and the loop goes on.
            try
            {
                Command(line);
            }
            catch (Exception e)
            {
                Console.WriteLine("command failed: " + e.Message);
            }
        }
    }

    public static void Frames(int n)
    {
        // Stops early once quit is set, so a quit mid-run skips the remaining frames.
        for (int i = 0; i < n && !Host.quit; i++) Host.Step();
    }

    public static void Command(string line)
    {
        string[] w = Words(line);
        switch (w[0])
        {
            case "frames": Frames(int.Parse(w[1])); break;
            // Seconds at 60 frames each, rounded up: 0.5 gives 30 frames, 0.01 gives 1.
            case "wait": Frames((int)Math.Ceiling(float.Parse(w[1]) * 60f)); break;
            case "key": Key(w[1]); break;
            case "mouse": if (w.Length == 2) MouseOver(w[1]); else Mouse(float.Parse(w[1]), float.Parse(w[2])); break;
            case "click": Click(0); break;
            case "rclick": Click(1); break;
            case "drag": Drag(float.Parse(w[1]), float.Parse(w[2]), float.Parse(w[3]), float.Parse(w[4])); break;
            case "send": Send(w[1], w[2], w.Length > 3 ? string.Join(" ", w, 3, w.Length - 3) : null); break;
            case "labels": Labels(); break;
            case "show": Show(string.Join(" ", w, 1, w.Length - 1)); break;
            case "get": Console.WriteLine(Get(w[1])); break;
            case "quit": Host.quit = true; break;
            default: Console.WriteLine("unknown command " + w[0]); break;
        }
    }

    /// <summary>Words split on spaces; "a name with spaces" stays one word.</summary>
    static string[] Words(string line)
    {
        // Splitting on '"' puts quoted text at odd indexes, so send "Ship A" Hit gives send, Ship
        // A, Hit. Empty quotes give an empty word.
        var words = new System.Collections.Generic.List<string>();
        string[] parts = line.Split('"');
        for (int i = 0; i < parts.Length; i++)
        {
            if (i % 2 == 1) words.Add(parts[i]);
            else words.AddRange(parts[i].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
        }
        return words.ToArray();
    }

    /// <summary>Presses a key for one frame; "L+P" holds L while P is pressed.</summary>
    static void Key(string keys)
    {
        string[] parts = keys.Split('+');
        var codes = new KeyCode[parts.Length];
        // All names are parsed, ignoring case, before any key is held, so a bad name throws with
        // nothing left pressed.
        for (int i = 0; i < parts.Length; i++) codes[i] = (KeyCode)Enum.Parse(typeof(KeyCode), parts[i], true);
        foreach (KeyCode k in codes) Input.SetKey(k, true);
        Frames(1);
        // The release gets its own frame after the press frame, so each key command takes two
        // frames.
        foreach (KeyCode k in codes) Input.SetKey(k, false);
        Frames(1);
    }

    /// <summary>Puts the pointer over a world point, as the main camera sees it.</summary>
    static void Mouse(float x, float y)
    {
        Camera cam = Camera.main;
        // Without a main camera the numbers are screen coordinates. With one, the world point at
        // the camera's z plus 10 is projected, then z is dropped.
        Input.mousePosition = cam == null ? new Vector3(x, y, 0f) : cam.WorldToScreenPoint(new Vector3(x, y, cam.transform.position.z + 10f));
        Input.mousePosition.z = 0f;
        Frames(1);
    }

    /// <summary>Puts the pointer over a named object, as the camera that draws it sees it (NGUI's under the UI root).</summary>
    static void MouseOver(string name)
    {
        GameObject go = Scene.Find(name);
        if (go == null) { Console.WriteLine("no object " + name); return; }
        // Anything under the object named UI Root is projected with NGUICamera; everything else
        // uses the main camera.
        Camera cam = go.transform.root.name == "UI Root" ? Scene.Find("NGUICamera").GetComponent<Camera>() : Camera.main;
        Input.mousePosition = cam.WorldToScreenPoint(go.transform.position);
        Input.mousePosition.z = 0f;
        Frames(1);
    }

    static void Click(int button)
    {
        Input.SetMouseButton(button, true);
        Frames(1);
        Input.SetMouseButton(button, false);
        Frames(1);
    }

    /// <summary>Holds the left button from one world point to another, moving over ten frames.</summary>
    static void Drag(float x1, float y1, float x2, float y2)
    {
        Mouse(x1, y1);
        Input.SetMouseButton(0, true);
        // Ten one-frame steps, the last on the end point: from (0,0) to (10,0) the pointer visits
        // x = 1 to 10, so the drag takes 12 frames.
        for (int i = 1; i <= 10; i++) Mouse(x1 + (x2 - x1) * i / 10f, y1 + (y2 - y1) * i / 10f);
        Input.SetMouseButton(0, false);
        Frames(1);
    }

    /// <summary>What a UI button does: its message to the named object, with the calling button's transform or the text.</summary>
    static void Send(string target, string method, string arg)
    {
        GameObject go = Scene.Find(target);
        if (go == null) { Console.WriteLine("no object " + target); return; }
        object value = null;
        if (arg != null)
        {
            GameObject caller = Scene.Find(arg);
            // An argument naming an existing object passes its transform. Otherwise a string
            // handler gets the text, and without one a new object of that name is made so a
            // transform can be passed.
            if (caller == null && !HasStringHandler(go, method)) caller = new GameObject(arg);
            value = caller != null ? caller.transform : arg;
        }
        go.SendMessage(method, value);
        Frames(1);
    }

    static bool HasStringHandler(GameObject go, string method)
    {
        // Looks through every component and each of its base types for a method of that name with
        // one string parameter.
        foreach (Component c in go.GetComponents<Component>())
            for (Type t = c.GetType(); t != null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == method && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(string)) return true;
        return false;
    }

    static void Labels()
    {
        foreach (GameObject go in Host.Objects())
        {
            // Only labels on active objects that are enabled, visible and non-empty are printed;
            // line breaks show as " / ".
            if (!go.activeInHierarchy) continue;
            UILabel l = go.GetComponent<UILabel>();
            if (l != null && l.enabled && l.alpha > 0f && !string.IsNullOrEmpty(l.text)) Console.WriteLine(go.name + ": " + l.text.Replace("\n", " / "));
        }
    }

    static void Show(string name)
    {
        GameObject go = Scene.Find(name);
        if (go == null) { Console.WriteLine("no object " + name); return; }
        UILabel own = go.GetComponent<UILabel>();
        Console.WriteLine(go.name + " at " + go.transform.position + (go.activeInHierarchy ? " active" : " inactive") + (own != null ? " \"" + own.text + "\"" : ""));
        foreach (Transform child in go.transform)
        {
            UILabel l = child.GetComponent<UILabel>();
            // Children show local positions and their own active flag; the object itself shows
            // world position and hierarchy activity.
            Console.WriteLine("  " + child.name + " at " + child.localPosition + (child.gameObject.activeSelf ? "" : " inactive") + (l != null ? " \"" + l.text + "\"" : ""));
        }
    }

    /// <summary>OBJECT/Component.member[.member], members by name, list items as member[i].</summary>
    public static object Get(string path)
    {
        // The last '/' splits the object path from the members; with no '/', Substring gets -1 and
        // throws. Example: STATE/STATE.TutorialNames[0].
        int slash = path.LastIndexOf('/');
        GameObject go = Scene.Find(path.Substring(0, slash));
        string[] parts = path.Substring(slash + 1).Split('.');
        // A missing object, component or member gives null, which the get command prints as an
        // empty line.
        object value = go == null ? null : go.GetComponent(parts[0]);
        for (int i = 1; i < parts.Length && value != null; i++)
        {
            string name = parts[i];
            int index = -1;
            if (name.EndsWith("]"))
            {
                int open = name.IndexOf('[');
                index = int.Parse(name.Substring(open + 1, name.Length - open - 2));
                name = name.Substring(0, open);
            }
            value = Member(value, name);
            if (index >= 0 && value != null)
            {
                // Lists and other types with an Item indexer are read through it; arrays have none
                // and fall back to IList.
                PropertyInfo item = value.GetType().GetProperty("Item");
                value = item != null ? item.GetValue(value, new object[] { index }) : ((IList)value)[index];
            }
        }
        return value;
    }

    static object Member(object o, string name)
    {
        const BindingFlags all = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
        // A field wins over a property of the same name. Indexed properties are skipped, and
        // static members count too.
        for (Type t = o.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, all);
            if (f != null) return f.GetValue(o);
            PropertyInfo p = t.GetProperty(name, all);
            if (p != null && p.GetIndexParameters().Length == 0) return p.GetValue(o);
        }
        return null;
    }
}
