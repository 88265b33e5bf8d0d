// Stand-in for Unity's Canvas, CanvasGroup and CanvasRenderer: they keep their values, nothing drawn; written for this project.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        RenderMode mode = RenderMode.ScreenSpaceOverlay;
        float scale = 1f;

        public RenderMode renderMode { get { return mode; } set { mode = value; DriveRoot(); } }
        public float scaleFactor { get { return scale; } set { scale = Mathf.Max(value, 0.0001f); DriveRoot(); } }
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public bool overrideSorting { get; set; }
        public bool pixelPerfect { get; set; }
        public float planeDistance { get; set; } = 100f;
        public float referencePixelsPerUnit { get; set; } = 100f;

        public bool isRootCanvas { get { Transform p = transform.parent; return p == null || p.GetComponentInParent<Canvas>() == null; } }
        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    Canvas c = t.GetComponent<Canvas>();
                    if (c != null) root = c;
                }
                return root;
            }
        }

        /// <summary>
        /// Does nothing here, whereas Unity runs pending layout and canvas updates.
        /// </summary>
        public static void ForceUpdateCanvases() { }

        // A root screen-space canvas covers the screen: its size is the screen size over the scale factor,
        // and an overlay canvas sits so that its world units are screen pixels.
        internal void DriveRoot()
        {
            if (gameObject == null || mode == RenderMode.WorldSpace || !isRootCanvas || !(transform is RectTransform rt)) return;
            if (Screen.width <= 0 || Screen.height <= 0) return;
            Vector2 size = new Vector2(Screen.width / scale, Screen.height / scale);
            bool overlay = mode == RenderMode.ScreenSpaceOverlay || worldCamera == null;
            rt.DriveAsCanvas(size, overlay ? new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f) : (Vector3?)null, scale);
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        float alphaValue = 1f;
        public float alpha { get { return alphaValue; } set { alphaValue = Mathf.Clamp01(value); } }
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public sealed class CanvasRenderer : Component
    {
        Color color = Color.white;
        public bool cull { get; set; }
        public int materialCount { get; set; }
        /// <summary>
        /// Always false here, unlike Unity.
        /// </summary>
        public bool hasMoved { get { return false; } }
        public void SetColor(Color color) { this.color = color; }
        public Color GetColor() { return color; }
        public void SetAlpha(float alpha) { color.a = alpha; }
        public float GetAlpha() { return color.a; }
        public void Clear() { }
    }
}
