/*
 * Per-battle tally of enemy ids, enemy minion ids and an int-keyed count of ability casts; in a
 * default instance all three collections are null.
 */
using System.Collections.Generic;

public struct BattleRecord
{
    public List<int> EnemyId;
    public List<int> EnemyMinionList;
    public Dictionary<int, int> CastAbilityNum;
}
