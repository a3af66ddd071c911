/*
 * Holds one read-only row of character configuration: integer identifiers and codes, text paths, a
 * list of damage-type codes, two skill ids, a long run of float stats and a float list. The
 * constructor reads the fields in declaration order. Each field is type-checked before it is read,
 * and the first mismatch throws SerializationException, so a row object exists only if every field
 * passed. The Character table creates rows through DeserializeCharacterDetail and later calls
 * ResolveRef on each one. ResolveRef has nothing to do here, because the row contains no nested
 * beans.
 */
using Luban;
using SimpleJSON;

namespace cfg.Fighter
{
    public sealed class CharacterDetail : BeanBase
    {
        /// <summary>
        /// Key under which the Character table indexes this row; a second row with the same value
        /// makes the table's constructor throw.
        /// </summary>
        public readonly int IdChar;
        public readonly string NameKey;
        public readonly string Path;
        public readonly string IconPath;
        public readonly int Role;
        public readonly int Rank;
        public readonly int Cost;
        public readonly int Type;
        /// <summary>
        /// Integer codes read from a JSON array in file order. The list can be empty but is never
        /// null once construction succeeds.
        /// </summary>
        public readonly System.Collections.Generic.List<int> DamageType;
        public readonly int AttSkill;
        public readonly int AbiSkill;
        /// <summary>
        /// The float stats from here to HealedBonus are stored exactly as read, with no range or
        /// sign checks, so zero or negative values pass through unchanged.
        /// </summary>
        public readonly float SpawnPoint;
        public readonly float JobWeight;
        public readonly float Hp;
        public readonly float HpUp;
        public readonly float PhyAtt;
        public readonly float PhyAttUp;
        public readonly float ApAtt;
        public readonly float ApAttUp;
        public readonly float PhyDef;
        public readonly float PhyDefUp;
        public readonly float ApDef;
        public readonly float ApDefUp;
        public readonly float Mp;
        public readonly float MpGet;
        public readonly float Critical;
        public readonly float CriticalDmg;
        public readonly float Attspd;
        public readonly float Speed;
        public readonly float Evasion;
        public readonly float Resistance;
        public readonly float BloodSteal;
        public readonly float PhyDmg;
        public readonly float FireDmg;
        public readonly float IceDmg;
        public readonly float ThunderDmg;
        public readonly float LightDmg;
        public readonly float DarkDmg;
        public readonly float PoisonDmg;
        public readonly float HealBonus;
        public readonly float PhyPnt;
        public readonly float FirePnt;
        public readonly float IcePnt;
        public readonly float ThunderPnt;
        public readonly float LightPnt;
        public readonly float DarkPnt;
        public readonly float PoisonPnt;
        public readonly float PhyResis;
        public readonly float FireResis;
        public readonly float IceResis;
        public readonly float ThunderResis;
        public readonly float LightResis;
        public readonly float DarkResis;
        public readonly float PoisonResis;
        public readonly float HealedBonus;
        /// <summary>
        /// Float list read in file order; the constructor does not check its length, so readers
        /// must not assume a fixed number of entries.
        /// </summary>
        public readonly System.Collections.Generic.List<float> SkillStat;
        public readonly string Extrainfo;

        /// <summary>
        /// Fixed value returned by GetTypeId to identify this bean type; it does not depend on the
        /// row's data.
        /// </summary>
        public const int __ID__ = -36355735;

        public CharacterDetail(JSONNode _buf)
        {
            // Every SerializationException thrown in this constructor is created without a
            // message. The failing key is not named, so a bad row has to be found by inspecting
            // the data. A key absent from the object also fails these checks, because SimpleJSON
            // hands back a placeholder node that is neither a number nor a string.
            if (!_buf["idChar"].IsNumber) { throw new SerializationException(); }
            // The int cast goes through SimpleJSON's numeric conversion, so the check above only
            // ensures the JSON value is a number, not that it is a whole number.
            IdChar = (int)_buf["idChar"];
            if (!_buf["nameKey"].IsString) { throw new SerializationException(); }
            // Text fields must be JSON strings; a number stored where text is expected is rejected
            // rather than converted.
            NameKey = (string)_buf["nameKey"];
            if (!_buf["path"].IsString) { throw new SerializationException(); }
            Path = (string)_buf["path"];
            if (!_buf["iconPath"].IsString) { throw new SerializationException(); }
            IconPath = (string)_buf["iconPath"];
            if (!_buf["role"].IsNumber) { throw new SerializationException(); }
            Role = (int)_buf["role"];
            if (!_buf["rank"].IsNumber) { throw new SerializationException(); }
            Rank = (int)_buf["rank"];
            if (!_buf["cost"].IsNumber) { throw new SerializationException(); }
            Cost = (int)_buf["cost"];
            if (!_buf["type"].IsNumber) { throw new SerializationException(); }
            Type = (int)_buf["type"];

            JSONNode damageTypeArray = _buf["damageType"];
            // The field must be an array even when there are no codes; a missing key or a scalar
            // value fails this check.
            if (!damageTypeArray.IsArray) { throw new SerializationException(); }
            // Capacity is preset to the array length because the list will hold exactly one entry
            // per element.
            this.DamageType = new System.Collections.Generic.List<int>(damageTypeArray.Count);
            foreach (JSONNode damageTypeNode in damageTypeArray.Children)
            {
                // A non-numeric element anywhere in the array aborts the whole row, not just that
                // element.
                if (!damageTypeNode.IsNumber) { throw new SerializationException(); }
                this.DamageType.Add((int)damageTypeNode);
            }

            if (!_buf["attSkill"].IsNumber) { throw new SerializationException(); }
            AttSkill = (int)_buf["attSkill"];
            if (!_buf["abiSkill"].IsNumber) { throw new SerializationException(); }
            AbiSkill = (int)_buf["abiSkill"];
            if (!_buf["spawnPoint"].IsNumber) { throw new SerializationException(); }
            // Float fields accept any JSON number, and the cast narrows it to single precision, so
            // digits beyond float accuracy are lost.
            SpawnPoint = (float)_buf["spawnPoint"];
            if (!_buf["jobWeight"].IsNumber) { throw new SerializationException(); }
            JobWeight = (float)_buf["jobWeight"];
            if (!_buf["hp"].IsNumber) { throw new SerializationException(); }
            // The stat reads below all repeat one step: check IsNumber, then narrow to float. When
            // adding a stat, the key string must match the JSON exactly, including letter case, or
            // every row will fail to load.
            Hp = (float)_buf["hp"];
            if (!_buf["hpUp"].IsNumber) { throw new SerializationException(); }
            HpUp = (float)_buf["hpUp"];
            if (!_buf["phyAtt"].IsNumber) { throw new SerializationException(); }
            PhyAtt = (float)_buf["phyAtt"];
            if (!_buf["phyAttUp"].IsNumber) { throw new SerializationException(); }
            PhyAttUp = (float)_buf["phyAttUp"];
            if (!_buf["apAtt"].IsNumber) { throw new SerializationException(); }
            ApAtt = (float)_buf["apAtt"];
            if (!_buf["apAttUp"].IsNumber) { throw new SerializationException(); }
            ApAttUp = (float)_buf["apAttUp"];
            if (!_buf["phyDef"].IsNumber) { throw new SerializationException(); }
            PhyDef = (float)_buf["phyDef"];
            if (!_buf["phyDefUp"].IsNumber) { throw new SerializationException(); }
            PhyDefUp = (float)_buf["phyDefUp"];
            if (!_buf["apDef"].IsNumber) { throw new SerializationException(); }
            ApDef = (float)_buf["apDef"];
            if (!_buf["apDefUp"].IsNumber) { throw new SerializationException(); }
            ApDefUp = (float)_buf["apDefUp"];
            if (!_buf["mp"].IsNumber) { throw new SerializationException(); }
            Mp = (float)_buf["mp"];
            if (!_buf["mpGet"].IsNumber) { throw new SerializationException(); }
            MpGet = (float)_buf["mpGet"];
            if (!_buf["critical"].IsNumber) { throw new SerializationException(); }
            Critical = (float)_buf["critical"];
            if (!_buf["criticalDmg"].IsNumber) { throw new SerializationException(); }
            CriticalDmg = (float)_buf["criticalDmg"];
            if (!_buf["attspd"].IsNumber) { throw new SerializationException(); }
            Attspd = (float)_buf["attspd"];
            if (!_buf["speed"].IsNumber) { throw new SerializationException(); }
            Speed = (float)_buf["speed"];
            if (!_buf["evasion"].IsNumber) { throw new SerializationException(); }
            Evasion = (float)_buf["evasion"];
            if (!_buf["resistance"].IsNumber) { throw new SerializationException(); }
            Resistance = (float)_buf["resistance"];
            if (!_buf["bloodSteal"].IsNumber) { throw new SerializationException(); }
            BloodSteal = (float)_buf["bloodSteal"];
            if (!_buf["phyDmg"].IsNumber) { throw new SerializationException(); }
            PhyDmg = (float)_buf["phyDmg"];
            if (!_buf["fireDmg"].IsNumber) { throw new SerializationException(); }
            FireDmg = (float)_buf["fireDmg"];
            if (!_buf["iceDmg"].IsNumber) { throw new SerializationException(); }
            IceDmg = (float)_buf["iceDmg"];
            if (!_buf["thunderDmg"].IsNumber) { throw new SerializationException(); }
            ThunderDmg = (float)_buf["thunderDmg"];
            if (!_buf["lightDmg"].IsNumber) { throw new SerializationException(); }
            LightDmg = (float)_buf["lightDmg"];
            if (!_buf["darkDmg"].IsNumber) { throw new SerializationException(); }
            DarkDmg = (float)_buf["darkDmg"];
            if (!_buf["poisonDmg"].IsNumber) { throw new SerializationException(); }
            PoisonDmg = (float)_buf["poisonDmg"];
            if (!_buf["healBonus"].IsNumber) { throw new SerializationException(); }
            HealBonus = (float)_buf["healBonus"];
            if (!_buf["phyPnt"].IsNumber) { throw new SerializationException(); }
            PhyPnt = (float)_buf["phyPnt"];
            if (!_buf["firePnt"].IsNumber) { throw new SerializationException(); }
            FirePnt = (float)_buf["firePnt"];
            if (!_buf["icePnt"].IsNumber) { throw new SerializationException(); }
            IcePnt = (float)_buf["icePnt"];
            if (!_buf["thunderPnt"].IsNumber) { throw new SerializationException(); }
            ThunderPnt = (float)_buf["thunderPnt"];
            if (!_buf["lightPnt"].IsNumber) { throw new SerializationException(); }
            LightPnt = (float)_buf["lightPnt"];
            if (!_buf["darkPnt"].IsNumber) { throw new SerializationException(); }
            DarkPnt = (float)_buf["darkPnt"];
            if (!_buf["poisonPnt"].IsNumber) { throw new SerializationException(); }
            PoisonPnt = (float)_buf["poisonPnt"];
            if (!_buf["phyResis"].IsNumber) { throw new SerializationException(); }
            PhyResis = (float)_buf["phyResis"];
            if (!_buf["fireResis"].IsNumber) { throw new SerializationException(); }
            FireResis = (float)_buf["fireResis"];
            if (!_buf["iceResis"].IsNumber) { throw new SerializationException(); }
            IceResis = (float)_buf["iceResis"];
            if (!_buf["thunderResis"].IsNumber) { throw new SerializationException(); }
            ThunderResis = (float)_buf["thunderResis"];
            if (!_buf["lightResis"].IsNumber) { throw new SerializationException(); }
            LightResis = (float)_buf["lightResis"];
            if (!_buf["darkResis"].IsNumber) { throw new SerializationException(); }
            DarkResis = (float)_buf["darkResis"];
            if (!_buf["poisonResis"].IsNumber) { throw new SerializationException(); }
            PoisonResis = (float)_buf["poisonResis"];
            if (!_buf["healedBonus"].IsNumber) { throw new SerializationException(); }
            HealedBonus = (float)_buf["healedBonus"];

            JSONNode skillStatArray = _buf["skillStat"];
            // As with damageType, an empty array is accepted and gives an empty list.
            if (!skillStatArray.IsArray) { throw new SerializationException(); }
            SkillStat = new System.Collections.Generic.List<float>(skillStatArray.Count);
            foreach (JSONNode skillStatNode in skillStatArray.Children)
            {
                if (!skillStatNode.IsNumber) { throw new SerializationException(); }
                SkillStat.Add((float)skillStatNode);
            }

            // Extrainfo is the last field read; reaching it means every earlier field passed its
            // check.
            if (!_buf["extrainfo"].IsString) { throw new SerializationException(); }
            Extrainfo = (string)_buf["extrainfo"];
        }

        /// <summary>
        /// Static factory that only wraps the constructor; the Character table uses it for each
        /// row, so any exception from the constructor reaches the table's loader.
        /// </summary>
        public static CharacterDetail DeserializeCharacterDetail(JSONNode _buf)
        {
            return new CharacterDetail(_buf);
        }

        public override int GetTypeId()
        {
            return __ID__;
        }

        /// <summary>
        /// Left empty because the row holds only scalars, strings and primitive lists. The
        /// Character table still calls it on every row, so it must stay callable.
        /// </summary>
        public void ResolveRef(Tables tables)
        {
        }

        /// <summary>
        /// Builds text of the form "{ idChar:1,nameKey:...,extrainfo:...,}", keeping the JSON key
        /// names and a trailing comma before the brace. The float values use ToString() with the
        /// current culture, so the decimal separator can differ between machines. The two lists are
        /// formatted through StringUtil.CollectionToString.
        /// </summary>
        public override string ToString()
        {
            return "{ idChar:" + IdChar.ToString()
                + ",nameKey:" + NameKey
                + ",path:" + Path
                + ",iconPath:" + IconPath
                + ",role:" + Role.ToString()
                + ",rank:" + Rank.ToString()
                + ",cost:" + Cost.ToString()
                + ",type:" + Type.ToString()
                + ",damageType:" + StringUtil.CollectionToString(this.DamageType)
                + ",attSkill:" + AttSkill.ToString()
                + ",abiSkill:" + AbiSkill.ToString()
                + ",spawnPoint:" + SpawnPoint.ToString()
                + ",jobWeight:" + JobWeight.ToString()
                + ",hp:" + Hp.ToString()
                + ",hpUp:" + HpUp.ToString()
                + ",phyAtt:" + PhyAtt.ToString()
                + ",phyAttUp:" + PhyAttUp.ToString()
                + ",apAtt:" + ApAtt.ToString()
                + ",apAttUp:" + ApAttUp.ToString()
                + ",phyDef:" + PhyDef.ToString()
                + ",phyDefUp:" + PhyDefUp.ToString()
                + ",apDef:" + ApDef.ToString()
                + ",apDefUp:" + ApDefUp.ToString()
                + ",mp:" + Mp.ToString()
                + ",mpGet:" + MpGet.ToString()
                + ",critical:" + Critical.ToString()
                + ",criticalDmg:" + CriticalDmg.ToString()
                + ",attspd:" + Attspd.ToString()
                + ",speed:" + Speed.ToString()
                + ",evasion:" + Evasion.ToString()
                + ",resistance:" + Resistance.ToString()
                + ",bloodSteal:" + BloodSteal.ToString()
                + ",phyDmg:" + PhyDmg.ToString()
                + ",fireDmg:" + FireDmg.ToString()
                + ",iceDmg:" + IceDmg.ToString()
                + ",thunderDmg:" + ThunderDmg.ToString()
                + ",lightDmg:" + LightDmg.ToString()
                + ",darkDmg:" + DarkDmg.ToString()
                + ",poisonDmg:" + PoisonDmg.ToString()
                + ",healBonus:" + HealBonus.ToString()
                + ",phyPnt:" + PhyPnt.ToString()
                + ",firePnt:" + FirePnt.ToString()
                + ",icePnt:" + IcePnt.ToString()
                + ",thunderPnt:" + ThunderPnt.ToString()
                + ",lightPnt:" + LightPnt.ToString()
                + ",darkPnt:" + DarkPnt.ToString()
                + ",poisonPnt:" + PoisonPnt.ToString()
                + ",phyResis:" + PhyResis.ToString()
                + ",fireResis:" + FireResis.ToString()
                + ",iceResis:" + IceResis.ToString()
                + ",thunderResis:" + ThunderResis.ToString()
                + ",lightResis:" + LightResis.ToString()
                + ",darkResis:" + DarkResis.ToString()
                + ",poisonResis:" + PoisonResis.ToString()
                + ",healedBonus:" + HealedBonus.ToString()
                + ",skillStat:" + StringUtil.CollectionToString(SkillStat)
                + ",extrainfo:" + Extrainfo
                + ",}";
        }
    }
}
