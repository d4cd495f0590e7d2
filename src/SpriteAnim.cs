/*
 * Fades an exSprite's color in to CurrentColor or out to the same color at zero alpha, timed in
 * real seconds; Show and Hide start a fade and Update stops itself once alpha is within 0.03 of
 * the target. When bypassDebug is false, every method returns early and the component stays
 * disabled.
 */
using UnityEngine;

public class SpriteAnim : MonoBehaviour {

	public bool hideAtAwake;
	public bool showAnimAtAwake;

	public float speed = .5f;

	public Color currentColor = Color.white;
	Color currentHideColor;

	public Color CurrentColor {
		set {
			currentColor = value;
			// Keeps the hide color in step with the show color, so fades change only alpha.
			currentHideColor = new Color(currentColor.r, currentColor.g, currentColor.b, 0f);
		}
		get {
			return currentColor;
		}
	}

	public bool show = false;

	[HideInInspector]
	exSprite sprite;

	float animStartTime;
	float animTime;

	public bool disableRenderer;
	public bool bypassDebug;

    bool awaked;

	void Awake () {
        if (!bypassDebug)
        {
            enabled = false;
            return;
        }
        awaked = true;

        sprite = GetComponent<exSprite>();
		// Goes through the setter so currentHideColor is derived from the inspector color.
		CurrentColor = currentColor;

		if (hideAtAwake) {
			show = false;
			sprite.color = currentHideColor;
			sprite.enabled = false;
			renderer.enabled = false;
		}

		// Update only runs once Show or Hide enables it.
		enabled = false;

		if (showAnimAtAwake) {
					sprite.color = currentHideColor;
					Show ();
				}
	}

	public void HideImmediately () {
        if (!bypassDebug)
        {
            return;
        }

        if (sprite == null) {
			return;
		}

		sprite.color = currentHideColor;
		sprite.enabled = false;
	}

	public void Show () {
        if (!bypassDebug)
        {
            return;
        }

        if (sprite == null) {
			return;
		}

		animStartTime = Time.realtimeSinceStartup;
		show = true;

		sprite.enabled = true;

		enabled = true;
	}

    public void ShowWithoutAnim()
    {
        if (!bypassDebug)
        {
            return;
        }

        if (sprite == null)
        {
            return;
        }

        show = true;
        sprite.color = currentColor;
        sprite.enabled = true;
    }

    public void Hide () {
        if (!bypassDebug)
        {
            return;
        }

        if (sprite == null) {
			return;
		}

		animStartTime = Time.realtimeSinceStartup;
		show = false;
		enabled = true;
	}

	void Update () {
        if (!bypassDebug)
        {
            enabled = false;
            return;
        }

        animTime = Time.realtimeSinceStartup - animStartTime;

		if (show) {
			if (Mathf.Abs(sprite.color.a - currentColor.a) > .03f) {
				// The Lerp fraction grows with time since the fade began; with speed 0.5 it
				// reaches 1 after two seconds, so the color arrives at the target by then at the
				// latest.
				sprite.color = Color.Lerp(sprite.color, currentColor, animTime * speed);
			}
			else {
				sprite.color = currentColor;
				enabled = false;
			}
		}
		else {
			if (Mathf.Abs(sprite.color.a - currentHideColor.a) > .03f) {
				sprite.color = Color.Lerp(sprite.color, currentHideColor, animTime * speed);
			}
			else {
				sprite.color = currentHideColor;
				sprite.enabled = false;
				enabled = false;
			}
		}
	}
}
