/*
 * Root object of a save, gathering player data with shop, tavern, forge, quest, exploration and
 * battle-resume state into one serializable graph. Most collections are created as empty
 * containers when a SaveData is constructed. playerData and the two tavern wine arrays start as
 * null, so readers must check them before use.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class SaveData
{
    public PlayerData playerData;
    
    public long ShopNextRefillGameMinutes; // 特殊购买更新时间

    // ----------新增酒馆持久化数据--------
    public bool[] TavernConfiguredWines;
    public bool[] TavernActiveWines;
    public int TavernRefreshCount;
    public double TavernNextResetMinutes;
    public int ShopRefreshCount;
    public double ShopNextResetMinutes;

    // ----------改变存档序列化--------
    public Dictionary<string, FighterObject> FighterObjectDict = new Dictionary<string, FighterObject>();
    /// <summary>
    /// Auto-recruited fighters are kept in their own list, apart from FighterObjectDict, which keys
    /// fighters by id string.
    /// </summary>
    public List<FighterObject> AutoRecFightersList = new List<FighterObject>();
    public Dictionary<string, FighterTeam> TeamDict = new Dictionary<string, FighterTeam>();
    public List<EquipmentObject> EquipmentObjects = new List<EquipmentObject>();
    public List<EquipmentObject> TempStorageObject = new List<EquipmentObject>();
    /// <summary>
    /// Material amounts are doubles keyed by int type id, unlike MaterialObject, whose quantity is
    /// an int.
    /// </summary>
    public Dictionary<int, double> MaterialObjects = new Dictionary<int, double>();
    public List<ForgeQueueSaveData> ForgeQueueSaveDatas = new List<ForgeQueueSaveData>();
    public List<QuestSaveData> QuestSaveDatas = new List<QuestSaveData>();
    public Dictionary<int, int> ShopDynamicStock = new Dictionary<int, int>(); // 锻造商店动态库存持久化

    // 商店购物车持久化（key = 配方列表中的 FormulaObject.Id）
    public List<int> ShopCartTableIds = new List<int>();
    /// <summary>
    /// Cart state is held as three separate int lists rather than one list of records, so nothing
    /// in the type keeps them the same length.
    /// </summary>
    public List<int> ShopCartCosts = new List<int>();
    public List<int> ShopCartAmounts = new List<int>();

    // 酒馆招募列表
    public List<FighterObject> TavernRecruitList = new List<FighterObject>();
    
    // 自动招募设置列表（按职业独立存储）
    public List<RecruitSettingSaveData> AutoRecruitSettings = new List<RecruitSettingSaveData>();
    
    // ---------- 商店交易栏 ----------

    /// <summary>交易栏物品数据</summary>
    public List<ShopBoardItemSaveData> ShopBoardItems = new List<ShopBoardItemSaveData>();

    // ---------- 商店拍卖会 ----------
    public ShopAuctionSaveData ShopAuctionData = new ShopAuctionSaveData();
    
    // ---------- 商品自动购入设置 ----------
    
    /// <summary>勾选自动购入的商品ID列表（Table Id）</summary>
    public List<int> ShopAutoBuyTableIds = new List<int>();
    
    /// <summary>对应的持久化单价（无折扣原价）</summary>
    public List<int> ShopAutoBuyCosts = new List<int>();

    // ---------- 探索阶段 -----------
    public List<int> ExploreDeployStages = new List<int>();
    public List<ExploreDeployInfo> ExploreDeployInfos = new List<ExploreDeployInfo>();

    // ---------- 战斗恢复数据 ----------
    /// <summary>
    /// 活跃战斗恢复数据列表，用于强制自动战斗场景下存档恢复
    /// </summary>
    public List<BattleResumeSaveData> BattleResumeDatas = new List<BattleResumeSaveData>();
}

/// <summary>
/// Same shape as ActiveBattleSaveData except that StageType is the StageManagerType enum rather
/// than an int.
/// </summary>
[Serializable]
public class BattleResumeSaveData
{
    /// <summary> 队伍索引 </summary>
    public int ShowTeamIndex;
    /// <summary> 关卡类型 </summary>
    public StageManagerType StageType;
    /// <summary> 关卡索引 </summary>
    public int StageIndex;
    /// <summary> 队伍成员索引列表 </summary>
    public List<int> TeamIndices = new List<int>();
}
