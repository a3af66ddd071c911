/*
 * Loads a table of EnemyDetail rows from the children of a JSON node and keeps them both in file
 * order (DataList) and keyed by EnemyID (DataMap). Dictionary.Add throws on a repeated EnemyID, so
 * ids must be unique. Lookups by unknown id return null through GetOrDefault or throw through Get
 * and the indexer.
 */
using Luban;
using SimpleJSON;

namespace cfg.Fighter
{
    public class Enemy
    {
        private readonly System.Collections.Generic.Dictionary<int, EnemyDetail> _dataMap;
        private readonly System.Collections.Generic.List<EnemyDetail> _dataList;

        public Enemy(JSONNode _buf)
        {
            _dataMap = new System.Collections.Generic.Dictionary<int, EnemyDetail>();
            _dataList = new System.Collections.Generic.List<EnemyDetail>();
            foreach (JSONNode row in _buf.Children)
            {
                if (!row.IsObject) { throw new SerializationException(); }
                EnemyDetail detail = EnemyDetail.DeserializeEnemyDetail(row);
                // The list is filled before the map, so both collections stay in step for every
                // row that loads.
                _dataList.Add(detail);
                _dataMap.Add(detail.EnemyID, detail);
            }
        }

        public System.Collections.Generic.Dictionary<int, EnemyDetail> DataMap => _dataMap;

        public System.Collections.Generic.List<EnemyDetail> DataList => _dataList;

        public EnemyDetail GetOrDefault(int key)
        {
            return _dataMap.TryGetValue(key, out EnemyDetail detail) ? detail : null;
        }

        public EnemyDetail Get(int key) => _dataMap[key];

        public EnemyDetail this[int key] => _dataMap[key];

        public void ResolveRef(Tables tables)
        {
            foreach (EnemyDetail detail in _dataList)
            {
                detail.ResolveRef(tables);
            }
        }
    }
}
