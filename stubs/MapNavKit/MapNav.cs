// Stand-in for the MapNav kit's MapNav: a square grid of node objects centred on this transform, with neighbour search and A* paths; written for this project.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MapNavKit
{
    public class MapNav : MonoBehaviour
    {
        public int mapHorizontalSize = 64;
        public int mapVerticalSize = 64;
        public float nodeSize = 10f;
        public bool diagonalNeighbours;

        // Index q + r * mapHorizontalSize; not serialized, so a copy of this object has no grid.
        MapNavNode[] nodes;
        int gridW, gridH;
        Type nodeType = typeof(MapNavNode);

        static readonly int[] stepQ = { 0, 1, 0, -1, 1, 1, -1, -1 };
        static readonly int[] stepR = { 1, 0, -1, 0, 1, -1, -1, 1 };

        public bool hasGrid { get { return nodes != null; } }

        // The corner of cell (0,0): half of each axis's size (integer) back, as the minimap takes it.
        Vector3 Origin()
        {
            return transform.position - new Vector3((mapHorizontalSize / 2) * nodeSize, 0f, (mapVerticalSize / 2) * nodeSize);
        }

        protected virtual MapNavNode CreateNode(int q, int r)
        {
            var go = new GameObject("Node " + q + "_" + r);
            return (MapNavNode)go.AddComponent(nodeType);
        }

        public void CreateGrid<T>() where T : MapNavNode
        {
            nodeType = typeof(T);
            CreateGrid();
        }

        // Replaces any previous grid.
        public void CreateGrid()
        {
            ClearGrid();
            gridW = Mathf.Max(0, mapHorizontalSize);
            gridH = Mathf.Max(0, mapVerticalSize);
            nodes = new MapNavNode[gridW * gridH];
            Vector3 origin = Origin();
            for (int r = 0; r < gridH; r++)
            {
                for (int q = 0; q < gridW; q++)
                {
                    MapNavNode node = CreateNode(q, r);
                    if (node == null) continue;
                    node.q = q;
                    node.r = r;
                    node.idx = q + r * gridW;
                    node.position = origin + new Vector3((q + 0.5f) * nodeSize, 0f, (r + 0.5f) * nodeSize);
                    node.transform.SetParent(transform, true);
                    node.transform.position = node.position;
                    nodes[node.idx] = node;
                }
            }
        }

        public void ClearGrid()
        {
            if (nodes != null)
                foreach (MapNavNode node in nodes)
                    if (node != null) Destroy(node.gameObject);
            nodes = null;
            gridW = gridH = 0;
        }

        MapNavNode Get(int q, int r)
        {
            if (nodes == null || q < 0 || r < 0 || q >= gridW || r >= gridH) return null;
            MapNavNode node = nodes[q + r * gridW];
            return node != null ? node : null;
        }

        public T NodeAt<T>(int q, int r) where T : MapNavNode { return Get(q, r) as T; }

        public T NodeAtWorldPosition<T>(Vector3 p) where T : MapNavNode
        {
            if (nodes == null || nodeSize <= 0f) return null;
            Vector3 origin = Origin();
            return Get(Mathf.FloorToInt((p.x - origin.x) / nodeSize), Mathf.FloorToInt((p.z - origin.z) / nodeSize)) as T;
        }

        public List<T> NodesAround<T>(MapNavNode start, int radius) where T : MapNavNode
        {
            return NodesAround<T>(start, radius, null);
        }

        // Every node reachable from start within radius, summing callback costs (unit cost without a callback); start excluded.
        public List<T> NodesAround<T>(MapNavNode start, int radius, Func<MapNavNode, MapNavNode, float> callback) where T : MapNavNode
        {
            var result = new List<T>();
            if (start == null || Get(start.q, start.r) != start) return result;
            var cost = new Dictionary<MapNavNode, float> { [start] = 0f };
            var done = new HashSet<MapNavNode>();
            var open = new PriorityQueue<MapNavNode, (float, int)>();
            int order = 0;
            open.Enqueue(start, (0f, order++));
            while (open.TryDequeue(out MapNavNode node, out var key))
            {
                if (!done.Add(node)) continue;
                if (node != start && node is T t) result.Add(t);
                foreach (MapNavNode next in Neighbours(node))
                {
                    if (done.Contains(next)) continue;
                    float step = callback == null ? 1f : callback(node, next);
                    if (step <= 0f) continue;
                    float c = key.Item1 + step;
                    if (c > radius) continue;
                    if (cost.TryGetValue(next, out float old) && old <= c) continue;
                    cost[next] = c;
                    open.Enqueue(next, (c, order++));
                }
            }
            return result;
        }

        // A* from start to end: the steps after start up to and including end; empty when there is no path.
        // The heuristic counts grid steps, so it assumes every step costs at least 1 (true of all callers).
        public List<T> Path<T>(MapNavNode start, MapNavNode end, Func<MapNavNode, MapNavNode, float> callback) where T : MapNavNode
        {
            var result = new List<T>();
            if (start == null || end == null || start == end) return result;
            if (Get(start.q, start.r) != start || Get(end.q, end.r) != end) return result;
            var cost = new Dictionary<MapNavNode, float> { [start] = 0f };
            var from = new Dictionary<MapNavNode, MapNavNode>();
            var done = new HashSet<MapNavNode>();
            var open = new PriorityQueue<MapNavNode, (float, float, int)>();
            int order = 0;
            open.Enqueue(start, (Estimate(start, end), 0f, order++));
            while (open.TryDequeue(out MapNavNode node, out _))
            {
                if (node == end)
                {
                    for (MapNavNode n = end; n != start; n = from[n]) result.Add(n as T);
                    result.Reverse();
                    result.RemoveAll(n => n == null);
                    return result;
                }
                if (!done.Add(node)) continue;
                foreach (MapNavNode next in Neighbours(node))
                {
                    if (done.Contains(next)) continue;
                    float step = callback == null ? 1f : callback(node, next);
                    if (step <= 0f) continue;
                    float c = cost[node] + step;
                    if (cost.TryGetValue(next, out float old) && old <= c) continue;
                    cost[next] = c;
                    from[next] = node;
                    float h = Estimate(next, end);
                    open.Enqueue(next, (c + h, h, order++));
                }
            }
            return result;
        }

        float Estimate(MapNavNode a, MapNavNode b)
        {
            int dq = Math.Abs(a.q - b.q), dr = Math.Abs(a.r - b.r);
            return diagonalNeighbours ? Math.Max(dq, dr) : dq + dr;
        }

        // Orthogonal neighbours (N, E, S, W), then the diagonals when diagonalNeighbours is set.
        public List<MapNavNode> Neighbours(MapNavNode node)
        {
            var list = new List<MapNavNode>(8);
            int count = diagonalNeighbours ? 8 : 4;
            for (int i = 0; i < count; i++)
            {
                MapNavNode n = Get(node.q + stepQ[i], node.r + stepR[i]);
                if (n != null) list.Add(n);
            }
            return list;
        }
    }
}
