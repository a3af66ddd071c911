/// <summary>
/// Prerequisite kinds with values 100 and 200; no member is 0, so a default PrereqType matches
/// neither.
/// </summary>
public enum PrereqType
{
    FinishQuest = 100,
    StageUnlock = 200,
}
