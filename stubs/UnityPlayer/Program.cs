// Stand-in for the Unity player: starts the game's scripts and runs frames, fed by typed commands.
using System;
using System.IO;

namespace UnityPlayer
{
    /// <summary>
    /// Unlike Unity's player, which runs frames on its own, this one runs them only as the commands
    /// from the file or standard input ask, and stops when they end or the game quits.
    /// </summary>
    public static class Program
    {
        // [--data DIR] [--scenes DIR] [--host NAME=URL]... [--user NAME] [--zone NAME] [commandfile]; JETS_HOSTS="a=url;b=url" adds hosts.
        public static int Main(string[] args)
        {
            var options = new PlayerOptions();
            foreach (string pair in (Environment.GetEnvironmentVariable("JETS_HOSTS") ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries))
                AddHost(options, pair);
            string file = null;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--data": options.DataPath = args[++i]; break;
                    case "--scenes": options.ScenesPath = args[++i]; break;
                    case "--host": AddHost(options, args[++i]); break;
                    case "--user": options.User = args[++i]; break;
                    case "--zone": options.Zone = args[++i]; break;
                    default: file = args[i]; break;
                }
            }
            TextReader input = file == null ? Console.In : new StreamReader(file);
            using (var player = new Player(options))
            {
                player.Start();
                string line;
                while (!player.HasQuit && (line = input.ReadLine()) != null)
                {
                    if (line.Trim().Length > 0)
                        Console.WriteLine("> " + line);
                    player.Execute(line);
                }
            }
            return 0;
        }

        private static void AddHost(PlayerOptions options, string pair)
        {
            int at = pair.IndexOf('=');
            options.Hosts[pair.Substring(0, at).Trim()] = pair.Substring(at + 1).Trim();
        }
    }
}
