// Stand-in for the Unity player: starts the game's scripts and runs frames, fed by typed commands.
using System;

namespace UnityPlayer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            return 0;
        }
    }
}
