/// <summary>
/// Transformation buff. The constructor reads skill, ability, flag and id settings from the skill
/// effect's Param map and builds a stat table. Apply swaps the target's animator and skills through
/// OnTransfig, adds the stat boosts, and optionally overrides the AI type and roots the target.
/// OnBuffRemove undoes those changes, running an end skill first when the target is alive.
/// </summary>
public class TransFigBuffEffect : StatAdjustBuff
{
    int _newSkill = -1;
    int _newAbility = -1;
    int _newManaLock;
    int _ifPlayHit;
    int _endSkillId = -1;
    int _onCastSkillId = -1;
    int _immobile;
    int _immuneCC = -1;
    int _setAIType = -1;
    int _oldAIType;
    int _endPassiveId = -1;
    System.Collections.Generic.Dictionary<cfg.Fighter.StatisticType, float> _buffStat;
    public TransFigBuffEffect(cfg.Fighter.BuffDetail detail, FighterEntity target, FighterEntity owner, float duration, cfg.Fighter.SkillEffect effect) : base(detail, target, owner, duration)
    {
        // Keys missing from Param leave 0, which is out-parameter behaviour, not the -1
        // initialisers, so absent ids read as 0 and skip the >0 checks. SetAIType, checked >=0,
        // keeps -1 when it is absent.
        effect.Param.TryGetValue("SkillID", out _newSkill);
        effect.Param.TryGetValue("AbilityID", out _newAbility);
        effect.Param.TryGetValue("OnManaLock", out _newManaLock);
        effect.Param.TryGetValue("IfPlayHit", out _ifPlayHit);
        effect.Param.TryGetValue("OnCastSkill", out _onCastSkillId);
        effect.Param.TryGetValue("Immobile", out _immobile);
        if (!effect.Param.TryGetValue("SetAIType", out _setAIType))
            _setAIType = -1;
        effect.Param.TryGetValue("EndSkill", out _endSkillId);
        effect.Param.TryGetValue("CanCC", out _immuneCC);
        effect.Param.TryGetValue("EndPassive", out _endPassiveId);

        _buffStat = CreateBuffStat();
        StackCount = 1;
    }
    /// <summary>
    /// Mutiplier[i] is read unchecked. Example: minimum 5, multiplier 0.1 and base stat 200 give 25
    /// per stack, or 50 at two stacks.
    /// </summary>
    public override System.Collections.Generic.Dictionary<cfg.Fighter.StatisticType, float> CreateBuffStat(int stackCount = 1)
    {
        System.Collections.Generic.Dictionary<cfg.Fighter.StatisticType, float> buffStat = new();
        for (int i = 0; i < Detail.PropertyStat.Count; i++)
        {
            cfg.Fighter.StatisticType statType = (cfg.Fighter.StatisticType)Detail.PropertyStat[i];
            float baseValue = Detail.MinNum.Count > i ? Detail.MinNum[i] : 0f;
            float apValue = Detail.Mutiplier[i];
            float result = (baseValue + apValue * Target.BaseStat.GetAttribute(statType)) * stackCount;
            buffStat.Add(statType, result);
        }
        return buffStat;
    }
    public override void Apply()
    {
        // The animator controller is loaded from Resources under Prefab/Fighter/ plus FxPath. A
        // missing asset, or one of another type, gives null through the as cast.
        UnityEngine.RuntimeAnimatorController ac = UnityEngine.Resources.Load("Prefab/Fighter/" + Detail.FxPath) as UnityEngine.RuntimeAnimatorController;
        // Each int flag counts as on only when it equals 1.
        Target.OnTransfig(_newSkill, _newAbility, ac, _newManaLock == 1, _ifPlayHit == 1, _immuneCC == 1);
        if(_buffStat == null)
            _buffStat = CreateBuffStat();
        foreach (var buff in _buffStat)
            Target.AddBuffBoost(buff.Key, buff.Value);
        if (_setAIType >= 0)
        {
            // The old AI type is saved only when an override is configured, and OnBuffRemove
            // restores it under the same check.
            _oldAIType = Target.AIType;
            Target.AIType = _setAIType;
        }

        if (_immobile == 1)
        {
            Target.CanMove= false;
            Target.IgnoreKnockBack = true;
        }
    }

    protected override void OnBuffRemove()
    {
        // A dead target only has its mana lock and immobility flags cleared. It gets no end skill,
        // AI restore, passive removal or OnTransfig revert.
        if (Target.IsDead())
        {
            Target.IsManaLocked = false;
            if (_immobile == 1)
            {
                Target.CanMove= true;
                Target.IsInvincible= false;
                Target.IgnoreKnockBack = false;
            }
        }
        else
        {
            // The end skill is cast before the final OnTransfig(-1, -1, null) call. The movement
            // flags, AI type and passive are then restored in that order.
            if (_endSkillId > 0)
                SkillCastManager.Instance.ExecuteSkill(Target, LubanManager.Instance.GetSkillDetail(_endSkillId), 0, true);
            if (_immobile == 1)
            {
                Target.CanMove = true;
                Target.IsInvincible = false;
                Target.IgnoreKnockBack = false;
            }
            
            if (_setAIType >= 0)
                Target.AIType = _oldAIType;
            if (_endPassiveId > 0)
                Target.RemovePassiveSkill(_endPassiveId);
            Target.OnTransfig(-1, -1, null);
        }
    }
}
