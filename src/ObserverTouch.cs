using UnityEngine;

/// <summary>
/// One touch on a button: the collider it landed on.
/// </summary>
public class ObserverTouch
{
	private ObserverCollider touchCollider;

	public ObserverCollider TouchCollider
	{
		get
		{
			return touchCollider;
		}
	}

	public ObserverTouch( ObserverCollider collider )
	{
		touchCollider = collider;
	}
}
