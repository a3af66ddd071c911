/*
 * Fighter that keeps minions from normal attacks in their own queue beside the base queue used for
 * ability minions, with separate caps of 3 and 2 living minions. Counting, cleanup, reset and
 * removal extend the base versions to cover the attack queue, and the Unity null check also skips
 * destroyed objects.
 */
using System.Collections.Generic;
using UnityEngine;

public class FighterReaperPact : FighterEntity
{
    private const int MaxAttackMinions = 3;
    protected Queue<FighterEntity> _attackMinions = new Queue<FighterEntity>();

    public override void ResetCharacter()
    {
        base.ResetCharacter();
        _attackMinions.Clear();
    }

    protected override void RemoveAllMinion()
    {
        base.RemoveAllMinion();
        KillMinionQueue(_attackMinions);
    }

    public override void AddMinion(FighterEntity minion, bool isAbility)
    {
        // AddMinion does not check the cap; CanSpawnMinion is where the limit is reported.
        if (minion == null || !minion) return;

        if (isAbility)
        {
            _minions.Enqueue(minion);
        }
        else
        {
            _attackMinions.Enqueue(minion);
        }
    }

    public override bool CanSpawnMinion(bool isAbility)
    {
        int aliveCount = GetMinionAliveCount(isAbility);

        if (isAbility)
        {
            // Only living, undestroyed minions count, so dead ones left in the queue do not block
            // a new spawn.
            return aliveCount < 2;
        }

        return aliveCount < MaxAttackMinions;
    }

    public override int GetMinionAliveCount(bool isAbility)
    {
        int aliveCount = 0;
        Queue<FighterEntity> queue = isAbility ? _minions : _attackMinions;

        foreach (FighterEntity minion in queue)
        {
            if (minion == null || !minion || minion.IsDead()) continue;
            aliveCount++;
        }

        return aliveCount;
    }

    protected override void CleanupDeadMinionRefs()
    {
        base.CleanupDeadMinionRefs();
        RemoveDeadAttackMinionRefs();
    }

    private void RemoveDeadAttackMinionRefs()
    {
        if (_attackMinions.Count == 0) return;

        // A queue cannot remove from its middle, so survivors are copied out and re-enqueued in
        // their original order.
        Queue<FighterEntity> aliveMinions = new Queue<FighterEntity>(_attackMinions.Count);
        foreach (FighterEntity minion in _attackMinions)
        {
            if (minion != null && minion && !minion.IsDead())
            {
                aliveMinions.Enqueue(minion);
            }
        }

        _attackMinions.Clear();
        foreach (FighterEntity minion in aliveMinions)
        {
            _attackMinions.Enqueue(minion);
        }
    }
}
