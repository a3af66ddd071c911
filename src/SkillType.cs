/// <summary>
/// The kind of a skill: SkillDetail.Type. Attack is 1 (the basic attack), Ability is 2, as the
/// literal checks Type == 2 for an ability elsewhere say.
/// </summary>
public enum SkillType
{
    Attack = 1,
    Ability = 2,
}
