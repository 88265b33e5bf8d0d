// Stand-in for Unity's Mesh, MeshFilter, CombineInstance and BoneWeight: plain vertex data with real combining and bounds. Written for this project.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct BoneWeight
    {
        public int boneIndex0 { get; set; }
        public int boneIndex1 { get; set; }
        public int boneIndex2 { get; set; }
        public int boneIndex3 { get; set; }
        public float weight0 { get; set; }
        public float weight1 { get; set; }
        public float weight2 { get; set; }
        public float weight3 { get; set; }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    // Arrays come back as copies, as in Unity, so a cloned Mesh never shares writable state.
    public sealed class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        Vector3[] norms = new Vector3[0];
        Vector2[] uvs = new Vector2[0];
        Color[] cols = new Color[0];
        BoneWeight[] weights = new BoneWeight[0];
        Matrix4x4[] poses = new Matrix4x4[0];
        int[][] subMeshes = { new int[0] };

        public Bounds bounds { get; set; }
        public int vertexCount { get { return verts.Length; } }
        public int subMeshCount
        {
            get { return subMeshes.Length; }
            set
            {
                var list = subMeshes.ToList();
                while (list.Count < value) list.Add(new int[0]);
                subMeshes = list.Take(Mathf.Max(1, value)).ToArray();
            }
        }
        public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = Copy(value); } }
        public Vector3[] normals { get { return (Vector3[])norms.Clone(); } set { norms = Copy(value); } }
        public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } set { uvs = Copy(value); } }
        public Color[] colors { get { return (Color[])cols.Clone(); } set { cols = Copy(value); } }
        public BoneWeight[] boneWeights { get { return (BoneWeight[])weights.Clone(); } set { weights = Copy(value); } }
        public Matrix4x4[] bindposes { get { return (Matrix4x4[])poses.Clone(); } set { poses = Copy(value); } }
        public int[] triangles
        {
            get { return subMeshes.SelectMany(s => s).ToArray(); }
            // Unity recalculates bounds when triangles are assigned and rejects indices outside
            // the vertex array; this setter does neither, so call RecalculateBounds yourself.
            set { subMeshes = new[] { Copy(value) }; }
        }
        static T[] Copy<T>(T[] a) { return a != null ? (T[])a.Clone() : new T[0]; }

        /// <summary>
        /// An out-of-range submesh throws IndexOutOfRangeException here, where Unity logs an error
        /// and returns an empty array.
        /// </summary>
        public int[] GetTriangles(int submesh) { return (int[])subMeshes[submesh].Clone(); }
        /// <summary>
        /// Unity's SetTriangles recalculates bounds by default; this one leaves bounds as they
        /// were.
        /// </summary>
        public void SetTriangles(int[] tris, int submesh)
        {
            if (submesh >= subMeshes.Length) subMeshCount = submesh + 1;
            subMeshes = (int[][])subMeshes.Clone();
            subMeshes[submesh] = Copy(tris);
        }

        public void Clear()
        {
            verts = new Vector3[0]; norms = new Vector3[0]; uvs = new Vector2[0]; cols = new Color[0];
            weights = new BoneWeight[0]; poses = new Matrix4x4[0]; subMeshes = new[] { new int[0] };
            bounds = new Bounds();
        }

        internal void CopyFrom(Mesh m)
        {
            verts = m.vertices; norms = m.normals; uvs = m.uv; cols = m.colors; weights = m.boneWeights; poses = m.bindposes;
            subMeshes = m.subMeshes.Select(s => (int[])s.Clone()).ToArray();
            bounds = m.bounds;
        }

        public void RecalculateBounds()
        {
            if (verts.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(verts[0], Vector3.zero);
            foreach (Vector3 v in verts) b.Encapsulate(v);
            bounds = b;
        }

        public void RecalculateNormals()
        {
            var n = new Vector3[verts.Length];
            int[] tris = triangles;
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 face = Vector3.Cross(verts[tris[i + 1]] - verts[tris[i]], verts[tris[i + 2]] - verts[tris[i]]);
                n[tris[i]] += face; n[tris[i + 1]] += face; n[tris[i + 2]] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            norms = n;
        }

        public void CombineMeshes(CombineInstance[] combine) { CombineMeshes(combine, true, true); }
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes) { CombineMeshes(combine, mergeSubMeshes, true); }
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            var v = new List<Vector3>(); var n = new List<Vector3>(); var u = new List<Vector2>(); var c = new List<Color>();
            var w = new List<BoneWeight>();
            var subs = new List<List<int>>();
            foreach (CombineInstance ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null) continue;
                int offset = v.Count;
                Matrix4x4 mx = useMatrices ? ci.transform : Matrix4x4.identity;
                foreach (Vector3 p in m.verts) v.Add(mx.MultiplyPoint3x4(p));
                foreach (Vector3 d in m.norms) n.Add(mx.MultiplyVector(d).normalized);
                u.AddRange(m.uvs); c.AddRange(m.cols); w.AddRange(m.weights);
                int si = Mathf.Clamp(ci.subMeshIndex, 0, m.subMeshes.Length - 1);
                if (!mergeSubMeshes || subs.Count == 0) subs.Add(new List<int>());
                subs[subs.Count - 1].AddRange(m.subMeshes[si].Select(i => i + offset));
            }
            verts = v.ToArray(); norms = n.ToArray(); uvs = u.ToArray(); cols = c.ToArray(); weights = w.ToArray();
            subMeshes = subs.Count > 0 ? subs.Select(s => s.ToArray()).ToArray() : new[] { new int[0] };
            RecalculateBounds();
        }
    }

    public class MeshFilter : Component
    {
        [System.NonSerialized] bool ownsMesh;
        public Mesh sharedMesh { get; set; }
        // Like Unity, reading mesh gives this filter its own copy of a shared mesh.
        public Mesh mesh
        {
            get
            {
                if (sharedMesh == null) sharedMesh = new Mesh();
                else if (!ownsMesh)
                {
                    var copy = new Mesh { name = sharedMesh.name + " Instance" };
                    copy.CopyFrom(sharedMesh);
                    sharedMesh = copy;
                }
                ownsMesh = true;
                return sharedMesh;
            }
            set { sharedMesh = value; ownsMesh = true; }
        }
    }
}
