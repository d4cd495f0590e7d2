/*
 * Gives navigation focus to menu windows through a MenuNavManager. Every call does nothing unless
 * enableNavigationController is true. The Instance property finds the controller in the scene on
 * first use and caches the MenuNavManager with it.
 */
using UnityEngine;

public class NavigationController : MonoBehaviour {
	
	
	private static NavigationController instance;
	
	/// <summary>
	/// Each value is cast to int and used as an index into menuNavManager.windows, so the order
	/// must match that array.
	/// </summary>
	public enum WindowType {
		gameoverPopup = 0,
		pausePopup = 1,
		multiplayerReminderPopup = 2,
		mainMenu = 3,
		coinsShop = 4,
		birdsShop = 5,
		settings = 6
	}

	
	public static NavigationController Instance {
		
		get {
			
			if (instance == null) {
				
				instance = (NavigationController)FindObjectOfType(typeof(NavigationController));
				
				if (instance == null) {
					
					Debug.LogError("Brak NavigationController na scenie");
				} else {
					
					// menuNavManager is assigned only here, on the first lookup through Instance.
					instance.menuNavManager = (MenuNavManager)FindObjectOfType(typeof(MenuNavManager));
				}
			}
			
			return instance;
		}
	}
	
	public bool enableNavigationController = false;
	
	public bool FORCE_ENABLE_WINDOW = false;
	public WindowType windowTypeToSet = WindowType.mainMenu;
	
	
	private MenuNavManager menuNavManager;
	
	private WindowType currentWindowForCoroutine;

	// Use this for initialization
	private void Start () {
		
		
		if (enableNavigationController == false) {

			DeactivateWindows();
		} 
		
	}
	
	public void EnableWindow(WindowType window) {
		
		if (enableNavigationController) {
			
			Debug.LogWarning("EnableWindow: " + window);
			menuNavManager.ActivateWindow(menuNavManager.windows[(int)window]);
		}
	}
	
	public void EnableWindowWithDelay(WindowType window, float delay = 1.33f) {
		
		if (enableNavigationController) {
			
			Debug.LogWarning("EnableWindowWithDelay: " + window + ", delay = " + delay);
			// Stopping the pending coroutine means only the latest request activates a window. The
			// window is passed through a field because the coroutine is started by name with a
			// single argument, the delay.
			StopCoroutine("EnableWindowWithDelayCor");
			currentWindowForCoroutine = window;
			StartCoroutine("EnableWindowWithDelayCor", delay);
		}
	}
	
	public void DeactivateWindows() {
		
		if (enableNavigationController) {
			
			Debug.LogWarning("DeactivateWindows");
			menuNavManager.DeactivateCurrentWindow();
			
			ButtonManager.Instance.highlightController.DisableHighlight();
			
		}
	}
	
	
	/// <summary>
	/// The current window loses focus at once, and the stored window gets it after the delay.
	/// </summary>
	private System.Collections.IEnumerator EnableWindowWithDelayCor(float delay) {
		
		menuNavManager.DeactivateCurrentWindow();
		
		ButtonManager.Instance.highlightController.DisableHighlight();
		
		yield return new WaitForSeconds(delay);
		
		menuNavManager.ActivateWindow(menuNavManager.windows[(int)currentWindowForCoroutine]);
	
	}

	
	
}
