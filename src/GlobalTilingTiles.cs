/*
 * Holds two tiling tile references, one for roads and one for territory.
 */
using UnityEngine;

public class GlobalTilingTiles : MonoBehaviour {
	public TilingTile roads;
	public TilingTile territory;
}
