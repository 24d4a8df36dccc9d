// Stand-in for the game's server: `JetsBackend [--port N] [--data DIR]` serves the backend calls on http://127.0.0.1:N/ until it is stopped.
using System;
using System.IO;
using System.Threading;

namespace JetsBackend
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = 5080;
            string dataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".jets-backend");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port")
                    port = int.Parse(args[i + 1]);
                else if (args[i] == "--data")
                    dataFolder = args[i + 1];
                else
                    throw new ArgumentException("unknown option " + args[i] + "; options: --port N, --data DIR");
            }

            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => stop.Set();
            using (BackendServer server = new BackendServer(port, dataFolder, GlobalGameplaySettings.GetXML))
            {
                server.Start();
                Console.WriteLine("JetsBackend listening on " + server.Url + ", data in " + dataFolder);
                stop.WaitOne();
            }
        }
    }
}
