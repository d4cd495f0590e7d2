using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Controller navigation over the windows of buttons. windows is indexed by
/// NavigationController.WindowType; a window's buttons are its active children with an
/// ObserverCollider, in order. The arrow keys move the highlight, the confirm key presses the
/// highlighted button.
/// </summary>
public class MenuNavManager : MonoBehaviour
{
	public GameObject[] windows;

	private GameObject currentWindow;
	private ObserverCollider currentButton;

	public void ActivateWindow( GameObject window )
	{
		currentWindow = window;
		currentButton = null;

		List<ObserverCollider> buttons = GetButtons();
		if ( buttons.Count > 0 )
			Select( buttons[0] );
	}

	public void DeactivateCurrentWindow()
	{
		currentWindow = null;
		currentButton = null;
	}

	void Update()
	{
		if ( currentWindow == null )
			return;

		if ( Input.GetKeyDown( KeyCode.UpArrow ) || Input.GetKeyDown( KeyCode.LeftArrow ) )
			Move( -1 );
		else if ( Input.GetKeyDown( KeyCode.DownArrow ) || Input.GetKeyDown( KeyCode.RightArrow ) )
			Move( 1 );
		else if ( ( Input.GetKeyDown( KeyCode.Return ) || Input.GetKeyDown( KeyCode.JoystickButton0 ) ) && currentButton != null )
			ButtonManager.Instance.JulesButtonPressed( new ObserverTouch( currentButton ) );
	}

	/// <summary>
	/// Selects the previous (-1) or next (1) button, stopping at the first and the last.
	/// </summary>
	void Move( int step )
	{
		List<ObserverCollider> buttons = GetButtons();
		if ( buttons.Count == 0 )
			return;

		Select( buttons[Mathf.Clamp( buttons.IndexOf( currentButton ) + step, 0, buttons.Count - 1 )] );
	}

	void Select( ObserverCollider button )
	{
		currentButton = button;
		ButtonManager.Instance.UpdateHighlight( button.GetComponent<Renderer>().bounds );
	}

	List<ObserverCollider> GetButtons()
	{
		List<ObserverCollider> buttons = new List<ObserverCollider>();
		Transform windowTrans = currentWindow.transform;
		for ( int i = 0; i < windowTrans.childCount; i++ )
		{
			Transform child = windowTrans.GetChild( i );
			ObserverCollider button = child.GetComponent<ObserverCollider>();
			if ( button != null && child.gameObject.activeSelf )
				buttons.Add( button );
		}
		return buttons;
	}
}
