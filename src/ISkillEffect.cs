/*
 * Contract for one skill effect run on a caster and its targets, with members for interrupting,
 * recycling and reporting whether recycling is deferred.
 */
using System.Collections.Generic;
using cfg.Fighter;

public interface ISkillEffect
{
    void Execute(FighterEntity caster, List<FighterEntity> targets,
        SkillDetail skill, SkillEffect effect, int tickCount, bool isAbility);

    void Interrupt();

    void Recycle();

    bool NeedsDeferredRecycle { get; }
}
