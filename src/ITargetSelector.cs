/*
 * Single-method contract that turns a caster and a skill's config into the list of fighters the
 * skill affects.
 */
using System.Collections.Generic;
using cfg.Fighter;

public interface ITargetSelector
{
    List<FighterEntity> Select(FighterEntity caster, SkillDetail detail);
}
