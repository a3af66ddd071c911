/*
 * Two kinds, 1 and 2, with no zero member, so a default value matches neither.
 */
namespace cfg.Item
{
    public enum CurrencyType
    {
        GoldCur = 1,

        ExpCur = 2,
    }

}
