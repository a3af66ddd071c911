/*
 * Loads a table of CharacterDetail rows from the children of a JSON node and keeps each row twice:
 * in DataList in file order and in DataMap keyed by IdChar. Dictionary.Add throws on a repeated
 * IdChar, so ids must be unique for loading to succeed. ResolveRef forwards the Tables instance to
 * every row.
 */
using Luban;
using SimpleJSON;

namespace cfg.Fighter
{
    public class Character
    {
        private readonly System.Collections.Generic.Dictionary<int, CharacterDetail> _dataMap;
        private readonly System.Collections.Generic.List<CharacterDetail> _dataList;

        public Character(JSONNode _buf)
        {
            _dataMap = new System.Collections.Generic.Dictionary<int, CharacterDetail>();
            _dataList = new System.Collections.Generic.List<CharacterDetail>();
            foreach (JSONNode row in _buf.Children)
            {
                // Any child that is not a JSON object aborts loading of the whole table with
                // SerializationException.
                if (!row.IsObject) { throw new SerializationException(); }
                CharacterDetail detail = CharacterDetail.DeserializeCharacterDetail(row);
                _dataList.Add(detail);
                _dataMap.Add(detail.IdChar, detail);
            }
        }

        public System.Collections.Generic.Dictionary<int, CharacterDetail> DataMap => _dataMap;

        public System.Collections.Generic.List<CharacterDetail> DataList => _dataList;

        public CharacterDetail GetOrDefault(int key)
        {
            // Returns null for an unknown id, whereas Get and the indexer throw
            // KeyNotFoundException.
            return _dataMap.TryGetValue(key, out CharacterDetail detail) ? detail : null;
        }

        public CharacterDetail Get(int key) => _dataMap[key];

        public CharacterDetail this[int key] => _dataMap[key];

        public void ResolveRef(Tables tables)
        {
            foreach (CharacterDetail detail in _dataList)
            {
                detail.ResolveRef(tables);
            }
        }
    }
}
