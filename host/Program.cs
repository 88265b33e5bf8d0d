// The start: builds the start scene, then runs the frame loop on the player's input lines (standard
// input, or a file named on the command line) until the game quits or the input ends.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        StartScene.Build();
        var player = new PlayerInput(Console.Out);
        player.Run("frames 2");
        string line;
        while (!Application.quitRequested && (line = input.ReadLine()) != null)
        {
            player.Run(line);
        }
        return 0;
    }
}
