// Builds the start scene and the prefabs from scene.txt, the one data file of inspector values.
// Unity would load them from the scene and prefab assets, which this repository does not hold.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class StartScene
{
    static readonly Assembly game = typeof(GameManager).Assembly;
    static readonly Dictionary<string, GameObject> named = new Dictionary<string, GameObject>();
    static readonly Dictionary<Type, List<string[]>> typeValues = new Dictionary<Type, List<string[]>>();
    static readonly List<(GameObject target, string[] value)> objectValues = new List<(GameObject, string[])>();
    static readonly List<GameObject> roots = new List<GameObject>();
    static readonly List<Component> made = new List<Component>();
    static readonly List<Component> wiring = new List<Component>();

    public static string DataFile { get { return Path.Combine(AppContext.BaseDirectory, "scene.txt"); } }

    public static void Build() { Build(File.ReadAllLines(DataFile)); }

    public static void Build(string[] lines)
    {
        named.Clear(); typeValues.Clear(); objectValues.Clear(); roots.Clear(); made.Clear();
        SceneManager.AddScene("CleanScene", null);
        Engine.creatingAssets = true;
        GameObject current = null;
        foreach (string raw in lines)
        {
            string line = raw.Split('#')[0].TrimEnd();
            if (line.Trim().Length == 0) continue;
            string[] w = line.Trim().Split(new[] { ' ' }, 2);
            if (w[0] == "object" || w[0] == "prefab")
            {
                // `prefab Name` alone takes up an object named before, for more values on it.
                if (!w[1].Contains(':') && named.TryGetValue(w[1].Trim(), out GameObject again)) { current = again; continue; }
                // `object Parent/Name: ...` makes a child of an object named before.
                string[] def = w[1].Split(':');
                string[] path = def[0].Trim().Split('/');
                Transform parent = path.Length > 1 ? named[path[0]].transform : null;
                current = Make(path[path.Length - 1], def.Length > 1 ? def[1] : "", parent);
                named[current.name] = current;
                if (w[0] == "object" && parent == null) roots.Add(current);
            }
            else if (line.Trim() == "inactive") current.SetActive(false);
            else if (raw.StartsWith(" ")) objectValues.Add((current, Assignment(line)));
            else
            {
                string[] a = Assignment(line);
                Type t = TypeNamed(a[0].Split('.')[0]);
                if (!typeValues.ContainsKey(t)) typeValues[t] = new List<string[]>();
                typeValues[t].Add(a);
            }
        }
        // Values for each type first, then each object's own, then placeholders for what is left.
        Component[] declared = made.ToArray();
        foreach (Component c in declared) TypeValues(c);
        foreach (var (target, value) in objectValues) Apply(target, value);
        foreach (Component c in declared) Placeholders(c);
        Engine.creatingAssets = false;
        foreach (GameObject root in roots) Engine.AddToScene(root);
    }

    static string[] Assignment(string line)
    {
        int eq = line.IndexOf('=');
        return new[] { line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim() };
    }

    static Type TypeNamed(string name, bool anyType = false)
    {
        var candidates = game.GetReferencedAssemblies().Select(Assembly.Load).SelectMany(a => a.GetTypes()).Where(x => x.Name == name);
        Type t = game.GetType(name) ?? candidates.FirstOrDefault(x => typeof(Component).IsAssignableFrom(x)) ?? (anyType ? candidates.FirstOrDefault() : null);
        if (t == null) throw new InvalidDataException("scene.txt: no component type " + name);
        return t;
    }

    // A GameObject with the components, under the parent; UI objects get a RectTransform.
    static GameObject Make(string name, string components, Transform parent)
    {
        var go = new GameObject(name);
        if (parent != null)
        {
            if (parent is RectTransform) go.AddComponent<RectTransform>();
            go.transform.SetParent(parent, false);
        }
        var listed = new List<Type>();
        foreach (string c in components.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
        {
            Type t = TypeNamed(c);
            if (typeof(Graphic).IsAssignableFrom(t) || t == typeof(Canvas) || IsInterface(t)) go.AddComponent<RectTransform>();
            // A type named twice gets two components; one that a RequireComponent added is reused.
            Component added = listed.Contains(t) ? null : go.GetComponent(t);
            listed.Add(t);
            made.Add(added ?? go.AddComponent(t));
        }
        return go;
    }

    // A component made while wiring: its type's values, the settings given, then placeholders.
    static void Wire(Component c, string settings)
    {
        TypeValues(c);
        if (settings != null)
            foreach (string s in Split(settings)) Set(c, s.Split(new[] { '=' }, 2)[0].Trim(), s.Split(new[] { '=' }, 2)[1].Trim());
        Placeholders(c);
    }

    static void TypeValues(Component c)
    {
        for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            if (typeValues.TryGetValue(t, out List<string[]> values))
                foreach (string[] v in values) Set(c, v[0].Substring(v[0].IndexOf('.') + 1), v[1]);
    }

    // A child placeholder for each widget field that a UI script leaves empty.
    static void Placeholders(Component c)
    {
        if (!IsInterface(c.GetType())) return;
        wiring.Add(c);
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            if (f.IsDefined(typeof(HideInInspector), false) || f.GetValue(c) as UnityEngine.Object || Runtime(f.Name)) continue;
            Type ft = f.FieldType;
            if (ft == typeof(GameObject) || IsWidget(ft) || IsInterface(ft)) f.SetValue(c, Create(c, f, ft));
        }
        wiring.Remove(c);
    }

    static readonly string[] runtimePrefixes = { "hover", "drag", "active", "current", "selected", "prev", "target", "customUI", "toolTipElement" };
    static bool Runtime(string field) { return runtimePrefixes.Any(p => field.StartsWith(p)); }
    static bool Prefab(string field) { return field.EndsWith("Prefab") || field.EndsWith("Fab"); }
    static bool IsWidget(Type t)
    {
        return t.Namespace == "UnityEngine.UI" || t == typeof(RectTransform) || t == typeof(Transform) || t == typeof(Animation);
    }
    // The game's UI scripts: GameGUI, the menus and every GUI* panel.
    static bool IsInterface(Type t)
    {
        return t.Assembly == game && typeof(MonoBehaviour).IsAssignableFrom(t)
            && (t.Name.StartsWith("GUI") || t.Name.StartsWith("MainMenu") || t.Name.EndsWith("UI") || t == typeof(Minimap) || t == typeof(LoadingScreen));
    }

    // A child object (or, for a prefab field, a placeholder prefab) carrying the field's type.
    static object Create(Component owner, FieldInfo f, Type t)
    {
        if (t == typeof(GameObject) || t == typeof(Transform) || t == typeof(RectTransform))
        {
            GameObject plain = Make(f.Name, "", owner.transform);
            if (t == typeof(RectTransform)) plain.AddComponent<RectTransform>();
            return t == typeof(GameObject) ? (object)plain : plain.transform;
        }
        // A back reference to an object being built, or a singleton that already exists.
        Component existing = wiring.LastOrDefault(x => t.IsInstanceOfType(x));
        if (existing == null && t.GetField("instance", BindingFlags.Static | BindingFlags.Public) != null)
            existing = made.FirstOrDefault(x => t.IsInstanceOfType(x));
        if (existing != null) return existing;
        Component child = Make(f.Name, t.Name, Prefab(f.Name) ? null : owner.transform).GetComponent(t);
        Wire(child, null);
        return child;
    }

    static void Apply(GameObject target, string[] v)
    {
        string[] path = v[0].Split(new[] { '.' }, 2);
        Component c = target.GetComponent(TypeNamed(path[0]));
        if (c == null) throw new InvalidDataException("scene.txt: " + target.name + " has no " + path[0]);
        Set(c, path[1], v[1]);
    }

    // Sets a field or property (a dotted path through [Serializable] classes) from its text.
    static void Set(object owner, string path, string text)
    {
        string[] parts = path.Split('.');
        for (int i = 0; i < parts.Length - 1; i++) owner = Field(owner, parts[i]).GetValue(owner);
        string name = parts[parts.Length - 1];
        PropertyInfo p = owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) == null
            ? owner.GetType().GetProperty(name) : null;
        if (p != null) { p.SetValue(owner, Value(owner as Component, null, p.PropertyType, text)); return; }
        FieldInfo f = Field(owner, name);
        f.SetValue(owner, Value(owner as Component, f, f.FieldType, text));
    }

    static FieldInfo Field(object owner, string name)
    {
        FieldInfo f = owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (f == null) throw new InvalidDataException("scene.txt: " + owner.GetType().Name + " has no field " + name);
        return f;
    }

    static object Value(Component owner, FieldInfo f, Type t, string text)
    {
        if (text.StartsWith("["))
        {
            Type element = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
            var items = Split(text.Substring(1, text.Length - 2)).Select(s => Value(owner, f, element, s)).ToList();
            if (t.IsArray)
            {
                Array a = Array.CreateInstance(element, items.Count);
                for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                return a;
            }
            var list = (IList)Activator.CreateInstance(t);
            foreach (object o in items) list.Add(o);
            return list;
        }
        if (text.StartsWith("child") || text.StartsWith("new"))
        {
            // `child Type(field=value, ...)` or `new Type(...)` for a placeholder prefab.
            string rest = text.Substring(text.StartsWith("child") ? 5 : 3).Trim();
            string settings = null;
            int open = rest.IndexOf('(');
            if (open >= 0) { settings = rest.Substring(open + 1, rest.LastIndexOf(')') - open - 1); rest = rest.Substring(0, open).Trim(); }
            Type type = rest.Length > 0 ? TypeNamed(rest, text.StartsWith("new")) : t;
            if (text.StartsWith("new") && !typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
            {
                // `new Type(...)` of a data class or asset: a list entry, a language, a profile.
                object data = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : Activator.CreateInstance(type);
                if (settings != null)
                    foreach (string s in Split(settings)) Set(data, s.Split(new[] { '=' }, 2)[0].Trim(), s.Split(new[] { '=' }, 2)[1].Trim());
                return data;
            }
            GameObject go = Make(text.StartsWith("child") ? (f != null ? f.Name : type.Name) : type.Name, type == typeof(GameObject) ? "" : type.Name,
                text.StartsWith("child") ? owner.transform : null);
            Component c = type == typeof(GameObject) ? null : go.GetComponent(type);
            if (c != null) Wire(c, settings);
            return t == typeof(GameObject) ? (object)go : c;
        }
        if (text.StartsWith("@"))
        {
            // `@Name` or `@Name#n`: the n-th component of the field's type on a named object.
            string[] at = text.Substring(1).Split('#');
            GameObject go = named[at[0]];
            return t == typeof(GameObject) ? (object)go : go.GetComponents<Component>().Where(t.IsInstanceOfType).ElementAt(at.Length > 1 ? int.Parse(at[1]) : 0);
        }
        if (t == typeof(string)) return text.Trim('"');
        if (t == typeof(bool)) return bool.Parse(text);
        if (t.IsEnum) return Enum.Parse(t, text);
        if (t == typeof(LayerMask)) return (LayerMask)LayerMask.GetMask(text.Split(' '));
        float[] n = text.Split(' ').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
        if (t == typeof(Vector2)) return new Vector2(n[0], n[1]);
        if (t == typeof(Vector3)) return new Vector3(n[0], n[1], n[2]);
        if (t == typeof(Color)) return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1f);
        return Convert.ChangeType(n[0], t, CultureInfo.InvariantCulture);
    }

    // Splits on the commas that are not inside brackets or parentheses.
    static IEnumerable<string> Split(string text)
    {
        int depth = 0, start = 0;
        for (int i = 0; i <= text.Length; i++)
        {
            if (i == text.Length || (text[i] == ',' && depth == 0))
            {
                string part = text.Substring(start, i - start).Trim();
                if (part.Length > 0) yield return part;
                start = i + 1;
            }
            else if (text[i] == '(' || text[i] == '[') depth++;
            else if (text[i] == ')' || text[i] == ']') depth--;
        }
    }
}
