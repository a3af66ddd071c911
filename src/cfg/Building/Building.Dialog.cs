/*
 * Loads the dialog table from a JSON array of row objects and keeps each DialogDetail in two
 * places: a list in source order and a dictionary keyed by its Key. Lookups go through the
 * dictionary, while ResolveRef walks the list.
 */
using System.Collections.Generic;
namespace cfg.Building
{
public class Dialog
{
    public Dialog(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new System.Collections.Generic.Dictionary<int, cfg.Building.DialogDetail>();
        _dataList = new System.Collections.Generic.List<cfg.Building.DialogDetail>();
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            if(!_ele.IsObject) { throw new Luban.SerializationException(); }
            cfg.Building.DialogDetail _v;
            _v = cfg.Building.DialogDetail.DeserializeDialogDetail(_ele);
            _dataList.Add(_v);
            // Dictionary.Add throws ArgumentException when two rows share a key, so a duplicate
            // stops the whole table from loading.
            _dataMap.Add(_v.Key, _v);
        }
    }

    private readonly System.Collections.Generic.Dictionary<int, DialogDetail> _dataMap;
    private readonly System.Collections.Generic.List<DialogDetail> _dataList;
    
    public System.Collections.Generic.Dictionary<int, DialogDetail> DataMap => _dataMap;
    public System.Collections.Generic.List<DialogDetail> DataList => _dataList;

    /// <summary>
    /// Returns null for a missing key, while Get and the indexer throw KeyNotFoundException.
    /// </summary>
    public DialogDetail GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public DialogDetail Get(int key) => _dataMap[key];
    public DialogDetail this[int key] => _dataMap[key];

    public  void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}
}
