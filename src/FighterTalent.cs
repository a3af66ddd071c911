/*
 * Holds a fighter's six talent grades and a sacrifice count for each of them, with index accessors
 * in which dimensions 0 to 5 map to the six fields in declaration order. The (cost, guildLevel)
 * constructor rolls the grades by drawing each dimension from 0 up to the guild's dimension cap,
 * aiming for a sum equal to cost. TotalTalent and GetTalentRare then turn the grades into a rarity
 * tier. Two static tables supply the cap for each guild level and the sacrifice cost for each
 * grade.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public struct FighterTalent
{
    // ========== 属性 ==========
    public TalentLevel Strength;
    public TalentLevel Knowledge;
    public TalentLevel Stamina;
    public TalentLevel Agility;
    public TalentLevel Spirit;
    public TalentLevel Luck;

    /// <summary>
    /// 每个维度的已献祭次数
    /// 维度: 0=力量, 1=学识, 2=体力, 3=敏捷, 4=精神, 5=幸运
    /// </summary>
    public int StrengthSacrificeCount;
    public int KnowledgeSacrificeCount;
    public int StaminaSacrificeCount;
    public int AgilitySacrificeCount;
    public int SpiritSacrificeCount;
    public int LuckSacrificeCount;

    // ========== 配置表 ==========
    /// <summary>维度上限表 Key=公会等级, Value=维度等级上限</summary>
    private static readonly Dictionary<int, int> _dimensionLimits = new()
    {
        { 0, 1 }, { 1, 2 }, { 2, 3 }, { 3, 3 }, { 4, 4 }, { 5, 4 },
        { 6, 4 }, { 7, 5 }, { 8, 5 }, { 9, 5 }, { 10, 5 },
        { 11, 6 }, { 12, 6 }, { 13, 6 }, { 14, 6 }, { 15, 6 },
    };

    // ========== 属性访问 ==========

    public int TotalTalent => 0
                              + (int)Strength + (int)Knowledge
                              + (int)Stamina + (int)Agility
                              + (int)Spirit + (int)Luck;

    /// <summary>
    /// Maps a talent total to a tier from 1 to 5, checking the highest threshold first; for example
    /// 21 gives 3 and 20 gives 2, while anything below 9, negative totals included, gives 1.
    /// </summary>
    public static int GetTalentRare(int totalTalent)
    {
        if (totalTalent >= 33) return 5;
        if (totalTalent >= 27) return 4;
        if (totalTalent >= 21) return 3;
        if (totalTalent >= 9) return 2;
        return 1;
    }


    /// <summary>
    /// 获取当前公会等级对应的维度等级上限
    /// </summary>
    public static int GetDimensionLimit(int guildLevel)
    {
        // Guild levels listed in the table use their cap; any other level, including negatives and
        // levels above 15, falls back to 6.
        return _dimensionLimits.TryGetValue(guildLevel, out var limit) ? limit : 6;
    }

    /// <summary>
    /// 获取指定维度的已献祭次数
    /// dim: 0=力量, 1=学识, 2=体力, 3=敏捷, 4=精神, 5=幸运
    /// </summary>
    public int GetSacrificeCount(int dim)
    {
        // Dimensions outside 0 to 5 read as zero rather than throwing.
        switch (dim)
        {
            case 0: return StrengthSacrificeCount;
            case 1: return KnowledgeSacrificeCount;
            case 2: return StaminaSacrificeCount;
            case 3: return AgilitySacrificeCount;
            case 4: return SpiritSacrificeCount;
            case 5: return LuckSacrificeCount;
            default: return 0;
        }
    }

    /// <summary>
    /// 设置指定维度的已献祭次数
    /// </summary>
    public void SetSacrificeCount(int dim, int value)
    {
        // Negative counts are clamped to zero before storing; an unknown dimension leaves the
        // struct unchanged.
        if (value < 0)
        {
            value = 0;
        }

        switch (dim)
        {
            case 0:
                StrengthSacrificeCount = value;
                break;
            case 1:
                KnowledgeSacrificeCount = value;
                break;
            case 2:
                StaminaSacrificeCount = value;
                break;
            case 3:
                AgilitySacrificeCount = value;
                break;
            case 4:
                SpiritSacrificeCount = value;
                break;
            case 5:
                LuckSacrificeCount = value;
                break;
        }
    }

    /// <summary>
    /// 增加指定维度的已献祭次数
    /// </summary>
    public void AddSacrificeCount(int dim, int delta)
    {
        // Reads, adds and writes back, clamping at zero; for example a count of 2 with delta -5
        // stores 0. For a dimension outside 0 to 5 the read gives 0 and the write is ignored.
        int current = GetSacrificeCount(dim) + delta;
        if (current < 0) current = 0;
        SetSacrificeCount(dim, current);
    }

    /// <summary>
    /// Cost to raise a grade by one step, keyed by the current grade; S has no entry and is handled
    /// separately in GetUpgradeCost.
    /// </summary>
    private static readonly Dictionary<TalentLevel, int> SacrificeCost = new()
    {
        { TalentLevel.F, 1 },
        { TalentLevel.E, 2 },
        { TalentLevel.D, 5 },
        { TalentLevel.C, 10 },
        { TalentLevel.B, 20 },
        { TalentLevel.A, 30 },
    };

    public static int GetUpgradeCost(TalentLevel level)
    {
        // Returns -1 for S, the table cost for F through A, and 0 for any grade in neither case,
        // so both -1 and 0 stay distinct from every listed cost.
        if (level == TalentLevel.S) return -1;
        return SacrificeCost.TryGetValue(level, out var cost) ? cost : 0;
    }

    // ========== 维度读写 ==========

    /// <summary>
    /// 获取指定维度的等级
    /// dim: 0=力量, 1=学识, 2=体力, 3=敏捷, 4=精神, 5=幸运
    /// </summary>
    public TalentLevel GetLevelByDim(int dim)
    {
        // Dimensions outside 0 to 5 read as F.
        return dim switch
        {
            0 => Strength,
            1 => Knowledge,
            2 => Stamina,
            3 => Agility,
            4 => Spirit,
            5 => Luck,
            _ => TalentLevel.F
        };
    }

    /// <summary>
    /// 设置指定维度的等级
    /// dim: 0=力量, 1=学识, 2=体力, 3=敏捷, 4=精神, 5=幸运
    /// </summary>
    public void SetLevelByDim(int dim, TalentLevel level)
    {
        // 输入限制
        if (level > TalentLevel.S) level = TalentLevel.S;
        // Clamping relies on the enum's ordering, so out-of-range casts land on F or S; an unknown
        // dimension is then ignored.
        if (level < TalentLevel.F) level = TalentLevel.F;

        switch (dim)
        {
            case 0: Strength = level; break;
            case 1: Knowledge = level; break;
            case 2: Stamina = level; break;
            case 3: Agility = level; break;
            case 4: Spirit = level; break;
            case 5: Luck = level; break;
        }
    }

    /// <summary>
    /// Sets all six dimensions to the same grade and leaves the sacrifice counts at their default
    /// of zero.
    /// </summary>
    public static FighterTalent CreateStat(TalentLevel level)
    {
        FighterTalent fighterStat = new FighterTalent();
        fighterStat.Strength = level;
        fighterStat.Knowledge = level;
        fighterStat.Stamina = level;
        fighterStat.Agility = level;
        fighterStat.Spirit = level;
        fighterStat.Luck = level;
        return fighterStat;
    }

    /// <summary>
    /// Like CreateStat but takes a raw integer cast without range checks, so values outside the
    /// enum's defined grades are stored as they are.
    /// </summary>
    public static FighterTalent CreateStaticStat(int value)
    {
        FighterTalent fighterStat = new FighterTalent();
        fighterStat.Strength = (TalentLevel)value;
        fighterStat.Knowledge = (TalentLevel)value;
        fighterStat.Stamina = (TalentLevel)value;
        fighterStat.Agility = (TalentLevel)value;
        fighterStat.Spirit = (TalentLevel)value;
        fighterStat.Luck = (TalentLevel)value;
        return fighterStat;
    }

    public FighterTalent(int cost, int guildLevel)
    {
        // Indexes the table directly, so a guild level outside 0 to 15 throws KeyNotFoundException
        // instead of using the fallback of 6 from GetDimensionLimit. For example, guild level 2
        // gives a cap of 3, so each dimension rolls 0 to 3 and the six can sum to at most 18.
        int maxValue = _dimensionLimits[guildLevel];
        List<int> list = new List<int> { 0, 0, 0, 0, 0, 0 };
        // Uses its own System.Random instance, so Unity's global random state is neither read nor
        // advanced.
        System.Random rng = new System.Random();

        // --- 第一次：试几次“直接满足”的随机 ---
        int tries = 0;
        const int maxTries = 200;
        bool found = false;

        // First pass: up to 200 independent full draws, stopping at the first whose sum equals
        // cost; with a cap of 3 and cost 10, a draw such as 3,1,2,0,2,2 ends the loop.
        while (tries++ < maxTries)
        {
            int sum = 0;
            for (int i = 0; i < list.Count; i++)
            {
                // 这里保证 Next 的上界不会小于 0
                list[i] = rng.Next(0, maxValue + 1);
                sum += list[i];
            }

            if (sum == cost)
            {
                found = true;
                break;
            }
        }

        // --- 第二次：扰动修正路线 ---
        if (!found)
        {
            // 先给一组完全随机的初值
            for (int i = 0; i < list.Count; i++)
            {
                // The last rejected draw is thrown away and a fresh one becomes the starting point
                // for correction.
                list[i] = rng.Next(0, maxValue + 1);
            }

            int sum = 0;
            for (int i = 0; i < list.Count; i++)
                sum += list[i];

            // For example, cost 10 and a draw summing to 7 gives deficit 3, so three single-point
            // raises follow; a deficit of -2 would mean two single-point reductions.
            int deficit = cost - sum; // >0 补 / <0 减

            if (deficit != 0)
            {
                // 这里取一个足够大的遍历上限，避免改不动。
                int maxIter = Mathf.Abs(deficit) * list.Count * 4 + 1000;

                // Each iteration moves one random eligible dimension one step toward cost and
                // shrinks the deficit by one. The loop ends when the sum matches, when no
                // dimension can move, or when the iteration cap of |deficit| times 24 plus 1000 is
                // used up.
                while (deficit != 0 && maxIter-- > 0)
                {
                    // 收集当前仍可往目标方向调整的索引
                    var candidates = new List<int>();
                    for (int i = 0; i < list.Count; i++)
                    {
                        // Raises consider only dimensions below the cap and reductions only those
                        // above zero, which keeps every value within 0 to maxValue. If cost is
                        // above six times the cap or below zero, all dimensions end pinned at the
                        // cap or at zero and the sum misses cost.
                        if (deficit > 0 && list[i] < maxValue) candidates.Add(i);          // 还能 +1
                        else if (deficit < 0 && list[i] > 0) candidates.Add(i);            // 还能 -1
                    }

                    // 🛑 这一步非常关键：没有候选就立刻收工，避免死循环
                    if (candidates.Count == 0)
                        break;

                    int pick = candidates[rng.Next(candidates.Count)];
                    list[pick] += deficit > 0 ? +1 : -1; // 这里语义依然是：正数补分，负数扣分
                    deficit += deficit > 0 ? -1 : +1;    // 1 点补分 OR 1 点扣分
                }
            }
        }

        // The integers become grades by direct cast, so TotalTalent of the result equals the
        // rolled sum, which is cost whenever either pass succeeded.
        Strength = (TalentLevel)list[0];
        Knowledge = (TalentLevel)list[1];
        Stamina = (TalentLevel)list[2];
        Agility = (TalentLevel)list[3];
        Spirit = (TalentLevel)list[4];
        Luck = (TalentLevel)list[5];
        
        // 始始化献祭记录（随机创建的角色默认无献祭）
        StrengthSacrificeCount = 0;
        KnowledgeSacrificeCount = 0;
        StaminaSacrificeCount = 0;
        AgilitySacrificeCount = 0;
        SpiritSacrificeCount = 0;
        LuckSacrificeCount = 0;
    }
    
    /// <summary>
    /// Writes each grade on its own line through System.Console, not UnityEngine.Debug.
    /// </summary>
    public void DisplayTalent()
    {
        Console.WriteLine($"Strength: {Strength}");
        Console.WriteLine($"Knowledge: {Knowledge}");
        Console.WriteLine($"Stamina: {Stamina}");
        Console.WriteLine($"Agility: {Agility}");
        Console.WriteLine($"Spirit: {Spirit}");
        Console.WriteLine($"Luck: {Luck}");
    }

    /// <summary>
    /// Comma-separated grades in dimension order 0 to 5, without sacrifice counts.
    /// </summary>
    public override string ToString()
    {
        return $"{Strength},{Knowledge},{Stamina},{Agility},{Spirit},{Luck}";
    }

    /// <summary>
    /// Matches the six cases handled by the index switches and the six-entry list used by the
    /// constructor.
    /// </summary>
    public const int TalentDimCount = 6;
}
