/*
 * Reminds the player about multiplayer on every fifth qualifying TryShow call. It hides icon ads
 * and hands navigation focus to the reminder window after a delay.
 */
using UnityEngine;

public class MultiplayerReminderPopup : MonoBehaviour {
	
	public SpriteAnim bgAnim = null;
	public GuiAnim popupAnim = null;
	public GameObject bgAnimObj = null;
	
	public bool show = false;
	
	private int tryShowCounter = 0;
	
	private void Start() {
		
		
		
		transform.localPosition = Vector3.zero;
		bgAnimObj.SetActive(false);
		
	}
	
	public void TryShow() {
		
		// These calls return early and are not counted: when offline, when multiplayer is
		// disabled, or once the player has played multiplayer.
		if (Application.internetReachability == NetworkReachability.NotReachable || !GameScript.Instance.multiplayerEnabled || GameScript.Instance.PlayedInMultiplayer) {
			return;
		}
		
		tryShowCounter++;
		
		// The counter resets to zero, so the popup shows again after five more counted calls.
		if (tryShowCounter >= 5) {
			tryShowCounter = 0;
		
			Show();
		}
	}
	
	private void Show() {
		
		show = true;
		
		PluginsBinding.Instance.HideAllIconAds(0.2f);
		
		bgAnimObj.SetActive(true);
		bgAnim.Show();
		popupAnim.Show();
		
		NavigationController.Instance.DeactivateWindows();
		NavigationController.Instance.EnableWindowWithDelay(NavigationController.WindowType.multiplayerReminderPopup, 1.33f);
		
	}
	
	public void Hide() {
		
		bgAnim.Hide();
		popupAnim.Hide();
		// show stays true until DisableBgObj runs 0.75 s later, after the hide animations.
		Invoke("DisableBgObj", 0.75f);
		
	}
	
	private void DisableBgObj() {
		
		show = false;
		bgAnimObj.SetActive(false);
	}
	
}
