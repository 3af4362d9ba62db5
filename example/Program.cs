// The host: stands in for the Unity player. It registers the five scenes, loads Title and plays the
// commands read from standard input, one a line: click NAME, hover NAME, leave, wait SECONDS, look.
// It ends at the end of input or when the game calls Application.Quit.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        Engine.Load("Title");
        // The first frame is shown before the player can click, so every Start has run.
        Engine.Frame();
        string line;
        while (!Application.isQuitting && (line = Console.ReadLine()) != null)
            Run(line);
    }

    public static void Run(string line)
    {
        line = line.Trim();
        int space = line.IndexOf(' ');
        string verb = space < 0 ? line : line.Substring(0, space);
        string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
        switch (verb)
        {
            case "":
                break;
            case "click":
                Engine.Click(rest);
                break;
            case "hover":
                Engine.Hover(rest);
                break;
            case "leave":
                Engine.Leave();
                break;
            case "wait":
                if (float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                    Engine.Wait(seconds);
                else
                    Engine.Report("wait takes seconds, e.g. wait 2.5");
                break;
            case "look":
                Console.Write(Engine.Look());
                break;
            default:
                Engine.Report("unknown command '" + verb + "': click NAME, hover NAME, leave, wait SECONDS, look");
                break;
        }
    }
}
