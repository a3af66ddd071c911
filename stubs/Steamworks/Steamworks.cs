// Stand-in for Steamworks.NET (Steamworks): the Steam API surface SteamManager calls, answered by an in-memory
// Steam client (SteamClientState). By default this is a machine without the Steam client: RestartAppIfNecessary
// asks for a relaunch through Steam, Init fails, and every call answers as "not initialised" (false, 0, empty,
// CSteamID.Nil). Only a test's own call to SteamStandIn (SteamStandIn.cs) makes it a signed-in client.
using System;
using System.Collections.Generic;
using System.Text;

namespace Steamworks
{
    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint value) { m_AppId = value; }

        public override string ToString() => m_AppId.ToString();
    }

    public struct CSteamID
    {
        public ulong m_SteamID;

        public static readonly CSteamID Nil = new CSteamID();

        internal CSteamID(ulong id) { m_SteamID = id; }

        public override string ToString() => m_SteamID.ToString();
    }

    public enum EResult
    {
        k_EResultOK = 1
    }

    // Sent after StoreStats has stored the user's stats and achievements.
    public struct UserStatsStored_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public delegate void SteamAPIWarningMessageHook_t(int nSeverity, StringBuilder pchDebugText);

    // A registration for callbacks of type T; SteamAPI.RunCallbacks delivers them to every registration.
    public sealed class Callback<T> where T : struct
    {
        public delegate void DispatchDelegate(T param);

        static readonly List<Callback<T>> s_Registered = new List<Callback<T>>();
        readonly DispatchDelegate m_Func;

        Callback(DispatchDelegate func) { m_Func = func; }

        public static Callback<T> Create(DispatchDelegate func)
        {
            var cb = new Callback<T>(func);
            s_Registered.Add(cb);
            return cb;
        }

        internal static void Dispatch(T data)
        {
            foreach (var cb in s_Registered.ToArray())
            {
                try { cb.m_Func?.Invoke(data); }
                catch (Exception e) { UnityEngine.Debug.LogException(e); }
            }
        }
    }

    // The binary checks Steamworks.NET does before Init: the stand-in is its own "binary", so they pass.
    public static class Packsize
    {
        public static bool Test() => true;
    }

    public static class DllCheck
    {
        public static bool Test() => true;
    }

    public static class SteamAPI
    {
        // True = "quit, Steam relaunches the game": always so without a Steam client that launched it.
        public static bool RestartAppIfNecessary(AppId_t unOwnAppID)
        {
            SteamClientState.AppId = unOwnAppID.m_AppId;
            return !SteamClientState.SignedIn;
        }

        public static bool Init()
        {
            SteamClientState.Initialized = SteamClientState.SignedIn;
            return SteamClientState.Initialized;
        }

        public static void Shutdown()
        {
            SteamClientState.Initialized = false;
            SteamClientState.PendingCallbacks.Clear();
        }

        // Delivers the callbacks queued since the last call.
        public static void RunCallbacks()
        {
            if (!SteamClientState.Initialized) return;
            var pending = SteamClientState.PendingCallbacks.ToArray();
            SteamClientState.PendingCallbacks.Clear();
            foreach (var deliver in pending) deliver();
        }
    }

    public static class SteamClient
    {
        public static void SetWarningMessageHook(SteamAPIWarningMessageHook_t pFunction)
        {
            if (SteamClientState.Initialized) SteamClientState.WarningHook = pFunction;
        }
    }

    public static class SteamApps
    {
        // Owned: the running game itself, or a DLC the account owns.
        public static bool BIsSubscribedApp(AppId_t appID) =>
            SteamClientState.Initialized &&
            (appID.m_AppId == SteamClientState.AppId || SteamClientState.OwnedDlc.Contains(appID.m_AppId));

        public static bool BIsDlcInstalled(AppId_t appID) =>
            SteamClientState.Initialized && SteamClientState.OwnedDlc.Contains(appID.m_AppId);
    }

    public static class SteamUser
    {
        public static bool BLoggedOn() => SteamClientState.Initialized && SteamClientState.SignedIn;

        public static CSteamID GetSteamID() => BLoggedOn() ? new CSteamID(SteamClientState.SteamId) : CSteamID.Nil;
    }

    public static class SteamFriends
    {
        public static string GetPersonaName() => SteamClientState.Initialized ? SteamClientState.PersonaName : "";
    }

    public static class SteamUtils
    {
        public static AppId_t GetAppID() => new AppId_t(SteamClientState.Initialized ? SteamClientState.AppId : 0u);
    }

    // The user's achievements and stats, kept by the stand-in client. Any name counts as one the game defines;
    // a stat keeps the type (int or float) it was first used with.
    public static class SteamUserStats
    {
        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = false;
            if (!SteamClientState.Initialized || string.IsNullOrEmpty(pchName)) return false;
            SteamClientState.KnowAchievement(pchName);
            pbAchieved = SteamClientState.Achieved.Contains(pchName);
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            if (!SteamClientState.Initialized || string.IsNullOrEmpty(pchName)) return false;
            SteamClientState.KnowAchievement(pchName);
            SteamClientState.Achieved.Add(pchName);
            return true;
        }

        public static uint GetNumAchievements() =>
            SteamClientState.Initialized ? (uint)SteamClientState.AchievementNames.Count : 0u;

        public static string GetAchievementName(uint iAchievement) =>
            SteamClientState.Initialized && iAchievement < SteamClientState.AchievementNames.Count
                ? SteamClientState.AchievementNames[(int)iAchievement]
                : "";

        public static bool GetStat(string pchName, out int pData)
        {
            pData = 0;
            if (!SteamClientState.Stat(pchName, false, out var stat)) return false;
            pData = (int)stat.Value;
            return true;
        }

        public static bool GetStat(string pchName, out float pData)
        {
            pData = 0f;
            if (!SteamClientState.Stat(pchName, true, out var stat)) return false;
            pData = (float)stat.Value;
            return true;
        }

        public static bool SetStat(string pchName, int nData)
        {
            if (!SteamClientState.Stat(pchName, false, out var stat)) return false;
            stat.Value = nData;
            return true;
        }

        public static bool SetStat(string pchName, float fData)
        {
            if (!SteamClientState.Stat(pchName, true, out var stat)) return false;
            stat.Value = fData;
            return true;
        }

        // Stores them; UserStatsStored_t follows at the next RunCallbacks.
        public static bool StoreStats()
        {
            if (!SteamClientState.Initialized) return false;
            SteamClientState.StoreCount++;
            var stored = new UserStatsStored_t { m_nGameID = SteamClientState.AppId, m_eResult = EResult.k_EResultOK };
            SteamClientState.PendingCallbacks.Add(() => Callback<UserStatsStored_t>.Dispatch(stored));
            return true;
        }
    }

    // The in-memory Steam client behind the API above.
    internal static class SteamClientState
    {
        internal sealed class StatValue
        {
            internal bool IsFloat;
            internal double Value;
        }

        internal static bool SignedIn;         // a Steam client is running, logged on, and launched this game
        internal static bool Initialized;      // SteamAPI.Init succeeded and Shutdown hasn't been called
        internal static uint AppId;            // the game's app id, as passed to RestartAppIfNecessary
        internal static string PersonaName = "";
        internal static ulong SteamId;
        internal static SteamAPIWarningMessageHook_t WarningHook;
        internal static int StoreCount;
        internal static readonly HashSet<uint> OwnedDlc = new HashSet<uint>();
        internal static readonly List<string> AchievementNames = new List<string>();
        internal static readonly HashSet<string> Achieved = new HashSet<string>();
        internal static readonly Dictionary<string, StatValue> Stats = new Dictionary<string, StatValue>();
        internal static readonly List<Action> PendingCallbacks = new List<Action>();

        internal static void KnowAchievement(string name)
        {
            if (!AchievementNames.Contains(name)) AchievementNames.Add(name);
        }

        // The stat of that name (made on first use); false if not initialised or it has the other type.
        internal static bool Stat(string name, bool isFloat, out StatValue stat)
        {
            stat = null;
            if (!Initialized || string.IsNullOrEmpty(name)) return false;
            if (!Stats.TryGetValue(name, out stat)) Stats[name] = stat = new StatValue { IsFloat = isFloat };
            return stat.IsFloat == isFloat;
        }

        internal static void Reset()
        {
            SignedIn = false;
            Initialized = false;
            AppId = 0;
            PersonaName = "";
            SteamId = 0;
            WarningHook = null;
            StoreCount = 0;
            OwnedDlc.Clear();
            AchievementNames.Clear();
            Achieved.Clear();
            Stats.Clear();
            PendingCallbacks.Clear();
        }
    }
}
