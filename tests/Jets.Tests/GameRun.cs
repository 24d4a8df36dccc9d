using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using JetsBackend;
using UnityPlayer;
using Xunit;

namespace Jets.Tests
{
    /// <summary>
    /// The game from its start against the server stand-in, started in this process on a free port that the game's backend
    /// host is mapped to; the player's and the server's data, and the scenes a test writes, in a folder of the run's own.
    /// </summary>
    public sealed class GameRun : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "jets-" + Guid.NewGuid().ToString("N"));
        public readonly StringWriter Output = new StringWriter();
        public readonly int Port;
        public BackendServer Server;
        public Player Player;

        public GameRun()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            StartServer();
        }

        public void StartServer()
        {
            Server = new BackendServer(Port, Path.Combine(Dir, "backend"), GlobalGameplaySettings.GetXML);
            Server.Start();
        }

        // The player from the game's start, a launch of the app: the statics its process starts with are set back (once a
        // launch the rate prompt counts and the flights load; notifications are on until the settings say otherwise). User
        // and zone are the sign-in and Indoors stand-ins'.
        public Player Start(string user = null, string zone = null)
        {
            LocalNotificationHelper.NotificationsEnabled = true;
            typeof(RateThisAppGuiState).GetField("sessionLocked", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            typeof(FlightFlowHandler).GetField("hasLoadedFlightData", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            Player = new Player(new PlayerOptions { DataPath = Path.Combine(Dir, "data"), ScenesPath = Path.Combine(Dir, "scenes"), Hosts = { ["jetsbe.example"] = "http://127.0.0.1:" + Port },
                User = user, Zone = zone, Output = Output });
            Player.Start();
            return Player;
        }

        // Started, then from the login screen into the main menu.
        public Player StartAtMainMenu(string user = null, string zone = null)
        {
            Start(user, zone);
            Player.Execute("wait 5");
            return EnterMainMenu(user != null);
        }

        // From the login screen into the main menu: as a guest, or signed in with a provider.
        public Player EnterMainMenu(bool signIn = false)
        {
            Assert.Contains("r_UIRoot/LoginState/r_ConnectBtns/r_BtnGuest [Button]", Screen());
            Player.Execute(signIn ? "click r_BtnLogin" : "click r_BtnGuest");
            Player.Execute("wait 3");
            Assert.Contains("r_UIRoot/MainMenuState/r_MainTopContainer", Screen());
            return Player;
        }

        // The commands in turn; what they printed.
        public string Run(params string[] lines)
        {
            string printed = "";
            foreach (string line in lines)
                printed += Player.Execute(line);
            return printed;
        }

        public string Screen()
        {
            return Player.Execute("screen");
        }

        public static T Find<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        public void Dispose()
        {
            if (Player != null)
                Player.Dispose();
            Server.Dispose();
            Directory.Delete(Dir, true);
        }
    }
}
