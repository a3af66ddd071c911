/*
 * Drives a gallery tab that shows the 13 character cards of one class page and a detail panel for
 * the selected card, from which the player can unlock that character once its quests and materials
 * are met. InitComponent binds every widget and handler once. ShowTab and HideTab then start and
 * stop a one-second quest refresh timer and the event listeners. Class page changes, building
 * upgrades and unlocks all go through RefreshGallery, which writes each card's UpgradeInfo into
 * its data field. RefreshCharInfo, RefreshMaterial, RefreshQuestList, the hover handlers and
 * OnUnlockClicked read that data back through _selectedFighterIndex, so a card always needs its
 * data set before any of them runs.
 */
using System.Collections.Generic;
using cfg.Camp;
using cfg.Craft;
using cfg.Fighter;
using FairyGUI;
using UnityEngine;
using cfg.Prop;

public class GalleryTab : TabBase
{
    /// <summary>
    /// The panel is stored before InitComponent because every lookup there resolves children of
    /// _menu.
    /// </summary>
    public GalleryTab(GComponent panel)
    {
        _menu = panel;
        InitComponent();
    }

    /// <summary>
    /// Gates the per-call log in RefreshQuestList; nothing shown here ever sets it.
    /// </summary>
    private bool _diagQuestLog;

    /// <summary>
    /// Holds the 13 card components in index order 0 to 12, so a card's list index is the same as
    /// the index OnFighterClicked receives.
    /// </summary>
    private List<GComponent> _fighterList = new();

    /// <summary>
    /// Index into _fighterList of the selected card, with -1 meaning no selection; every reader
    /// checks for -1 before indexing.
    /// </summary>
    private int _selectedFighterIndex = -1;

    /// <summary>
    /// Fighter ids found here are drawn as blank "???" cards and have their detail panel locked
    /// with a "not ready" text.
    /// </summary>
    private static readonly List<int> UnderDevelopList = new();

    /// <summary>
    /// Fighter ids found here pass IsEnoughLevel whenever the training building is exactly level 3,
    /// whatever their configured unlock level.
    /// </summary>
    private static readonly List<int> SpecialUnitList = new();

    private Controller _classTypeController;

    private GList _mainClassButtonList;

    /// <summary>
    /// Last class page OnFilterChanged accepted, used to jump back when demo mode blocks a page.
    /// </summary>
    private int _lastAllowedClassIndex;

    private GTextField _mainClassName;

    private GTextField _className;

    private GTextField _rankText;

    private GTextField _costText;

    private GTextField _descText;

    private GTextField _materialText;

    private GComponent _charIconLoader;

    private GComponent _materialLoader;

    private GComponent _attackTextComp;

    private GComponent _abilityTextComp;

    private GList _attackTextList;

    private GList _abilityTextList;

    private GLoader _charAnimLoader;

    private GLoader _atkLoader;

    private GLoader _abilityLoader;

    private GButton _unlockButton;

    private Controller _tierController;

    private Controller _statusController;

    private Controller _charPosController;

    private GList _questList;

    private GTextField _unlockCharText;

    private GLoader _unlockCharLoader;

    private Transition _unlockTransition;

    private Controller _unlockController;

    /// <summary>
    /// True only between ShowTab and HideTab, so a timer tick that fires after hiding does nothing.
    /// </summary>
    private bool _isShow;

    /// <summary>
    /// Kept as object and pattern-matched back to TimerCallback, so the exact delegate that was
    /// added can be removed again.
    /// </summary>
    private object _questRefreshTimer;

    /// <summary>
    /// Must run once, before ShowTab, because all other methods use the fields it fills.
    /// </summary>
    private void InitComponent()
    {
        _classTypeController = _menu.GetController("Class");
        _mainClassButtonList = _menu.GetChild("List_BtnMainClass").asList;

        // This handler is added before OnFilterChanged, so on a page switch the cards are rebuilt
        // before the filter handler selects card 0 and reads its data.
        _classTypeController.onChanged.Add(RefreshGallery);

        // Binds Comp_Fighter0 to Comp_Fighter12, 13 cards in all, which is the most one class page
        // can show.
        for (int i = 0; i <= 12; i++)
        {
            var fighter = _menu.GetChild("Comp_Fighter" + i).asCom;
            _fighterList.Add(fighter);
            var rankController = fighter.GetController("Rank");
            if (i == 0)
            {
                rankController.selectedIndex = 0;
            }
            else
            {
                // Card 0 gets rank 0 and the other cards repeat ranks 1 to 4 in turn: card 3 gives
                // 3 % 4 = 3, card 8 gives 0 and so becomes 4, and card 9 gives 1.
                rankController.selectedIndex = i % 4 == 0 ? 4 : i % 4;
            }

            // The loop variable is copied so that each click closure captures its own card index.
            int index = i;
            fighter.onClick.Add(() => OnFighterClicked(index));
        }

        // 初始化角色信息
        var comp = _menu.GetChild("Comp_CharInfo").asCom;
        _className = comp.GetChild("Text_ClassName").asTextField;
        _mainClassName = comp.GetChild("Text_MainClassName").asTextField;
        _rankText = comp.GetChild("Text_RankText").asTextField;
        _costText = comp.GetChild("Text_CostText").asTextField;
        _descText = comp.GetChild("Text_Desc").asTextField;
        _attackTextList = comp.GetChild("Text_AtkDesc").asList;
        // The attack and ability texts are the first child of their scroll lists, so the text is
        // set on that child and the list is scrolled back to the top.
        _attackTextComp = _attackTextList.GetChildAt(0).asCom;
        _abilityTextList = comp.GetChild("Text_AbilityDesc").asList;
        _abilityTextComp = _abilityTextList.GetChildAt(0).asCom;
        _materialText = comp.GetChild("Text_ItemAmount").asTextField;
        _charIconLoader = comp.GetChild("Comp_CharIcon").asCom;
        _charAnimLoader = comp.GetChild("Loader_Char").asLoader;
        _atkLoader = comp.GetChild("Loader_AttackIcon").asLoader;
        _abilityLoader = comp.GetChild("Loader_AbilityIcon").asLoader;
        _materialLoader = comp.GetChild("Comp_MaterialIcon").asCom;
        // Clearing before adding leaves exactly one hover handler and one roll-out handler on the
        // material icon.
        _materialLoader.onRollOver.Clear();
        _materialLoader.onRollOver.Add(OnMaterialHover);
        _materialLoader.onRollOut.Clear();
        _materialLoader.onRollOut.Add(OnMaterialRollOut);
        _unlockButton = comp.GetChild("Btn_Unlock").asButton;
        _unlockButton.onClick.Add(OnUnlockClicked);
        _questList = comp.GetChild("List_CharQuest").asList;
        // A second handler on the same Class controller; it runs after RefreshGallery on each page
        // change.
        _menu.GetController("Class").onChanged.Add(OnFilterChanged);
        _tierController = comp.GetController("Tier");
        _statusController = comp.GetController("Status");
        _charPosController = comp.GetChild("Comp_CharPos").asCom.GetController("Pos");
        _unlockController = _menu.GetController("UnlockAnim");
        _unlockTransition = _menu.GetTransition("ClassUnlock");
        _unlockCharText = _menu.GetChild("Text").asTextField;
        _unlockCharLoader = _menu.GetChild("Loader").asLoader;

        // Starts the detail panel blank with the unlock button greyed, before any card is
        // selected.
        ClearCharInfo();
        // The demo flag is read only here, so the greyed class buttons are fixed when the tab is
        // built.
        RefreshMainClassButtons();
    }

    public void ShowTab()
    {
        // Set before the timer starts so that the first tick already passes the visibility check.
        _isShow = true;

        RegisterEventListener();

        // Removing the previous callback first stops a second ShowTab from leaving two timers
        // running.
        if (_questRefreshTimer is TimerCallback oldCallback)
        {
            Timers.inst.Remove(oldCallback);
        }
        TimerCallback refreshCallback = (object obj) => { RefreshQuestCompleteness(); };
        _questRefreshTimer = refreshCallback;
        // FairyGUI calls this every second with an unlimited repeat count until HideTab removes
        // it, so quest progress stays current while the tab is open.
        Timers.inst.Add(1, 0, refreshCallback);

        // Reopening the tab always selects card 0; _selectedFighterIndex is set directly, so the
        // usual deselect in OnFighterClicked is skipped.
        _fighterList[0].asButton.selected = true;
        _selectedFighterIndex = 0;

        // The cards are rebuilt first because RefreshCharInfo reads the UpgradeInfo that
        // RefreshGallery stores on card 0.
        RefreshGallery();
        RefreshCharInfo();
    }

    public void HideTab()
    {
        _isShow = false;

        // The field is reset to null so that a later ShowTab finds no stale callback to remove.
        if (_questRefreshTimer is TimerCallback refreshCallback)
        {
            Timers.inst.Remove(refreshCallback);
            _questRefreshTimer = null;
        }

        // Listeners are removed so building upgrades and material changes don't redraw a hidden
        // tab.
        UnRegisterEventListener();
        // 防止隐藏时停留在动画状态
        if (_unlockController.selectedIndex == 1)
        {
            _unlockController.selectedIndex = 0;
        }
    }

    /// <summary>
    /// 定时刷新任务进度显示
    /// </summary>
    private void RefreshQuestCompleteness()
    {
        // Skips the tick when the tab is hidden or nothing is selected.
        if (!_isShow || _selectedFighterIndex == -1)
        {
            return;
        }
        // A null value means an empty or blank card, which has no quests to show.
        var info = (UpgradeInfo)_fighterList[_selectedFighterIndex].data;
        if (info == null)
        {
            return;
        }
        int buildingLevel = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Training);
        // These two checks match the cases where RefreshCharInfo locks the panel, so the timer
        // never fills the quest list of a locked character.
        if (UnderDevelopList.Contains(info.FighterId) || !IsEnoughLevel(buildingLevel, info.FighterId))
        {
            return;
        }
        // Only the quest list and the unlock button are redrawn each second, not the whole panel.
        RefreshQuestList(info.FighterId);
    }

    private void RegisterEventListener()
    {
        // A building upgrade can open new cards and a material change alters the owned count, so
        // both redraw parts of the tab.
        EventManager.Instance.RegisterEvent<(cfg.Camp.BuildingType, int)>(EventType.UpgradeBuildingLevel, OnUpgradeBuildingLevel);
        EventManager.Instance.RegisterEvent(EventType.RefreshMaterial, RefreshMaterial);
    }

    private void UnRegisterEventListener()
    {
        EventManager.Instance.RemoveEvent<(cfg.Camp.BuildingType, int)>(EventType.UpgradeBuildingLevel, OnUpgradeBuildingLevel);
        EventManager.Instance.RemoveEvent(EventType.RefreshMaterial, RefreshMaterial);
    }

    /// <summary>
    /// 刷新当前tab下所显示的角色
    /// </summary>
    private void RefreshGallery()
    {
        // Controller pages are 0-based, while the config lookup below takes the page index plus
        // one: page 0 reads entry 1.
        int classTypeIndex = _classTypeController.selectedIndex;

        // Demo 模式：过滤越阶职业（mageIndex 4~6）
        if (GlobalConfig.IsDemo && IsDemoBlockedClass(classTypeIndex))
        {
            ClearGalleryDisplay();
            ClearCharInfo();
            return;
        }

        // Entry i of UpgradeInfo fills card i, so the config order decides card positions.
        var upgradeLibrary = LubanManager.Instance.GetClassUpgradeDetail(classTypeIndex + 1);

        // 职业训练所等级
        var buildingLevel = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Training);
        // The loop writes the first UpgradeInfo.Count cards; the rest are cleared after it. The
        // loop assumes the count never exceeds the 13 cards.
        for (int i = 0; i < upgradeLibrary.UpgradeInfo.Count; i++)
        {
            // A card with no character config becomes a blank card in state 3 with null data,
            // which the detail panel treats as empty.
            var fighter = _fighterList[i];
            var info = upgradeLibrary.UpgradeInfo[i];
            var detail = LubanManager.Instance.GetCharacterDetail(info.FighterId);
            if (detail == null)
            {
                fighter.GetChild("Loader").asLoader.url = "";
                fighter.GetController("State").selectedIndex = 3;
                fighter.data = null;
                continue;
            }
            var recruitDetail = LubanManager.Instance.GetRecruitUnlockDetail(info.FighterId);
            // A missing recruit config gives unlock level 0, which is never above the building
            // level, so such a card is not drawn as level-locked.
            int unlockLevel = recruitDetail?.Level ?? 0;
            var loader = fighter.GetChild("Loader").asLoader;
            loader.url = UIPackage.GetItemURL("MainPackage", detail.Path);
            fighter.GetChild("Text_Unlock").asTextField.text = $"Lv{unlockLevel}";

            // State values chosen below: 3 under development, 2 building level too low, 1
            // reachable but not unlocked, 0 unlocked.
            var state = fighter.GetController("State");
            var isClassUnlock = PlayerDataManager.Instance.GetClassUnlockState(info.FighterId);

            fighter.GetChild("Text_Class").asTextField.text =
                LanguageManager.Instance.GetText(detail.NameKey);
            // The under-development check comes first, so it wins even over a level lock.
            if (UnderDevelopList.Contains(info.FighterId))
            {
                fighter.GetChild("Text_Class").asTextField.text = "???";
                state.selectedIndex = 3;
            }
            else if (unlockLevel > buildingLevel)
            {
                fighter.GetChild("Text_Class").asTextField.text = "???";
                state.selectedIndex = 2;
            }
            else
            {
                // Only reached when the card's level requirement is met; the unlock flag then
                // picks between states 1 and 0.
                if (!isClassUnlock)
                {
                    state.selectedIndex = 1;
                }
                else
                {
                    state.selectedIndex = 0;
                }
            }
            // Even locked cards keep their UpgradeInfo, so selecting them can still show why they
            // are locked.
            fighter.data = info;
        }
        // Cards past the config count are blanked: with 9 entries, cards 9 to 12 become empty in
        // state 3.
        for (int i = upgradeLibrary.UpgradeInfo.Count; i < _fighterList.Count; i++)
        {
            var fighter = _fighterList[i];
            fighter.GetChild("Loader").asLoader.url = "";
            fighter.GetChild("Text_Class").asTextField.text = "";
            fighter.GetChild("Text_Unlock").asTextField.text = "";
            fighter.GetController("State").selectedIndex = 3;
            fighter.data = null;
        }
    }

    /// <summary>
    /// 点击某一角色时的处理
    /// </summary>
    /// <param name="index"></param>
    private void OnFighterClicked(int index)
    {
        // 同一个目标不刷新
        if (index == _selectedFighterIndex)
        {
            return;
        }

        // 清空上一个选中状态
        if (_selectedFighterIndex >= 0 && _selectedFighterIndex < _fighterList.Count)
        {
            _fighterList[_selectedFighterIndex].asButton.selected = false;
        }

        // Any valid index deselects the previous card first; -1 or an out-of-range value skips
        // that step.
        _selectedFighterIndex = index;
        _fighterList[index].asButton.selected = true;

        var info = (UpgradeInfo)_fighterList[index].data;
        // 刷新该角色详情
        RefreshCharInfo();
    }

    /// <summary>
    /// Returns true when the building meets the recruit config level: required 2 with building 2 is
    /// true, with building 1 is false.
    /// </summary>
    private bool IsEnoughLevel(int buildingLevel, int FighterId)
    {
        // The level-3 shortcut is checked before the config, so a special unit passes at level 3
        // even without recruit config.
        if (SpecialUnitList.Contains(FighterId))
        {
            if (buildingLevel == 3)
            {
                return true;
            }
        }
        // Without recruit config, every other fighter counts as not reachable.
        var recruitDetail = LubanManager.Instance.GetRecruitUnlockDetail(FighterId);
        if (recruitDetail == null)
        {
            return false;
        }
        if (recruitDetail.Level <= buildingLevel)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Level-up events for every building type arrive here; only the Training building affects the
    /// cards.
    /// </summary>
    private void OnUpgradeBuildingLevel((cfg.Camp.BuildingType BuildType, int Level) args)
    {
        var type = args.BuildType;

        if (type != BuildingType.Training)
        {
            return;
        }
        // Only the cards are redrawn; the detail panel keeps its content until the next selection
        // or refresh.
        RefreshGallery();
    }

    /// <summary>
    /// 刷新选中角色信息页
    /// </summary>
    private void RefreshCharInfo()
    {
        // Demo 模式：被限制的职业页清空角色信息
        if (GlobalConfig.IsDemo && IsDemoBlockedClass(_classTypeController.selectedIndex))
        {
            ClearCharInfo();
            return;
        }

        // Returns without clearing when nothing is selected, leaving the panel as it was.
        if (_selectedFighterIndex == -1)
        {
            return;
        }
        // Null data means the selected slot is blank, so the panel is emptied.
        var info = (UpgradeInfo)_fighterList[_selectedFighterIndex].data;
        if (info == null)
        {
            ClearCharInfo();
            return;
        }

        // 开发中的角色显示“未开敞”，始终保持锁定并禁用交互
        if (UnderDevelopList.Contains(info.FighterId))
        {
            // The status and description are set before ClearCharInfo because that method touches
            // neither, so this message stays visible.
            _statusController.selectedIndex = 2;
            _descText.text = LanguageManager.Instance.GetText("Training/NotReady");

            ClearCharInfo();
            return;
        }

        // 判断等级限制
        int level = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Training);
        // Here, unlike in RefreshGallery, a missing recruit config makes the character count as
        // locked.
        if (!IsEnoughLevel(level, info.FighterId))
        {
            // 等级不足提示
            var text = LanguageManager.Instance.GetText("Gallery/UnlockNextLevel");
            // Format slot {0} of the localized text gets the unlock level, or 0 when the config is
            // missing.
            int unlockLevel = LubanManager.Instance.GetRecruitUnlockDetail(info.FighterId)?.Level ?? 0;
            _descText.text = string.Format(text, unlockLevel);
            _statusController.selectedIndex = 2;

            ClearCharInfo();

            return;
        }

        // Raised only when a reachable character is shown, after all lock checks have passed.
        EventManager.Instance.InvokeEvent(EventType.ClickTrainChar);

        var detail = LubanManager.Instance.GetCharacterDetail(info.FighterId);
        if (detail == null)
        {
            return;
        }

        var isClassUnlocked = PlayerDataManager.Instance.GetClassUnlockState(info.FighterId);
        // Status 1 shows an unlocked character and status 0 one that can still be unlocked.
        _statusController.selectedIndex = isClassUnlocked ? 1 : 0;

        // 前置职业
        var baseClass = GetBaseClass(detail.Role);
        // The base class enum name builds the text key, for example "Char/Warrior"; an unmapped
        // role gives "Char/None".
        string baseClassText = LanguageManager.Instance.GetText($"Char/{baseClass}");

        _className.text = LanguageManager.Instance.GetText(detail.NameKey);
        _mainClassName.text = LanguageManager.Instance.GetText(baseClassText);
        _rankText.text = detail.Rank.ToString();
        _costText.text = detail.Cost.ToString();

        // 本体攻击
        var skill = LubanManager.Instance.GetSkillDetail(detail.AttSkill);
        // Attack and ability texts are keyed by the character's Path, not by the skill entries
        // loaded beside them.
        var attackText = LanguageManager.Instance.GetText("BasicAttack/" + detail.Path);
        _attackTextComp.GetChild("title").asTextField.text = attackText;
        _attackTextList.scrollPane.SetPercY(0, false);

        // 被动能力
        var ability = LubanManager.Instance.GetSkillDetail(detail.AbiSkill);
        _abilityTextComp.GetChild("title").asTextField.text = LanguageManager.Instance.GetText("Ability/" + detail.Path);
        _abilityTextList.scrollPane.SetPercY(0, false);


        UIUtils.SetIcon(_charIconLoader.GetChild("icon").asLoader, $"Icon_{detail.Path}");
        _charAnimLoader.url = UIPackage.GetItemURL("MainPackage", detail.Path);

        // 转职材料
        var item = LubanManager.Instance.GetItemDetail(info.RequireMaterial[0].Id);
        // The first required material alone is shown; a missing item config gives a blank icon at
        // rarity 0.
        if (item != null)
        {
            UIUtils.SetIcon(_materialLoader.GetChild("icon").asLoader, item.IconLocation);
            UIUtils.SetRare(_materialLoader, true, item.Rare);
        }
        else
        {
            _materialLoader.GetChild("icon").asLoader.url = null;
            UIUtils.SetRare(_materialLoader, true, 0);
        }

        // Skill icons come from the skill entries loaded above; they are set after the text
        // fields.
        _atkLoader.url = UIPackage.GetItemURL("MainPackage", skill.IconPath);
        _abilityLoader.url = UIPackage.GetItemURL("MainPackage", ability.IconPath);

        // The tier controller uses the rank as a page index, so each rank needs a matching page.
        _tierController.selectedIndex = detail.Rank;



        // Spawn points fall into three bands: 3.3 or less gives 0, 5.0 gives 1 and 7.0 gives 2.
        int charPos;
        if (detail.SpawnPoint <= 3.3f)
        {
            charPos = 0;
        }
        else if (detail.SpawnPoint <= 6.6f)
        {
            charPos = 1;
        }
        else
        {
            charPos = 2;
        }
        _charPosController.selectedIndex = charPos;

        // 当前转职前置任务
        RefreshQuestList(info.FighterId);
        // 材料显示
        RefreshMaterial();
    }



    /// <summary>
    /// 刷新任务UI。
    /// 清空后按任务总数重建条目，并根据各任务完成状态决定解锁按钮是否可用。
    /// </summary>
    /// <param name="fighterId"></param>
    private void RefreshQuestList(int fighterId)
    {
        // RefreshQuestCompleteness also calls this every second, so the list is fully rebuilt on
        // each call.
        var taskList = QuestManager.Instance.GetClassUnlockQuestStatus(fighterId);

        if (_diagQuestLog)
        {
            UnityEngine.Debug.Log($"[Gallery] RefreshQuestList fighterId={fighterId} taskList={(taskList == null ? "null" : taskList.Count.ToString())}");
        }

        // Old items go back to the pool before the rebuild, so repeated refreshes reuse the same
        // item objects.
        _questList.RemoveChildrenToPool();

        // No quests, whether null or empty, leaves the unlock button enabled; material is then
        // checked only in OnUnlockClicked.
        if (taskList == null || taskList.Count == 0)
        {
            // 无任务数据时打印进度快照便于定位，并允许解锁
            QuestManager.Instance.DebugLogClassUnlockState(fighterId);
            _unlockButton.grayed = false;
            _unlockButton.touchable = true;
            return;
        }

        // Starts true, so a single unfinished quest is enough to disable the button.
        bool allCompleted = true;
        for (int i = 0; i < taskList.Count; i++)
        {
            // Items are added in quest order and each gets its own text and done mark.
            var obj = _questList.AddItemFromPool().asCom;
            var task = taskList[i];

            var text = task.GetText();
            obj.GetChild("Text").asTextField.text = text;

            // Done controller page 1 marks a finished quest and page 0 an open one.
            bool isCompleted = task.GetCompleteness();
            obj.GetController("Done").selectedIndex = isCompleted ? 1 : 0;

            if (!isCompleted)
            {
                allCompleted = false;
            }
        }
        
        // The button reflects quests only; materials are checked again when it is clicked.
        if (allCompleted)
        {
            _unlockButton.grayed = false;
            _unlockButton.touchable = true;
        }
        else
        {
            _unlockButton.grayed = true;
            _unlockButton.touchable = false;
        }
    }

    /// <summary>
    /// 刷新所需材料数量
    /// </summary>
    private void RefreshMaterial()
    {
        // Called by the RefreshMaterial event as well, so it guards against no selection and blank
        // cards.
        if (_selectedFighterIndex == -1)
        {
            return;
        }
        var upgradeInfo = (UpgradeInfo)_fighterList[_selectedFighterIndex].data;
        if (upgradeInfo == null)
        {
            return;
        }
        // The first required material is read before the zero-id check; an id of 0 means the
        // character needs no material.
        double materialQuantity = ItemManager.Instance.GetMaterialQuantity(upgradeInfo.RequireMaterial[0].Id);
        int require = upgradeInfo.RequireMaterial[0].Num;
        if (upgradeInfo.RequireMaterial[0].Id == 0)
        {
            _materialText.text = "";
            return;
        }
        // Example: owning 3 of 5 wraps the owned amount in FairyGUI red color tags, while owning 5
        // or more shows plain text.
        if (materialQuantity < require)
        {
            _materialText.text = $"[color=#FF0000]{TextUtil.FormatNumberToKm(materialQuantity)}[/color]/{TextUtil.FormatNumberToKm(require)}";
        }
        else
        {
            _materialText.text = $"{TextUtil.FormatNumberToKm(materialQuantity)}/{TextUtil.FormatNumberToKm(require)}";
        }
    }

    /// <summary>
    /// 筛选职业时的处理
    /// </summary>
    private void OnFilterChanged()
    {
        // Demo 模式：尝试切换到被限制的职业时，回退到上一个允许的页面
        if (GlobalConfig.IsDemo && IsDemoBlockedClass(_classTypeController.selectedIndex))
        {
            // Setting the page back raises the change event again, so the gallery and this handler
            // run once more for the allowed page.
            _classTypeController.selectedIndex = _lastAllowedClassIndex;
            return;
        }
        // Only pages that pass the demo check are remembered as a place to fall back to.
        _lastAllowedClassIndex = _classTypeController.selectedIndex;

        // 职业分页切换时，清空角色信息与选中状态
        ClearCharInfo();
        // Clears the selection before card 0 is chosen, so the page always opens on its first
        // card.
        ClearFighterSelection();

        _fighterList[0].asButton.selected = true;
        _selectedFighterIndex = 0;

        // RefreshGallery ran first on this change, so card 0's data already belongs to the new
        // page.
        RefreshCharInfo();
        EventManager.Instance.InvokeEvent(EventType.ClickTrainClass);

    }

    /// <summary>
    /// 判断职业页是否被 Demo 限制：索引 4~6
    /// classTypeIndex 与 _classTypeController.selectedIndex 对齐
    /// </summary>
    private bool IsDemoBlockedClass(int classTypeIndex)
    {
        // Pages 4, 5 and 6 are blocked; 3 and 7 are not.
        return classTypeIndex >= 4 && classTypeIndex <= 6;
    }

    /// <summary>
    /// 按 Demo 模式刷新职业按钮的可点击状态，防止用户通过鼠标直接触发页签切换
    /// </summary>
    private void RefreshMainClassButtons()
    {
        // Null only if the button list lookup failed; the method then does nothing.
        if (_mainClassButtonList == null)
        {
            return;
        }
        // Button i stands for controller page i, so the same index range is blocked here as in
        // IsDemoBlockedClass.
        for (int i = 0; i < _mainClassButtonList.numChildren; i++)
        {
            var btn = _mainClassButtonList.GetChildAt(i).asButton;
            if (btn == null)
            {
                continue;
            }
            // Greying and disabling together keep the blocked buttons from being clicked at all.
            bool blocked = GlobalConfig.IsDemo && IsDemoBlockedClass(i);
            btn.touchable = !blocked;
            btn.grayed = blocked;
        }
    }

    /// <summary>
    /// Demo 模式下：清空所有卡片的显示，保留空槽位视觉
    /// </summary>
    private void ClearGalleryDisplay()
    {
        // Every card goes to the empty state 3 with null data, so no selection can show a blocked
        // page's character.
        foreach (var fighter in _fighterList)
        {
            fighter.GetChild("Loader").asLoader.url = "";
            fighter.GetChild("Text_Class").asTextField.text = "";
            fighter.GetChild("Text_Unlock").asTextField.text = "";
            fighter.GetController("State").selectedIndex = 3;
            fighter.data = null;
        }
    }

    /// <summary>
    /// 清除点击选中状态，保留第一个卡片的选中状态
    /// </summary>
    private void ClearFighterSelection()
    {
        // Starts at 1, so card 0 keeps its selected look; the caller selects card 0 right after.
        for (int i = 1; i < _fighterList.Count; i++)
        {
            _fighterList[i].asButton.selected = false;
        }
        // With -1, timer ticks and material events skip the panel until a new card is chosen.
        _selectedFighterIndex = -1;
    }

    /// <summary>
    /// 清空右侧角色信息展示，用于筛选职业后的空白态。
    /// </summary>
    private void ClearCharInfo()
    {
        // The description text and status controller are left alone, so callers can set a message
        // before clearing.
        _className.text = "";
        _mainClassName.text = "";
        _rankText.text = "";
        _costText.text = "";
        _attackTextComp.GetChild("title").asTextField.text = "";
        _abilityTextComp.GetChild("title").asTextField.text = "";
        _materialText.text = "";

        _charIconLoader.GetChild("icon").asLoader.url = "";
        _charAnimLoader.url = "";
        _atkLoader.url = "";
        _abilityLoader.url = "";

        _materialLoader.GetChild("icon").asLoader.url = "";
        // Rarity 0 resets the material frame along with its icon.
        UIUtils.SetRare(_materialLoader, true, 0);

        // An empty panel always has no quests and a greyed, untouchable unlock button.
        _questList.RemoveChildrenToPool();
        _unlockButton.grayed = true;
        _unlockButton.touchable = false;
        _tierController.selectedIndex = 0;
        _charPosController.selectedIndex = 0;
    }

    /// <summary>
    /// 点击解锁按钮：消耗材料 + 直接解锁 + 入住酒馆 + 转职动画 + 完成对应分支任务
    /// </summary>
    private void OnUnlockClicked()
    {
        // Same guards as the other handlers: no selection or a blank card does nothing.
        if (_selectedFighterIndex == -1)
        {
            return;
        }
        var info = (UpgradeInfo)_fighterList[_selectedFighterIndex].data;
        if (info == null)
        {
            return;
        }

        // Every material and quest check below uses this id.
        int fighterId = info.FighterId;

        // 1. 校验材料（防止按钮被强制点击）
        bool materialEnough = true;
        // All required materials are checked here, not just the first one the panel shows.
        foreach (var require in info.RequireMaterial)
        {
            if (ItemManager.Instance.GetMaterialQuantity(require.Id) < require.Num)
            {
                materialEnough = false;
                break;
            }
        }
        if (!materialEnough)
        {
            return;
        }

        // 2. 校验任务完成状态（防止按钮被强制点击）
        var quest = QuestManager.Instance.GetClassUnlockQuestStatus(fighterId);
        // A null quest list counts as complete, which matches the enabled button for no quests in
        // RefreshQuestList.
        bool allQuestDone = true;
        if (quest != null)
        {
            foreach (var task in quest)
            {
                if (!task.GetCompleteness())
                {
                    allQuestDone = false;
                    break;
                }
            }
        }
        if (!allQuestDone)
        {
            return;
        }

        // 3. 消耗转职材料
        foreach (var require in info.RequireMaterial)
        {
            // Materials are removed only after both checks passed, so a failed check removes
            // nothing.
            ItemManager.Instance.RemoveItem(require.Id, require.Num, true);
        }

        // 4. 直接解锁并生成入住酒馆的乘客
        PlayerDataManager.Instance.UnlockClass(fighterId);
        // Runs after UnlockClass, so the character is unlocked before its passenger spawns.
        SpawnUnlockPassenger(fighterId);

        // 5. 动画 + 任务分支 + 统计
        PlayUnlockAnimation(fighterId);
        // Quest completion and the unlock count follow the animation call; they do not wait for it
        // to finish.
        QuestManager.Instance.CompleteClassUnlockQuest(fighterId);
        RecordClassUnlock(fighterId);

        // 6. 刷新 UI
        RefreshGallery();
        // The gallery is redrawn first so the card shows state 0 before the panel rereads it and
        // shows status 1.
        RefreshCharInfo();
    }

    /// <summary>
    /// 解锁后立即生成该职业乘客，直接前往当前酒馆
    /// </summary>
    /// <param name="fighterId"></param>
    private void SpawnUnlockPassenger(int fighterId)
    {
        // The fighter id is cast straight to CharacterTypes, so ids and enum values must match.
        var type = (CharacterTypes)fighterId;
        // Spawns one passenger of the unlocked type; the meaning of the second argument isn't
        // shown here.
        PassengerManager.Instance.SpawnPassengerDirectToTavern(type, true);
    }

    /// <summary>
    /// 播放转职成功动画
    /// </summary>
    private void PlayUnlockAnimation(int fighterId)
    {
        // Without character config no animation plays; the unlock itself has already happened.
        var detail = LubanManager.Instance.GetCharacterDetail(fighterId);
        if (detail == null)
        {
            return;
        }

        // Format slot {0} gets the localized name of the unlocked character.
        string text = LanguageManager.Instance.GetText("Recruit/Unlocked");
        _unlockCharText.text = string.Format(text, LanguageManager.Instance.GetText(detail.NameKey));
        string itemUrl = UIPackage.GetItemURL("MainPackage", detail.Path);
        _unlockCharLoader.url = itemUrl;

        // Page 1 is the animation page; HideTab sets it back to 0 if the tab closes while it is
        // shown.
        _unlockController.selectedIndex = 1;
        _unlockTransition.Play();
    }

    /// <summary>
    /// Increments the unlock counter for the rank of the unlocked character.
    /// </summary>
    private void RecordClassUnlock(int fighterId)
    {
        var detail = LubanManager.Instance.GetCharacterDetail(fighterId);
        // Reads Rank with no null check, so it relies on the config that RefreshCharInfo already
        // required.
        PlayerDataManager.Instance.AddJobUnlockCount(detail.Rank);
    }

    /// <summary>
    /// Maps a role value to its base class through matching MageIndex and CharacterTypes names.
    /// </summary>
    private CharacterTypes GetBaseClass(int index)
    {
        switch (index)
        {
            case (int)MageIndex.Warrior:
                return CharacterTypes.Warrior;
            case (int)MageIndex.Mage:
                return CharacterTypes.Mage;
            case (int)MageIndex.Priest:
                return CharacterTypes.Priest;
            case (int)MageIndex.Archer:
                return CharacterTypes.Archer;
            case (int)MageIndex.Thief:
                return CharacterTypes.Thief;
            case (int)MageIndex.Orcish:
                return CharacterTypes.Orcish;
            case (int)MageIndex.Elf:
                return CharacterTypes.Elf;
        }
        // Any role outside the seven cases maps to None.
        return CharacterTypes.None;
    }

    /// <summary>
    /// Shows the item window for the first required material, anchored to the material icon.
    /// </summary>
    private void OnMaterialHover()
    {
        if (_selectedFighterIndex == -1)
        {
            return;
        }
        var info = (UpgradeInfo)_fighterList[_selectedFighterIndex].data;
        // Unlike RefreshMaterial, this checks for an empty material list before indexing it.
        if (info == null || info.RequireMaterial.Count == 0)
        {
            return;
        }

        // An id of 0 means no material, so no window opens.
        int itemId = info.RequireMaterial[0].Id;
        if (itemId == 0)
        {
            return;
        }

        UIManager.Instance.ShowItemInfoWindow(itemId, _materialLoader);
    }

    /// <summary>
    /// Hides the window whether or not the hover handler opened one.
    /// </summary>
    private void OnMaterialRollOut()
    {
        UIManager.Instance.HideItemInfoWindow();
    }
}
