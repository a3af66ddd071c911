/*
 * Rolls random multipliers, rarities, weighted indices and extra equipment stats, all with one
 * pattern: sum the weights, draw a point within that total, and walk a running sum until the point
 * falls below it. The two band tables hold percent offsets from -40 to +40 whose weights add to
 * 100. GetRandomChange and GetEquipRareRandomChange turn the chosen band into a multiplier of 1 +
 * offset / 100. GetExtraAttrProb and GetExtraAttr read per-stat weights from an equipment config
 * row and value each stat with the same formula, using RandBasicPercent and 1.1 growth per level
 * step. All members are static and hold no state apart from the readonly tables.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every member shown is static, so no component instance is needed to call them.
/// </summary>
public class EquipAttrProbCalculator : MonoBehaviour
{
    /// <summary>
    /// The weights sum to 100 and lean slightly downward: 55 of the 100 fall on negative offsets
    /// and 45 on positive ones.
    /// </summary>
    public static readonly List<(float min, float max, float probability)> EquipCraftProb = new List<(float min, float max, float probability)>
    {
        (-40, -35, 1),
        (-35, -30, 4),
        (-30, -20, 10),
        (-20, -10, 20),
        (-10, 0, 20),
        (0, 10, 20),
        (10, 20, 10),
        (20, 30, 10),
        (30, 35, 4),
        (35, 40, 1)
    };

    /// <summary>
    /// These are the same ten bands as EquipCraftProb, but symmetric (50 per side) with heavier
    /// outer bands. GetEquipRareRandomChange pairs each position with a rarity from valueRareArr,
    /// so the count and order here must stay aligned with that array.
    /// </summary>
    public static readonly List<(float min, float max, float probability)> EquipAttrRareProb = new List<(float min, float max, float probability)>
    {
        (-40, -35, 2.5f),
        (-35, -30, 4),
        (-30, -20, 10),
        (-20, -10, 13.5f),
        (-10, 0, 20),
        (0, 10, 20),
        (10, 20, 13.5f),
        (20, 30, 10),
        (30, 35, 4),
        (35, 40, 2.5f)
    };

    /// <summary>
    /// Multiplies a stat's configured base value in both GetExtraAttrProb and GetStatValue, so at
    /// levelRange 1 an extra stat is worth half of GlobalConfig.GetAttributeValue for its type.
    /// </summary>
    public static readonly float RandBasicPercent = 0.5f; //随机波动值

    //根据装备属性，计算实际属性值
    public static float GetRandomChange(List<(float min, float max, float probability)> probability)
    {
        float cumulativeProbability = 0f;
        // Random.value includes both 0 and 1, so randomValue lies in [0, 100].
        float randomValue = UnityEngine.Random.value * 100;

        // With EquipCraftProb and randomValue 37, the running totals 1, 5, 15, 35 are passed and
        // 55 stops the walk, picking the -10..0 band. If randomValue is not below the final total
        // (a draw of exactly 100, or a table summing under 100), the loop ends and the method
        // returns 0 instead of a multiplier.
        foreach (var range in probability)
        {
            cumulativeProbability += range.probability;
            if (randomValue < cumulativeProbability)
            {
                // The float overload of Random.Range includes both edges, so the result spans 1 +
                // min / 100 to 1 + max / 100, e.g. 0.9 to 1.0 for the -10..0 band.
                float rangeValue = UnityEngine.Random.Range(range.min, range.max);
                return 1 + rangeValue / 100;
            }
        }

        // If no range is selected, return 0
        return 0;
    }
    /// <summary>
    /// GetEquipRareRandomChange 方法返回一个元组，
    /// 第一个元素是一个浮点数，表示属性的随机加成值（范围在 0.6 到 1.4 之间）。
    /// 第二个元素是一个整数
    /// 表示装备的稀有度（范围在 1 到 5 之间，具体取决于传入的 maxRare 参数）。
    /// </summary>
    public static (float, int) GetEquipRareRandomChange(int maxRare=5)
    {
        // Clamping to 1..5 keeps the fallback index 4 + maxRare inside the ten-band table.
        if (maxRare < 1)
        {
            maxRare = 1;
        }

        if (maxRare > 5)
        {
            maxRare = 5;
        }
        //根据稀有度读取概率
        int[] valueRareArr = {1 ,1 ,1 ,1 ,1 ,1 ,2,3,4,5 }; 

        // valueRareArr gives the rarity of each EquipAttrRareProb band by position: the six bands
        // up to +10 are rarity 1, then +10..+20 is 2, up to +35..+40 as 5, so a higher roll means
        // a higher rarity. The total covers only bands allowed by maxRare; with maxRare 3 it is
        // 100 - 4 - 2.5 = 93.5.
        float totalProbability = 0;
        for (int i = 0; i < EquipAttrRareProb.Count; i++)
        {
            // Bands whose rarity exceeds maxRare are left out of the total and are skipped again
            // in the draw below.
            if(valueRareArr[i]>maxRare)
            {
                continue;
            }

            totalProbability += EquipAttrRareProb[i].probability;
        }

        float randomValue = UnityEngine.Random.value * 100;
        float cumulativeProbability = 0f;

        for (int i = 0; i < EquipAttrRareProb.Count; i++)
        {
            if (valueRareArr[i] > maxRare)
            {
                continue;
            }
          
            // Each allowed weight is rescaled to a share of 100 so that randomValue still spans
            // the whole range; with maxRare 3 a weight of 20 becomes about 21.4.
            float normalizedProbability = (EquipAttrRareProb[i].probability / totalProbability) * 100;
            cumulativeProbability += normalizedProbability;
            if (randomValue < cumulativeProbability)
            {
                float rangeValue = UnityEngine.Random.Range(EquipAttrRareProb[i].min, EquipAttrRareProb[i].max);
                // The rarity returned is the one tied to the chosen band, not maxRare itself.
                return (1 + rangeValue / 100, valueRareArr[i]);
            }
        }

        // If no range is selected, return the default value
        var rangeVlaue2 = UnityEngine.Random.Range(EquipAttrRareProb[4 + maxRare].min, EquipAttrRareProb[4 + maxRare].max);
        // The fallback above is reached only when randomValue is not below the final running
        // total, e.g. a draw of exactly 100 or float rounding leaving the total just under 100.
        // Index 4 + maxRare is the highest allowed band, and its rarity in valueRareArr equals
        // maxRare; maxRare 1 gives index 5, the 0..+10 band.
        return (1 + rangeVlaue2 / 100, maxRare);
    }


    /// <summary>
    /// 游戏不需要这个功能
    /// </summary>
    public static (float, int) GetEquipRareRandomChangeLowest()
    {
        // This is the multiplier at the bottom edge of the -40 band (1 - 0.4) paired with rarity
        // 1, with no random draw.
        return (0.6f, 1);
    }

    /// <summary>
    /// 游戏不需要这个功能
    /// </summary>
    public static (float, int) GetEquipRareRandomChangeHighest()
    {
        // This is the top edge of the +35..+40 band (1 + 0.4) paired with rarity 5, with no random
        // draw.
        return (1.4f, 5);
    }

    /// <summary>
    /// 游戏如果实现锻造功能，强制最高品质。
    /// </summary>

    public static (float,int) GetEquipRareRandomChangeHighestByRare(int maxRare)
    {
        // Each case returns the upper edge of the highest EquipAttrRareProb band carrying that
        // rarity in valueRareArr; for example, rarity 3 maps to the +20..+30 band and so to 1.3.
        // Any value outside 1 to 5 gets the rarity-5 result.
        switch (maxRare)
        {
            case 5:
                return (1.4f, 5);
            case 4:
                return (1.35f, 4);
            case 3:
                return (1.3f, 3);
            case 2:
                return (1.2f, 2);
            case 1:
                return (1.1f, 1);
            default:
                return (1.4f, 5);
        }
    }

    public static bool IsRandomGreaterThan(float probability)
    {
        // The bounds are inclusive, so 0 and 1 are both accepted.
        if (probability < 0f || probability > 1f)
        {
            throw new ArgumentOutOfRangeException("Probability must be between 0 and 1.");
        }

        // Because Random.value lies in [0, 1], a probability of 0 always yields false, and 1
        // yields true except when the draw is exactly 1.
        return UnityEngine.Random.value < probability;
    }

    /// <summary>
    /// 给入一个List，返回根据权重换算的值
    /// </summary>
    /// <param name="weights"></param>
    /// <returns>如果返回-1，则未成功</returns>
    public static int SelectIndexByWeight(List<float> weights)
    {
        float totalWeight = 0;
        foreach (var weight in weights)
        {
            totalWeight += weight;
        }

        // This uses the float overload of Random.Range, which includes totalWeight. A draw equal
        // to the total passes every comparison and returns -1, and an empty list gives a total of
        // 0 and also returns -1.
        double randomPoint = UnityEngine.Random.Range(0, totalWeight);

        double cumulativeWeight = 0;
        for (int i = 0; i < weights.Count; i++)
        {
            cumulativeWeight += weights[i];
            if (randomPoint < cumulativeWeight)
            {
                // The position returned is 1-based. Weights [1, 3] give a total of 4; a point of
                // 2.5 passes the running total 1, stops at 4, and returns 2.
                return i + 1;
            }
        }

        return -1; // Fallback, should not normally reach here.
    }

    /// <summary>
    /// Picks one extra stat type with probability proportional to its positive weight in detail.
    /// The value returned does not depend on that weight.
    /// </summary>
    public static (cfg.Fighter.StatisticType, float) GetExtraAttrProb(cfg.Item.EquipmentRandDetail detail, int levelRange)
    {
        // Each entry pairs a weight field of detail with a stat type; the AttspdPer field is
        // paired with the Attspd type.
        List<ExtraStatChance> attrChances = new List<ExtraStatChance>
        {
            new ExtraStatChance(detail.Hp, cfg.Fighter.StatisticType.Hp),
            new ExtraStatChance(detail.HpPer, cfg.Fighter.StatisticType.HpPer),
            new ExtraStatChance(detail.PhyAtt, cfg.Fighter.StatisticType.PhyAtt),
            new ExtraStatChance(detail.PhyAttPer, cfg.Fighter.StatisticType.PhyAttPer),
            new ExtraStatChance(detail.ApAtt, cfg.Fighter.StatisticType.ApAtt),
            new ExtraStatChance(detail.ApAttPer, cfg.Fighter.StatisticType.ApAttPer),
            new ExtraStatChance(detail.PhyDef, cfg.Fighter.StatisticType.PhyDef),
            new ExtraStatChance(detail.PhyDefPer, cfg.Fighter.StatisticType.PhyDefPer),
            new ExtraStatChance(detail.ApDef, cfg.Fighter.StatisticType.ApDef),
            new ExtraStatChance(detail.ApDefPer, cfg.Fighter.StatisticType.ApDefPer),
            new ExtraStatChance(detail.Critical, cfg.Fighter.StatisticType.Critical),
            new ExtraStatChance(detail.AttspdPer, cfg.Fighter.StatisticType.Attspd),
            new ExtraStatChance(detail.SpeedPer, cfg.Fighter.StatisticType.SpeedPer),
            new ExtraStatChance(detail.Evasion, cfg.Fighter.StatisticType.Evasion),
            new ExtraStatChance(detail.Resistance, cfg.Fighter.StatisticType.Resistance),
            new ExtraStatChance(detail.PhyDmg, cfg.Fighter.StatisticType.PhyDmg),
            new ExtraStatChance(detail.FireDmg, cfg.Fighter.StatisticType.FireDmg),
            new ExtraStatChance(detail.IceDmg, cfg.Fighter.StatisticType.IceDmg),
            new ExtraStatChance(detail.ThunderDmg, cfg.Fighter.StatisticType.ThunderDmg),
            new ExtraStatChance(detail.LightDmg, cfg.Fighter.StatisticType.LightDmg),
            new ExtraStatChance(detail.DarkDmg, cfg.Fighter.StatisticType.DarkDmg),
            new ExtraStatChance(detail.PoisonDmg, cfg.Fighter.StatisticType.PoisonDmg),
            new ExtraStatChance(detail.PhyPnt, cfg.Fighter.StatisticType.PhyPnt),
            new ExtraStatChance(detail.FirePnt, cfg.Fighter.StatisticType.FirePnt),
            new ExtraStatChance(detail.IcePnt, cfg.Fighter.StatisticType.IcePnt),
            new ExtraStatChance(detail.ThunderPnt, cfg.Fighter.StatisticType.ThunderPnt),
            new ExtraStatChance(detail.LightPnt, cfg.Fighter.StatisticType.LightPnt),
            new ExtraStatChance(detail.DarkPnt, cfg.Fighter.StatisticType.DarkPnt),
            new ExtraStatChance(detail.PoisonPnt, cfg.Fighter.StatisticType.PoisonPnt),
            new ExtraStatChance(detail.PhyResis, cfg.Fighter.StatisticType.PhyResis),
            new ExtraStatChance(detail.FireResis, cfg.Fighter.StatisticType.FireResis),
            new ExtraStatChance(detail.IceResis, cfg.Fighter.StatisticType.IceResis),
            new ExtraStatChance(detail.ThunderResis, cfg.Fighter.StatisticType.ThunderResis),
            new ExtraStatChance(detail.LightResis, cfg.Fighter.StatisticType.LightResis),
            new ExtraStatChance(detail.DarkResis, cfg.Fighter.StatisticType.DarkResis),
            new ExtraStatChance(detail.PoisonResis, cfg.Fighter.StatisticType.PoisonResis),
            new ExtraStatChance(detail.MpGet, cfg.Fighter.StatisticType.MpGet)
        };

        // 计算总权重
        float totalWeight = 0;
        foreach (var attr in attrChances)
        {
            // Zero and negative weights are kept out of the total, and the draw below skips them
            // too, so they can never be chosen.
            if (attr.Weight > 0)
            {
                totalWeight += attr.Weight;
            }
        }

        // 随机选择一个属性
        float randomPoint = UnityEngine.Random.Range(0, totalWeight);
        float currentWeight = 0;

        foreach (var attr in attrChances)
        {
            if (attr.Weight > 0)
            {
                currentWeight += attr.Weight;
                // Once the point falls below the running total, this stat is taken and valued as
                // base × 0.5 × 1.1^(levelRange - 1); at levelRange 3 that is 0.605 × base.
                if (randomPoint < currentWeight)
                {
                    // 计算属性的战力值
                    var value = GlobalConfig.GetAttributeValue(attr.Type) * RandBasicPercent * (float)Math.Pow((double)(1.1f), levelRange - 1);
                    return (attr.Type, value);
                }
            }
        }

        // 如果没有属性被选中（理论上不会发生）
        Debug.LogError("No valid attribute selected.");
        // This is reached when no weight is positive (the total is 0, the draw is 0 and no entry
        // is considered) or when the inclusive draw equals the total. The caller then gets Hp with
        // a value of 0.
        return (cfg.Fighter.StatisticType.Hp, 0);
    }

    /// <summary>
    /// Unlike GetExtraAttrProb, this returns every stat with a nonzero weight in detail instead of
    /// drawing one. Each is valued by GetStatValue and created with 0 as its third EquipAttr
    /// argument.
    /// </summary>
    public static List<EquipAttr> GetExtraAttr(cfg.Item.EquipmentRandDetail detail, int levelRange)
    {
         List<EquipAttr> attrChances = new List<EquipAttr>
         {
             new EquipAttr(cfg.Fighter.StatisticType.Hp, GetStatValue(cfg.Fighter.StatisticType.Hp, detail.Hp, levelRange),0),
            new EquipAttr(cfg.Fighter.StatisticType.HpPer, GetStatValue(cfg.Fighter.StatisticType.HpPer, detail.HpPer, levelRange),0),
            new EquipAttr(cfg.Fighter.StatisticType.PhyAtt, GetStatValue(cfg.Fighter.StatisticType.PhyAtt, detail.PhyAtt, levelRange),0),
            new EquipAttr(cfg.Fighter.StatisticType.PhyAttPer, GetStatValue(cfg.Fighter.StatisticType.PhyAttPer, detail.PhyAttPer, levelRange),0),
            new EquipAttr(cfg.Fighter.StatisticType.ApAtt, GetStatValue(cfg.Fighter.StatisticType.ApAtt, detail.ApAtt, levelRange),0),
            new EquipAttr(cfg.Fighter.StatisticType.ApAttPer, GetStatValue(cfg.Fighter.StatisticType.ApAttPer, detail.ApAttPer, levelRange),0),
            new EquipAttr(cfg.Fighter.StatisticType.PhyDef, GetStatValue(cfg.Fighter.StatisticType.PhyDef, detail.PhyDef, levelRange),0),
            new EquipAttr(cfg.Fighter.StatisticType.PhyDefPer, GetStatValue(cfg.Fighter.StatisticType.PhyDefPer, detail.PhyDefPer, levelRange),0),
            new EquipAttr(cfg.Fighter.StatisticType.ApDef, GetStatValue(cfg.Fighter.StatisticType.ApDef, detail.ApDef, levelRange),0),
            new EquipAttr(cfg.Fighter.StatisticType.ApDefPer, GetStatValue(cfg.Fighter.StatisticType.ApDefPer, detail.ApDefPer, levelRange),0),
            new EquipAttr(cfg.Fighter.StatisticType.Critical, GetStatValue(cfg.Fighter.StatisticType.Critical, detail.Critical, levelRange),0),
            new EquipAttr(cfg.Fighter.StatisticType.Attspd, GetStatValue(cfg.Fighter.StatisticType.Attspd, detail.AttspdPer, levelRange),0),
            new EquipAttr(cfg.Fighter.StatisticType.SpeedPer, GetStatValue(cfg.Fighter.StatisticType.SpeedPer, detail.SpeedPer, levelRange),0),
            new EquipAttr(cfg.Fighter.StatisticType.Evasion, GetStatValue(cfg.Fighter.StatisticType.Evasion, detail.Evasion, levelRange),0),
            new EquipAttr(cfg.Fighter.StatisticType.Resistance, GetStatValue(cfg.Fighter.StatisticType.Resistance, detail.Resistance, levelRange),0),
            new EquipAttr(cfg.Fighter.StatisticType.PhyDmg, GetStatValue(cfg.Fighter.StatisticType.PhyDmg, detail.PhyDmg, levelRange),0),
            new EquipAttr(cfg.Fighter.StatisticType.FireDmg, GetStatValue(cfg.Fighter.StatisticType.FireDmg, detail.FireDmg, levelRange),0),
            new EquipAttr(cfg.Fighter.StatisticType.IceDmg, GetStatValue(cfg.Fighter.StatisticType.IceDmg, detail.IceDmg, levelRange),0),
            new EquipAttr(cfg.Fighter.StatisticType.ThunderDmg, GetStatValue(cfg.Fighter.StatisticType.ThunderDmg, detail.ThunderDmg, levelRange),0),
            new EquipAttr(cfg.Fighter.StatisticType.LightDmg, GetStatValue(cfg.Fighter.StatisticType.LightDmg, detail.LightDmg, levelRange),0),
            new EquipAttr(cfg.Fighter.StatisticType.DarkDmg, GetStatValue(cfg.Fighter.StatisticType.DarkDmg, detail.DarkDmg, levelRange),0),
            new EquipAttr(cfg.Fighter.StatisticType.PoisonDmg, GetStatValue(cfg.Fighter.StatisticType.PoisonDmg, detail.PoisonDmg, levelRange),0),
            new EquipAttr(cfg.Fighter.StatisticType.PhyPnt, GetStatValue(cfg.Fighter.StatisticType.PhyPnt, detail.PhyPnt, levelRange),0),
            new EquipAttr(cfg.Fighter.StatisticType.FirePnt, GetStatValue(cfg.Fighter.StatisticType.FirePnt, detail.FirePnt, levelRange),0),
            new EquipAttr(cfg.Fighter.StatisticType.IcePnt, GetStatValue(cfg.Fighter.StatisticType.IcePnt, detail.IcePnt, levelRange),0),
            new EquipAttr(cfg.Fighter.StatisticType.ThunderPnt, GetStatValue(cfg.Fighter.StatisticType.ThunderPnt, detail.ThunderPnt, levelRange),0),
            new EquipAttr(cfg.Fighter.StatisticType.LightPnt, GetStatValue(cfg.Fighter.StatisticType.LightPnt, detail.LightPnt, levelRange),0),
            new EquipAttr(cfg.Fighter.StatisticType.DarkPnt, GetStatValue(cfg.Fighter.StatisticType.DarkPnt, detail.DarkPnt, levelRange),0),
            new EquipAttr(cfg.Fighter.StatisticType.PoisonPnt, GetStatValue(cfg.Fighter.StatisticType.PoisonPnt, detail.PoisonPnt, levelRange),0),
            new EquipAttr(cfg.Fighter.StatisticType.PhyResis, GetStatValue(cfg.Fighter.StatisticType.PhyResis, detail.PhyResis, levelRange),0),
            new EquipAttr(cfg.Fighter.StatisticType.FireResis, GetStatValue(cfg.Fighter.StatisticType.FireResis, detail.FireResis, levelRange),0),
            new EquipAttr(cfg.Fighter.StatisticType.IceResis, GetStatValue(cfg.Fighter.StatisticType.IceResis, detail.IceResis, levelRange),0),
            new EquipAttr(cfg.Fighter.StatisticType.ThunderResis, GetStatValue(cfg.Fighter.StatisticType.ThunderResis, detail.ThunderResis, levelRange),0),
            new EquipAttr(cfg.Fighter.StatisticType.LightResis, GetStatValue(cfg.Fighter.StatisticType.LightResis, detail.LightResis, levelRange),0),
            new EquipAttr(cfg.Fighter.StatisticType.DarkResis, GetStatValue(cfg.Fighter.StatisticType.DarkResis, detail.DarkResis, levelRange),0),
            new EquipAttr(cfg.Fighter.StatisticType.PoisonResis, GetStatValue(cfg.Fighter.StatisticType.PoisonResis, detail.PoisonResis, levelRange),0),
            new EquipAttr(cfg.Fighter.StatisticType.MpGet, GetStatValue(cfg.Fighter.StatisticType.MpGet, detail.MpGet, levelRange),0),
         };

        // Besides zero-weight stats, this also drops any stat whose configured base value made the
        // product zero or negative.
        attrChances.RemoveAll(x => x.Value <= 0);
        //排除概率为0的

        return attrChances;
    }

    // 计算属性的战力值
    static float GetStatValue(cfg.Fighter.StatisticType type, int weight, int levelRange)
    {
        // Only a zero weight is screened out here. Any other weight, including a negative one,
        // yields the same value, because the weight never enters the product.
        if (weight == 0)
        {
            return 0;
        }
        // This is the same formula as in GetExtraAttrProb; levelRange 1 gives exactly half the
        // base value.
        return EquipAttrProbCalculator.RandBasicPercent * GlobalConfig.GetAttributeValue(type) * (float)Math.Pow((double)(1.1f), levelRange - 1);
    }
    /// <summary>
    ///  根据概率，随机获得装备稀有度 1-5 1(白) 2(绿) 3(蓝) 4(紫) 5(金)
    /// </summary>
    /// <param name="detail"></param>
    /// <returns></returns>
    public static int GetEquipRare(cfg.Building.BuildingUpgradeDetail detail)
    { 
        // Each entry's position plus one is the rarity it weights.
        var probability = detail.BmRareProb; // BmRareProb 为包含概率权重的 List

        // 计算总权重
        float totalWeight = 0;
        foreach (var prob in probability)
        {
            totalWeight += prob;
        }

        // An empty or all-zero list gives rarity 1 without a draw.
        if (totalWeight <= 0)
        {
            return 1;
        }

        // 随机选择一个索引
        float randomPoint = UnityEngine.Random.Range(0, totalWeight);
        float currentWeight = 0;

        // With weights [50, 30, 15, 4, 1] and a point of 82, the walk passes 50 and 80 and stops
        // at 95, giving rarity 3. A draw equal to the total matches nothing and falls through to
        // 1.
        for (int i = 0; i < probability.Count; i++)
        {
            currentWeight += probability[i];
            if (randomPoint < currentWeight)
            {
                // 返回随机选择的索引
                return i + 1; // 因为索引从0开始，返回时加1
            }
        }

        // 如果没有选择任何索引（理论上不会发生），返回默认值
        return 1;
    }
}
