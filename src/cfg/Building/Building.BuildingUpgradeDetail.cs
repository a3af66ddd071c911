/*
 * Holds one parsed row of building-upgrade settings, read from a JSON object node into readonly
 * fields that cover upgrade costs and per-level values for several building functions. The
 * constructor checks each key's node type before converting it and throws a serialization
 * exception at the first mismatch, so a half-filled instance is never returned. The Upgrade table
 * builds each row through the static factory. ResolveRef then passes the tables object down to the
 * extra-cost materials, and ToString renders every field for debugging.
 */
namespace cfg.Building
{
/// <summary>
/// Only the references of the readonly fields are fixed, so any holder can still change the
/// contents of the three list fields.
/// </summary>
public sealed class BuildingUpgradeDetail :  Luban.BeanBase 
{
    /// <summary>
    /// Keys are read in declaration order, and a key whose node is the wrong kind (for example a
    /// string where a number is expected) throws SerializationException before its field is set.
    /// Lists are pre-sized from the array's Count and filled in array order, so an empty array
    /// gives an empty list, not null. Every extraCost element must be a JSON object and is built by
    /// UpgradeMaterial.DeserializeUpgradeMaterial. Every tTierWeight and bmRareProb element must be
    /// a number and is cast to float.
    /// </summary>
    public BuildingUpgradeDetail(SimpleJSON.JSONNode _buf) 
    {
        // Level is also the key the Upgrade table indexes rows by, so it must be unique across the
        // table.
        if(!_buf["level"].IsNumber) { throw new Luban.SerializationException(); }  Level = (int)_buf["level"]; 
        if(!_buf["woodCost"].IsNumber) { throw new Luban.SerializationException(); }  WoodCost = (int)_buf["woodCost"]; 
        if(!_buf["stoneCost"].IsNumber) { throw new Luban.SerializationException(); }  StoneCost = (int)_buf["stoneCost"]; 
        // The three base costs are plain ints, and any further materials come from the extraCost
        // array parsed next.
        if(!_buf["goldCost"].IsNumber) { throw new Luban.SerializationException(); }  GoldCost = (int)_buf["goldCost"]; 
        { if(!_buf["extraCost"].IsArray) { throw new Luban.SerializationException(); } ExtraCost = new System.Collections.Generic.List<cfg.Facility.UpgradeMaterial>(_buf["extraCost"].Count); foreach(SimpleJSON.JSONNode __e in _buf["extraCost"].Children) { if(!__e.IsObject) { throw new Luban.SerializationException(); }  cfg.Facility.UpgradeMaterial __v;  __v = cfg.Facility.UpgradeMaterial.DeserializeUpgradeMaterial(__e);  ExtraCost.Add(__v); }   }
        if(!_buf["bfLevelCap"].IsNumber) { throw new Luban.SerializationException(); }  BfLevelCap = (int)_buf["bfLevelCap"]; 
        if(!_buf["bfTeamNum"].IsNumber) { throw new Luban.SerializationException(); }  BfTeamNum = (int)_buf["bfTeamNum"]; 
        if(!_buf["bfTeamCost"].IsNumber) { throw new Luban.SerializationException(); }  BfTeamCost = (int)_buf["bfTeamCost"]; 
        if(!_buf["bfRandQuestNum"].IsNumber) { throw new Luban.SerializationException(); }  BfRandQuestNum = (int)_buf["bfRandQuestNum"]; 
        if(!_buf["bfRandQuestMax"].IsNumber) { throw new Luban.SerializationException(); }  BfRandQuestMax = (int)_buf["bfRandQuestMax"]; 
        { if(!_buf["tTierWeight"].IsArray) { throw new Luban.SerializationException(); } TTierWeight = new System.Collections.Generic.List<float>(_buf["tTierWeight"].Count); foreach(SimpleJSON.JSONNode __e in _buf["tTierWeight"].Children) { if(!__e.IsNumber) { throw new Luban.SerializationException(); }  float __v;  __v = (float)(__e);  TTierWeight.Add(__v); }   }
        if(!_buf["tavernQuota"].IsNumber) { throw new Luban.SerializationException(); }  TavernQuota = (int)_buf["tavernQuota"]; 
        // tTalentCap is the only scalar field read as a string, so the JSON must hold it in
        // quotes; a numeric value here fails the IsString check and throws.
        if(!_buf["tTalentCap"].IsString) { throw new Luban.SerializationException(); }  TTalentCap = (string)_buf["tTalentCap"]; 
        // Several fields from here on are floats, but the check is still IsNumber, so both whole
        // and fractional JSON numbers pass and are cast to float.
        if(!_buf["sRefillDays"].IsNumber) { throw new Luban.SerializationException(); }  SRefillDays = (float)_buf["sRefillDays"]; 
        if(!_buf["sSellBonus"].IsNumber) { throw new Luban.SerializationException(); }  SSellBonus = (float)_buf["sSellBonus"]; 
        if(!_buf["sBuyDiscount"].IsNumber) { throw new Luban.SerializationException(); }  SBuyDiscount = (float)_buf["sBuyDiscount"]; 
        if(!_buf["sBoardSpace"].IsNumber) { throw new Luban.SerializationException(); }  SBoardSpace = (int)_buf["sBoardSpace"]; 
        if(!_buf["bmUnlock"].IsNumber) { throw new Luban.SerializationException(); }  BmUnlock = (int)_buf["bmUnlock"]; 
        if(!_buf["bmCraftingSpeedBonus"].IsNumber) { throw new Luban.SerializationException(); }  BmCraftingSpeedBonus = (float)_buf["bmCraftingSpeedBonus"]; 
        { if(!_buf["bmRareProb"].IsArray) { throw new Luban.SerializationException(); } BmRareProb = new System.Collections.Generic.List<float>(_buf["bmRareProb"].Count); foreach(SimpleJSON.JSONNode __e in _buf["bmRareProb"].Children) { if(!__e.IsNumber) { throw new Luban.SerializationException(); }  float __v;  __v = (float)(__e);  BmRareProb.Add(__v); }   }
        if(!_buf["bmSellBonus"].IsNumber) { throw new Luban.SerializationException(); }  BmSellBonus = (float)_buf["bmSellBonus"]; 
        if(!_buf["bmEnchantDiscount"].IsNumber) { throw new Luban.SerializationException(); }  BmEnchantDiscount = (float)_buf["bmEnchantDiscount"]; 
        if(!_buf["trainCharTier"].IsNumber) { throw new Luban.SerializationException(); }  TrainCharTier = (int)_buf["trainCharTier"]; 
        if(!_buf["trainCharDiscount"].IsNumber) { throw new Luban.SerializationException(); }  TrainCharDiscount = (float)_buf["trainCharDiscount"]; 
        if(!_buf["eCurrencyBonus"].IsNumber) { throw new Luban.SerializationException(); }  ECurrencyBonus = (float)_buf["eCurrencyBonus"]; 
        if(!_buf["eDeployTeam"].IsNumber) { throw new Luban.SerializationException(); }  EDeployTeam = (int)_buf["eDeployTeam"]; 
    }

    /// <summary>
    /// The Upgrade table calls this factory, which does nothing beyond calling the constructor and
    /// so throws under the same conditions.
    /// </summary>
    public static BuildingUpgradeDetail DeserializeBuildingUpgradeDetail(SimpleJSON.JSONNode _buf)
    {
        return new cfg.Building.BuildingUpgradeDetail(_buf);
    }

    /// <summary>
    /// 等级
    /// </summary>
    public readonly int Level;
    /// <summary>
    /// 升级所需木头
    /// </summary>
    public readonly int WoodCost;
    /// <summary>
    /// 升级所需石头
    /// </summary>
    public readonly int StoneCost;
    /// <summary>
    /// gold
    /// </summary>
    public readonly int GoldCost;
    /// <summary>
    /// 额外升级素材
    /// </summary>
    public readonly System.Collections.Generic.List<cfg.Facility.UpgradeMaterial> ExtraCost;
    /// <summary>
    /// 冒险团队等级上限
    /// </summary>
    public readonly int BfLevelCap;
    /// <summary>
    /// 可雇佣冒险团队数
    /// </summary>
    public readonly int BfTeamNum;
    /// <summary>
    /// 冒险团队雇佣价格
    /// </summary>
    public readonly int BfTeamCost;
    /// <summary>
    /// 冒险团队每日随机任务数量
    /// </summary>
    public readonly int BfRandQuestNum;
    /// <summary>
    /// 冒险团队每日随机任务数量最大值
    /// </summary>
    public readonly int BfRandQuestMax;
    /// <summary>
    /// 酒馆品级权重
    /// </summary>
    public readonly System.Collections.Generic.List<float> TTierWeight;
    /// <summary>
    /// 酒馆随机名额
    /// </summary>
    public readonly int TavernQuota;
    /// <summary>
    /// 酒馆天赋数量增益
    /// </summary>
    public readonly string TTalentCap;
    /// <summary>
    /// 商店刷新周期天数
    /// </summary>
    public readonly float SRefillDays;
    /// <summary>
    /// 商店回收物品的价格加成
    /// </summary>
    public readonly float SSellBonus;
    /// <summary>
    /// 商店买家需支付价格减免百分比
    /// </summary>
    public readonly float SBuyDiscount;
    /// <summary>
    /// 并行订单数上限
    /// </summary>
    public readonly int SBoardSpace;
    /// <summary>
    /// 锻造开放等级
    /// </summary>
    public readonly int BmUnlock;
    /// <summary>
    /// 锻造速度倍率
    /// </summary>
    public readonly float BmCraftingSpeedBonus;
    /// <summary>
    /// 锻造出现概率
    /// </summary>
    public readonly System.Collections.Generic.List<float> BmRareProb;
    /// <summary>
    /// 变卖装备获取货币加成
    /// </summary>
    public readonly float BmSellBonus;
    /// <summary>
    /// 附魔价格百分比
    /// </summary>
    public readonly float BmEnchantDiscount;
    /// <summary>
    /// 可培训的最高人物等级
    /// </summary>
    public readonly int TrainCharTier;
    /// <summary>
    /// 人物培训价格加成
    /// </summary>
    public readonly float TrainCharDiscount;
    /// <summary>
    /// 出征奖励货币加成
    /// </summary>
    public readonly float ECurrencyBonus;
    /// <summary>
    /// 可出征队伍数
    /// </summary>
    public readonly int EDeployTeam;
   
    /// <summary>
    /// GetTypeId returns this fixed identifier, which names the bean type rather than an instance,
    /// so every row returns the same value.
    /// </summary>
    public const int __ID__ = -2074971265;
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// Only ExtraCost is forwarded, because it is the one field holding nested beans, and the
    /// null-conditional call skips null elements. The constructor either assigns the list or
    /// throws, so the list itself is non-null once construction has finished.
    /// </summary>
    public  void ResolveRef(Tables tables)
    {
        foreach (var _e in ExtraCost) { _e?.ResolveRef(tables); }
    }

    /// <summary>
    /// Builds a one-line dump such as "{ level:2,woodCost:100,...,eDeployTeam:1,}", with list
    /// fields rendered through StringUtil.CollectionToString and a comma after every field,
    /// including the last.
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "level:" + Level + ","
        + "woodCost:" + WoodCost + ","
        + "stoneCost:" + StoneCost + ","
        + "goldCost:" + GoldCost + ","
        + "extraCost:" + Luban.StringUtil.CollectionToString(ExtraCost) + ","
        + "bfLevelCap:" + BfLevelCap + ","
        + "bfTeamNum:" + BfTeamNum + ","
        + "bfTeamCost:" + BfTeamCost + ","
        + "bfRandQuestNum:" + BfRandQuestNum + ","
        + "bfRandQuestMax:" + BfRandQuestMax + ","
        + "tTierWeight:" + Luban.StringUtil.CollectionToString(TTierWeight) + ","
        + "tavernQuota:" + TavernQuota + ","
        + "tTalentCap:" + TTalentCap + ","
        + "sRefillDays:" + SRefillDays + ","
        + "sSellBonus:" + SSellBonus + ","
        + "sBuyDiscount:" + SBuyDiscount + ","
        + "sBoardSpace:" + SBoardSpace + ","
        + "bmUnlock:" + BmUnlock + ","
        + "bmCraftingSpeedBonus:" + BmCraftingSpeedBonus + ","
        + "bmRareProb:" + Luban.StringUtil.CollectionToString(BmRareProb) + ","
        + "bmSellBonus:" + BmSellBonus + ","
        + "bmEnchantDiscount:" + BmEnchantDiscount + ","
        + "trainCharTier:" + TrainCharTier + ","
        + "trainCharDiscount:" + TrainCharDiscount + ","
        + "eCurrencyBonus:" + ECurrencyBonus + ","
        + "eDeployTeam:" + EDeployTeam + ","
        + "}";
    }
}
}
