// Stand-in for the MapNav kit's MapNavNode: one square grid cell (q column, r row) with its world centre; written for this project.
using UnityEngine;

namespace MapNavKit
{
    public class MapNavNode : MonoBehaviour
    {
        public int q, r;
        public int idx { get; internal set; }
        public Vector3 position { get; internal set; }
    }
}
