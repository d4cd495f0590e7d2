using UnityEngine;

/// <summary>
/// Game-over popup with the revive offers. The revive counters and the diamond price are reset on
/// every game start through GameScript's OnGameStarts event.
/// </summary>
public class GameOverPopup : MonoBehaviour {
	
	public GuiAnim[] elements = null;
	public SpriteAnim[] sprites = null;
	public TimeClock timer = null;
	public exSpriteFont description = null;
	
	[HideInInspector]
	public bool show = false;
	
	/// <summary>
	/// Counts how many times a shown popup was hidden in the current game. Show uses it to limit
	/// video revives and to drop the last sprite.
	/// </summary>
	private int showCounter = 0;	//number of amd displays in one game
	private int freeVideoUseCounter = 0;
	
	[HideInInspector]
	public int saveMeCurrentPrice = 0;
	
	private int saveMeStartPrice = 10;

	public exSpriteFont saveMeForDiamentsTxt = null;
	
	[HideInInspector]
	public int videoSaveInOneGameCount = 1;		//maksymalna ilosc prob pokazania video
	[HideInInspector]
	public int videoSaveMaxTry = 2;		        //maksymalna ilosc prob pokazania video

	public bool allowButton = false;			//zabezpieczenie przed wcisnieciem przycisku na gamoveeper w przypadku gry vs shark
	
	public GameObject[] sadBirds = null;
	public GameObject okButton = null;
	public GuiAnim okButtonAnim = null;

	private void Start () {
		
		transform.position = new Vector3(0f, 0f, transform.position.z);
        timer.OnCountdownOver += CountdownOver;
		GameScript.Instance.OnGameStarts += GameStart;
	
		                                                         //chowam wszystkie smbkie ptaki na start                            
		for (int i = 0; i < sadBirds.Length; i++) {
			sadBirds[i].SetActive(false);
		
		}
	
	}
	
	private void GameStart() {
		
		showCounter = 0;
		freeVideoUseCounter = 0;
		saveMeCurrentPrice = saveMeStartPrice;
		
	}
	
	/// <summary>
	/// The countdown ran out without a revive, so the game ends. Hide then counts this display.
	/// </summary>
	private void CountdownOver() {

		GameScript.Instance.GameOver();
		Hide ();
		
	}
	
	//Video for save me
	public void UsedSaveMeVideo() {
		
		freeVideoUseCounter++;
		
	}
	
	private void AllowButton() {
		
		allowButton = true;
		
	}
	//Gameover popup from square game mode
	public void ShowCashPlayGameOver() {
		
		 		
		// show smutna kurka
		for (int i = 0; i < sadBirds.Length; i++) {
			if (i == GameScript.Instance.currentBirdId) {
				sadBirds[i].SetActive(true);
					
			} else {
				
				sadBirds[i].SetActive(false);
			}
			
		}
		
		elements [1].Show();
		okButtonAnim.Show();
		
		sprites[1].Show();
			
		allowButton = false;
		// Buttons ignore taps for 0.66 s, so a tap carried over from play cannot hit the popup.
		Invoke("AllowButton", 0.66f);			//zabezpieczenie przez wcisnieciem
		
		show = true;

		description.text = "Floor reached: " + GameScript.Instance.reachedFloor;
		
	}
	
	//Show game over popup
	public void Show () {
		
		
		//smutna kurka
		for (int i = 0; i < sadBirds.Length; i++) {
			if (i == GameScript.Instance.currentBirdId) {
				sadBirds[i].SetActive(true);
					
			} else {
				
				sadBirds[i].SetActive(false);
			}
			
		}
		
		allowButton = false;
		Invoke("AllowButton", 0.66f);			//zabezpieczenie przez wcisnieciem
		
		show = true;
	
		int count = elements.Length;		//number of not animated elements
	
	
		// Video revive is offered only if all of these hold: the popup was shown fewer than
		// videoSaveMaxTry times (default 2), fewer than videoSaveInOneGameCount videos were used
		// (default 1), the app is not in review, and a "GAME" video ad is available.
		bool allowVideo = true;
		//sprawdzam czy mozna jeszcze pokazac video
		if(showCounter >= videoSaveMaxTry || freeVideoUseCounter >= videoSaveInOneGameCount || PluginsBinding.Instance.IsInReview() == true || PluginsBinding.Instance.IsAnyVideoAdAvaileable("GAME") == false) {			//przycisk savme od razu nie pojawia sie
			
			allowVideo = false;
			
		}
	
		for (int i = 0; i < count; i++) {
			
			// Element 3 is the video revive button and element 4 the exit button, so the inspector
			// order must keep these slots.
			if (i == 3 && !allowVideo) {				//przycisk savme od razu nie pojawia sie
				continue;	
			} 
			
			//exit only for multiplayer
			if (i == 4 && !GameScript.Instance.allowExitFromGameOverPopup) {	//exit from game over popup
			
				continue;
			}
			
			elements[i].Show();
			
		}
	
		count = sprites.Length;							//ilosc animowanych sprite'ow
		// After the first display the last sprite is left out, so the save-me sprite must stay
		// last in the array.
		if(showCounter > 0) {							//nie pokazuje save me w przypadku innego display niz pierwszy
			count = sprites.Length - 1;
		} 
		
		for(int i = 0; i < count; i++) {
			
			sprites[i].Show ();
			
		}
		
		timer.Init();
		// The countdown starts at 0.33 s and navigation takes over at 0.66 s, the same time the
		// button lock ends.
		Invoke ("StartCountdown", 0.33f);
		
		Invoke ("StartEnableWindow", 0.66f);
		
		description.text = "Floor reached: " + GameScript.Instance.reachedFloor;
		saveMeForDiamentsTxt.text = "Save me for " + saveMeCurrentPrice;

	}
	
	//Run the timer
	private void StartCountdown() {
		
		timer.StartCountDown(2.4f, false);				//2.4 - dlugosci animacii
		
	}
	
	//Give control of the game over window to the navigation controller
	private void StartEnableWindow() {
		NavigationController.Instance.EnableWindow(NavigationController.WindowType.gameoverPopup);
		
	}
	
	//Hide game over popup
	public void Hide () {
		
		// Counted only when the popup was actually shown, so repeated Hide calls do not use up
		// revive tries.
		if(show) {
			showCounter++;
		}
		
		okButtonAnim.Hide();
		
		show = false;
		for(int i = 0; i < elements.Length; i++) {
			
			elements[i].Hide ();
			
		}
		
		for(int i = 0; i < sprites.Length; i++) {
			
			sprites[i].Hide ();
			
		}
		
        timer.pause = true;
		timer.CancelCountdown();
	}
	
	private void OnDestroy () {
		
		// The timer may already be destroyed during scene teardown.
		if (timer) {
			timer.OnCountdownOver -= CountdownOver;
		}
	}
	
}
