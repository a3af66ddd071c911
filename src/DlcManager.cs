/*
 * Caches DLC ownership for the session: once a Steam check returns true, a latch keeps the answer
 * true until Reset, while demo builds always report no DLC. The properties query Steam only until
 * their latch is set, and TryLatchAll queries both DLCs at once.
 */
using UnityEngine;

public static class DlcManager
{
    /// <summary>
    /// 当前会话内是否锁存拥有：新手包 DLC（一次为 true 则本局强制有效）。
    /// Steam 曾返回 true 后若短暂变为 false，仍为 TRUE，避免界面/逻辑闪回 Demo。
    /// </summary>
    public static bool BeginerPackLatched { get; private set; }

    /// <summary>
    /// 当前会话内是否锁存拥有：支持 DLC；语义同 <see cref="BeginerPackLatched"/>。
    /// </summary>
    public static bool SupportPackLatched { get; private set; }

    /// <summary>
    /// The demo check wins over the latch, then the latch, then Steam. An uninitialised Steam or a
    /// false answer returns false without latching, so the next read asks Steam again.
    /// </summary>
    public static bool HasBeginerPack
    {
        get
        {
            if (GlobalConfig.IsDemo)
                return false;
            if (BeginerPackLatched)
                return true;
            if (!SteamManager.Initialized)
                return false;
            if (SteamManager.HasBeginnerPackDlc())
            {
                BeginerPackLatched = true;
                Debug.Log("[DlcManager] HasBeginerPack latched = true");
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Same order of checks as HasBeginerPack, applied to the support DLC.
    /// </summary>
    public static bool HasSupportPack
    {
        get
        {
            if (GlobalConfig.IsDemo)
                return false;
            if (SupportPackLatched)
                return true;
            if (!SteamManager.Initialized)
                return false;
            if (SteamManager.HasSupportPackDlc())
            {
                SupportPackLatched = true;
                Debug.Log("[DlcManager] HasSupportPack latched = true");
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// 进游戏后立刻调用一次，尽早锁存。
    /// </summary>
    public static void TryLatchAll()
    {
        if (GlobalConfig.IsDemo)
            return;
        if (!SteamManager.Initialized)
            return;
        // The latch is checked first, so Steam is asked only about DLCs not yet latched.
        if (!BeginerPackLatched && SteamManager.HasBeginnerPackDlc())
        {
            BeginerPackLatched = true;
            Debug.Log("[DlcManager] TryLatchAll: BeginerPack = true");
        }

        if (!SupportPackLatched && SteamManager.HasSupportPackDlc())
        {
            SupportPackLatched = true;
            Debug.Log("[DlcManager] TryLatchAll: SupportPack = true");
        }
    }

    /// <summary>
    /// 清除锁存状态，需要从「未拥有」重新计算时使用。
    /// </summary>
    public static void Reset()
    {
        BeginerPackLatched = false;
        SupportPackLatched = false;
    }
}
