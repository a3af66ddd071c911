/*
 * Tracks the player's active quests and the separate class-unlock quests, and turns game events
 * into task progress. Each quest is built from its config detail as a list of TaskInstance
 * objects. Every task is filed in _eventTaskMap under the event that drives it and in
 * _taskQuestMap pointing back to its quest, so a global event only reaches the tasks listening for
 * it and then checks the quest that owns each one. Completing a quest takes its tasks out of the
 * event map and records completion for non-random quests. It then grants rewards and accepts any
 * quests whose prerequisites are now met. A realtime coroutine drops expired quests every second,
 * the new-day event resets random-quest completion and rolls new random quests, and loading a save
 * rebuilds every task against the current config before revalidating.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using cfg.Camp;
using cfg.Quest;
using UnityEngine;

/// <summary>
/// A lazily created singleton MonoBehaviour. Event handlers are registered in OnEnable and removed
/// in OnDisable, so quest progress only moves while the component is enabled.
/// </summary>
public class QuestManager : MonoBehaviour
{
    /// <summary>
    /// Assigned only in the Instance getter.
    /// </summary>
    private static QuestManager _instance;
    /// <summary>
    /// Created in Awake. ShowGuide, HideGuide, IsGuideActive and the guide check in
    /// AddQuestInternal all go through it, so those calls need Awake to have run first.
    /// </summary>
    private GuideManager _guideManager;

    /// <summary>
    /// Gates the diagnostic logging in GetClassUnlockQuestStatus and DebugLogClassUnlockState;
    /// while false those methods log nothing.
    /// </summary>
    private bool _diagClassUnlock;

    /// <summary>
    /// Active normal quests keyed by quest id. The quest list, marking, save data and the
    /// random-quest count all read from it; class-unlock quests are never put here.
    /// </summary>
    private Dictionary<int, QuestObject> _questDict = new Dictionary<int, QuestObject>();
    /// <summary>
    /// A list only holds tasks that have not completed yet. OnGlobalEventTriggered prunes completed
    /// tasks after each event, and RemoveTaskFromEventMap drops a key once its list is empty.
    /// </summary>
    private Dictionary<EventType, List<TaskInstance>> _eventTaskMap = new Dictionary<EventType, List<TaskInstance>>();  // 事件类型 -> 监听该事件的任务列表

    /// <summary>
    /// Keys are task object references, so a task that is rebuilt must be registered again under
    /// its new reference.
    /// </summary>
    private Dictionary<TaskInstance, int> _taskQuestMap = new Dictionary<TaskInstance, int>();  // task -> questId，用于任务更新后检查 quest 是否完成

    // 标记数量统计，最大3个
    private List<int> _markedQuestIds = new List<int>();

    // 检查任务列表的协程
    private Coroutine _checkCoroutine;

    // 职业解锁任务字典（独立于普通任务，不显示在日常任务界面）
    private Dictionary<int, QuestObject> _classUnlockQuests = new Dictionary<int, QuestObject>();  // charId -> QuestObject
    /// <summary>
    /// Kept in step with _classUnlockQuests on add, complete and clear. Event dispatch for
    /// class-unlock tasks does not read it; it scans _classUnlockQuests instead.
    /// </summary>
    private Dictionary<TaskInstance, int> _classUnlockTaskMap = new Dictionary<TaskInstance, int>();  // 职业解锁任务映射：task -> charId
    /// <summary>
    /// Quests of type 4 are random daily quests. They need an exact title level rather than a
    /// minimum, are never written to persistent completion state, can be cancelled, and are skipped
    /// by prerequisite auto-accept.
    /// </summary>
    private const int RandomQuestType = 4;
    /// <summary>
    /// Config quest list, loaded once by OnStartGameComplete or on the first
    /// GetCachedAllQuestDetails call.
    /// </summary>
    private List<QuestDetail> _allQuestDetailsCache;
    /// <summary>
    /// Becomes true only when the load returned a non-null list, so a null result is retried on the
    /// next call.
    /// </summary>
    private bool _questDetailsCacheReady;

    /// <summary>
    /// On first access with nothing stored, builds a new GameObject with this component.
    /// AddComponent runs Awake and OnEnable at once on an active object, so event registration and
    /// the timeout coroutine start at that moment.
    /// </summary>
    public static QuestManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("QuestManager");
                _instance = go.AddComponent<QuestManager>();
            }
            return _instance;
        }
    }

    private void Awake()
    {
        _guideManager = new GuideManager();
    }

    /// <summary>
    /// Character ids in this list ignore their config unlock level in CheckAndAddClassUnlockQuests
    /// and need training level 3 or more instead. ReValidateClassUnlockQuests does not consult the
    /// list.
    /// </summary>
    private readonly List<int> SpecialCaseChar = new List<int>()
        {
            104,
            105,
        }; 

    /// <summary>
    /// Every registration here has a matching removal in OnDisable with the same event type and the
    /// same handler. The timeout loop starts last.
    /// </summary>
    void OnEnable()
    {
        EventManager.Instance.RegisterEvent<int>(EventType.CompleteQuest, CompleteQuest);
        EventManager.Instance.RegisterEvent<(int, bool)>(EventType.QuestToggleMark, ToggleMarkQuest);
        EventManager.Instance.RegisterEvent(EventType.OnNewDay, OnNewDay);
        EventManager.Instance.RegisterEvent<(BuildingType, int)>(EventType.UpgradeBuildingLevel, OnTrainingLevelUpdated);

        //填写监听GuideView
        EventManager.Instance.RegisterEvent(EventType.ReturnToMainScreen, HideGuide);
        EventManager.Instance.RegisterEvent<int>(EventType.ShowGuide, ShowGuide);

        EventManager.Instance.RegisterEvent(EventType.OnStartGameComplete, OnStartGameComplete);

        // Each delegate forwards to OnGlobalEventTriggered with its own event type, because the
        // payload dictionary alone does not say which event fired.
        EventManager.Instance.RegisterEvent<Dictionary<string, object>>(EventType.OnEnterStage, GlobalEventHandler(EventType.OnEnterStage));
        EventManager.Instance.RegisterEvent<Dictionary<string, object>>(EventType.OnStageCompleted, GlobalEventHandler(EventType.OnStageCompleted));
        EventManager.Instance.RegisterEvent<Dictionary<string, object>>(EventType.OnForgeEquipment, GlobalEventHandler(EventType.OnForgeEquipment));
        EventManager.Instance.RegisterEvent<Dictionary<string, object>>(EventType.OnDismantleEquipment, GlobalEventHandler(EventType.OnDismantleEquipment));
        EventManager.Instance.RegisterEvent<Dictionary<string, object>>(EventType.OnEnchantEquipment, GlobalEventHandler(EventType.OnEnchantEquipment));
        EventManager.Instance.RegisterEvent<Dictionary<string, object>>(EventType.OnSellEquipment, GlobalEventHandler(EventType.OnSellEquipment));
        EventManager.Instance.RegisterEvent<Dictionary<string, object>>(EventType.OnShopPurchase, GlobalEventHandler(EventType.OnShopPurchase));
        EventManager.Instance.RegisterEvent<Dictionary<string, object>>(EventType.OnCharLevelUp, GlobalEventHandler(EventType.OnCharLevelUp));
        EventManager.Instance.RegisterEvent<Dictionary<string, object>>(EventType.OnCharJobChange, GlobalEventHandler(EventType.OnCharJobChange));
        EventManager.Instance.RegisterEvent<Dictionary<string, object>>(EventType.OnRecruitAdventurer, GlobalEventHandler(EventType.OnRecruitAdventurer));
        EventManager.Instance.RegisterEvent<Dictionary<string, object>>(EventType.GainGold, GlobalEventHandler(EventType.GainGold));
        EventManager.Instance.RegisterEvent<Dictionary<string, object>>(EventType.UseGold, GlobalEventHandler(EventType.UseGold));
        EventManager.Instance.RegisterEvent<Dictionary<string, object>>(EventType.UseExperience, GlobalEventHandler(EventType.UseExperience));
        EventManager.Instance.RegisterEvent<Dictionary<string, object>>(EventType.OnExploreTickReward, GlobalEventHandler(EventType.OnExploreTickReward));
        EventManager.Instance.RegisterEvent<Dictionary<string, object>>(EventType.OnBoardItem, GlobalEventHandler(EventType.OnBoardItem));

        // 启动检查任务列表的协程
        StartCheckCoroutine();
    }
    /// <summary>
    /// Mirrors OnEnable. StopCheckCoroutine clears the coroutine field, so enabling the component
    /// again starts a fresh loop.
    /// </summary>
    void OnDisable()
    {
        EventManager.Instance.RemoveEvent<int>(EventType.CompleteQuest, CompleteQuest);
        EventManager.Instance.RemoveEvent<(int, bool)>(EventType.QuestToggleMark, ToggleMarkQuest);
        EventManager.Instance.RemoveEvent(EventType.OnNewDay, OnNewDay);
        EventManager.Instance.RemoveEvent<(BuildingType, int)>(EventType.UpgradeBuildingLevel, OnTrainingLevelUpdated);

        EventManager.Instance.RemoveEvent(EventType.ReturnToMainScreen, HideGuide);
        EventManager.Instance.RemoveEvent<int>(EventType.ShowGuide, ShowGuide);

        EventManager.Instance.RemoveEvent(EventType.OnStartGameComplete, OnStartGameComplete);

        EventManager.Instance.RemoveEvent<Dictionary<string, object>>(EventType.OnEnterStage, GlobalEventHandler(EventType.OnEnterStage));
        EventManager.Instance.RemoveEvent<Dictionary<string, object>>(EventType.OnStageCompleted, GlobalEventHandler(EventType.OnStageCompleted));
        EventManager.Instance.RemoveEvent<Dictionary<string, object>>(EventType.OnForgeEquipment, GlobalEventHandler(EventType.OnForgeEquipment));
        EventManager.Instance.RemoveEvent<Dictionary<string, object>>(EventType.OnDismantleEquipment, GlobalEventHandler(EventType.OnDismantleEquipment));
        EventManager.Instance.RemoveEvent<Dictionary<string, object>>(EventType.OnEnchantEquipment, GlobalEventHandler(EventType.OnEnchantEquipment));
        EventManager.Instance.RemoveEvent<Dictionary<string, object>>(EventType.OnSellEquipment, GlobalEventHandler(EventType.OnSellEquipment));
        EventManager.Instance.RemoveEvent<Dictionary<string, object>>(EventType.OnShopPurchase, GlobalEventHandler(EventType.OnShopPurchase));
        EventManager.Instance.RemoveEvent<Dictionary<string, object>>(EventType.OnCharLevelUp, GlobalEventHandler(EventType.OnCharLevelUp));
        EventManager.Instance.RemoveEvent<Dictionary<string, object>>(EventType.OnCharJobChange, GlobalEventHandler(EventType.OnCharJobChange));
        EventManager.Instance.RemoveEvent<Dictionary<string, object>>(EventType.OnRecruitAdventurer, GlobalEventHandler(EventType.OnRecruitAdventurer));
        EventManager.Instance.RemoveEvent<Dictionary<string, object>>(EventType.GainGold, GlobalEventHandler(EventType.GainGold));
        EventManager.Instance.RemoveEvent<Dictionary<string, object>>(EventType.UseGold, GlobalEventHandler(EventType.UseGold));
        EventManager.Instance.RemoveEvent<Dictionary<string, object>>(EventType.UseExperience, GlobalEventHandler(EventType.UseExperience));
        EventManager.Instance.RemoveEvent<Dictionary<string, object>>(EventType.OnExploreTickReward, GlobalEventHandler(EventType.OnExploreTickReward));
        EventManager.Instance.RemoveEvent<Dictionary<string, object>>(EventType.OnBoardItem, GlobalEventHandler(EventType.OnBoardItem));

        // 停止检查协程
        StopCheckCoroutine();
    }

    /// <summary>
    /// Returns a new list, so callers may add to it or remove from it without touching _questDict.
    /// The QuestObject instances inside are the live ones.
    /// </summary>
    public List<QuestObject> GetAllQuests()
    {
        return new List<QuestObject>(_questDict.Values);
    }

    /// <summary>
    /// 是否有任意一条已接任务已达成（用于 Boss 标签上的提示点）
    /// </summary>
    public bool HasCompletableQuest()
    {
        // Returns false when no quests are active.
        return _questDict.Values.Any(quest => quest != null && quest.GetCompleteness());
    }

    /// <summary>
    /// Returns null for an id that is not currently active, including completed and expired quests.
    /// </summary>
    public QuestObject GetQuestById(int id)
    {
        if (_questDict.TryGetValue(id, out var quest))
        {
            return quest;
        } return null;
    }

    void Update()
    {
        // 不再需要每帧检查协程，改用独立的协程
    }

    /// <summary>
    /// Public entry point; always fires the refresh events and discards the success flag.
    /// </summary>
    public void AddQuest(int questId)
    {
        AddQuestInternal(questId, true);
    }

    /// <summary>
    /// Returns false without side effects in three cases: the id is already active, the config has
    /// no detail for it, or the title check fails. It does not check prerequisites or completion
    /// state; the callers that reach it through CanAcceptQuest have already done that.
    /// </summary>
    private bool AddQuestInternal(int questId, bool fireEvents)
    {
        if (_questDict.ContainsKey(questId)) return false;

        QuestDetail questDetail = LubanManager.Instance.GetQuestDetail(questId);
        if (questDetail == null) return false;

        // Random quests need an exact title match and other quests need a minimum. For example,
        // with TitleLv 2 a random quest is accepted only at title 2, while a normal quest is
        // accepted at title 2, 3 or higher.
        if (questDetail.QuestType == RandomQuestType
            ? PlayerDataManager.Instance.TitleLevel != questDetail.TitleLv
            : PlayerDataManager.Instance.TitleLevel < questDetail.TitleLv) return false;

        // Runs before the quest is stored, so the guide is checked for every quest that passes the
        // gates, including random ones.
        _guideManager.CheckHasGuide(questId);
        // 检查是否需要激活暂停对话模式
        if (questId == 30000)
        {
            PauseDialogManager.Instance.CheckPauseDialogQuest(questId);
        }

        // 创建任务步骤列表
        List<TaskInstance> tasks = new List<TaskInstance>();
        foreach (var condition in questDetail.Condtion)
        {
            // The factory may return null for a condition; that condition is skipped, so a quest
            // can end up with fewer tasks than its config lists.
            var task = TaskInstanceFactory.Instance.Create(condition.Index, condition.Param);
            if (task != null) tasks.Add(task);
        }

        // 创建任务对象
        var questObject = new QuestObject
        {
            Type = questDetail.QuestType,
            QuestId = questId,
            Tasks = tasks,
            Callbacks = new List<Action<object>>(),
            RemainTime = questDetail.LimitTime > 0
                       ? DateTime.Now.Add(TimeSpan.FromMinutes(10 * questDetail.LimitTime))
                       : DateTime.MaxValue
        };

        // RemainTime above is LimitTime × 10 minutes from now: LimitTime 3 gives an expiry 30
        // minutes ahead. A LimitTime of 0 or less gives DateTime.MaxValue, which
        // CheckTimeoutQuests treats as never expiring.
        _questDict[questId] = questObject;

        // 将任务注册到映射表
        RegisterTaskQuestMap(questObject);

        // 将每个任务注册到对应的事件类型
        foreach (var task in tasks)
        {
            // Tasks whose type maps to EventType.None stay in the quest but are never updated by
            // OnGlobalEventTriggered.
            AddTaskToEventMap(task);
        }

        // GenerateDailyRandomQuests passes false so a batch of random quests raises a single pair
        // of events at the end.
        if (fireEvents)
        {
            // 触发任务添加事件（通知可能的额外完成条件）
            EventManager.Instance.InvokeEvent(EventType.RefreshQuest);
            EventManager.Instance.InvokeEvent(EventType.AddQuest);
        }
        return true;
    }

    /// <summary>
    /// 强制接取指定 ID 的任务（不检查称号与前置条件），供测试用
    /// </summary>
    public void ForceAddQuest(int questId)
    {
        // Builds the quest the same way as AddQuestInternal but skips the title check, the guide
        // check and the pause-dialog check for quest 30000. An id that is already active is still
        // ignored.
        if (_questDict.ContainsKey(questId)) return;

        QuestDetail questDetail = LubanManager.Instance.GetQuestDetail(questId);
        if (questDetail == null) return;

        List<TaskInstance> tasks = new List<TaskInstance>();
        foreach (var condition in questDetail.Condtion)
        {
            var task = TaskInstanceFactory.Instance.Create(condition.Index, condition.Param);
            if (task != null) tasks.Add(task);
        }

        var questObject = new QuestObject
        {
            Type = questDetail.QuestType,
            QuestId = questId,
            Tasks = tasks,
            Callbacks = new List<Action<object>>(),
            RemainTime = questDetail.LimitTime > 0
                       ? DateTime.Now.Add(TimeSpan.FromMinutes(10 * questDetail.LimitTime))
                       : DateTime.MaxValue
        };

        _questDict[questId] = questObject;
        RegisterTaskQuestMap(questObject);
        foreach (var task in tasks)
        {
            AddTaskToEventMap(task);
        }

        EventManager.Instance.InvokeEvent(EventType.RefreshQuest);
        EventManager.Instance.InvokeEvent(EventType.AddQuest);
    }

    /// <summary>
    /// 将任务添加到事件映射表
    /// </summary>
    private void AddTaskToEventMap(TaskInstance task)
    {
        // The mapping here must be the same one RemoveTaskFromEventMap uses, or a task would be
        // removed from the wrong list.
        EventType eventType = GetEventTypeByConditionType((TaskType)task.TaskIndex);
        if (eventType == EventType.None) return;

        if (!_eventTaskMap.ContainsKey(eventType))
        {
            _eventTaskMap[eventType] = new List<TaskInstance>();
        }

        // Stops a task from being listed twice, which would make one event advance it twice. The
        // Contains check is a linear scan of that event's list.
        if (!_eventTaskMap[eventType].Contains(task))
        {
            _eventTaskMap[eventType].Add(task);
        }
    }

    /// <summary>
    /// 注册任务到 quest 的反向映射（用于任务更新后检查 quest 完成状态）
    /// </summary>
    private void RegisterTaskQuestMap(QuestObject quest)
    {
        if (quest == null || quest.Tasks == null) return;
        foreach (var task in quest.Tasks)
        {
            // Uses the indexer, so registering a quest twice overwrites the entry instead of
            // throwing.
            _taskQuestMap[task] = quest.QuestId;
        }
    }

    /// <summary>
    /// 任务更新后检查所属 quest 的完成状态并通知 UI
    /// </summary>
    private void TryUpdateQuestCompletion(TaskInstance task)
    {
        // Fires RefreshQuest only when the whole quest is complete. OnGlobalEventTriggered may
        // fire RefreshQuest again for the same event once its loop ends.
        if (task == null) return;
        if (!_taskQuestMap.TryGetValue(task, out int questId)) return;
        if (!_questDict.TryGetValue(questId, out QuestObject quest)) return;
        if (!quest.GetCompleteness()) return;
        EventManager.Instance.InvokeEvent(EventType.RefreshQuest);
    }


    // One handler per event type, so OnDisable removes the very delegate OnEnable registered.
    private readonly Dictionary<EventType, EventManager.EventDelegate<Dictionary<string, object>>> _globalEventHandlers = new Dictionary<EventType, EventManager.EventDelegate<Dictionary<string, object>>>();

    /// <summary>
    /// Creates the forwarding lambda on the first request for an event type and returns the cached
    /// one afterwards.
    /// </summary>
    private EventManager.EventDelegate<Dictionary<string, object>> GlobalEventHandler(EventType eventType)
    {
        if (!_globalEventHandlers.TryGetValue(eventType, out var handler))
        {
            // The lambda captures this call's eventType, so each cached delegate knows its own
            // event.
            handler = (param) => OnGlobalEventTriggered(eventType, param);
            _globalEventHandlers[eventType] = handler;
        }
        return handler;
    }

    /// <summary>
    /// Runs on every registered global event. Normal tasks listening for the event are advanced
    /// first, then class-unlock tasks. RefreshQuest is raised at most once at the end, based on
    /// whether any normal task changed its completed state.
    /// </summary>
    private void OnGlobalEventTriggered(EventType eventType, Dictionary<String, object> param)
    {
        if (eventType == EventType.None) return;

        bool questPanelRefreshNeeded = false;

        if (_eventTaskMap.ContainsKey(eventType))
        {
            // 遍历处理所有监听该事件的任务
            List<TaskInstance> completedTasks = new List<TaskInstance>();
            foreach (var task in _eventTaskMap[eventType].ToList()) // ToList避免遍历时修改集合
            {
                // Reading the state before the update lets a change in either direction be
                // detected.
                bool wasCompleted = task.IsCompleted;
                task.UpdateProgress(param);

                // 只要完成状态改变就刷新 UI（正向完成 / 探索重置 reset:true 均会触发）
                if (task.IsCompleted != wasCompleted) questPanelRefreshNeeded = true;

                // 如果任务完成，加入待移除列表
                if (task.IsCompleted)
                {
                    // 检查所属 quest 是否完成，完成则刷新 UI
                    TryUpdateQuestCompletion(task);
                    // A completed task stays in its quest's Tasks list, so GetCompleteness still
                    // counts it, but it is taken out of the event map and gets no further events.
                    completedTasks.Add(task);
                }
            }

            // 移除已完成的任务（减少后续处理开销）
            foreach (var completedTask in completedTasks)
            {
                // Done after the loop because the loop iterates a copy of the list, not the list
                // itself.
                RemoveTaskFromEventMap(completedTask);
            }
        }

        // 处理职业解锁任务的事件（独立于普通任务）
        TryUpdateClassUnlockQuestProgress(eventType, param);

        // 只有任务状态实际改变才刷新 UI，避免高频事件（如每击杀）导致排序抖动
        if (questPanelRefreshNeeded)
        {
            EventManager.Instance.InvokeEvent(EventType.RefreshQuest);
        }
    }

    /// <summary>
    /// 从事件映射表中移除单个任务（完成后调用）
    /// </summary>
    private void RemoveTaskFromEventMap(TaskInstance task)
    {
        // The event type is derived from TaskIndex again rather than stored, so a task whose type
        // maps to None, or whose list is already gone, is a no-op.
        EventType eventType = GetEventTypeByConditionType((TaskType)task.TaskIndex);
        if (eventType == EventType.None || !_eventTaskMap.ContainsKey(eventType)) return;

        _eventTaskMap[eventType].Remove(task);

        // 清理空的事件条目
        if (_eventTaskMap[eventType].Count == 0)
        {
            // Removing the empty list lets the ContainsKey check in OnGlobalEventTriggered skip
            // that event entirely.
            _eventTaskMap.Remove(eventType);
        }
    }

    /// <summary>
    /// Handler for the CompleteQuest event. Unknown ids are ignored and incomplete quests only log
    /// an error. Completion is recorded before HandleQuestPrereq so quests that list this one as a
    /// prerequisite become acceptable in the same call.
    /// </summary>
    private void CompleteQuest(int questId)
    {
        if (!_questDict.ContainsKey(questId)) return;

        if (!_questDict[questId].GetCompleteness())
        {
            Debug.LogError($"Quest {questId} has not completed yet, cannot finish");
            return;
        }

        // The type is read now because the quest object leaves the dictionary below, and it is
        // needed both for the persistence check and for ShowFirstAvailableQuest.
        int completedQuestType = _questDict[questId].Type;

        // 从事件映射中移除该任务的所有子任务
        foreach (var task in _questDict[questId].Tasks)
        {
            RemoveTaskFromEventMap(task);
        }

        // Must run before _questDict.Remove: UnMarkQuest writes IsMarked through the dictionary
        // indexer, which throws for a missing key.
        UnMarkQuest(questId);
        _questDict[questId].Tasks.Clear();
        _questDict.Remove(questId);

        if (completedQuestType != RandomQuestType)
        {
            // 随机任务不写入持久完成状态，避免日后因存档残留无法再次随机到
            PlayerDataManager.Instance.PlayerData.QuestCompleteState[questId] = true;
            PlayerDataManager.Instance.PlayerData.QuestCompleteTime[questId] = DateTime.Now;
        }

        // Reads the rewards from config by id, not from the removed quest object.
        HandleQuestReward(questId);

        // Two specific quest ids also unlock achievements.
        if (questId == 10005) SteamManager.UnlockAchievement("ARH_START");
        else if (questId == 10117) SteamManager.UnlockAchievement("ARH_TOWN_BUILDER");

        // 检查是否有新的任务可以接取（在完成当前任务后）
        HandleQuestPrereq();

        // 刷新任务UI
        EventManager.Instance.InvokeEvent(EventType.RefreshQuest);
        // ShowReward carries the completed quest id.
        EventManager.Instance.InvokeEvent(EventType.ShowReward, questId);

        // 自动跳转到第一个可用任务
        ShowFirstAvailableQuest(completedQuestType);
    }

    /// <summary>
    /// 强制完成任务（用于UI测试）
    /// </summary>
    public void ForceCompleteQuest(int questId)
    {
        // Follows the same steps as CompleteQuest but skips the completeness check and the
        // achievement unlocks. A missing id logs a warning instead of failing silently.
        if (!_questDict.ContainsKey(questId))
        {
            Debug.LogWarning($"Quest {questId} does not exist, cannot force complete");
            return;
        }

        int completedQuestType = _questDict[questId].Type;

        // 从事件映射中移除该任务的所有子任务
        QuestObject questObject = _questDict[questId];
        foreach (var task in questObject.Tasks)
        {
            RemoveTaskFromEventMap(task);
        }

        UnMarkQuest(questId);
        questObject.Tasks.Clear();
        _questDict.Remove(questId);

        if (completedQuestType != RandomQuestType)
        {
            // 随机任务不写入持久完成状态，避免日后因存档残留无法再次随机到
            PlayerDataManager.Instance.PlayerData.QuestCompleteState[questId] = true;
            PlayerDataManager.Instance.PlayerData.QuestCompleteTime[questId] = DateTime.Now;
        }

        HandleQuestReward(questId);

        // 检查是否有新的任务可以接取（在完成当前任务后）
        HandleQuestPrereq();

        // 刷新任务UI
        EventManager.Instance.InvokeEvent(EventType.RefreshQuest);
        EventManager.Instance.InvokeEvent(EventType.ShowReward, questId);

        // 自动跳转到第一个可用任务
        ShowFirstAvailableQuest(completedQuestType);

        Debug.Log($"Force completed quest {questId} for testing purposes");
    }

    /// <summary>
    /// 显示第一个可用的任务
    /// </summary>
    private void ShowFirstAvailableQuest(int completedQuestType)
    {

        // 获取QuestTab并调用选择第一个任务的方法
        var questTab = UIManager.Instance.GetTab(TabType.Quest) as QuestTab;
        // GetTab returns null, or a tab that is not a QuestTab, when the quest tab is unavailable;
        // in that case no selection happens.
        if (questTab != null)
        {
            questTab.SelectBestQuestAfterComplete(completedQuestType);
        }
    }
    /// <summary>
    /// A reward index of 100 grants an item; any other index is treated as equipment. The config
    /// stores rarity one lower than the value passed on, so Rare 0 becomes rarity 1 and Rare 2
    /// becomes rarity 3.
    /// </summary>
    private void HandleQuestReward(int questId)
    {
        var quest = LubanManager.Instance.GetQuestDetail(questId);
        foreach (var reward in quest.Reward)
        {
            if (reward.Index == 100)
            {
                // 增加物品
                float amount = reward.Param["Amount"];
                // Param values come out as float; the item amount is kept as a float here, while
                // title rewards cast it to int.
                ItemManager.Instance.AddItem((int)reward.Param["Index"], amount, true);
            }
            else
            {
                var param = reward.Param;
                int equipIndex = (int)param["Index"];
                var equipStat = EquipmentStat.GetFactoryStatWithLevelRareBonus(equipIndex, (int)param["Level"], (int)param["Rare"] + 1);
                var equip = new EquipmentObject(equipIndex, (int)param["Level"], (int)param["Rare"] + 1, equipStat, 0, 0);
                ItemManager.Instance.AddEquipment(equip, true);
            }
        }
    }

    /// <summary>
    /// Public wrapper so other systems can trigger prerequisite auto-accept, for example after
    /// loading.
    /// </summary>
    public void CheckQuestPrereq()
    {
        HandleQuestPrereq();
    }

    /// <summary>
    /// Public wrapper around ReValidateQuests.
    /// </summary>
    public void CheckQuestRevalidate()
    {
        ReValidateQuests();

    }

    /// <summary>
    /// 校验所有验证，包括当期任务条件
    /// </summary>
    private void ReValidateQuests()
    {
        // Runs in three passes. The first removes quests whose config is gone, the second
        // reconciles each remaining task with its current condition, and the third accepts any
        // eligible non-random quest. One RefreshQuest is raised at the end if anything changed;
        // the removals and additions also raise their own events.
        bool questPanelRefreshNeeded = false;

        // 1. 收集已不存在于配置表的任务ID
        var questsToRemove = new List<int>();
        // Ids are collected first because calling RemoveQuestInternal while enumerating _questDict
        // would modify the dictionary mid-loop.
        foreach (var (questId, questObject) in _questDict)
        {
            if (LubanManager.Instance.GetQuestDetail(questId) == null)
            {
                questsToRemove.Add(questId);
            }
        }
        foreach (int questId in questsToRemove)
        {
            if (_questDict.ContainsKey(questId)) questPanelRefreshNeeded = true;
            RemoveQuestInternal(questId);
        }

        // 2. 遍历剩余任务，处理条件变更和任务删除
        foreach (var (questId, questObject) in _questDict)
        {
            var quest = LubanManager.Instance.GetQuestDetail(questId);
            if (quest == null) continue;

            // Walks backwards so that RemoveAt(i) does not shift entries that have not been
            // visited yet.
            for (int i = questObject.Tasks.Count - 1; i >= 0; i--)
            {
                var task = questObject.Tasks[i];
                // A saved task is matched to a condition by task type only, taking the first
                // condition of that type.
                var taskDetail = quest.Condtion.FirstOrDefault(c => c.Index == task.TaskIndex);

                if (taskDetail == null)
                {
                    // 任务已从配置中移除，直接丢弃任务
                    RemoveTaskFromEventMap(task);
                    // Removing the task from both maps means no stale reference keeps getting
                    // events or points back to this quest.
                    _taskQuestMap.Remove(task);
                    questObject.Tasks.RemoveAt(i);
                    questPanelRefreshNeeded = true;
                }
                else if (!task.MatchConfig(taskDetail.Param))
                {
                    // 参数形状与当前配置不一致：task 由旧表构造，执行时会因参数缺失走默认分支，
                    // 导致“任务已达成却永远不会被触发”。按新表重新构造 task 并重新接入监听，
                    // 旧进度丢弃（已知取舍：OverallCount 类任务重接后计数归零）。
                    Debug.LogWarning($"[QuestManager] 普通任务 questId={questId} taskTypeId={task.TaskIndex} " +
                                     $"的参数与当前表不一致，task 已按新表重接，旧进度丢弃。");
                    RemoveTaskFromEventMap(task);
                    _taskQuestMap.Remove(task);
                    // The rebuilt task takes the old one's index, so task order is preserved, and
                    // it is registered in both maps under the new reference.
                    var rebuilt = TaskInstanceFactory.Instance.Create(task.TaskIndex, taskDetail.Param);
                    if (rebuilt != null)
                    {
                        questObject.Tasks[i] = rebuilt;
                        _taskQuestMap[rebuilt] = questId;
                        AddTaskToEventMap(rebuilt);
                    }
                    else
                    {
                        // 新表里该 TaskType 已无法构造，丢弃 task，quest 可能永远无法达成
                        questObject.Tasks.RemoveAt(i);
                    }
                    questPanelRefreshNeeded = true;
                }
            }
        }

        // Third pass. Each AddQuest raises RefreshQuest and AddQuest itself, in addition to the
        // final refresh below.
        var allQuestDetails = GetCachedAllQuestDetails();
        if (allQuestDetails != null)
        {
            foreach (var quest in allQuestDetails)
            {
                if (quest != null && quest.QuestType != RandomQuestType && CanAcceptQuest(quest))
                {
                    //直接加入任务
                    AddQuest(quest.Id);
                    questPanelRefreshNeeded = true;
                }
            }
        }

        if (questPanelRefreshNeeded)
        {
            EventManager.Instance.InvokeEvent(EventType.RefreshQuest);
        }
    }

    /// <summary>
    /// 处理任务前置条件
    /// </summary>
    private void HandleQuestPrereq()
    {
        // Scans the whole config list on every call and accepts each non-random quest that
        // CanAcceptQuest allows. Prerequisites are read from persistent completion state, so a
        // quest that only becomes eligible through another quest accepted in this pass waits until
        // that one is completed.
        var allQuestDetails = GetCachedAllQuestDetails();
        if (allQuestDetails == null)
        {
            return;
        }

        foreach (var quest in allQuestDetails)
        {
            if (quest.QuestType != RandomQuestType && CanAcceptQuest(quest))
            {
                AddQuest(quest.Id);
            }
        }
    }

    /// <summary>
    /// 判断是否可以接取指定 ID 的任务（已存在/称号不足/已完成/前置未完成则返回 false）
    /// </summary>
    private bool CanAcceptQuest(QuestDetail detail)
    {
        // The checks run in order: not null, not already active, title gate, not already completed
        // (non-random quests only), then every prerequisite completed. For example, a normal quest
        // with TitleLv 3 and Prereq [A] passes at title 4 once A is completed and the quest itself
        // is not. An empty Prereq list adds no condition.
        if (detail == null) return false;
        if (_questDict.ContainsKey(detail.Id)) return false;
        if (detail.QuestType == RandomQuestType
            ? PlayerDataManager.Instance.TitleLevel != detail.TitleLv
            : PlayerDataManager.Instance.TitleLevel < detail.TitleLv) return false;
        if (detail.QuestType != RandomQuestType && PlayerDataManager.Instance.GetQuestCompleteState(detail.Id)) return false;
        foreach (var prereqQuestId in detail.Prereq)
        {
            if (!CheckPrereqCondition(prereqQuestId)) return false;
        }
        return true;
    }

    /// <summary>
    /// 检查前置任务条件是否满足
    /// </summary>
    private bool CheckPrereqCondition(int prereqQuestId)
    {
        // Reads only the persistent completion flag. Random quests never set that flag on
        // completion, so they count as done only if something else has set it.
        return PlayerDataManager.Instance.GetQuestCompleteState(prereqQuestId);
    }

    /// <summary>
    /// 根据条件类型获取对应的事件类型
    /// </summary>
    /// <param name="conditionTypeId">条件类型ID</param>
    /// <returns>对应的事件类型</returns>
    private EventType GetEventTypeByConditionType(TaskType conditionTypeId)
    {
        // EventType.None means the task is not advanced by any global event handled here. Several
        // task types share one event; every forge-related type, for instance, maps to
        // OnForgeEquipment, so one forge event passes the same payload to all of those tasks.
        return conditionTypeId switch
        {
            TaskType.PassStage => EventType.None,
            TaskType.CompleteBoss => EventType.None,
            TaskType.CumulativeHellStage => EventType.None,
            TaskType.FarmStage => EventType.OnStageCompleted,
            TaskType.EnterStage => EventType.None,
            TaskType.StageFollowerMeet => EventType.None,
            TaskType.ForgeEquipment => EventType.OnForgeEquipment,
            TaskType.DismantleEquipment => EventType.OnDismantleEquipment,
            TaskType.AutoSellEquipment => EventType.OnSellEquipment,
            TaskType.CraftEquipmentRare => EventType.OnForgeEquipment,
            TaskType.CraftLegendaryEquipment => EventType.OnForgeEquipment,
            TaskType.AddEnchantedEquipment => EventType.OnEnchantEquipment,
            TaskType.ReEnchantEquipment => EventType.OnEnchantEquipment,
            TaskType.HasWantedEquipment => EventType.None,
            TaskType.CraftEquipmentWithStat => EventType.OnForgeEquipment,
            TaskType.CraftEquipmentWithRareAndType => EventType.OnForgeEquipment,
            TaskType.EnchantEquipmentWithStat => EventType.OnEnchantEquipment,
            TaskType.CraftEquipmentWithStatAndType => EventType.OnForgeEquipment,
            TaskType.CraftEquipmentWithEquipType => EventType.OnForgeEquipment,
            TaskType.SellEquipment => EventType.OnSellEquipment,
            TaskType.ShopPurchaseByType => EventType.OnShopPurchase,
            TaskType.ShopPurchase => EventType.OnShopPurchase,
            TaskType.BoardItem => EventType.OnBoardItem,
            TaskType.BoardItemByType => EventType.OnBoardItem,
            TaskType.ReachLevel => EventType.None,
            TaskType.JobChange => EventType.OnCharJobChange,
            TaskType.JobRankChange => EventType.OnCharJobChange,
            TaskType.FullGearHigherLevel => EventType.None,
            TaskType.FighterEquipEquipment => EventType.None,
            TaskType.RecruitAdventurer => EventType.OnRecruitAdventurer,
            TaskType.CumRecruitCharacter => EventType.None,
            TaskType.RecruitRoleAdventurer => EventType.OnRecruitAdventurer,
            TaskType.RecruitAdventurerWithRank => EventType.OnRecruitAdventurer,
            TaskType.CumRecruitRoleAdventurer => EventType.None,
            TaskType.DefeatEnemy => EventType.OnStageCompleted,
            TaskType.CumPlayerSkill => EventType.None,
            TaskType.FighterUseSkill => EventType.OnStageCompleted,
            TaskType.FighterAssistKill => EventType.OnStageCompleted,
            TaskType.DefeatMainClassEnemy => EventType.OnStageCompleted,
            TaskType.DefeatClassSummon => EventType.OnStageCompleted,
            TaskType.BuildStructure => EventType.None,
            TaskType.UpgradeStructure => EventType.None,
            TaskType.GainGold => EventType.GainGold,
            TaskType.UseGold => EventType.UseGold,
            TaskType.HasFollower => EventType.None,
            TaskType.ExploreStageWithDuration => EventType.OnExploreTickReward,
            TaskType.CreateTeam => EventType.None,
            TaskType.OwnHighLevelTeams => EventType.None,
            TaskType.HasFighterInTeam => EventType.None,
            TaskType.RandDefeatEnemy => EventType.OnStageCompleted,
            TaskType.RandForgeEquipmentType => EventType.OnForgeEquipment,
            TaskType.RandShopPurchaseByType => EventType.OnShopPurchase,
            TaskType.RandFarmStage => EventType.OnStageCompleted,
            TaskType.RandUseGold => EventType.UseGold,
            TaskType.RandUseExperience => EventType.UseExperience,
            TaskType.RandDefeatEnemyMainClass => EventType.OnStageCompleted,
            TaskType.TowerComplete => EventType.None,
            _ => EventType.None
        };
    }
    #region Persistence

    /// <summary>
    /// 获取任务存档数据
    /// </summary>
    /// <returns>任务存档数据列表</returns>
    public List<QuestSaveData> GetQuestSaveData()
    {
        // Normal quests and class-unlock quests go into one list. Class-unlock entries are told
        // apart by type 5 with the character id as QuestId, and each task is stored as its type id
        // plus its own JSON.
        List<QuestSaveData> saveDataList = new List<QuestSaveData>();

        foreach (var questObject in _questDict.Values)
        {
            var saveData = new QuestSaveData
            {
                QuestId = questObject.QuestId,
                QuestType = questObject.Type,
                RemainTime = questObject.RemainTime,
                IsMarked = questObject.IsMarked,
                TaskSaveDatas = questObject.Tasks.Select(t => new TaskSaveData
                {
                    TaskTypeId = t.TaskIndex,
                    Json = t.SerializeToJson()
                }).ToList()
            };
            saveDataList.Add(saveData);
        }

        // Class-unlock quests are always saved unmarked, since marking only applies to _questDict.
        foreach (var questObject in _classUnlockQuests.Values)
        {
            var saveData = new QuestSaveData
            {
                QuestId = questObject.QuestId,
                QuestType = questObject.Type,
                RemainTime = questObject.RemainTime,
                IsMarked = false,
                TaskSaveDatas = questObject.Tasks.Select(t => new TaskSaveData
                {
                    TaskTypeId = t.TaskIndex,
                    Json = t.SerializeToJson()
                }).ToList()
            };
            saveDataList.Add(saveData);
        }

        return saveDataList;
    }

    /// <summary>
    /// 从存档数据恢复任务
    /// </summary>
    /// <param name="saved">任务存档数据列表</param>
    public void SetQuestSaveData(List<QuestSaveData> saved)
    {
        // 先清空现有状态
        this._questDict.Clear();
        // The quest and task maps are emptied first so no task reference from the previous state
        // stays registered for events.
        this._eventTaskMap.Clear();
        this._taskQuestMap.Clear();
        this._classUnlockQuests.Clear();
        this._classUnlockTaskMap.Clear();

        foreach (var questData in saved)
        {
            QuestObject quest;
            List<TaskInstance> tasks = new List<TaskInstance>();

            // Type 5 entries restore class-unlock quests keyed by character id. They are skipped
            // if the class is already unlocked or the character has no unlock detail.
            if (questData.QuestType == 5)
            {
                if (PlayerDataManager.Instance.GetClassUnlockState(questData.QuestId)) continue;

                var unlockDetail = LubanManager.Instance.GetRecruitUnlockDetail(questData.QuestId);
                if (unlockDetail == null) continue;

                // Records which condition types came back from the save, so the loop below can
                // create any conditions the save lacks.
                HashSet<int> restoredTaskIndexes = new HashSet<int>();
                foreach (var ts in questData.TaskSaveDatas)
                {
                    var taskDetail = unlockDetail.Condtion.FirstOrDefault(c => c.Index == ts.TaskTypeId);
                    if (taskDetail == null)
                    {
                        Debug.LogWarning($"[QuestManager] 存档中职业解锁任务 character={questData.QuestId} 的 TaskTypeId={ts.TaskTypeId} " +
                                         $"在当前表里已不存在，丢弃该 task 的旧进度。");
                        continue;
                    }
                    // Each task is built from the current config params first and then given its
                    // saved JSON. If the loaded state no longer matches those params, a fresh task
                    // replaces it and the saved progress is lost.
                    var task = TaskInstanceFactory.Instance.Create(ts.TaskTypeId, taskDetail.Param);
                    if (task != null)
                    {
                        task.DeserializeFromJson(ts.Json);
                        if (!task.MatchConfig(taskDetail.Param))
                        {
                            Debug.LogWarning($"[QuestManager] 职业解锁任务 character={questData.QuestId} taskTypeId={ts.TaskTypeId} " +
                                             $"的参数与当前表不一致，task 已按新表重接，旧进度丢弃。");
                            task = TaskInstanceFactory.Instance.Create(ts.TaskTypeId, taskDetail.Param);
                            if (task == null)
                            {
                                continue;
                            }
                        }
                        tasks.Add(task);
                        restoredTaskIndexes.Add(ts.TaskTypeId);
                    }
                }

                // 旧存档可能缺少表里新增的 task：
                // 保证每条 condition 都能找到对应 task：缺失的就地 Create 并接入监听。
                foreach (var condition in unlockDetail.Condtion)
                {
                    // Conditions already restored are skipped, so every condition ends up with at
                    // most one new task here.
                    if (restoredTaskIndexes.Contains(condition.Index)) continue;
                    var freshTask = TaskInstanceFactory.Instance.Create(condition.Index, condition.Param);
                    if (freshTask != null)
                    {
                        tasks.Add(freshTask);
                        Debug.Log($"[QuestManager] 职业解锁任务 character={questData.QuestId} 补接新 task TaskTypeId={condition.Index}");
                    }
                }

                quest = new QuestObject
                {
                    Type = questData.QuestType,
                    QuestId = questData.QuestId,
                    Tasks = tasks,
                    Callbacks = new List<Action<object>>(),
                    RemainTime = questData.RemainTime
                };
                // Stored with the indexer, so a duplicate character id later in the save
                // overwrites the earlier entry.
                this._classUnlockQuests[questData.QuestId] = quest;
                RegisterClassUnlockTaskMap(quest);
                foreach (var task in tasks)
                {
                    AddTaskToClassUnlockEventMap(task);
                }
            }
            else
            {
                // A normal quest whose config has been removed is dropped, along with its saved
                // progress.
                var detail = LubanManager.Instance.GetQuestDetail(questData.QuestId);
                if (detail == null) continue;

                foreach (var ts in questData.TaskSaveDatas)
                {
                    var taskDetail = detail.Condtion.FirstOrDefault(c => c.Index == ts.TaskTypeId);
                    // Saved tasks whose type is no longer in the quest's conditions are dropped
                    // without a log, unlike the class-unlock path.
                    if (taskDetail != null)
                    {
                        var task = TaskInstanceFactory.Instance.Create(ts.TaskTypeId, taskDetail.Param);
                        if (task != null)
                        {
                            task.DeserializeFromJson(ts.Json);
                            if (!task.MatchConfig(taskDetail.Param))
                            {
                                Debug.LogWarning($"[QuestManager] 普通任务 questId={questData.QuestId} taskTypeId={ts.TaskTypeId} " +
                                                 $"的参数与当前表不一致，task 已按新表重接，旧进度丢弃。");
                                task = TaskInstanceFactory.Instance.Create(ts.TaskTypeId, taskDetail.Param);
                                if (task == null)
                                {
                                    continue;
                                }
                            }
                            tasks.Add(task);
                        }
                    }
                }

                quest = new QuestObject
                {
                    Type = questData.QuestType,
                    QuestId = questData.QuestId,
                    Tasks = tasks,
                    RemainTime = questData.RemainTime
                };
                this._questDict[quest.QuestId] = quest;

                // Marks are restored through MarkQuest so _markedQuestIds is refilled. With the
                // cap of three, saved order decides eviction: if four quests were saved marked,
                // the first one loses its mark.
                if (questData.IsMarked)
                {
                    quest.IsMarked = questData.IsMarked;
                    MarkQuest(quest.QuestId);
                }

                RegisterTaskQuestMap(quest);
                foreach (var task in tasks)
                {
                    AddTaskToEventMap(task);
                }

                // 对限时任务：如果已超时，则立即移除
                if (detail.LimitTime > 0 && questData.RemainTime != DateTime.MaxValue && DateTime.Now >= questData.RemainTime)
                {
                    // An expired timed quest is registered first and then removed, which clears
                    // its mark and map entries and raises the refresh events.
                    RemoveTimeoutQuest(quest.QuestId);
                }
            }
        }

        // Class-unlock quests are revalidated before normal quests, and a final RefreshQuest
        // follows both.
        ReValidateClassUnlockQuests();
        ReValidateQuests();
        EventManager.Instance.InvokeEvent(EventType.RefreshQuest);
    }
    #endregion

    #region 检查超时任务
    /// <summary>
    /// 启动检查任务列表的协程
    /// </summary>
    private void StartCheckCoroutine()
    {
        // The null guard stops a second loop from starting when OnEnable runs again without an
        // OnDisable in between.
        if (_checkCoroutine == null)
        {
            // 每X秒检查一次超时任务
            _checkCoroutine = StartCoroutine(CheckLoop());
        }
    }

    /// <summary>
    /// 停止检查任务列表的协程
    /// </summary>
    private void StopCheckCoroutine()
    {
        if (_checkCoroutine != null)
        {
            // The field is cleared so StartCheckCoroutine can start the loop again later.
            StopCoroutine(_checkCoroutine);
            _checkCoroutine = null;
        }
    }

    /// <summary>
    /// 检查超时任务的协程循环
    /// </summary>
    private IEnumerator CheckLoop()
    {
        // Checks once straight away, then every second. WaitForSecondsRealtime ignores
        // Time.timeScale, so expiry is still checked while the game is paused.
        while (true)
        {
            CheckTimeoutQuests();

            //1s查一次
            yield return new WaitForSecondsRealtime(1f);
        }
    }

    /// <summary>
    /// 响应 OnNewDay 事件：随机任务的“达成状态”跨不同日历身份复用，
    /// 跨天时必须清空上一身份残留的已达成标记；然后才尝试重新生成新一批随机任务。
    /// 顺序必须是 先清除 → 后生成，否则新生成的任务会被自己清掉。
    /// </summary>
    private void OnNewDay()
    {
        ClearStaleRandomQuestCompletion();
        GenerateDailyRandomQuests();
    }

    /// <summary>
    /// Builds the set of random quest ids from config, then resets any of them marked complete in
    /// persistent state and deletes their completion time. Nothing changes if the config is missing
    /// or has no random quests.
    /// </summary>
    private void ClearStaleRandomQuestCompletion()
    {
        var allQuestDetails = GetCachedAllQuestDetails();
        if (allQuestDetails == null) return;

        var randomQuestIds = new HashSet<int>();
        foreach (var quest in allQuestDetails)
        {
            if (quest != null && quest.QuestType == RandomQuestType)
            {
                randomQuestIds.Add(quest.Id);
            }
        }
        if (randomQuestIds.Count == 0) return;

        var state = PlayerDataManager.Instance.PlayerData.QuestCompleteState;
        // The loop runs over a copy of the keys so it can write to state while iterating.
        foreach (var id in new List<int>(state.Keys))
        {
            if (randomQuestIds.Contains(id) && state[id])
            {
                state[id] = false;
                PlayerDataManager.Instance.PlayerData.QuestCompleteTime.Remove(id);
            }
        }
    }

    // 训练设施升级时检查是否解锁职业任务
    private void OnTrainingLevelUpdated((BuildingType building, int newLevel) args)
    {
        // Building upgrades other than the training building are ignored.
        if (args.building != BuildingType.Training) return;
        CheckAndAddClassUnlockQuests(args.newLevel);
    }

    // 检查是否有因训练设施等级提升而应解锁的职业任务
    private void CheckAndAddClassUnlockQuests(int trainingLevel)
    {
        // Adds a class-unlock quest for each character that is eligible at the given training
        // level, is not yet unlocked and has no active unlock quest.
        var allUnlockDetails = LubanManager.Instance.GetAllRecruitUnlockDetail();
        if (allUnlockDetails == null) return;

        foreach (var item in allUnlockDetails)
        {
            if (item == null) continue;
            int charId = item.IdChar;
            var unlockDetail = LubanManager.Instance.GetRecruitUnlockDetail(charId);
            // Characters with no unlock conditions are skipped, because their quest would have no
            // tasks.
            if (unlockDetail == null || unlockDetail.Condtion.Count == 0) continue;

            // A listed character needs training level 3 whatever its config level says. For
            // example, with config level 5 and training level 3, a listed character passes while
            // an unlisted one is skipped.
            bool specialCase = SpecialCaseChar.Contains(charId);
            if (!specialCase && trainingLevel < unlockDetail.Level) continue;

            if (specialCase && trainingLevel < 3) continue;

            if (PlayerDataManager.Instance.GetClassUnlockState(charId)) continue;
            // GetClassUnlockQuestStatus returns an empty list for an absent character, so a
            // non-zero count means an active quest that still has tasks.
            if (GetClassUnlockQuestStatus(charId).Count > 0) continue;

            AddClassUnlockQuest(charId);
        }
    }

    // 启动时重新校验职业解锁任务
    private void ReValidateClassUnlockQuests()
    {
        // Runs on load. It first drops stored class-unlock quests that have the wrong type or no
        // tasks, then adds a quest for every locked character whose config level the training
        // building has reached. No special-case rule applies here.
        var allUnlockDetails = LubanManager.Instance.GetAllRecruitUnlockDetail();
        if (allUnlockDetails == null) return;

        var staleCharIds = new List<int>();
        // Stale ids are collected first and removed afterwards, so the dictionary is not modified
        // while it is enumerated.
        foreach (var kvp in _classUnlockQuests)
        {
            var quest = kvp.Value;
            if (quest.Type != 5
                || quest.Tasks == null
                || quest.Tasks.Count == 0)
            {
                staleCharIds.Add(kvp.Key);
            }
        }
        foreach (int charId in staleCharIds)
        {
            var quest = _classUnlockQuests[charId];
            if (quest != null)
            {
                foreach (var task in quest.Tasks)
                {
                    RemoveTaskFromClassUnlockEventMap(task);
                    _classUnlockTaskMap.Remove(task);
                }
                quest.Tasks.Clear();
            }
            _classUnlockQuests.Remove(charId);
        }

        foreach (var item in allUnlockDetails)
        {
            if (item == null) continue;
            int charId = item.IdChar;
            var unlockDetail = LubanManager.Instance.GetRecruitUnlockDetail(charId);
            if (unlockDetail == null || unlockDetail.Condtion.Count == 0) continue;
            if (PlayerDataManager.Instance.GetClassUnlockState(charId)) continue;
            if (_classUnlockQuests.ContainsKey(charId)) continue;

            // Uses the current training building level directly, so a character at exactly its
            // config level qualifies.
            if (PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Training) >= unlockDetail.Level)
            {
                AddClassUnlockQuest(charId);
            }
        }
    }

    /// <summary>
    /// Gathers every value ReValidateClassUnlockQuests uses to decide on a character, and logs them
    /// only when _diagClassUnlock is set.
    /// </summary>
    public void DebugLogClassUnlockState(int charId)
    {
        var allUnlock = LubanManager.Instance.GetAllRecruitUnlockDetail();
        bool inAllRecruit = allUnlock != null && allUnlock.Any(c => c != null && c.IdChar == charId);
        var recruitDetail = LubanManager.Instance.GetRecruitUnlockDetail(charId);
        // -1 marks a missing detail or missing condition list, so it cannot be mistaken for a real
        // count.
        int condCount = recruitDetail?.Condtion?.Count ?? -1;
        int recruitLevel = recruitDetail != null ? recruitDetail.Level : -1;
        bool unlocked = PlayerDataManager.Instance.GetClassUnlockState(charId);
        bool inDict = _classUnlockQuests.ContainsKey(charId);
        int trainingLevel = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Training);
        if (!_diagClassUnlock) return;
        // The final verdict tests the same skip conditions in ReValidateClassUnlockQuests order:
        // missing detail, no conditions, already unlocked, already stored, level too low;
        // otherwise the quest would be added.
        Debug.Log($"[QuestManager.Diagnose] charId={charId} " +
                  $"inAllRecruit={inAllRecruit} " +
                  $"recruitDetail={(recruitDetail == null ? "null" : "ok")} " +
                  $"condCount={condCount} " +
                  $"recruitLevel={recruitLevel} " +
                  $"unlocked={unlocked} " +
                  $"inDict={inDict} " +
                  $"trainingLevel={trainingLevel} " +
                  $"levelEnough={(recruitDetail != null && trainingLevel >= recruitLevel)} " +
                  $"wouldReValidateSkip=(" +
                  $"{(recruitDetail == null ? "recruitNull" : condCount == 0 ? "condEmpty" : unlocked ? "unlocked" : inDict ? "inDict" : (recruitDetail != null && trainingLevel < recruitLevel) ? "levelNotEnough" : "OK_AdD")})");
    }

    /// <summary>
    /// 生成磺骨堆当日随机任务
    /// </summary>
    private void GenerateDailyRandomQuests()
    {
        // The bonfire level selects the config row that sets both the cap on active random quests
        // and how many to roll each day.
        int boneFireLevel = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.BoneFire);
        var upgradeDetail = LubanManager.Instance.GetBuildingUpgradeDetail(boneFireLevel);
        if (upgradeDetail == null) return;

        int maxCount = upgradeDetail.BfRandQuestMax;
        int generateCount = upgradeDetail.BfRandQuestNum;
        if (maxCount <= 0 || generateCount <= 0) return;

        int currentRandomQuestCount = _questDict.Values.Count(q => q.Type == RandomQuestType);
        if (currentRandomQuestCount >= maxCount) return;

        // For example, with a cap of 5, a roll count of 3 and 4 random quests already active, one
        // slot is free and one quest is rolled.
        int availableSlots = maxCount - currentRandomQuestCount;
        int actualGenerateCount = Mathf.Min(generateCount, availableSlots);
        if (actualGenerateCount <= 0) return;

        var allQuestDetails = GetCachedAllQuestDetails();
        List<QuestDetail> candidateQuests = new List<QuestDetail>();

        if (allQuestDetails != null)
        {
            foreach (var quest in allQuestDetails)
            {
                if (quest.QuestType == RandomQuestType && CanAcceptQuest(quest))
                {
                    candidateQuests.Add(quest);
                }
            }
        }

        if (candidateQuests.Count == 0) return;
        // If fewer candidates pass CanAcceptQuest than there are slots, only the available
        // candidates are added.
        if (actualGenerateCount > candidateQuests.Count) actualGenerateCount = candidateQuests.Count;

        bool questPanelRefreshNeeded = false;
        for (int i = 0; i < actualGenerateCount; i++)
        {
            // Random.Range with int arguments excludes the upper bound, so idx is always a valid
            // index. Removing the pick afterwards draws without replacement.
            int idx = UnityEngine.Random.Range(0, candidateQuests.Count);
            var quest = candidateQuests[idx];
            candidateQuests.RemoveAt(idx);

            // Added silently; a single refresh follows the loop if at least one quest was added.
            bool addedQuest = AddQuestInternal(quest.Id, false);
            if (addedQuest) questPanelRefreshNeeded = true;
        }

        if (questPanelRefreshNeeded)
        {
            EventManager.Instance.InvokeEvent(EventType.RefreshQuest);
            EventManager.Instance.InvokeEvent(EventType.AddQuest);
        }
    }

    /// <summary>
    /// 检查并处理超时任务
    /// </summary>
    private void CheckTimeoutQuests()
    {
        // The timeout check compares each quest's wall-clock RemainTime with DateTime.Now, so time
        // spent with the game closed also counts toward expiry.
        if (_questDict.Count == 0) return;

        var questsToRemove = new List<int>();

        // 遍历所有任务，收集超时任务
        foreach (var (questId, questObject) in _questDict.ToList()) // ToList避免遍历时修改集合
        {
            // Quests without a time limit carry DateTime.MaxValue and are never expired.
            if (questObject.RemainTime == DateTime.MaxValue) continue;

            // 检查是否超时
            if (DateTime.Now >= questObject.RemainTime)
            {
                questsToRemove.Add(questId);
            }
        }

        // 处理超时任务
        foreach (int questId in questsToRemove)
        {
            RemoveQuestInternal(questId);
        }
    }

    /// <summary>
    /// 取消每日随机任务（仅允许取消 QuestType == 4 的随机任务）
    /// </summary>
    /// <param name="questId">任务ID</param>
    /// <returns>是否取消成功</returns>
    public bool CancelDailyQuest(int questId)
    {
        // Only active random quests can be cancelled. Cancelling grants no reward and records no
        // completion.
        if (!_questDict.TryGetValue(questId, out var quest)) return false;
        if (quest.Type != RandomQuestType) return false;

        RemoveQuestInternal(questId);
        return true;
    }

    /// <summary>
    /// 移除一个未完成任务，委托内部 <see cref="RemoveQuestInternal"/> 完成运行时清理（标记、任务映射表、刷新事件等）。
    /// </summary>
    /// <param name="questId">需要移除的任务 ID</param>
    public void RemoveQuest(int questId)
    {
        // Public removal with no reward or completion record; unknown ids are ignored.
        if (!_questDict.ContainsKey(questId)) return;

        RemoveQuestInternal(questId);
    }

    /// <summary>
    /// 移除超时任务
    /// </summary>
    /// <param name="questId">任务ID</param>
    private void RemoveTimeoutQuest(int questId)
    {
        RemoveQuestInternal(questId);
    }

    /// <summary>
    /// Unmarks the quest before removing it, because UnMarkQuest writes through _questDict. Every
    /// call raises both RefreshQuest and RefreshMarkedQuests, so removing several quests raises one
    /// pair of events per quest.
    /// </summary>
    private void RemoveQuestInternal(int questId)
    {
        if (!_questDict.ContainsKey(questId)) return;

        QuestObject quest = _questDict[questId];

        // 如果是标记任务，取消标记
        if (_markedQuestIds.Contains(questId))
        {
            UnMarkQuest(questId);
        }

        // 从事件映射中移除
        foreach (var task in quest.Tasks)
        {
            RemoveTaskFromEventMap(task);
            _taskQuestMap.Remove(task);
            _taskQuestMap.Remove(task);
        }

        quest.Tasks.Clear();
        _questDict.Remove(questId);

        // 刷新UI
        EventManager.Instance.InvokeEvent(EventType.RefreshQuest);
        EventManager.Instance.InvokeEvent(EventType.RefreshMarkedQuests);
    }
    #endregion

    #region 标记
    // 标记或取消标记任务
    private void ToggleMarkQuest((int questId, bool isMark) param)
    {
        // Handler for QuestToggleMark; the tuple carries the quest id and whether to mark or
        // unmark it.
        if (param.isMark)
        {
            MarkQuest(param.questId);
        }
        else
        {
            UnMarkQuest(param.questId);
        }
    }

    /// <summary>
    /// Keeps at most three marks, evicting the oldest first. For example, with [7, 8, 9] marked,
    /// marking 10 unmarks 7 and leaves [8, 9, 10]. The quest id must be active in _questDict, or
    /// the indexer throws.
    /// </summary>
    private void MarkQuest(int questId)
    {
        if (_markedQuestIds.Count < 3)
        {
            _questDict[questId].IsMarked = true;
            _markedQuestIds.Add(questId);
        }
        else
        {
            _questDict[_markedQuestIds[0]].IsMarked = false;
            _markedQuestIds.RemoveAt(0);
            _markedQuestIds.Add(questId);
            _questDict[questId].IsMarked = true;
        }

        // 发送标记更新事件
        EventManager.Instance.InvokeEvent(EventType.RefreshMarkedQuests);
    }

    /// <summary>
    /// Clears the flag even if the id was not in the marked list, and raises RefreshMarkedQuests
    /// either way.
    /// </summary>
    private void UnMarkQuest(int questId)
    {
        if (_markedQuestIds.Contains(questId))
        {
            _markedQuestIds.Remove(questId);
        }
        _questDict[questId].IsMarked = false;

        // 发送标记更新事件
        EventManager.Instance.InvokeEvent(EventType.RefreshMarkedQuests);
    }

    /// <summary>
    /// 获取总标记
    /// </summary>
    /// <returns></returns>
    public List<int> GetMarkedQuestIds()
    {
        // Returns the internal list itself, not a copy.
        return _markedQuestIds;
    }

    #endregion

    #region 称谓

    /// <summary>
    /// 检查是否可以晋升
    /// </summary>
    public bool CheckCanUpgradeTitle()
    {
        //Demo限制
        if (GlobalConfig.IsDemo && PlayerDataManager.Instance.TitleLevel >= 3)
        {
            return false;
        }
        // Promotion requires the follower count to reach the current title's MaxFollower and every
        // quest in its QuestPrereq to be completed. An empty QuestPrereq leaves questSatisfiable
        // true.
        var currTitleDetail = LubanManager.Instance.GetTitleDetail(PlayerDataManager.Instance.TitleLevel);
        long needMaxFollower = currTitleDetail.MaxFollower;
        bool followerSatisfiable = PlayerDataManager.Instance.Follower >= needMaxFollower;

        bool questSatisfiable = true;
        foreach (var questId in currTitleDetail.QuestPrereq)
        {
            // &= reads every listed quest even after one has failed.
            questSatisfiable &= PlayerDataManager.Instance.GetQuestCompleteState(questId);
        }
        return followerSatisfiable && questSatisfiable;
    }

    /// <summary>
    /// 实际的晋升
    /// </summary>
    public void UpgradeTitle()
    {
        //Demo限制
        if (GlobalConfig.IsDemo && PlayerDataManager.Instance.TitleLevel >= 3)
        {
            return;
        }
        // Rewards are granted before the increment because HandleUpgradeTitleReward defaults to
        // TitleLevel + 1. Going from title 2, it grants title 3's rewards and then sets TitleLevel
        // to 3. The method does not call CheckCanUpgradeTitle itself.
        HandleUpgradeTitleReward();
        // Raising the title first lets HandleQuestPrereq accept quests whose TitleLv has just been
        // reached.
        PlayerDataManager.Instance.TitleLevel += 1;
        //如果新称号的任务有前置任务直接完成的
        HandleQuestPrereq();
    }

    private void HandleUpgradeTitleReward(int titleLevel = int.MinValue)
    {
        // int.MinValue is the "not given" marker, which selects the next title after the current
        // one.
        int level = titleLevel != int.MinValue ? titleLevel : PlayerDataManager.Instance.TitleLevel + 1;
        if (GlobalConfig.IsDemo && level > 3)
        {
            return;
        }
        var titleDetail = LubanManager.Instance.GetTitleDetail(level);
        foreach (var reward in titleDetail.Reward)
        {
            var param = reward.Param;
            switch ((UpRankRewardType)reward.Index)
            {
                case UpRankRewardType.UnlockBuilding:
                    PlayerDataManager.Instance.SetBuildingLevel((BuildingType)param["Building"], -1);
                    break;
                case UpRankRewardType.SetBuildingMaxLevel:
                    PlayerDataManager.Instance.SetBuildingMaxLevel((BuildingType)param["Building"], (int)param["Value"]);
                    break;
                case UpRankRewardType.SetBuildingLevel:
                    PlayerDataManager.Instance.SetBuildingLevel((BuildingType)param["Building"], (int)param["Value"]);
                    break;
                case UpRankRewardType.GetItem:
                    // The amount is cast to int here, while quest rewards pass it on as a float.
                    ItemManager.Instance.AddItem((int)param["Index"], (int)param["Amount"], true);
                    break;
                case UpRankRewardType.GetEquipment:
                    int equipIndex = (int)param["Index"];
                    var equipStat = EquipmentStat.GetFactoryStatWithLevelRareBonus(equipIndex, (int)param["Level"], (int)param["Rare"] + 1);
                    var equip = new EquipmentObject(equipIndex, (int)param["Level"], (int)param["Rare"] + 1, equipStat, 0, 0);
                    ItemManager.Instance.AddEquipment(equip, true);
                    break;
            }
        }
    }

    /// <summary>
    /// Grants a title's rewards without changing TitleLevel; with no argument it grants the next
    /// title's rewards.
    /// </summary>
    public void ForceGiveTitleReward(int level = int.MinValue)
    {
        HandleUpgradeTitleReward(level);
    }
    #endregion

    #region 职业解锁任务
    /// <summary>
    /// 添加职业解锁任务（独立于普通任务）
    /// </summary>
    /// <param name="characterId">角色ID</param>
    public void AddClassUnlockQuest(int characterId)
    {
        // A class-unlock quest is keyed by character id, has type 5 and never expires. Adding it
        // raises no refresh events, and a character that already has one is ignored.
        if (_classUnlockQuests.ContainsKey(characterId)) return;

        var unlockDetail = LubanManager.Instance.GetRecruitUnlockDetail(characterId);
        if (unlockDetail == null)
        {
            Debug.LogError($"找不到角色 {characterId} 的解锁详情");
            return;
        }

        // 创建任务步骤列表
        List<TaskInstance> tasks = new List<TaskInstance>();
        foreach (var condition in unlockDetail.Condtion)
        {
            var task = TaskInstanceFactory.Instance.Create(condition.Index, condition.Param);
            if (task != null) tasks.Add(task);
        }

        // 创建任务对象
        var questObject = new QuestObject
        {
            Type = 5,
            QuestId = characterId,
            Tasks = tasks,
            Callbacks = new List<Action<object>>(),
            RemainTime = DateTime.MaxValue // 职业解锁任务无限时限制
        };

        // 添加到独立字典
        _classUnlockQuests[characterId] = questObject;

        // 将任务注册到映射表
        RegisterClassUnlockTaskMap(questObject);

        // 将每个任务注册到对应的事件类型
        foreach (var task in tasks)
        {
            AddTaskToClassUnlockEventMap(task);
        }
    }

    /// <summary>
    /// 获取职业解锁任务状态
    /// </summary>
    /// <param name="characterId">角色ID</param>
    /// <returns>任务步骤列表</returns>
    public List<TaskInstance> GetClassUnlockQuestStatus(int characterId)
    {
        if (_diagClassUnlock) UnityEngine.Debug.Log($"[QuestManager] GetClassUnlockQuestStatus charId={characterId} contains={_classUnlockQuests.ContainsKey(characterId)} dictCount={_classUnlockQuests.Count}");
        if (!_classUnlockQuests.ContainsKey(characterId)) return new List<TaskInstance>();
        var q = _classUnlockQuests[characterId];
        if (_diagClassUnlock) UnityEngine.Debug.Log($"[QuestManager] GetClassUnlockQuestStatus charId={characterId} questType={q.Type} taskCount={q.Tasks?.Count ?? -1}");
        // Returns a new list, but the TaskInstance objects are the live ones, so their progress
        // keeps updating.
        return new List<TaskInstance>(q.Tasks);
    }

    /// <summary>
    /// 完成职业解锁任务
    /// </summary>
    /// <param name="characterId">角色ID</param>
    /// <returns>是否完成成功</returns>
    public bool CompleteClassUnlockQuest(int characterId)
    {
        // Returns false if there is no quest for the character or it is incomplete. On success it
        // removes the tasks from the maps and calls UnlockClass; no reward or refresh event
        // follows.
        if (!_classUnlockQuests.ContainsKey(characterId)) return false;

        QuestObject questObject = _classUnlockQuests[characterId];
        if (!questObject.GetCompleteness())
        {
            Debug.LogError($"职业解锁任务 {characterId} 尚未完成，无法完成");
            return false;
        }

        // 从事件映射中移除所有任务
        foreach (var task in questObject.Tasks)
        {
            RemoveTaskFromClassUnlockEventMap(task);
            _classUnlockTaskMap.Remove(task);
        }

        questObject.Tasks.Clear();

        // 从独立字典中移除
        _classUnlockQuests.Remove(characterId);

        // 解锁职业
        PlayerDataManager.Instance.UnlockClass(characterId);

        Debug.Log($"职业解锁任务 {characterId} 已完成");

        return true;
    }

    public void ClearAllClassUnlockQuests()
    {
        var stale = new List<int>();
        // Only incomplete class-unlock quests are removed; completed ones stay until
        // CompleteClassUnlockQuest claims them. Keys are collected so the dictionary is not
        // changed while it is enumerated.
        foreach (var kvp in _classUnlockQuests)
        {
            if (!kvp.Value.GetCompleteness())
            {
                foreach (var task in kvp.Value.Tasks)
                {
                    RemoveTaskFromClassUnlockEventMap(task);
                    _classUnlockTaskMap.Remove(task);
                }
                kvp.Value.Tasks.Clear();
                stale.Add(kvp.Key);
            }
        }
        foreach (var charId in stale)
        {
            _classUnlockQuests.Remove(charId);
        }
    }

    /// <summary>
    /// 将职业解锁任务注册到映射表
    /// </summary>
    private void RegisterClassUnlockTaskMap(QuestObject quest)
    {
        if (quest == null || quest.Tasks == null) return;
        foreach (var task in quest.Tasks)
        {
            // Maps each task to the character id, which is the QuestId for class-unlock quests.
            _classUnlockTaskMap[task] = quest.QuestId;
        }
    }

    /// <summary>
    /// 将职业解锁任务添加到事件映射表
    /// </summary>
    private void AddTaskToClassUnlockEventMap(TaskInstance task)
    {
        GetEventTypeByConditionType((TaskType)task.TaskIndex);
    }

    /// <summary>
    /// 从事件映射表中移除单个职业解锁任务
    /// </summary>
    private void RemoveTaskFromClassUnlockEventMap(TaskInstance task)
    {
    }

    /// <summary>
    /// 处理职业解锁任务的全局事件
    /// </summary>
    private void TryUpdateClassUnlockQuestProgress(EventType eventType, Dictionary<string, object> param)
    {
        // Class-unlock tasks are found by scanning every stored quest and comparing event types on
        // each event, not through a map. Unlike normal tasks, completed ones are not pruned, so
        // they keep receiving UpdateProgress calls.
        var tasksToUpdate = new List<TaskInstance>();
        foreach (var quest in _classUnlockQuests.Values)
        {
            foreach (var task in quest.Tasks)
            {
                if (GetEventTypeByConditionType((TaskType)task.TaskIndex) == eventType)
                {
                    tasksToUpdate.Add(task);
                }
            }
        }
        foreach (var task in tasksToUpdate)
        {
            task.UpdateProgress(param);
        }
    }
    #endregion

    void HideGuide()
    {
        // Runs on ReturnToMainScreen and ends whatever guide is currently showing.
        _guideManager.EndCurrentGuide(true);
    }

    void ShowGuide(int guideId)
    {
        _guideManager.ShowGuide(guideId);
    }

    /// <summary>
    /// Stays false before Awake has created the guide manager.
    /// </summary>
    public bool IsGuideActive => _guideManager != null && _guideManager.IsGuideActive;

    /// <summary>
    /// 游戏开始加载完成时触发，检查是否需要进入任务
    /// </summary>
    private void OnStartGameComplete()
    {
        // 预加载所有任务配置到缓存中，避免每次调用 GetAllQuestDetails 时的开销
        if (!_questDetailsCacheReady && LubanManager.Instance != null)
        {
            // Loads the cache once. If the load returns null the flag stays false, and
            // GetCachedAllQuestDetails tries again later.
            _allQuestDetailsCache = LubanManager.Instance.GetAllQuestDetails();
            _questDetailsCacheReady = _allQuestDetailsCache != null;
        }

        // 使用携程延迟一帧执行，确保UI已经完全加载
        StartCoroutine(CheckAndOpenQuestTabOnLoad());
    }

    /// <summary>
    /// 获取缓存的 QuestDetail 列表，如果缓存为空则重新加载
    /// </summary>
    private List<QuestDetail> GetCachedAllQuestDetails()
    {
        // Loads again only when no non-null list has been cached yet. It returns null when
        // LubanManager is missing, and callers treat that as "nothing to do".
        if (_questDetailsCacheReady && _allQuestDetailsCache != null)
        {
            return _allQuestDetailsCache;
        }

        if (LubanManager.Instance == null) return null;

        var allQuests = LubanManager.Instance.GetAllQuestDetails();
        _allQuestDetailsCache = allQuests;
        _questDetailsCacheReady = allQuests != null;
        return allQuests;
    }

    /// <summary>
    /// 检查并打开任务界面（在UI加载完成后）
    /// </summary>
    private IEnumerator CheckAndOpenQuestTabOnLoad()
    {
        // Waits one frame before touching the UI.
        yield return null;

        // The quest tab is opened automatically only when the player is at title 3 and can already
        // upgrade.
        if (PlayerDataManager.Instance.TitleLevel != 3)
        {
            yield break;
        }

        if (!CheckCanUpgradeTitle())
        {
            yield break;
        }

        // The view registered under the quest tab must be a BoneFireView; if it is not, nothing is
        // opened.
        var boneFireView = UIManager.Instance.GetView(TabType.Quest) as BoneFireView;
        if (boneFireView == null)
        {
            yield break;
        }

        UIManager.Instance.ShowView(BuildingType.BoneFire);
        boneFireView.SwitchToQuestTab();
    }
}
