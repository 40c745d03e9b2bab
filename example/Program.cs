using System;
using UnityEngine;

/// <summary>
/// The start: the menu loads, then each line of standard input is a command, and the screen is
/// printed after each one. End of input or Application.Quit ends the run.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Host.Start();
        Console.Write(Host.Screen());
        string line;
        while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            if (!Host.Run(line)) Console.WriteLine("? " + line);
            Console.Write(Host.Screen());
        }
    }
}
