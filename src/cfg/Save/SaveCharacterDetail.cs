/*
 * Reads one saved character record from a JSON object. It has eight fields, and each must be a
 * JSON number or SerializationException is thrown at the first failure, in declaration order.
 * PassiveID converts to float and the other seven to int. Nothing here refers to other tables, so
 * ResolveRef only runs its hook.
 */
namespace cfg.Save
{
public sealed partial class SaveCharacterDetail :  Luban.BeanBase 
{
    public SaveCharacterDetail(SimpleJSON.JSONNode _buf) 
    {
        // idCharSave is checked first, so a record missing it fails before idChar is read.
        if(!_buf["idCharSave"].IsNumber) throw new Luban.SerializationException(); IdCharSave = _buf["idCharSave"]; 
        if(!_buf["idChar"].IsNumber) throw new Luban.SerializationException(); IdChar = _buf["idChar"]; 
        if(!_buf["charLevel"].IsNumber) throw new Luban.SerializationException(); CharLevel = _buf["charLevel"]; 
        if(!_buf["exp"].IsNumber) throw new Luban.SerializationException(); Exp = _buf["exp"]; 
        if(!_buf["weaponID"].IsNumber) throw new Luban.SerializationException(); WeaponID = _buf["weaponID"]; 
        if(!_buf["armorID"].IsNumber) throw new Luban.SerializationException(); ArmorID = _buf["armorID"]; 
        if(!_buf["accessoryID"].IsNumber) throw new Luban.SerializationException(); AccessoryID = _buf["accessoryID"]; 
        // passiveID is the last field checked. A record that reaches PostInit has all eight values
        // set.
        if(!_buf["passiveID"].IsNumber) throw new Luban.SerializationException(); PassiveID = _buf["passiveID"]; 
        PostInit();
    }

    public static SaveCharacterDetail DeserializeSaveCharacterDetail(SimpleJSON.JSONNode _buf)
    {
        return new Save.SaveCharacterDetail(_buf);
    }

    /// <summary>
    /// 存档ID
    /// </summary>
    public readonly int IdCharSave;
    /// <summary>
    /// 角色ID
    /// </summary>
    public readonly int IdChar;
    /// <summary>
    /// 等级
    /// </summary>
    public readonly int CharLevel;
    /// <summary>
    /// 经验值
    /// </summary>
    public readonly int Exp;
    /// <summary>
    /// 武器ID
    /// </summary>
    public readonly int WeaponID;
    /// <summary>
    /// 防具ID
    /// </summary>
    public readonly int ArmorID;
    /// <summary>
    /// 饰品ID
    /// </summary>
    public readonly int AccessoryID;
    /// <summary>
    /// 被动技能ID
    /// </summary>
    public readonly float PassiveID;

    public const int __ID__ = -364921940;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
        PostResolveRef();
    }

    public override string ToString()
    {
        // PassiveID prints through float.ToString while the others print as int, and every field,
        // the last included, is followed by a comma before "}".
        return "{ "
        + "idCharSave:" + IdCharSave + ","
        + "idChar:" + IdChar + ","
        + "charLevel:" + CharLevel + ","
        + "exp:" + Exp + ","
        + "weaponID:" + WeaponID + ","
        + "armorID:" + ArmorID + ","
        + "accessoryID:" + AccessoryID + ","
        + "passiveID:" + PassiveID + ","
        + "}";
    }

    partial void PostInit();
    partial void PostResolveRef();
}
}
