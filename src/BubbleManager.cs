using UnityEngine;

/// <summary>
/// The bubbles a bird gives off as it jumps, in the bird's colour and bubble type, taken in turn
/// from a small pool; and one bubble that follows the ghost during a duel.
/// </summary>
public class BubbleManager : MonoBehaviour
{
	public enum BubbleType
	{
		round,
		star
	}

	private static BubbleManager instance;

	public static BubbleManager Instance
	{
		get
		{
			return instance;
		}
	}

	public Bubble[] bubbles;
	public Bubble ghostBubble;

	private Transform target;
	private Color color;
	private BubbleType type;
	private bool attached;
	private int nextBubble = 0;

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Sets the bird whose bubbles are given off next, and hides the bubbles still shown. With
	/// attached set, each bubble stays on the bird instead of rising from where it was given off.
	/// </summary>
	public void InitBubbles( Transform target, Color color, BubbleType type, bool attached )
	{
		this.target = target;
		this.color = color;
		this.type = type;
		this.attached = attached;
		nextBubble = 0;

		for ( int i = 0; i < bubbles.Length; i++ )
			bubbles[i].Hide();
	}

	/// <summary>
	/// Gives off the next bubble of the pool at the bird. attached as in InitBubbles.
	/// </summary>
	public void ShowBubbles( bool attached )
	{
		bubbles[nextBubble].Show( target.position, color, type, attached ? target : null );
		nextBubble = ( nextBubble + 1 ) % bubbles.Length;
	}

	public void EnableGhostBubble( Transform target, Color color, BubbleType type )
	{
		ghostBubble.Show( target.position, color, type, target );
	}

	public void DisableGhostBubble()
	{
		ghostBubble.Hide();
	}
}
