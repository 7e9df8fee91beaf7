using System;
using UnityEngine;

/// <summary>
/// The start: loads the Menu scene and plays the commands read from standard input until the
/// input ends or the game quits.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Player.Start();
        string line;
        while (!Host.quitRequested && (line = Console.ReadLine()) != null) Player.Run(line);
    }
}
