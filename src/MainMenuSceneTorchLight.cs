/*
 * Makes a light flicker by easing its intensity toward a random target within 20% of its starting
 * intensity, then drawing a new target once it gets close.
 */
using UnityEngine;
using System;


public class MainMenuSceneTorchLight : MonoBehaviour
{
    public Light torchLight;

    float baseIntensity;
    float targetIntensity;
    public float flickerSpeed = 0;

    void Start()
    {
        if(torchLight)
        {
            baseIntensity = torchLight.intensity;
        }

        UpdateTargetIntensity();
    }


    void Update()
    {
        FlickerLogic();
    }

    void FlickerLogic()
    {
        if(torchLight == null)
        {
            return;
        }

        float currentIntensity = torchLight.intensity;

        // The lerp factor scales with frame time; flickerSpeed defaults to 0, which keeps the
        // light fixed until a speed is set.
        float result = Mathf.Lerp(currentIntensity, targetIntensity, flickerSpeed * Time.deltaTime);

        torchLight.intensity = result;

        float temp = Mathf.Abs(result - targetIntensity);

        // A new target is drawn once the intensity is within 0.1 of the current one; with a
        // starting intensity of 2, targets fall between 1.6 and 2.4.
        if(temp <= 0.1f)
        {
            UpdateTargetIntensity();
        }

    }

    void UpdateTargetIntensity()
    {
        targetIntensity = UnityEngine.Random.Range(baseIntensity * 0.8f, baseIntensity * 1.2f);
    }
}
