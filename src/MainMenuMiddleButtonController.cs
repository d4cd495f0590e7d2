using UnityEngine;

/// <summary>
/// Shows the main menu's middle buttons of one mode and hides the others. A button may be in
/// several lists.
/// </summary>
public class MainMenuMiddleButtonController : MonoBehaviour
{
	public enum Mode
	{
		shops,
		shopsRate,
		all
	}

	public GameObject[] shopsButtons;
	public GameObject[] shopsRateButtons;
	public GameObject[] allButtons;

	public void SetButtonMode( Mode mode )
	{
		SetActive( shopsButtons, false );
		SetActive( shopsRateButtons, false );
		SetActive( allButtons, false );

		switch ( mode )
		{
			case Mode.shops:
				SetActive( shopsButtons, true );
				break;
			case Mode.shopsRate:
				SetActive( shopsRateButtons, true );
				break;
			case Mode.all:
				SetActive( allButtons, true );
				break;
		}
	}

	void SetActive( GameObject[] objects, bool active )
	{
		for ( int i = 0; i < objects.Length; i++ )
			objects[i].SetActive( active );
	}
}
