using UnityEngine;
using System;

/// <summary>
/// A button's collider. Unity sends OnMouseDown and OnMouseUp to the collider under a finger;
/// while this component is enabled they are passed on as TouchDown and TouchUp.
/// </summary>
public class ObserverCollider : MonoBehaviour
{
	public event Action<ObserverTouch> TouchDown;
	public event Action<ObserverTouch> TouchUp;

	void OnMouseDown()
	{
		if ( enabled && TouchDown != null )
			TouchDown( new ObserverTouch( this ) );
	}

	void OnMouseUp()
	{
		if ( enabled && TouchUp != null )
			TouchUp( new ObserverTouch( this ) );
	}
}
