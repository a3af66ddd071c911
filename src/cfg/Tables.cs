/*
 * Builds the whole configuration set from named JSON sources and holds one table object per
 * source. The constructor calls the supplied loader once per table with a lowercase name and
 * passes the returned JSON to that table's constructor. Only after every table has been created
 * does it run the private ResolveRef pass, handing this instance to each table, so that pass can
 * rely on every property being set. Any failure, such as a thrown SerializationException or a
 * duplicate key, escapes the constructor, so no partly loaded Tables is returned.
 */
using System;
using SimpleJSON;

namespace cfg
{
public class Tables
{
    /// <summary>
    /// Each property is set once in the constructor and has no setter, so the tables cannot be
    /// swapped after loading.
    /// </summary>
    public cfg.Fighter.Character Character {get; }
    public LocalizationKey LocalizationKey {get; }
    public cfg.Fighter.Projectile Projectile {get; }
    public cfg.Fighter.Spell Spell {get; }
    public cfg.Item.Equipment Equipment {get; }
    public cfg.Item.EquipmentCraft EquipmentCraft {get; }
    public cfg.Item.EquipmentUpgrade EquipmentUpgrade {get; }
    public cfg.Item.EquipmentRand EquipmentRand {get; }
    public cfg.Item.EuqipmentEnchant EuqipmentEnchant {get; }
    public cfg.Fighter.Skill Skill {get; }
    public cfg.Fighter.Enemy Enemy {get; }
    public cfg.Fighter.Chapter Chapter {get; }
    public cfg.Fighter.Buff Buff {get; }
    /// <summary>
    /// CharacterList is keyed by IdCharSave rather than by a field named Key.
    /// </summary>
    public cfg.Save.CharacterList CharacterList {get; }
    public cfg.Level.Exp Exp {get; }
    public cfg.Guild.Recruit Recruit {get; }
    public cfg.Fighter.PassiveSkill PassiveSkill {get; }
    public cfg.Fighter.PassiveSkillEffect PassiveSkillEffect {get; }
    public cfg.Prop.Item Item {get; }
    /// <summary>
    /// ShopItem and Auction both live in cfg.Shop; ShopItem rows carry Num as a single int while
    /// Auction rows carry a list of ints.
    /// </summary>
    public cfg.Shop.ShopItem ShopItem {get; }
    public cfg.Fighter.ClassUpgrade ClassUpgrade {get; }
    public cfg.Fighter.Minion Minion {get; }
    public cfg.Fighter.Animation Animation {get; }
    public cfg.Fighter.ChapterBoss ChapterBoss {get; }
    public cfg.Fighter.ChapterHell ChapterHell {get; }
    public cfg.Quest.Task Task {get; }
    public cfg.Player.Title Title {get; }
    public cfg.EndGame.TowerLayer TowerLayer {get; }
    public cfg.Building.Upgrade Upgrade {get; }
    public cfg.Help.HelpInfo HelpInfo {get; }
    public cfg.Fighter.RecruitUnlock RecruitUnlock {get; }
    public cfg.Building.Dialog Dialog {get; }
    public cfg.Quest.Guide Guide {get; }
    public cfg.Game.Audio Audio {get; }
    public cfg.Item.EquipmentStat EquipmentStat {get; }
    public cfg.Combat.BattleBuff BattleBuff {get; }
    public cfg.Game.PauseDialog PauseDialog {get; }
    public cfg.Stage.Explore Explore {get; }
    public cfg.Fighter.Turret Turret {get; }
    public cfg.Fighter.RandName RandName {get; }
    public cfg.Shop.Auction Auction {get; }
    public cfg.Tower.TowerBuff TowerBuff {get; }
    public cfg.Game.OnlineReward OnlineReward {get; }
    public cfg.Item.AutoEquip AutoEquip {get; }
    public cfg.Game.DailyReward DailyReward {get; }
    
    /// <summary>
    /// The loader maps a table name to its parsed JSON root, whose children must be the row
    /// objects. Names follow namespace_class in lower case: cfg.Stage.Explore is requested as
    /// stage_explore and cfg.Shop.Auction as shop_auction. LocalizationKey, outside any
    /// sub-namespace, is requested as just localizationkey.
    /// </summary>
    public Tables(Func<string, JSONNode> loader)
    {
        // Tables are built in this fixed order, so a loader or parse failure stops at the first
        // bad table and none after it are read.
        Character = new cfg.Fighter.Character(loader("fighter_character"));
        LocalizationKey = new LocalizationKey(loader("localizationkey"));
        Projectile = new cfg.Fighter.Projectile(loader("fighter_projectile"));
        Spell = new cfg.Fighter.Spell(loader("fighter_spell"));
        Equipment = new cfg.Item.Equipment(loader("item_equipment"));
        EquipmentCraft = new cfg.Item.EquipmentCraft(loader("item_equipmentcraft"));
        EquipmentUpgrade = new cfg.Item.EquipmentUpgrade(loader("item_equipmentupgrade"));
        EquipmentRand = new cfg.Item.EquipmentRand(loader("item_equipmentrand"));
        EuqipmentEnchant = new cfg.Item.EuqipmentEnchant(loader("item_euqipmentenchant"));
        Skill = new cfg.Fighter.Skill(loader("fighter_skill"));
        Enemy = new cfg.Fighter.Enemy(loader("fighter_enemy"));
        Chapter = new cfg.Fighter.Chapter(loader("fighter_chapter"));
        Buff = new cfg.Fighter.Buff(loader("fighter_buff"));
        CharacterList = new cfg.Save.CharacterList(loader("save_characterlist"));
        Exp = new cfg.Level.Exp(loader("level_exp"));
        Recruit = new cfg.Guild.Recruit(loader("guild_recruit"));
        PassiveSkill = new cfg.Fighter.PassiveSkill(loader("fighter_passiveskill"));
        PassiveSkillEffect = new cfg.Fighter.PassiveSkillEffect(loader("fighter_passiveskilleffect"));
        Item = new cfg.Prop.Item(loader("prop_item"));
        ShopItem = new cfg.Shop.ShopItem(loader("shop_shopitem"));
        ClassUpgrade = new cfg.Fighter.ClassUpgrade(loader("fighter_classupgrade"));
        Minion = new cfg.Fighter.Minion(loader("fighter_minion"));
        Animation = new cfg.Fighter.Animation(loader("fighter_animation"));
        ChapterBoss = new cfg.Fighter.ChapterBoss(loader("fighter_chapterboss"));
        ChapterHell = new cfg.Fighter.ChapterHell(loader("fighter_chapterhell"));
        Task = new cfg.Quest.Task(loader("quest_task"));
        Title = new cfg.Player.Title(loader("player_title"));
        TowerLayer = new cfg.EndGame.TowerLayer(loader("endgame_towerlayer"));
        Upgrade = new cfg.Building.Upgrade(loader("building_upgrade"));
        HelpInfo = new cfg.Help.HelpInfo(loader("help_helpinfo"));
        RecruitUnlock = new cfg.Fighter.RecruitUnlock(loader("fighter_recruitunlock"));
        Dialog = new cfg.Building.Dialog(loader("building_dialog"));
        Guide = new cfg.Quest.Guide(loader("quest_guide"));
        Audio = new cfg.Game.Audio(loader("game_audio"));
        EquipmentStat = new cfg.Item.EquipmentStat(loader("item_equipmentstat"));
        BattleBuff = new cfg.Combat.BattleBuff(loader("combat_battlebuff"));
        PauseDialog = new cfg.Game.PauseDialog(loader("game_pausedialog"));
        Explore = new cfg.Stage.Explore(loader("stage_explore"));
        Turret = new cfg.Fighter.Turret(loader("fighter_turret"));
        RandName = new cfg.Fighter.RandName(loader("fighter_randname"));
        Auction = new cfg.Shop.Auction(loader("shop_auction"));
        TowerBuff = new cfg.Tower.TowerBuff(loader("tower_towerbuff"));
        OnlineReward = new cfg.Game.OnlineReward(loader("game_onlinereward"));
        AutoEquip = new cfg.Item.AutoEquip(loader("item_autoequip"));
        DailyReward = new cfg.Game.DailyReward(loader("game_dailyreward"));
        // Must stay last: moving it earlier would let a row resolve against properties that are
        // still null.
        ResolveRef();
    }
    
    /// <summary>
    /// Calls ResolveRef on every table once, in the same order as construction; it is private and
    /// runs only from the constructor, so it is never repeated.
    /// </summary>
    private void ResolveRef()
    {
        Character.ResolveRef(this);
        LocalizationKey.ResolveRef(this);
        Projectile.ResolveRef(this);
        Spell.ResolveRef(this);
        Equipment.ResolveRef(this);
        EquipmentCraft.ResolveRef(this);
        EquipmentUpgrade.ResolveRef(this);
        EquipmentRand.ResolveRef(this);
        EuqipmentEnchant.ResolveRef(this);
        Skill.ResolveRef(this);
        Enemy.ResolveRef(this);
        Chapter.ResolveRef(this);
        Buff.ResolveRef(this);
        CharacterList.ResolveRef(this);
        Exp.ResolveRef(this);
        Recruit.ResolveRef(this);
        PassiveSkill.ResolveRef(this);
        PassiveSkillEffect.ResolveRef(this);
        Item.ResolveRef(this);
        ShopItem.ResolveRef(this);
        ClassUpgrade.ResolveRef(this);
        Minion.ResolveRef(this);
        Animation.ResolveRef(this);
        ChapterBoss.ResolveRef(this);
        ChapterHell.ResolveRef(this);
        Task.ResolveRef(this);
        Title.ResolveRef(this);
        TowerLayer.ResolveRef(this);
        Upgrade.ResolveRef(this);
        HelpInfo.ResolveRef(this);
        RecruitUnlock.ResolveRef(this);
        Dialog.ResolveRef(this);
        Guide.ResolveRef(this);
        Audio.ResolveRef(this);
        EquipmentStat.ResolveRef(this);
        BattleBuff.ResolveRef(this);
        PauseDialog.ResolveRef(this);
        // For Explore this reaches every nested material and equipment reward entry.
        Explore.ResolveRef(this);
        Turret.ResolveRef(this);
        RandName.ResolveRef(this);
        Auction.ResolveRef(this);
        TowerBuff.ResolveRef(this);
        OnlineReward.ResolveRef(this);
        AutoEquip.ResolveRef(this);
        DailyReward.ResolveRef(this);
    }
}

}
