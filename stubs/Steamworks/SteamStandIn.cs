// Stand-in for Steamworks.NET: STAND-IN ONLY, FOR TESTS. Not part of Steamworks.NET and never called by the game
// or the Player; no setting, environment variable or start option reaches it. The stand-in Steam client refuses
// by default (no Steam client on this machine); only a test's own call here changes that.
namespace Steamworks
{
    public static class SteamStandIn
    {
        public const ulong StandInSteamId = 76561190000000001UL;

        // A Steam client is running and logged on, and it launched the game: RestartAppIfNecessary answers false
        // and SteamAPI.Init succeeds.
        public static void SignInAndLaunch(string personaName = "StandInPlayer")
        {
            SteamClientState.SignedIn = true;
            SteamClientState.PersonaName = personaName ?? "";
            SteamClientState.SteamId = StandInSteamId;
        }

        // The signed-in account owns (and has installed) the DLC with this app id.
        public static void OwnDlc(uint dlcAppId) => SteamClientState.OwnedDlc.Add(dlcAppId);

        // Back to a machine without the Steam client; achievements, stats and DLC are forgotten.
        public static void Reset() => SteamClientState.Reset();

        // Read-outs of what the game stored, whether or not Steam is initialised at the time.
        public static bool IsAchievementSet(string name) => name != null && SteamClientState.Achieved.Contains(name);

        public static int StoreStatsCount => SteamClientState.StoreCount;
    }
}
