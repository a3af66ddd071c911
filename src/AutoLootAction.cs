/// <summary>
/// Automatic handling choice for looted items, numbered 0 to 2, with None as the default.
/// </summary>
public enum AutoLootAction
{
    None = 0,
    Sell = 1,
    Salvage = 2
}
