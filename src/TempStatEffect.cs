using cfg.Fighter;

/// <summary>
/// A timed stat modifier on a fighter, keyed by (source passive id, stat) in
/// FighterEntity._tempStatEffects. A class, so an entry changes in place while the dictionary is
/// walked.
/// </summary>
public class TempStatEffect
{
    public int SourcePassiveId;
    public StatisticType StatType;
    public float Value;
    public float TotalDuration;
    public float RemainingTime;
    public bool CanRefreshTime;
    public bool CanStackValue;
}
