/*
 * Builds a lookup table of ExpDetail rows from a JSON array, keyed by Level, kept both in a list
 * and in a dictionary. DataList follows the order of the JSON array, so it is sorted by Level only
 * if the input is.
 */
namespace cfg.Level
{
public class Exp
{
    private readonly System.Collections.Generic.Dictionary<int, ExpDetail> _dataMap;
    private readonly System.Collections.Generic.List<ExpDetail> _dataList;
    
    public Exp(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new System.Collections.Generic.Dictionary<int, ExpDetail>();
        _dataList = new System.Collections.Generic.List<ExpDetail>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            if(_ele.IsObject)
            {
                ExpDetail _v;
                _v = ExpDetail.DeserializeExpDetail(_ele);
                _dataList.Add(_v);
                // Each Level may appear only once; a duplicate makes Dictionary.Add throw and
                // aborts the load.
                _dataMap.Add(_v.Level, _v);
            }
            else
            {
                throw new Luban.SerializationException();
            }
        }
    }

    public System.Collections.Generic.Dictionary<int, ExpDetail> DataMap => _dataMap;
    public System.Collections.Generic.List<ExpDetail> DataList => _dataList;

    /// <summary>
    /// Returns null for any level that has no row; Get and the indexer throw KeyNotFoundException
    /// instead.
    /// </summary>
    public ExpDetail GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public ExpDetail Get(int key) => _dataMap[key];
    public ExpDetail this[int key] => _dataMap[key];

    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}
}
