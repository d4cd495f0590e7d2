/*
 * Shows or hides every GuiAnim element and SpriteAnim sprite together, and keeps the state in
 * show.
 */
using UnityEngine;

public class PausePopup : MonoBehaviour {
	
	public GuiAnim[] elements = null;
	public SpriteAnim[] sprites = null;
	
	
	[HideInInspector]
	public bool show = false;
	
	private void Start () {
		
		// Centres the popup on x and y while keeping its depth.
		transform.position = new Vector3(0f, 0f, transform.position.z);
		
	}
	
	public void Show () {
		
		show = true;
	
		for(int i = 0; i < elements.Length; i++) {
			
			elements[i].Show ();
			
		}
		
		for(int i = 0; i < sprites.Length; i++) {
			
			sprites[i].Show ();
			
		}
		
		
	}
	
	public void Hide () {
		
		show = false;
		
		for(int i = 0; i < elements.Length; i++) {
			
			elements[i].Hide ();
			
		}
		
		for(int i = 0; i < sprites.Length; i++) {
			
			sprites[i].Hide ();
			
		}
		
		
	}
	
}
