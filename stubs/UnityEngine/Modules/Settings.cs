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
        /// <summary>
        /// Unity applies the chosen level's settings; this stub only stores the clamped index,
        /// ignores applyExpensiveChanges and changes no other setting.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = Mathf.Clamp(index, 0, names.Length - 1); }
        // A fresh start of the program: the project's quality settings.
        internal static void Reset()
        {
            level = 3; antiAliasing = 0; shadowCascades = 4; shadowDistance = 150f; shadowResolution = ShadowResolution.High;
            shadows = ShadowQuality.All; softParticles = true; vSyncCount = 1;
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
        /// <summary>
        /// Unity samples the terrain's height data; this stub always returns 0.
        /// </summary>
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
        /// <summary>
        /// Always false here, so code that waits for a click never runs; in Unity it returns true
        /// when the button is clicked.
        /// </summary>
        public static bool Button(Rect position, string text) { return false; }
    }

}
