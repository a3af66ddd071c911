/*
 * Drives step-by-step tutorial guides read from config. Each guide is a list of steps; a step
 * shows masks, a dialog, an arrow and a pointer on the front menu layer, then waits for one named
 * event or a dialog click before advancing. Only one guide runs at a time, and each new step
 * disposes the previous step's widgets, releases its locks and restarts a three-second timer that
 * offers a skip button. Guides 600 and 700 set game speed to zero on step 1 and restore it when
 * that step ends or the guide is ended. Coroutines run on QuestManager because this class is not a
 * component.
 */
using cfg.Quest;
using FairyGUI;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class GuideManager
{
    /// <summary>
    /// The steps of the running guide, or null when none is running. _inputIndex points at the
    /// current step.
    /// </summary>
    private List<GuideInput> _curGuideInputList;
    private int _inputIndex;
    /// <summary>
    /// The event type the current step registered, reused by UnRegisterEvent to remove the same
    /// handlers.
    /// </summary>
    private EventType _curEventType;
    private List<GComponent> _blockComps;
    private GComponent _dialogComp;
    private GComponent _pointerComp;
    private GComponent _arrowComp;
    /// <summary>
    /// Set by Init on the first ShowGuide. Until then _blockComps is null and RemoveAllComps
    /// returns early.
    /// </summary>
    bool _inited;
    /// <summary>
    /// True while guide 600 or 700 may have zeroed game speed, so that speed is restored only once.
    /// </summary>
    bool _isGuide600Active;
    bool _isGuide700Active;

    /// <summary>
    /// 当前指引是否处于激活状态
    /// </summary>
    private bool _isGuideActive;
    public bool IsGuideActive { get => _isGuideActive; }

    GObject _skipButton;
    private Coroutine _skipButtonCoroutine;

    // 当前指引跟踪，用于切换新指引时恢复之前被锁定对象的状态
    private int _curGuideId = -1;
    private int _curStepIndex = -1;
    /// <summary>
    /// Lock types applied for the current step. Only type 1 has an effect: it locks map
    /// scroll-wheel zoom.
    /// </summary>
    private readonly HashSet<int> _activeLockings = new HashSet<int>();

    private void Init()
    {
        _blockComps = new List<GComponent>();
        _inited = true;
    }

    /// <summary>
    /// 检查指定任务是否存在指引，若存在则显示指引
    /// </summary>
    /// <param name="questId">任务ID</param>
    public void CheckHasGuide(int questId)
    {
        // Shows only the first guide whose Prereq matches the quest. Guide 200 is shown without
        // first switching to the camp tab, and a special guide may be skipped entirely.
        foreach (var guideDetail in LubanManager.Instance.GetAllGuideDetails())
        {
            if (guideDetail.Prereq == questId)
            {
                if (CheckSpecialGuide(guideDetail.Key)) { return; }
                if (guideDetail.Key != 200)
                {
                    UIManager.Instance.ShowCampTab();
                }
                ShowGuide(guideDetail.Key);
                return;
            }
        }
    }

    private bool CheckSpecialGuide(int guideId)
    {
        // Guide 300 is skipped once the stage-1 boss is beaten or while a boss stage is running.
        if (guideId == 300)
        {
            if (PlayerDataManager.Instance.GetStageBossCompleteState(1))
            {
                return true;
            }
            else
            {
                foreach (var stageType in GlobalStageManager.Instance.GetCurrentStageTypes())
                {
                    if (stageType == StageManagerType.Boss)
                    {
                        return true;
                    }
                }
            }
        }
        if (guideId == 400)
        {
            // Guide 400 is skipped when team "0" already has more than two non-empty member ids,
            // for example three filled slots.
            FighterTeam team = FighterManager.Instance.GetTeam("0");
            if (team != null)
            {
                if (team.TeamMembersId.Count(id => !string.IsNullOrEmpty(id)) > 2)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 显示指定指引
    /// </summary>
    /// <param name="guideId">指引ID</param>
    public void ShowGuide(int guideId)
    {
        if (!_inited)
        {
            Init();
        }
        // These first-entry flags are cleared before the config lookup, so they are cleared even
        // if the id proves invalid or the guide is skipped.
        if (guideId == 600)
        {
            _isGuide600Active = true;
            PlayerDataManager.Instance.SetIsFirstEnterBattle(false);
        }
        if (guideId == 700)
        {
            _isGuide700Active = true;
            PlayerDataManager.Instance.SetIsFirstEnterStage2(false);
        }
        if(guideId == 800)
        {
            PlayerDataManager.Instance.SetIsFirstEnterStage3(false);
        }
        RemoveAllComps();

        // 从配置中获取指引详情
        GuideDetail guideDetail = LubanManager.Instance.GetGuideDetail(guideId);
        //字典里不存在该指引
        if (guideDetail == null)
        {
            Debug.LogError(string.Format("GuideManager: ShowGuide: {0} is not a valid GuideId", guideId));
            return;
        }
        // CheckHasGuide runs the same test; repeating it here covers direct callers.
        if (CheckSpecialGuide(guideDetail.Key)) { return; }

        // Drops the previous guide's event handlers before the step list is replaced.
        UnRegisterEvent();
        _curGuideInputList = guideDetail.GuideParam;
        _inputIndex = 0;
        _isGuideActive = true;
        _curGuideId = guideId;
        _curStepIndex = 0;
        // 开始处理指引输入
        StartGuide();
    }

    /// <summary>
    /// 开始指引流程
    /// </summary>
    private void StartGuide()
    {
        ProcessGuideInput();
    }

    /// <summary>
    /// 处理当前指引输入步骤
    /// </summary>
    private void ProcessGuideInput()
    {
        // 切换步骤时重置跳过按钮计时器与按钮状态
        CancelSkipButtonTimer();
        HideSkipButton();

        // Each step starts from a clean screen with no locks, so a lock listed by one step lasts
        // only until the next step begins.
        RemoveAllComps();
        ReleaseStepLockings();

        // 检查是否已处理完所有输入
        if (_curGuideInputList == null || _inputIndex >= _curGuideInputList.Count)
        {
            // Running past the last step ends the guide quietly, without raising any event.
            _curGuideInputList = null;
            _isGuideActive = false;
            _curGuideId = -1;
            _curStepIndex = -1;
            return;
        }

        _curStepIndex = _inputIndex;

        // 指引进度为1时，游戏速度设为0
        if (_inputIndex == 1)
        {
            // Pairs with OnTriggerEvent, which restores speed 1 when step 1's event arrives.
            if (_isGuide600Active || _isGuide700Active)
            {
                EventManager.Instance.InvokeEvent(EventType.SetGameSpeed, 0f);
            }
        }

        // 获取当前输入步骤
        GuideInput currentInput = _curGuideInputList[_inputIndex];

        // 应用本步骤引入的锁定（强引导期间锁定游戏交互）
        ApplyStepLockings(currentInput.Locking);

        // 注册事件监听（ClickDialog 无需外部事件触发）
        if (currentInput.EventName != "ClickDialog")
            RegisterEvent(currentInput.EventName);

        // 生成遮罩
        GenerateBlocks(currentInput.Blocks);
        // 生成对话框
        GenerateDialog(currentInput.DialogsSide, currentInput.DialogsKey, currentInput.DialogsPos, currentInput.EventName == "ClickDialog");

        GenerateArrow(currentInput.ArrowSize, currentInput.ArrowPos);

        // 生成手指
        GeneratePointer(currentInput.PointerSide, currentInput.PointerPos);

        // The timer coroutine is hosted on QuestManager, and its handle lets CancelSkipButtonTimer
        // stop it when the step changes.
        _skipButtonCoroutine = QuestManager.Instance.StartCoroutine(DelayShowSkipButton());
    }

    /// <summary>
    /// 注册事件监听器
    /// </summary>
    /// <param name="eventName">事件名称</param>
    private void RegisterEvent(string eventName)
    {
        // A name that maps to None is logged and no handler is registered, so the step can then
        // only be left by skipping or EndCurrentGuide.
        _curEventType = GetEventType(eventName);
        if (_curEventType == EventType.None)
        {
            Debug.LogError("GuideManager: RegisterEvent: " + eventName + " is not a valid EventType");
            return;
        }
        // _curEventType is kept so UnRegisterEvent removes the same handlers; each step waits for
        // one event, with no argument, or the fighter id (ClickBFTeamMember) or a bool (MemberSelectArrow).
        EventManager.Instance.RegisterEvent(_curEventType, OnTriggerEvent);
        EventManager.Instance.RegisterEvent<string>(_curEventType, OnTriggerEvent);
        EventManager.Instance.RegisterEvent<bool>(_curEventType, OnTriggerEvent);
    }

    /// <summary>
    /// 取消注册事件监听器
    /// </summary>
    private void UnRegisterEvent()
    {
        // 取消事件注册
        EventManager.Instance.RemoveEvent(_curEventType, OnTriggerEvent);
        EventManager.Instance.RemoveEvent<string>(_curEventType, OnTriggerEvent);
        EventManager.Instance.RemoveEvent<bool>(_curEventType, OnTriggerEvent);
    }

    /// <summary>
    /// 将事件名称字符串转换为EventType枚举
    /// </summary>
    /// <param name="eventName">事件名称字符串</param>
    /// <returns>对应的EventType枚举值</returns>
    private EventType GetEventType(string eventName)
    {
        // Enum.Parse is case-sensitive here, so config event names must match EventType member
        // names exactly.
        EventType eventType = (EventType)System.Enum.Parse(typeof(EventType), eventName);
        return eventType == EventType.None ? EventType.None : eventType;
    }

    /// <summary>
    /// These adapters let events raised with a string or bool argument advance the guide the same
    /// way as argument-free ones.
    /// </summary>
    private void OnTriggerEvent(string arg) { OnTriggerEvent(); }

    private void OnTriggerEvent(bool arg) { OnTriggerEvent(); }

    /// <summary>
    /// 事件触发回调
    /// </summary>
    private void OnTriggerEvent()
    {
        // 指引进度为1时，游戏速度恢复，取消游戏的暂停状态	
        if (_inputIndex == 1)
        {
            // Step 1 is the paused step, so its completion restores speed 1 and clears the
            // matching flag.
            if (_isGuide600Active)
            {
                _isGuide600Active = false;
                EventManager.Instance.InvokeEvent(EventType.SetGameSpeed, 1f);
            }
            if (_isGuide700Active)
            {
                _isGuide700Active = false;
                EventManager.Instance.InvokeEvent(EventType.SetGameSpeed, 1f);
            }
        }
        // 取消当前事件注册
        UnRegisterEvent();
        // Handlers and the timer are cleared before advancing, so the next step's registration
        // starts clean.
        CancelSkipButtonTimer();
        HideSkipButton();
        // 移动到下一个输入步骤
        _inputIndex++;
        // 处理下一个输入
        ProcessGuideInput();
    }

    /// <summary>
    /// 强制结束当前引导流程
    /// </summary>
    public void EndCurrentGuide(bool restoreSpecialState = true)
    {
        // Safe to call with no guide active. Passing false leaves the 600/700 flags and game speed
        // untouched.
        UnRegisterEvent();
        CancelSkipButtonTimer();
        HideSkipButton();
        RemoveAllComps();
        ReleaseStepLockings();
        if (restoreSpecialState)
        {
            if (_isGuide600Active)
            {
                _isGuide600Active = false;
                EventManager.Instance.InvokeEvent(EventType.SetGameSpeed, 1f);
            }
            if (_isGuide700Active)
            {
                _isGuide700Active = false;
                EventManager.Instance.InvokeEvent(EventType.SetGameSpeed, 1f);
            }
        }
        _curGuideInputList = null;
        _inputIndex = 0;
        _isGuideActive = false;
        _curGuideId = -1;
        _curStepIndex = -1;
    }

    /// <summary>
    /// 应用本步骤引入的锁定。
    /// </summary>
    private void ApplyStepLockings(List<int> lockings)
    {
        // Null or empty lists add nothing.
        if (lockings == null || lockings.Count == 0) return;

        foreach (var lockType in lockings)
        {
            // Skips duplicates. Since locks are released at every step change, this only matters
            // for repeats within one list.
            if (_activeLockings.Contains(lockType)) continue;

            if (lockType == 1)
                UIManager.Instance.GetMainMenuController()?.GetMapPanel()?.SetScrollWheelZoomLocked(true, true);

            _activeLockings.Add(lockType);
        }
    }

    /// <summary>
    /// 释放所有当前指引引入的锁定并还原相关对象状态。
    /// 跳转下一步或结束指引时调用。
    /// </summary>
    private void ReleaseStepLockings()
    {
        if (_activeLockings.Count == 0) return;

        foreach (var lockType in _activeLockings)
        {
            if (lockType == 1)
                UIManager.Instance.GetMainMenuController()?.GetMapPanel()?.SetScrollWheelZoomLocked(false, false);
        }
        _activeLockings.Clear();
    }
    public void RemoveAllComps()
    {
        // Before Init nothing has been created, so there is nothing to dispose.
        if (_blockComps == null) return;
        foreach (var comp in _blockComps)
        {
            comp.Dispose();
        }
        _blockComps.Clear();
        if (_dialogComp != null) { _dialogComp.Dispose(); }
        _dialogComp = null;
        if (_pointerComp != null) { _pointerComp.Dispose(); }
        _pointerComp = null;
        if (_arrowComp != null) { _arrowComp.Dispose(); }
        _arrowComp = null;
    }

    /// <summary>
    /// 3秒后显示跳过按钮
    /// </summary>
    private System.Collections.IEnumerator DelayShowSkipButton()
    {
        // WaitForSecondsRealtime ignores Time.timeScale, so the delay still elapses while game
        // speed is zero.
        yield return new WaitForSecondsRealtime(3f);
        // 时间到时校验当前指引仍处于激活状态且同一步骤未变化，避免过期步骤弹按钮
        if (!_isGuideActive || _curStepIndex != _inputIndex)
            yield break;
        ShowSkipButton();
    }

    /// <summary>
    /// 取消跳过按钮计时器（步骤结束或强制结束时调用）
    /// </summary>
    private void CancelSkipButtonTimer()
    {
        if (_skipButtonCoroutine != null)
        {
            QuestManager.Instance.StopCoroutine(_skipButtonCoroutine);
            _skipButtonCoroutine = null;
        }
    }

    private void ShowSkipButton()
    {
        // At most one skip button exists at a time.
        if (_skipButton != null) return;
        _skipButton = UIPackage.CreateObject("Tutorial", "Btn_Skip");
        if (_skipButton == null)
        {
            Debug.LogError("GuideManager: Btn_Skip not found in Tutorial package");
            return;
        }
        LanguageManager.Instance.UpdateObjectText(_skipButton);
        // Placed at fixed coordinates and moved to the last child index, so it draws above the
        // masks and dialog added earlier.
        _skipButton.SetXY(1600, 790);
        UIManager.Instance.FrontMainMenu.AddChild(_skipButton);
        UIManager.Instance.FrontMainMenu.SetChildIndex(_skipButton, UIManager.Instance.FrontMainMenu.numChildren - 1);
        // Clearing first leaves exactly one click handler.
        _skipButton.asButton.onClick.Clear();
        _skipButton.asButton.onClick.Add(OnSkipButtonClicked);
    }

    private void HideSkipButton()
    {
        if (_skipButton == null) return;
        _skipButton.Dispose();
        _skipButton = null;
    }

    /// <summary>
    /// Uses EndCurrentGuide's default, so skipping also restores game speed.
    /// </summary>
    private void OnSkipButtonClicked()
    {
        EndCurrentGuide();
    }

    private void GenerateBlocks(List<string> blocks)
    {
        // Each entry names a component in the Tutorial package, added at the origin. Components
        // are tracked so RemoveAllComps can dispose them.
        foreach (string s in blocks)
        {
            GComponent comp = UIPackage.CreateObject("Tutorial", s).asCom;
            comp.SetXY(0, 0);
            UIManager.Instance.FrontMainMenu.AddChild(comp);
            _blockComps.Add(comp);
        }
    }

    private void GenerateDialog(int dialogSide, string dialogsKey, List<int> dialogsPos, bool isClickDialog)
    {
        // Side 0 means no dialog. Sides 1 to 4 pick left, right, up or down variants, with a Click
        // variant for ClickDialog steps, and side 5 picks a short upward dialog that has no click
        // variant.
        if (dialogSide == 0) { return; }
        if (_dialogComp != null) { _dialogComp.Dispose(); }
        switch (dialogSide)
        {
            case 1:
                _dialogComp = UIPackage.CreateObject("Tutorial", isClickDialog ? "Dialog_LeftClick" : "Dialog_Left").asCom;
                _dialogComp.SetPivot(1f, 0.5f);
                break;
            case 2:
                _dialogComp = UIPackage.CreateObject("Tutorial", isClickDialog ? "Dialog_RightClick" : "Dialog_Right").asCom;
                _dialogComp.SetPivot(0f, 0.5f);
                break;
            case 3:
                _dialogComp = UIPackage.CreateObject("Tutorial", isClickDialog ? "Dialog_UpClick" : "Dialog_Up").asCom;
                _dialogComp.SetPivot(0.5f, 1f);
                break;
            case 4:
                _dialogComp = UIPackage.CreateObject("Tutorial", isClickDialog ? "Dialog_DownClick" : "Dialog_Down").asCom;
                _dialogComp.SetPivot(0.5f, 0f);
                break;
            case 5:
                _dialogComp = UIPackage.CreateObject("Tutorial", "Dialog_UpShort").asCom;
                _dialogComp.SetPivot(0.5f, 1f);
                break;
            default:
                Debug.LogError(string.Format("GuideManager: GenerateDialog: {0} is not a valid DialogSide", dialogSide));
                return;
        }
        // With the pivot used as anchor, dialogsPos gives the pivot point's position. For example,
        // side 1 uses pivot (1, 0.5), so the position marks the middle of the dialog's right edge.
        // dialogsPos needs at least two values.
        _dialogComp.pivotAsAnchor = true;
        _dialogComp.SetXY(dialogsPos[0], dialogsPos[1]);
        string dialogDesc = LanguageManager.Instance.GetText(dialogsKey);
        // Localized text may contain a backslash followed by n; that pair is turned into a real
        // line break.
        _dialogComp.GetChild("Text_Desc").asTextField.text = new StringBuilder(dialogDesc).Replace("\\n", "\n").Replace("\n", "\n").ToString();
        _dialogComp.onClick.Clear();
        // On a ClickDialog step no event was registered, so clicking the dialog itself advances
        // the guide.
        if (isClickDialog)
            _dialogComp.onClick.Add(OnTriggerEvent);
        UIManager.Instance.FrontMainMenu.AddChild(_dialogComp);
        LanguageManager.Instance.UpdateObjectText(_dialogComp);
    }

    private void GeneratePointer(int pointerSide, List<int> pos)
    {
        if (pointerSide == 0) { return; }
        if (_pointerComp != null) { _pointerComp.Dispose(); }
        int loaderRotation = 0;
        // Side 1 points at 0 degrees, 2 at 180, 3 at -90 and 4 at 90; any other nonzero side keeps
        // 0.
        switch (pointerSide)
        {
            case 2: loaderRotation = 180; break;
            case 1: loaderRotation = 0; break;
            case 3: loaderRotation = -90; break;
            case 4: loaderRotation = 90; break;
        }
        _pointerComp = UIPackage.CreateObject("Tutorial", "Guide_Pointer").asCom;
        _pointerComp.GetChild("loader").asLoader.rotation = loaderRotation;
        _pointerComp.SetPivot(0.5f, 0.5f);
        _pointerComp.pivotAsAnchor = true;
        _pointerComp.SetXY(pos[0], pos[1]);
        // Because it is not touchable, the pointer never intercepts clicks.
        _pointerComp.touchable = false;
        UIManager.Instance.FrontMainMenu.AddChild(_pointerComp);

    }
    private void GenerateArrow(List<int> size, List<int> pos)
    {
        // An empty size list means no arrow; otherwise size and pos each need two values.
        if (size.Count == 0) { return; }
        if (_arrowComp != null) { _pointerComp.Dispose(); }

        _arrowComp = UIPackage.CreateObject("Tutorial", "Guide_Arrow").asCom;
        _arrowComp.SetPivot(0.5f, 0.5f);
        _arrowComp.pivotAsAnchor = true;
        _arrowComp.SetSize(size[0], size[1]);
        _arrowComp.SetXY(pos[0], pos[1]);
        UIManager.Instance.FrontMainMenu.AddChild(_arrowComp);
    }
}
