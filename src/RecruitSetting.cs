/*
 * Auto-recruit filter settings: a class type, lists of class and passive filter ids, a minimum
 * grade for each talent dimension and a minimum total rarity, with IsActive switching the whole
 * setting on or off. Clone gives an independent copy and ToString prints every field.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 自动招募设置类
/// - 管理招募过滤配置
/// - IsActive 字段控制是否启用自动招募
/// </summary>
[Serializable]
public class RecruitSetting
{
    public bool IsActive;
    public int ClassType;
    public List<int> ClassFilters;
    public List<int> PassiveFilters;
    public List<int> MinTalentLevels;
    public int MinTotalRare;

    public RecruitSetting()
    {
        IsActive = false;
        ClassType = 1;
        ClassFilters = new List<int>();
        PassiveFilters = new List<int>();
        // One entry per talent dimension.
        MinTalentLevels = new List<int> { 0, 0, 0, 0, 0, 0 }; // 各维度最低档（0 = F 级默认值）
        MinTotalRare = 0;
    }

    /// <summary>
    /// Copies each list, so editing the clone's filters leaves this instance untouched; it needs
    /// none of the three lists to be null.
    /// </summary>
    public RecruitSetting Clone()
    {
        return new RecruitSetting
        {
            IsActive = this.IsActive,
            ClassType = this.ClassType,
            ClassFilters = new List<int>(this.ClassFilters),
            PassiveFilters = new List<int>(this.PassiveFilters),
            MinTalentLevels = new List<int>(this.MinTalentLevels),
            MinTotalRare = this.MinTotalRare,
        };
    }

    public override string ToString()
    {
        return $"IsActive={IsActive}, ClassType={ClassType}, " +
               $"ClassFilters=[{string.Join(", ", ClassFilters)}], " +
               $"PassiveFilters=[{string.Join(", ", PassiveFilters)}], " +
               $"MinTalentLevels=[{string.Join(", ", MinTalentLevels)}], " +
               $"MinTotalRare={MinTotalRare}";
    }
}
