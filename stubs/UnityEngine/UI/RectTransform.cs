// Stand-in for Unity's RectTransform and RectTransformUtility: rectangle layout maths on Transform, nothing drawn; written for this project.
using System.Collections.Generic;

namespace UnityEngine
{
    // localPosition stays the truth; anchoredPosition is measured from the anchor reference point in the
    // parent's rect (the anchors blended by the pivot), as in Unity.
    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }

        Vector2 anchorMinValue = new Vector2(0.5f, 0.5f);
        Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);
        Vector2 pivotValue = new Vector2(0.5f, 0.5f);
        Vector2 sizeDeltaValue = new Vector2(100f, 100f);

        public RectTransform() { }

        public Vector2 anchorMin { get { return anchorMinValue; } set { if (anchorMinValue != value) KeepingLayout(() => anchorMinValue = value); } }
        public Vector2 anchorMax { get { return anchorMaxValue; } set { if (anchorMaxValue != value) KeepingLayout(() => anchorMaxValue = value); } }
        public Vector2 pivot { get { return pivotValue; } set { if (pivotValue != value) KeepingLayout(() => pivotValue = value); } }
        public Vector2 sizeDelta
        {
            get { SyncCanvas(); return sizeDeltaValue; }
            set { if (sizeDeltaValue != value) KeepingLayout(() => sizeDeltaValue = value); }
        }
        public Rect rect { get { SyncCanvas(); return RawRect(); } }
        public Vector2 anchoredPosition
        {
            get { SyncCanvas(); return RawAnchored(); }
            set { SyncCanvas(); SetRawAnchored(value); }
        }
        public Vector3 anchoredPosition3D
        {
            get { Vector2 a = anchoredPosition; return new Vector3(a.x, a.y, localPosition.z); }
            set { anchoredPosition = value; localPosition = new Vector3(localPosition.x, localPosition.y, value.z); }
        }
        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                Vector2 ap = anchoredPosition + Vector2.Scale(offset, Vector2.one - pivot);
                sizeDelta -= offset;
                anchoredPosition = ap;
            }
        }
        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                Vector2 ap = anchoredPosition + Vector2.Scale(offset, pivot);
                sizeDelta += offset;
                anchoredPosition = ap;
            }
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4) { Debug.LogError("Calling GetLocalCorners with an array that is null or has less than 4 elements."); return; }
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4) { Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements."); return; }
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
        }
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Vector2 sd = sizeDelta;
            sd[i] = size - ParentSize()[i] * (anchorMaxValue[i] - anchorMinValue[i]);
            sizeDelta = sd;
        }
        /// <summary>
        /// Only a root canvas is brought up to date, since this stub works out every other rect
        /// value when it is read; Unity recalculates the rect's internal data.
        /// </summary>
        public void ForceUpdateRectTransforms() { SyncCanvas(); }

        Vector2 ParentSize() { return parent is RectTransform p ? p.RawRect().size : Vector2.zero; }
        Rect RawRect()
        {
            Vector2 size = sizeDeltaValue + Vector2.Scale(ParentSize(), anchorMaxValue - anchorMinValue);
            return new Rect(-Vector2.Scale(pivotValue, size), size);
        }
        Vector2 AnchorReference()
        {
            if (!(parent is RectTransform p)) return Vector2.zero;
            Rect r = p.RawRect();
            Vector2 anchor = anchorMinValue + Vector2.Scale(anchorMaxValue - anchorMinValue, pivotValue);
            return r.min + Vector2.Scale(r.size, anchor);
        }
        Vector2 RawAnchored() { return (Vector2)localPosition - AnchorReference(); }
        void SetRawAnchored(Vector2 value)
        {
            Vector2 p = AnchorReference() + value;
            localPosition = new Vector3(p.x, p.y, localPosition.z);
        }

        // Changing a rect keeps the anchoredPosition of this and every rect below it, as Unity does.
        void KeepingLayout(System.Action change)
        {
            var kept = new List<KeyValuePair<RectTransform, Vector2>>();
            Collect(this, kept);
            change();
            foreach (var pair in kept) pair.Key.SetRawAnchored(pair.Value);
        }
        static void Collect(RectTransform rt, List<KeyValuePair<RectTransform, Vector2>> kept)
        {
            kept.Add(new KeyValuePair<RectTransform, Vector2>(rt, rt.RawAnchored()));
            foreach (Transform child in rt.children)
                if (child is RectTransform c) Collect(c, kept);
        }

        // A root screen-space canvas is sized and placed by the screen; it is brought up to date lazily.
        void SyncCanvas()
        {
            if (gameObject == null) return;
            Canvas top = null;
            for (Transform t = this; t != null; t = t.parent)
            {
                Canvas c = t.gameObject.GetComponent<Canvas>();
                if (c != null && c.enabled) top = c;
            }
            if (top != null) top.DriveRoot();
        }
        /// <summary>
        /// Not part of Unity's API: a root canvas pushes its screen size here, and a null position
        /// leaves placement, rotation and scale as they are.
        /// </summary>
        internal void DriveAsCanvas(Vector2 size, Vector3? position, float scale)
        {
            if (sizeDeltaValue != size) KeepingLayout(() => sizeDeltaValue = size);
            if (!position.HasValue) return;
            if (this.position != position.Value) this.position = position.Value;
            if (localRotation != Quaternion.identity) localRotation = Quaternion.identity;
            Vector3 s = new Vector3(scale, scale, scale);
            if (localScale != s) localScale = s;
        }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            // Without a camera the point is already in screen space (overlay canvases).
            return cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
        }

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            rect.ForceUpdateRectTransforms();
            Ray ray = cam == null ? new Ray(new Vector3(screenPoint.x, screenPoint.y, -100f), Vector3.forward) : cam.ScreenPointToRay(screenPoint);
            Vector3 normal = rect.rotation * Vector3.back;
            float denom = Vector3.Dot(ray.direction, normal);
            if (Mathf.Abs(denom) < 1e-6f) return false;
            float enter = Vector3.Dot(rect.position - ray.origin, normal) / denom;
            if (enter < 0f) return false;
            worldPoint = ray.origin + ray.direction * enter;
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out Vector3 world)) return false;
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) { return RectangleContainsScreenPoint(rect, screenPoint, null); }
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out Vector2 local) && rect.rect.Contains(local);
        }
    }
}
