/*
 * Defines buffs on TowerBuffBase, an IBuffEffect whose Apply and Remove do nothing, whose Update
 * never reports finished and whose Stack returns false. Most subclasses add a boost derived from
 * Param[0] to one or more stats in Apply and remove the same value in Remove, skipping both when
 * Param is too short. Others work through Update: one adds a stack of four boosts each second up
 * to a cap, and one heals a share of max health each second until Duration. Two more compare their
 * own elapsed time against Duration to end themselves.
 */
using cfg.Fighter;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// Update always returns false here, whereas the timed buffs built on it return true once they
/// expire.
/// </summary>
public class TowerBuffBase : IBuffEffect
{
    public int BuffId { get; set; }
    public BuffDetail Detail { get; set; }
    public FighterEntity Target { get; }
    public FighterEntity Owner { get; }
    public float Duration { get; set; }
    public List<string> Tags { get; } = new List<string>();
    public int StackCount { get; set; } = 1;
    /// <summary>
    /// The constructor leaves this empty and subclasses read it by index, so it must be filled
    /// before Apply or most effects do nothing.
    /// </summary>
    public List<float> Param = new List<float>();
    public TowerBuffBase(BuffDetail detail, FighterEntity target, FighterEntity owner, float duration)
    {
        Detail = detail;
        Target = target;
        Owner = owner;
        Duration = duration;
    }

    public virtual void Apply()
    {
    }

    public virtual void Remove()
    {
    }

    public virtual bool Update(float deltaTime)
    {
        return false;
    }

    public virtual bool Stack(int stackCount)
    {
        return false;
    }
}

public class TowerBuffWitherEffect : TowerBuffBase
{
    public TowerBuffWitherEffect(BuffDetail detail, FighterEntity target, FighterEntity owner, float duration) : base(detail, target, owner, duration)
    {
    }

    public override void Apply()
    {
        if (Param.Count < 1) return;
        // Apply and Remove use the same Param[0], so Remove takes back exactly this boost as long
        // as Param is unchanged between them.
        Target.AddBuffBoost(StatisticType.HealedBonus, Param[0]);
    }

    public override void Remove()
    {
        if (Param.Count < 1) return;

        Target.RemoveBuffBoost(StatisticType.HealedBonus, Param[0]);
    }
}

public class TowerBuffReverseBladeEffect : TowerBuffBase
{
    public TowerBuffReverseBladeEffect(BuffDetail detail, FighterEntity target, FighterEntity owner, float duration) : base(detail, target, owner, duration)
    {
    }

    public override void Apply()
    {
        if (Param.Count < 1) return;
        Target.AddBuffBoost(StatisticType.Critical, Param[0]);
    }

    public override void Remove()
    {
        if (Param.Count < 1) return;

        Target.RemoveBuffBoost(StatisticType.Critical, Param[0]);
    }
}


public class TowerBuffReverseBladePlayerEffect : TowerBuffBase
{
    public TowerBuffReverseBladePlayerEffect(BuffDetail detail, FighterEntity target, FighterEntity owner, float duration) : base(detail, target, owner, duration)
    {
    }

    public override void Apply()
    {
        if (Param.Count < 1) return;
        // Negated: Param[0] 5 lowers Critical by 5, and Remove passes the same negated value to
        // undo it.
        Target.AddBuffBoost(StatisticType.Critical, -Param[0]);
    }

    public override void Remove()
    {
        if (Param.Count < 1) return;

        Target.RemoveBuffBoost(StatisticType.Critical, -Param[0]);
    }
}

public class TowerBuffAbyssRageEffect : TowerBuffBase
{
    private float _elapsedTime = 0;
    private const float _interval = 1f;
    /// <summary>
    /// At one stack per second, growth stops after 30 seconds, at 30 stacks of Param[0] on each of
    /// the four stats.
    /// </summary>
    const int MaxStacks = 30;
    /// <summary>
    /// Stacks currently applied; Remove takes back exactly this many.
    /// </summary>
    private int _stacks = 0;
    public TowerBuffAbyssRageEffect(BuffDetail detail, FighterEntity target, FighterEntity owner, float duration) : base(detail, target, owner, duration)
    {
    }

    public override void Apply()
    {
        // Restarting the stacks here first takes back boosts already granted.
        Remove();
        _elapsedTime = 0;
        _stacks = 0;
    }

    public override void Remove()
    {
        if (Target == null || Param.Count < 1) return;

        float val = Param[0];
        // Each stack added to four stats, so each is removed from all four: 3 stacks mean three
        // removals of Param[0] from each stat.
        for (int i = 0; i < _stacks; i++)
        {
            Target.RemoveBuffBoost(StatisticType.PhyAttPer, val);
            Target.RemoveBuffBoost(StatisticType.ApAttPer, val);
            Target.RemoveBuffBoost(StatisticType.PhyDefPer, val);
            Target.RemoveBuffBoost(StatisticType.ApDefPer, val);
        }
        _stacks = 0;
    }

    public override bool Update(float deltaTime)
    {
        // Returns false on every path, so this buff never ends itself here.
        if (Target == null || Target.IsDead() || Param.Count < 1) return false;

        // 累积计时
        _elapsedTime += deltaTime;
        // 规定频率执行
        if (_elapsedTime >= _interval)
        {
            if (_stacks < MaxStacks)
            {
                float val = Param[0];
                Target.AddBuffBoost(StatisticType.PhyAttPer, val);
                Target.AddBuffBoost(StatisticType.ApAttPer, val);
                Target.AddBuffBoost(StatisticType.PhyDefPer, val);
                Target.AddBuffBoost(StatisticType.ApDefPer, val);
                _stacks++;
            }
            // Subtracting keeps the remainder, so 1.3 s elapsed leaves 0.3 s; at most one stack is
            // added per call however large deltaTime is.
            _elapsedTime -= _interval;
        }

        return false;
    }
}

public class TowerBuffBoneArmorEffect : TowerBuffBase
{
    public TowerBuffBoneArmorEffect(BuffDetail detail, FighterEntity target, FighterEntity owner, float duration) : base(detail, target, owner, duration)
    {
    }

    public override void Apply()
    {
        if (Param.Count < 1) return;
        Target.AddBuffBoost(StatisticType.PhyResis, Param[0]);
    }

    public override void Remove()
    {
        if (Param.Count < 1) return;

        Target.RemoveBuffBoost(StatisticType.PhyResis, Param[0]);
    }
}

public class TowerBuffSoulLockEffect : TowerBuffBase
{
    private float _elapsedTime = 0f;
    public TowerBuffSoulLockEffect(BuffDetail detail, FighterEntity target, FighterEntity owner, float duration) : base(detail, target, owner, duration)
    {
    }

    public override void Apply()
    {
        // Needs two values but only uses Param[1].
        if (Param.Count < 2) return;

        Target.AddBuffBoost(StatisticType.MpGet, Param[1]);
        _elapsedTime = 0f;
    }

    public override bool Update(float deltaTime)
    {
        // A missing or dead target ends the buff without calling Remove.
        if (Target == null || Target.IsDead()) return true;

        _elapsedTime += deltaTime;

        // Expiry compares this counter, which Apply resets, against Duration, which is never
        // decremented.
        if(_elapsedTime >= Duration)
        {
            Remove();
            return true;
        }

        return false;
    }

    public override void Remove()
    {
        if (Target == null || Param.Count < 2) return;

        Target.RemoveBuffBoost(StatisticType.MpGet, Param[1]);
    }
}

public class TowerBuffPhantomEffect : TowerBuffBase
{
    public const float PhantomDuration = 10f;
    public TowerBuffPhantomEffect(BuffDetail detail, FighterEntity target, FighterEntity owner, float duration) : base(detail, target, owner, duration)
    {
    }

    public override void Apply()
    {
        if (Param.Count < 1) return;

        Target.AddBuffBoost(StatisticType.Evasion, Param[0]);
    }

    public override void Remove()
    {
        if (Param.Count < 1) return;

        Target.RemoveBuffBoost(StatisticType.Evasion, Param[0]);
    }
}

public class TowerBuffAntiMagicEffect : TowerBuffBase
{
    public TowerBuffAntiMagicEffect(BuffDetail detail, FighterEntity target, FighterEntity owner, float duration) : base(detail, target, owner, duration)
    {
    }

    public override void Apply()
    {
        if (Param.Count < 1) return;

        Target.AddBuffBoost(StatisticType.FireResis, Param[0]);
        Target.AddBuffBoost(StatisticType.IceResis, Param[0]);
        Target.AddBuffBoost(StatisticType.ThunderResis, Param[0]);
        Target.AddBuffBoost(StatisticType.LightResis, Param[0]);
        Target.AddBuffBoost(StatisticType.DarkResis, Param[0]);
    }

    public override void Remove()
    {
        if (Param.Count < 1) return;

        Target.RemoveBuffBoost(StatisticType.FireResis, Param[0]);
        Target.RemoveBuffBoost(StatisticType.IceResis, Param[0]);
        Target.RemoveBuffBoost(StatisticType.ThunderResis, Param[0]);
        Target.RemoveBuffBoost(StatisticType.LightResis, Param[0]);
        Target.RemoveBuffBoost(StatisticType.DarkResis, Param[0]);
    }
}

public class TowerBuffBloodPactEffect : TowerBuffBase
{
    public const float BloodPactDuration = 8f;
    private float _elapsedTime = 0f;
    private float _totalTime = 0f;
    private const float _interval = 1f;
    public TowerBuffBloodPactEffect(BuffDetail detail, FighterEntity target, FighterEntity owner, float duration) : base(detail, target, owner, duration)
    {
    }

    public override void Apply()
    {
        _elapsedTime = 0f;
        _totalTime = 0f;
    }

    public override bool Update(float deltaTime)
    {
        // A missing or dead target, or an empty Param, ends the buff; Remove is the base no-op in
        // this class.
        if (Target == null || Target.IsDead() || Param.Count < 1)
        {
            Remove();
            return true;
        }

        // 累积计时
        _elapsedTime += deltaTime;
        _totalTime += deltaTime;
        // 规定频率执行
        if (_elapsedTime >= _interval)
        {
            // Param[0] is a fraction of max health: 0.05 with 1000 max health heals 50 per tick.
            float healAmount = Param[0]*Target.CurStat.MaxHealth;
            Target.PerformHeal(healAmount);
            _elapsedTime -= _interval;
        }

        // Checked after the heal, so the last heal and the expiry can happen in the same call.
        if (_totalTime >= Duration)
        {
            Remove();
            return true;
        }

        return false;
    }
}

public class TowerBuffUnstopableEffect : TowerBuffBase
{
    private const string FxPath = "Buff/Unstopable";
    private float _elapsedTime = 0f;

    private GameObject _fx;
    public TowerBuffUnstopableEffect(BuffDetail detail, FighterEntity target, FighterEntity owner, float duration) : base(detail, target, owner, duration)
    {
    }

    public override void Apply()
    {
        _fx = FxManager.Instance.PlayEffect(FxPath, Target, false);
        Target.IgnoreKnockBack = true;
        Target.MustHit = true;
        _elapsedTime = 0f;
    }

    public override bool Update(float deltaTime)
    {
        if (Target == null || Target.IsDead())
        {
            Remove();
            return true;
        }

        // Tracks its own elapsed time against Duration, restarted at zero by Apply.
        _elapsedTime += deltaTime;

        if (_elapsedTime >= Duration)
        {
            Remove();
            return true;
        }

        return false;
    }

    public override void Remove()
    {
        FxManager.Instance.ReturnEffect(_fx);
        // A dead target keeps IgnoreKnockBack and MustHit set; the effect is returned either way.
        if (Target != null && !Target.IsDead())
        {
            Target.IgnoreKnockBack = false;
            Target.MustHit = false;
        }
    }
}
