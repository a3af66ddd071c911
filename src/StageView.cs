/*
 * Shows the detail panel for one chapter stage and starts battles on it. SetMenu takes a stage
 * index, reads the normal, boss and hell chapter rows, and fills the enemy lists, the reward list
 * and the player's own team rows. The player picks team rows into _selectTeam. The StageStatus
 * controller (0 normal, 1 boss, 2 hell) decides how many picks are needed: one for a normal stage,
 * or one per enemy team row for boss and hell. OnStartBattle may first ask for confirmation, then
 * StartExploreTeamBattle waits for any running stage transition and enters the stage on the chosen
 * show-team slot. Most refresh methods read _selectStageIndex, so SetMenu must run before they do.
 */
using cfg.Camp;
using cfg.Combat;
using cfg.Fighter;
using cfg.Item;
using cfg.Prop;
using cfg.Reward;
using Cysharp.Threading.Tasks;
using FairyGUI;
using System.Collections.Generic;
using System.Linq;

public class StageView : Window
{
    private GComponent _menu;
    private GComponent _selectSkillComp;

    private GTextField _levelText;
    private GTextField _titleText;
    private GTextField _enemyPowerText;
    private GTextField _bossPowerText;
    private GTextField _ownPowerText;
    private GTextField _followerText;
    private GTextField _startText;
    private GTextField _bossBattleText;
    private GTextField _hellBattleText;
    private GLoader _iconLoader;
    private GLoader _stageBuffLoader;
    private GProgressBar _followerProgress;
    private GButton _startBattleBtn;
    private GButton _bossStageBtn;
    private GButton _hellStageBtn;
    private GButton _editTeamBtn;
    private GList _enemyList;
    private GList _bossList;
    private GList _hellList;
    private GList _rewardList;
    private GList _ownTeamList;
    private GList _abilityList;
    private GImage _arrowImage;
    private GImage _bossIconImage;
    private GImage _hellArrowImage;
    private GImage _hellIconImage;
    private GTextField _hellPowerText;
    private Controller _stageStatusController;
    private Controller _bossStatusController;
    private Controller _waitController;
    private Controller _startFightController;
    private Controller _abilityMenuController;
    private Controller _bossClearStateController;
    private GLabel _descText;
    private Transition _startFightTransition;
    /// <summary>
    /// Team row components in list order, rebuilt by RefreshOwnTeamList. Position i matches the
    /// team stored under the key i.ToString(), so every index in _selectTeam addresses both this
    /// list and FighterManager.
    /// </summary>
    private List<GComponent> _teamList = new();
    /// <summary>
    /// Picked team indices in the order they were clicked. That order numbers the boss and hell
    /// highlight texts and becomes the team order passed to EnterStage.
    /// </summary>
    private List<int> _selectTeam = new();
    /// <summary>
    /// Stays -1 until SetMenu runs. RefreshFollower returns early on -1 and OnBossStateChanged
    /// returns early on any negative value.
    /// </summary>
    private int _selectStageIndex = -1;
    /// <summary>
    /// Index of the team whose ability popup is open. At -1, RemoveSkill and OnClickSkill do
    /// nothing.
    /// </summary>
    private int _curSelectTeamAbilityIndex = -1;
    /// <summary>
    /// Joined with "Hint/" in UpdateHintTooltip to form the localization key "Hint/Stage".
    /// </summary>
    private static readonly string _hintTabNames = "Stage";

    /// <summary>
    /// One flag per show-team slot (0 to 2). SetForceEnd raises a flag and the boss and hell start
    /// paths clear it, then read it after their animation delay. A slot index outside 0 to 2 throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    private List<bool> _forceEnds = new(new bool[3]);

    // 显示队组切换控制器
    private Controller _selectShowTeamController;
    /// <summary>
    /// Index 1 shows the guide arrow that prompts the player to pick teams; RefreshSelectArrow sets
    /// it.
    /// </summary>
    private Controller _selectArrowController;

    // 显示队组切换按钮
    private GButton _btnShowTeam0;
    private GButton _btnShowTeam1;
    private GButton _btnShowTeam2;

    public StageView(GComponent com)
    {
        // The same component serves as the window content and as the root that InitComponent
        // searches for children, so _menu must be set before InitComponent runs.
        contentPane = com;
        _menu = com;

        InitComponent();
    }

    public void Show()
    {
        _menu.visible = true;

        // Guide checks run against show-team slot 0 when the panel opens. The stage 3 check looks
        // at the stage this view has selected instead of a slot.
        CheckSpecialTrigger(0);
    }

    public void Hide()
    {
        // Clears picks and restores each row's status before hiding, so a selection never carries
        // over to the next time the panel opens.
        UnselectOwnTeam();
        _menu.visible = false;

        UIManager.Instance.HideErrorWindow();
        UIManager.Instance.HideAllOptionWindows();
    }

    private void SetBoss(bool showBoss)
    {
        // Only chooses between normal (0) and boss (1); hell mode (2) is set only by
        // OnBossStageButtonPressed. A changed index raises onChanged, which runs
        // OnBossStateChanged.
        _stageStatusController.selectedIndex = showBoss ? 1 : 0;
    }

    protected override void RegisterListener()
    {
        // Team, follower and battle events rebuild the rows or counters. ForceEndBattle only
        // records a flag per show slot.
        EventManager.Instance.RegisterEvent(EventType.RefreshTeam, RefreshOwnTeamList);
        EventManager.Instance.RegisterEvent(EventType.RefreshFollower, RefreshFollower);
        EventManager.Instance.RegisterEvent(EventType.OnBattleStart, OnBattleStart);
        EventManager.Instance.RegisterEvent<bool>(EventType.OnBattleEnd, OnBattleEnd);
        EventManager.Instance.RegisterEvent<int>(EventType.ForceEndBattle, SetForceEnd);
    }

    protected override void UnRegisterListener()
    {
        // Removes the same handlers that RegisterListener added, pairing each event with the same
        // method.
        EventManager.Instance.RemoveEvent(EventType.RefreshTeam, RefreshOwnTeamList);
        EventManager.Instance.RemoveEvent(EventType.RefreshFollower, RefreshFollower);
        EventManager.Instance.RemoveEvent(EventType.OnBattleStart, OnBattleStart);
        EventManager.Instance.RemoveEvent<bool>(EventType.OnBattleEnd, OnBattleEnd);
        EventManager.Instance.RemoveEvent<int>(EventType.ForceEndBattle, SetForceEnd);
    }

    private void InitComponent()
    {
        _levelText = _menu.GetChild("Text_Level").asTextField;
        _titleText = _menu.GetChild("Text_Title").asTextField;
        _descText = _menu.GetChild("Text_Desc").asLabel;
        _enemyPowerText = _menu.GetChild("Text_EnemyPower").asTextField;
        _bossPowerText = _menu.GetChild("Text_BossPower").asTextField;
        _ownPowerText = _menu.GetChild("Text_Power").asTextField;
        _iconLoader = _menu.GetChild("Loader_LocationIcon").asLoader;
        _enemyList = _menu.GetChild("List_Enemy").asList;
        _bossList = _menu.GetChild("List_Boss").asList;
        _hellList = _menu.GetChild("List_Hell").asList;
        _hellPowerText = _menu.GetChild("Text_HellPower").asTextField;
        _rewardList = _menu.GetChild("List_RewardItems").asList;
        _ownTeamList = _menu.GetChild("List_OwnTeam").asList;
        _followerText = _menu.GetChild("Text_Follower").asTextField;
        _followerProgress = _menu.GetChild("Bar_Follower").asProgress;
        _startBattleBtn = _menu.GetChild("Btn_StartBattle").asButton;
        // The start button is gated by RefreshStartBattleBtn, which grays it and turns off touch
        // until the pick count is valid.
        _startBattleBtn.onClick.Add(OnStartBattle);
        _startText = _menu.GetChild("Text_Start").asTextField;
        _bossBattleText = _menu.GetChild("Text_BossBattle").asTextField;
        _hellBattleText = _menu.GetChild("Text_HellBattle").asTextField;
        _menu.GetChild("Btn_Close").asButton.onClick.Add(() => UIManager.Instance.HideAllCenterViews());

        UpdateHintTooltip();

        _stageStatusController = _menu.GetController("StageStatus");
        // Both the stage-mode and boss-status controllers route to OnBossStateChanged, so a change
        // in either one clears picks and reloads the rewards for the current mode.
        _stageStatusController.onChanged.Add(OnBossStateChanged);

        _bossStatusController = _menu.GetController("BossStatus");
        _bossStatusController.onChanged.Add(OnBossStateChanged);

        _startFightController = _menu.GetController("StartFight");
        _startFightTransition = _menu.GetTransition("StartFight");

        _waitController = _menu.GetController("Waiting");

        _bossStageBtn = _menu.GetChild("Btn_BossStage").asButton;
        _bossStageBtn.onClick.Add(OnBossStageButtonPressed);

        _hellStageBtn = _menu.GetChild("Btn_HellStage").asButton;
        // The boss and hell buttons share one handler, which chooses the mode from unlock and
        // clear state rather than from the button that was clicked.
        _hellStageBtn.onClick.Add(OnBossStageButtonPressed);

        _editTeamBtn = _menu.GetChild("Btn_EditTeam").asButton;
        _editTeamBtn.onClick.Add(OnEditTeamClick);

        _arrowImage = _menu.GetChild("Image_Arrow").asImage;
        _bossIconImage = _menu.GetChild("Image_BossIcon").asImage;
        _hellArrowImage = _menu.GetChild("Image_HellArrow").asImage;
        _hellIconImage = _menu.GetChild("image_HellIcon").asImage;

        _selectSkillComp = _menu.GetChild("Comp_ChooseAbility").asCom;
        _abilityList = _selectSkillComp.GetChild("PassiveSkill").asList;
        _abilityMenuController = _menu.GetController("AbilityMenu");

        _bossClearStateController = _menu.GetController("BossClearState");

        _selectShowTeamController = _menu.GetController("SelectShowTeam");
        // Changing the show-team slot clears picks and refreshes the battle highlight flags on the
        // team rows.
        _selectShowTeamController.onChanged.Add(OnSelectShowTeamChanged);
        _selectArrowController = _menu.GetController("SelectArrow");
        _btnShowTeam0 = _menu.GetChild("Btn_ShowTeam0").asButton;
        _btnShowTeam1 = _menu.GetChild("Btn_ShowTeam1").asButton;
        _btnShowTeam2 = _menu.GetChild("Btn_ShowTeam2").asButton;
        _stageBuffLoader = _menu.GetChild("Loader_Buff").asLoader;
    }

    public void Reset()
    {
    }

    public void SetMenu(int stageIndex, bool autoEnterBoss = false)
    {
        // Stored first because the refresh calls below, and the controller change handlers they
        // trigger, read _selectStageIndex.
        _selectStageIndex = stageIndex;

        ChapterDetail detail = LubanManager.Instance.GetChapterDetail(stageIndex);
        ChapterBossDetail bossDetail = LubanManager.Instance.GetChapterBossDetail(stageIndex);
        ChapterHellDetail hellDetail = LubanManager.Instance.GetChapterHellDetail(stageIndex);
        BattleBuffDetail buffDetail = LubanManager.Instance.GetBattleBuffDetail(detail.Area);
        // The map icon number is one less than the stage index, so stage 3 loads "UI_MapIcon_2".
        _iconLoader.url = UIPackage.GetItemURL("MainPackage", $"UI_MapIcon_{stageIndex - 1}");
        _titleText.text = LanguageManager.Instance.GetText(detail.NameKey);
        _descText.text = LanguageManager.Instance.GetText(detail.DescKey);
        _levelText.text = $"Lv.{detail.ChapLevel}";

        _stageBuffLoader.url = UIPackage.GetItemURL("MainPackage", buffDetail.IconPath);
        // SetMenu can run many times on the same loader. Clearing the hover handlers first stops
        // each call from adding another pair that would open and close the tooltip again.
        _stageBuffLoader.onRollOver.Clear();
        _stageBuffLoader.onRollOut.Clear();

        _selectShowTeamController.selectedIndex = PickDefaultShowTeamIndex();

        _stageBuffLoader.onRollOver.Add(() =>
        {
            UIManager.Instance.ShowPlayerSkillWindow(detail.Area, _stageBuffLoader);
        });
        _stageBuffLoader.onRollOut.Add(() =>
        {
            UIManager.Instance.HidePlayerSkillWindow();
        });
        // Boss mode is enterable only when the follower count reaches UnLockFans, the map is
        // cleared and the boss is not yet completed. A completed boss therefore never auto-enters.
        bool isBossUnlocked = PlayerDataManager.Instance.Follower >= bossDetail.UnLockFans && PlayerDataManager.Instance.GetMapClearState(stageIndex) && !PlayerDataManager.Instance.GetStageBossCompleteState(stageIndex);
        _bossClearStateController.selectedIndex = PlayerDataManager.Instance.GetStageBossCompleteState(stageIndex) ? 1 : 0;
        RefreshBossModeButton();
        RefreshRewardList(detail);
        RefreshEnemyList(detail);
        RefreshEnemyBossList(bossDetail);
        // When the chapter has no hell row, RefreshEnemyHellList is not called and the hell list
        // is not rebuilt here.
        if (hellDetail != null) RefreshEnemyHellList(hellDetail);
        RefreshOwnTeamList();
        RefreshFollower();
        // Runs after RefreshOwnTeamList so the fresh rows start unpicked with their status
        // restored.
        UnselectOwnTeam();
        // Boss mode is entered only when it is unlocked and the caller asked for it; otherwise the
        // mode returns to normal.
        SetBoss(isBossUnlocked && autoEnterBoss);
        if (_stageStatusController.selectedIndex == 1) RefreshRewardList(bossDetail);
        RefreshPowerText();
        RefreshAbilityList();
        RefreshShowTeamButtonLock();
        RefreshSelectArrow();
        OnSelectShowTeamChanged();
    }

    private void RefreshShowTeamButtonLock()
    {
        // Show slot 0 is never locked. Slot 1 needs at least 2 unlocked teams and slot 2 needs at
        // least 3. With MaxTeamNumber 2, button 1 is open and button 2 is grayed, untouchable and
        // on Lock index 1.
        int unlockCount = PlayerDataManager.Instance.PlayerData.MaxTeamNumber;
        if (_btnShowTeam1 != null)
        {
            _btnShowTeam1.grayed = unlockCount < 2;
            _btnShowTeam1.touchable = unlockCount >= 2;
            var ctrl = _btnShowTeam1.GetController("Lock");
            ctrl.selectedIndex = unlockCount >= 2 ? 0 : 1;
        }
        if (_btnShowTeam2 != null)
        {
            _btnShowTeam2.grayed = unlockCount < 3;
            _btnShowTeam2.touchable = unlockCount >= 3;
            var ctrl = _btnShowTeam2.GetController("Lock");
            ctrl.selectedIndex = unlockCount >= 3 ? 0 : 1;
        }
    }

    private int PickDefaultShowTeamIndex()
    {
        // Returns the first of the three show slots that no battling team among the unlocked teams
        // occupies, or 0 when all three are taken. Example: teams 0 and 1 battling on slots 0 and
        // 1 gives 2.
        int unlockCount = PlayerDataManager.Instance.PlayerData.MaxTeamNumber;
        for (int i = 0; i < 3; i++)
        {
            bool occupied = false;
            // Only team keys 0 to MaxTeamNumber-1 are checked. With one unlocked team battling on
            // slot 0 the result is 1, which OnSelectShowTeamChanged then clamps back to 0.
            for (int t = 0; t < unlockCount; t++)
            {
                var team = FighterManager.Instance.GetTeam(t.ToString());
                if (team != null && team.State == TeamState.Battle && team.ShowTeamIndex == i)
                {
                    occupied = true;
                    break;
                }
            }
            if (!occupied) return i;
        }
        return 0;
    }

    private void OnSelectShowTeamChanged()
    {
        // Clamp selection to unlocked show teams
        int unlockCount = PlayerDataManager.Instance.PlayerData.MaxTeamNumber;
        // Example: with MaxTeamNumber 2, a selected slot of 2 resets to 0.
        if (_selectShowTeamController.selectedIndex >= unlockCount)
            _selectShowTeamController.selectedIndex = 0;

        // 切换显示队组：清除已选编成队（防止基地页编成队被误加入战斗）
        if (_selectTeam.Count > 0)
            UnselectOwnTeam();

        // 已选队伍的显示队组 = 当前选择的
        foreach (int index in _selectTeam)
            _teamList[index].asCom.GetController("ShowTeam").selectedIndex = _selectShowTeamController.selectedIndex;

        // 高亮其他已在战斗中的队
        if (_selectTeam.Count >= 1)
        {
            // Compared against each team's ShowTeamIndex to flag rows that already battle on the
            // slot now selected.
            int curShow = _selectShowTeamController.selectedIndex;
            for (int i = 0; i < _teamList.Count; i++)
            {
                var t = FighterManager.Instance.GetTeam(i.ToString());
                if (t != null && t.State == TeamState.Battle && t.ShowTeamIndex == curShow)
                    _teamList[i].asCom.GetController("ShowFlag").selectedIndex = 1;
                else
                    _teamList[i].asCom.GetController("ShowFlag").selectedIndex = 0;
            }
        }
        else
        {
            // ShowFlag index 0 removes the "already battling on this slot" mark from every row.
            for (int i = 0; i < _teamList.Count; i++)
                _teamList[i].asCom.GetController("ShowFlag").selectedIndex = 0;
        }
        // Picks may have been cleared above, so the guide arrow is recomputed.
        RefreshSelectArrow();
    }

    private void RefreshRewardList(ChapterDetail detail)
    {
        // Rebuilt from scratch. The pooled buttons are reused by the Add*RewardButton methods,
        // which reset their hover handlers.
        _rewardList.RemoveChildrenToPool();

        // Separate sets per kind, so the same id may appear once as a material and once as
        // equipment. Within a kind, a listed reward and a drop with the same id appear only once.
        var addedMaterials = new HashSet<int>();
        var addedEquips = new HashSet<int>();

        // 收集所有奖励条目（含 rare）
        var entries = new List<RewardEntry>();
        foreach (var m in detail.RewardListMaterial)
            if (addedMaterials.Add(m.Id)) AddRewardEntry(entries, m.Id, RewardKind.Material);
        foreach (var d in detail.RewardDropMaterial)
            if (addedMaterials.Add(d.Id)) AddRewardEntry(entries, d.Id, RewardKind.Material);
        foreach (var e in detail.RewardListEquipment)
            if (addedEquips.Add(e.Id)) AddRewardEntry(entries, e.Id, RewardKind.Equipment);
        foreach (var d in detail.RewardDropEquipment)
            if (addedEquips.Add(d.Id)) AddRewardEntry(entries, d.Id, RewardKind.Equipment);
        // Each currency entry is added once whenever the chapter amount is positive, whatever the
        // amount.
        if (detail.GoldReward > 0)
            AddRewardEntry(entries, 1, RewardKind.Currency);
        if (detail.ExpBookReward > 0)
            AddRewardEntry(entries, 2, RewardKind.Currency);

        // OrderByDescending is a stable sort, so entries of equal rarity keep insertion order:
        // listed materials, drop materials, listed equipment, drop equipment, then currencies.
        foreach (var entry in entries.OrderByDescending(e => e.Rare))
        {
            switch (entry.Kind)
            {
                case RewardKind.Equipment:
                    AddEquipmentRewardButton(entry.Id, detail.ChapLevel);
                    break;
                case RewardKind.Material:
                    AddMaterialRewardButton(entry.Id);
                    break;
                case RewardKind.Currency:
                    AddCurrencyRewardButton(entry.Id);
                    break;
            }
        }
    }

    /// <summary>
    /// Puts equipment rarity on the same scale as item Rare so both kinds sort together: 2 gives 6,
    /// 1 gives 5, and any other value gives 4.
    /// </summary>
    private static int GetEquipDisplayRare(int eqRarity)
    {
        switch (eqRarity)
        {
            case 2: return 6;
            case 1: return 5;
            default: return 4;
        }
    }

    private void AddRewardEntry(List<RewardEntry> entries, int id, RewardKind kind)
    {
        // Rare stays 0 only if the kind matches no case. For the three kinds handled, a missing
        // table row returns early and adds no entry.
        int rare = 0;
        switch (kind)
        {
            case RewardKind.Equipment:
                var equipDetail = LubanManager.Instance.GetEquipmentDetail(id);
                if (equipDetail == null) return;
                rare = GetEquipDisplayRare(equipDetail.EqRarity);
                break;
            case RewardKind.Material:
            case RewardKind.Currency:
                var itemDetail = LubanManager.Instance.GetItemDetail(id);
                if (itemDetail == null) return;
                rare = itemDetail.Rare;
                break;
        }
        // Only entries whose table row exists reach the list, so the button methods are called
        // only for ids that resolved here.
        entries.Add(new RewardEntry { Id = id, Kind = kind, Rare = rare });
    }

    private void AddMaterialRewardButton(int itemId)
    {
        var itemDetail = LubanManager.Instance.GetItemDetail(itemId);
        if (itemDetail == null)
        {
            UnityEngine.Debug.LogError($"[StageView] Chapter表的奖励参数有问题，物品ID：{itemId}");
            return;
        }

        // Pooled buttons keep handlers from earlier use, so the hover handlers are cleared before
        // new ones are added. Without this, a tooltip would open several times.
        var btn = _rewardList.AddItemFromPool().asButton;
        UIUtils.SetIcon(btn.GetChild("Comp_Icon").asCom.GetChild("icon").asLoader, itemDetail);
        UIUtils.SetRare(btn.GetChild("Comp_Icon").asCom, true, itemDetail.Rare);

        btn.onRollOver.Clear();
        // The lambda captures this call's itemId and btn, so each button shows its own item.
        btn.onRollOver.Add(() =>
        {
            UIManager.Instance.ShowItemInfoWindow(itemId, btn);
        });
        btn.onRollOut.Clear();
        btn.onRollOut.Add(() =>
        {
            UIManager.Instance.HideItemInfoWindow();
        });
    }

    private void AddCurrencyRewardButton(int itemId)
    {
        var itemDetail = LubanManager.Instance.GetItemDetail(itemId);
        if (itemDetail == null)
        {
            UnityEngine.Debug.LogError($"[StageView] Chapter表的奖励参数有问题，物品ID：{itemId}");
            return;
        }
        var btn = _rewardList.AddItemFromPool().asButton;
        UIUtils.SetIcon(btn.GetChild("Comp_Icon").asCom.GetChild("icon").asLoader, itemDetail);
        // Currency always uses rarity frame 0, whatever the item row's Rare value.
        UIUtils.SetRare(btn.GetChild("Comp_Icon").asCom, true, 0);
        // Clearing without adding means a pooled button that last showed material or equipment
        // keeps no tooltip.
        btn.onRollOver.Clear();
        btn.onRollOut.Clear();
    }

    private void AddEquipmentRewardButton(int equipId, int equipLevel)
    {
        var equipDetail = LubanManager.Instance.GetEquipmentDetail(equipId);
        if (equipDetail == null)
        {
            UnityEngine.Debug.LogError($"[StageView] Chapter表的奖励参数有问题，物品ID：{equipId}");
            return;
        }

        var btn = _rewardList.AddItemFromPool().asButton;
        // Equipment rarity is remapped through GetEquipDisplayRare, so the frame matches the sort
        // key used in AddRewardEntry.
        UIUtils.SetIcon(btn.GetChild("Comp_Icon").asCom.GetChild("icon").asLoader, equipDetail);
        UIUtils.SetRare(btn.GetChild("Comp_Icon").asCom, true, GetEquipDisplayRare(equipDetail.EqRarity));

        btn.onRollOver.Clear();
        btn.onRollOver.Add(() =>
        {
            // The chapter level passed from RefreshRewardList is the equipment level in the hover
            // window.
            UIManager.Instance.ShowHoverEquipInfoWindow(equipId, equipLevel, 0, btn);
        });
        btn.onRollOut.Clear();
        btn.onRollOut.Add(() =>
        {
            UIManager.Instance.HideEquipInfoWindow();
        });
    }

    private void RefreshRewardList(ChapterBossDetail bossDetail)
    {
        // Boss rewards come only from RewardListMaterial. Duplicate ids are dropped and the rest
        // are sorted by Rare, highest first.
        _rewardList.RemoveChildrenToPool();

        var addedMaterials = new HashSet<int>();
        var entries = new List<RewardEntry>();

        foreach (var m in bossDetail.RewardListMaterial)
        {
            if (!addedMaterials.Add(m.Id)) continue;
            AddRewardEntry(entries, m.Id, RewardKind.Material);
        }

        foreach (var entry in entries.OrderByDescending(e => e.Rare))
        {
            var itemDetail = LubanManager.Instance.GetItemDetail(entry.Id);
            if (itemDetail == null)
            {
                UnityEngine.Debug.LogError($"ChapterBoss表的奖励参数有问题，Chapter id：{bossDetail.IdChapter}，物品ID：{entry.Id}");
                continue;
            }

            var btn = _rewardList.AddItemFromPool().asButton;
            UIUtils.SetIcon(btn.GetChild("Comp_Icon").asCom.GetChild("icon").asLoader, itemDetail);
            UIUtils.SetRare(btn.GetChild("Comp_Icon").asCom, true, itemDetail.Rare);
            btn.onRollOver.Clear();
            btn.onRollOver.Add(() =>
            {
                // entry is the foreach variable, which is fresh on each iteration, so every
                // closure keeps its own item id.
                UIManager.Instance.ShowItemInfoWindow(entry.Id, btn);
            });
            btn.onRollOut.Clear();
            btn.onRollOut.Add(() =>
            {
                UIManager.Instance.HideItemInfoWindow();
            });
        }
    }

    private void OnBossStateChanged()
    {
        // Picks are cleared first because each mode needs a different number of teams: one for
        // normal, one per enemy team row for boss and hell.
        UnselectOwnTeam();

        // Controllers can change before SetMenu has chosen a stage; then only the picks are
        // cleared.
        if (_selectStageIndex < 0) return;

        // 0 = normal, 1 = boss, 2 = hell
        if (_stageStatusController.selectedIndex == 1)
        {
            // A missing boss or hell row leaves the reward list from the previous mode in place.
            var bossDetail = LubanManager.Instance.GetChapterBossDetail(_selectStageIndex);
            if (bossDetail != null) RefreshRewardList(bossDetail);
        }
        else if (_stageStatusController.selectedIndex == 2)
        {
            var hellDetail = LubanManager.Instance.GetChapterHellDetail(_selectStageIndex);
            if (hellDetail != null) RefreshHellRewardList(hellDetail);
        }
        else
        {
            var stageDetail = LubanManager.Instance.GetChapterDetail(_selectStageIndex);
            if (stageDetail != null) RefreshRewardList(stageDetail);
        }

        // The number of picks required changed with the mode, so the arrow state is recomputed.
        RefreshSelectArrow();
    }

    private void UpdateHintTooltip()
    {
        string hintKey = "Hint/" + _hintTabNames;
        // Builds the hint key "Hint/Stage" and sets the localized text as the tooltip of the hint
        // button.
        _menu.GetChild("Btn_Hint").asButton.tooltips = LanguageManager.Instance.GetText(hintKey);
    }

    private void RefreshEnemyList(ChapterDetail detail)
    {
        _enemyList.RemoveChildrenToPool();
        // Character ids in first-seen order across all enemy teams, with no repeats. Only they get
        // an icon, so a monster used in several teams shows once.
        List<int> charIds = new();
        int enemyTotalPower = 0;
        // Each entry pairs an enemy team row id with the level used to build that team's fighters.
        foreach (var teamData in detail.EnemyIDAndLevel)
        {
            int teamId = teamData.Id;
            var enemyDetail = LubanManager.Instance.GetEnemyDetail(teamId);

            int enemyLevel = teamData.Level;

            int teamPower = 0;
            // First Enemy
            if (enemyDetail.Enemy1ID != -1)
            {
                // -1 marks an empty slot. Only filled slots add an icon id and add power.
                if (!charIds.Contains(enemyDetail.Enemy1ID))
                {
                    charIds.Add(enemyDetail.Enemy1ID);
                }
                // The slot argument is 1-based here (1 to 4), matching Enemy1ID to Enemy4ID.
                FighterObject enemy1 = FighterObject.CreateFromEnemyDetail(enemyDetail, 1, enemyLevel);
                teamPower += FighterPowerCalculator.CalculateTotalFighterPower(enemy1);
            }

            // Second Enemy
            if (enemyDetail.Enemy2ID != -1)
            {
                if (!charIds.Contains(enemyDetail.Enemy2ID))
                {
                    charIds.Add(enemyDetail.Enemy2ID);
                }
                FighterObject enemy2 = FighterObject.CreateFromEnemyDetail(enemyDetail, 2, enemyLevel);
                teamPower += FighterPowerCalculator.CalculateTotalFighterPower(enemy2);
            }

            // Third Enemy
            if (enemyDetail.Enemy3ID != -1)
            {
                if (!charIds.Contains(enemyDetail.Enemy3ID))
                {
                    charIds.Add(enemyDetail.Enemy3ID);
                }
                FighterObject enemy3 = FighterObject.CreateFromEnemyDetail(enemyDetail, 3, enemyLevel);
                teamPower += FighterPowerCalculator.CalculateTotalFighterPower(enemy3);
            }

            // Fourth Enemy
            if (enemyDetail.Enemy4ID != -1)
            {
                if (!charIds.Contains(enemyDetail.Enemy4ID))
                {
                    charIds.Add(enemyDetail.Enemy4ID);
                }
                FighterObject enemy4 = FighterObject.CreateFromEnemyDetail(enemyDetail, 4, enemyLevel);
                teamPower += FighterPowerCalculator.CalculateTotalFighterPower(enemy4);
            }

            // Power is summed per team and then across teams, and averaged below.
            enemyTotalPower += teamPower;
        }

        // Shows the average power per enemy team, with integer division. Three teams totalling
        // 1000 show 333. At least one enemy team is expected; with none, the division throws.
        int averageEnemyPower = enemyTotalPower / detail.EnemyIDAndLevel.Count;
        _enemyPowerText.text = TextUtil.FormatNumberToKm(averageEnemyPower);

        foreach (int id in charIds)
        {
            if (id != -1)
            {
                GButton btn = _enemyList.AddItemFromPool().asButton;
                var charDetail = LubanManager.Instance.GetCharacterDetail(id);
                string iconUrl = UIPackage.GetItemURL("MainPackage", charDetail.IconPath);
                btn.icon = iconUrl;
                btn.onRollOver.Clear();
                btn.onRollOut.Clear();
                // Each closure captures this iteration's id and btn, so every hover shows its own
                // character.
                btn.onRollOver.Add(() =>
                {
                    UIManager.Instance.ShowCharacterInfoWindow(id, btn);
                });
                btn.onRollOut.Add(() =>
                {
                    UIManager.Instance.HideCharacterInfoWindow();
                });
            }
        }
    }

    private void RefreshEnemyBossList(ChapterBossDetail detail)
    {
        _bossList.RemoveChildrenToPool();
        int totalBossPower = 0;
        for (int i = 0; i < detail.EnemyTeam.Count; i++)
        {
            Team teamData = detail.EnemyTeam[i];
            // Team numbers shown are 1-based, so index 0 is labelled "1".
            int teamNum = i + 1;
            string teamItemURL = UIPackage.GetItemURL("MainPackage", "Stage_BossTeamItem");
            // One row per boss enemy team. The resulting numItems is the number of player teams
            // that boss mode requires in OnSelectTeam, RefreshStartBattleBtn and
            // RefreshSelectArrow.
            GComponent teamComp = _bossList.AddItemFromPool(teamItemURL).asCom;

            GList iconList = teamComp.GetChild("List_TeamMember").asList;
            teamComp.GetChild("Text_TeamNum").asTextField.text = teamNum.ToString();

            int teamPower = 0;
            var teamDetail = LubanManager.Instance.GetEnemyDetail(teamData.Id);
            // If the enemy row is missing, the team still gets a numbered row, but its icons and
            // power text are not set and it adds nothing to the total.
            if (teamDetail != null)
            {
                int enemyLevel = teamData.Level;
                // Four calls fill member slots 0 to 3 and add up the power each one returns; empty
                // slots add 0.
                teamPower += SetTeamMemberIcon(iconList, teamDetail, 0, enemyLevel, _bossList.scrollPane);
                teamPower += SetTeamMemberIcon(iconList, teamDetail, 1, enemyLevel, _bossList.scrollPane);
                teamPower += SetTeamMemberIcon(iconList, teamDetail, 2, enemyLevel, _bossList.scrollPane);
                teamPower += SetTeamMemberIcon(iconList, teamDetail, 3, enemyLevel, _bossList.scrollPane);
                totalBossPower += teamPower;
                teamComp.GetChild("Text_Power").asTextField.text = teamPower.ToString();
            }
        }
        // The total for all boss teams uses the compact number format, while each team row shows
        // its raw power.
        _bossPowerText.text = TextUtil.FormatNumberToKm(totalBossPower);
    }

    private int SetTeamMemberIcon(GList iconList, EnemyDetail teamDetail, int slotIndex, int enemyLevel, ScrollPane scrollPane)
    {
        // Maps slots 0 to 3 onto Enemy1ID to Enemy4ID. Any other slot counts as empty.
        int charId = slotIndex switch
        {
            0 => teamDetail.Enemy1ID,
            1 => teamDetail.Enemy2ID,
            2 => teamDetail.Enemy3ID,
            3 => teamDetail.Enemy4ID,
            _ => -1
        };

        // The member list of the row is expected to have at least slotIndex + 1 children.
        var iconComp = iconList.GetChildAt(slotIndex).asCom.GetChild("Comp_Icon").asCom;

        // An empty slot clears its icon and hover handlers, so a pooled row that last showed a
        // character does not keep it, and adds no power.
        if (charId == -1)
        {
            iconComp.GetChild("icon").asLoader.url = "";
            iconComp.onRollOver.Clear();
            iconComp.onRollOut.Clear();
            return 0;
        }

        var charDetail = LubanManager.Instance.GetCharacterDetail(charId);
        iconComp.GetChild("icon").asLoader.url = UIPackage.GetItemURL("MainPackage", charDetail.IconPath);
        iconComp.onRollOver.Clear();
        iconComp.onRollOut.Clear();
        iconComp.onRollOver.Add(() =>
        {
            UIManager.Instance.ShowCharacterInfoWindow(charId, iconComp);
        });
        iconComp.onRollOut.Add(() =>
        {
            UIManager.Instance.HideCharacterInfoWindow();
        });

        // 计算战力并返回
        FighterObject enemy = FighterObject.CreateFromEnemyDetail(teamDetail, slotIndex + 1, enemyLevel);
        return FighterPowerCalculator.CalculateTotalFighterPower(enemy);
    }

    private void RefreshEnemyHellList(ChapterHellDetail detail)
    {
        _hellList.RemoveChildrenToPool();
        int totalHellPower = 0;
        for (int i = 0; i < detail.EnemyTeam.Count; i++)
        {
            Team teamData = detail.EnemyTeam[i];
            int teamNum = i + 1;
            string teamItemURL = UIPackage.GetItemURL("MainPackage", "Stage_BossTeamItem");
            // The hell list reuses the boss team row. Its numItems becomes the number of teams
            // that hell mode requires.
            GComponent teamComp = _hellList.AddItemFromPool(teamItemURL).asCom;

            GList iconList = teamComp.GetChild("List_TeamMember").asList;
            teamComp.GetChild("Text_TeamNum").asTextField.text = teamNum.ToString();

            int teamPower = 0;
            // Unlike the boss list, the enemy row is passed on without a null check.
            var teamDetail = LubanManager.Instance.GetEnemyDetail(teamData.Id);
            int enemyLevel = teamData.Level;
            teamPower += SetTeamMemberIcon(iconList, teamDetail, 0, enemyLevel, _hellList.scrollPane);
            teamPower += SetTeamMemberIcon(iconList, teamDetail, 1, enemyLevel, _hellList.scrollPane);
            teamPower += SetTeamMemberIcon(iconList, teamDetail, 2, enemyLevel, _hellList.scrollPane);
            teamPower += SetTeamMemberIcon(iconList, teamDetail, 3, enemyLevel, _hellList.scrollPane);
            totalHellPower += teamPower;
            teamComp.GetChild("Text_Power").asTextField.text = teamPower.ToString();
        }
        _hellPowerText.text = TextUtil.FormatNumberToKm(totalHellPower);
    }

    private void RefreshHellRewardList(ChapterHellDetail detail)
    {
        // Same build as the boss rewards: RewardListMaterial with duplicates removed, sorted by
        // Rare, highest first, with missing items logged and skipped.
        _rewardList.RemoveChildrenToPool();

        var addedMaterials = new HashSet<int>();
        var entries = new List<RewardEntry>();

        foreach (var m in detail.RewardListMaterial)
        {
            if (!addedMaterials.Add(m.Id)) continue;
            AddRewardEntry(entries, m.Id, RewardKind.Material);
        }

        foreach (var entry in entries.OrderByDescending(e => e.Rare))
        {
            var itemDetail = LubanManager.Instance.GetItemDetail(entry.Id);
            if (itemDetail == null)
            {
                UnityEngine.Debug.LogError($"ChapterHell表的奖励参数有问题，Chapter id：{detail.IdChapter}，物品ID：{entry.Id}");
                continue;
            }

            var btn = _rewardList.AddItemFromPool().asButton;
            UIUtils.SetIcon(btn.GetChild("Comp_Icon").asCom.GetChild("icon").asLoader, itemDetail);
            UIUtils.SetRare(btn.GetChild("Comp_Icon").asCom, true, itemDetail.Rare);
            btn.onRollOver.Clear();
            btn.onRollOver.Add(() =>
            {
                UIManager.Instance.ShowItemInfoWindow(entry.Id, btn);
            });
            btn.onRollOut.Clear();
            btn.onRollOut.Add(() =>
            {
                UIManager.Instance.HideItemInfoWindow();
            });
        }
    }

    private void RefreshOwnTeamList()
    {
        // Both the index list and the UI rows are rebuilt together, keeping position i in
        // _teamList in step with team key i.
        _teamList.Clear();
        _ownTeamList.RemoveChildrenToPool();

        int maxTeamNum = PlayerDataManager.Instance.PlayerData.MaxTeamNumber;
        int teamCostCap = PlayerDataManager.Instance.GetTeamCost();

        // Builds one row for each unlocked team. Team key i is shown as number i + 1.
        for (int i = 0; i < maxTeamNum; i++)
        {
            int teamId = i + 1;
            var team = FighterManager.Instance.GetTeam(i.ToString());
            var item = _ownTeamList.AddItemFromPool().asCom;
            LanguageManager.Instance.UpdateObjectText(item);
            var memberList = item.GetChild("List_TeamMember").asList;

            // The for variable is shared by all iterations, so capturing i would give every button
            // the final value. This copy keeps each row's own index.
            int redundentIndex = i;
            var chooseBtn = item.GetChild("Btn_Selected").asButton;
            chooseBtn.onClick.Clear();
            chooseBtn.onClick.Add(() => OnSelectTeam(redundentIndex));

            var longBtn = item.GetChild("Btn_Long").asButton;
            longBtn.onClick.Clear();
            longBtn.onClick.Add(() => OnSelectTeam(redundentIndex));

            var chooseSkillbtn = item.GetChild("Btn_ChooseSKill").asButton;
            chooseSkillbtn.onClick.Clear();
            chooseSkillbtn.onClick.Add(() => OnSelectSkill(redundentIndex));

            var skillLoader = item.GetChild("Loader_PlayerSkill").asLoader;

            item.GetChild("Text_TeamNum").asTextField.text = teamId.ToString();
            var statusController = item.GetController("Status");

            int teamCost = 0;
            int teamPower = 0;
            // A row with no team data shows empty icons, no rank, no level and no skill, with
            // status 0.
            if (team == null)
            {
                for (int j = 0; j < memberList.numChildren; j++)
                {
                    var icon = memberList.GetChildAt(j).asCom.GetChild("Comp_Icon").asCom;
                    icon.GetChild("icon").asLoader.url = "";
                    UIUtils.SetRank(icon, 0);
                    memberList.GetChildAt(j).asCom.GetChild("Text_Level").asTextField.text = "";
                }
                // A null URL clears the loader, so a pooled row does not keep the previous team's
                // skill icon.
                skillLoader.url = null;
                statusController.selectedIndex = 0;
            }
            else
            {
                var teamMemberIds = team.TeamMembersId;
                // -1 means no player skill, the same value RemoveSkill writes.
                if (team.PlayerSkillId != -1)
                {
                    var skillDetail = LubanManager.Instance.GetBattleBuffDetail(team.PlayerSkillId);
                    skillLoader.url = UIPackage.GetItemURL("MainPackage", skillDetail.IconPath);
                }
                else
                {
                    skillLoader.url = null;
                }

                for (int j = 0; j < teamMemberIds.Count; j++)
                {
                    var uid = teamMemberIds[j];
                    // A null member id is skipped, and that slot is not changed in this loop.
                    if (uid == null) continue;

                    var member = FighterManager.Instance.GetFighter(uid);
                    // A member id that no longer resolves to a fighter empties its slot and adds
                    // no cost.
                    if (member == null)
                    {
                        var slot = memberList.GetChildAt(j).asCom.GetChild("Comp_Icon").asCom;
                        slot.GetChild("icon").asLoader.url = "";
                        UIUtils.SetRank(slot, 0);
                        memberList.GetChildAt(j).asCom.GetChild("Text_Level").asTextField.text = "";
                        continue;
                    }

                    var icon = memberList.GetChildAt(j).asCom.GetChild("Comp_Icon").asCom;
                    var playerCharDetail = LubanManager.Instance.GetCharacterDetail(member.Type);
                    string url = UIPackage.GetItemURL("MainPackage", "Icon_" + playerCharDetail.Path);
                    icon.asCom.GetChild("icon").asLoader.url = url;
                    UIUtils.SetRank(icon, member.Rank);
                    memberList.GetChildAt(j).asCom.GetChild("Text_Level").asTextField.text = member.Level.ToString();
                    // Cost is summed from character rows and shown against the cap as "cost/cap",
                    // for example "7/10".
                    teamCost += playerCharDetail.Cost;
                }

                teamPower = team.TeamPowerCalculate();

                // A picked team always shows status 0, so picking overrides battle or explore
                // marks until the pick is cleared.
                if (_selectTeam.Contains(i))
                    statusController.selectedIndex = 0;
                else
                {
                    switch (team.State)
                    {
                        case TeamState.Idle:
                            statusController.selectedIndex = 0;
                            break;
                        case TeamState.Battle:
                            // A team battling this same stage on its active slot shows as
                            // available (0). A team battling elsewhere shows status 1, with its
                            // slot on the ShowTeam controller. Explore shows 2.
                            if (IsTeamFightingCurrentStage(team))
                                statusController.selectedIndex = 0;
                            else
                            {
                                statusController.selectedIndex = 1;
                                item.GetController("ShowTeam").selectedIndex = team.ShowTeamIndex;
                            }
                            break;
                        case TeamState.Explore:
                            statusController.selectedIndex = 2;
                            break;
                    }
                }
            }

            item.GetChild("Text_Cost").asTextField.text = teamCost.ToString() + "/" + teamCostCap.ToString();
            item.GetChild("Text_Power").asTextField.text = TextUtil.FormatNumberToKm(teamPower);
            _teamList.Add(item);
        }
    }

    private void OnSelectTeam(int index)
    {
        // Teams with no members are ignored entirely, so they can never be picked.
        if (!CheckTeamHasFighter(index)) return;

        if (_stageStatusController.selectedIndex == 1 || _stageStatusController.selectedIndex == 2)
        {
            // BOSS / HELL stage: multi-select toggle (list count = required teams)
            if (_selectTeam.Contains(index))
            {
                _teamList[index].asCom.GetController("button").selectedIndex = 0;
                _selectTeam.Remove(index);
                RefreshHighlightText();
                RefreshTeamStatus(index);
            }
            else
            {
                // The number of enemy team rows limits the picks. With 2 boss teams, a third click
                // does nothing until one team is unpicked.
                int requiredCount = _stageStatusController.selectedIndex == 1 ? _bossList.numItems : _hellList.numItems;
                if (_selectTeam.Count >= requiredCount) return;
                _teamList[index].asCom.GetController("button").selectedIndex = 1;
                _selectTeam.Add(index);
                RefreshHighlightText();
                _teamList[index].asCom.GetController("Status").selectedIndex = 0;
                // The picked row shows the show slot it will fight on, not the slot it may be
                // battling on now.
                _teamList[index].asCom.GetController("ShowTeam").selectedIndex = _selectShowTeamController.selectedIndex;
            }

            // 高亮其他已在战斗中的队
            if (_selectTeam.Count >= 1)
            {
                // Flags the other teams already battling on the slot now selected, so the player
                // can see who shares it.
                int curShow = _selectShowTeamController.selectedIndex;
                for (int i = 0; i < _teamList.Count; i++)
                {
                    var t = FighterManager.Instance.GetTeam(i.ToString());
                    if (t != null && t.State == TeamState.Battle && t.ShowTeamIndex == curShow)
                        _teamList[i].asCom.GetController("ShowFlag").selectedIndex = 1;
                }
            }
        }
        else
        {
            // Normal stage: single-select toggle
            if (_selectTeam.Contains(index))
            {
                // Deselect current
                _teamList[index].asCom.GetController("button").selectedIndex = 0;
                _selectTeam.Remove(index);
                RefreshTeamStatus(index);
            }
            else
            {
                // Unselect any previously selected team
                foreach (int prevIndex in _selectTeam)
                    RefreshTeamStatus(prevIndex);
                // Normal mode allows a single pick. Earlier picks get their status restored and
                // every row's button state is reset before the new pick.
                _selectTeam.Clear();
                foreach (var team in _teamList)
                    team.asCom.GetController("button").selectedIndex = 0;

                _teamList[index].asCom.GetController("button").selectedIndex = 1;
                // A single pick gets the plain start text instead of the numbered text used in
                // boss and hell modes.
                _teamList[index].GetChild("Text_HighlightText").asTextField.text = LanguageManager.Instance.GetText("Stage/StartFight");
                _selectTeam.Add(index);
                _teamList[index].asCom.GetController("Status").selectedIndex = 0;
                _teamList[index].asCom.GetController("ShowTeam").selectedIndex = _selectShowTeamController.selectedIndex;
            }

            // 高亮其他已在战斗中的队
            if (_selectTeam.Count >= 1)
            {
                int curShow = _selectShowTeamController.selectedIndex;
                for (int i = 0; i < _teamList.Count; i++)
                {
                    var t = FighterManager.Instance.GetTeam(i.ToString());
                    if (t != null && t.State == TeamState.Battle && t.ShowTeamIndex == curShow)
                        _teamList[i].asCom.GetController("ShowFlag").selectedIndex = 1;
                }
            }
            else
            {
                // 取消高亮
                for (int i = 0; i < _teamList.Count; i++)
                    _teamList[i].asCom.GetController("ShowFlag").selectedIndex = 0;
            }
        }
        // The start button, arrow and power text are all derived from _selectTeam, so they are
        // refreshed after every pick or unpick.
        EventManager.Instance.InvokeEvent(EventType.ClickStageTeam);
        RefreshStartBattleBtn();
        RefreshSelectArrow();
        RefreshPowerText();
    }

    private bool IsTeamFightingCurrentStage(FighterTeam team)
    {
        if (team == null || team.State != TeamState.Battle) return false;
        // A stage index of 0 or less never matches.
        if (_selectStageIndex <= 0) return false;
        int activeStageShowTeam = -1;
        // Finds the first show slot whose running stage is on this chapter. Example: if slot 1
        // runs chapter 4 and the view shows chapter 4, a team with ShowTeamIndex 1 returns true.
        for (int i = 0; i < 3; i++)
        {
            if (GlobalStageManager.Instance.GetCurrentStageType(i) != StageManagerType.None
                && GlobalStageManager.Instance.GetCurrentBattleChapter(i) == _selectStageIndex)
            {
                activeStageShowTeam = i;
                break;
            }
        }
        return activeStageShowTeam != -1 && team.ShowTeamIndex == activeStageShowTeam;
    }

    private void RefreshTeamStatus(int index)
    {
        // Indices outside the current rows are ignored, so stale indices after a rebuild cannot
        // throw here.
        if (index < 0 || index >= _teamList.Count) return;
        var team = FighterManager.Instance.GetTeam(index.ToString());
        var statusController = _teamList[index].asCom.GetController("Status");
        // A missing team falls to Idle and is handled as the first case; a missing team in
        // Battle state cannot reach the ShowTeam line.
        switch (team?.State ?? TeamState.Idle)
        {
            case TeamState.Idle:
                statusController.selectedIndex = 0;
                break;
            case TeamState.Battle:
                if (IsTeamFightingCurrentStage(team))
                    statusController.selectedIndex = 0;
                else
                {
                    statusController.selectedIndex = 1;
                    _teamList[index].asCom.GetController("ShowTeam").selectedIndex = team.ShowTeamIndex;
                }
                break;
            case TeamState.Explore:
                statusController.selectedIndex = 2;
                break;
        }
    }

    private void RefreshHighlightText()
    {
        // Numbers picked teams in click order. The second pick gets the format with {0} set to 2,
        // and unpicking renumbers the rest.
        string selectTeamFormat = LanguageManager.Instance.GetText("Stage/SelectTeamBoss");
        for (int i = 0; i < _selectTeam.Count; i++)
            _teamList[_selectTeam[i]].GetChild("Text_HighlightText").asTextField.text = string.Format(selectTeamFormat, i + 1);
    }

    private async void OnStartBattle()
    {
        // The pick count and member checks are repeated here even though the button is normally
        // untouchable when they fail.
        if (_selectTeam.Count == 0 || !CheckTeamAvailable()) return;

        // 1. 检查同队组是否在征收中
        int exploreTeamIndex = -1;
        // Only the first exploring team among the picks is handled by the prompt.
        foreach (int teamIndex in _selectTeam)
        {
            var team = FighterManager.Instance.GetTeam(teamIndex.ToString());
            if (team != null && team.State == TeamState.Explore)
            {
                exploreTeamIndex = teamIndex;
                break;
            }
        }

        if (exploreTeamIndex != -1)
        {
            UIManager.Instance.ShowOptionWindow(
                LanguageManager.Instance.GetText("Explore/CurExplore"),
                () =>
                {
                    // On confirm, if the team is deployed on a stage, that stage's rewards are
                    // claimed and the team is recalled before the battle starts. Declining does
                    // nothing.
                    int stageId = ExploreManager.Instance.GetTeamDeployedStage(exploreTeamIndex);
                    if (stageId != -1)
                    {
                        ExploreManager.Instance.ClaimReward(stageId);
                        ExploreManager.Instance.RecallTeamByTeamIndex(exploreTeamIndex);
                    }
                    StartExploreTeamBattle();
                },
                null
            );
            return;
        }

        // 2. 检查显示队组战斗状态
        int showIdx = _selectShowTeamController.selectedIndex;
        bool anyBattle = false;
        foreach (int t in _selectTeam)
        {
            var team = FighterManager.Instance.GetTeam(t.ToString());
            // Only teams battling on a different slot trigger the prompt; teams already on the
            // chosen slot go straight through.
            if (team != null && team.State == TeamState.Battle && team.ShowTeamIndex != showIdx)
            {
                anyBattle = true;
                break;
            }
        }
        if (anyBattle)
        {
            UIManager.Instance.ShowOptionWindow(
                LanguageManager.Instance.GetText("Explore/DeployInBattle"),
                StartExploreTeamBattle,
                null
            );
            return;
        }

        StartExploreTeamBattle();
    }

    private async void StartExploreTeamBattle()
    {
        EventManager.Instance.InvokeEvent(EventType.ClickStageStart);
        // Mode and slot are read once, before any await, so UI changes during the waits cannot
        // change where the teams go.
        int stageType = _stageStatusController.selectedIndex;
        int showTeamIndex = _selectShowTeamController.selectedIndex;

        GlobalStageManager.Instance.ForceEndOtherShowTeamsInSameChapter(_selectStageIndex, showTeamIndex, _selectTeam);

        // If entering/exiting a stage, wait for transition before entering new stage
        if (GlobalStageManager.Instance.GetIsEntering(showTeamIndex) || GlobalStageManager.Instance.GetIsExiting(showTeamIndex))
        {
            _waitController.selectedIndex = 1;
            // Polls each frame until the slot is neither entering nor exiting, and shows the
            // waiting state meanwhile.
            await UniTask.WaitUntil(() => !GlobalStageManager.Instance.GetIsEntering(showTeamIndex) && !GlobalStageManager.Instance.GetIsExiting(showTeamIndex));
            _waitController.selectedIndex = 0;

            // The boss or hell may have been cleared during the wait. Then entry is cancelled and
            // the view falls back to normal mode.
            if (CancelStageEntryIfStageAlreadyCleared(stageType))
                return;
        }

        if (stageType == 0) // Normal stage - single team
        {
            if (_selectTeam.Count > 0)
            {
                // Normal mode uses only the first pick.
                int teamIndex = _selectTeam[0];
                EventManager.Instance.InvokeEvent(EventType.SwitchToBattleTab);
                UIManager.Instance.GetMainMenuController().GetPanelBattleBase(showTeamIndex);
                EventManager.Instance.InvokeEvent(EventType.SwitchShowBattleTeam, showTeamIndex);
                GlobalStageManager.Instance.EnterStage(
                    showTeamIndex,
                    StageManagerType.Normal,
                    _selectStageIndex,
                    new List<int> { teamIndex });
                _menu.visible = false;
                // Guide checks run on the slot just entered, so first-visit guides follow the
                // chapter now running there.
                CheckSpecialTrigger(showTeamIndex);
            }
        }
        else if (stageType == 1)
        {
            // Boss stage
            GlobalStageManager.Instance.ForceEndSelectShowTeam(showTeamIndex);
            EventManager.Instance.InvokeEvent(EventType.RefreshBattleState);
            // Cleared after the slot's own force-end, so only a force-end that arrives during the
            // animation and delay stops the entry.
            _forceEnds[showTeamIndex] = false;
            _startFightController.selectedIndex = 1;
            _startFightTransition.Play();
            // The picks are copied before awaiting. A later unpick or Hide clears _selectTeam, but
            // the copy still reaches EnterStage.
            var teams = _selectTeam.ToList();
            await UniTask.WaitUntil(() => !_startFightTransition.playing);
            await UniTask.Delay(1000);
            _startFightController.selectedIndex = 0;
            // If SetForceEnd flagged this slot during the wait, the entry is dropped.
            if (_forceEnds[showTeamIndex])
                return;

            var bossDetail = LubanManager.Instance.GetChapterBossDetail(_selectStageIndex);
            // The follower count is checked again after the delay. If it is too low, an error
            // shows and the menu stays open.
            if (PlayerDataManager.Instance.Follower >= bossDetail.UnLockFans)
            {
                EventManager.Instance.InvokeEvent(EventType.SwitchToBattleTab);
                EventManager.Instance.InvokeEvent(EventType.SwitchShowBattleTeam, showTeamIndex);
                GlobalStageManager.Instance.EnterStage(showTeamIndex, StageManagerType.Boss, _selectStageIndex, teams);
                _menu.visible = false;
            }
            else
            {
                UIManager.Instance.ShowErrorWindow(LanguageManager.Instance.GetText("Error/NoEnoughFollower"));
            }
        }
        else if (stageType == 2) // Hell stage
        {
            // Same sequence as boss mode, without the follower check.
            GlobalStageManager.Instance.ForceEndSelectShowTeam(showTeamIndex);
            EventManager.Instance.InvokeEvent(EventType.RefreshBattleState);
            _forceEnds[showTeamIndex] = false;
            _startFightController.selectedIndex = 1;
            _startFightTransition.Play();
            var teams = _selectTeam.ToList();
            await UniTask.WaitUntil(() => !_startFightTransition.playing);
            await UniTask.Delay(1000);
            _startFightController.selectedIndex = 0;
            if (_forceEnds[showTeamIndex])
                return;
            EventManager.Instance.InvokeEvent(EventType.SwitchToBattleTab);
            EventManager.Instance.InvokeEvent(EventType.SwitchShowBattleTeam, showTeamIndex);
            GlobalStageManager.Instance.EnterStage(showTeamIndex, StageManagerType.Hell, _selectStageIndex, teams);
            _menu.visible = false;
        }
    }

    private bool CancelStageEntryIfStageAlreadyCleared(int stageType)
    {
        // Only boss (1) and hell (2) can be cleared; normal mode never cancels.
        bool alreadyCleared = stageType switch
        {
            1 => PlayerDataManager.Instance.GetStageBossCompleteState(_selectStageIndex),
            2 => PlayerDataManager.Instance.GetStageHellCompleteState(_selectStageIndex),
            _ => false
        };

        if (!alreadyCleared) return false;

        UIManager.Instance.ShowErrorWindow(LanguageManager.Instance.GetText("Stage/BossClear"));
        // Switching to normal fires OnBossStateChanged, which clears picks and reloads the normal
        // rewards before the buttons refresh.
        _stageStatusController.selectedIndex = 0;
        RefreshBossModeButton();
        RefreshStartBattleBtn();
        return true;
    }

    private void OnBattleStart()
    {
        // Battle start and end change team states, so all rows and their status marks are rebuilt.
        RefreshOwnTeamList();
    }

    private void OnBattleEnd(bool isWin)
    {
        RefreshOwnTeamList();
    }

    private bool CheckTeamAvailable()
    {
        if (_selectTeam.Count == 0)
            return false;
        // Every picked team must still have at least one member. Members can change after picking.
        foreach (int i in _selectTeam)
        {
            if (!CheckTeamHasFighter(i))
                return false;
        }
        return true;
    }

    private bool CheckTeamHasFighter(int teamNum)
    {
        var team = FighterManager.Instance.GetTeam(teamNum.ToString());
        if (team == null)
            return false;
        int teamMemberNum = 0;
        // Only entries equal to the empty string count as vacant; a null entry is counted as a
        // member here.
        foreach (string uid in team.TeamMembersId)
            if (uid != "")
                teamMemberNum++;

        if (teamMemberNum == 0)
            return false;
        return true;
    }

    private void RefreshFollower()
    {

        // Before any stage is chosen there is no chapter to report on.
        if (_selectStageIndex == -1) return;
        ChapterBossDetail detail = LubanManager.Instance.GetChapterBossDetail(_selectStageIndex);

        string followerText = LanguageManager.Instance.GetText("Stage/FollowerUnlock");
        _followerText.text = followerText + PlayerDataManager.Instance.GetChapterCompletionDisplay(detail.IdChapter);
        // The completion value is scaled by 100 for the bar, so a completion of 0.45 gives a bar
        // value of 45.
        _followerProgress.value = PlayerDataManager.Instance.GetCurrentChapterCompletion(detail.IdChapter) * 100;
        // Follower count is part of the boss unlock rule, so the mode button is refreshed with the
        // counter.
        RefreshBossModeButton();
    }

    private void UnselectOwnTeam()
    {
        foreach (var teamCom in _teamList)
        {
            teamCom.asCom.GetController("button").selectedIndex = 0;
            // IndexOf gives the row's position, which is the team key passed to RefreshTeamStatus.
            int index = _teamList.IndexOf(teamCom);
            RefreshTeamStatus(index);
        }
        // Cleared after the loop; RefreshTeamStatus does not read _selectTeam, so the order does
        // not affect the restored status.
        _selectTeam.Clear();
        RefreshStartBattleBtn();
        RefreshSelectArrow();
    }

    private void RefreshStartBattleBtn()
    {
        int mode = _stageStatusController.selectedIndex;
        if (mode == 0) // Normal stage
        {
            // Normal mode needs at least one picked team with members. Otherwise the label shows
            // the count, such as "(0 / 1)".
            bool canStart = CheckTeamAvailable();
            _startBattleBtn.grayed = !canStart;
            _startBattleBtn.touchable = canStart;
            _startText.text = canStart
                ? LanguageManager.Instance.GetText("Stage/StartFight")
                : $"({_selectTeam.Count} / 1)";
        }
        else if (mode == 1) // Boss stage
        {
            var bossDetail = LubanManager.Instance.GetChapterBossDetail(_selectStageIndex);
            bool isUnlocked = PlayerDataManager.Instance.Follower >= bossDetail.UnLockFans;
            int requiredCount = _bossList.numItems;
            // Boss mode needs exactly one pick per enemy team and enough followers. If the count
            // matches but followers fall short, the label shows the start text while the button
            // stays grayed.
            bool canStart = _selectTeam.Count == requiredCount && isUnlocked;

            _startBattleBtn.grayed = !canStart;
            _startBattleBtn.touchable = canStart;
            _startText.text = _selectTeam.Count == requiredCount
                ? LanguageManager.Instance.GetText("Stage/StartFight")
                : $"({_selectTeam.Count} / {_bossList.numItems})";
        }
        else if (mode == 2) // Hell stage
        {
            var hellDetail = LubanManager.Instance.GetChapterHellDetail(_selectStageIndex);
            // With no hell row, the button and label keep their previous state.
            if (hellDetail == null) return;
            int requiredCount = _hellList.numItems;
            bool canStart = _selectTeam.Count == requiredCount;

            _startBattleBtn.grayed = !canStart;
            _startBattleBtn.touchable = canStart;
            _startText.text = _selectTeam.Count == requiredCount
                ? LanguageManager.Instance.GetText("Stage/StartFight")
                : $"({_selectTeam.Count} / {_hellList.numItems})";
        }
    }

    private void RefreshSelectArrow()
    {
        if (_selectArrowController == null) return;

        bool shouldShowArrow = false;
        int mode = _stageStatusController.selectedIndex;

        if (mode == 0) // Normal stage
        {
            // 0 teams selected → show arrow guide
            shouldShowArrow = _selectTeam.Count == 0;
        }
        else if (mode == 1) // Boss stage
        {
            int required = _bossList.numItems;
            // The arrow stays until enough teams are picked. With 3 hell teams and 1 pick, it
            // shows.
            shouldShowArrow = _selectTeam.Count < required;
        }
        else if (mode == 2) // Hell stage
        {
            int required = _hellList.numItems;
            shouldShowArrow = _selectTeam.Count < required;
        }

        _selectArrowController.selectedIndex = shouldShowArrow ? 1 : 0;
    }

    private void RefreshPowerText()
    {
        if (_selectTeam.Count == 0)
        {
            // With no picks the power shows "0" and no team is looked up.
            _ownPowerText.text = "0";
            return;
        }

        int totalPower = 0;
        foreach (int teamIndex in _selectTeam)
        {
            var team = FighterManager.Instance.GetTeam(teamIndex.ToString());
            // Power is summed over all picked teams and shown with thousands separators. Each
            // picked team is expected to exist.
            totalPower += team.TeamPowerCalculate();
        }

        _ownPowerText.text = TextUtil.FormatNumberWithCommas(totalPower);
    }

    private void RefreshBossModeButton()
    {
        var bossDetail = LubanManager.Instance.GetChapterBossDetail(_selectStageIndex);
        var detail = LubanManager.Instance.GetChapterDetail(_selectStageIndex);
        // A missing chapter row falls back to area 0 for the hell unlock check.
        int area = detail?.Area ?? 0;

        bool isBossUnlocked = PlayerDataManager.Instance.Follower >= bossDetail.UnLockFans && PlayerDataManager.Instance.GetMapClearState(_selectStageIndex) && !PlayerDataManager.Instance.GetStageBossCompleteState(_selectStageIndex);
        bool isBossCompleted = PlayerDataManager.Instance.GetStageBossCompleteState(_selectStageIndex);
        bool isHellUnlocked = PlayerDataManager.Instance.IsAreaHellUnlocked(area);
        bool isHellCompleted = PlayerDataManager.Instance.GetStageHellCompleteState(_selectStageIndex);

        // Priority order: both cleared, hell unlocked, boss cleared, boss unlocked, locked.
        // Example: boss cleared with hell locked takes the third branch and grays every boss and
        // hell image.
        if (isBossCompleted && isHellCompleted)
        {
            // Setting a different BossStatus index raises OnBossStateChanged, which clears the
            // current picks.
            _bossStatusController.selectedIndex = 1;
            _hellStageBtn.grayed = true;
            _hellBattleText.text = LanguageManager.Instance.GetText("Stage/PassBoss");
            _arrowImage.grayed = true;
            _bossIconImage.grayed = true;
            _hellArrowImage.grayed = true;
            _hellIconImage.grayed = true;
        }
        else if (isHellUnlocked)
        {
            // Hell 模式：切到 hell 状态（btn_HellStage 可见）
            _bossStatusController.selectedIndex = 1; // 1 = hell mode
            _hellStageBtn.grayed = false;
            _hellBattleText.text = LanguageManager.Instance.GetText("Stage/FightHell");
            _arrowImage.grayed = true;
            _bossIconImage.grayed = true;
            // Hell 箭头和图标
            _hellArrowImage.grayed = false;
            _hellIconImage.grayed = false;
        }
        else if (isBossCompleted) // Boss 已完成但 Hell 未解锁
        {
            _bossStatusController.selectedIndex = 1;
            _bossStageBtn.grayed = true;
            _hellBattleText.text = LanguageManager.Instance.GetText("Stage/FightHell");
            _arrowImage.grayed = true;
            _bossIconImage.grayed = true;
            _hellStageBtn.grayed = true;
            _hellArrowImage.grayed = true;
            _hellIconImage.grayed = true;
        }
        else if (isBossUnlocked)
        {
            _bossStatusController.selectedIndex = 0; // 0 = boss mode
            _bossStageBtn.grayed = false;
            _bossBattleText.text = LanguageManager.Instance.GetText("Stage/FightBoss");
            _arrowImage.grayed = false;
            _bossIconImage.grayed = false;
            _hellArrowImage.grayed = true;
            _hellIconImage.grayed = true;
        }
        else
        {
            _bossStatusController.selectedIndex = 0; // 0 = boss mode (grayed)
            _bossStageBtn.grayed = true;
            _bossBattleText.text = LanguageManager.Instance.GetText("Stage/FightBoss");
            _arrowImage.grayed = true;
            _bossIconImage.grayed = true;
            _hellArrowImage.grayed = true;
            _hellIconImage.grayed = true;
        }
    }

    private void OnBossStageButtonPressed()
    {
        var bossDetail = LubanManager.Instance.GetChapterBossDetail(_selectStageIndex);
        var detail = LubanManager.Instance.GetChapterDetail(_selectStageIndex);
        int area = detail?.Area ?? 0;

        bool isBossUnlocked = PlayerDataManager.Instance.Follower >= bossDetail.UnLockFans && PlayerDataManager.Instance.GetMapClearState(_selectStageIndex) && !PlayerDataManager.Instance.GetStageBossCompleteState(_selectStageIndex);
        bool isBossCompleted = PlayerDataManager.Instance.GetStageBossCompleteState(_selectStageIndex);
        bool isHellUnlocked = PlayerDataManager.Instance.IsAreaHellUnlocked(area);
        bool isHellCompleted = PlayerDataManager.Instance.GetStageHellCompleteState(_selectStageIndex);

        // 单按钮切换：优先切换到可用的模式
        if (isHellUnlocked && !isHellCompleted)
        {
            // Hell takes priority while it is unlocked and not cleared. Otherwise boss is chosen
            // if unlocked. If neither applies, the mode is left as it was, but the event below
            // still fires.
            _stageStatusController.selectedIndex = 2; // hell
        }
        else if (isBossUnlocked)
        {
            _stageStatusController.selectedIndex = 1; // boss
        }

        EventManager.Instance.InvokeEvent(EventType.ClickSwitchBossStatus);
    }

    private void RefreshAbilityList()
    {
        _abilityList.RemoveChildrenToPool();
        List<int> ids = PlayerDataManager.Instance.GetPlayerSkillIds();
        // The first pooled item is the remove entry (Close controller at 1), which clears the
        // team's skill. The player's skills follow it.
        var button = _abilityList.AddItemFromPool().asButton;
        button.GetController("Close").selectedIndex = 1;
        button.onClick.Clear();
        button.onClick.Add(RemoveSkill);

        foreach (int id in ids)
        {
            GButton btn = _abilityList.AddItemFromPool().asButton;
            var skillDetail = LubanManager.Instance.GetBattleBuffDetail(id);
            btn.icon = UIPackage.GetItemURL("MainPackage", skillDetail.IconPath);
            btn.onClick.Clear();
            // Each click and hover closure captures its own skill id and button.
            btn.onClick.Add(() => OnClickSkill(id));
            btn.onRollOver.Clear();
            btn.onRollOut.Clear();
            btn.onRollOver.Add(() =>
            {
                UIManager.Instance.ShowPlayerSkillWindow(id, btn);
            });
            btn.onRollOut.Add(() =>
            {
                UIManager.Instance.HidePlayerSkillWindow();
            });
        }
        // Resizes the list to fit the remove entry plus one button per owned skill.
        _abilityList.ResizeToFit();
    }

    private void RemoveSkill()
    {
        if (_curSelectTeamAbilityIndex == -1) return;
        var team = FighterManager.Instance.GetTeam(_curSelectTeamAbilityIndex.ToString());
        if (team == null) return;

        // -1 is the no-skill value that RefreshOwnTeamList checks; the rebuild then clears the
        // icon, and the popup closes.
        team.PlayerSkillId = -1;
        RefreshOwnTeamList();
        _abilityMenuController.selectedIndex = 0;
    }

    private void OnClickSkill(int skillId)
    {
        // Ignores skills no longer owned, so a stale button cannot assign them.
        if (_curSelectTeamAbilityIndex == -1 || !(PlayerDataManager.Instance.GetPlayerSkillIds().Contains(skillId)))
            return;

        var team = FighterManager.Instance.GetTeam(_curSelectTeamAbilityIndex.ToString());
        if (team == null) return;

        team.PlayerSkillId = skillId;
        RefreshOwnTeamList();
        _abilityMenuController.selectedIndex = 0;
    }

    private void OnSelectSkill(int index)
    {
        // The row's origin is converted to _menu coordinates, and the popup is placed 350 units
        // below it on the y axis only.
        UnityEngine.Vector2 pos = _teamList[index].LocalToGlobal(UnityEngine.Vector2.zero);
        UnityEngine.Vector2 localPos = _menu.GlobalToLocal(pos);
        _selectSkillComp.y = localPos.y + 350f;
        _abilityMenuController.selectedIndex = 1;
        // Remembers which team the popup edits, for RemoveSkill and OnClickSkill.
        _curSelectTeamAbilityIndex = index;
    }

    private void SetForceEnd(int showTeamIndex)
    {
        // Read after the boss or hell start animation; a raised flag stops that slot's entry.
        _forceEnds[showTeamIndex] = true;
    }

    private void OnEditTeamClick()
    {
        // The view is fetched before it is shown. If the cast gives null, the view still opens but
        // stays on its default tab.
        var view = UIManager.Instance.GetView(TabType.Quest) as BoneFireView;
        UIManager.Instance.ShowView(BuildingType.BoneFire);
        if (view == null)
            return;
        view.SwitchToTeamTab();
    }

    /// <summary>
    /// 检查并触发侧边栏相关的特殊引导
    /// </summary>
    private void CheckSpecialTrigger(int showTeamIndex)
    {
        // 第一次进入虚空战场（第一章节）时触发引导 600
        if (IsFirstEnterBattle(showTeamIndex))
        {
            EventManager.Instance.InvokeEvent(EventType.ShowGuide, 600);
        }

        // 第一次进入亡灵之地（第二章节）时触发引导 700
        if (IsFirstEnterStage2(showTeamIndex))
        {
            EventManager.Instance.InvokeEvent(EventType.ShowGuide, 700);
        }

        // 第一次进入魂林（第三章节）时触发引导 800
        if (IsFirstEnterStage3())
        {
            EventManager.Instance.InvokeEvent(EventType.ShowGuide, 800);
        }
    }

    /// <summary>
    /// 检查是否是第一次进入虚空战场（第一章节）
    /// </summary>
    private bool IsFirstEnterBattle(int showTeamIndex = 0)
    {
        if (!PlayerDataManager.Instance.GetIsFirstEnterBattle()) return false;
        // Reads the chapter running on the given slot, not the chapter this view displays.
        return GlobalStageManager.Instance.GetCurrentBattleChapter(showTeamIndex) == 1;
    }

    /// <summary>
    /// 检查是否是第一次进入亡灵之地（第二章节）
    /// </summary>
    private bool IsFirstEnterStage2(int showTeamIndex = 0)
    {
        if (!PlayerDataManager.Instance.GetIsFirstEnterStage2()) return false;
        return GlobalStageManager.Instance.GetCurrentBattleChapter(showTeamIndex) == 2;
    }

    /// <summary>
    /// 检查是否是第一次进入魂林（第三章节）
    /// </summary>
    private bool IsFirstEnterStage3()
    {
        if (!PlayerDataManager.Instance.GetIsFirstEnterStage3()) return false;
        // Reads the stage this view shows, so opening the panel on stage 3 can raise the guide
        // before any battle.
        return _selectStageIndex == 3;
    }

    private struct RewardEntry
    {
        public int Id;
        public RewardKind Kind;
        /// <summary>
        /// Holds the item Rare, or the remapped equipment rarity, and is used only as the sort key.
        /// </summary>
        public int Rare;
    }

    /// <summary>
    /// Chooses both the table an id is looked up in and the button builder that displays it.
    /// </summary>
    private enum RewardKind
    {
        Material,
        Equipment,
        Currency,
    }
}
