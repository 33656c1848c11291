using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// Plays the game as the Unity player would: builds the scene and runs frames, about 60 a
    /// second, carrying out the commands typed on standard input (see README).
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            BlockingCollection<string> lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string l;
                while ((l = Console.ReadLine()) != null)
                    lines.Add(l);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            Stopwatch clock = Stopwatch.StartNew();
            long next = 0;
            Action frame = () =>
            {
                long wait = next - clock.ElapsedMilliseconds;
                if (wait > 0)
                    Thread.Sleep((int)wait);
                next = Math.Max(next, clock.ElapsedMilliseconds) + (long)(Engine.FrameTime * 1000);
                Engine.Step();
            };
            Commands commands = new Commands(frame);
            Scene.Build();
            while (!commands.Quit)
            {
                if (lines.TryTake(out string line))
                    Console.Write(commands.Execute(line));
                else if (lines.IsCompleted)
                    commands.Execute("quit");
                else
                    frame();
            }
        }
    }
}
