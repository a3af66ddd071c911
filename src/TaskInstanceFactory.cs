/*
 * Maps each registered TaskType value to a concrete task class and builds task instances from a
 * numeric type ID plus a parameter dictionary. One eagerly created instance fills the map once in
 * its private constructor. Create then checks the ID, looks up the class, creates it by reflection
 * and passes it the ID and parameters through SetParam. Every failure path logs an error and
 * returns null instead of throwing, so callers must check the result.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 任务实例工厂，使用ID来创建任务实例
/// </summary>
public class TaskInstanceFactory
{
    /// <summary>
    /// Created when the class is first used; the private constructor keeps this the only instance,
    /// so the registration table below is built exactly once.
    /// </summary>
    public static TaskInstanceFactory Instance { get; private set; } = new TaskInstanceFactory();
    
    /// <summary>
    /// Lookup from enum value to the runtime class to create; each class must derive from
    /// TaskInstance and have a public parameterless constructor, or the cast or Activator call in
    /// Create fails and is caught there.
    /// </summary>
    private readonly Dictionary<TaskType, Type> _taskTypeMap = new Dictionary<TaskType, Type>();

    private TaskInstanceFactory()
    {
        // Indexer assignment means a repeated key replaces the earlier class rather than throwing.
        // A TaskType value missing from this list is still a valid enum value, but Create rejects
        // it as unregistered.
        _taskTypeMap[TaskType.PassStage] = typeof(PassStageTask);
        _taskTypeMap[TaskType.CompleteBoss] = typeof(CompleteBossTask);
        _taskTypeMap[TaskType.FarmStage] = typeof(FarmStageTask);
        _taskTypeMap[TaskType.EnterStage] = typeof(EnterStageTask);
        _taskTypeMap[TaskType.StageFollowerMeet] = typeof(StageFollowerMeetTask);
        _taskTypeMap[TaskType.MultiShowTeamBattle] = typeof(MultiShowTeamBattleTask);
        _taskTypeMap[TaskType.CompleteHell] = typeof(CompleteHellTask);
        _taskTypeMap[TaskType.CumulativeHellStage] = typeof(CumulativeHellStageTask);
        _taskTypeMap[TaskType.ForgeEquipment] = typeof(ForgeEquipmentTask);
        _taskTypeMap[TaskType.DismantleEquipment] = typeof(DismantleEquipmentTask);
        _taskTypeMap[TaskType.AutoSellEquipment] = typeof(AutoSellEquipmentTask);
        _taskTypeMap[TaskType.CraftEquipmentRare] = typeof(CraftEquipmentRareTask);
        _taskTypeMap[TaskType.CraftLegendaryEquipment] = typeof(CraftLegendaryEquipmentTask);
        _taskTypeMap[TaskType.AddEnchantedEquipment] = typeof(AddEnchantEquipmentTask);
        _taskTypeMap[TaskType.ReEnchantEquipment] = typeof(ReEnchantEquipmentTask);
        _taskTypeMap[TaskType.HasWantedEquipment] = typeof(HasWantedEquipmentTask);
        _taskTypeMap[TaskType.CraftEquipmentWithStat] = typeof(CraftEquipmentWithStatTask);
        _taskTypeMap[TaskType.CraftEquipmentWithRareAndType] = typeof(CraftEquipmentWithRareAndTypeTask);
        _taskTypeMap[TaskType.EnchantEquipmentWithStat] = typeof(EnchantEquipmentWithStatTask);
        _taskTypeMap[TaskType.CraftEquipmentWithStatAndType] = typeof(CraftEquipmentWithStatAndTypeTask);
        _taskTypeMap[TaskType.CraftEquipmentWithEquipType] = typeof(CraftEquipmentWithEquipTypeTask);
        _taskTypeMap[TaskType.SellEquipment] = typeof(SellEquipmentTask);
        _taskTypeMap[TaskType.ShopPurchaseByType] = typeof(ShopPurchaseByTypeTask);
        _taskTypeMap[TaskType.ShopPurchase] = typeof(ShopPurchaseTask);
        _taskTypeMap[TaskType.AuctionPurchase] = typeof(AuctionPurchaseTask);
        _taskTypeMap[TaskType.BoardItem] = typeof(BoardItemTask);
        _taskTypeMap[TaskType.BoardItemByType] = typeof(BoardItemByTypeTask);
        _taskTypeMap[TaskType.ReachLevel] = typeof(ReachLevelTask);
        _taskTypeMap[TaskType.JobChange] = typeof(JobChangeTask);
        _taskTypeMap[TaskType.JobRankChange] = typeof(JobRankChangeTask);
        _taskTypeMap[TaskType.FullGearHigherLevel] = typeof(FullGearHigherLevelTask);
        _taskTypeMap[TaskType.FighterEquipEquipment] = typeof(FighterEquipEquipmentTask);
        _taskTypeMap[TaskType.CumJobRankChange] = typeof(CumJobRankChangeTask);
        _taskTypeMap[TaskType.UnlockClassByRank] = typeof(UnlockClassByRankTask);
        _taskTypeMap[TaskType.RecruitAdventurer] = typeof(RecruitAdventurerTask);
        _taskTypeMap[TaskType.CumRecruitCharacter] = typeof(CumRecruitCharacterTask);
        _taskTypeMap[TaskType.RecruitRoleAdventurer] = typeof(RecruitRoleAdventurerTask);
        _taskTypeMap[TaskType.RecruitAdventurerWithRank] = typeof(RecruitAdventurerWithRankTask);
        _taskTypeMap[TaskType.CumRecruitRoleAdventurer] = typeof(CumRecruitRoleAdventurerTask);
        _taskTypeMap[TaskType.DefeatEnemy] = typeof(DefeatEnemyTask);
        _taskTypeMap[TaskType.CumPlayerSkill] = typeof(CumulativePlayerSkillTask);
        _taskTypeMap[TaskType.FighterUseSkill] = typeof(FighterUseSkillTask);
        _taskTypeMap[TaskType.FighterAssistKill] = typeof(FighterAssistKillTask);
        _taskTypeMap[TaskType.DefeatMainClassEnemy] = typeof(DefeatMainClassEnemyTask);
        _taskTypeMap[TaskType.DefeatClassSummon] = typeof(DefeatClassSummonTask);
        _taskTypeMap[TaskType.BuildStructure] = typeof(BuildStructureTask);
        _taskTypeMap[TaskType.UpgradeStructure] = typeof(UpgradeStructureTask);
        _taskTypeMap[TaskType.GainGold] = typeof(GainGoldTask);
        _taskTypeMap[TaskType.UseGold] = typeof(UseGoldTask);
        _taskTypeMap[TaskType.HasFollower] = typeof(HasFollowerTask);
        _taskTypeMap[TaskType.ExploreStageWithDuration] = typeof(ExploreStageWithDurationTask);
        _taskTypeMap[TaskType.CreateTeam] = typeof(CreateTeamTask);
        _taskTypeMap[TaskType.OwnHighLevelTeams] = typeof(OwnHighLevelTeamsTask);
        _taskTypeMap[TaskType.HasFighterInTeam] = typeof(HasFighterInTeamTask);
        _taskTypeMap[TaskType.MaxOutTeam] = typeof(MaxOutTeamTask);
        _taskTypeMap[TaskType.RandDefeatEnemy] = typeof(RandDefeatEnemyTask);
        _taskTypeMap[TaskType.RandForgeEquipmentType] = typeof(RandForgeEquipmentTypeTask);
        _taskTypeMap[TaskType.RandShopPurchaseByType] = typeof(RandShopPurchaseByTypeTask);
        _taskTypeMap[TaskType.RandFarmStage] = typeof(RandFarmStageTask);
        _taskTypeMap[TaskType.RandUseGold] = typeof(RandUseGoldTask);
        _taskTypeMap[TaskType.RandUseExperience] = typeof(RandUseExperienceTask);
        _taskTypeMap[TaskType.RandDefeatEnemyMainClass] = typeof(RandDefeatEnemyMainClassTask);
        _taskTypeMap[TaskType.TowerComplete] = typeof(TowerCompleteTask);
    }

    /// <summary>
    /// 使用任务ID和参数创建任务实例
    /// </summary>
    /// <param name="taskTypeId">任务类型ID</param>
    /// <param name="param">任务参数字典</param>
    public TaskInstance Create(int taskTypeId, Dictionary<string, float> param)
    {
        // A null dictionary is rejected before any lookup, so SetParam never receives null from
        // this method.
        if (param == null)
        {
            Debug.LogError("任务参数不能为空");
            return null;
        }

        // Casting any int to an enum succeeds in C#, so this check separates an ID with no enum
        // member from a member that has no registered class, and each case gets its own error log.
        if (!Enum.IsDefined(typeof(TaskType), taskTypeId))
        {
            Debug.LogError($"无效的任务类型ID: {taskTypeId}");
            return null;
        }
        
        var taskType = (TaskType)taskTypeId;
        // For example, the ID of TaskType.GainGold resolves here to typeof(GainGoldTask).
        if (!_taskTypeMap.TryGetValue(taskType, out Type type))
        {
            Debug.LogError($"未注册的任务类型ID: {taskTypeId}");
            return null;
        }

        TaskInstance instance;
        try
        {
            // Reflection needs a public parameterless constructor; a missing one, a constructor
            // that throws, or a type that is not a TaskInstance all land in the catch below.
            instance = (TaskInstance)Activator.CreateInstance(type);
            // SetParam runs inside the try, so an exception from it also yields null and the
            // partly set up instance is dropped.
            instance.SetParam(taskTypeId, param);
            return instance;
        }
        catch (Exception e)
        {
            // Logs the exception message together with the target type, so the failing
            // registration can be identified, then returns null.
            Debug.LogError($"创建任务实例失败：{e.Message} {type}");
            return null;
        }
    }
}
