// The host's settings: data root, server port and folder, StreamingAssets folder (command line or HOST_* environment).
using System;
using System.IO;

namespace Host
{
    /// <summary>
    /// The field initializers read HOST_DATA and HOST_PORT (defaults "data" and 8765) and
    /// HOST_SERVER and HOST_STREAMING (null when unset); Parse then overrides them.
    /// </summary>
    public class HostOptions
    {
        public string DataRoot = Env("HOST_DATA", "data");
        public int Port = int.Parse(Env("HOST_PORT", "8765"));
        public string ServerRoot = Environment.GetEnvironmentVariable("HOST_SERVER");
        public string StreamingAssets = Environment.GetEnvironmentVariable("HOST_STREAMING");
        public bool ExitOnEof = true;

        static string Env(string name, string fallback) => Environment.GetEnvironmentVariable(name) ?? fallback;

        public static HostOptions Parse(string[] args)
        {
            var o = new HostOptions();
            // Arguments are read as flag/value pairs. An unknown flag skips its value, and a last
            // flag with no value is ignored.
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--data": o.DataRoot = args[i + 1]; break;
                    case "--port": o.Port = int.Parse(args[i + 1]); break;
                    case "--server": o.ServerRoot = args[i + 1]; break;
                    case "--streaming": o.StreamingAssets = args[i + 1]; break;
                    // Only "--stay 1" keeps the loop running after stdin ends.
                    case "--stay": o.ExitOnEof = args[i + 1] != "1"; break;
                }
            }
            // This is resolved after all flags, so "--data x" without "--server" gives "x/server".
            o.ServerRoot = o.ServerRoot ?? Path.Combine(o.DataRoot, "server");
            return o;
        }
    }
}
