/*
 * Parses one JSON object into a row of six integer lists, a key and a string, checking the JSON
 * type of every field before reading it. The AutoEquip table calls DeserializeAutoEquipDetail,
 * which just runs the constructor. Any wrong-typed field throws SerializationException, so no
 * partially filled row is returned. ToString prints every field in declaration order.
 */
namespace cfg.Item
{
public sealed class AutoEquipDetail : Luban.BeanBase
{
    public AutoEquipDetail(SimpleJSON.JSONNode _buf) 
    {
        // This is the key field: the AutoEquip table indexes rows by it, so it must be a JSON
        // number.
        if(!_buf["subClassID"].IsNumber) { throw new Luban.SerializationException(); } SubClassID = (int)_buf["subClassID"];
        {
            // All six list fields follow the same pattern. The value must be a JSON array, and the
            // list is presized to its element count. Every element must be a number or the whole
            // row fails. An empty array yields an empty list, not null. For example, [3, 7]
            // becomes a list holding 3 then 7.
            if(!_buf["weaponType"].IsArray) { throw new Luban.SerializationException(); }
            WeaponType = new System.Collections.Generic.List<int>(_buf["weaponType"].Count);
            foreach(SimpleJSON.JSONNode __e0 in _buf["weaponType"].Children)
            {
                // The check runs per element, so an array such as [1, "x"] adds 1 and then throws
                // on the second element.
                int __v0;                if(!__e0.IsNumber) { throw new Luban.SerializationException(); } __v0 = (int)__e0; 
                WeaponType.Add(__v0);
            }
        }
        {
            if(!_buf["weaponStat"].IsArray) { throw new Luban.SerializationException(); }
            WeaponStat = new System.Collections.Generic.List<int>(_buf["weaponStat"].Count);
            foreach(SimpleJSON.JSONNode __e0 in _buf["weaponStat"].Children)
            {
                int __v0;                if(!__e0.IsNumber) { throw new Luban.SerializationException(); } __v0 = (int)__e0; 
                WeaponStat.Add(__v0);
            }
        }
        {
            if(!_buf["armorType"].IsArray) { throw new Luban.SerializationException(); }
            ArmorType = new System.Collections.Generic.List<int>(_buf["armorType"].Count);
            foreach(SimpleJSON.JSONNode __e0 in _buf["armorType"].Children)
            {
                int __v0;                if(!__e0.IsNumber) { throw new Luban.SerializationException(); } __v0 = (int)__e0; 
                ArmorType.Add(__v0);
            }
        }
        {
            if(!_buf["armorStat"].IsArray) { throw new Luban.SerializationException(); }
            ArmorStat = new System.Collections.Generic.List<int>(_buf["armorStat"].Count);
            foreach(SimpleJSON.JSONNode __e0 in _buf["armorStat"].Children)
            {
                int __v0;                if(!__e0.IsNumber) { throw new Luban.SerializationException(); } __v0 = (int)__e0; 
                ArmorStat.Add(__v0);
            }
        }
        {
            if(!_buf["accessoryType"].IsArray) { throw new Luban.SerializationException(); }
            AccessoryType = new System.Collections.Generic.List<int>(_buf["accessoryType"].Count);
            foreach(SimpleJSON.JSONNode __e0 in _buf["accessoryType"].Children)
            {
                int __v0;                if(!__e0.IsNumber) { throw new Luban.SerializationException(); } __v0 = (int)__e0; 
                AccessoryType.Add(__v0);
            }
        }
        {
            if(!_buf["accessoryStat"].IsArray) { throw new Luban.SerializationException(); }
            AccessoryStat = new System.Collections.Generic.List<int>(_buf["accessoryStat"].Count);
            foreach(SimpleJSON.JSONNode __e0 in _buf["accessoryStat"].Children)
            {
                int __v0;                if(!__e0.IsNumber) { throw new Luban.SerializationException(); } __v0 = (int)__e0; 
                AccessoryStat.Add(__v0);
            }
        }
        // Extrainfo must be a JSON string; a numeric value fails the IsString check and throws.
        if(!_buf["extrainfo"].IsString) { throw new Luban.SerializationException(); } Extrainfo = (string)_buf["extrainfo"];
    }

    public static AutoEquipDetail DeserializeAutoEquipDetail(SimpleJSON.JSONNode _buf)
    {
        return new AutoEquipDetail(_buf);
    }

    /// <summary>
    /// Readonly fields, each assigned once in the constructor, in the same order as their JSON keys
    /// are read.
    /// </summary>
    public readonly int SubClassID;
    public readonly System.Collections.Generic.List<int> WeaponType;
    public readonly System.Collections.Generic.List<int> WeaponStat;
    public readonly System.Collections.Generic.List<int> ArmorType;
    public readonly System.Collections.Generic.List<int> ArmorStat;
    public readonly System.Collections.Generic.List<int> AccessoryType;
    public readonly System.Collections.Generic.List<int> AccessoryStat;
    public readonly string Extrainfo;
   
    public const int __ID__ = 337968791;
    /// <summary>
    /// Returns the fixed constant above, which is the same for every instance of this class.
    /// </summary>
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// Has no body because no field holds a bean that would need the tables. It exists so that
    /// AutoEquip.ResolveRef can call it on every row.
    /// </summary>
    public void ResolveRef(Tables tables)
    {
        
    }

    public override string ToString()
    {
        // List fields are rendered through Luban.StringUtil.CollectionToString. A comma follows
        // each field, including the last one before the closing brace.
        return "{ "
        + "subClassID:" + SubClassID + ","
        + "weaponType:" + Luban.StringUtil.CollectionToString(WeaponType) + ","
        + "weaponStat:" + Luban.StringUtil.CollectionToString(WeaponStat) + ","
        + "armorType:" + Luban.StringUtil.CollectionToString(ArmorType) + ","
        + "armorStat:" + Luban.StringUtil.CollectionToString(ArmorStat) + ","
        + "accessoryType:" + Luban.StringUtil.CollectionToString(AccessoryType) + ","
        + "accessoryStat:" + Luban.StringUtil.CollectionToString(AccessoryStat) + ","
        + "extrainfo:" + Extrainfo + ","
        + "}";
    }
}
}
