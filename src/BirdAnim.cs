/*
 * Animates a bird's flap. Each PlayJump plays a sound chosen by birdSoundIndex, tilts the body,
 * shifts the beak, swaps the visible wing sprite and sets endJumpTime; once that time passes,
 * Update restores the resting pose. Facing is stored as a mirrored x scale, which ChangeDirection
 * flips and ResetBird restores. StartGame restores the starting direction, sets up bubbles through
 * BubbleManager and fires the first jump. It can also start recording on the Ghost component on
 * the same object, which this class gives its transform to and asks for the recorded data.
 */
using UnityEngine;
using SyvoVex;

public class BirdAnim : MonoBehaviour
{
    /// <summary>
    /// Tilt in degrees during a jump. Awake makes jumpQuatRight -jumpAngle about z and jumpQuatLeft
    /// +jumpAngle, so 15 gives -15° and 15°.
    /// </summary>
    public float jumpAngle = 15f;
    /// <summary>
    /// Seconds the jump pose is held: PlayJump sets endJumpTime to now plus this, so 0.2 keeps the
    /// tilt for about 0.2 s.
    /// </summary>
    public float jumpTime = 0.2f;
    public float maxBounds = 10.3f;
    public float minBounds = -10.3f;
    public bool rightDirection;
    public Transform beak;
    public Transform eye;
    public exSprite wing0;
    public exSprite wing1;
    public exSprite eyeNormal;
    /// <summary>
    /// Downward beak offset during a jump; Awake turns it into y = -beakRange for both jump beak
    /// positions.
    /// </summary>
    public float beakRange;
    public BubbleManager.BubbleType bubbleType;
    public float downBound;
    public Color bubbleColor;
    /// <summary>
    /// Picks the jump sound in PlayJump: 2 through 32 select bird2 to bird32, and any other value,
    /// such as 0, 1 or 33, selects the plain bird sound.
    /// </summary>
    public int birdSoundIndex;
    Bubble[] bubbles;
    bool thereIsNoBeak;
    bool thereAreNoWings;
    [HideInInspector]
    public Transform trans;
    Vector3 lastPos;
    Vector3 startPos;
    /// <summary>
    /// Scale that ResetBird restores; Awake takes it from the transform.
    /// </summary>
    Vector3 startScale;
    /// <summary>
    /// True from the start of a jump pose until Update passes endJumpTime; PlayJump uses it to tell
    /// a tap during a jump from a fresh one.
    /// </summary>
    bool jump;
    Quaternion zeroQuat = Quaternion.identity;
    Vector3 jumpBeakRight;
    Vector3 jumpBeakLeft;
    Quaternion jumpQuatRight;
    Quaternion jumpQuatLeft;
    float endJumpTime;
    Vector3 leftScale;
    Vector3 rightScale;
    Vector3 beakLeft;
    Vector3 beakRight;
    /// <summary>
    /// Facing read in Awake, which StartGame restores because ChangeDirection flips rightDirection
    /// during play.
    /// </summary>
    bool startRight;
    // ghost
    Transform startParent;
    Ghost ghostRecorder;
    /// <summary>
    /// Set while a jump is retried after a delay, so the retry plays no sound, shows no bubbles and
    /// adds no tap.
    /// </summary>
    bool skipSnd;

    void Awake()
    {
        thereIsNoBeak = (beak == null);
        // Wings count as absent only when both sprites are missing. In the editor, having just one
        // logs an error, and the code below uses both whenever thereAreNoWings is false.
        if (wing0 == null && wing1 == null)
        {
            thereAreNoWings = true;
        }
        else if (Application.isEditor)
        {
            if (wing0 == null || wing1 == null)
            {
                Debug.LogError("!(wing0!=null && wing1!=null); (wing0==null) = " + (wing0 == null) +
                    ", (wing1==null) = " + (wing1 == null));
            }
        }
        trans = transform;
        startPos = trans.localPosition;
        startScale = trans.localScale;
        startRight = rightDirection;
        beakRight = new Vector3(0, 0f, 0.1f);
        beakLeft = new Vector3(0, 0f, 0.1f);
        jumpBeakRight = new Vector3(0, -beakRange, 0.1f);
        jumpBeakLeft = new Vector3(0, -beakRange, 0.1f);
        jumpQuatRight = Quaternion.Euler(0, 0, -jumpAngle);
        jumpQuatLeft = Quaternion.Euler(0, 0, jumpAngle);
        // leftScale is unmirrored and rightScale flips x, so a right-facing bird is the same art
        // drawn mirrored.
        leftScale = new Vector3(1f, 1, 1f);
        rightScale = new Vector3(-1f, 1f, 1f);
        if (rightDirection)
        {
            trans.localScale = rightScale;
            // ResetBird restores this mirrored scale, so a reset bird faces its start direction.
            startScale = rightScale;
        }
    }

    void Start()
    {
        // wing0 is the resting wing and wing1 the jump wing; exactly one is shown at a time.
        if (!thereAreNoWings)
        {
            wing0.enabled = true;
            wing1.enabled = false;
        }
        // ghost
        ghostRecorder = GetComponent<Ghost>();
        ghostRecorder.bodyTrans = trans;
        // Update stays off until the component is enabled again; its only job is ending jump
        // poses.
        enabled = false;
    }

    public void ResetBird()
    {
        // The facing field is not reset here; StartGame restores it from startRight.
        enabled = false;
        trans.localPosition = startPos;
        trans.rotation = zeroQuat;
        trans.localScale = startScale;
        if (!thereAreNoWings)
        {
            wing0.enabled = true;
            wing1.enabled = false;
        }

    }

    void Update()
    {
        // Ends the jump pose once its time has passed: beak back to rest for the current facing,
        // tilt cleared, resting wing shown again.
        if (jump && endJumpTime < Time.time)
        {
            jump = false;
            if (thereIsNoBeak)
            {
            }
            else
            {
                if (rightDirection)
                {
                    beak.localPosition = beakRight;
                }
                else
                {
                    beak.localPosition = beakLeft;
                }
            }
            trans.localRotation = zeroQuat;
            if (!thereAreNoWings)
            {
                wing0.enabled = true;
                wing1.enabled = false;
            }
        }
    }

    public void StartGame(bool enableGhostRecorder = false)
    {
        if (enableGhostRecorder)
        {
            ghostRecorder.Record();
        }
        // The direction may have been flipped in an earlier round by ChangeDirection.
        rightDirection = startRight;
        BubbleManager.Instance.InitBubbles(trans, bubbleColor, bubbleType, false);
        // The opening jump takes the normal path, so it plays a sound, shows bubbles and counts a
        // tap.
        PlayJump();
    }

    public void StopRecordingGhost()
    {
        ghostRecorder.StopRecording();
    }

    public string GetGhostString()
    {
        return ghostRecorder.GetStringData();
    }

    public float FindHighestYPos()
    {
        return ghostRecorder.FindHighestPosition();
    }

    /// <summary>
    /// Flipping the x scale mirrors the bird, and clearing rotation drops any jump tilt, because
    /// that tilt angle belongs to the old direction.
    /// </summary>
    public void ChangeDirection()
    {
        if (rightDirection)
        {
            rightDirection = false;
            trans.localScale = leftScale;
        }
        else
        {
            rightDirection = true;
            trans.localScale = rightScale;
        }
        trans.localRotation = zeroQuat;
        SoundManager.Instance.Play(SoundManager.Sound.wall);
    }

    public void PlayJump()
    {
        if (!skipSnd)
        {
            switch (birdSoundIndex)
            {
                case 2:
                    SoundManager.Instance.Play(SoundManager.Sound.bird2);
                    break;
                case 3:
                    SoundManager.Instance.Play(SoundManager.Sound.bird3);
                    break;
                case 4:
                    SoundManager.Instance.Play(SoundManager.Sound.bird4);
                    break;
                case 5:
                    SoundManager.Instance.Play(SoundManager.Sound.bird5);
                    break;
                case 6:
                    SoundManager.Instance.Play(SoundManager.Sound.bird6);
                    break;
                case 7:
                    SoundManager.Instance.Play(SoundManager.Sound.bird7);
                    break;
                case 8:
                    SoundManager.Instance.Play(SoundManager.Sound.bird8);
                    break;
                case 9:
                    SoundManager.Instance.Play(SoundManager.Sound.bird9);
                    break;
                case 10:
                    SoundManager.Instance.Play(SoundManager.Sound.bird10);
                    break;
                case 11:
                    SoundManager.Instance.Play(SoundManager.Sound.bird11);
                    break;
                case 12:
                    SoundManager.Instance.Play(SoundManager.Sound.bird12);
                    break;
                case 13:
                    SoundManager.Instance.Play(SoundManager.Sound.bird13);
                    break;
                case 14:
                    SoundManager.Instance.Play(SoundManager.Sound.bird14);
                    break;
                case 15:
                    SoundManager.Instance.Play(SoundManager.Sound.bird15);
                    break;
                case 16:
                    SoundManager.Instance.Play(SoundManager.Sound.bird16);
                    break;
                case 17:
                    SoundManager.Instance.Play(SoundManager.Sound.bird17);
                    break;
                case 18:
                    SoundManager.Instance.Play(SoundManager.Sound.bird18);
                    break;
                case 19:
                    SoundManager.Instance.Play(SoundManager.Sound.bird19);
                    break;
                case 20:
                    SoundManager.Instance.Play(SoundManager.Sound.bird20);
                    break;
                case 21:
                    SoundManager.Instance.Play(SoundManager.Sound.bird21);
                    break;
                case 22:
                    SoundManager.Instance.Play(SoundManager.Sound.bird22);
                    break;
                case 23:
                    SoundManager.Instance.Play(SoundManager.Sound.bird23);
                    break;
                case 24:
                    SoundManager.Instance.Play(SoundManager.Sound.bird24);
                    break;
                case 25:
                    SoundManager.Instance.Play(SoundManager.Sound.bird25);
                    break;
                case 26:
                    SoundManager.Instance.Play(SoundManager.Sound.bird26);
                    break;
                case 27:
                    SoundManager.Instance.Play(SoundManager.Sound.bird27);
                    break;
                case 28:
                    SoundManager.Instance.Play(SoundManager.Sound.bird28);
                    break;
                case 29:
                    SoundManager.Instance.Play(SoundManager.Sound.bird29);
                    break;
                case 30:
                    SoundManager.Instance.Play(SoundManager.Sound.bird30);
                    break;
                case 31:
                    SoundManager.Instance.Play(SoundManager.Sound.bird31);
                    break;
                case 32:
                    SoundManager.Instance.Play(SoundManager.Sound.bird32);
                    break;
                default:
                    SoundManager.Instance.Play(SoundManager.Sound.bird);
                    break;
            }
        }
        // A tap during a jump: its sound has already played above. endJumpTime is set to now so
        // Update ends the current pose on its next frame, and the jump is retried in 0.12 s with
        // skipSnd set. Example: tap at t, the retry at t + 0.12 finds jump false and tilts the
        // bird silently. A retry that still finds a jump reschedules itself with skipSnd still
        // set.
        if (jump)
        {
            endJumpTime = Time.time;
            Invoke("PlayJump", 0.12f);
            skipSnd = true;
            return;
        }
        else
        {
            // Jump pose: tilt and beak offset for the facing side, jump wing shown.
            if (rightDirection)
            {
                if (!thereIsNoBeak)
                {
                    beak.localPosition = jumpBeakRight;
                }
                trans.localRotation = jumpQuatRight;
            }
            else
            {
                if (!thereIsNoBeak)
                {
                    beak.localPosition = jumpBeakLeft;
                }
                trans.localRotation = jumpQuatLeft;
            }
            if (!thereAreNoWings)
            {
                wing0.enabled = false;
                wing1.enabled = true;
            }
            jump = true;
            endJumpTime = Time.time + jumpTime;
            // Bubbles and the tap counter run only for a first-time jump, not for a delayed retry.
            if (!skipSnd)
            {
                BubbleManager.Instance.ShowBubbles(false);
                AchievementsManager.Instance.AddTap();
            }
        }
        // Clears the retry flag so the next tap plays its sound again.
        if (skipSnd)
        {
            skipSnd = false;
        }
    }
}
