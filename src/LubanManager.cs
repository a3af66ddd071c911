/*
 * Loads all generated config tables once from JSON text assets under Resources and exposes typed
 * lookups over them. The first read of Instance creates a host GameObject, adds this component and
 * runs LoadTables. LoadTables hands Tables a loader that turns a table file name into a parsed
 * SimpleJSON node. Every accessor afterwards reads from that one _tables object. Most accessors
 * forward a single id or enum value to a table. A few derive values instead, such as the tower
 * buff parameter row for a level and the capped forge level of an equipment.
 */
using System.Collections.Generic;
using System.Linq;
using cfg;
using cfg.Building;
using cfg.Combat;
using cfg.EndGame;
using cfg.Fighter;
using cfg.Game;
using cfg.Guild;
using cfg.Help;
using cfg.Item;
using cfg.Level;
using cfg.Player;
using cfg.Prop;
using cfg.Quest;
using cfg.Shop;
using cfg.Stage;
using cfg.Tower;
using SimpleJSON;
using UnityEngine;

public class LubanManager : MonoBehaviour
{
    /// <summary>
    /// Assigned only inside the Instance getter, so the tables are loaded when Instance is first
    /// read.
    /// </summary>
    private static LubanManager _instance;

    private Dictionary<int, CharacterDetail> characterDetails;

    /// <summary>
    /// Combined with a table file name to form a Resources path; Resources.Load resolves it without
    /// a file extension.
    /// </summary>
    private const string ResourceDataPrefix = "DataConfigs/Data/";

    private Tables _tables;

    public static LubanManager Instance
    {
        get
        {
            // Unity's overloaded null check also treats a destroyed component as null, so a
            // destroyed instance is replaced by a fresh one that loads all tables again.
            if (_instance == null)
            {
                _instance = new GameObject("LubanManager").AddComponent<LubanManager>();
                // Must run right after AddComponent: every accessor dereferences _tables and would
                // throw a NullReferenceException while it is still unset.
                _instance.LoadTables();
            }

            return _instance;
        }
    }

    private void LoadTables()
    {
        // The loader receives a table file name and returns the parsed JSON root of the matching
        // text asset, or null when no such asset exists.
        _tables = new Tables(file =>
        {
            var textAsset = Resources.Load<TextAsset>(ResourceDataPrefix + file);
            if (textAsset == null)
            {
                // The ".json" in the message is only for the reader; the load itself uses the path
                // without an extension.
                Debug.LogError($"LubanManager: cannot load config '{file}' from Resources at '{ResourceDataPrefix}{file}.json'");
                return null;
            }
            return JSON.Parse(textAsset.text);
        });
    }

    public CharacterDetail GetCharacterDetail(CharacterTypes type)
    {
        // The enum is cast to its int id; this overload calls Get, while the int overload below
        // calls GetOrDefault.
        return _tables.Character.Get((int)type);
    }

    public CharacterDetail GetCharacterDetail(int id)
    {
        return _tables.Character.GetOrDefault(id);
    }

    public List<CharacterDetail> GetAllCharacterDetails()
    {
        // Returns the table's own list rather than a copy, so changes a caller makes to it are
        // seen by every later caller.
        return _tables.Character.DataList;
    }

    public ProjectileDetail GetProjectTileDetail(ProjectileType type)
    {
        return _tables.Projectile.Get((int)type);
    }

    public ProjectileDetail GetProjectTileDetail(int type)
    {
        return _tables.Projectile.Get(type);
    }

    public SpellDetail GetSpellDetail(SpellType type)
    {
        return _tables.Spell.Get((int)type);
    }

    public SpellDetail GetSpellDetail(int type)
    {
        return _tables.Spell.Get(type);
    }

    public EquipmentDetail GetEquipmentDetail(EquipmentTypes type)
    {
        return _tables.Equipment.Get((int)type);
    }

    public EquipmentDetail GetEquipmentDetail(int id)
    {
        return _tables.Equipment.Get(id);
    }

    public EquipmentStatDetail GetEquipStatDetail(int type)
    {
        return _tables.EquipmentStat.GetOrDefault(type);
    }

    public SkillDetail GetSkillDetail(int skillId)
    {
        // An id of 0 is treated as no skill and returns null without touching the table.
        return skillId == 0 ? null : _tables.Skill.Get(skillId);
    }

    public List<SkillDetail> GetAllSkillDetails()
    {
        return _tables.Skill.DataList;
    }


    public BuffDetail GetBuffDetail(int buffId)
    {
        return _tables.Buff.Get(buffId);
    }


    public RecruitDetail GetRecruitDetail(int level)
    {
        return _tables.Recruit.GetOrDefault(level);
    }

    public List<RecruitDetail> GetAllRecruitDetails()
    {
        return _tables.Recruit.DataList;
    }

    public ExpDetail GetExpDetail(int level)
    {
        return _tables.Exp.Get(level);
    }


    public ChapterDetail GetChapterDetail(int id)
    {
        return _tables.Chapter.GetOrDefault(id);
    }

    public List<ChapterDetail> GetAllChapterDetails()
    {
        return _tables.Chapter.DataList;
    }

    public ChapterBossDetail GetChapterBossDetail(int id)
    {
        return _tables.ChapterBoss.Get(id);
    }
    public ChapterHellDetail GetChapterHellDetail(int id)
    {
        return _tables.ChapterHell.GetOrDefault(id);
    }

    public EnemyDetail GetEnemyDetail(int id)
    {
        return _tables.Enemy.Get(id);
    }

    public PassiveDetail GetPassiveDetail(int type)
    {
        return _tables.PassiveSkill.GetOrDefault(type);
    }

    public PassiveDetail GetPassiveDetailOrDefault(int type)
    {
        // Same body as GetPassiveDetail; both go through GetOrDefault.
        return _tables.PassiveSkill.GetOrDefault(type);
    }

    public PassiveEffectDetail GetPassiveEffectDetail(int effectId)
    {
        return _tables.PassiveSkillEffect.Get(effectId);
    }

    public List<EquipmentCraftDetail> GetAllEquipmentCraftDetail(CraftType type)
    {
        // Compares each craft row's integer EqType with the enum value; a new list is built on
        // every call and is empty when no row matches.
        return _tables.EquipmentCraft.DataList.Where(detail => detail.EqType == (int)type
        ).ToList();
    }

    public EquipmentCraftDetail GetEquipmentCraftDetail(int id)
    {
        return _tables.EquipmentCraft.Get(id);
    }

    public List<ItemDetail> GetAllItemDetails()
    {
        // ToList copies, so callers may change the result without touching table data; the
        // Character, Skill, Recruit, Chapter and BattleBuff list accessors return DataList
        // directly instead.
        return _tables.Item.DataList.ToList();
    }

    public ItemDetail GetItemDetail(int index)
    {
        return _tables.Item.GetOrDefault(index);
    }

    public ClassUpgradeDetail GetClassUpgradeDetail(int index)
    {
        return _tables.ClassUpgrade.Get(index);
    }

    public List<EquipmentDetail> GetAllEquipmentDetails()
    {
        return _tables.Equipment.DataList.ToList();
    }

    public List<ShopDetail> GetAllShopDetails()
    {
        return _tables.ShopItem.DataList.ToList();
    }

    public List<AuctionDetail> GetAllAuctionDetails()
    {
        return _tables.Auction.DataList.ToList();
    }

    public EquipmentUpDetail GetEquipmentUpDetail(int type, int levelRange)
    {
        // Keyed by two values, equipment type and level range, rather than by a single id.
        return _tables.EquipmentUpgrade.Get(type, levelRange);
    }

    public EquipmentRandDetail GetEquipmentRandDetail(int type)
    {
        return _tables.EquipmentRand.Get(type);
    }


    public MinionDetail GetMinionDetail(MinionTypes type)
    {
        // Forwards to the int overload so both paths share one lookup.
        return GetMinionDetail((int)type);
    }

    public MinionDetail GetMinionDetail(int index)
    {
        return _tables.Minion.Get(index);
    }

    public TurretDetail GetTurretDetail(int index)
    {
        return _tables.Turret.Get(index);
    }


    public AnimationDetail GetAnimationDetail(int id)
    {
        return _tables.Animation.Get(id);
    }

    public Dictionary<string, Localization> GetLanguageTable()
    {
        // Returns the table's own map, keyed by localization key string, not a copy.
        return _tables.LocalizationKey.DataMap;
    }

    public EquipEnchantDetail GetEquipEnchantDetail(int eqType, int levelRange)
    {
        // Same two-key lookup as GetEquipmentUpDetail, on the enchant table.
        return _tables.EuqipmentEnchant.Get(eqType, levelRange);
    }

    public QuestDetail GetQuestDetail(int id)
    {
        return _tables.Task.GetOrDefault(id);
    }

    public List<QuestDetail> GetAllQuestDetails()
    {
        return _tables.Task.DataList.ToList();
    }

    public TitleDetail GetTitleDetail(int id)
    {
        return _tables.Title.Get(id);
    }

    public TowerDetail GetTowerDetail(int id)
    {
        return _tables.TowerLayer.Get(id);
    }

    public List<TowerDetail> GetAllTowerDetail()
    {
        return _tables.TowerLayer.DataList.ToList();
    }

    public BuildingUpgradeDetail GetBuildingUpgradeDetail(int level)
    {
        return _tables.Upgrade.GetOrDefault(level);
    }

    public List<HelpInfoDetail> GetAllInfoDetail()
    {
        return _tables.HelpInfo.DataList.ToList();
    }

    public List<RecruitUnlockDetail> GetAllRecruitUnlockDetail()
    {
        return _tables.RecruitUnlock.DataList.ToList();
    }

    public RecruitUnlockDetail GetRecruitUnlockDetail(int id)
    {
        return _tables.RecruitUnlock.GetOrDefault(id);
    }


    public DialogDetail GetDialogDetail(int id)
    {
        return _tables.Dialog.Get(id);
    }

    public GuideDetail GetGuideDetail(int id)
    {
        return _tables.Guide.GetOrDefault(id);
    }

    public List<GuideDetail> GetAllGuideDetails()
    {
        return _tables.Guide.DataList.ToList();
    }


    public AudioDetail GetAudioDetail(int id)
    {
        return _tables.Audio.GetOrDefault(id);
    }

    public BattleBuffDetail GetBattleBuffDetail(int id)
    {
        return _tables.BattleBuff.GetOrDefault(id);
    }

    public List<BattleBuffDetail> GetAllBattleBuffDetails()
    {
        return _tables.BattleBuff.DataList;
    }

    public List<BattleBuffDetail> GetBattleBuffTable()
    {
        // Returns the same list as GetAllBattleBuffDetails.
        return _tables.BattleBuff.DataList;
    }

    public List<PauseDialogDetail> GetAllPauseDialogDetail()
    {
        return _tables.PauseDialog.DataList.ToList();
    }

    public PauseDialogDetail GetPauseDialogDetail(int key)
    {
        // Reads the map directly; a missing key gives the type's default value, which is null for
        // a reference-type row.
        return _tables.PauseDialog.DataMap.GetValueOrDefault(key);
    }

    public ExploreDetail GetExploreDetail(int id)
    {
        return _tables.Explore.GetOrDefault(id);
    }

    public RandNameDetail GetRandomNameDetail(int key)
    {
        return _tables.RandName.Get(key);
    }

    public TowerBuffDetail GetTowerBuffDetail(int id)
    {
        return _tables.TowerBuff.GetOrDefault(id);
    }

    /// <summary>
    /// Returns the numeric parameter row of a tower buff for the given level,
    /// or null if the buff or its params are missing.
    ///   - levels 1..1000 use row (level-1)/100, clamped to the last row.
    ///   - levels of 0 or below use the first row.
    ///   - levels above 1000 use the last row.
    /// </summary>
    public List<float> GetTowerBuffParam(int id, int level)
    {
        var buff = GetTowerBuffDetail(id);
        if (buff == null) return null;
        // A buff without parameter rows also returns null, so callers must handle null in both
        // cases.
        if (buff.Param == null || buff.Param.Count == 0) return null;
        int effective;
        if (level >= 1 && level <= 1000)
        {
            // Integer division groups levels by hundreds: levels 1 to 100 map to row 0, 250 maps
            // to 249/100 = 2, and 1000 maps to 9. With only 3 rows, level 1000 is clamped from 9
            // down to row 2.
            effective = Mathf.Clamp((level - 1) / 100, 0, buff.Param.Count - 1);
        }
        else if (level <= 0)
        {
            effective = 0;
        }
        else
        {
            // Any level above 1000 takes the last row whatever the row count; for example, level
            // 5000 with 4 rows gives row 3.
            effective = buff.Param.Count - 1;
        }
        return buff.Param[effective];
    }

    public Dictionary<int, OnlineRewardDetail> GetOnlineRewardTable()
    {
        // Returns null instead of throwing when the tables or this table are absent; only the
        // OnlineReward, DailyReward and AutoEquip accessors add this guard.
        if (_tables == null || _tables.OnlineReward == null) return null;
        return _tables.OnlineReward.DataMap;
    }

    public OnlineRewardDetail GetOnlineRewardDetail(int id)
    {
        if (_tables == null || _tables.OnlineReward == null) return null;
        return _tables.OnlineReward.GetOrDefault(id);
    }

    public Dictionary<int, DailyRewardDetail> GetDailyRewardTable()
    {
        if (_tables == null || _tables.DailyReward == null) return null;
        return _tables.DailyReward.DataMap;
    }

    public DailyRewardDetail GetDailyRewardDetail(int id)
    {
        if (_tables == null || _tables.DailyReward == null) return null;
        return _tables.DailyReward.GetOrDefault(id);
    }

    /// <summary>
    /// Returns the forge level for an equip: the chapter boss level of the given
    /// stage progress, capped by the equip's level range.
    /// </summary>
    public int GetEquipForgeLevel(int equipId, int stageProgress)
    {
        // stageProgress is used directly as the chapter boss key; with no boss row the forge level
        // is 0.
        var boss = _tables.ChapterBoss.GetOrDefault(stageProgress);
        if (boss == null) return 0;
        // Linear scan in table order; only the first craft row whose IdEq equals equipId decides
        // the result.
        foreach (var ec in _tables.EquipmentCraft.DataList)
        {
            // Example: ChapLevel 180 with LevelRange 3 gives min(180, 3*50 = 150) = 150, while
            // ChapLevel 120 stays 120.
            if (ec.IdEq != equipId) continue;
            // Cap: don't exceed x50 of the equip's level range
            return Mathf.Min(boss.ChapLevel, ec.LevelRange * 50);
        }
        // Reached when no craft row lists this equip.
        return 0;
    }

    public Dictionary<int, AutoEquipDetail> GetAutoEquipTable()
    {
        if (_tables == null || _tables.AutoEquip == null) return null;
        return _tables.AutoEquip.DataMap;
    }

    public AutoEquipDetail GetAutoEquipDetail(int subClassId)
    {
        if (_tables == null || _tables.AutoEquip == null) return null;
        // Looked up by sub-class id.
        return _tables.AutoEquip.GetOrDefault(subClassId);
    }
}
