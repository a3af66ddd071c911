/// <summary>
/// BattleReward.Mode values: PanelBattle shows an equipment's level before and after for mode 1.
/// </summary>
public static class BATTLE_REWARD_DISPLAY_MODE
{
    public const int SingleUpgrade = 1;
}
