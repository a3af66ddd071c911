/*
 * Reads one pause dialog record from a JSON object: four numeric fields (key, type, questId,
 * stageId) and a list of strings. Each is type-checked in that order, and the first mismatch
 * throws SerializationException.
 */
namespace cfg.Game
{
public sealed partial class PauseDialogDetail :  Luban.BeanBase 
{
    /// <summary>
    /// The questId and stageId fields are kept as plain ints, and ResolveRef below does nothing
    /// with them. The list field must be an array of strings, and an empty array gives an empty
    /// list.
    /// </summary>
    public PauseDialogDetail(SimpleJSON.JSONNode _buf) 
    {
        { if(!_buf["key"].IsNumber) { throw new Luban.SerializationException(); }  Key = (int)_buf["key"]; }
        { if(!_buf["type"].IsNumber) { throw new Luban.SerializationException(); }  Type = (int)_buf["type"]; }
        { if(!_buf["questId"].IsNumber) { throw new Luban.SerializationException(); }  QuestId = (int)_buf["questId"]; }
        { if(!_buf["stageId"].IsNumber) { throw new Luban.SerializationException(); }  StageId = (int)_buf["stageId"]; }
        { var __json0 = _buf["list"]; if(!__json0.IsArray) { throw new Luban.SerializationException(); } List = new System.Collections.Generic.List<string>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { string __v0;  { if(!__e0.IsString) { throw new Luban.SerializationException(); }  __v0 = (string)__e0; }  List.Add(__v0); }   }
        PostInit();
    }

    public static PauseDialogDetail DeserializePauseDialogDetail(SimpleJSON.JSONNode _buf)
    {
        return new Game.PauseDialogDetail(_buf);
    }

    public readonly int Key;
    public readonly int Type;
    public readonly int QuestId;
    public readonly int StageId;
    public readonly System.Collections.Generic.List<string> List;
   
    public const int __ID__ = -2128894509;
    public override int GetTypeId() => __ID__;

    public  void ResolveRef(Tables tables)
    {
        
        
        
        
        
        
    }

    /// <summary>
    /// Prints the fields in declaration order, each followed by a comma. For example, key 3 and
    /// type 1 make the text begin "{ key:3,type:1,".
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "key:" + Key + ","
        + "type:" + Type + ","
        + "questId:" + QuestId + ","
        + "stageId:" + StageId + ","
        + "list:" + Luban.StringUtil.CollectionToString(List) + ","
        + "}";
    }

    partial void PostInit();
}
}
