using System.Collections.Generic;
using UnityEngine;

// The ground under the tile grid, with one of several overlay textures, optionally mirrored.
public class GroundModel : MonoBehaviour
{
    public Renderer groundRenderer;
    public List<Texture> groundOverlayTextures = new List<Texture>();

    public int groundOverlayIndex;
    public bool groundoverlayFlip;

    public void Randomize()
    {
        groundOverlayIndex = groundOverlayTextures.Count > 0 ? Random.Range(0, groundOverlayTextures.Count) : 0;
        groundoverlayFlip = Random.Range(0, 2) == 1;
    }

    public void UpdateGroundTexture()
    {
        if (groundRenderer == null || groundOverlayTextures.Count <= 0)
        {
            return;
        }
        // Wrap, so a save from a build with more textures still loads.
        groundOverlayIndex = ((groundOverlayIndex % groundOverlayTextures.Count) + groundOverlayTextures.Count) % groundOverlayTextures.Count;
        Material mat = groundRenderer.material;
        mat.mainTexture = groundOverlayTextures[groundOverlayIndex];
        mat.mainTextureScale = new Vector2(groundoverlayFlip ? -1 : 1, 1);
        mat.mainTextureOffset = new Vector2(groundoverlayFlip ? 1 : 0, 0);
    }
}
