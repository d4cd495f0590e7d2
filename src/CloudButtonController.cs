/*
 * Shows the cloud-sync state by switching among three indicator objects and tinting a background
 * sprite; SetState picks the set, and Update only spins the syncing indicator. The static Instance
 * finds the scene's controller lazily on first use. Start shows the failed look until a state is
 * set.
 */
using UnityEngine;

public class CloudButtonController : MonoBehaviour {

    static CloudButtonController instance;
    public static CloudButtonController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<CloudButtonController>();
            }
            return instance;
        }
    }

	public Color greenColor;
	public Color redColor;
	public Color orangeColor;

	public GameObject greenObj;
	public GameObject redObj;
	public GameObject orangeObj;

	public exSprite bgNotif;

	public enum State
	{
		ok = 0,
		syncing = 1,
		failed = 2
	}

	public Transform syncingRotateTrans;
	public float rotSpeed = -20;

	State currentState;

	public bool DEBUG_DISABLE_ROTATION = false;

	void Start () {
		orangeColor = new Color(.5f, .5f, .5f);
		
		greenObj.SetActive(false);
		redObj.SetActive(true);
		orangeObj.SetActive(false);

		bgNotif.color = redColor;
	}

	public void SetState (State state) {
		currentState = state;

		switch (state) {
		case State.ok:
			greenObj.SetActive(true);
			redObj.SetActive(false);
			orangeObj.SetActive(false);
			bgNotif.color = greenColor;
			enabled = false;
			break;
		case State.syncing:
			greenObj.SetActive(false);
			redObj.SetActive(false);
			orangeObj.SetActive(true);
			bgNotif.color = orangeColor;
			// With the debug flag set, syncing leaves the component disabled, so the indicator
			// appears but does not spin.
			if (DEBUG_DISABLE_ROTATION) {
			} else {
			enabled = true;
			}
			break;
		case State.failed:
			greenObj.SetActive(false);
			redObj.SetActive(true);
			orangeObj.SetActive(false);
			bgNotif.color = redColor;
			enabled = false;
			break;
		default:
			break;
		}
	}

	void Update () {
		switch (currentState) {
		case State.ok:
			enabled = false;
			break;
		case State.syncing:
			// rotSpeed is in degrees per second about Z; at the default -20 the indicator turns 20
			// degrees each second in the negative direction.
			syncingRotateTrans.Rotate(0, 0, Time.deltaTime * rotSpeed);
			break;
		case State.failed:
			enabled = false;
			break;
		default:
			break;
		}
	}
}
