// The player's input lines: keys, mouse, clicks on UI handlers, frames to run, and `screen`.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public class PlayerInput
{
    readonly TextWriter output;

    public PlayerInput(TextWriter output) { this.output = output; }

    public static void Frames(int count)
    {
        for (int i = 0; i < count && !Application.quitRequested; i++) Engine.Step();
    }

    // One line: returns false when it is not understood.
    public bool Run(string line)
    {
        string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#")) return true;
        switch (w[0])
        {
            case "frames":
                Frames(w.Length > 1 ? int.Parse(w[1]) : 1);
                return true;
            case "down":
            case "up":
                Input.SetKey(Key(w[1]), w[0] == "down");
                return true;
            case "press":
                Input.SetKey(Key(w[1]), true);
                Frames(1);
                Input.SetKey(Key(w[1]), false);
                Frames(1);
                return true;
            case "mouse":
                // The move also shows on Unity's "Mouse X" / "Mouse Y" axes in the next frame (the
                // engine clears them after it), at Unity's default sensitivity of 0.1 per pixel.
                Vector3 to = new Vector3(Number(w[1]), Number(w[2]), 0f);
                Input.SetAxis("Mouse X", Input.GetAxis("Mouse X") + (to.x - Input.mousePosition.x) * 0.1f);
                Input.SetAxis("Mouse Y", Input.GetAxis("Mouse Y") + (to.y - Input.mousePosition.y) * 0.1f);
                Input.mousePosition = to;
                return true;
            case "click":
                if (w.Length > 1 && w[1].Contains('.')) return Click(w[1], w.Skip(2).ToArray());
                break;
            case "hover":
                return Hover(w.Length > 1 ? w[1] : null, w.Length > 2 ? int.Parse(w[2]) : 0);
            case "screen":
                Screen();
                return true;
        }
        output.WriteLine("? " + line);
        return false;
    }

    static KeyCode Key(string name)
    {
        if (name.StartsWith("mouse", StringComparison.OrdinalIgnoreCase) && name.Length == 6) return KeyCode.Mouse0 + (name[5] - '0');
        return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
    }

    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    // The n-th active object carrying a component of that type, or of that name.
    static GameObject Find(string typeOrName, int index)
    {
        return UnityEngine.Object.FindObjectsOfType(typeof(Component)).Cast<Component>()
            .Where(c => c.GetType().Name == typeOrName || c.gameObject.name == typeOrName)
            .Select(c => c.gameObject).Distinct().ElementAtOrDefault(index);
    }

    // `hover Type|Name [n]`: the pointer is over that UI object (it is the topmost one there, as
    // nothing is drawn); `hover` alone: over no UI.
    bool Hover(string target, int index)
    {
        GameObject over = null;
        if (target != null)
        {
            over = Find(target, index);
            if (over == null)
            {
                output.WriteLine("? no active " + target);
                return false;
            }
        }
        UnityEngine.EventSystems.EventSystem.current.pointerTarget = over;
        Frames(1);
        return true;
    }

    // `click Type.Method [n] [argument]`: calls the public handler on the n-th active component of
    // that type, as a scene's Button or Toggle would, then runs a frame.
    bool Click(string target, string[] rest)
    {
        int dot = target.LastIndexOf('.');
        string typeName = target.Substring(0, dot), method = target.Substring(dot + 1);
        int index = 0;
        if (rest.Length > 0 && int.TryParse(rest[0], out int n)) { index = n; rest = rest.Skip(1).ToArray(); }
        Component handler = Find(typeName, index)?.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == typeName);
        if (handler == null)
        {
            output.WriteLine("? no active " + typeName);
            return false;
        }
        MethodInfo m = handler.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
            .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == rest.Length);
        if (m == null)
        {
            output.WriteLine("? no handler " + target);
            return false;
        }
        object[] args = m.GetParameters().Select((p, i) => Convert.ChangeType(rest[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
        // As Unity's event system does, an exception in the handler is logged and the game goes on.
        try { m.Invoke(handler, args); }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        Frames(1);
        return true;
    }

    // What a player would read: every active, non-empty Text.
    void Screen()
    {
        foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>())
            if (!string.IsNullOrEmpty(t.text)) output.WriteLine("[" + t.gameObject.name + "] " + t.text);
    }
}
