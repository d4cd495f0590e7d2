using UnityEngine;

/// <summary>
/// The controller navigation's highlight: one object laid over the selected button.
/// </summary>
public class HighlightController : MonoBehaviour
{
	public GameObject highlight;

	public void UpdateHighlight( Bounds bounds )
	{
		Vector3 size = bounds.size;
		size.z = 1f;

		highlight.SetActive( true );
		highlight.transform.position = bounds.center;
		highlight.transform.localScale = size;
	}

	public void DisableHighlight()
	{
		highlight.SetActive( false );
	}
}
