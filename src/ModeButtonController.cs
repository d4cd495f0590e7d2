/*
 * Drives the mode switch button. Which button object is active depends on whether easy mode was
 * purchased. SwitchMode recolours the sprite, sets the ColorEffect fade-back colour and slides an
 * indicator between two local positions in Update.
 */
using UnityEngine;

public class ModeButtonController : MonoBehaviour
{
    public Color normalModeColor = Color.white;
    public Color easyModeColor = Color.white;
    public Color normalModeColorEffect = new Color(1, 1, 1, 0f);
    public Color easyModeColorEffect = new Color(0, 0, 0, 1f);

    public Transform indicator;
    public GameObject beforeObj;
    public GameObject afterObj;
    public exSprite sprite;
    public ColorEffect colorEffect;

    /// <summary>
    /// The easy indicator position sits 1.3 units below the normal one.
    /// </summary>
    Vector3 easyPos = new Vector3(0, -1.3f, 0f);
    Vector3 normalPos = new Vector3(0, 0f, 0f);
    Vector3 targetIndicatorPos;

    void Start()
    {
        if (GameScript.Instance.EasyModePurchased)
        {
            EnableAfterButton();
        }
        else
        {
            beforeObj.SetActive(true);
            afterObj.SetActive(false);
        }
        SwitchMode(GameScript.Instance.EasyMode);
    }

    /// <summary>
    /// Re-runs Start so the button matches the purchase state and mode of newly loaded data.
    /// </summary>
    public void RefreshButtonAfterLoadGame()
    {
        Start();
    }

    public void EnableAfterButton() 
    {
        beforeObj.SetActive(false);
        afterObj.SetActive(true);
    }

    public void SwitchMode(bool toEasyMode)
    {
        if (toEasyMode)
        {
            targetIndicatorPos = easyPos;
            sprite.color = easyModeColor;
            // The flash effect now fades back to the new mode's effect colour.
            colorEffect.defaultColorOff = easyModeColorEffect;
        }
        else
        {
            targetIndicatorPos = normalPos;
            sprite.color = normalModeColor;
            colorEffect.defaultColorOff = normalModeColorEffect;
        }
        // Update runs only until the indicator arrives.
        enabled = true;
    }

    void Update()
    {
        if (Vector3.Distance(targetIndicatorPos, indicator.localPosition) < 0.01f)
        {
            indicator.localPosition = targetIndicatorPos;
            enabled = false;
        }
        else
        {
            // Each frame closes Time.deltaTime × 8 of the remaining gap, about 13% at 60 fps, and
            // snaps once within 0.01 units.
            indicator.localPosition = Vector3.Lerp(indicator.localPosition, targetIndicatorPos, Time.deltaTime * 8f);
        }
    }
}
