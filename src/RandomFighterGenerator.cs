/*
 * Randomly builds recruit candidates in two steps. GenerateFighterClass draws a tier from the
 * training building's level weights and picks an unlocked class for that tier, with fallbacks and
 * a wine role preference. GenerateFighterStat turns a class into a new fighter with a GUID id, a
 * random name, a rank-based starting level, a talent drawn from the tavern level's table and a
 * random passive skill. It returns null when the tavern data is missing.
 */
using System.Collections.Generic;
using System.Linq;
using cfg.Fighter;
using cfg.Guild;
using UnityEngine;

public static class RandomFighterGenerator
{
    public static CharacterTypes GenerateFighterClass()
    {
        // Levels below 1 are raised to 1, so the weight lookup and the later Level <= trainLevel
        // filters use at least level 1.
        int trainLevel = PlayerDataManager.Instance.GetBuildingLevel(cfg.Camp.BuildingType.Training);
        trainLevel = Mathf.Max(1, trainLevel);
        List<float> tierWeights = LubanManager.Instance.GetBuildingUpgradeDetail(trainLevel).TTierWeight;
        int selectedTier = GetTierFromWeight(tierWeights);
        return (CharacterTypes)GetFighterClassByTier(selectedTier, trainLevel);
    }

    public static FighterObject GenerateFighterStat(CharacterTypes types)
    {
        int tavernLevel = PlayerDataManager.Instance.GetBuildingLevel(cfg.Camp.BuildingType.Tavern);
        // A negative tavern level, or a recruit detail lacking either list or with an empty one,
        // gives null, so callers must handle a null fighter.
        if (tavernLevel < 0)
        {
            return null;
        }

        RecruitDetail tavernInfo = LubanManager.Instance.GetRecruitDetail(tavernLevel);
        if (tavernInfo == null || tavernInfo.Chances == null || tavernInfo.Value == null || tavernInfo.Chances.Count == 0 || tavernInfo.Value.Count == 0)
        {
            return null;
        }

        List<int> AbilityChances = tavernInfo.Chances;
        List<int> TalentValues = tavernInfo.Value;

        var fighter = new FighterObject
        {
            id = System.Guid.NewGuid().ToString()
        };

        // The starting level follows the class's configured Rank, not the tier drawn in
        // GenerateFighterClass; for example, Rank 3 gives level 80.
        int tier = LubanManager.Instance.GetCharacterDetail(types).Rank;

        
        fighter.Type = types;
        fighter.Name = TextUtil.GenRandName((int)types); 
        fighter.Level = GetLevel(tier);



        int talentValue = GetValueFromChance(AbilityChances, TalentValues);
        fighter.TalentStat = new FighterTalent(talentValue, tavernLevel);


        int passiveSkill =PassiveSkill.GetRandomPassiveSkill();
        fighter.PassiveSkillConfigs = passiveSkill;

        return fighter;
    }

    /// <summary>
    /// Cumulative draw over exactly five weights, giving a tier from 1 to 5. For example, weights
    /// 0.5, 0.3, 0.1, 0.05, 0.05 and a roll of 0.85 pass the sums 0.5 and 0.8 and stop at 0.9,
    /// giving tier 3. Any other list size, or weights that sum below the roll, give tier 1.
    /// </summary>
    private static int GetTierFromWeight(List<float> tierWeights)
    {
        if (tierWeights == null || tierWeights.Count != 5)
        {
            Debug.LogError("Tier Weight 配置表为空");
            return 1;
        }

        float randomValue = (float)new System.Random().NextDouble();
        float cumulativeWeight = 0;

        for (int i = 0; i < tierWeights.Count; i++)
        {
            cumulativeWeight += tierWeights[i];
            if (randomValue <= cumulativeWeight)
            {
                return i + 1;
            }
        }

        return 1;
    }

    private static int GetFighterClassByTier(int tier, int trainLevel)
    {


        List<RecruitUnlockDetail> allUnlockDetails = LubanManager.Instance.GetAllRecruitUnlockDetail();
        if (allUnlockDetails == null || allUnlockDetails.Count == 0)
        {
            return 0;
        }

        // Tier 3 accepts ranks 3 to 5, while other tiers need an exact rank match; every candidate
        // must also be unlocked and need at most the training level.
        List<RecruitUnlockDetail> candidateList = tier == 3
            ? allUnlockDetails.Where(x =>
            {
                if (x.Level <= trainLevel)
                {
                    if (x.Rank == 3 || x.Rank == 4 || x.Rank == 5)
                    {
                        return PlayerDataManager.Instance.GetClassUnlockState(x.IdChar);
                    }
                }
                return false;
            }).ToList()
            : allUnlockDetails.Where(x =>
                x.Level <= trainLevel &&
                x.Rank == tier &&
                PlayerDataManager.Instance.GetClassUnlockState(x.IdChar)
            ).ToList();

        // The first fallback drops the rank condition, and the second tries unlocked entries with
        // Level 0; if neither finds anything, 0 is returned and the caller casts it to
        // CharacterTypes.
        if (candidateList.Count == 0)
        {
            List<RecruitUnlockDetail> fallbackList = allUnlockDetails
                .Where(x => PlayerDataManager.Instance.GetClassUnlockState(x.IdChar) && x.Level <= trainLevel)
                .ToList();

            if (fallbackList.Count > 0)
            {
                return GetFighterClassRandom(fallbackList);
            }

            List<RecruitUnlockDetail> fallbackTier1List = allUnlockDetails
                .Where(x => x.Level == 0 && PlayerDataManager.Instance.GetClassUnlockState(x.IdChar))
                .ToList();

            if (fallbackTier1List.Count > 0)
            {
                return GetFighterClassRandom(fallbackTier1List);
            }

            return 0;
        }

        // With an active wine role, candidates of that role are used on a coin flip; otherwise, or
        // if none match, the full candidate list is used.
        int winePreferredRole = TavernManager.Instance != null ? TavernManager.Instance.GetActiveWinePreferredRole() : 0;
        if (winePreferredRole != 0)
        {
            var preferredCandidates = new List<RecruitUnlockDetail>();
            foreach (var unlockDetail in candidateList)
            {
                CharacterDetail fighterDetail = LubanManager.Instance.GetCharacterDetail((CharacterTypes)unlockDetail.IdChar);
                if (fighterDetail != null && fighterDetail.Role == winePreferredRole)
                {
                    preferredCandidates.Add(unlockDetail);
                }
            }
            if (preferredCandidates.Count > 0 && new System.Random().NextDouble() < 0.5)
            {
                return GetFighterClassRandom(preferredCandidates);
            }
        }

        return GetFighterClassRandom(candidateList);
    }

    /// <summary>
    /// Every caller checks that the list is non-empty first, because indexing an empty list here
    /// would throw.
    /// </summary>
    private static int GetFighterClassRandom(List<RecruitUnlockDetail> list)
    {
        int randomIndex = new System.Random().Next(list.Count);
        return list[randomIndex].IdChar;
    }

    /// <summary>
    /// Rolls in [0, total) and returns the value whose running sum first exceeds the roll. For
    /// example, chances 60, 30, 10 with values 1, 2, 3 and a roll of 75 give sums 60 then 90, so
    /// the result is 2. All-zero chances return -1.
    /// </summary>
    private static int GetValueFromChance(List<int> chances, List<int> value)
    {
        int totalWeight = chances.Sum();
        int randomWeight = new System.Random().Next(totalWeight);

        int cumulativeWeight = 0;
        for (int i = 0; i < chances.Count; i++)
        {
            cumulativeWeight += chances[i];
            if (randomWeight < cumulativeWeight)
            {
                return value[i];
            }
        }
        return -1;
    }

    private static int GetLevel(int selectedTier)
    {
        switch (selectedTier)
        {
            case 1:
                return 1;
            case 2:
                return 50;
            case 3:
                return 80;
            case 4:
                return 100;
            case 5:
                return 120;
            default:
                return 1;

        }
    }
}
