/*
 * Sets the size and colour of one sprite renderer. Both calls do nothing when no renderer is
 * assigned.
 */
using UnityEngine;

public class BuildingJobRangeIndicator : MonoBehaviour
{
    public SpriteRenderer spriteRend;

    public void SetSize(float sizeX, float sizeY)
    {
        if (spriteRend == null)
            return;

        // SpriteRenderer.size takes effect only when the sprite uses the sliced or tiled draw
        // mode.
        spriteRend.size = new Vector2(sizeX, sizeY);
    }

    public void SetColor(Color color)
    {
        if (spriteRend == null)
            return;

        spriteRend.color = color;
    }
}
