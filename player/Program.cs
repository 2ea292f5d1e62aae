/*
 * The start: does the engine's part. Registers the game scene as scene 0, loads it, then reads
 * commands from standard input, one a line, and runs them (see Commands). Log lines go to
 * standard error.
 */
using System;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Host.LogWritten = line => Console.Error.WriteLine(line);
            Host.RegisterScene("Game", GameScene.Build);
            Host.LoadScene(0);

            var commands = new Commands(Console.Out);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                commands.Run(line);
            }
            Host.Quit();
        }
    }
}
