using System;
using UnityEngine;

/// <summary>
/// The start: builds what the game's scene holds, then runs frames from the commands typed on
/// standard input (see README), until the input ends or the game quits.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Scene.Build();
        Commands.RunAll(Console.In);
    }
}
