// Stand-in for Unity UI's graphics (Graphic, Text, Image, RawImage, Mask, Shadow, Outline): values kept, nothing drawn; written for this project.
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform)), RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        protected Color m_Color = Color.white;
        protected Material m_Material;
        bool raycast = true;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual Material material { get { return m_Material; } set { m_Material = value; } }
        /// <summary>
        /// Returns null here; Unity's Graphic falls back to its shared white texture when it has
        /// none of its own.
        /// </summary>
        public virtual Texture mainTexture { get { return null; } }
        public virtual bool raycastTarget { get { return raycast; } set { raycast = value; } }

        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
        public CanvasRenderer canvasRenderer
        {
            get
            {
                CanvasRenderer r = GetComponent<CanvasRenderer>();
                return r != null ? r : gameObject.AddComponent<CanvasRenderer>();
            }
        }

        /// <summary>
        /// These dirty calls do nothing in this stub, since nothing is rebuilt; in Unity they queue
        /// the graphic with the canvas update registry for a layout, vertex or material rebuild.
        /// </summary>
        public virtual void SetAllDirty() { }
        public virtual void SetLayoutDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }
        public virtual void SetNativeSize() { }

        // No tween runs: the renderer gets the target straight away (Unity fades the CanvasRenderer, not color).
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            CanvasRenderer r = canvasRenderer;
            r.SetColor(useAlpha ? targetColor : new Color(targetColor.r, targetColor.g, targetColor.b, r.GetAlpha()));
        }
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            CanvasRenderer r = canvasRenderer;
            Color c = r.GetColor();
            if (useRGB) { c.r = targetColor.r; c.g = targetColor.g; c.b = targetColor.b; }
            if (useAlpha) c.a = targetColor.a;
            r.SetColor(c);
        }
        /// <summary>
        /// The alpha is set at once and duration and ignoreTimeScale are ignored; Unity tweens the
        /// CanvasRenderer alpha over the duration.
        /// </summary>
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { canvasRenderer.SetAlpha(alpha); }
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
        public virtual void RecalculateMasking() { }
        public virtual void RecalculateClipping() { }
    }

    public class Text : MaskableGraphic
    {
        protected string m_Text = "";
        Font fontValue;
        int size = 14;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public Font font { get { return fontValue; } set { fontValue = value; } }
        public int fontSize { get { return size; } set { size = value; } }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public float lineSpacing { get; set; } = 1f;
        public bool supportRichText { get; set; } = true;
        public bool alignByGeometry { get; set; }
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }
        public bool resizeTextForBestFit { get; set; }
        public int resizeTextMinSize { get; set; } = 10;
        public int resizeTextMaxSize { get; set; } = 40;
        /// <summary>
        /// Fixed at 1 here; in Unity it depends on the canvas scale factor.
        /// </summary>
        public float pixelsPerUnit { get { return 1f; } }

        // Plain estimate: glyphs half the font size wide, lines 1.15 font sizes high, wrapped at the rect width.
        float GlyphWidth { get { return size * ((fontStyle & FontStyle.Bold) != 0 ? 0.55f : 0.5f); } }
        float LineHeight { get { return size * 1.15f * lineSpacing; } }
        string[] Lines()
        {
            string s = supportRichText ? Regex.Replace(m_Text, "</?(b|i|color|size|material|quad)(=[^>]*)?>", "") : m_Text;
            return s.Length == 0 ? new string[0] : s.Replace("\r", "").Split('\n');
        }
        public virtual float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (string line in Lines()) longest = Mathf.Max(longest, line.Length);
                return longest * GlyphWidth;
            }
        }
        public virtual float preferredHeight
        {
            get
            {
                RectTransform rt = rectTransform;
                float width = rt != null && horizontalOverflow == HorizontalWrapMode.Wrap ? rt.rect.width : 0f;
                int count = 0;
                foreach (string line in Lines())
                    count += width > 0f ? Mathf.Max(1, Mathf.CeilToInt(line.Length * GlyphWidth / width)) : 1;
                return count * LineHeight;
            }
        }
        public virtual float minWidth { get { return 0f; } }
        public virtual float minHeight { get { return 0f; } }
        public virtual float flexibleWidth { get { return -1f; } }
        public virtual float flexibleHeight { get { return -1f; } }
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
        public enum FillMethod { Horizontal = 0, Vertical = 1, Radial90 = 2, Radial180 = 3, Radial360 = 4 }
        public enum OriginHorizontal { Left = 0, Right = 1 }
        public enum OriginVertical { Bottom = 0, Top = 1 }

        Sprite m_Sprite;
        Sprite overrideSpriteValue;
        float fill = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Sprite overrideSprite { get { return overrideSpriteValue != null ? overrideSpriteValue : m_Sprite; } set { overrideSpriteValue = value; } }
        public Type type { get; set; }
        public FillMethod fillMethod { get; set; } = FillMethod.Radial360;
        public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
        public bool fillClockwise { get; set; } = true;
        public int fillOrigin { get; set; }
        public bool fillCenter { get; set; } = true;
        public bool preserveAspect { get; set; }
        public float alphaHitTestMinimumThreshold { get; set; }
        public override Texture mainTexture { get { Sprite s = overrideSprite; return s != null ? s.texture : null; } }
        public override void SetNativeSize()
        {
            Sprite s = overrideSprite;
            // The sprite's pixel size becomes sizeDelta as it is and the anchors are left alone;
            // Unity divides by the sprite's pixels-per-unit ratio, sets anchorMax to anchorMin and
            // marks the image dirty.
            if (s != null && rectTransform != null) rectTransform.sizeDelta = s.rect.size;
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public override Texture mainTexture { get { return texture; } }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Mask : UIBehaviour
    {
        public bool showMaskGraphic { get; set; } = true;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public Graphic graphic { get { return GetComponent<Graphic>(); } }
        public virtual bool MaskEnabled() { return IsActive() && graphic != null; }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        protected Graphic graphic { get { return GetComponent<Graphic>(); } }
    }

    public class Shadow : BaseMeshEffect
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
        public Vector2 effectDistance { get; set; } = new Vector2(1f, -1f);
        public bool useGraphicAlpha { get; set; } = true;
    }

    public class Outline : Shadow { }
}
