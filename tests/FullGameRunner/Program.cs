using System;
using Steamworks;

namespace FullGameRunner
{
    /// <summary>
    /// For the tests of the full game's jobs: the test's own call turns the trial flag off and makes
    /// the Steam stand-in a signed-in client that launched the game ("--dlc ID" also owns that DLC),
    /// then the Player's boot and command loop run as usual.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            GlobalConfig.IsDemo = false;
            SteamStandIn.SignInAndLaunch();
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--dlc")
                {
                    SteamStandIn.OwnDlc(uint.Parse(args[i + 1]));
                }
            }
            Player.Program.Boot();
            Player.Program.Run(Console.In, Console.Out);
            return 0;
        }
    }
}
