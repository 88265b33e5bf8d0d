using UnityEngine;
using UnityEngine.UI;

public class GUIHealthBar : MonoBehaviour
{
    public Image fillTop;
    public Image fillBottom;

    public float fillTopAmount = 1f;
    public float fillBottomAmount = 1f;

    // Public so owners can push a new value the same frame they set it.
    public void Update()
    {
        if (fillTop)
        {
            fillTop.fillAmount = Fill(fillTopAmount);
        }

        if (fillBottom)
        {
            fillBottom.fillAmount = Fill(fillBottomAmount);
        }
    }

    // A max of zero makes callers' ratios NaN; that reads as empty.
    static float Fill(float amount)
    {
        return float.IsNaN(amount) ? 0f : Mathf.Clamp01(amount);
    }
}
