/*
 * Loads a table of ClassUpgradeDetail rows from the children of a JSON node and keeps them both in
 * file order (DataList) and keyed by ClassRole (DataMap). Because Dictionary.Add throws on a
 * repeated ClassRole, each role may appear only once in the data. ResolveRef passes the Tables
 * instance to every row, and each row forwards it to its upgrade entries.
 */
using Luban;
using SimpleJSON;

namespace cfg.Fighter
{
    public class ClassUpgrade
    {
        private readonly System.Collections.Generic.Dictionary<int, ClassUpgradeDetail> _dataMap;
        private readonly System.Collections.Generic.List<ClassUpgradeDetail> _dataList;

        public ClassUpgrade(JSONNode _buf)
        {
            _dataMap = new System.Collections.Generic.Dictionary<int, ClassUpgradeDetail>();
            _dataList = new System.Collections.Generic.List<ClassUpgradeDetail>();
            foreach (JSONNode row in _buf.Children)
            {
                // A child that is not a JSON object stops loading of the whole table.
                if (!row.IsObject) { throw new SerializationException(); }
                ClassUpgradeDetail detail = ClassUpgradeDetail.DeserializeClassUpgradeDetail(row);
                _dataList.Add(detail);
                _dataMap.Add(detail.ClassRole, detail);
            }
        }

        public System.Collections.Generic.Dictionary<int, ClassUpgradeDetail> DataMap => _dataMap;

        public System.Collections.Generic.List<ClassUpgradeDetail> DataList => _dataList;

        public ClassUpgradeDetail GetOrDefault(int key)
        {
            // Returns null for a role that has no row; Get and the indexer instead throw
            // KeyNotFoundException.
            return _dataMap.TryGetValue(key, out ClassUpgradeDetail detail) ? detail : null;
        }

        public ClassUpgradeDetail Get(int key) => _dataMap[key];

        public ClassUpgradeDetail this[int key] => _dataMap[key];

        public void ResolveRef(Tables tables)
        {
            foreach (ClassUpgradeDetail detail in _dataList)
            {
                detail.ResolveRef(tables);
            }
        }
    }
}
