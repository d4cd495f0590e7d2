/*
 * Fades an exSprite from a flash colour back to defaultColorOff: SetColor adds to lerpFactor, and
 * Update blends by it while letting it decay toward zero.
 */
using UnityEngine;

public class ColorEffect : MonoBehaviour
{
    public Color defaultColorOn;
    public Color defaultColorOff;
    public float lerpSpeed = 4f;
    Color targetColorOn;
    Color targetColor;
    float lerpFactor;
    bool changedDefaultColor;
    exSprite sprite;

    void Awake()
    {
        sprite = GetComponent<exSprite>();
        targetColorOn = defaultColorOn;
    }

    public void SetTargetColor(Color color)
    {
        targetColorOn = color;
    }

    public void BackToDefaultColors()
    {
        targetColorOn = defaultColorOn;
    }

    public void SetColor(float val)
    {
        if (changedDefaultColor)
        {
            changedDefaultColor = false;
            BackToDefaultColors();
        }
        // Repeated calls add up; Color.Lerp clamps above 1, so a stacked factor holds the full
        // flash colour longer.
        lerpFactor += val;
    }

    /// <summary>
    /// The given colour lasts only until a later plain SetColor, which switches back to
    /// defaultColorOn.
    /// </summary>
    public void SetColor(float val, Color color)
    {
        changedDefaultColor = true;
        targetColorOn = color;
        lerpFactor += val;
    }

    void Update()
    {
        if (lerpFactor > 0.05f)
        {
            targetColor = Color.Lerp(defaultColorOff, targetColorOn, lerpFactor);
            sprite.color = targetColor;
            // Each frame multiplies the factor by 1 - Time.deltaTime × lerpSpeed: at 60 fps and
            // lerpSpeed 4, 1 becomes about 0.93. At 0.05 or below it snaps to the off colour and
            // Update idles.
            lerpFactor = Mathf.Lerp(lerpFactor, 0, Time.deltaTime * lerpSpeed);
            if (lerpFactor <= 0.05f)
            {
                lerpFactor = 0f;
                targetColor = defaultColorOff;
                sprite.color = targetColor;
            }
        }
    }
}
