// The program's start: sets the data root, starts the server stand-in, loads the first scene and runs
// the player loop, reading typed commands on stdin that stand in for touch and native input.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var options = HostOptions.Parse(args);
            AppHost.Start(options);
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string l;
                while ((l = Console.In.ReadLine()) != null) lines.Add(l);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();
            int wait = 0;
            while (!EngineLoop.QuitRequested)
            {
                if (wait == 0 && lines.TryTake(out var line))
                {
                    if (!AppHost.Command(line, Console.Out, out wait)) break;
                }
                else if (wait == 0 && lines.IsCompleted && options.ExitOnEof) break;
                EngineLoop.RunFrame();
                if (wait > 0) wait--;
                Thread.Sleep((int)(EngineLoop.FrameTime * 1000));
            }
            AppHost.Stop();
            return 0;
        }
    }
}
