using System;

/// <summary>
/// 交易栏物品数据（存档用）
/// - 普通物品 IsEquipment=false，ItemId=TableId
/// - 装备 IsEquipment=true，Equipment 有值
/// </summary>
[Serializable]
public class ShopBoardItemSaveData
{
    /// <summary>
    /// Only one of ItemId or Equipment is meaningful, depending on IsEquipment.
    /// </summary>
    public bool IsEquipment;
    public int ItemId;
    public double Amount;
    public EquipmentObject Equipment; // 装备序列化字段
}
