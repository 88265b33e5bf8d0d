//기물 NPC

using UnityEngine;
using System;
using System.Collections.Generic;


public class MainMenuSceneThroneGuard : MonoBehaviour
{
    /// <summary>
    /// Counts down to the next random animation and is paused while an animation tagged Rand plays
    /// on the base layer.
    /// </summary>
    public float randomAnimTimer = 0f;
    public Vector2 randomAnimDelayDuration;
    public Animator animator;
    public List<Cloth> cloths = new List<Cloth>();
    public List<string> randomAnimations = new List<string>();

    /// <summary>
    /// Each read draws a fresh delay between randomAnimDelayDuration.x and .y seconds, so the waits
    /// vary from one animation to the next.
    /// </summary>
    float randomAnimDelay
    {
        get
        {
            return UnityEngine.Random.Range(randomAnimDelayDuration.x, randomAnimDelayDuration.y);
        }
    }


    void Start()
    {
        randomAnimTimer = randomAnimDelay;
    }

    void Update()
    {
        RandomAnimLogic();
    }

    void RandomAnimLogic()
    {
        if (animator == null)
            return;

        bool isRandAnim = false;

        if(animator.GetCurrentAnimatorStateInfo(0).IsTag("Rand"))
        {
            isRandAnim = true;
        }

        if (randomAnimTimer > 0)
        {
            if (!isRandAnim)
            {
                randomAnimTimer -= Time.deltaTime;
            }
        }
        else
        {
            // If a Rand animation is playing when the timer runs out, no trigger fires and the
            // wait simply restarts.
            if (!isRandAnim)
            {
                PlayRandomAnimation();
            }

            randomAnimTimer = randomAnimDelay;
        }
    }

    void PlayRandomAnimation()
    {
        if (animator == null || randomAnimations.Count <= 0)
            return;

        // The int overload of Random.Range excludes the upper bound, so the picked index always
        // falls inside the list.
        animator.SetTrigger(randomAnimations[UnityEngine.Random.Range(0, randomAnimations.Count)]);
    }

    void ResetCloths()
    {
        if (cloths.Count > 0)
        {
            foreach(Cloth cloth in cloths)
            {
                if (cloth == null)
                    continue;

                // Switching each cloth off and straight back on whenever the object is enabled
                // resets its simulation state.
                cloth.enabled = false;
                cloth.enabled = true;
            }

        }
    }

    void OnEnable()
    {
        ResetCloths();
    }
}
