/*
 * Selection modes run from 0 to 13 with no gaps; None is 0, so a default PassiveTargetSelect
 * equals None.
 */
namespace cfg.Passive
{
    public enum PassiveTargetSelect
    {
        None = 0,

        Self = 1,

        Target = 2,

        SelfNearestTarget = 3,

        SelfRangeTargets = 4,

        TargetRangeTargets = 5,

        // 20240906-以下从6开始

        AllCharacters = 6,

        AllAllies = 7,

        AllEnemies = 8,

        LowestHPAlly = 9,

        RandomEnemies = 10,

        SelfRangeAllies = 11,

        RandomAllies = 12,

        /// <summary>
        /// 随机从全局总共random个角色中随机抽目标
        /// </summary>
        RandomCharacters = 13,
    }

}
