using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the game as the example does: a fresh persistent data folder, scene 0 built by the host,
/// commands fed one a line; returns what the game and the stand-ins printed.
/// </summary>
static class Session
{
    public static string DataPath;

    /// <summary>A first start on a fresh install, then the commands.</summary>
    public static string Start(string script = "wait 5")
    {
        DataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
        return Restart(script);
    }

    /// <summary>The app started again on the same data, then the commands.</summary>
    public static string Restart(string script = "wait 5")
    {
        return Capture(() => { Host.Start(); Host.Run(script); });
    }

    /// <summary>More commands in the running game.</summary>
    public static string Play(string script)
    {
        return Capture(() => Host.Run(script));
    }

    /// <summary>What the game and the stand-ins print while the action runs.</summary>
    public static string Capture(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    /// <summary>Fails on any error or exception the run logged.</summary>
    public static void NoErrors(string output)
    {
        Assert.DoesNotContain("[Error]", output);
        Assert.DoesNotContain("Exception", output);
    }
}
