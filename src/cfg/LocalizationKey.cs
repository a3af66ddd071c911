// Auto-generated Luban config data

namespace cfg
{
    using Luban;

    // Container for 本地化 table access
    public class LocalizationKey
    {
        /// <summary>
        /// Lookup by Key and the list in file order hold the same Localization objects.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<string, Localization> _dataMap;
        private readonly System.Collections.Generic.List<Localization> _dataList;

        public LocalizationKey(SimpleJSON.JSONNode _buf)
        {
            _dataMap = new System.Collections.Generic.Dictionary<string, Localization>();
            _dataList = new System.Collections.Generic.List<Localization>();
            
            foreach(SimpleJSON.JSONNode _ele in _buf.Children)
            {
                // Each child of the table must be a JSON object; anything else aborts the whole
                // load.
                if(!_ele.IsObject) { throw new Luban.SerializationException(); }
                Localization _v;
                 _v = Localization.DeserializeLocalization(_ele);
                _dataList.Add(_v);
                // Dictionary.Add throws on a duplicate Key, so a repeated key stops construction
                // after the list has already taken that row.
                _dataMap.Add(_v.Key, _v);
            }
        }

        public System.Collections.Generic.Dictionary<string, Localization> DataMap => _dataMap;
        public System.Collections.Generic.List<Localization> DataList => _dataList;

        /// <summary>
        /// Returns null for an unknown key, while Get and the indexer throw KeyNotFoundException.
        /// </summary>
        public Localization GetOrDefault(string key) => _dataMap.TryGetValue(key, out var v) ? v : null;
        public Localization Get(string key) => _dataMap[key];
        public Localization this[string key] => _dataMap[key];

        /// <summary>
        /// Forwards to every row in list order.
        /// </summary>
        public void ResolveRef(Tables tables)
        {
            foreach(var _v in _dataList)
            {
                _v.ResolveRef(tables);
            }
        }
    }

}
