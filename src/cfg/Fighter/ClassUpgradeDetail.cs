/*
 * Holds one row pairing an integer class role with a list of UpgradeInfo entries and a free-text
 * field. The row is built from a SimpleJSON object, and SerializationException is thrown if any
 * field has the wrong JSON type. ResolveRef later passes the Tables instance on to each
 * UpgradeInfo entry.
 */
using Luban;
using SimpleJSON;

namespace cfg.Fighter
{
    public sealed class ClassUpgradeDetail : BeanBase
    {
        public readonly int ClassRole;
        public readonly System.Collections.Generic.List<UpgradeInfo> UpgradeInfo;
        public readonly string ExtraInfo;

        public const int __ID__ = 1785495558;

        public ClassUpgradeDetail(JSONNode _buf)
        {
            if (!_buf["classRole"].IsNumber) { throw new SerializationException(); }
            ClassRole = (int)_buf["classRole"];

            // This JSON key starts with an upper-case letter, unlike classRole and extraInfo, so
            // the data must use exactly this spelling.
            JSONNode upgradeArray = _buf["UpgradeInfo"];
            if (!upgradeArray.IsArray) { throw new SerializationException(); }
            // The field and its element type share the name UpgradeInfo. That is why the field is
            // written as this.UpgradeInfo and the factory below is written as
            // cfg.Fighter.UpgradeInfo.
            this.UpgradeInfo = new System.Collections.Generic.List<UpgradeInfo>(upgradeArray.Count);
            foreach (JSONNode upgradeNode in upgradeArray.Children)
            {
                if (!upgradeNode.IsObject) { throw new SerializationException(); }
                this.UpgradeInfo.Add(cfg.Fighter.UpgradeInfo.DeserializeUpgradeInfo(upgradeNode));
            }

            if (!_buf["extraInfo"].IsString) { throw new SerializationException(); }
            ExtraInfo = (string)_buf["extraInfo"];
        }

        public static ClassUpgradeDetail DeserializeClassUpgradeDetail(JSONNode _buf)
        {
            return new ClassUpgradeDetail(_buf);
        }

        public override int GetTypeId()
        {
            return __ID__;
        }

        public void ResolveRef(Tables tables)
        {
            foreach (UpgradeInfo upgrade in this.UpgradeInfo)
            {
                // The null-conditional call steps over any null entry instead of throwing.
                upgrade?.ResolveRef(tables);
            }
        }

        public override string ToString()
        {
            return "{ classRole:" + ClassRole.ToString()
                + ",UpgradeInfo:" + StringUtil.CollectionToString(this.UpgradeInfo)
                + ",extraInfo:" + ExtraInfo
                + ",}";
        }
    }
}
