using UnityEngine;
using System.Collections;

/// <summary>
/// Small helpers shared by the game's scripts.
/// </summary>
public static class GalmeLorLibrary
{
	/// <summary>
	/// Logs only in the editor.
	/// </summary>
	public static void EditorLog( string message )
	{
		if ( Application.isEditor )
			Debug.Log( message );
	}

	/// <summary>
	/// Logs a warning; with editorOnly set, only in the editor.
	/// </summary>
	public static void LogW( string message, bool editorOnly )
	{
		if ( !editorOnly || Application.isEditor )
			Debug.LogWarning( message );
	}

	/// <summary>
	/// A wait for the owner to yield on that counts real seconds, so it ignores Time.timeScale.
	/// </summary>
	public static Coroutine WaitForRealSeconds( MonoBehaviour owner, float seconds )
	{
		return owner.StartCoroutine( WaitForRealSecondsIEnumerator( seconds ) );
	}

	static IEnumerator WaitForRealSecondsIEnumerator( float seconds )
	{
		float endRealTime = Time.realtimeSinceStartup + seconds;

		while ( endRealTime > Time.realtimeSinceStartup )
		{
			yield return null;
		}
	}
}
