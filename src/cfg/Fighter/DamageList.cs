/*
 * Holds one pair of an integer type code and a float damage value, read from a SimpleJSON object.
 * Construction throws SerializationException if either field is not a JSON number.
 */
using Luban;
using SimpleJSON;

namespace cfg.Fighter
{
    public sealed class DamageList : BeanBase
    {
        public readonly int Type;
        public readonly float Damage;

        public const int __ID__ = -976535874;

        public DamageList(JSONNode _buf)
        {
            if (!_buf["type"].IsNumber) { throw new SerializationException(); }
            Type = (int)_buf["type"];
            if (!_buf["damage"].IsNumber) { throw new SerializationException(); }
            Damage = (float)_buf["damage"];
        }

        public static DamageList DeserializeDamageList(JSONNode _buf)
        {
            return new DamageList(_buf);
        }

        public override int GetTypeId()
        {
            return __ID__;
        }

        public void ResolveRef(Tables tables)
        {
        }

        public override string ToString()
        {
            // For type 3 and damage 1.5 this yields "{ type:3,damage:1.5,}"; the float uses the
            // current culture's decimal separator.
            return "{ type:" + Type.ToString() + ",damage:" + Damage.ToString() + ",}";
        }
    }
}
