/*
 * None is 0, so a default SkillTarget equals None.
 */
namespace cfg.Skill
{
    public enum SkillTarget
    {
        None = 0,

        Enemy = 1,

        Allies = 2,

        Self = 3,
    }

}
