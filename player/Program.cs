// The start of the console port: what the Unity player does for the game's scripts. It registers the
// scenes in build order, loads scene 0 (the splash) - or the scene named by the first argument, as the
// editor plays an open scene (the only way to "bigship" and "inventory") - then reads commands, one a
// line, from standard input.
using System;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        Scenes.RegisterAll();
        if (args.Length > 0) Engine.LoadScene(args[0]);
        else Engine.LoadScene(0);
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0) continue;
            Console.WriteLine("> " + line.Trim());
            Commands.Run(line);
        }
        return 0;
    }
}
