// Stand-in for Unity's navigation (UnityEngine.AI): the ground at height 0 is walkable everywhere, paths are straight lines and agents walk them at their speed. Written for this project.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete = 0, PathPartial = 1, PathInvalid = 2 }
    public enum ObstacleAvoidanceType { NoObstacleAvoidance = 0, LowQualityObstacleAvoidance = 1, MedQualityObstacleAvoidance = 2, GoodQualityObstacleAvoidance = 3, HighQualityObstacleAvoidance = 4 }
    public enum NavMeshObstacleShape { Capsule = 0, Box = 1 }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public int mask { get; set; }
        public bool hit { get; set; }
    }

    public sealed class NavMeshPath
    {
        internal Vector3[] cornerList = new Vector3[0];
        public Vector3[] corners { get { return (Vector3[])cornerList.Clone(); } }
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
        public int GetCornersNonAlloc(Vector3[] results)
        {
            int n = Mathf.Min(results.Length, cornerList.Length);
            System.Array.Copy(cornerList, results, n);
            return n;
        }
        public void ClearCorners() { cornerList = new Vector3[0]; status = NavMeshPathStatus.PathInvalid; }
        internal void SetStraight(Vector3 from, Vector3 to) { cornerList = new[] { from, to }; status = NavMeshPathStatus.PathComplete; }
    }

    public struct NavMeshQueryFilter
    {
        float[] costs;
        public int areaMask { get; set; }
        public int agentTypeID { get; set; }
        public float GetAreaCost(int areaIndex) { return costs != null && areaIndex >= 0 && areaIndex < costs.Length ? costs[areaIndex] : 1f; }
        public void SetAreaCost(int areaIndex, float cost)
        {
            if (costs == null) { costs = new float[NavMesh.AreaCount]; for (int i = 0; i < costs.Length; i++) costs[i] = 1f; }
            costs[areaIndex] = cost;
        }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        internal const int AreaCount = 32;
        static readonly float[] areaCosts = Enumerable.Repeat(1f, AreaCount).ToArray();
        public static float avoidancePredictionTime { get; set; } = 2f;
        public static int pathfindingIterationsPerFrame { get; set; } = 100;

        // The mesh is the flat ground at height 0 that the map's tiles lie on: the nearest mesh point
        // is straight above or below, and none is found when that is farther than maxDistance.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            float distance = Mathf.Abs(sourcePosition.y);
            bool found = distance <= maxDistance;
            hit = new NavMeshHit { position = found ? new Vector3(sourcePosition.x, 0f, sourcePosition.z) : sourcePosition, normal = Vector3.up, distance = distance, mask = 1, hit = found };
            return found;
        }
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, NavMeshQueryFilter filter)
        {
            return SamplePosition(sourcePosition, out hit, maxDistance, filter.areaMask);
        }
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            // Every request gets a straight two-corner path marked complete and returns true,
            // whatever the area mask or what lies between; Unity's CalculatePath searches the
            // baked mesh and returns false when no path exists.
            path.SetStraight(sourcePosition, targetPosition);
            return true;
        }
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, NavMeshQueryFilter filter, NavMeshPath path)
        {
            return CalculatePath(sourcePosition, targetPosition, filter.areaMask, path);
        }
        // Nothing blocks a straight line on an open mesh.
        public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
        {
            hit = new NavMeshHit { position = targetPosition, normal = Vector3.up, distance = Vector3.Distance(sourcePosition, targetPosition), mask = 1 };
            return false;
        }
        public static bool FindClosestEdge(Vector3 sourcePosition, out NavMeshHit hit, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, normal = Vector3.up, mask = 1 };
            return false;
        }
        public static int GetAreaFromName(string areaName)
        {
            switch (areaName) { case "Walkable": return 0; case "Not Walkable": return 1; case "Jump": return 2; default: return -1; }
        }
        public static float GetAreaCost(int areaIndex) { return areaCosts[areaIndex]; }
        public static void SetAreaCost(int areaIndex, float cost) { areaCosts[areaIndex] = cost; }
    }

    public class NavMeshAgent : Behaviour
    {
        static readonly List<NavMeshAgent> agents = new List<NavMeshAgent>();
        public NavMeshAgent() { agents.Add(this); }

        readonly float[] areaCosts = Enumerable.Repeat(1f, NavMesh.AreaCount).ToArray();
        Vector3 target;
        bool pathSet;
        Vector3 currentVelocity;

        public float speed { get; set; } = 3.5f;
        public float angularSpeed { get; set; } = 120f;
        public float acceleration { get; set; } = 8f;
        public float stoppingDistance { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public float baseOffset { get; set; }
        public int avoidancePriority { get; set; } = 50;
        public ObstacleAvoidanceType obstacleAvoidanceType { get; set; } = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
        public int areaMask { get; set; } = NavMesh.AllAreas;
        public int agentTypeID { get; set; }
        public bool updateRotation { get; set; } = true;
        public bool updatePosition { get; set; } = true;
        public bool updateUpAxis { get; set; } = true;
        public bool autoBraking { get; set; } = true;
        public bool autoRepath { get; set; } = true;
        public bool autoTraverseOffMeshLink { get; set; } = true;
        public bool isStopped { get; set; }

        /// <summary>
        /// Any enabled agent in an active hierarchy counts as on the mesh wherever it stands; in
        /// Unity the agent must have been placed on a baked NavMesh.
        /// </summary>
        public bool isOnNavMesh { get { return enabled && gameObject.activeInHierarchy; } }
        public bool isOnOffMeshLink { get { return false; } }
        public bool isPathStale { get { return false; } }
        /// <summary>
        /// Paths are set at once, so this stays false; in Unity it is true while a requested path
        /// is still being worked out, often for a frame after SetDestination.
        /// </summary>
        public bool pathPending { get { return false; } }
        public bool hasPath { get { return pathSet; } }
        public NavMeshPathStatus pathStatus { get; private set; } = NavMeshPathStatus.PathComplete;
        public Vector3 destination
        {
            get { return pathSet ? target : transform.position; }
            set { SetDestination(value); }
        }
        public Vector3 steeringTarget { get { return pathSet ? target : transform.position; } }
        public Vector3 nextPosition { get { return transform.position; } set { if (updatePosition) transform.position = value; } }
        public float remainingDistance { get { return pathSet ? Vector3.Distance(transform.position, target) : 0f; } }
        public Vector3 velocity { get { return currentVelocity; } set { currentVelocity = value; } }
        public Vector3 desiredVelocity
        {
            get
            {
                if (!pathSet || isStopped) return Vector3.zero;
                Vector3 d = target - transform.position;
                return d.magnitude > stoppingDistance && d.sqrMagnitude > 1e-8f ? d.normalized * speed : Vector3.zero;
            }
        }
        public NavMeshPath path
        {
            get
            {
                var p = new NavMeshPath();
                if (pathSet) p.SetStraight(transform.position, target);
                return p;
            }
            set { SetPath(value); }
        }

        public bool SetDestination(Vector3 target)
        {
            if (!isOnNavMesh)
            {
                Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
                return false;
            }
            this.target = target;
            pathSet = true;
            pathStatus = NavMeshPathStatus.PathComplete;
            return true;
        }
        public bool SetPath(NavMeshPath path)
        {
            if (path == null || path.cornerList.Length == 0 || !isOnNavMesh) return false;
            target = path.cornerList[path.cornerList.Length - 1];
            pathSet = true;
            pathStatus = path.status;
            return true;
        }
        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            if (!isOnNavMesh) return false;
            path.SetStraight(transform.position, targetPosition);
            return true;
        }
        public void ResetPath() { pathSet = false; currentVelocity = Vector3.zero; }
        public bool Warp(Vector3 newPosition)
        {
            // Always moves the transform and returns true; Unity's Warp returns false and leaves
            // the agent in place when no NavMesh is near the new position.
            transform.position = newPosition;
            ResetPath();
            return true;
        }
        public void Move(Vector3 offset)
        {
            if (!isOnNavMesh) return;
            transform.position += offset;
        }
        public void Stop() { isStopped = true; }
        public void Resume() { isStopped = false; }
        public float GetAreaCost(int areaIndex) { return areaCosts[areaIndex]; }
        public void SetAreaCost(int areaIndex, float areaCost) { areaCosts[areaIndex] = areaCost; }
        public bool SamplePathPosition(int areaMask, float maxDistance, out NavMeshHit hit)
        {
            hit = new NavMeshHit { position = transform.position, normal = Vector3.up, mask = 1 };
            return false;
        }
        public bool Raycast(Vector3 targetPosition, out NavMeshHit hit) { return NavMesh.Raycast(transform.position, targetPosition, out hit, areaMask); }

        // Called from Physics.RunTriggers once per fixed step.
        internal static void StepAll(float dt)
        {
            agents.RemoveAll(a => a.destroyed);
            foreach (NavMeshAgent a in agents.ToArray())
                if (!a.destroyed && a.gameObject.inScene && a.isOnNavMesh) a.Step(dt);
        }

        // Straight toward the destination at speed, stopping within stoppingDistance; turns toward the way it walks.
        void Step(float dt)
        {
            currentVelocity = Vector3.zero;
            if (!pathSet || isStopped || dt <= 0f) return;
            Vector3 pos = transform.position;
            Vector3 toTarget = target - pos;
            float dist = toTarget.magnitude;
            if (dist <= stoppingDistance || dist < 1e-4f) return;
            float stepLength = Mathf.Min(speed * dt, dist - stoppingDistance);
            if (stepLength <= 0f) return;
            Vector3 dir = toTarget / dist;
            // The agent is at full speed from its first step and stops dead at stoppingDistance:
            // acceleration, autoBraking and obstacle avoidance are never read, unlike Unity's
            // agent, which speeds up and slows down.
            currentVelocity = dir * speed;
            if (updatePosition) transform.position = pos + dir * stepLength;
            Vector3 flat = new Vector3(dir.x, 0f, dir.z);
            if (updateRotation && flat.sqrMagnitude > 1e-8f)
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(flat), angularSpeed * dt);
        }
    }

    public class NavMeshObstacle : Behaviour
    {
        public bool carving { get; set; }
        public bool carveOnlyStationary { get; set; } = true;
        public float carvingMoveThreshold { get; set; } = 0.1f;
        public float carvingTimeToStationary { get; set; } = 0.5f;
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public NavMeshObstacleShape shape { get; set; } = NavMeshObstacleShape.Capsule;
        public Vector3 velocity { get; set; }
    }
}
