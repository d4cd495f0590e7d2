using UnityEngine;

/// <summary>
/// Debug switch of the game. Off in a release build.
/// </summary>
public static class Logger
{
	public static bool DEBUG = false;

	public static void Log( string message )
	{
		if ( DEBUG )
			Debug.Log( message );
	}
}
