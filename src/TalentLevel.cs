/// <summary>
/// Talent grade, ordered F = 0 to S = 6: the code compares grades with &lt;/&gt;, wraps with % 7 and
/// packs a grade in 3 bits. ToString() is the key into GlobalConfig.GradeColorMap.
/// </summary>
public enum TalentLevel
{
    F = 0,
    E = 1,
    D = 2,
    C = 3,
    B = 4,
    A = 5,
    S = 6,
}
