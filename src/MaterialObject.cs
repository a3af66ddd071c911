/*
 * Plain data types: a material type with an integer quantity, and a minion with type and level
 * whose health and mana start as NaN.
 */
using System;
using UnityEngine;


[Serializable]
public struct MaterialObject
{
    public int Type;       // 材料类型（如金币、材料A等）
    public int Quantity;   // 材料数量

    // 构造函数
    public MaterialObject(int type, int quantity)
    {
        Type = type;
        Quantity = quantity;
    }
}

public class MinionObject
{
    public cfg.Fighter.MinionTypes Type = 0;
    public int Level = 0;


    public float Health = float.NaN;
    public float Mana = float.NaN;
}
