/*
 * Each input line is split into at most three words and handed to run, which maps the first word
 * onto one Host call. Most commands also advance one frame so their effect shows. A malformed or
 * unknown command prints a question mark, the line and the help text, and the loop keeps reading.
 * The loop ends on "quit", at the end of input, or once the game has quit.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

// The start: builds the Gameplay scene, then plays host events read from standard input, one a line, and prints
// the log, the chat that the game sends, and the screen on request.
public static class Program
{
    private const string Help =
        "frames N | seconds S | press KEY | hold KEY | release KEY | mouse X Y [SCROLL] | click BUTTON[#N] | type FIELD TEXT |\n" +
        "slide SLIDER VALUE | touch OBJECT OTHER | anim OBJECT FUNCTION | chat VIEWER TEXT | join VIEWER | emote WORD ID |\n" +
        "screen | quit";

    public static void Main(string[] args)
    {
        Host.Logged += Console.WriteLine;
        // LocalApplicationData is created if missing; Host.Start then creates the game's own
        // subfolder inside it.
        string saveFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "CloneDroneArena");
        Host.Start(saveFolder);
        Console.WriteLine("Save data: " + saveFolder + "\n" + Help);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // The three-way split keeps spaces in the last word, so "chat bob hello there" gives
            // "chat", "bob" and "hello there".
            string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            if (words[0] == "quit")
            {
                break;
            }
            // A missing word, an unparsable number, an unknown key name (ArgumentException from
            // Enum.Parse), an unknown command, or an object name that Find cannot resolve all end
            // in the help text instead of ending the program.
            try
            {
                run(words);
            }
            catch (Exception e) when (e is NullReferenceException || e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                Console.WriteLine("? " + line + "\n" + Help);
            }
            // This is checked after every command, so a quit triggered by the game ends input
            // reading.
            if (Application.HasQuit)
            {
                break;
            }
        }
    }

    private static void run(string[] words)
    {
        switch (words[0])
        {
            case "frames": Host.Frames(int.Parse(words[1])); break;
            case "seconds": Host.Seconds(number(words[1])); break;
            case "press": Host.Press(key(words[1])); break;
            case "hold": Host.Hold(key(words[1])); break;
            case "release": Host.Release(key(words[1])); break;
            case "mouse":
                // Because of the three-way split, words[2] may hold "Y SCROLL" together. "mouse 1
                // 2 0.5" gives axes 1, 2 and 0.5. A bare "mouse 1" becomes "1 0", so Y is 0.
                string[] axes = (words[1] + " " + (words.Length > 2 ? words[2] : "0")).Split(' ');
                Host.Mouse(number(axes[0]), number(axes[1]), axes.Length > 2 ? number(axes[2]) : 0f);
                // Mouse axes last for the next frame only, so a frame is run here.
                Host.Frames(1);
                break;
            case "click": Host.Click(words[1]); Host.Frames(1); break;
            case "type": Host.Type(words[1], words.Length > 2 ? words[2] : ""); break;
            case "slide": Host.Slide(words[1], number(words[2])); Host.Frames(1); break;
            case "touch": Host.Touch(words[1], words[2]); Host.Frames(1); break;
            case "anim": Host.Animation(words[1], words[2]); Host.Frames(1); break;
            case "chat": Host.Chat(words[1], words[2]); Host.Frames(1); break;
            case "join": Host.Join(words[1]); Host.Frames(1); break;
            // Emote and type only set state and run no frame.
            case "emote": Host.Emote(words[1], int.Parse(words[2])); break;
            case "screen": Console.WriteLine(Host.Screen()); break;
            default: throw new FormatException();
        }
    }

    private static KeyCode key(string name)
    {
        // Matching ignores case, so "space" gives KeyCode.Space.
        return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
    }

    private static float number(string text)
    {
        // With the invariant culture, "0.5" parses the same under any system locale.
        return float.Parse(text, CultureInfo.InvariantCulture);
    }
}
