/// <summary>
/// A default StageInfo has Progress 0, which is the not-open value, and a null DisplayText.
/// </summary>
public struct StageInfo
{
    public int Chapter;

    /// <summary>
    /// progress of this stage, Not-open:0f Done:1f, Ongoing:mobs defeated
    /// </summary>
    public float Progress;
    public int Status;
    public int MaxTeam;
    public int LeftTeamNum;
    public int RightTeamNum;
    public string DisplayText;
    public bool ShowBossIcon;
    public long NeededFollower;
    public int OwnTeamId;
    public int ShowTeamIndex;

    public StageManagerType StageType;
    public int Area;
    public int Section;
}
