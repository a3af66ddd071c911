/*
 * A debug panel for Unity. On Start it fills a FairyGUI list with buttons bound to cheat actions.
 * Each frame, Update toggles the panel with F2, handles other function keys for time scale, season
 * cycling and window checks, and copies the panel's index text box into InputIndex. Many actions
 * read that shared InputIndex or Inspector-set fields and write straight into PlayerDataManager,
 * ItemManager, FighterManager, QuestManager or SteamManager. Fighter creation chains from
 * BuildFighterObject through the TryEquip methods to BuildTestEquipment, and the daily reward
 * buttons go through GiveDailyRewardByRare to RollDailyRewardEquipment.
 */
using System.Collections.Generic;
using System;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using FairyGUI;
using UnityEngine;
using cfg.Camp;

using cfg.Fighter;
using System.Linq;
using cfg.Item;
using cfg.Skill;
using UnityEngine.Video;

/// <summary>
/// GameInputHelper 游戏内调试输入辅助组件。
/// 说明: 开发者测试入口，允许直接注入英雄、装备、素材、成就、任务、关卡等进度以验证系统流程。
/// 场景: 调试、QA 验证、快速还原测试状态。
/// 范围: 仅游戏内调试环境；不应打入正式发布构建或影响真实存档。
/// </summary>
public class GameInputHelper : MonoBehaviour
{
    /// <summary>
    /// Inspector-edited recipe for one test fighter, consumed by BuildFighterObject; a Level of 0
    /// or below becomes 1, and each equipment slot whose id is 0 is left empty.
    /// </summary>
    [Serializable]
    public struct FighterTester
    {
        public CharacterTypes Type;
        public int Level;
        /// <summary>
        /// When false, TestStat is ignored and a stat is computed from the resolved type and level
        /// instead.
        /// </summary>
        public bool UseCustomTestStat;
        public FighterStat TestStat;
        /// <summary>
        /// When false, TalentStat is ignored and a D-rank talent is created instead.
        /// </summary>
        public bool UseCustomTalent;
        public FighterTalent TalentStat;
        public int PassiveConfigId;
        public CombatTester.EquipmentTester Weapon;
        public CombatTester.EquipmentTester Armor;
        public CombatTester.EquipmentTester Accessory;
    }
    
    /// <summary>
    /// Item id and count, passed unchanged to ItemManager.AddItem by AddMaterialToItemList.
    /// </summary>
    [Serializable]
    public struct MaterialObject
    {
        public int _type;
        public int _quantity;
    }

    /// <summary>
    /// Recipe read by AddToCurFighterList each time it runs.
    /// </summary>
    public FighterTester fighter;
    
    /// <summary>
    /// Read by AddToCurEquipList, which uses id, level, rare and passiveConfigId but not the stat
    /// field.
    /// </summary>
    public CombatTester.EquipmentTester equipment;
    
    public MaterialObject Material;
    
    /// <summary>
    /// Ids cleared one by one by ClearAllSteamAchievements.
    /// </summary>
    public string[] SteamAchievementIds;
    /// <summary>
    /// Shared numeric argument for the index-based actions; Update overwrites it from the
    /// Input_Index box whenever that box is non-empty, so a value set in the Inspector only holds
    /// while the box is empty.
    /// </summary>
    public int InputIndex;
    
    public string AchievementKey;
    /// <summary>
    /// Read by ApplySteamInterfaceSetting, which passes it to SteamManager.SetInterfaceEnabled.
    /// </summary>
    public bool EnableSteamInterface = true;

    /// <summary>
    /// Building chosen in the Inspector for SetBuildingLevel and SetMaxBuildingLevel; InputIndex
    /// supplies the level.
    /// </summary>
    public BuildingType Type;

    /// <summary>
    /// Gate for F9 season cycling; while false, F9 only logs a hint.
    /// </summary>
    [Header("Season Debug")]
    public bool EnableForceSeason;

    /// <summary>
    /// Gate for both daily reward debug buttons; while false they log a warning and give nothing.
    /// </summary>
    [Header("Daily Reward Debug - 102装备测试")]
    public bool EnableDailyRewardDebug;
    
    private GComponent _debugMenu;
    private GTextInput _inputIndex;
    /// <summary>
    /// Cached lookup; GetTransparentWindow searches the scene again whenever this is null, for
    /// example if the window appeared after Start.
    /// </summary>
    private TransparentWindow _transparentWindow;
    
    
    private void AddToCurFighterList()
    {
        // An unset type is rejected before anything is built, so nothing is added to
        // FighterManager or ItemManager.
        if (fighter.Type == CharacterTypes.None)
        {
            Debug.LogWarning("[GameInputHelper] Fighter type is not set.");
            return;
        }

        var fighterObject = BuildFighterObject(fighter);
        FighterManager.Instance.AddFighter(fighterObject);
        Debug.Log($"[GameInputHelper] Added fighter {fighterObject.Type} Lv.{fighterObject.Level} ({fighterObject.id})");
    }

    private FighterObject BuildFighterObject(FighterTester tester)
    {
        // Non-positive levels become 1, so Level 0 builds a level-1 fighter; the same value feeds
        // the default stat below.
        var level = tester.Level > 0 ? tester.Level : 1;
        var fighterObject = new FighterObject();
        fighterObject.id = Guid.NewGuid().ToString();
        var detail = LubanManager.Instance.GetCharacterDetail(tester.Type);
        // If a character config is found, its IdChar replaces the requested type; otherwise the
        // requested type stands.
        fighterObject.Type = detail != null ? (CharacterTypes)detail.IdChar : tester.Type;
        fighterObject.Name = TextUtil.GenRandName((int)fighterObject.Type);
        fighterObject.Level = level;
        fighterObject.Experience = 0;
        // Health and Mana are left as NaN rather than a number; nothing in this method fills them.
        fighterObject.Health = float.NaN;
        fighterObject.Mana = float.NaN;
        fighterObject.PassiveSkillConfigs = tester.PassiveConfigId;
        fighterObject.TestStat = tester.UseCustomTestStat
            ? tester.TestStat
            : new FighterStat(fighterObject.Type, level, new FighterStat());
        fighterObject.TalentStat = tester.UseCustomTalent
            ? tester.TalentStat
            : FighterTalent.CreateStat(TalentLevel.D);

        // Gear is built and equipped only after stats and talent are set; each slot with id 0 is
        // skipped.
        TryEquipWeapon(fighterObject, tester.Weapon);
        TryEquipArmor(fighterObject, tester.Armor);
        TryEquipAccessory(fighterObject, tester.Accessory);

        return fighterObject;
    }

    private void TryEquipWeapon(FighterObject fighterObject, CombatTester.EquipmentTester tester)
    {
        if (tester.id == 0)
        {
            return;
        }

        // The new item is registered in ItemManager before it is equipped, so it exists in the
        // inventory as well as on the fighter; the armor and accessory variants follow the same
        // steps.
        var equipment = BuildTestEquipment(tester);
        ItemManager.Instance.AddEquipment(equipment);
        fighterObject.EquipWeapon(equipment);
    }

    private void TryEquipArmor(FighterObject fighterObject, CombatTester.EquipmentTester tester)
    {
        if (tester.id == 0)
        {
            return;
        }

        var equipment = BuildTestEquipment(tester);
        ItemManager.Instance.AddEquipment(equipment);
        fighterObject.EquipArmor(equipment);
    }

    private void TryEquipAccessory(FighterObject fighterObject, CombatTester.EquipmentTester tester)
    {
        if (tester.id == 0)
        {
            return;
        }

        var equipment = BuildTestEquipment(tester);
        ItemManager.Instance.AddEquipment(equipment);
        fighterObject.EquipAccessory(equipment);
    }

    private EquipmentObject BuildTestEquipment(CombatTester.EquipmentTester tester)
    {
        var equipment = EquipmentObject.BuildTestEquipObject(
            tester.id,
            tester.level,
            tester.rare,
            tester.stat);
        // A passive id of 0 keeps whatever BuildTestEquipObject assigned; any other value
        // overrides it.
        if (tester.passiveConfigId != 0)
        {
            equipment.PassiveIndex = tester.passiveConfigId;
        }
        return equipment;
    }

    private void AddToCurEquipList()
    {
        // Unlike BuildTestEquipment, the Inspector stat is not used here; the stat comes from the
        // factory values for id, level and rare.
        var stat = EquipmentStat.GetFactoryStatWithLevelRareBonus(equipment.id, equipment.level, equipment.rare);
        var equip = new EquipmentObject(equipment.id, equipment.level, equipment.rare, stat, equipment.passiveConfigId);
        ItemManager.Instance.AddEquipment(equip);
    }
    
    private void RefreshRecruitList()
    {
        EventManager.Instance.InvokeEvent(EventType.RefreshRecruitList);
    }
    
    private void AddFollower()
    {
        // Adds InputIndex followers, reusing the shared index as a count.
        PlayerDataManager.Instance.AddFollower(InputIndex);
    }

    private void AddAllClassMaxFighter()
    {
        var details = LubanManager.Instance.GetAllCharacterDetails();
        int added = 0;
        // One fighter per character config entry, each at level 250 with an S talent; these
        // fighters get no equipment and no passive id.
        foreach (var detail in details)
        {
            var fighterObject = new FighterObject();
            fighterObject.id = Guid.NewGuid().ToString();
            fighterObject.Type = (CharacterTypes)detail.IdChar;
            fighterObject.Name = TextUtil.GenRandName((int)fighterObject.Type);
            fighterObject.Level = 250;
            fighterObject.Experience = 0d;
            fighterObject.Health = float.NaN;
            fighterObject.Mana = float.NaN;
            fighterObject.TestStat = new FighterStat(fighterObject.Type, fighterObject.Level, new FighterStat());
            fighterObject.TalentStat = FighterTalent.CreateStaticStat((int)TalentLevel.S);
            FighterManager.Instance.AddFighter(fighterObject);
            added++;
        }
        Debug.Log($"[GameInputHelper] Added {added} fighters (all classes, Lv.250, all S talents).");
    }

    /// <summary>
    /// 模拟一遍放发路径：跑 dry-run 扫所有需要后置检查的成就（和 PlayTime / Classes / Fighter?），
    /// 把每个成就「当前满足状态 + Steam 已解锁状态」打印出来。
    /// 使用入口：在 GameInputHelper 面板点「模拟全部进度成就（dry-run）」。
    /// 策划可以看清楚当前游戏状态下有哪些成就已经满足但还没按钮、为什么某些按钮点了不发/发了。
    /// 注意：dry-run 不调 Unlock，Steam overlay 不会冒通知。runtime 的真实解锁还是走 CheckAndUnlockAllAchievements，
    /// 由 GM「解锁职业」「完成关卡」等按钮背后的业务逻辑触发。
    /// </summary>
    private void SimulateAndLogUnlockableAchievements()
    {
        var results = SteamManager.CheckAllAchievementsDryRun();
        // A null or empty result is treated as not ready, and no table is printed.
        if (results == null || results.Count == 0)
        {
            Debug.LogWarning("[GameInputHelper] Dry-run 失败：PlayerData 未就绪或 Luban 未加载。");
            return;
        }

        var sb = new System.Text.StringBuilder();
        sb.AppendLine($"=== [GameInputHelper] 成就 Dry-Run (共 {results.Count} 项) ===");
        sb.AppendLine($"Steam StatsReady = {SteamManager.StatsReady}（False 时 AlreadyUnlockedOnSteam 列显示为 -）");
        sb.AppendLine();
        sb.AppendLine($"[A] 已满足且 Steam 上尚未解锁（点完按钮应该会被 CheckAndUnlockAllAchievements 解锁）");
        sb.AppendLine($"[B] 已满足且 Steam 上已解锁（重复扫描不会重复发）");
        sb.AppendLine($"[C] 未满足（不需处理）");
        sb.AppendLine();
        string hr = new string('-', 130);
        sb.AppendLine(hr);
        sb.AppendLine(FormatRow("成就 ID", "当前值", "阈值", "Steam 已解锁?", "描述", 28, 22, 22, 18));
        sb.AppendLine(hr);

        int needUnlock = 0, alreadyDone = 0, notReady = 0;
        foreach (var r in results)
        {
            // Three-state Steam column: null means the Steam status is unknown and prints "-".
            string steamLabel = r.AlreadyUnlockedOnSteam == null ? "-" : (r.AlreadyUnlockedOnSteam.Value ? "YES" : "no");
            string flag;
            // Only a satisfied entry with a confirmed Steam unlock counts as B. A satisfied entry
            // with unknown status (null) falls into A, and every unsatisfied entry is C whatever
            // Steam reports.
            if (r.Satisfied && r.AlreadyUnlockedOnSteam == true) { flag = "B"; alreadyDone++; }
            else if (r.Satisfied)                                { flag = "A"; needUnlock++; }
            else                                                 { flag = "C"; notReady++; }
            // A missing current value or threshold prints "?", so the row keeps its column layout.
            sb.AppendLine(FormatRow(
                $"[{flag}] {r.AchievementId}",
                r.CurrentValue ?? "?",
                r.Threshold    ?? "?",
                steamLabel,
                r.Description  ?? "",
                28, 22, 22, 18));
        }
        sb.AppendLine(hr);
        sb.AppendLine($"统计：A(可放发)={needUnlock}  B(Steam已解锁)={alreadyDone}  C(未满足)={notReady}");
        // The whole table is sent as one log entry, so the rows stay together in the console.
        Debug.Log(sb.ToString());
    }

    /// <summary>
    /// 按列对齐打印一行（字符串等宽左对齐，超长截断）。
    /// 为什么不用 Unity Console 自带的列排版：Console 会按内容重排列宽，把竖线搞乱，且不能和 ASCII 风格上下对齐。
    /// 等宽字体（Console 默认 Courier 系）下中英文都按字符数对齐，刚好整齐。
    /// </summary>
    private static string FormatRow(string id, string cur, string thr, string steam, string desc, int colId, int colCur, int colThr, int colSteam)
    {
        // The four leading columns are padded or cut to fixed widths; the description is appended
        // last without padding, so long text only lengthens the line.
        string a = PadCut(id,    colId);
        string b = PadCut(cur,   colCur);
        string c = PadCut(thr,   colThr);
        string d = PadCut(steam, colSteam);
        return $"{a} {b} {c} {d} {desc}";
    }

    /// <summary>左对齐 + 超长截断；null 转空串防止 NRE 丢掉整张表。</summary>
    private static string PadCut(string s, int width)
    {
        if (s == null) s = "";
        // Example: at width 28, a 30-character id keeps its first 27 characters plus "…", for 28
        // in total. At width 1 only the first character is kept, and at width 0 the result is
        // empty.
        if (s.Length > width)
        {
            return width > 1 ? s.Substring(0, width - 1) + "…" : s.Substring(0, width);
        }
        // Shorter strings are right-padded with spaces, so "YES" at width 18 becomes 18
        // characters.
        return s.PadRight(width);
    }
    
    private void AddMaterialToItemList()
    {
        ItemManager.Instance.AddItem(Material._type, Material._quantity);
    }
    
    private void UnlockMap()
    {
        PlayerDataManager.Instance.UnlockMap(InputIndex);
    }
    
    private void SetTowerCompletion()
    {
        PlayerDataManager.Instance.CompleteTowerLevel(InputIndex);
    }
    
    private void UnlockAchievementByKey()
    {
        SteamManager.UnlockAchievement(AchievementKey);
    }

    private void FinishQuest()
    {
        // The completion flag is written into player data before QuestManager force-completes the
        // quest with the same id.
        PlayerDataManager.Instance.PlayerData.QuestCompleteState[InputIndex] = true;
        QuestManager.Instance.ForceCompleteQuest(InputIndex);
    }

    private void CompleteMainQuest()
    {
        // Takes the first Main-type quest in GetAllQuests order; if several exist, only that one
        // is completed.
        var mainQuest = QuestManager.Instance.GetAllQuests().FirstOrDefault(q => q.Type == quest.EQuestType.Main);
        if (mainQuest != null)
        {
            QuestManager.Instance.ForceCompleteQuest(mainQuest.QuestId);
            Debug.Log($"[GameInputHelper] Completed main quest {mainQuest.QuestId}");
        }
        else
        {
            Debug.LogWarning("[GameInputHelper] No active main quest found.");
        }
    }

    private void ResetMainQuest()
    {
        var mainQuest = QuestManager.Instance.GetAllQuests().FirstOrDefault(q => q.Type == quest.EQuestType.Main);
        if (mainQuest == null)
        {
            Debug.LogWarning("[GameInputHelper] No active main quest found to reset.");
            return;
        }

        int questId = mainQuest.QuestId;
        // The completion flag and its timestamp are cleared before the quest is removed and
        // re-added under the same id, so the re-added quest starts from an uncompleted saved
        // state.
        PlayerDataManager.Instance.PlayerData.QuestCompleteState[questId] = false;
        PlayerDataManager.Instance.PlayerData.QuestCompleteTime.Remove(questId);
        QuestManager.Instance.RemoveQuest(questId);
        QuestManager.Instance.AddQuest(questId);
        Debug.Log($"[GameInputHelper] Reset main quest {questId}");
    }

    private void SetBuildingLevel()
    {
        PlayerDataManager.Instance.SetBuildingLevel(Type, InputIndex);
    }
    
    private void SetMaxBuildingLevel()
    {
        PlayerDataManager.Instance.SetBuildingMaxLevel(Type, InputIndex);
    }

    private void SetPlayTitleLevel()
    {
        // Writes the title level directly from InputIndex instead of going through a leveling
        // method.
        PlayerDataManager.Instance.TitleLevel = InputIndex;
    }
    
    private void DeleteAllSaves()
    {
        // Uses a fresh SaveManager instance rather than a shared one.
        SaveManager sm = new SaveManager();
        sm.DeleteAllSaves();
    }
    
    
    private void ApplySteamInterfaceSetting()
    {
        SteamManager.SetInterfaceEnabled(EnableSteamInterface, true);
        Debug.Log($"[GameInputHelper] Steam interface set to {(EnableSteamInterface ? "enabled" : "disabled")}.");
    }

    private void ClearAllSteamAchievements()
    {
        if (SteamAchievementIds == null || SteamAchievementIds.Length == 0)
        {
            Debug.LogWarning("[GameInputHelper] SteamAchievementIds is empty.");
            return;
        }

        int clearedCount = 0;
        foreach (string achievementId in SteamAchievementIds)
        {
            // Blank entries are skipped and the rest are trimmed, so stray spaces from the
            // Inspector do not change the id sent to Steam.
            if (string.IsNullOrWhiteSpace(achievementId))
            {
                continue;
            }

            if (SteamManager.ClearAchievement(achievementId.Trim()))
            {
                clearedCount++;
            }
        }

        // The count includes only ids for which ClearAchievement returned true.
        Debug.Log($"[GameInputHelper] Requested clear for {clearedCount} Steam achievements.");
    }
    
    private void UnlockClass()
    {
        var charDetails = LubanManager.Instance.GetCharacterDetail(InputIndex);
        // The class is unlocked even when no config exists; only the rank-based job unlock count
        // needs the config, so a missing entry just logs a warning.
        PlayerDataManager.Instance.UnlockClass(InputIndex);
        if (charDetails != null)
        {
            PlayerDataManager.Instance.AddJobUnlockCount(charDetails.Rank);
        }
        else
        {
            Debug.LogWarning($"[GameInputHelper] No character config found for index {InputIndex}.");
        }
    }

    private void UnCompleteBoss()
    {
        // Only clears the boss flag; unlike ReopenCompletedBossFromMap, it checks nothing and
        // opens no window.
        PlayerDataManager.Instance.PlayerData.MapBossCompleteState[InputIndex] = false;
    }

    private void SetTowerLevel()
    {
        // Writes TowerProgress directly, while SetTowerCompletion goes through CompleteTowerLevel.
        PlayerDataManager.Instance.PlayerData.TowerProgress = InputIndex;
    }

    private void CompleteMap()
    {
        // Sets the completion value to 1 and also marks the map cleared through PlayerDataManager.
        PlayerDataManager.Instance.PlayerData.MapCompleteState[InputIndex] = 1;
        PlayerDataManager.Instance.SetMapClearState(InputIndex, true);
    }

    private void CompleteBoss()
    {
        PlayerDataManager.Instance.HandleBossCompleteUnlock(InputIndex);
    }
    
    private void CompleteHell()
    {
        PlayerDataManager.Instance.CompleteStageHell(InputIndex);
    }

    private void UnlockSkill()
    {
        PlayerDataManager.Instance.UnlockSkill(InputIndex);
    }

    private void ReopenCompletedBossFromMap()
    {
        // Guards run in order: a positive index, an existing boss config, then a cleared map; the
        // first failure logs a warning and stops with nothing changed.
        if (InputIndex <= 0)
        {
            Debug.LogWarning("[GameInputHelper] Invalid stage index.");
            return;
        }

        var bossDetail = LubanManager.Instance.GetChapterBossDetail(InputIndex);
        if (bossDetail == null)
        {
            Debug.LogWarning($"[GameInputHelper] No boss config found for stage {InputIndex}.");
            return;
        }

        if (!PlayerDataManager.Instance.GetMapClearState(InputIndex))
        {
            Debug.LogWarning($"[GameInputHelper] Stage {InputIndex} map is not cleared yet.");
            return;
        }

        // Only the boss flag is reset and the map clear state stays; then the stage window opens
        // for that stage.
        PlayerDataManager.Instance.PlayerData.MapBossCompleteState[InputIndex] = false;
        UIManager.Instance.ShowStageWindow(InputIndex, true);
        Debug.Log($"[GameInputHelper] Reopened completed boss stage {InputIndex}.");
    }

    void Start()
    {
        // Needs a UIPanel on the same GameObject whose UI has an Input_Index text input and a List
        // child.
        _debugMenu = GetComponent<UIPanel>().ui;
        _inputIndex = _debugMenu.GetChild("Input_Index").asTextInput;
        _transparentWindow = FindObjectOfType<TransparentWindow>();
        var list = _debugMenu.GetChild("List").asList;
        // Existing items return to the pool first, so the buttons below are the list's only
        // entries, shown in the order they are added.
        list.RemoveChildrenToPool();

        // 1. 增加10B金币
        var btn1 = list.AddItemFromPool().asButton;
        btn1.onClick.Add(AddGold);
        btn1.title = "增加10B金币";

        // 2. 增加10B经验
        var btn2 = list.AddItemFromPool().asButton;
        btn2.onClick.Add(AddExp);
        btn2.title = "增加10B经验";

        // 3. 增加10B追随者
        var btn3 = list.AddItemFromPool().asButton;
        btn3.onClick.Add(Add10BFollower);
        btn3.title = "增加10B追随者";

        // 4. 刷新商店
        var btn4 = list.AddItemFromPool().asButton;
        btn4.onClick.Add(RefreshShop);
        btn4.title = "刷新商店";

        // 5. 给予所有素材999
        var btn5 = list.AddItemFromPool().asButton;
        btn5.onClick.Add(GiveAllMaterials);
        btn5.title = "给予所有素材999";

        // 6. 解锁职业
        var btn6 = list.AddItemFromPool().asButton;
        btn6.onClick.Add(UnlockClass);
        btn6.title = "解锁职业";
        
        // 7. 完成普通关卡
        var btn7 = list.AddItemFromPool().asButton;
        btn7.onClick.Add(CompleteMap);
        btn7.title = "完成普通关卡";

        // 8. 完成Boss关卡
        var btn8 = list.AddItemFromPool().asButton;
        btn8.onClick.Add(CompleteBoss);
        btn8.title = "完成Boss关卡";

        // 9. 完成Hell关卡
        var btn9 = list.AddItemFromPool().asButton;
        btn9.onClick.Add(CompleteHell);
        btn9.title = "完成Hell关卡";

        // 9.2 通关全部可通关关卡并解锁巴别通天塔
        var btn92 = list.AddItemFromPool().asButton;
        btn92.onClick.Add(CompleteAllStagesAndUnlockTower);
        btn92.title = "通关全部Normal/Boss并解锁Tower";

        // 9.1 完成主线任务
        var btn91 = list.AddItemFromPool().asButton;
        btn91.onClick.Add(CompleteMainQuest);
        btn91.title = "完成主线任务";

        // 9.2 重接主线任务
        var btn92b = list.AddItemFromPool().asButton;
        btn92b.onClick.Add(ResetMainQuest);
        btn92b.title = "重接主线任务";

        // 9.3 添加所有职业等级满且拥有S天赋角色
        var btn93 = list.AddItemFromPool().asButton;
        btn93.onClick.Add(AddAllClassMaxFighter);
        btn93.title = "添加所有职业满级S天赋角色";

        // 9.5 模拟放发成就（dry-run），不跑关卡也能看哪些成就按进度条件已经可以发
        var btn95 = list.AddItemFromPool().asButton;
        btn95.onClick.Add(SimulateAndLogUnlockableAchievements);
        btn95.title = "模拟放发成就（dry-run）";

        // 9.6 Debug发放1个 Rare4 MaxStat 装备，走 EquipProduceView.GenRewardList 同款逻辑（拉 ChapLevel 当基准等级）
        var btn96 = list.AddItemFromPool().asButton;
        btn96.onClick.Add(DebugGiveDailyRewardRare4);
        btn96.title = "Debug发放Rare4 MaxStat装备";

        // 9.7 Debug发放一个 Rare6 MaxStat 装备
        var btn97 = list.AddItemFromPool().asButton;
        btn97.onClick.Add(DebugGiveDailyRewardRare6);
        btn97.title = "Debug发放Rare6 MaxStat装备";

        // The list is resized once all buttons are in, then hidden until F2 is pressed.
        list.ResizeToFit();
        _debugMenu.visible = false;
    }

    void Update()
    {
        // 切换调试窗口显隐
        if (Input.GetKeyDown(KeyCode.F2))
        {
            _debugMenu.visible = !_debugMenu.visible;
        }

        // 注入透明失败测试
        if (Input.GetKeyDown(KeyCode.F3))
        {
            // Both F3 blocks run on the same key press: this one only looks up the window and
            // logs, and the next one opens the PvP view.
            if (GetTransparentWindow() != null)
            {
                Debug.Log("[GameInputHelper] Forced transparency failure test injected.");
            }
            else
            {
                Debug.LogWarning("[GameInputHelper] TransparentWindow not found, cannot inject failure.");
            }
        }

        if (Input.GetKeyDown(KeyCode.F3))
        {
            UIManager.Instance.ShowPvpView();
        }

        // 清除注入失败并重试
        if (Input.GetKeyDown(KeyCode.F4))
        {
            // Only looks up the window and logs; no other state changes here.
            if (GetTransparentWindow() != null)
            {
                Debug.Log("[GameInputHelper] Forced transparency failure cleared, retrying transparency configuration.");
            }
            else
            {
                Debug.LogWarning("[GameInputHelper] TransparentWindow not found, cannot retry transparency.");
            }
        }

        // 时间流速归零
        if (Input.GetKeyDown(KeyCode.F5))
        {
            // Zero freezes scaled time until F6 raises it again.
            Time.timeScale = 0;
            Debug.Log($"[GameInputHelper] TimeScale set to {Time.timeScale}");
        }

        // 时间流速加速
        if (Input.GetKeyDown(KeyCode.F6))
        {
            // Each press adds 10 and clamps the result to 0–100: 0 goes to 10, 1 goes to 11, and
            // 95 goes to 100.
            Time.timeScale = Mathf.Clamp(Time.timeScale + 10, 0, 100);
            Debug.Log($"[GameInputHelper] TimeScale set to {Time.timeScale}");
        }

        // 快速循环当前赛季（春→夏→秋→冬→春）。必须 EnableForceSeason=true 才生效，避免足球赛季被覆盖成 Off。
        if (Input.GetKeyDown(KeyCode.F9))
        {
            if (EnableForceSeason)
            {
                var curSeason = SteamManager.CurrentSeason;
                // Adds one and wraps modulo 4, so value 3 returns to 0; afterwards an open
                // PanelCamp, if one exists, refreshes its season display.
                var nextSeason = (SeasonType)(((int)curSeason + 1) % 4);
                SteamManager.ForceSeason(nextSeason);
                var camp = FindObjectOfType<PanelCamp>();
                if (camp != null) camp.RefreshSeason();
            }
            else
            {
                Debug.Log("[GameInputHelper] EnableForceSeason is off. Press it on in Inspector to cycle seasons with F9.");
            }
        }

        // 更新输入框索引
        if (_inputIndex != null && _inputIndex.text != "")
        {
            int.TryParse(_inputIndex.text, out  InputIndex);
        }
    }

    private TransparentWindow GetTransparentWindow()
    {
        // Refreshes the cache lazily and returns null when no TransparentWindow is in the scene.
        if (_transparentWindow == null)
        {
            _transparentWindow = FindObjectOfType<TransparentWindow>();
        }

        return _transparentWindow;
    }
    /// <summary>
    /// 增加10B金币
    /// </summary>
    private void AddGold()
    {
        // 10_000_000_000 is above int.MaxValue, so this is a long literal; AddExp and AddFollower
        // receive the same value.
        PlayerDataManager.Instance.AddGold(10_000_000_000);
        Debug.Log("已增加10B金币");
    }

    /// <summary>
    /// 增加10B经验
    /// </summary>
    private void AddExp()
    {
        PlayerDataManager.Instance.AddExp(10_000_000_000);
        Debug.Log("已增加10B经验");
    }

    private void Add10BFollower()
    {
        PlayerDataManager.Instance.AddFollower(10_000_000_000);
    }

    /// <summary>
    /// 刷新商店
    /// </summary>
    private void RefreshShop()
    {
        ShopManager.Instance.ResetStock();
        Debug.Log("已刷新商店");
    }

    /// <summary>
    /// 给予所有素材（数量999）
    /// </summary>
    private void GiveAllMaterials()
    {
        var items = LubanManager.Instance.GetAllItemDetails();
        // Every item config entry receives 999 through AddItem, whatever its kind.
        foreach (var item in items)
        {
           ItemManager.Instance.AddItem(item.Id, 999);
        }
        Debug.Log("已给予所有素材");
    }

    private void CompleteAllStagesAndUnlockTower()
    {
        int maxStage = GlobalConfig.MAX_CHAPTER;
        PlayerData playerData = PlayerDataManager.Instance.PlayerData;

        // Stages run from 1 to MAX_CHAPTER inclusive; each gets its unlock, enter and complete
        // flags, its clear state and a boss completion.
        for (int stage = 1; stage <= maxStage; stage++)
        {
            playerData.MapUnlockState[stage] = true;
            playerData.MapEnterState[stage] = true;
            playerData.MapCompleteState[stage] = 1f;
            PlayerDataManager.Instance.SetMapClearState(stage, true);
            PlayerDataManager.Instance.CompleteStageBoss(stage);
        }

        // The follower count is set, not added, to the last chapter boss's UnLockFans, and a
        // refresh event is raised; with no boss config the follower count stays as it was.
        var bossDetail = LubanManager.Instance.GetChapterBossDetail(maxStage);
        if (bossDetail != null)
        {
            playerData.Follower = bossDetail.UnLockFans;
            EventManager.Instance.InvokeEvent(EventType.RefreshFollower);
        }

        MaxOutTitleAndBuildings();
        Debug.Log($"[GameInputHelper] Completed all normal/boss stages up to {maxStage}, " +
                  $"tower unlocked={PlayerDataManager.Instance.IsTowerUnlocked()}, follower={playerData.Follower}, " +
                  $"title={PlayerDataManager.Instance.TitleLevel}");
    }

    private void MaxOutTitleAndBuildings()
    {
        // Demo builds cap the title at 3 and full builds at 15.
        int maxTitle = GlobalConfig.IsDemo ? 3 : 15;
        PlayerDataManager.Instance.TitleLevel = maxTitle;

        int buildingHardMax = GlobalConfig.GetBuildingHardMaxLevel();
        // Every BuildingType value gets the same hard maximum as both its max level and its
        // current level.
        foreach (BuildingType buildingType in Enum.GetValues(typeof(BuildingType)))
        {
            PlayerDataManager.Instance.SetBuildingMaxLevel(buildingType, buildingHardMax);
            PlayerDataManager.Instance.SetBuildingLevel(buildingType, buildingHardMax);
        }
    }

    private void ToggleInvincibleLeftTeam0()
    {
        CombatManager.BattleTeamState team0 = CombatManager.Instance.GetTeamState(0);
        if (team0 == null || team0.LeftFighters.Count == 0)
        {
            Debug.LogWarning("[GameInputHelper] ShowTeam0 has no active left fighters.");
            return;
        }

        // The first fighter's current flag decides the new state for all of them, so mixed states
        // become uniform; null entries are skipped.
        bool newInvincibleState = !team0.LeftFighters[0].IsInvincible;
        for (int i = 0; i < team0.LeftFighters.Count; i++)
        {
            if (team0.LeftFighters[i] == null) continue;
            team0.LeftFighters[i].IsInvincible = newInvincibleState;
        }

        Debug.Log($"[GameInputHelper] ShowTeam0 left fighters invincibility set to {newInvincibleState} (count={team0.LeftFighters.Count}).");
    }
    
    private void DebugGiveDailyRewardRare4()
    {
        if (!EnableDailyRewardDebug)
        {
            Debug.LogWarning("[GameInputHelper] EnableDailyRewardDebug is off. Enable it in Inspector first.");
            return;
        }

        GiveDailyRewardByRare(targetRare: 4);
    }

    private void DebugGiveDailyRewardRare6()
    {
        if (!EnableDailyRewardDebug)
        {
            Debug.LogWarning("[GameInputHelper] EnableDailyRewardDebug is off. Enable it in Inspector first.");
            return;
        }

        GiveDailyRewardByRare(targetRare: 6);
    }

    /// <summary>
    /// 直接构造一个符合指定 Rare 的装备，添加到背包。
    /// 装备 Level 取当前 stage 的 ChapLevel（从 LubanManager.GetChapterBossDetail 读），匹配 EquipProduceView.GenRewardList 的等级基准逻辑。
    /// 也 log 出基准等级、EqLevelRange 选择结果，方便排查"为什么不是高等级"。
    /// </summary>
    private void GiveDailyRewardByRare(int targetRare)
    {
        if (LubanManager.Instance == null)
        {
            Debug.LogWarning("[GameInputHelper] LubanManager not ready.");
            return;
        }

        int eqRarity;
        // Maps display rarity 4, 5 and 6 to config EqRarity 0, 1 and 2; any other value logs a
        // warning and gives nothing.
        switch (targetRare)
        {
            case 4: eqRarity = 0; break;
            case 5: eqRarity = 1; break;
            case 6: eqRarity = 2; break;
            default:
                Debug.LogWarning($"[GameInputHelper] Invalid targetRare: {targetRare}");
                return;
        }

        // 装备 Level 使用当前进度关卡的 ChapLevel 作为基准等级，取不到时用 50。
        int stageId = PlayerDataManager.SafePlayerData?.StageProgress ?? 1;
        int baseLevel = LubanManager.Instance.GetChapterBossDetail(stageId)?.ChapLevel ?? 0;
        if (baseLevel <= 0) baseLevel = 50;

        bool maxStat = true;
        // maxStat is fixed to true, so the stat always comes from GetMaxBaseStatWithBuildExtras.
        EquipmentObject reward = RollDailyRewardEquipment(eqRarity, targetRare, baseLevel, maxStat);

        // The roll is null when there are no equipment configs or none has that EqRarity.
        if (reward != null)
        {
            ItemManager.Instance.AddEquipment(reward);
            Debug.Log($"[GameInputHelper] Debug发放102装备: Rare={targetRare}, EqRarity={eqRarity}, Level={reward.Level}, EqId={reward.Id}, maxStat={maxStat}");
        }
        else
        {
            Debug.LogWarning($"[GameInputHelper] Debug发放102装备失败: targetRare={targetRare}, baseLevel={baseLevel}");
        }
    }

    /// <summary>
    /// 复刻自 EquipProduceView.RollDailyRewardEquipment（private），让 GM 能复用；
    /// 后续策划如果改了原方法需同步这里。
    /// </summary>
    private EquipmentObject RollDailyRewardEquipment(int eqRarity, int displayRare, int baseLevel, bool maxStat)
    {
        // A negative rarity, no equipment configs, or no config of that rarity all return null
        // before any range logic runs.
        if (eqRarity < 0) return null;

        var allEqDetails = LubanManager.Instance.GetAllEquipmentDetails();
        if (allEqDetails == null || allEqDetails.Count == 0) return null;

        var candidatesByRarity = new System.Collections.Generic.List<EquipmentDetail>();
        foreach (var eq in allEqDetails)
        {
            if (eq == null) continue;
            if (eq.EqRarity != eqRarity) continue;
            candidatesByRarity.Add(eq);
        }
        if (candidatesByRarity.Count == 0) return null;

        // 推导所需 EqLevelRange：基准等级除以 50 向上取整再夹到 [1,5]。
        // 过滤出 EqLevelRange=该值 的装备候选；若为空则降级到"小于该值的最大 EqLevelRange"，最终 fallback 到全部最小值。
        int requiredRange = baseLevel > 0
            ? UnityEngine.Mathf.Clamp(UnityEngine.Mathf.CeilToInt(baseLevel / 50f), 1, 5)
            : 1;
        // Example: baseLevel 120 gives 120/50 = 2.4, rounded up to range 3; baseLevel 300 gives 6,
        // clamped to 5; baseLevel 0 or below uses range 1.
        var matched = new System.Collections.Generic.List<EquipmentDetail>();
        foreach (var eq in candidatesByRarity)
        {
            if (eq.EqLevelRange == requiredRange) matched.Add(eq);
        }
        // rewardLevel stays at baseLevel when an exact range match exists.
        int rewardLevel = baseLevel;
        if (matched.Count == 0)
        {
            int maxRange = 0;
            foreach (var eq in candidatesByRarity)
            {
                // First fallback: the largest range whose floor (range*50) is at most baseLevel.
                // Example: baseLevel 120 with only ranges 1, 2 and 4 picks 2, and rewardLevel
                // becomes min(120, 100) = 100.
                if (eq.EqLevelRange * 50 <= baseLevel && eq.EqLevelRange > maxRange) maxRange = eq.EqLevelRange;
            }
            if (maxRange > 0)
            {
                foreach (var eq in candidatesByRarity)
                {
                    if (eq.EqLevelRange == maxRange) matched.Add(eq);
                }
                rewardLevel = UnityEngine.Mathf.Min(baseLevel, maxRange * 50);
            }
            else
            {
                // Second fallback, used when every range is above baseLevel: take the smallest
                // range. Example: baseLevel 30 with only range 2 items gives rewardLevel min(30,
                // 100) = 30, so the level is not raised to match the range.
                int minRange = int.MaxValue;
                foreach (var eq in candidatesByRarity)
                {
                    if (eq.EqLevelRange < minRange) minRange = eq.EqLevelRange;
                }
                if (minRange == int.MaxValue) return null;
                foreach (var eq in candidatesByRarity)
                {
                    if (eq.EqLevelRange == minRange) matched.Add(eq);
                }
                rewardLevel = UnityEngine.Mathf.Min(baseLevel, minRange * 50);
            }
        }

        // matched is non-empty here, since every path above either filled it or returned; the
        // integer Random.Range excludes its upper bound, so any index from 0 to Count-1 can be
        // picked.
        var picked = matched[UnityEngine.Random.Range(0, matched.Count)];
        var stat = maxStat
            ? EquipmentStat.GetMaxBaseStatWithBuildExtras(picked.IdEq, rewardLevel, displayRare)
            : new EquipmentStat(picked.IdEq, rewardLevel, displayRare);
        // Stores the display rare (4–6) rather than the config EqRarity, with passive id 0.
        return new EquipmentObject(picked.IdEq, rewardLevel, displayRare, stat, 0);
    }
}
