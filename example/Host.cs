using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// The engine's part of the player: it loads scene 0, then plays frames of 0.02 s while it reads
/// commands, one a line, and feeds them to the game as input. What the game and the stand-ins
/// print is the output.
/// </summary>
public static class Host
{
	const string usage = "commands: wait S | tap NAME | jump | drag X1 Y1 X2 Y2 | key NAME | touches N | background S | offline | online | answer CHOICE | screen | quit";

	static bool quit;

	public static void Main( string[] args )
	{
		Start();
		Run( Console.In );
	}

	/// <summary>
	/// A fresh start: everything destroyed, scene 0 built and one frame played.
	/// </summary>
	public static void Start()
	{
		quit = false;
		Engine.Reset();
		Engine.SceneBuilder = n => Scene.Build();
		Scene.Build();
		Engine.Step();
	}

	/// <summary>
	/// Runs the commands of a script, one a line, until one of them ends the game.
	/// </summary>
	public static void Run( string script )
	{
		Run( new StringReader( script ) );
	}

	static void Run( TextReader reader )
	{
		string line;
		while ( ( line = reader.ReadLine() ) != null )
		{
			if ( !Execute( line ) )
				break;
		}
	}

	/// <summary>
	/// Runs one command. False once the game has ended (quit, or the game asked to quit).
	/// </summary>
	public static bool Execute( string line )
	{
		int comment = line.IndexOf( '#' );
		if ( comment >= 0 )
			line = line.Substring( 0, comment );
		line = line.Trim();
		if ( line.Length == 0 )
			return !quit && !Engine.QuitRequested;

		string[] words = line.Split( new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries );
		try
		{
			Command( words, line.Substring( words[0].Length ).Trim() );
		}
		catch ( Exception e ) when ( e is FormatException || e is IndexOutOfRangeException || e is ArgumentException )
		{
			Console.WriteLine( "[host] cannot read \"" + line + "\"; " + usage );
		}
		return !quit && !Engine.QuitRequested;
	}

	static void Command( string[] words, string rest )
	{
		switch ( words[0] )
		{
			case "wait":
				Engine.Run( Number( rest ) );
				break;

			case "tap":
				Tap( rest );
				break;

			case "jump":
				// Below the top tenth of the screen, which the game leaves to the pause button.
				Vector3 point = new Vector3( Screen.width * 0.5f, Screen.height * 0.5f, 0f );
				Input.SetMouse( true, point );
				Engine.Step();
				Input.SetMouse( false, point );
				Engine.Step();
				break;

			case "drag":
				Drag( Number( words[1] ), Number( words[2] ), Number( words[3] ), Number( words[4] ) );
				break;

			case "key":
				KeyCode key = ( KeyCode )Enum.Parse( typeof( KeyCode ), rest, true );
				Input.SetKey( key, true );
				Engine.Step();
				Input.SetKey( key, false );
				Engine.Step();
				break;

			case "touches":
				Input.SetTouchCount( int.Parse( rest, CultureInfo.InvariantCulture ) );
				Engine.Step();
				break;

			case "background":
				Engine.SendApplicationPause( true );
				Engine.AdvanceRealtime( Number( rest ) );
				Engine.SendApplicationPause( false );
				Engine.Step();
				break;

			case "offline":
				Application.internetReachability = NetworkReachability.NotReachable;
				break;

			case "online":
				Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
				break;

			case "answer":
				StandInDialog.Answer( rest );
				break;

			case "screen":
				PrintScreen();
				break;

			case "quit":
				quit = true;
				break;

			default:
				Console.WriteLine( "[host] unknown command \"" + words[0] + "\"; " + usage );
				break;
		}
	}

	/// <summary>
	/// A finger on the named button: Unity sends OnMouseDown, then OnMouseUp, to the collider under
	/// it, a frame apart.
	/// </summary>
	static void Tap( string name )
	{
		GameObject target = GameObject.Find( name );
		if ( target == null )
		{
			Console.WriteLine( "[host] no active object named \"" + name + "\"" );
			return;
		}
		target.SendMessage( "OnMouseDown" );
		Engine.Step();
		target.SendMessage( "OnMouseUp" );
		Engine.Step();
	}

	/// <summary>
	/// A finger held down at (x1, y1), moved to (x2, y2) over ten frames, then lifted.
	/// </summary>
	static void Drag( float x1, float y1, float x2, float y2 )
	{
		const int steps = 10;
		Input.SetMouse( true, new Vector3( x1, y1, 0f ) );
		Engine.Step();
		for ( int i = 1; i <= steps; i++ )
		{
			float t = ( float )i / steps;
			Input.SetMouse( true, new Vector3( x1 + ( x2 - x1 ) * t, y1 + ( y2 - y1 ) * t, 0f ) );
			Engine.Step();
		}
		Input.SetMouse( false, new Vector3( x2, y2, 0f ) );
		Engine.Step();
	}

	/// <summary>
	/// The renderer's part: every text on an active object, with the object's name. An empty text
	/// draws nothing and is left out.
	/// </summary>
	static void PrintScreen()
	{
		foreach ( GameObject go in Engine.GameObjects )
		{
			if ( !go.activeInHierarchy )
				continue;
			exSpriteFont font = go.GetComponent<exSpriteFont>();
			if ( font != null && font.enabled && font.text.Length > 0 )
				Console.WriteLine( go.name + ": " + font.text.Replace( "\n", "\\n" ) );
		}
	}

	static float Number( string text )
	{
		return float.Parse( text, CultureInfo.InvariantCulture );
	}
}
