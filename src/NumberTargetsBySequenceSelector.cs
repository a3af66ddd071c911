/*
 * Gathers candidates in range from the enemy or own team and orders them by the rule in
 * TargetSequence[0], optionally reversing that order. It then returns the first HitTypeValue of
 * them. Skill 4042 also rotates through fighters not yet marked as sniped.
 */
using System.Collections.Generic;
using System.Linq;
using cfg;
using UnityEngine;

public class NumberTargetsBySequenceSelector : ITargetSelector
{
    public List<FighterEntity> Select(FighterEntity caster, cfg.Fighter.SkillDetail detail)
    {
        List<FighterEntity> selectedTargets = new List<FighterEntity>();

        // 检测目标队伍及获取 (1: 敌方, 0: 队友)
        if (detail.SkillTarget == 1)
        {
            selectedTargets = CombatManager.Instance.GetEnemiesInRange(caster, detail.HitTypeRange + GlobalConfig.AttackRangeBuffer, 99);//对面全部
        }
        else
        {
            selectedTargets = CombatManager.Instance.GetAlliesInRange(caster, detail.HitTypeRange + GlobalConfig.AttackRangeBuffer, 0);//自己队伍全部
        }

        // An empty sequence gets a 0 appended, which changes the configured list itself and keeps
        // CombatManager's order.
        if(detail.TargetSequence.Count == 0) { detail.TargetSequence.Add(0); }

        // Code 1 sorts nearest first, 2 by health over max health, 3 by raw health, and 101 by
        // posType then health ratio; 0 and unknown codes keep the order.
        switch (detail.TargetSequence[0])
        {
            case 1:
                {
                    Vector3 casterPos = caster.gameObject.transform.position;
                    selectedTargets = selectedTargets.OrderBy(t => Vector3.Distance(t.gameObject.transform.position, casterPos)).ToList();
                }
                break;
            case 2:
                {
                    // 优先选择当前生命比例最低的目标
                    selectedTargets = selectedTargets.OrderBy(t => (t.Health/t.CurStat.MaxHealth)).ToList();
                }
                break;
            case 3:
                {
                    selectedTargets = selectedTargets.OrderBy(t => t.Health).ToList();
                }
                break;
            case 101:
                {
                    selectedTargets = selectedTargets.OrderBy(t => t.posType).ThenBy(t => (t.Health / t.CurStat.MaxHealth)).ToList();
                    break;
                }
            case 0:
            default:
                break;
        }

        // A second element of 1 reverses the sort, so [1, 1] gives farthest first.
        if (detail.TargetSequence.Count > 1 && detail.TargetSequence[1] == 1)
        {
            selectedTargets.Reverse();
        }

        //特定+光子炮火
        if(detail.IdSkill == 4042)
        {
            // If every candidate is already sniped, all the flags are reset and this caster's buff
            // 57 is removed, so the whole list is eligible again.
            List<FighterEntity> tList = selectedTargets.Where(t=>t.isSniped == false).ToList();
            if(tList.Count > 0)
            {
                selectedTargets = tList;
            }
            else
            {
                foreach(FighterEntity fighter in selectedTargets)
                {
                    fighter.isSniped = false;
                    BuffManager.Instance.RemoveBuff(fighter,57, caster);
                }  
            }
            
        }

        selectedTargets = selectedTargets.Take((int)detail.HitTypeValue).ToList();

        return selectedTargets;
    }
}
