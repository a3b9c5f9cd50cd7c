// Test helper: boots the program in-process through the host's own start, with a copy of the shipped
// StreamingAssets pointed at a free loopback port, and runs the player loop with a little real time.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace App.Tests
{
    public static class TestApp
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "apptests-" + Environment.ProcessId);
        public static string Repo => FindRepo(Source());
        static string Source([System.Runtime.CompilerServices.CallerFilePath] string file = "") => Path.GetDirectoryName(file);
        public static int Port;
        public static string Streaming => Path.Combine(Root, "streaming");
        public static string ServerRoot => Path.Combine(Root, "server");

        static string FindRepo(string dir) =>
            Directory.Exists(Path.Combine(dir, "Assets", "StreamingAssets")) ? dir : FindRepo(Path.GetDirectoryName(dir));

        // Clears the data root (or, not clean, restarts on the same data and port), copies the shipped
        // StreamingAssets (edited by the test), starts the host.
        public static void Boot(Action<string> editStreaming = null, bool clean = true)
        {
            Stop();
            if (clean && Directory.Exists(Root)) Directory.Delete(Root, true);
            Directory.CreateDirectory(Streaming);
            if (clean || Port == 0) Port = FreePort();
            foreach (var f in Directory.GetFiles(Path.Combine(Repo, "Assets", "StreamingAssets")))
                File.WriteAllText(Path.Combine(Streaming, Path.GetFileName(f)),
                    File.ReadAllText(f).Replace("127.0.0.1:8765", "127.0.0.1:" + Port));
            editStreaming?.Invoke(Streaming);
            AppHost.Start(new HostOptions { DataRoot = Path.Combine(Root, "data"), Port = Port, ServerRoot = ServerRoot, StreamingAssets = Streaming });
        }

        public static void Stop()
        {
            AppHost.Stop();
            EngineLoop.Reset();
            var unused = ObdaZa.InstanceManager.Instance;
            ObdaZa.InstanceManager.Exit();
            // A restart is a new process on the device: the message managers, the main-thread queue and the unzip queue start empty.
            ((System.Collections.IList)typeof(ObdaZa.ThreadsHelper).GetField("queue", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            typeof(ObdaZa.ZIPManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            foreach (var t in typeof(ObdaZa.UIManager).Assembly.GetTypes())
                for (var b = t.BaseType; b != null; b = b.BaseType)
                    if (b.IsGenericType && b.GetGenericTypeDefinition() == typeof(ObdaZa.Singleton<>) && !b.ContainsGenericParameters)
                        b.GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                    else if (b.IsGenericType && b.GetGenericTypeDefinition() == typeof(ObdaZa.SingletonMonoBehaviour<>) && !b.ContainsGenericParameters)
                        b.GetField("_applicationIsQuitting", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        }

        public static bool RunUntil(Func<bool> cond, int maxFrames = 600)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (cond()) return true;
                EngineLoop.RunFrame();
                Thread.Sleep(2);
            }
            return cond();
        }

        public static void Frames(int n) => RunUntil(() => false, n);

        // Edits the copied extconfig.json before the boot reads it.
        public static Action<string> ExtConfig(string from, string to) => dir =>
        {
            string f = Path.Combine(dir, "extconfig.json");
            File.WriteAllText(f, File.ReadAllText(f).Replace(from, to));
        };

        // Types one command into the host, as on its stdin; returns what it printed.
        public static string Command(string line)
        {
            var output = new StringWriter();
            AppHost.Command(line, output, out _);
            return output.ToString();
        }

        // A command that must run without the host printing an error.
        public static void Run(string line) => Assert.Equal("", Command(line));

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int p = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return p;
        }
    }
}
