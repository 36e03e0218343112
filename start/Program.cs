/*
 * Drives the game from a script read line by line on standard input. Each line becomes a command
 * for the shared Game; frames then run, and after every frame each on-screen text that changed
 * since the previous frame is printed with the time. The dictionary of last-shown texts carries
 * over from frame to frame and from command to command.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Reads the player's input from standard input, a command a line, and prints each on-screen text
/// when it changes.
/// </summary>
public static class Program
{
    private static Game _game;
    private static Dictionary<string, string> _shown = new Dictionary<string, string>();

    public static void Main()
    {
        // Disposing the game stops its update server, whether input runs out or quit is read.
        using (_game = new Game())
        {
            // One frame runs first, so the texts the scene shows at start print before any
            // command.
            Run(1);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line == "" || line.StartsWith("#"))
                    continue;
                List<string> words = new List<string>();
                // A quoted run becomes one word without its quotes, so send "Main Camera" Foo
                // names the object Main Camera; otherwise each run of non-spaces is a word.
                foreach (Match m in Regex.Matches(line, "\"([^\"]*)\"|(\\S+)"))
                    words.Add(m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value);
                if (words[0] == "quit")
                    break;
                // A bad command, a missing word or a failed parse prints the line with the
                // message, and reading goes on.
                try
                {
                    Do(words, line);
                }
                catch (Exception e)
                {
                    Console.WriteLine(line + ": " + e.Message);
                }
            }
            Engine.Quit();
        }
    }

    private static void Do(List<string> words, string line)
    {
        string command = words[0];
        if (command == "wait")
        {
            // Each second is 60 frames: wait 1.5 runs 90 frames, and wait 0.01 rounds to none.
            Run((int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) * 60));
            return;
        }
        // Any other command acts and then runs one frame so its effect shows. type takes the raw
        // rest of the line after its four letters, with quotes and inner spaces kept. send passes
        // its fourth word as an int.
        if (command == "hold")
            _game.Hold(Key(words[1]));
        else if (command == "release")
            _game.Release(Key(words[1]));
        else if (command == "press")
            _game.Press(Key(words[1]));
        else if (command == "type")
            _game.Type(line.Substring(4).Trim());
        else if (command == "join")
            PhotonServer.AddRemotePlayer(words[1]);
        else if (command == "send")
            _game.Send(words[1], words[2], words.Count > 3 ? (object)int.Parse(words[3]) : null);
        else
            throw new ArgumentException("unknown command");
        Run(1);
    }

    private static KeyCode Key(string name)
    {
        // Case is ignored, so space and Space both give KeyCode.Space.
        return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
    }

    private static void Run(int frames)
    {
        for (int i = 0; i < frames; ++i)
        {
            _game.Frames(Game.FrameTime);
            Dictionary<string, string> texts = _game.Texts();
            // A text that was shown and is now gone gets an empty value. It prints once as empty
            // and stays silent while it is gone.
            foreach (string name in new List<string>(_shown.Keys))
            {
                if (!texts.ContainsKey(name))
                    texts[name] = "";
            }
            foreach (KeyValuePair<string, string> text in texts)
            {
                string old;
                _shown.TryGetValue(text.Key, out old);
                // A name not shown before counts as empty, so a new empty text prints nothing.
                if ((old ?? "") != text.Value)
                    Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[t={0:0.00}] {1}: {2}", Time.time, text.Key, text.Value));
            }
            _shown = texts;
        }
    }
}
