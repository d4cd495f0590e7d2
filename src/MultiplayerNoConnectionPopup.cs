/*
 * Show activates the background, plays both animations, hides icon ads and passes navigation to
 * the reminder popup after 1.33 seconds; Hide plays hide animations and deactivates the background
 * 0.75 seconds later.
 */
using UnityEngine;

public class MultiplayerNoConnectionPopup : MonoBehaviour 
{
	public SpriteAnim bgAnim;
	public GuiAnim popupAnim;
	
	public GameObject bgAnimObj;

	public bool show;
	
	void Start()
	{
		transform.localPosition = Vector3.zero;
		bgAnimObj.SetActive(false);
	}
	
	public void Show()
	{
		show = true;
		PluginsBinding.Instance.HideAllIconAds(0.2f);
		bgAnimObj.SetActive(true);
		bgAnim.Show();
		popupAnim.Show();
		
		NavigationController.Instance.DeactivateWindows();
		NavigationController.Instance.EnableWindowWithDelay(NavigationController.WindowType.multiplayerReminderPopup, 1.33f);
	}
	
	public void Hide()
	{
		bgAnim.Hide();
		popupAnim.Hide();
		
		// show stays true until DisableBgObj runs, covering the hide animation.
		Invoke("DisableBgObj", 0.75f);
	}
	
	void DisableBgObj()
	{
		show = false;
		bgAnimObj.SetActive(false);
	}
}
