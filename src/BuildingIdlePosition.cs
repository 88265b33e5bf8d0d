/*
 * Holds animation names and hands out one at random, or an empty string when the list is empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingIdlePosition : MonoBehaviour
{
    public List<string> animations = new List<string>();

    public string GetAnimation()
    {
        string anim = string.Empty;

        if (animations.Count > 0)
            return animations[Random.Range(0, animations.Count)];

        return anim;
    }
}
