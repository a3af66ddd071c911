/*
 * Drives the quest tab: it shows the player's quests, the details and rewards of the selected
 * quest, the follower count and title rank, and it plays the rank-up and quest-reward sequences.
 * Refreshes arrive from EventManager events, from a one-second FairyGUI timer while the tab is
 * shown, and from clicks. Each path rebuilds pooled list rows from QuestManager, PlayerDataManager
 * and the Luban tables. _selectedQuest, _isShow and the info controller are shared state: ShowTab
 * must run before selection is restored or titles are upgraded, and CloseTab clears the selection
 * so the next ShowTab opens a quest again. The quest-list rebuild guards against re-entry because
 * a title upgrade inside it can raise RefreshQuest again.
 */
using cfg.Camp;
using cfg.Item;
using cfg.Player;
using cfg.Prop;
using cfg.Quest;
using Cysharp.Threading.Tasks;
using FairyGUI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Tab for quests and titles, built on one FairyGUI component. Every child, controller and
/// transition is looked up by name once in the constructor, so those names must exist in the UI
/// package.
/// </summary>
public class QuestTab : TabBase
{
    private GTextField _followerText;
    private GTextField _titleText;
    private GList _questList;
    private GList _questInfoList;
    private GButton _finishQuestBtn;
    private GButton _cancelQuestBtn;

    private Controller _questRequirementCtrl;
    private Controller _followerRequirementCtrl;
    private Controller _infoController;
    private Controller _upRankController;
    private Controller _questCompletedController;

    private Controller _maxController;

    /// <summary>
    /// Quest whose details fill the info list. A null value means no quest is open, and the tab
    /// then picks one automatically when it is shown or after a reward sequence.
    /// </summary>
    private QuestObject _selectedQuest;

    /// <summary>
    /// Task list inside the pooled detail row of the info list. It is rebound on each
    /// RefreshQuestInfo and set to null on clearing, so timer ticks never write into a row that has
    /// gone back to the pool.
    /// </summary>
    private GList _infoTaskList;
    private GList _rewardList;
    private GList _unlockDetailList;

    /// <summary>
    /// Absolute deadline of the selected timed quest. The countdown subtracts the current time from
    /// it on every tick.
    /// </summary>
    private DateTime _remainTime;
    private Coroutine _countDownCoroutine;

    private Transition _upgradeTransition;
    private Transition _completeTransition;

    private GComponent _upRankComp;
    private GTextField _preTitle;
    private GTextField _postTitle;
    private GTextField _preLevelCapText;
    private GTextField _postLevelCapText;
    private GList _upRankRewardList;

    /// <summary>
    /// True between ShowTab and CloseTab. Title upgrades and the restoring or auto-opening of a
    /// selection only happen while it is set.
    /// </summary>
    private bool _isShow;

    /// <summary>
    /// Quest type value used for the random/daily label. It is also the only type the cancel button
    /// accepts.
    /// </summary>
    private const int DailyQuestType = 4;
    /// <summary>
    /// Re-entry flag and pending flag for RefreshQuestList. Together they turn nested refresh
    /// requests into one extra pass.
    /// </summary>
    private bool _refreshingQuestList;
    private bool _questListRefreshPending;

    /// <summary>
    /// The panel is stored before InitComponent because every lookup there goes through _menu.
    /// </summary>
    public QuestTab(GComponent panel)
    {
        _menu = panel;
        InitComponent();
    }

    /// <summary>
    /// Each subscription here is removed in UnRegisterListener with the same handler, so the two
    /// methods must change together.
    /// </summary>
    protected override void RegisterListener()
    {
        EventManager.Instance.RegisterEvent(EventType.RefreshFollower, RefreshFollower);
        EventManager.Instance.RegisterEvent(EventType.RefreshQuest, RefreshQuestList);
        EventManager.Instance.RegisterEvent(EventType.RefreshTitle, RefreshTitle);
        EventManager.Instance.RegisterEvent<int>(EventType.ShowReward, ShowReward);
    }


    protected override void UnRegisterListener()
    {
        EventManager.Instance.RemoveEvent(EventType.RefreshFollower, RefreshFollower);
        EventManager.Instance.RemoveEvent(EventType.RefreshQuest, RefreshQuestList);
        EventManager.Instance.RemoveEvent(EventType.RefreshTitle, RefreshTitle);
        EventManager.Instance.RemoveEvent<int>(EventType.ShowReward, ShowReward);

        // 停止协程
        StopCountDownCoroutine();
    }

    /// <summary>
    /// Binds widgets and runs the first refreshes. _isShow is still false here, so the calls below
    /// build the list and texts without upgrading a title or opening a quest.
    /// </summary>
    private void InitComponent()
    {
        _followerText = _menu.GetChild("Text_Follower").asTextField;
        _titleText = _menu.GetChild("Text_Title").asTextField;

        _questList = _menu.GetChild("List_Quest").asList;
        _questList.onClickItem.Add(OnClickQuestList);

        _questInfoList = _menu.GetChild("List_Info").asList;
        _unlockDetailList = _menu.GetChild("List_UnlockDetail").asList;

        _finishQuestBtn = _menu.GetChild("Btn_FinishQuest").asButton;
        _finishQuestBtn.onClick.Add(FinishQuest);

        _questRequirementCtrl = _menu.GetController("QuestRequirement");
        _followerRequirementCtrl = _menu.GetController("FollowerRequirement");

        _infoController = _menu.GetController("Info");
        // Whenever the info panel opens or closes, the follower and quest prerequisite indicators
        // are recomputed.
        _infoController.onChanged.Add(RefreshTitlePrereq);

        _upgradeTransition = _menu.GetTransition("UpRank");
        _upRankController = _menu.GetController("UpRank");

        _questCompletedController = _menu.GetController("CompeteQuest");
        _completeTransition = _menu.GetTransition("QuestComplete");
        _rewardList = _menu.GetChild("List_QuestReward").asList;

        _maxController = _menu.GetController("Max");

        _upRankComp = _menu.GetChild("Comp_UpRank").asCom;
        _preTitle = _upRankComp.GetChild("Text_Title1").asTextField;
        _postTitle = _upRankComp.GetChild("Text_Title2").asTextField;
        _upRankRewardList = _upRankComp.GetChild("List_Reward").asList;

        _preLevelCapText = _menu.GetChild("Text_LevelPre").asTextField;
        _postLevelCapText = _menu.GetChild("Text_LevelPost").asTextField;

        _menu.GetChild("Image_Follower").asGraph.tooltips = LanguageManager.Instance.GetText("Quest/FollowerDesc");

        RefreshQuestList();
        RefreshFollower();
        RefreshTitle();
        RefreshCancelQuestButtonState();
    }

    /// <summary>
    /// Sets _isShow before refreshing, so the rebuild may upgrade titles and restore the selection.
    /// </summary>
    public void ShowTab()
    {
        _isShow = true;

        RefreshQuestList();

        // 每次打开 Tab 时，如果当前未选中任何任务，则默认打开第一个任务
        if (_selectedQuest == null)
        {
            OpenFirstQuestIfAny();
        }

        // FairyGUI timer with a one-second interval and repeat 0, so it keeps running until
        // CloseTab removes it. Each tick re-reads task progress for the open quest.
        Timers.inst.Add(1, 0, RefreshQuestTasksTimer);
        CheckCanUpgradeTitle();
        RefreshMaxController();

        // Both events fire after the list refresh, so listeners see the list as it is now.
        EventManager.Instance.InvokeEvent(EventType.RefreshHasNewQuest);
        EventManager.Instance.InvokeEvent(EventType.OpenQuestTab);
    }

    private void RefreshMaxController()
    {
        if (_maxController == null)
            return;

        // Max controller index 1 means the bonfire building has reached its hard maximum level.
        // Index 0 means it has not.
        bool isMax = GlobalConfig.IsBuildingAtHardMaxLevel(PlayerDataManager.Instance.GetBuildingLevel(BuildingType.BoneFire));
        _maxController.selectedIndex = isMax ? 1 : 0;
    }

    /// <summary>
    /// Stops the timer and the rank-up transition and resets both overlay controllers. Clearing the
    /// selection is what makes the next ShowTab open a quest by default.
    /// </summary>
    public void CloseTab()
    {
        _isShow = false;
        Timers.inst.Remove(RefreshQuestTasksTimer);
        _upgradeTransition.Stop();
        _upRankController.selectedIndex = 0;
        _questCompletedController.selectedIndex = 0;
        ClearQuestSelection();
    }

    private void RefreshQuestTasksTimer(object state)
    {
        RefreshQuestTasks();
    }

    /// <summary>
    /// Shows current and maximum followers for the current title, for example "1.2K / 5K" if
    /// TextUtil formats that way. While the tab is shown it also tries a title upgrade, because
    /// reaching the follower cap may satisfy the upgrade rule.
    /// </summary>
    private void RefreshFollower()
    {
        double oldFollower = PlayerDataManager.Instance.Follower;
        TitleDetail playerTitle = LubanManager.Instance.GetTitleDetail(PlayerDataManager.Instance.TitleLevel);
        _followerText.text = $"{TextUtil.FormatNumberToKm(oldFollower)} / {TextUtil.FormatNumberToKm(playerTitle.MaxFollower)}";
        RefreshFollowerPrereq();

        if (_isShow)
        {
            CheckCanUpgradeTitle();
        }
    }

    private void CheckCanUpgradeTitle()
    {
        // Upgrades only while shown, when QuestManager allows it, and while the level is below 15.
        // RefreshFollower calls back into this method, so several levels can be gained in one
        // chain. The chain ends when the manager refuses or level 15 is reached.
        if (_isShow && QuestManager.Instance.CheckCanUpgradeTitle() && PlayerDataManager.Instance.TitleLevel < 15)
        {
            QuestManager.Instance.UpgradeTitle();
            RefreshTitle();
            RefreshFollower();
            // RefreshUpRankComp reads the already-raised level, so it must run after UpgradeTitle.
            // The rank-up panel is then shown through controller index 1.
            RefreshUpRankComp();
            _upgradeTransition.Stop();
            _upRankController.selectedIndex = 1;
        }
    }

    /// <summary>
    /// Writes "Lv.N name" and fills the unlock list with the rewards of the next title. For
    /// example, at level 3 the rewards of level 4 are shown.
    /// </summary>
    private void RefreshTitle()
    {
        int titleLevel = PlayerDataManager.Instance.TitleLevel;
        TitleDetail title = LubanManager.Instance.GetTitleDetail(titleLevel);
        _titleText.text = string.Format("Lv.{0} {1}", titleLevel, LanguageManager.Instance.GetText(title.TitleKey));

        // 满级了
        if (titleLevel + 1 == 16)
        {
            return;
        }

        TitleDetail nextTitle = LubanManager.Instance.GetTitleDetail(titleLevel + 1);
        _unlockDetailList.RemoveChildrenToPool();
        foreach (var reward in nextTitle.Reward)
        {
            Dictionary<string, float> unlock = reward.Param;
            string itemURL = UIPackage.GetItemURL("MainPackage", "Quest_UnlockItem");
            GComponent item = _unlockDetailList.AddItemFromPool(itemURL).asCom;

            // The reward index is cast to UpRankRewardType, and its name selects the localized
            // format string. Param keys ("Building", "Value", "Index", "Amount") depend on that
            // type and are float values that are truncated to int where used as ids.
            UpRankRewardType unlockType = (UpRankRewardType)reward.Index;
            string unlockPreText = LanguageManager.Instance.GetText("TitleReward/" + unlockType.ToString());
            string icon;

            switch (unlockType)
            {
                case UpRankRewardType.UnlockBuilding:
                    //{0}开始解锁
                    item.GetChild("Text").asTextField.text = string.Format(unlockPreText, LanguageManager.Instance.GetText("Building/" + ((BuildingType)(int)unlock["Building"]).ToString()));
                    icon = UIPackage.GetItemURL("MainPackage", "Icon_" + ((BuildingType)(int)unlock["Building"]).ToString());
                    item.GetChild("Icon").asLoader.url = icon;
                    break;

                case UpRankRewardType.SetBuildingMaxLevel:
                    //{0}的上限提高至{1}
                    item.GetChild("Text").asTextField.text = string.Format(unlockPreText, LanguageManager.Instance.GetText("Building/" + ((BuildingType)(int)unlock["Building"]).ToString()), (int)unlock["Value"]);
                    icon = UIPackage.GetItemURL("MainPackage", "Icon_" + ((BuildingType)(int)unlock["Building"]).ToString());
                    item.GetChild("Icon").asLoader.url = icon;
                    break;

                case UpRankRewardType.SetBuildingLevel:
                    //{0}的允许等级提高至{1}
                    item.GetChild("Text").asTextField.text = string.Format(unlockPreText, LanguageManager.Instance.GetText("Building/" + ((BuildingType)(int)unlock["Building"]).ToString()), (int)unlock["Value"]);
                    icon = UIPackage.GetItemURL("MainPackage", "Icon_" + ((BuildingType)(int)unlock["Building"]).ToString());
                    item.GetChild("Icon").asLoader.url = icon;
                    break;

                case UpRankRewardType.GetItem:
                    ItemDetail itemData = LubanManager.Instance.GetItemDetail((int)unlock["Index"]);
                    string itemName = LanguageManager.Instance.GetText(itemData.NameKey);
                    item.GetChild("Text").asTextField.text = string.Format(unlockPreText, itemName, TextUtil.FormatNumberToKm(unlock["Amount"]));
                    UIUtils.SetIcon(item.GetChild("Icon").asLoader, itemData);
                    break;

                case UpRankRewardType.GetEquipment:
                    EquipmentDetail equipData = LubanManager.Instance.GetEquipmentDetail((int)unlock["Index"]);
                    string equipName = LanguageManager.Instance.GetText(equipData.LangKey);
                    item.GetChild("Text").asTextField.text = string.Format(equipName, TextUtil.FormatNumberToKm(unlock["Amount"]));
                    UIUtils.SetIcon(item.GetChild("Icon").asLoader, equipData);
                    break;

                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Public entry point for rebuilding the quest list, including the RefreshQuest event.
    /// </summary>
    private void RefreshQuestList()
    {
        // Reentrancy guard. Rebuilding the list can lead, through CheckCanUpgradeTitle and the
        // title and follower refreshes, to code that raises RefreshQuest again. Without the guard
        // that would call back into this method while the list is half rebuilt, so such a refresh
        // is kept pending and the list is rebuilt once more after the current rebuild. The flag is
        // reset in finally so a thrown exception cannot leave refreshes blocked for good.
        if (_refreshingQuestList)
        {
            _questListRefreshPending = true;
            return;
        }

        _refreshingQuestList = true;
        try
        {
            do
            {
                _questListRefreshPending = false;
                // A refresh requested during this pass sets the pending flag again, so the loop
                // runs once more on fresh data. It ends after a pass with no nested request.
                RefreshQuestListInternal();
            } while (_questListRefreshPending);
        }
        finally
        {
            _refreshingQuestList = false;
        }
    }

    /// <summary>
    /// Fetches all quests and sorts them, then either only updates statuses or rebuilds the rows.
    /// While the tab is shown it then restores the previously open quest by id, or opens another
    /// one.
    /// </summary>
    private void RefreshQuestListInternal()
    {
        bool isVisible = _isShow;
        // The old selection is captured before the rebuild, because the rebuild replaces the
        // pooled rows that carried it.
        QuestObject previouslySelected = isVisible ? _selectedQuest : null;

        List<QuestObject> quests = QuestManager.Instance.GetAllQuests();
        // Marked quests come first, and then quests are ordered by ascending type. For example,
        // unmarked type 2, marked type 4 and unmarked type 1 sort to marked 4, unmarked 1,
        // unmarked 2.
        quests.Sort((a, b) =>
        {
            if (a.IsMarked && !b.IsMarked) return -1;
            if (!a.IsMarked && b.IsMarked) return 1;
            return a.Type.CompareTo(b.Type);
        });

        // The list counts as changed if its length differs or any row holds a different quest id
        // at the same position. A row without quest data also counts as a change.
        bool questsChanged = false;
        if (_questList.numChildren != quests.Count)
        {
            questsChanged = true;
        }
        else
        {
            for (int i = 0; i < quests.Count; i++)
            {
                GButton item = _questList.GetChildAt(i).asButton;
                if (item == null || item.data == null || ((QuestObject)item.data).QuestId != quests[i].QuestId)
                {
                    questsChanged = true;
                    break;
                }
            }
        }

        // Keeping the rows when nothing moved preserves the current list selection and avoids
        // rebuilding every row.
        if (!questsChanged)
        {
            // 任务集合未变化时，仅刷新红点与完成状态
            RefreshQuestStatus();
            RefreshCancelQuestButtonState();
            return;
        }

        _questList.RemoveChildrenToPool();

        foreach (QuestObject quest in quests)
        {
            int questId = quest.QuestId;
            QuestDetail questDetail = LubanManager.Instance.GetQuestDetail(questId);
            string itemURL = UIPackage.GetItemURL("MainPackage", "Btn_QuestItem");
            GButton item = _questList.AddItemFromPool(itemURL).asButton;

            item.GetChild("Text_Type").text = GetQuestTypeText(questDetail.QuestType);
            item.GetChild("Text_Title").text = LanguageManager.Instance.GetText(questDetail.TitleKey);

            item.GetController("Mark").selectedIndex = quest.IsMarked ? 1 : 0;
            // Pooled rows keep their old handlers, so they are cleared before the new ones are
            // added. Otherwise a reused row would fire its mark event once per reuse.
            item.GetChild("Btn_Mark").onClick.Clear();
            item.GetChild("Btn_Mark").onClick.Add(OnClickMarkBySender);
            item.GetChild("Btn_UnMark").onClick.Clear();
            item.GetChild("Btn_UnMark").onClick.Add(OnClickUnMarkBySender);

            // 把 quest 包装进去
            item.data = quest;
        }

        RefreshQuestStatus();
        RefreshCancelQuestButtonState();
        // A completed quest may now satisfy the title rule. This can lead to a nested
        // RefreshQuest, which the guard above defers.
        CheckCanUpgradeTitle();

        if (isVisible)
        {
            // Matching is done by QuestId rather than by reference, so a quest that is still
            // present but has a new object is still reselected.
            QuestObject newlySelected = previouslySelected == null
                ? null
                : quests.FirstOrDefault(q => q.QuestId == previouslySelected.QuestId);

            if (newlySelected != null)
            {
                for (int i = 0; i < _questList.numChildren; i++)
                {
                    GButton btn = _questList.GetChildAt(i).asButton;
                    if (btn != null)
                    {
                        QuestObject q = btn.data as QuestObject;
                        if (q != null && q.QuestId == newlySelected.QuestId)
                        {
                            _questList.selectedIndex = i;
                            btn.selected = true;
                            _selectedQuest = newlySelected;
                            RefreshQuestTasks();
                            break;
                        }
                    }
                }
            }
            else
            {
                // The previous quest is gone, or nothing was open, so the selection is cleared and
                // a default is chosen.
                _selectedQuest = null;
                OpenFirstQuestIfAny();
            }
        }
    }

    /// <summary>
    /// Status controller index 2 marks a completed quest, index 1 a quest never opened (a new
    /// badge), and index 0 an opened, unfinished quest. Completion takes priority over the new
    /// badge.
    /// </summary>
    private void RefreshQuestStatus()
    {
        for (int i = 0; i < _questList.numChildren; i++)
        {
            GButton item = _questList.GetChildAt(i).asButton;
            if (item == null || item.data == null) continue;

            QuestObject quests = (QuestObject)item.data;
            Controller statusCtrl = item.GetController("Status");
            if (quests.GetCompleteness())
            {
                statusCtrl.selectedIndex = 2;
            }
            else if (!quests.Clicked)
            {
                statusCtrl.selectedIndex = 1;
            }
            else
            {
                statusCtrl.selectedIndex = 0;
            }
        }
    }

    /// <summary>
    /// Mark and unmark only raise QuestToggleMark with (id, flag). The list reorders when a
    /// RefreshQuest event comes back.
    /// </summary>
    private void OnClickMark(int questId)
    {
        EventManager.Instance.InvokeEvent(EventType.QuestToggleMark, (questId, true));
    }

    private void OnClickUnMark(int questId)
    {
        EventManager.Instance.InvokeEvent(EventType.QuestToggleMark, (questId, false));
    }

    private void OnClickMarkBySender(EventContext context)
    {
        QuestObject quest = ResolveQuestFromContext(context);
        if (quest == null) return;
        OnClickMark(quest.QuestId);
    }

    private void OnClickUnMarkBySender(EventContext context)
    {
        QuestObject quest = ResolveQuestFromContext(context);
        if (quest == null) return;
        OnClickUnMark(quest.QuestId);
    }

    /// <summary>
    /// The mark buttons are direct children of the quest row button, so the sender's parent holds
    /// the QuestObject. It returns null for any other layout.
    /// </summary>
    private QuestObject ResolveQuestFromContext(EventContext context)
    {
        if (context == null) return null;
        GObject sender = context.sender as GObject;
        if (sender == null) return null;
        GButton questItem = sender.parent as GButton;
        if (questItem == null) return null;
        return questItem.data as QuestObject;
    }

    /// <summary>
    /// Returns UBB markup "[color=C][localized type] [/color]". Type 1 is main, type 2 is side and
    /// DailyQuestType is random. Any other type uses the key "Unknown". Only type 1 gets the
    /// main-quest color.
    /// </summary>
    private string GetQuestTypeText(int questType)
    {
        string title;

        switch (questType)
        {
            case 1:
                title = "Quest/MainQuest";
                break;

            case 2:
                title = "Quest/SideQuest";
                break;

            case DailyQuestType:
                title = "Quest/RandomQuest";
                break;

            default:
                title = "Unknown";
                break;
        }

        string typeColorStr;
        switch (questType)
        {
            case 1:
                typeColorStr = GlobalConfig.MainQuestColor;
                break;

            case 2:
                typeColorStr = GlobalConfig.SideQuestColor;
                break;

            case DailyQuestType:
                typeColorStr = GlobalConfig.SideQuestColor;
                break;

            default:
                typeColorStr = GlobalConfig.SideQuestColor;
                break;
        }

        return "[color=" + typeColorStr + "][" + LanguageManager.Instance.GetText(title) + "] [/color]";
    }

    /// <summary>
    /// Opens the info panel for the clicked row. Opening a row that still shows the new badge
    /// clears the badge and records it as clicked.
    /// </summary>
    private void OnClickQuestList(EventContext context)
    {
        GButton btn = context.data as GButton;
        QuestObject targetData = (QuestObject)btn.data;
        _infoController.selectedIndex = 1;

        Controller infoState = btn.GetController("Status");
        if (infoState.selectedIndex == 1)
        {
            infoState.selectedIndex = 0;
            targetData.Clicked = true;
        }

        RefreshQuestInfo(targetData);
        EventManager.Instance.InvokeEvent(EventType.ClickQuestInfo);
    }

    /// <summary>
    /// Rebuilds the info list in a fixed order: a type and title line, a target and time row
    /// holding the cancel button, the task list, a reward header, and reward icons. It also becomes
    /// the selected quest.
    /// </summary>
    private void RefreshQuestInfo(QuestObject quest)
    {
        _selectedQuest = quest;

        QuestDetail questDetail = LubanManager.Instance.GetQuestDetail(quest.QuestId);
        _questInfoList.RemoveChildrenToPool();

        string itemURL = UIPackage.GetItemURL("MainPackage", "Quest_Text");
        GComponent questTitle = _questInfoList.AddItemFromPool(itemURL).asCom;
        questTitle.GetChild("Text").text = GetQuestTypeText(questDetail.QuestType) + LanguageManager.Instance.GetText(questDetail.TitleKey);

        itemURL = UIPackage.GetItemURL("MainPackage", "Quest_Target");
        GComponent questTarget = _questInfoList.AddItemFromPool(itemURL).asCom;
        GTextField targetText = questTarget.GetChild("Text_Target").asTextField;
        GTextField timeText = questTarget.GetChild("Text_Time").asTextField;
        // The cancel button lives in a pooled row, so its reference and handler are renewed on
        // every rebuild.
        _cancelQuestBtn = questTarget.GetChild("Btn_CancelQuest").asButton;
        _cancelQuestBtn.onClick.Clear();
        _cancelQuestBtn.onClick.Add(OnClickCancelQuest);

        // A LimitTime of 0 means no time limit. Any running countdown from an earlier quest is
        // stopped so it cannot overwrite this row.
        if (questDetail.LimitTime == 0)
        {
            timeText.text = LanguageManager.Instance.GetText("Quest/TimeNoLimit");
            targetText.text = LanguageManager.Instance.GetText("Quest/Target");
            StopCountDownCoroutine();
        }
        else
        {
            _remainTime = quest.RemainTime;
            StartCountDownCoroutine(timeText);
        }

        itemURL = UIPackage.GetItemURL("MainPackage", "Quest_DetailList");
        GComponent questTaskList = _questInfoList.AddItemFromPool(itemURL).asCom;
        _infoTaskList = questTaskList.GetChild("List_Detail").asList;
        // Must follow the binding of _infoTaskList, because RefreshQuestTasks returns early while
        // that field is null.
        RefreshQuestTasks();

        itemURL = UIPackage.GetItemURL("MainPackage", "Quest_Text");
        GComponent rewardTitle = _questInfoList.AddItemFromPool(itemURL).asCom;
        rewardTitle.GetChild("Text").text = "[color=" + GlobalConfig.MainQuestColor + "][" + LanguageManager.Instance.GetText("Quest/Reward") + "] [/color]";

        itemURL = UIPackage.GetItemURL("MainPackage", "Quest_Reward");
        GList rewardList = _questInfoList.AddItemFromPool(itemURL).asCom.GetChild("RewardList").asList;
        rewardList.RemoveChildrenToPool();
        foreach (var reward in questDetail.Reward)
        {
            itemURL = UIPackage.GetItemURL("MainPackage", "Quest_RewardItem");
            GComponent item = rewardList.AddItemFromPool(itemURL).asCom;

            // Reward index 100 means an item with an amount. Any other index is an equipment piece
            // shown as "x 1", with its rarity taken from the "Rare" param instead of the table.
            if (reward.Index == 100)
            {
                ItemDetail itemData = LubanManager.Instance.GetItemDetail((int)reward.Param["Index"]);
                if (itemData == null)
                {
                    Debug.LogError($"任务奖励表填错: {quest.QuestId} 的 {reward.Param["Index"]} 没有找到对应的物品表");
                    // A missing table entry logs an error and skips the filling. The pooled row
                    // added for this reward stays in the list.
                    continue;
                }

                string itemName = LanguageManager.Instance.GetText(itemData.NameKey);
                item.GetChild("Text").text = itemName + " x " + TextUtil.FormatNumberToKm(reward.Param["Amount"]);
                UIUtils.SetIcon(item.GetChild("Comp_Icon").asCom.GetChild("icon").asLoader, itemData);
                UIUtils.SetRare(item.GetChild("Comp_Icon").asCom, true, itemData.Rare);
            }
            else
            {
                EquipmentDetail equipData = LubanManager.Instance.GetEquipmentDetail((int)reward.Param["Index"]);
                if (equipData == null)
                {
                    Debug.LogError($"任务奖励表填错: {quest.QuestId} 的 {reward.Param["Index"]} 没有找到对应的装备表");
                    continue;
                }

                int rare = (int)reward.Param["Rare"];
                string itemName = LanguageManager.Instance.GetText(equipData.LangKey);
                item.GetChild("Text").text = itemName + " x 1";
                UIUtils.SetIcon(item.GetChild("Comp_Icon").asCom.GetChild("icon").asLoader, equipData);
                UIUtils.SetRare(item.GetChild("Comp_Icon").asCom, true, rare);
            }
        }

        // Resizing after all rows are added makes the reward row as tall as its content inside the
        // outer info list.
        rewardList.ResizeToFit();

        RefreshCancelQuestButtonState();
    }

    /// <summary>
    /// Called on every timer tick. It needs the info panel open (index not 0), a bound task list
    /// and a selected quest. Otherwise only the cancel button state is refreshed.
    /// </summary>
    private void RefreshQuestTasks()
    {
        if (_infoController.selectedIndex == 0 || _infoTaskList == null || _selectedQuest == null)
        {
            RefreshCancelQuestButtonState();
            return;
        }

        _infoTaskList.RemoveChildrenToPool();
        foreach (var task in _selectedQuest.Tasks)
        {
            GComponent targets = _infoTaskList.AddItemFromPool().asCom;
            targets.GetChild("Text_Desc").text = task.GetText();
            targets.GetController("Done").selectedIndex = task.GetCompleteness() ? 1 : 0;
        }

        _infoTaskList.ResizeToFit();
        // The finish button is usable only when the whole quest is complete, not when just some
        // tasks are done.
        _finishQuestBtn.grayed = !_selectedQuest.GetCompleteness();
        _finishQuestBtn.touchable = _selectedQuest.GetCompleteness();
        RefreshQuestStatus();
        RefreshCancelQuestButtonState();
    }

    /// <summary>
    /// Cancelling is allowed only for a selected quest of DailyQuestType that has a table entry.
    /// With no info row built, the button reference is null and nothing is changed.
    /// </summary>
    private void RefreshCancelQuestButtonState()
    {
        if (_cancelQuestBtn == null)
        {
            return;
        }

        bool canCancel = false;
        if (_selectedQuest != null)
        {
            QuestDetail detail = LubanManager.Instance.GetQuestDetail(_selectedQuest.QuestId);
            canCancel = detail != null && detail.QuestType == DailyQuestType;
        }

        _cancelQuestBtn.grayed = !canCancel;
        _cancelQuestBtn.touchable = canCancel;
    }

    /// <summary>
    /// Checks the rules again on click, because the button state can lag behind the data. The id is
    /// copied into a local so the confirmation cancels the quest that was selected when the button
    /// was pressed.
    /// </summary>
    private void OnClickCancelQuest()
    {
        if (_selectedQuest == null)
        {
            RefreshCancelQuestButtonState();
            return;
        }

        QuestDetail detail = LubanManager.Instance.GetQuestDetail(_selectedQuest.QuestId);
        if (detail == null || detail.QuestType != DailyQuestType)
        {
            RefreshCancelQuestButtonState();
            return;
        }

        int questId = _selectedQuest.QuestId;

        UIManager.Instance.ShowOptionWindow(
            LanguageManager.Instance.GetText("Quest/CancelQuestConfirm"),
            () => ConfirmCancelQuest(questId),
            null);
    }

    /// <summary>
    /// If QuestManager refuses, the list is left as it is. On success the selection is cleared
    /// before the rebuild, so the rebuild opens a default quest instead of looking for the
    /// cancelled one.
    /// </summary>
    private void ConfirmCancelQuest(int questId)
    {
        if (!QuestManager.Instance.CancelDailyQuest(questId))
        {
            RefreshCancelQuestButtonState();
            return;
        }

        ClearQuestSelection();
        RefreshQuestList();
    }

    /// <summary>
    /// Completion is handed off by the CompleteQuest event. The reward display arrives later
    /// through the ShowReward event.
    /// </summary>
    private void FinishQuest()
    {
        EventManager.Instance.InvokeEvent(EventType.ClickQuestFinish);
        EventManager.Instance.InvokeEvent(EventType.CompleteQuest, _selectedQuest.QuestId);
        AudioManager.Instance.PlayEffect("Audio/Effect/quest_complete");
        RefreshQuestPrereq();
    }

    private void RefreshTitlePrereq()
    {
        RefreshFollowerPrereq();
        RefreshQuestPrereq();
    }

    private void RefreshFollowerPrereq()
    {
        TitleDetail playerTitle = LubanManager.Instance.GetTitleDetail(PlayerDataManager.Instance.TitleLevel);
        // Index 1 means followers have reached the current title's cap. For example, 5000 of 5000
        // gives 1 and 4999 gives 0.
        _followerRequirementCtrl.selectedIndex = PlayerDataManager.Instance.Follower >= playerTitle.MaxFollower ? 1 : 0;
    }

    private void RefreshQuestPrereq()
    {
        TitleDetail playerTitle = LubanManager.Instance.GetTitleDetail(PlayerDataManager.Instance.TitleLevel);

        bool allReqQuestCompeted = true;
        // All prerequisite quests must be complete. An empty prerequisite list leaves the flag
        // true, so the controller shows 1.
        foreach (int questId in playerTitle.QuestPrereq)
        {
            allReqQuestCompeted &= PlayerDataManager.Instance.GetQuestCompleteState(questId);
        }
        _questRequirementCtrl.selectedIndex = allReqQuestCompeted ? 1 : 0;
    }

    /// <summary>
    /// Only one countdown runs at a time. Starting a new one stops the previous one first.
    /// </summary>
    private void StartCountDownCoroutine(GTextField targetComp)
    {
        StopCountDownCoroutine();
        _countDownCoroutine = CoroutineHelper.Instance.StartCoroutine(CountDownUpdate(targetComp));
    }

    private IEnumerator CountDownUpdate(GTextField targetComp)
    {
        while (true)
        {
            // The remaining whole seconds are clamped at 0 and split into hh:mm:ss. For example,
            // 3725 seconds is 1 hour, (3725 % 3600) / 60 = 2 minutes and 3725 % 60 = 5 seconds,
            // which gives 01:02:05.
            var timeSpan = _remainTime - DateTime.Now;
            var totalSec = Mathf.Max(0, (int)timeSpan.TotalSeconds);
            var hours    = totalSec / 3600;
            var minutes  = totalSec % 3600 / 60;
            var seconds  = totalSec % 60;

            targetComp.text = $"{LanguageManager.Instance.GetText("Quest/TimeLimit")} {hours:D2}:{minutes:D2}:{seconds:D2}";

            if (totalSec <= 0)
            {
                targetComp.text = LanguageManager.Instance.GetText("Quest/TimeLimit") + " 00:00:00";
                // When time runs out the info panel is closed, so later timer ticks skip
                // RefreshQuestTasks.
                _infoController.selectedIndex = 0;
                break;
            }

            // WaitForSecondsRealtime ignores timeScale, so the countdown keeps ticking while the
            // game is paused or slowed.
            yield return new WaitForSecondsRealtime(1f);
        }

        _countDownCoroutine = null;
    }

    private void StopCountDownCoroutine()
    {
        if (_countDownCoroutine != null)
        {
            CoroutineHelper.Instance.StopCoroutine(_countDownCoroutine);
            _countDownCoroutine = null;
        }
    }

    /// <summary>
    /// Runs right after an upgrade, so the current level is the new one and the level below it is
    /// the old one. For example, at level 5 it shows 4 → 5, the building level caps of both levels,
    /// and the rewards of level 5.
    /// </summary>
    private void RefreshUpRankComp()
    {
        int preLevel = PlayerDataManager.Instance.TitleLevel - 1;
        int postLevel = PlayerDataManager.Instance.TitleLevel;

        TitleDetail preTitle = LubanManager.Instance.GetTitleDetail(preLevel);
        TitleDetail postTitle = LubanManager.Instance.GetTitleDetail(postLevel);

        int preCap = GetLevelCap(preLevel);
        int postCap = GetLevelCap(postLevel);

        _preTitle.text = "Lv." + preLevel.ToString() + " " + LanguageManager.Instance.GetText(preTitle.TitleKey);
        _postTitle.text = "Lv." + postLevel.ToString() + " " + LanguageManager.Instance.GetText(postTitle.TitleKey);
        _preLevelCapText.text = "Lv." + preCap.ToString();
        _postLevelCapText.text = "Lv." + postCap.ToString();

        _upRankRewardList.RemoveChildrenToPool();
        foreach (var reward in postTitle.Reward)
        {
            Dictionary<string, float> unlock = reward.Param;
            string itemURL = UIPackage.GetItemURL("MainPackage", "Quest_UnlockItem2");
            GComponent item = _upRankRewardList.AddItemFromPool(itemURL).asCom;

            UpRankRewardType unlockType = (UpRankRewardType)reward.Index;
            string unlockPreText = LanguageManager.Instance.GetText("TitleReward/" + unlockType.ToString());
            string icon;

            switch (unlockType)
            {
                case UpRankRewardType.UnlockBuilding:
                    //{0}开始解锁
                    item.GetChild("Text").asTextField.text = string.Format(unlockPreText, LanguageManager.Instance.GetText("Building/" + ((BuildingType)(int)unlock["Building"]).ToString()));
                    icon = UIPackage.GetItemURL("MainPackage", "Icon_" + ((BuildingType)(int)unlock["Building"]).ToString());
                    item.GetChild("Comp_Icon").asCom.GetChild("icon").asLoader.url = icon;
                    break;

                case UpRankRewardType.SetBuildingMaxLevel:
                    //{0}的上限提高至{1}
                    item.GetChild("Text").asTextField.text = string.Format(unlockPreText, LanguageManager.Instance.GetText("Building/" + ((BuildingType)(int)unlock["Building"]).ToString()), (int)unlock["Value"]);
                    icon = UIPackage.GetItemURL("MainPackage", "Icon_" + ((BuildingType)(int)unlock["Building"]).ToString());
                    item.GetChild("Comp_Icon").asCom.GetChild("icon").asLoader.url = icon;
                    break;

                case UpRankRewardType.SetBuildingLevel:
                    //{0}的允许等级提高至{1}
                    item.GetChild("Text").asTextField.text = string.Format(unlockPreText, LanguageManager.Instance.GetText("Building/" + ((BuildingType)(int)unlock["Building"]).ToString()), (int)unlock["Value"]);
                    icon = UIPackage.GetItemURL("MainPackage", "Icon_" + ((BuildingType)(int)unlock["Building"]).ToString());
                    item.GetChild("Comp_Icon").asCom.GetChild("icon").asLoader.url = icon;
                    break;

                case UpRankRewardType.GetItem:
                    ItemDetail itemData = LubanManager.Instance.GetItemDetail((int)unlock["Index"]);
                    string itemName = LanguageManager.Instance.GetText(itemData.NameKey);
                    item.GetChild("Text").asTextField.text = string.Format(unlockPreText, itemName, TextUtil.FormatNumberToKm(unlock["Amount"]));
                    UIUtils.SetIcon(item.GetChild("Comp_Icon").asCom.GetChild("icon").asLoader, itemData);
                    UIUtils.SetRare(item.GetChild("Comp_Icon").asCom, true, itemData.Rare);
                    break;

                case UpRankRewardType.GetEquipment:
                    EquipmentDetail equipData = LubanManager.Instance.GetEquipmentDetail((int)unlock["Index"]);
                    string equipName = LanguageManager.Instance.GetText(equipData.LangKey);
                    int rare = (int)unlock["Rare"];
                    // Equipment rewards format the equipment name with the equipment index. Item
                    // rewards format the title text with the name and the amount.
                    item.GetChild("Text").asTextField.text = string.Format(equipName, (int)unlock["Index"]);
                    UIUtils.SetIcon(item.GetChild("Comp_Icon").asCom.GetChild("icon").asLoader, equipData);
                    UIUtils.SetRare(item.GetChild("Comp_Icon").asCom, true, rare);
                    break;

                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Opens the quest on the last row of the sorted list, if the list is not empty.
    /// </summary>
    public void ShowNewQuest()
    {
        if (_questList.numChildren == 0)
        {
            return; // 当前暂时么的任务
        }

        QuestObject newQuestData = (QuestObject)_questList.GetChildAt(_questList.numChildren - 1).data;
        ShowQuest(newQuestData.QuestId);
    }

    /// <summary>
    /// Finds the row by quest id and selects it. It opens the info panel, clears the new badge and
    /// builds the details. An id not in the list changes nothing.
    /// </summary>
    public void ShowQuest(int questId)
    {
        if (_questList.numChildren == 0)
            return;

        for (int i = 0; i < _questList.numChildren; i++)
        {
            GButton item = _questList.GetChildAt(i).asButton;
            QuestObject data = (QuestObject)item.data;
            if (data.QuestId == questId)
            {
                _questList.selectedIndex = i;
                item.selected = true;
                _infoController.selectedIndex = 1;

                Controller infoState = item.GetController("Status");
                if (infoState.selectedIndex == 1)
                {
                    infoState.selectedIndex = 0;
                    data.Clicked = true;
                }

                RefreshQuestInfo(data);
                break;
            }
        }
    }

    /// <summary>
    /// Returns without doing anything while the reward overlay is shown or when a quest is already
    /// open. It opens the first completed quest in list order, or otherwise the first row. An empty
    /// list closes the info panel.
    /// </summary>
    private void OpenFirstQuestIfAny()
    {
        if (_questList == null)
        {
            return;
        }

        if (_questCompletedController != null && _questCompletedController.selectedIndex == 1)
        {
            return;
        }

        if (_selectedQuest != null)
        {
            return;
        }

        if (_questList.numChildren > 0)
        {
            for (int i = 0; i < _questList.numChildren; i++)
            {
                GButton item = _questList.GetChildAt(i).asButton;
                if (item != null)
                {
                    QuestObject data = item.data as QuestObject;
                    if (data != null && data.GetCompleteness())
                    {
                        ShowQuest(data.QuestId);
                        return;
                    }
                }
            }

            GButton firstItem = _questList.GetChildAt(0).asButton;
            if (firstItem != null)
            {
                QuestObject firstData = firstItem.data as QuestObject;
                if (firstData != null)
                {
                    ShowQuest(firstData.QuestId);
                    return;
                }
            }
        }
        else
        {
            _infoController.selectedIndex = 0;
        }

        // Reached only when no quest was opened, so the list shows no highlighted row.
        _questList.selectedIndex = -1;
    }

    private void ShowReward(int questId)
    {
        int completedQuestType = LubanManager.Instance.GetQuestDetail(questId).QuestType;
        ShowRewardInternal(questId, completedQuestType);
    }

    /// <summary>
    /// The reward sequence and the post-quest hook start at once. After 3.5 real seconds a quest is
    /// picked only if the player has not opened one in the meantime.
    /// </summary>
    private async void ShowRewardInternal(int questId, int completedQuestType)
    {
        PlayRewardAnim(questId);
        HandlePostQuestBehavior(questId);

        await UniTask.Delay(3500, DelayType.Realtime, PlayerLoopTiming.Update);

        if (_selectedQuest != null)
        {
            return;
        }

        SelectBestQuestAfterComplete(completedQuestType);
    }

    /// <summary>
    /// Drops references to the pooled info rows so no later refresh or countdown writes into rows
    /// that may be reused. It closes the info panel and deselects the list.
    /// </summary>
    private void ClearQuestSelection()
    {
        _selectedQuest = null;
        _infoTaskList = null;
        _cancelQuestBtn = null;

        _questList.selectedIndex = -1;
        _infoController.selectedIndex = 0;

        StopCountDownCoroutine();
        RefreshCancelQuestButtonState();
    }

    /// <summary>
    /// Shows the completion overlay with one row per reward between two invisible rows at the start
    /// and end. It then steps through the real rows every half second, scrolling each into the
    /// center and, for rarity 3 or higher, playing its "Play" transition.
    /// </summary>
    private async UniTask PlayRewardAnim(int questId)
    {
        QuestDetail questDetail = LubanManager.Instance.GetQuestDetail(questId);
        _rewardList.RemoveChildrenToPool();

        _rewardList.AddItemFromPool().asCom.visible = false;

        foreach (var reward in questDetail.Reward)
        {
            GComponent item = _rewardList.AddItemFromPool().asCom;
            item.visible = true;

            if (reward.Index == 100)
            {
                ItemDetail itemData = LubanManager.Instance.GetItemDetail((int)reward.Param["Index"]);

                item.GetChild("Text_Num").text = TextUtil.FormatNumberToKm(reward.Param["Amount"]);
                UIUtils.SetIcon(item.GetChild("Comp_Icon").asCom.GetChild("icon").asLoader, itemData);
                UIUtils.SetRare(item.GetChild("Comp_Icon").asCom, true, itemData.Rare);
                // Each row's data holds a bool that tells whether its highlight transition should
                // play. It is true for rarity 3 and above.
                item.data = itemData.Rare >= 3;
            }
            else
            {
                EquipmentDetail equipData = LubanManager.Instance.GetEquipmentDetail((int)reward.Param["Index"]);
                int rare = (int)reward.Param["Rare"];

                item.GetChild("Text_Num").text = "";
                UIUtils.SetIcon(item.GetChild("Comp_Icon").asCom.GetChild("icon").asLoader, equipData);
                UIUtils.SetRare(item.GetChild("Comp_Icon").asCom, true, rare);
                item.data = rare >= 3;
            }
        }

        _rewardList.AddItemFromPool().asCom.visible = false;

        _rewardList.ScrollToView(0);
        _questCompletedController.selectedIndex = 1;
        _completeTransition.Play();
        // The list cannot be touched while the sequence runs, so scrolling cannot fight the
        // automatic centering. Touch is enabled again after the last reward.
        _rewardList.touchable = false;

        // Starting at 1 and stopping before numItems - 1 skips the two invisible rows. For
        // example, 3 rewards give 5 rows and the loop visits 1, 2 and 3.
        for (int i = 1; i < _rewardList.numItems - 1; i++)
        {
            GComponent rewardItem = _rewardList.GetChildAt(i).asCom;

            UIUtils.ScrollToViewCenter(_rewardList, i, 3);

            await UniTask.Delay(500, DelayType.Realtime, PlayerLoopTiming.Update);
            if (rewardItem.data != null && (bool)rewardItem.data)
            {
                Transition tran = rewardItem.GetTransition("Play");
                tran.Play();

                // 等这个奖励播放完，再播放下一个奖励
                await UniTask.WaitUntil(() => !tran.playing);
            }
        }

        _rewardList.touchable = true;
    }

    private void HandlePostQuestBehavior(int questId)
    {
        // Demo 版完成最后任务时弹出提示
        if (questId == 10360 &&
            GlobalConfig.IsDemo)
        {
            UIManager.Instance.ShowNoticeEndWindow();
        }
    }
    /// <summary>
    /// Does nothing unless the tab is shown and no quest is open. After a main quest (type 1) it
    /// opens the first main quest. After any other type it opens the first quest of that type,
    /// falling back to the first main quest. When none is found the selection is cleared.
    /// </summary>
    public void SelectBestQuestAfterComplete(int completedQuestType)
    {
        if (!_isShow)
        {
            return;
        }

        if (_selectedQuest != null)
        {
            return;
        }

        List<QuestObject> quests = QuestManager.Instance.GetAllQuests();
        if (quests == null || quests.Count == 0)
        {
            ClearQuestSelection();
            return;
        }

        QuestObject target = null;

        if (completedQuestType == 1)
        {
            target = quests.FirstOrDefault(q => q.Type == 1);
        }
        else
        {
            target = quests.FirstOrDefault(q => q.Type == completedQuestType);
            if (target == null)
            {
                target = quests.FirstOrDefault(q => q.Type == 1);
            }
        }

        if (target != null)
        {
            ShowQuest(target.QuestId);
        }
        else
        {
            ClearQuestSelection();
        }
    }

    /// <summary>
    /// Reads the bonfire building level cap for a title level. It returns 250 when no upgrade entry
    /// exists, when BfTeamNum is negative, or when reading BfLevelCap throws.
    /// </summary>
    private int GetLevelCap(int level)
    {
        var detail = LubanManager.Instance.GetBuildingUpgradeDetail(level);
        int levelCap;
        if (detail != null && detail.BfTeamNum >= 0)
        {
            try
            {
                levelCap = detail.BfLevelCap;
            }
            catch
            {
                levelCap = 250;
            }
        }
        else
            return 250;

        return levelCap;
    }
}
