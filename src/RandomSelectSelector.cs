/*
 * Picks HitTypeValue random targets in range from the enemy or own team, and repeats fighters only
 * when there are too few.
 */
using System.Collections.Generic;
using cfg;
using System.Linq; // 引入LINQ方便后续列表操作

/// <summary>
/// 随机目标选择器
/// 随机在 HitTypeRange(攻击判定范围) 选择 HitTypeValue 个目标
/// 若范围内总人数不够，不足以选择的部分会随机重复选取
/// </summary>
public class RandomSelectSelector : ITargetSelector
{
    public List<FighterEntity> Select(FighterEntity caster, cfg.Fighter.SkillDetail detail)
    {
        List<FighterEntity> selectTargets = detail.SkillTarget == 1 ? CombatManager.Instance.GetEnemiesInRange(caster, detail.HitTypeRange + GlobalConfig.AttackRangeBuffer, 99) : CombatManager.Instance.GetAlliesInRange(caster, detail.HitTypeRange + GlobalConfig.AttackRangeBuffer, 0);
        if (selectTargets.Count == 0)
        {
            return new List<FighterEntity>();
        }

        int hitCount = (int)detail.HitTypeValue;
        List<FighterEntity> selectedTargets = new List<FighterEntity>();

        if (hitCount <= selectTargets.Count)
        {
            // With enough candidates, the list is shuffled and the first hitCount are taken, so no
            // fighter repeats.
            selectedTargets = selectTargets.OrderBy(_ => UnityEngine.Random.value).Take(hitCount).ToList();
        }
        else
        {
            // target数量不足，重选
            List<FighterEntity> shuffledList = selectTargets.OrderBy(_ => UnityEngine.Random.value).ToList();
            // Each candidate appears once, then the shortfall is filled with picks that may
            // repeat: 2 in range with HitTypeValue 5 gives both plus 3 random extras.
            selectedTargets.AddRange(shuffledList);

            int extraCount = hitCount - selectTargets.Count;
            for (int i = 0; i < extraCount; i++)
            {
                selectedTargets.Add(selectTargets[UnityEngine.Random.Range(0, selectTargets.Count)]);
            }
        }

        return selectedTargets;
    }
}
