/*
 * Loads save-character rows from a JSON array into a list that keeps source order and a dictionary
 * keyed by IdCharSave. After every table exists, Tables calls ResolveRef, which passes itself on
 * to each row.
 */
using Luban;
using SimpleJSON;

namespace cfg.Save
{
public class CharacterList
{
    private readonly System.Collections.Generic.Dictionary<int, SaveCharacterDetail> _dataMap;
    private readonly System.Collections.Generic.List<SaveCharacterDetail> _dataList;
    
    public CharacterList(JSONNode _json)
    {
        _dataMap = new System.Collections.Generic.Dictionary<int, SaveCharacterDetail>();
        _dataList = new System.Collections.Generic.List<SaveCharacterDetail>();
        
        foreach(JSONNode _row in _json.Children)
        {
            if(!_row.IsObject) { throw new SerializationException(); }
            SaveCharacterDetail _v;
            { if(!_row.IsObject) { throw new SerializationException(); }  _v = SaveCharacterDetail.DeserializeSaveCharacterDetail(_row);  }
            _dataList.Add(_v);
            // Dictionary.Add throws on a repeated IdCharSave, so two rows with the same key abort
            // loading of the whole set of tables.
            _dataMap.Add(_v.IdCharSave, _v);
        }
    }

    public System.Collections.Generic.Dictionary<int, SaveCharacterDetail> DataMap => _dataMap;
    public System.Collections.Generic.List<SaveCharacterDetail> DataList => _dataList;

    /// <summary>
    /// Returns null for an absent key, while Get and the indexer throw instead.
    /// </summary>
    public SaveCharacterDetail GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public SaveCharacterDetail Get(int key) => _dataMap[key];
    public SaveCharacterDetail this[int key] => _dataMap[key];

    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}

}
