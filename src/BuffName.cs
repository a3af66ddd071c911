/// <summary>
/// Ids of buffs the code names: keys of the fighter_buff table.
/// </summary>
public enum BuffName
{
    Stun = 6,
    Vulnerable = 36,
    Qh_Mark = 60,
}
