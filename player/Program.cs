// The start of the console port: what the Unity player does for the game's scripts. It registers the
// scenes in build order, loads scene 0 (the splash) and then reads commands, one a line, from standard input.
using System;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        Scenes.RegisterAll();
        Engine.LoadScene(0);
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
