using UnityEngine;
using System;

/// <summary>
/// The bird shop's pages, side by side in content, pageWidth apart; page 0 is where content
/// starts. While enabled, a horizontal mouse drag moves content (one screen width drags one page)
/// and the release snaps it to the nearest page.
/// </summary>
public class Scroller : MonoBehaviour
{
	public Transform content;
	public int pageCount = 6;
	public float pageWidth = 20f;
	public float snapSpeed = 10f;
	/// <summary>
	/// Screen pixels a finger must move before the press counts as a drag.
	/// </summary>
	public float dragThreshold = 10f;

	/// <summary>
	/// Raised on each frame a drag moves the content.
	/// </summary>
	public Action OnScrollerMoved;

	private int currentPage = 0;
	private float startX;
	private float targetX;
	private bool dragging = false;
	private bool moved = false;
	private float dragStartMouseX;
	private float dragStartContentX;

	void Awake()
	{
		startX = content.localPosition.x;
		targetX = startX;
	}

	/// <summary>
	/// Jumps to the page at once.
	/// </summary>
	public void SetSliderPos( int pos )
	{
		dragging = false;
		currentPage = ClampPage( pos );
		targetX = PageX( currentPage );
		SetContentX( targetX );
	}

	public void ScrollLeft()
	{
		currentPage = ClampPage( currentPage - 1 );
		targetX = PageX( currentPage );
	}

	public void ScrollRight()
	{
		currentPage = ClampPage( currentPage + 1 );
		targetX = PageX( currentPage );
	}

	void Update()
	{
		if ( Input.GetMouseButtonDown( 0 ) )
		{
			dragging = true;
			moved = false;
			dragStartMouseX = Input.mousePosition.x;
			dragStartContentX = content.localPosition.x;
		}
		else if ( dragging && Input.GetMouseButton( 0 ) )
		{
			float deltaPixels = Input.mousePosition.x - dragStartMouseX;
			if ( !moved && Mathf.Abs( deltaPixels ) > dragThreshold )
				moved = true;

			if ( moved )
			{
				SetContentX( dragStartContentX + deltaPixels / Screen.width * pageWidth );
				if ( OnScrollerMoved != null )
					OnScrollerMoved();
			}
		}
		else if ( dragging )
		{
			// Released: snap to the nearest page.
			dragging = false;
			if ( moved )
			{
				currentPage = ClampPage( Mathf.RoundToInt( ( startX - content.localPosition.x ) / pageWidth ) );
				targetX = PageX( currentPage );
			}
		}

		if ( !dragging && content.localPosition.x != targetX )
		{
			float x = Mathf.Lerp( content.localPosition.x, targetX, Mathf.Clamp01( snapSpeed * Time.deltaTime ) );
			if ( Mathf.Abs( targetX - x ) < 0.01f )
				x = targetX;
			SetContentX( x );
		}
	}

	int ClampPage( int page )
	{
		return Mathf.Clamp( page, 0, pageCount - 1 );
	}

	float PageX( int page )
	{
		return startX - page * pageWidth;
	}

	void SetContentX( float x )
	{
		Vector3 pos = content.localPosition;
		pos.x = x;
		content.localPosition = pos;
	}
}
