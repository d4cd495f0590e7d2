/*
 * Slides a GUI object between a show position and a hide position. Awake takes the current
 * position as the show position and derives the hide position from hideOrDeltaPos, either as an
 * offset or as an absolute position. Show and Hide set the target and enable the component. Update
 * then eases toward the target and disables itself on arrival, deactivating the object after a
 * hide when disableObjectOnHide is set. useLocalPos chooses local or world coordinates throughout.
 */
using UnityEngine;
using Polenter.Serialization;

public class GuiAnim : MonoBehaviour
{
    public float speed = 0.5f;
    public bool useLocalPos;
    /// <summary>
    /// With delta set this is an offset from the show position, otherwise the hide position itself;
    /// either way the hide position keeps the show position's z.
    /// </summary>
    public Vector3 hideOrDeltaPos;
    public bool delta;
    public bool hideAtAwake;
    public bool showAnimAtAwake;
    public bool disableObjectOnHide;
    [HideInInspector]
    public Vector3 showPosLocal;
    [HideInInspector]
    public Vector3 hidePosLocal;
    public bool show;
    [HideInInspector]
    public Vector3 showPos;
    [HideInInspector]
    public Vector3 hidePos;
    Transform trans;
    float animStartTime;
    float animTime;
    /// <summary>
    /// Lets EditPositions skip shifting stored positions that Awake has not captured yet.
    /// </summary>
    bool awaked;


    void Awake()
    {
        awaked = true;
        trans = transform;
        showPos = trans.position;
        showPosLocal = trans.localPosition;
        // In local mode hidePos holds a local position; it is copied into hidePosLocal at the end,
        // and Update reads that copy.
        if (useLocalPos)
        {
            if (delta)
            {
                hidePos = showPosLocal + hideOrDeltaPos;
            }
            else
            {
                hidePos = hideOrDeltaPos;
            }
            hidePos.z = showPosLocal.z;
            if (hideAtAwake)
            {
                show = false;
                trans.localPosition = hidePos;
                if (disableObjectOnHide)
                {
                    gameObject.SetActive(false);
                }
            }
            // Update stays off until Show or Hide starts a slide.
            enabled = false;
            // Show returns at once when show is already true, so this slides in only when show was
            // false, for example set by hideAtAwake.
            if (showAnimAtAwake)
            {
                trans.localPosition = hidePos;
                Show();
            }
        }
        else
        {
            if (delta)
            {
                hidePos = showPos + hideOrDeltaPos;
            }
            else
            {
                hidePos = hideOrDeltaPos;
            }
            hidePos.z = showPos.z;
            if (hideAtAwake)
            {
                show = false;
                trans.position = hidePos;
                if (disableObjectOnHide)
                {
                    gameObject.SetActive(false);
                }
            }
            enabled = false;
            if (showAnimAtAwake)
            {
                trans.position = hidePos;
                Show();
            }
        }
        hidePosLocal = hidePos;
    }

    public void HideImmediately()
    {
        Hide();
        // Placed at the hidden position at once, with no slide left for Update.
        if (useLocalPos)
        {
            trans.localPosition = hidePosLocal;
        }
        else
        {
            trans.position = hidePos;
        }
        enabled = false;
        if (disableObjectOnHide)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Moves the object by del and shifts both stored targets by the same amount, so later slides
    /// end at the moved spot. Only the pair for the current coordinate mode is shifted.
    /// </summary>
    public void EditPositions(Vector3 del)
    {
        if (awaked)
        {
            if (useLocalPos)
            {
                showPosLocal += del;
                hidePosLocal += del;
            }
            else
            {
                showPos += del;
                hidePos += del;
            }
        }
        gameObject.transform.Translate(del);
    }

    /// <summary>
    /// Only the hide target moves; the show position stays.
    /// </summary>
    public void EditHideDeltaPosition(Vector3 del)
    {
        hideOrDeltaPos += del;
        if (useLocalPos)
        {
            hidePosLocal += del;
        }
        else
        {
            hidePos += del;
        }
    }

    public void Show()
    {
        if (show)
        {
            return;
        }
        // Real time, not scaled time, so the slide still runs when Time.timeScale is zero.
        animStartTime = Time.realtimeSinceStartup;
        show = true;
        enabled = true;
        // A deactivated object gets no Update, so the object is reactivated before the slide
        // starts.
        if (disableObjectOnHide)
        {
            gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Leaves enabled untouched; if a slide is running, Update finds the object already at the show
    /// position and snaps and stops.
    /// </summary>
    public void ShowWithoutAnim()
    {
        show = true;
        if (useLocalPos)
        {
            trans.localPosition = showPosLocal;
        }
        else
        {
            trans.position = showPos;
        }
        if (disableObjectOnHide)
        {
            gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Unlike Show, there is no early return, so calling Hide again restarts the slide timer.
    /// </summary>
    public void Hide()
    {
        animStartTime = Time.realtimeSinceStartup;
        show = false;
        enabled = true;
    }
    
    void Update()
    {
        // The Lerp factor is elapsed time × speed, applied from the current position, so the
        // motion speeds up. With speed 0.5, after 0.5 s each frame covers a quarter of the
        // remaining distance, and from 2 s the factor reaches 1 and the object lands in a single
        // frame.
        animTime = Time.realtimeSinceStartup - animStartTime;
        if (useLocalPos)
        {
            if (show)
            {
                // Within 0.03 units the object snaps to the target and the component turns itself
                // off.
                if (Vector3.Distance(trans.localPosition, showPosLocal) > 0.03f)
                {
                    trans.localPosition = Vector3.Lerp(trans.localPosition, showPosLocal, animTime * speed);
                }
                else
                {
                    trans.localPosition = showPosLocal;
                    enabled = false;
                }
            }
            else
            {
                if (Vector3.Distance(trans.localPosition, hidePosLocal) > 0.03f)
                {
                    trans.localPosition = Vector3.Lerp(trans.localPosition, hidePosLocal, animTime * speed);
                }
                else
                {
                    trans.localPosition = hidePosLocal;
                    enabled = false;
                    if (disableObjectOnHide)
                    {
                        gameObject.SetActive(false);
                    }
                }
            }
        }
        else
        {
            if (show)
            {
                if (Vector3.Distance(trans.position, showPos) > 0.03f)
                {
                    trans.position = Vector3.Lerp(trans.position, showPos, animTime * speed);
                }
                else
                {
                    trans.position = showPos;
                    enabled = false;
                }
            }
            else
            {
                if (Vector3.Distance(trans.position, hidePos) > 0.03f)
                {
                    trans.position = Vector3.Lerp(trans.position, hidePos, animTime * speed);
                }
                else
                {
                    trans.position = hidePos;
                    enabled = false;
                    if (disableObjectOnHide)
                    {
                        gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Snaps to the show position and stops any slide without changing show.
    /// </summary>
    public void FixShowPos()
    {
        if (useLocalPos)
        {
            trans.localPosition = showPosLocal;
        }
        else
        {
            trans.position = showPos;
        }
        enabled = false;
    }
}
