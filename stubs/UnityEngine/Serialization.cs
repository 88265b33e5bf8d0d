// Stand-in for what Unity's serialiser does to scripts: serialized fields get their defaults when a
// component is created, and Instantiate copies them into the clone. Written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        const int maxDepth = 7;
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

        // Public or [SerializeField] instance fields; the engine's own types keep all their state.
        internal static FieldInfo[] Of(Type type)
        {
            if (cache.TryGetValue(type, out FieldInfo[] fields)) return fields;
            var list = new List<FieldInfo>();
            bool engineType = type.Assembly == typeof(Object).Assembly;
            for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
                && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                if (t == typeof(Transform) || t == typeof(GameObject)) break;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (engineType || f.IsPublic || f.IsDefined(typeof(SerializeField), false)) list.Add(f);
                }
            }
            fields = list.ToArray();
            cache[type] = fields;
            return fields;
        }

        internal static bool IsSerializableClass(Type type)
        {
            return type.IsClass && !type.IsAbstract && type.IsSerializable && type != typeof(string)
                && !typeof(Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
                && (type.Namespace == null || !type.Namespace.StartsWith("System")) && type.GetConstructor(Type.EmptyTypes) != null;
        }

        static bool IsList(Type type) { return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>); }

        // Like Unity: null strings become "", null lists and arrays empty, null [Serializable] classes new.
        internal static void FillDefaults(object target) { FillDefaults(target, 0); }
        static void FillDefaults(object target, int depth)
        {
            if (depth > maxDepth) return;
            foreach (FieldInfo f in Of(target.GetType()))
            {
                if (target is Object && f.DeclaringType.Assembly == typeof(Object).Assembly) continue;
                Type ft = f.FieldType;
                object value = f.GetValue(target);
                if (value == null)
                {
                    if (ft == typeof(string)) f.SetValue(target, "");
                    else if (ft.IsArray) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (IsList(ft)) f.SetValue(target, Activator.CreateInstance(ft));
                    else if (IsSerializableClass(ft) && depth < maxDepth)
                    {
                        value = Activator.CreateInstance(ft);
                        f.SetValue(target, value);
                        FillDefaults(value, depth + 1);
                    }
                }
                else if (IsSerializableClass(ft)) FillDefaults(value, depth + 1);
            }
        }

        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Of(source.GetType()))
            {
                object value = f.GetValue(source);
                if (TryCopy(value, f.FieldType, map, depth, out object copy)) f.SetValue(target, copy);
            }
        }

        static bool TryCopy(object value, Type type, Dictionary<Object, Object> map, int depth, out object copy)
        {
            copy = value;
            if (value == null) return true;
            if (value is Object o) { copy = map.TryGetValue(o, out Object mapped) ? mapped : o; return true; }
            Type vt = value.GetType();
            // Every struct is copied whole, so a list or class held inside a serializable struct
            // is shared with the clone. Unity copies the serialized fields inside such structs one
            // by one.
            if (vt.IsPrimitive || vt.IsEnum || value is string || vt.IsValueType) return true;
            if (depth > maxDepth) { copy = null; return true; }
            if (vt.IsArray)
            {
                var src = (Array)value;
                var arr = Array.CreateInstance(vt.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++)
                    if (TryCopy(src.GetValue(i), vt.GetElementType(), map, depth + 1, out object e)) arr.SetValue(e, i);
                copy = arr;
                return true;
            }
            if (IsList(vt))
            {
                var list = (IList)Activator.CreateInstance(vt);
                Type et = vt.GetGenericArguments()[0];
                foreach (object item in (IList)value)
                    list.Add(TryCopy(item, et, map, depth + 1, out object e) ? e : null);
                copy = list;
                return true;
            }
            if (IsSerializableClass(vt))
            {
                copy = Activator.CreateInstance(vt);
                CopyFields(value, copy, map, depth + 1);
                return true;
            }
            return false;
        }
    }

    internal static class Cloner
    {
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent, bool worldSpace)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceGO = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGO == null)
            {
                // Any other Object is copied by MemberwiseClone, a shallow copy, so its lists,
                // arrays and serializable class fields stay shared with the original. Unity gives
                // the clone its own copies of serialized data.
                Object plain = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                plain.Renew();
                plain.name = original.name + "(Clone)";
                return plain;
            }

            var map = new Dictionary<Object, Object>();
            bool wasCreatingAssets = Engine.creatingAssets;
            Engine.creatingAssets = true;
            GameObject copy;
            try { copy = CopyHierarchy(sourceGO, null, map); }
            finally { Engine.creatingAssets = wasCreatingAssets; }
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform)) SerializedFields.CopyFields(c, pair.Value, map, 0);
            copy.name = sourceGO.name + "(Clone)";

            Transform t = copy.transform;
            if (parent != null)
            {
                t.SetParentSilently(parent);
                if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
                else if (worldSpace) { t.position = sourceGO.transform.position; t.rotation = sourceGO.transform.rotation; }
            }
            else if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
            else { t.position = sourceGO.transform.position; t.rotation = sourceGO.transform.rotation; }

            copy.isAsset = wasCreatingAssets;
            if (copy.inScene) Engine.EnteredScene(copy);
            return original is GameObject ? copy : map[original];
        }

        static GameObject CopyHierarchy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            Transform st = source.transform;
            Transform tt = (Transform)Activator.CreateInstance(st.GetType(), true);
            var copy = new GameObject(source.name, tt);
            copy.isAsset = true;
            copy.layer = source.layer;
            copy.tag = source.tag;
            if (!source.activeSelf) copy.SetActive(false);
            map[source] = copy;
            map[st] = tt;
            SerializedFields.CopyFields(st, tt, map, 0);
            tt.localPosition = st.localPosition; tt.localRotation = st.localRotation; tt.localScale = st.localScale;
            if (parent != null) tt.SetParentSilently(parent);
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.AttachComponent(cc);
                if (c is Behaviour b) ((Behaviour)cc).SetEnabledSilently(b.enabled);
                map[c] = cc;
            }
            foreach (Transform child in st.children.ToArray()) CopyHierarchy(child.gameObject, tt, map);
            return copy;
        }
    }
}
