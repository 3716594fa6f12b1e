// The start: stands in for the part of Unity's player that this game needs. It builds the scene that Unity would
// load (SceneBuilder), registers it for SceneManager.LoadScene and runs the frame loop, reading the player's mouse
// and keyboard as line commands on standard input (see README.md).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine.Host;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int maxFrames = -1;
            for (int i = 0; i < args.Length; i++)
                if (args[i] == "--frames" && i + 1 < args.Length) maxFrames = int.Parse(args[++i]);
            bool paced = maxFrames < 0;

            SceneBuilder.Start();
            var commands = new Commands(Console.Out);
            var lines = new ConcurrentQueue<string>();
            bool piped = Console.IsInputRedirected;
            if (!piped)
                new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Enqueue(l); }) { IsBackground = true }.Start();

            var clock = Stopwatch.StartNew();
            int frame = 0, holdFrames = 0;
            bool inputDone = false;
            while (!Player.QuitRequested && !commands.QuitRequested && (maxFrames < 0 || frame < maxFrames))
            {
                // Commands are read between frames; "frames N" lets N frames run before the next command is read.
                while (holdFrames == 0 && !commands.QuitRequested)
                {
                    string line = null;
                    if (piped && !inputDone) { line = Console.ReadLine(); if (line == null) inputDone = true; }
                    else if (!piped) lines.TryDequeue(out line);
                    if (line == null) break;
                    holdFrames = commands.Run(line);
                    frame += commands.FramesRun; commands.ResetFramesRun();
                }
                if (commands.QuitRequested) break;
                Player.Frame();
                frame++;
                if (holdFrames > 0) holdFrames--;
                if (paced)
                {
                    double ahead = frame * Player.DeltaTime * 1000 - clock.Elapsed.TotalMilliseconds;
                    if (ahead > 0) Thread.Sleep((int)ahead);
                }
            }
            Player.Quit();
            Console.Out.WriteLine("[host] quit after " + frame + " frames");
            return 0;
        }
    }
}
