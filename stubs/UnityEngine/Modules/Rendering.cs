// Stand-in for Unity's renderers, materials, shaders and lights: they keep their values, nothing is drawn. Written for this project.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] shared = new Material[0];
        // Not copied by Instantiate: a clone shares the materials until it reads .material itself.
        [System.NonSerialized] bool ownsMaterials;
        public bool enabled { get; set; } = true;
        public bool receiveShadows { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        /// <summary>
        /// Unlike Unity, where isVisible means some camera currently renders this renderer, here it
        /// is true whenever the renderer is enabled and its object is active in the hierarchy.
        /// </summary>
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }

        public Material sharedMaterial
        {
            get { return shared.Length > 0 ? shared[0] : null; }
            set { shared = new[] { value }; ownsMaterials = false; }
        }
        public Material[] sharedMaterials
        {
            get { return (Material[])shared.Clone(); }
            set { shared = value != null ? (Material[])value.Clone() : new Material[0]; ownsMaterials = false; }
        }
        // Like Unity, reading or assigning material gives this renderer its own copies of the materials.
        public Material material
        {
            get { MakeOwn(); return sharedMaterial; }
            set { sharedMaterial = value; MakeOwn(); }
        }
        public Material[] materials
        {
            get { MakeOwn(); return sharedMaterials; }
            set { sharedMaterials = value; MakeOwn(); }
        }
        void MakeOwn()
        {
            if (ownsMaterials) return;
            ownsMaterials = true;
            for (int i = 0; i < shared.Length; i++)
                if (shared[i] != null) shared[i] = new Material(shared[i]) { name = shared[i].name + " (Instance)" };
        }

        /// <summary>
        /// Unity gives the world box around the drawn geometry; this base version gives a zero-size
        /// box at the transform's position, and subclasses use it when they have no mesh.
        /// </summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class MeshRenderer : Renderer
    {
        public override Bounds bounds
        {
            get
            {
                MeshFilter f = GetComponent<MeshFilter>();
                return f != null && f.sharedMesh != null ? MeshBounds.ToWorld(f.sharedMesh.bounds, transform) : base.bounds;
            }
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        Transform[] boneList = new Transform[0];
        public Mesh sharedMesh { get; set; }
        public Transform rootBone { get; set; }
        public bool updateWhenOffscreen { get; set; }
        public Bounds localBounds { get; set; }
        public Transform[] bones
        {
            get { return (Transform[])boneList.Clone(); }
            set { boneList = value != null ? (Transform[])value.Clone() : new Transform[0]; }
        }
        public override Bounds bounds
        {
            get { return sharedMesh != null ? MeshBounds.ToWorld(sharedMesh.bounds, rootBone != null ? rootBone : transform) : base.bounds; }
        }
        /// <summary>
        /// Unity bakes the current skinned pose; this stub only copies sharedMesh unchanged, and
        /// leaves the target mesh untouched when sharedMesh is null.
        /// </summary>
        public void BakeMesh(Mesh mesh) { if (sharedMesh != null) mesh.CopyFrom(sharedMesh); }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public Vector2 size { get; set; } = Vector2.one;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }



    internal static class MeshBounds
    {
        // The world box around a local box's eight corners.
        internal static Bounds ToWorld(Bounds local, Transform t) { return Around(local, t.localToWorldMatrix); }
        internal static Bounds Rotated(Bounds local, Vector3 position, Quaternion rotation) { return Around(local, Matrix4x4.TRS(position, rotation, Vector3.one)); }
        static Bounds Around(Bounds local, Matrix4x4 m)
        {
            Vector3 c = local.center, e = local.extents;
            var b = new Bounds(m.MultiplyPoint3x4(c), Vector3.zero);
            for (int i = 0; i < 8; i++)
                b.Encapsulate(m.MultiplyPoint3x4(c + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
            return b;
        }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> byName = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();

        public static Shader Find(string name)
        {
            // Unlike Unity, which returns null for an unknown shader name, this stub creates and
            // caches a shader for any name.
            if (!byName.TryGetValue(name, out Shader s)) byName[name] = s = new Shader { name = name };
            return s;
        }
        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out int id)) { ids[name] = id = ids.Count + 1; names[id] = name; }
            return id;
        }
        internal static string NameOf(int id) { return names.TryGetValue(id, out string name) ? name : "#" + id; }
    }

    public class Material : Object
    {
        // Copy-on-write: Instantiate clones a Material member by member, so a copy must not write into the original's table.
        Dictionary<string, object> props = new Dictionary<string, object>();
        HashSet<string> keywords = new HashSet<string>();
        Material owner;

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;

        public Material(Shader shader) { this.shader = shader; owner = this; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            shader = source.shader;
            renderQueue = source.renderQueue;
            name = source.name;
            props = new Dictionary<string, object>(source.props);
            keywords = new HashSet<string>(source.keywords);
            owner = this;
        }

        void Own()
        {
            if (ReferenceEquals(owner, this)) return;
            props = new Dictionary<string, object>(props);
            keywords = new HashSet<string>(keywords);
            owner = this;
        }
        void Set(string name, object value) { Own(); props[name] = value; }
        T Get<T>(string name, T fallback) { return props.TryGetValue(name, out object v) && v is T t ? t : fallback; }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return Get("_MainTex_ST_offset", Vector2.zero); } set { Set("_MainTex_ST_offset", value); } }
        public Vector2 mainTextureScale { get { return Get("_MainTex_ST_scale", Vector2.one); } set { Set("_MainTex_ST_scale", value); } }

        /// <summary>
        /// Unity answers from the material's shader; here it is true only after a value under that
        /// name has been set on this material.
        /// </summary>
        public bool HasProperty(string name) { return props.ContainsKey(name); }
        public bool HasProperty(int id) { return HasProperty(Shader.NameOf(id)); }
        public void SetColor(string name, Color value) { Set(name, value); }
        public void SetColor(int id, Color value) { SetColor(Shader.NameOf(id), value); }
        public Color GetColor(string name) { return Get(name, Color.white); }
        public Color GetColor(int id) { return GetColor(Shader.NameOf(id)); }
        public void SetFloat(string name, float value) { Set(name, value); }
        public void SetFloat(int id, float value) { SetFloat(Shader.NameOf(id), value); }
        public float GetFloat(string name) { return Get(name, 0f); }
        public float GetFloat(int id) { return GetFloat(Shader.NameOf(id)); }
        public void SetInt(string name, int value) { Set(name, (float)value); }
        public void SetInt(int id, int value) { SetInt(Shader.NameOf(id), value); }
        public int GetInt(string name) { return (int)GetFloat(name); }
        public int GetInt(int id) { return GetInt(Shader.NameOf(id)); }
        public void SetVector(string name, Vector4 value) { Set(name, value); }
        public void SetVector(int id, Vector4 value) { SetVector(Shader.NameOf(id), value); }
        public Vector4 GetVector(string name) { return Get(name, Vector4.zero); }
        public Vector4 GetVector(int id) { return GetVector(Shader.NameOf(id)); }
        public void SetTexture(string name, Texture value) { Set(name, value); }
        public void SetTexture(int id, Texture value) { SetTexture(Shader.NameOf(id), value); }
        public Texture GetTexture(string name) { return Get<Texture>(name, null); }
        public Texture GetTexture(int id) { return GetTexture(Shader.NameOf(id)); }
        public void EnableKeyword(string keyword) { Own(); keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { Own(); keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return keywords.Contains(keyword); }
        public void CopyPropertiesFromMaterial(Material source)
        {
            props = new Dictionary<string, object>(source.props);
            keywords = new HashSet<string>(source.keywords);
            owner = this;
        }
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
        public float range { get; set; } = 10f;
    }
}
