// Stand-in for Unity's settings and small services (QualitySettings, PlayerPrefs, JsonUtility, ScriptableObject, Terrain, immediate-mode GUI, Gizmos): values are kept, nothing is drawn. Written for this project.
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine
{
    public enum ShadowQuality { Disable = 0, HardOnly = 1, All = 2 }
    public enum ShadowResolution { Low = 0, Medium = 1, High = 2, VeryHigh = 3 }

    public static class QualitySettings
    {
        static int level = 3;
        public static string[] names { get; } = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        public static int antiAliasing { get; set; }
        public static int shadowCascades { get; set; } = 4;
        public static float shadowDistance { get; set; } = 150f;
        public static ShadowResolution shadowResolution { get; set; } = ShadowResolution.High;
        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
        public static bool softParticles { get; set; } = true;
        public static int vSyncCount { get; set; } = 1;
        public static int GetQualityLevel() { return level; }
        public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = Mathf.Clamp(index, 0, names.Length - 1); }
        // A fresh start of the program: the project's quality settings.
        internal static void Reset()
        {
            level = 3; antiAliasing = 0; shadowCascades = 4; shadowDistance = 150f; shadowResolution = ShadowResolution.High;
            shadows = ShadowQuality.All; softParticles = true; vSyncCount = 1;
        }
    }

    // In memory only: the host can save or load them itself if it wants them to last.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteKey(string key) { values.Remove(key); }
        public static void DeleteAll() { values.Clear(); }
        public static void Save() { }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        static readonly JsonSerializerOptions pretty = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint) { return obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? pretty : options); }
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }
        public static object FromJson(string json, System.Type type) { return JsonSerializer.Deserialize(json, type, options); }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            object fresh = JsonSerializer.Deserialize(json, objectToOverwrite.GetType(), options);
            foreach (var f in objectToOverwrite.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public))
                f.SetValue(objectToOverwrite, f.GetValue(fresh));
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(System.Type type)
        {
            var so = (ScriptableObject)System.Activator.CreateInstance(type, true);
            SerializedFields.FillDefaults(so);
            return so;
        }
    }

    // A flat terrain at its transform's height; activeTerrain is the first live one in the scene.
    public class Terrain : Behaviour
    {
        static readonly List<Terrain> terrains = new List<Terrain>();
        public Terrain() { terrains.Add(this); }

        public static Terrain activeTerrain
        {
            get
            {
                terrains.RemoveAll(t => t.destroyed);
                return terrains.Find(t => t.enabled && t.gameObject.activeInHierarchy && t.gameObject.inScene);
            }
        }
        public float SampleHeight(Vector3 worldPosition) { return 0f; }
        public Vector3 GetPosition() { return transform.position; }
    }

    public class GUIStyle
    {
        public GUIStyle() { }
        public GUIStyle(GUIStyle other) { if (other != null) { fontSize = other.fontSize; alignment = other.alignment; fontStyle = other.fontStyle; wordWrap = other.wordWrap; font = other.font; } }
        public int fontSize { get; set; }
        public TextAnchor alignment { get; set; }
        public FontStyle fontStyle { get; set; }
        public bool wordWrap { get; set; }
        public Font font { get; set; }
        public static GUIStyle none { get { return new GUIStyle(); } }
    }

    // OnGUI draws nothing here.
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static int depth { get; set; }
        public static bool enabled { get; set; } = true;
        public static void Box(Rect position, string text) { }
        public static void Box(Rect position, string text, GUIStyle style) { }
        public static void Box(Rect position, Texture image) { }
        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void DrawTexture(Rect position, Texture image) { }
        public static bool Button(Rect position, string text) { return false; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
