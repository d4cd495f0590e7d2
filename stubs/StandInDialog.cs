// Stand-in for the native dialogs that the plug-ins open (store, video, rate, sign-in, popups, saved games).
// There is no screen: a dialog prints its title, text and choices, and the host's `answer CHOICE`
// hands the user's choice back to the plug-in stand-in that opened it. Dialogs wait in order of opening.
using System;
using System.Collections.Generic;

public static class StandInDialog
{
    class Dialog
    {
        public string title;
        public string text;
        public string[] choices;
        public Action<string> onAnswer;
    }

    static readonly List<Dialog> open = new List<Dialog>();

    public static bool IsOpen { get { return open.Count > 0; } }

    /// <summary>Choices of the dialog that waits for an answer, or none.</summary>
    public static string[] CurrentChoices { get { return open.Count > 0 ? open[0].choices : new string[0]; } }

    public static void Open(string title, string text, string[] choices, Action<string> onAnswer)
    {
        Dialog d = new Dialog { title = title, text = text, choices = choices, onAnswer = onAnswer };
        open.Add(d);
        if (open.Count == 1)
            Print(d);
    }

    /// <summary>Answers the dialog that waits with one of its choices (case ignored). False when there is
    /// no dialog or no such choice.</summary>
    public static bool Answer(string choice)
    {
        if (open.Count == 0)
        {
            Console.WriteLine("[dialog] no dialog is open");
            return false;
        }
        Dialog d = open[0];
        string picked = Array.Find(d.choices, c => string.Equals(c, choice.Trim(), StringComparison.OrdinalIgnoreCase));
        if (picked == null)
        {
            Console.WriteLine("[dialog] no choice \"" + choice + "\"; choices: " + string.Join(" | ", d.choices));
            return false;
        }
        open.RemoveAt(0);
        Console.WriteLine("[dialog] answered: " + picked);
        // A dialog opened by the answer itself prints when it opens; one that waited prints now.
        bool waited = open.Count > 0;
        d.onAnswer(picked);
        if (waited)
            Print(open[0]);
        return true;
    }

    /// <summary>Drops every waiting dialog unanswered (the host does it when the scene is rebuilt from scratch).</summary>
    public static void Clear()
    {
        open.Clear();
    }

    static void Print(Dialog d)
    {
        Console.WriteLine("[dialog] " + d.title + (string.IsNullOrEmpty(d.text) ? "" : ": " + d.text)
            + " [" + string.Join(" | ", d.choices) + "]");
    }
}
