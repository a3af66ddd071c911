/*
 * Builds one read-only row of chapter battle configuration from a SimpleJSON object. The row holds
 * chapter identifiers and a level, enemy teams, an enemy buff id, experience, material and
 * equipment reward lists, equipment rarity numbers and a free-text field. The constructor checks
 * each field's JSON type before reading it and throws SerializationException at the first
 * mismatch, so a partly built row is never returned. ResolveRef is a separate later step that
 * passes a Tables instance down to each nested team and reward entry.
 */
using Luban;
using SimpleJSON;

namespace cfg.Fighter
{
    public sealed class ChapterHellDetail : BeanBase
    {
        public readonly int IdChapter;
        public readonly int IdChapterNo;
        public readonly int ChapLevel;
        public readonly System.Collections.Generic.List<Team> EnemyTeam;
        public readonly int EnemyBuffID;
        public readonly long ExpReward;
        public readonly System.Collections.Generic.List<cfg.Reward.List> RewardListMaterial;
        public readonly System.Collections.Generic.List<cfg.EquipmentReward.List> RewardEquipment;
        public readonly System.Collections.Generic.List<float> RewardEqRarity;
        public readonly string Extrainfo;

        /// <summary>
        /// Fixed value returned by GetTypeId to identify this bean type; it is a constant and does
        /// not depend on the row's data.
        /// </summary>
        public const int __ID__ = -618255638;

        public ChapterHellDetail(JSONNode _buf)
        {
            // Each scalar uses the same pattern: the node must report IsNumber, or IsString for
            // text, or construction stops. A key missing from the object also fails the check,
            // because SimpleJSON returns a placeholder node that is neither a number nor a string.
            if (!_buf["idChapter"].IsNumber) { throw new SerializationException(); }
            IdChapter = (int)_buf["idChapter"];

            if (!_buf["idChapterNo"].IsNumber) { throw new SerializationException(); }
            IdChapterNo = (int)_buf["idChapterNo"];

            if (!_buf["chapLevel"].IsNumber) { throw new SerializationException(); }
            ChapLevel = (int)_buf["chapLevel"];

            JSONNode teamArray = _buf["enemyTeam"];
            // The field must be a JSON array even when it has no entries. An empty array gives an
            // empty list, never null, so the loops in ResolveRef and ToString need no null check
            // on the list itself.
            if (!teamArray.IsArray) { throw new SerializationException(); }
            EnemyTeam = new System.Collections.Generic.List<Team>(teamArray.Count);
            foreach (JSONNode teamNode in teamArray.Children)
            {
                // Every element must be a JSON object; a bare number or string inside the array
                // aborts the whole row rather than being skipped.
                if (!teamNode.IsObject) { throw new SerializationException(); }
                EnemyTeam.Add(Team.DeserializeTeam(teamNode));
            }

            if (!_buf["enemyBuffID"].IsNumber) { throw new SerializationException(); }
            EnemyBuffID = (int)_buf["enemyBuffID"];

            if (!_buf["expReward"].IsNumber) { throw new SerializationException(); }
            // Experience is read as a 64-bit value, unlike the other numeric fields here, which
            // are int.
            ExpReward = (long)_buf["expReward"];

            JSONNode materialArray = _buf["rewardListMaterial"];
            if (!materialArray.IsArray) { throw new SerializationException(); }
            RewardListMaterial = new System.Collections.Generic.List<cfg.Reward.List>(materialArray.Count);
            foreach (JSONNode materialNode in materialArray.Children)
            {
                if (!materialNode.IsObject) { throw new SerializationException(); }
                RewardListMaterial.Add(cfg.Reward.List.DeserializeList(materialNode));
            }

            JSONNode equipmentArray = _buf["rewardEquipment"];
            if (!equipmentArray.IsArray) { throw new SerializationException(); }
            RewardEquipment = new System.Collections.Generic.List<cfg.EquipmentReward.List>(equipmentArray.Count);
            foreach (JSONNode equipmentNode in equipmentArray.Children)
            {
                if (!equipmentNode.IsObject) { throw new SerializationException(); }
                RewardEquipment.Add(cfg.EquipmentReward.List.DeserializeList(equipmentNode));
            }

            JSONNode rarityArray = _buf["rewardEqRarity"];
            if (!rarityArray.IsArray) { throw new SerializationException(); }
            RewardEqRarity = new System.Collections.Generic.List<float>(rarityArray.Count);
            foreach (JSONNode rarityNode in rarityArray.Children)
            {
                if (!rarityNode.IsNumber) { throw new SerializationException(); }
                // Rarity entries are only type-checked; no range is enforced, so any JSON number
                // is narrowed to float and stored in file order.
                RewardEqRarity.Add((float)rarityNode);
            }

            if (!_buf["extrainfo"].IsString) { throw new SerializationException(); }
            Extrainfo = (string)_buf["extrainfo"];
        }

        public static ChapterHellDetail DeserializeChapterHellDetail(JSONNode _buf)
        {
            return new ChapterHellDetail(_buf);
        }

        public override int GetTypeId()
        {
            return __ID__;
        }

        /// <summary>
        /// Only the three bean lists are visited, because the float rarity list and the scalars
        /// hold nothing to resolve. The null-conditional calls step over any null element instead
        /// of throwing.
        /// </summary>
        public void ResolveRef(Tables tables)
        {
            foreach (Team team in EnemyTeam)
            {
                team?.ResolveRef(tables);
            }
            foreach (cfg.Reward.List material in RewardListMaterial)
            {
                material?.ResolveRef(tables);
            }
            foreach (cfg.EquipmentReward.List equipment in RewardEquipment)
            {
                equipment?.ResolveRef(tables);
            }
        }

        public override string ToString()
        {
            // Produces text such as "{ idChapter:1,idChapterNo:2,...,extrainfo:abc,}", with a
            // trailing comma before the closing brace; each list is formatted by
            // StringUtil.CollectionToString.
            return "{ idChapter:" + IdChapter.ToString()
                + ",idChapterNo:" + IdChapterNo.ToString()
                + ",chapLevel:" + ChapLevel.ToString()
                + ",enemyTeam:" + StringUtil.CollectionToString(EnemyTeam)
                + ",enemyBuffID:" + EnemyBuffID.ToString()
                + ",expReward:" + ExpReward.ToString()
                + ",rewardListMaterial:" + StringUtil.CollectionToString(RewardListMaterial)
                + ",rewardEquipment:" + StringUtil.CollectionToString(RewardEquipment)
                + ",rewardEqRarity:" + StringUtil.CollectionToString(RewardEqRarity)
                + ",extrainfo:" + Extrainfo
                + ",}";
        }
    }
}
