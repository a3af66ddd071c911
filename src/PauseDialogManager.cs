/*
 * Shows paused dialogue lines, either over one battle team's field or in the camp panel, typing
 * each line out character by character and advancing on clicks. Battle dialogue state is kept per
 * team in three-slot arrays indexed 0–2; that team's AI is disabled while its dialogue is open,
 * and a 10-second real-time timer advances a fully shown line on its own. Camp dialogue uses a
 * single set of fields and advances only on clicks. In both flows, a start method finds a
 * PauseDialogDetail and a main coroutine builds the FairyGUI component and caches its text field
 * and key list. A show-line coroutine then runs the typewriter, and the click handler either
 * finishes the line being typed or moves the index forward; once the index passes the end of the
 * list, the close method disposes the component and resets the state. Force-end and
 * return-to-main-screen events tear down whatever is open.
 */
using System.Collections;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using FairyGUI;
using UnityEngine;

/// <summary>
/// 暂停对话管理器
/// 支持战斗中暂停任务对话
/// </summary>
public class PauseDialogManager : MonoBehaviour
{
    // 单例
    private static PauseDialogManager _instance;
    /// <summary>
    /// Lazily creates the manager on first access, on a new GameObject, so callers never need one
    /// placed in a scene.
    /// </summary>
    public static PauseDialogManager Instance
    {
        get
        {
            if (_instance == null)
            {
                var go = new GameObject("PauseDialogManager");
                // AddComponent on an active GameObject runs OnEnable at once, so the event
                // handlers are registered before Init below loads the config list.
                _instance = go.AddComponent<PauseDialogManager>();
                _instance.Init();
            }
            return _instance;
        }
    }

    // 缓存的暂停对话详情（从 Luban 加载）
    private List<cfg.Game.PauseDialogDetail> _details;

    // 当前正在播放的任务对话协程（只允许一个任务对话）
    private Coroutine _questDialogCoroutine;

    // 自动跳过等待时间（秒）
    private const float AUTO_SKIP_WAIT_SECONDS = 10f;

    // 每队独立的战斗对话协程
    private Coroutine[] _battleDialogCoroutine = new Coroutine[3];

    // 每队独立的标签页切换监听协程
    private Coroutine[] _campTabMonitorCoroutine = new Coroutine[3];

    // 每队独立的自动跳过协程
    private Coroutine[] _battleAutoSkipCoroutine = new Coroutine[3];

    // 每队独立的战斗对话异步任务完成源（用于 UniTask 等待）
    private UniTaskCompletionSource<bool>[] _battleDialogTcs = new UniTaskCompletionSource<bool>[3];

    /// <summary>
    /// Registration here is paired with removal in OnDisable, so disabling or destroying the
    /// manager stops it from reacting to force-end or return events.
    /// </summary>
    private void OnEnable()
    {
        EventManager.Instance.RegisterEvent<int>(EventType.ForceEndBattle, OnForceEnd);
        EventManager.Instance.RegisterEvent(EventType.ReturnToMainScreen, OnReturnToMainScreen);
    }

    private void OnDisable()
    {
        EventManager.Instance.RemoveEvent<int>(EventType.ForceEndBattle, OnForceEnd);
        EventManager.Instance.RemoveEvent(EventType.ReturnToMainScreen, OnReturnToMainScreen);
    }

    /// <summary>
    /// 强制结束指定队伍的战斗（ForceEndBattle 事件）
    /// </summary>
    private void OnForceEnd(int teamIndex)
    {
        // The battle arrays hold three slots, so any index outside 0–2 is ignored rather than
        // indexing past them.
        if (teamIndex < 0 || teamIndex >= 3) return;

        // 取消该队挂起的 UniTask
        if (_battleDialogTcs[teamIndex] != null)
        {
            // The pending completion source is cancelled first and nulled, so the
            // CloseBattleDialog call further down finds it null and does not also complete it with
            // a result.
            _battleDialogTcs[teamIndex].TrySetCanceled();
            _battleDialogTcs[teamIndex] = null;
        }
        if (_battleDialogCoroutine[teamIndex] != null)
        {
            StopCoroutine(_battleDialogCoroutine[teamIndex]);
            _battleDialogCoroutine[teamIndex] = null;
        }
        if (_campTabMonitorCoroutine[teamIndex] != null)
        {
            StopCoroutine(_campTabMonitorCoroutine[teamIndex]);
            _campTabMonitorCoroutine[teamIndex] = null;
        }
        if (_battleAutoSkipCoroutine[teamIndex] != null)
        {
            StopCoroutine(_battleAutoSkipCoroutine[teamIndex]);
            _battleAutoSkipCoroutine[teamIndex] = null;
        }
        // CloseBattleDialog also resumes the team's AI, restores the fighter's layers, removes the
        // panel click handler and raises OnPauseDialogClosed, so a force-end leaves the team
        // playing normally.
        if (_battleDialogComp[teamIndex] != null)
        {
            CloseBattleDialog(teamIndex);
        }
    }

    /// <summary>
    /// 返回主界面时清理所有暂停对话状态（ReturnToMainScreen 事件）
    /// </summary>
    private void OnReturnToMainScreen()
    {
        // 1. 取消所有战斗对话状态
        for (int i = 0; i < 3; i++)
        {
            // 先取消挂起的 UniTask，避免等待者永久挂起
            if (_battleDialogTcs[i] != null)
            {
                // Same teardown as OnForceEnd, repeated for all three teams.
                _battleDialogTcs[i].TrySetCanceled();
                _battleDialogTcs[i] = null;
            }

            if (_battleDialogCoroutine[i] != null)
            {
                StopCoroutine(_battleDialogCoroutine[i]);
                _battleDialogCoroutine[i] = null;
            }
            if (_battleAutoSkipCoroutine[i] != null)
            {
                StopCoroutine(_battleAutoSkipCoroutine[i]);
                _battleAutoSkipCoroutine[i] = null;
            }
            if (_campTabMonitorCoroutine[i] != null)
            {
                StopCoroutine(_campTabMonitorCoroutine[i]);
                _campTabMonitorCoroutine[i] = null;
            }

            if (_battleDialogComp[i] != null)
            {
                CloseBattleDialog(i);
            }
        }

        // 2. 取消剧情任务对话
        _currentQuestDialogKey = 0;
        // The quest key was set to 0 just above, so CloseCampDialog never sees key 100 on this
        // path and does not raise ShowGuide; ShowQuestDialog's wait loop also ends once
        // _campDialogComp becomes null.
        if (_campDialogComp != null)
        {
            CloseCampDialog();
        }
    }

    /// <summary>
    /// 初始化（加载暂停对话配置）
    /// </summary>
    private void Init()
    {
        // Caches every pause dialog entry once; the lookups in CheckPauseDialogBattle and
        // CheckPauseDialogQuest search this list with Find.
        _details = LubanManager.Instance.GetAllPauseDialogDetail();
    }

    #region 战斗中暂停任务对话

    /// <summary>
    /// 检查并显示战斗中暂停对话
    /// </summary>
    /// <param name="stageIndex">关卡索引（从 0 开始）</param>
    /// <param name="teamIndex">队伍索引（0/1/2）</param>
    public void CheckPauseDialogBattle(int stageIndex, int teamIndex)
    {
        // Takes the first entry whose Type equals 2 and whose StageId equals stageIndex; with no
        // match the call does nothing and leaves any open dialogue for that team as it is.
        cfg.Game.PauseDialogDetail detail = _details.Find(x => x.Type == 2 && x.StageId == stageIndex);
        if (detail == null)
        {
            return;
        }

        // 若该队已有对话，先关闭
        if (_battleDialogComp[teamIndex] != null)
        {
            CloseBattleDialog(teamIndex);
        }
        if (_battleDialogCoroutine[teamIndex] != null)
        {
            StopCoroutine(_battleDialogCoroutine[teamIndex]);
            _battleDialogCoroutine[teamIndex] = null;
        }

        // Any dialogue already open for this team was closed and its coroutine stopped above, so
        // starting a new stage dialogue replaces the old one rather than stacking a second.
        _battleDialogCoroutine[teamIndex] = StartCoroutine(ShowBattleDialog(detail, teamIndex));
    }

    /// <summary>
    /// 战斗对话主协程（由 CheckPauseDialogBattle 启动）
    /// </summary>
    /// <param name="detail">暂停对话配置</param>
    /// <param name="teamIndex">队伍索引（0/1/2）</param>
    private IEnumerator ShowBattleDialog(cfg.Game.PauseDialogDetail detail, int teamIndex)
    {
        // 在开始前捕获当前协程句柄，用于快速并发检测（Guard 1）
        Coroutine myCoroutine = _battleDialogCoroutine[teamIndex];

        // 若该队已有对话，先关闭
        if (_battleDialogComp[teamIndex] != null)
        {
            CloseBattleDialog(teamIndex);
        }

        // Guard 1：若 _battleDialogCoroutine[teamIndex] 已不是 myCoroutine，
        // 说明在挂载组件前被新协程替换（连续触发场景），放弃挂载
        if (_battleDialogCoroutine[teamIndex] != myCoroutine)
        {
            yield break;
        }

        // 创建异步完成源，对话关闭时完成
        _battleDialogTcs[teamIndex] = new UniTaskCompletionSource<bool>();

        // 暂停 AI（不暂停 Time.timeScale，保持动画和特效流畅）
        PauseGameForBattleDialog(teamIndex);

        // 发送暂停对话开启事件
        EventManager.Instance.InvokeEvent(EventType.OnPauseDialogOpened, teamIndex);

        // 获取右侧第一个角色实体（对话发生位置）
        FighterEntity fighterEntity = CombatManager.Instance.GetFighterWithIndex(TeamSide.Right, 0, teamIndex);
        // Leaving here goes through CloseBattleDialog, which resumes AI and completes the
        // completion source.
        if (fighterEntity == null)
        {
            // The completion source and AI pause already exist at this point, so closing here is
            // what re-enables the AI and releases the source.
            Debug.LogError($"PauseDialogManager: ShowBattleDialog: {detail.StageId} is not a valid stageIndex");
            CloseBattleDialog(teamIndex);
            yield break;
        }

        // The fighter is pulled to the front sorting layer for the length of the dialogue;
        // CloseBattleDialog sets its renderer layer back to "Player" and resets its sorting layer.
        fighterEntity.SetSortingLayer("Front", 2);
        fighterEntity.FacePos(0f);

        // 通过角色类型 ID 统一获取角色详情和名称
        int characterType = fighterEntity.GetCharacterType();
        cfg.Fighter.CharacterDetail characterDetail = LubanManager.Instance.GetCharacterDetail(characterType);

        // 挂载对话框到战斗面板
        GComponent comp = UIPackage.CreateObject("MainPackage", "Comp_BattleDialog").asCom;
        LanguageManager.Instance.UpdateObjectText(comp);
        if (comp == null)
        {
            CloseBattleDialog(teamIndex);
            yield break;
        }

        GComponent battleBase = UIManager.Instance.GetMainMenuController().GetPanelBattleBase(teamIndex);
        if (battleBase != null)
        {
            battleBase.AddChild(comp);
        }

        // 获取台词关键词列表
        List<string> keys = detail.List;

        // 设置对话框位置（角色上方）
        GImage image = comp.GetChild("Image_Bg").asImage;
        Vector3 worldPos = fighterEntity.GetModelTran().position;
        // The team's own camera is used when GameDriver exists and Camera.main otherwise, so the
        // bubble lines up with the view that is showing this team.
        Vector3 screenPos = (GameDriver.Instance != null
            ? GameDriver.Instance.GetCameraForShowTeam(teamIndex)
            : Camera.main).WorldToScreenPoint(worldPos);
        Vector2 localPos = GRoot.inst.GlobalToLocal(screenPos);
        // Only x is taken from the converted point, so the bubble keeps its authored y and sits 60
        // units left of the fighter's screen x.
        image.SetXY(localPos.x - 60, image.y);

        // 设置名称和对话文本
        GTextField text = comp.GetChild("Text_Main").asTextField;
        GTextField text2 = comp.GetChild("Text_Name").asTextField;
        // Stored so that CloseBattleDialog can restore this fighter's layers even if the dialogue
        // ends early.
        _currentFighter[teamIndex] = fighterEntity;
        text2.text = LanguageManager.Instance.GetText(characterDetail.NameKey);

        // 缓存到该队专属字段
        _battleDialogComp[teamIndex] = comp;
        _battleDialogMainText[teamIndex] = text;
        _currentBattleDialogKeys[teamIndex] = keys;
        _currentBattleDialogIndex[teamIndex] = 0;
        _currentBattleDialogKey[teamIndex] = detail.Key;
        _battleIsTyping[teamIndex] = false;
        _battleIsWaitingForClick[teamIndex] = false;

        // 开启该队的前景遮罩
        BackgroundManager.Instance.SetBackgroundShade(teamIndex, true);

        // 清空文本
        text.text = "";

        // 绑定战场面板点击事件（点击战斗区域推进台词）
        PanelBattle battlePanel = UIManager.Instance.GetMainMenuController().GetPanelBattle(teamIndex);
        if (battlePanel != null)
        {
            int boundTeam = teamIndex; // 闭包捕获
            // Clicking anywhere on the battle panel advances this team's dialogue;
            // CloseBattleDialog removes the handler again.
            battlePanel.SetUpPanelPanelClickEvent(() => { OnBattleDialogClicked(boundTeam); });
        }

        // 绑定对话框自身点击事件（点击对话框推进台词）
        comp.onClick.Clear();
        int boundTeam2 = teamIndex; // 闭包捕获
        // onClick was cleared just above, so the handler is attached only once to this component.
        comp.onClick.Add(() => { OnBattleDialogClicked(boundTeam2); });

        // 启动逐字显示
        yield return ShowCurrentBattleDialogText(teamIndex);
    }

    /// <summary>
    /// 显示当前战斗台词（由 ShowBattleDialog 首次启动，后续由 OnBattleDialogClicked 推进）
    /// </summary>
    /// <param name="teamIndex">队伍索引（0/1/2）</param>
    private IEnumerator ShowCurrentBattleDialogText(int teamIndex)
    {
        if (_currentBattleDialogIndex[teamIndex] >= _currentBattleDialogKeys[teamIndex].Count)
        {
            // 台词已全部播完，关闭对话框
            CloseBattleDialog(teamIndex);
            yield break;
        }

        // Keys are localisation keys, resolved through LanguageManager just before they are shown.
        string key = _currentBattleDialogKeys[teamIndex][_currentBattleDialogIndex[teamIndex]];
        string targetText = LanguageManager.Instance.GetText(key);

        _battleIsTyping[teamIndex] = true;
        _battleIsWaitingForClick[teamIndex] = false;
        _battleDialogMainText[teamIndex].text = "";

        if (_battleTypingCoroutine[teamIndex] != null)
        {
            StopCoroutine(_battleTypingCoroutine[teamIndex]);
        }

        int boundTeam = teamIndex; // 闭包捕获
        _battleTypingCoroutine[teamIndex] = StartCoroutine(BattleTypewriterEffect(targetText, DEFAULT_TYPING_SPEED_MS, boundTeam));

        // Waits until the whole line has been typed; the typing and waiting flags drive what
        // OnBattleDialogClicked does in the meantime.
        yield return _battleTypingCoroutine[teamIndex];

        _battleIsTyping[teamIndex] = false;
        _battleIsWaitingForClick[teamIndex] = true;

        // 文字显示完毕后启动自动跳过计时
        if (_battleAutoSkipCoroutine[teamIndex] != null)
        {
            StopCoroutine(_battleAutoSkipCoroutine[teamIndex]);
        }
        // The auto-skip timer only starts after the line is fully shown, so the 10 seconds are
        // counted from the end of typing, not from the start.
        _battleAutoSkipCoroutine[teamIndex] = StartCoroutine(StartBattleAutoSkip(teamIndex));
    }

    /// <summary>
    /// 战斗对话逐字显示协程
    /// </summary>
    /// <param name="text">目标文字</param>
    /// <param name="speedMsPerChar">每个字符的显示间隔（毫秒）</param>
    /// <param name="teamIndex">队伍索引（0/1/2）</param>
    private IEnumerator BattleTypewriterEffect(string text, int speedMsPerChar, int teamIndex)
    {
        _battleDialogMainText[teamIndex].text = "";

        int charCount = 0;
        // At DEFAULT_TYPING_SPEED_MS = 30 this waits 0.03 s per character, so a 20-character line
        // takes about 0.6 s; the real-time wait is not slowed or stopped by Time.timeScale.
        WaitForSecondsRealtime waitRealtime = new WaitForSecondsRealtime(speedMsPerChar / 1000f);

        foreach (char c in text)
        {
            charCount++;
            // Each step sets the text to the first charCount characters, so the label grows one
            // character per wait until it shows the whole string.
            _battleDialogMainText[teamIndex].text = text.Substring(0, charCount);
            yield return waitRealtime;
        }

        // A null handle here means the typing ran to the end; a click that stops it early nulls
        // the handle itself.
        _battleTypingCoroutine[teamIndex] = null;
    }

    /// <summary>
    /// 启动自动跳过台词计时（AUTO_SKIP_WAIT_SECONDS 秒后自动推进到下一句）
    /// </summary>
    private IEnumerator StartBattleAutoSkip(int teamIndex)
    {
        // A real-time wait, so the timer still runs if Time.timeScale changes during battle.
        yield return new WaitForSecondsRealtime(AUTO_SKIP_WAIT_SECONDS);

        // Skips only while the line is still waiting and the component exists and is attached; a
        // dialogue closed or advanced in the meantime is left alone.
        if (_battleIsWaitingForClick[teamIndex] && _battleDialogComp[teamIndex] != null && _battleDialogComp[teamIndex].parent != null)
        {
            OnBattleDialogClicked(teamIndex);
        }

        // Clears its own handle so later code does not try to stop a finished timer.
        _battleAutoSkipCoroutine[teamIndex] = null;
    }

    /// <summary>
    /// 处理战斗对话框点击事件（由 PanelBattle 面板点击或对话框自身点击触发）
    /// </summary>
    /// <param name="teamIndex">队伍索引（0/1/2）</param>
    public void OnBattleDialogClicked(int teamIndex)
    {
        // Public entry point, so it checks the team index against the array and returns when that
        // team has no open dialogue.
        if (teamIndex < 0 || teamIndex >= _battleDialogComp.Length) return;
        if (_battleDialogComp[teamIndex] == null) return;

        // 停止该队的自动跳过计时
        if (_battleAutoSkipCoroutine[teamIndex] != null)
        {
            StopCoroutine(_battleAutoSkipCoroutine[teamIndex]);
            _battleAutoSkipCoroutine[teamIndex] = null;
        }

        // 切换到战斗页签并确保显示该队
        MainMenuController controller = UIManager.Instance.GetMainMenuController();
        if (controller != null)
        {
            // Bringing the battle tab and this team into view happens on every click, including
            // the ones auto-skip sends, so an advancing dialogue is always shown on screen.
            if (!UIManager.Instance.IsOnBattleTab())
            {
                controller.SwitchToBattleTab();
            }
            if (controller.GetCurDisplayTeamIndex() != teamIndex)
            {
                EventManager.Instance.InvokeEvent<int>(EventType.SwitchShowBattleTeam, teamIndex);
            }
        }

        // Three states: while typing, a click completes the line at once; while waiting, it moves
        // to the next line; with neither flag set, for example between lines, it does nothing.
        if (_battleIsTyping[teamIndex])
        {
            // 正在逐字显示：立即完成当前台词
            if (_battleTypingCoroutine[teamIndex] != null)
            {
                StopCoroutine(_battleTypingCoroutine[teamIndex]);
                _battleTypingCoroutine[teamIndex] = null;
            }
            // Shows the full localised line directly, so the result matches what the typewriter
            // would have finished with.
            string key = _currentBattleDialogKeys[teamIndex][_currentBattleDialogIndex[teamIndex]];
            _battleDialogMainText[teamIndex].text = LanguageManager.Instance.GetText(key);
            _battleIsTyping[teamIndex] = false;
            _battleIsWaitingForClick[teamIndex] = true;

            // 补一次自动跳过计时（因为原来的被 Stop 了）
            if (_battleAutoSkipCoroutine[teamIndex] != null)
            {
                StopCoroutine(_battleAutoSkipCoroutine[teamIndex]);
            }
            // Typing was cut short, so the timer that ShowCurrentBattleDialogText starts after
            // typing is started here as well.
            _battleAutoSkipCoroutine[teamIndex] = StartCoroutine(StartBattleAutoSkip(teamIndex));
        }
        else if (_battleIsWaitingForClick[teamIndex])
        {
            // 已显示完成：进入下一句
            _currentBattleDialogIndex[teamIndex]++;
            // Moves to the next key; when the index passes the end of the list,
            // ShowCurrentBattleDialogText closes the dialogue.
            StartCoroutine(ShowCurrentBattleDialogText(teamIndex));
        }
    }

    /// <summary>
    /// 关闭战斗对话框，恢复游戏并发送完成事件（单队版本）
    /// </summary>
    /// <param name="teamIndex">队伍索引（0/1/2）</param>
    private void CloseBattleDialog(int teamIndex)
    {
        // 通知等待者该队的对话已完成
        if (_battleDialogTcs[teamIndex] != null)
        {
            // The completion source is released first, with true, and nulled, so a second close
            // cannot complete it twice.
            _battleDialogTcs[teamIndex].TrySetResult(true);
            _battleDialogTcs[teamIndex] = null;
        }

        // 恢复该队目标角色的层级和排序层（整树恢复）
        if (_currentFighter[teamIndex] != null)
        {
            // Undoes the layer change made in ShowBattleDialog, then drops the reference so a
            // repeat close skips this step.
            _currentFighter[teamIndex].SetRendererLayer("Player");
            _currentFighter[teamIndex].ResetEntitySortingLayer();
            _currentFighter[teamIndex] = null;
        }

        if (_battleTypingCoroutine[teamIndex] != null)
        {
            StopCoroutine(_battleTypingCoroutine[teamIndex]);
            _battleTypingCoroutine[teamIndex] = null;
        }

        if (_battleAutoSkipCoroutine[teamIndex] != null)
        {
            StopCoroutine(_battleAutoSkipCoroutine[teamIndex]);
            _battleAutoSkipCoroutine[teamIndex] = null;
        }

        if (_campTabMonitorCoroutine[teamIndex] != null)
        {
            StopCoroutine(_campTabMonitorCoroutine[teamIndex]);
            _campTabMonitorCoroutine[teamIndex] = null;
        }

        if (_battleDialogComp[teamIndex] != null)
        {
            // Disposing the component removes it from the battle panel; the null slot is what
            // other checks such as GetActiveDialogTeamIndex treat as no dialogue.
            _battleDialogComp[teamIndex].Dispose();
            _battleDialogComp[teamIndex] = null;
        }

        // 恢复 AI
        ResumeGameAfterBattleDialog(teamIndex);

        // 清理该队状态
        _battleDialogMainText[teamIndex] = null;
        _currentBattleDialogKeys[teamIndex] = null;

        // 清理该队的战场面板点击事件
        PanelBattle battlePanel = UIManager.Instance.GetMainMenuController().GetPanelBattle(teamIndex);
        if (battlePanel != null)
        {
            // Removes the panel-wide click handler set in ShowBattleDialog, so later clicks on the
            // battle area no longer call OnBattleDialogClicked.
            battlePanel.RemovePanelPanelClickEvent();
        }

        // 清理该队的当前对话 key
        _currentBattleDialogKey[teamIndex] = 0;

        // 关闭该队的前景遮罩
        BackgroundManager.Instance.SetBackgroundShade(teamIndex, false);

        // 发送暂停对话关闭事件
        EventManager.Instance.InvokeEvent(EventType.OnPauseDialogClosed, teamIndex);
    }

    /// <summary>
    /// 暂停指定队的游戏（CombatManager AI 行动），对话期间生效
    /// </summary>
    /// <param name="teamIndex">队伍索引（0/1/2）</param>
    private void PauseGameForBattleDialog(int teamIndex)
    {
        // Only this team's AI is switched off; Time.timeScale and the other teams keep running.
        CombatManager.Instance.SetTeamAIEnabled(teamIndex, false);
    }

    /// <summary>
    /// 恢复指定队的游戏（CombatManager AI 行动）
    /// </summary>
    /// <param name="teamIndex">队伍索引（0/1/2）</param>
    private void ResumeGameAfterBattleDialog(int teamIndex)
    {
        // Called from CloseBattleDialog on every close path, including early exits and force-ends.
        CombatManager.Instance.SetTeamAIEnabled(teamIndex, true);
    }

    #endregion

    #region 营地任务对话（播完关闭）

    // Branch 1: 营地任务对话状态
    private GComponent _campDialogComp;    // 当前营地对话框组件
    /// <summary>
    /// Camp dialogue uses single fields, so only one camp dialogue can be open at a time.
    /// </summary>
    private GTextField _campDialogMainText; // 当前营地对话框主文本
    private List<string> _currentDialogKeys;    // 当前分页的关键词列表
    private int _currentDialogIndex;            // 当前关键词索引
    private int _currentQuestDialogKey;          // 当前正在显示的任务对话key（用于关闭时触发事件）

    // Branch 2: 逐字显示状态
    private bool _isTyping;           // 是否正在逐字显示
    private bool _isWaitingForClick;   // 是否正在等待点击推进
    private Coroutine _typingCoroutine;       // 逐字显示协程
    /// <summary>
    /// Shared by the camp and battle typewriters: 30 ms per character.
    /// </summary>
    private const int DEFAULT_TYPING_SPEED_MS = 30;  // 默认逐字速度（毫秒/字）

    /// <summary>
    /// 检查并显示营地任务对话
    /// </summary>
    /// <param name="questIndex">任务第几步</param>
    public void CheckPauseDialogQuest(int questIndex)
    {
        // Matches on QuestId alone, without the Type filter used for battle lookups; with no match
        // nothing happens.
        cfg.Game.PauseDialogDetail detail = _details.Find(x => x.QuestId == questIndex);
        if (detail == null)
        {
            return;
        }

        StartQuestDialog(detail);
    }

    /// <summary>
    /// 显示指定暂停对话（通过 Key）
    /// </summary>
    /// <param name="keyId">暂停对话Id</param>
    public void ShowPauseDialogByKey(int keyId)
    {
        // Looks up by key through LubanManager rather than searching the cached list, and logs an
        // error when the key is unknown.
        cfg.Game.PauseDialogDetail detail = LubanManager.Instance.GetPauseDialogDetail(keyId);
        if (detail == null)
        {
            Debug.LogError($"PauseDialogManager: ShowPauseDialogByKey: {keyId} is not a valid keyId");
            return;
        }
        StartQuestDialog(detail);
    }

    private void StartQuestDialog(cfg.Game.PauseDialogDetail detail)
    {
        // 停止之前可能播放的任务对话
        if (_questDialogCoroutine != null)
        {
            // Stopping the previous coroutine and ShowQuestDialog's close step together make sure
            // a new quest dialogue replaces the current one.
            StopCoroutine(_questDialogCoroutine);
        }
        _questDialogCoroutine = StartCoroutine(ShowQuestDialog(detail));
    }

    private IEnumerator ShowQuestDialog(cfg.Game.PauseDialogDetail detail)
    {
        // 避免重复创建
        if (_campDialogComp != null)
        {
            // Closing an open dialogue here still runs CloseCampDialog's key check, so replacing a
            // key-100 dialogue raises ShowGuide even if its lines were not finished.
            CloseCampDialog();
        }

        // 创建营地对话框UI
        GComponent comp = UIPackage.CreateObject("MainPackage", "Comp_CampDialog").asCom;
        LanguageManager.Instance.UpdateObjectText(comp);
        _campDialogComp = comp;
        // The dialogue is placed on the camp panel's front layer, which is also where
        // CloseCampDialog's fallback scan looks.
        UIManager.Instance.GetPanelCamp().GetFrontPanel().AddChild(comp);

        // 监听点击事件：点击背景推进对话
        comp.onClick.Clear();
        // The camp dialogue has no auto-skip timer; it advances only through this click handler.
        comp.onClick.Add(OnCampDialogBgClicked);

        // 获取关键词列表
        List<string> keys = detail.List;

        comp.SetXY(0, 0);

        // 视图
        GTextField text = comp.GetChild("Text_Main").asTextField;

        // 缓存
        _campDialogMainText = text;
        _currentDialogKeys = keys;
        _currentDialogIndex = 0;
        _currentQuestDialogKey = detail.Key; // 记录当前对话key

        // 重置逐字状态
        _isTyping = false;
        _isWaitingForClick = false;
        // 如果当前在战斗页，则切换到营地页
        if(UIManager.Instance.IsOnBattleTab())
        {
            // Raises SwitchToCampTab when the battle tab is showing, so the camp dialogue is
            // brought into view.
            EventManager.Instance.InvokeEvent(EventType.SwitchToCampTab);
        }
        // 清空文本，开始逐字显示序列
        text.text = "";

        // 等待第一句逐字显示完成
        yield return ShowCurrentDialogText();

        // 等待对话框关闭（_campDialogComp == null）
        while (_campDialogComp != null && _campDialogComp.parent != null)
        {
            // Keeps the coroutine alive until the dialogue is closed or detached, checking once
            // per frame.
            yield return null;
        }
    }

    /// <summary>
    /// 显示当前关键词（由点击推进Dialog时调用）
    /// 若当前索引已超过关键词列表长度，则关闭对话框
    /// </summary>
    private IEnumerator ShowCurrentDialogText()
    {
        // Same end-of-list rule as the battle flow: the click after the last line makes the index
        // equal to Count and closes the dialogue.
        if (_currentDialogIndex >= _currentDialogKeys.Count)
        {
            // 台词已全部播完
            CloseCampDialog();
            yield break;
        }

        string key = _currentDialogKeys[_currentDialogIndex];
        string targetText = LanguageManager.Instance.GetText(key);

        // 进入逐字显示状态
        _isTyping = true;
        _isWaitingForClick = false;
        _campDialogMainText.text = "";

        // 启动逐字显示协程
        if (_typingCoroutine != null)
        {
            StopCoroutine(_typingCoroutine);
        }
        // Any earlier typewriter is stopped first, so only one writes to the camp text at a time.
        _typingCoroutine = StartCoroutine(TypewriterEffect(targetText, DEFAULT_TYPING_SPEED_MS));

        // 等待逐字显示完毕
        yield return _typingCoroutine;

        // 逐字完成，进入等待点击状态
        _isTyping = false;
        // Unlike the battle flow, no timer starts here; the line waits for a click.
        _isWaitingForClick = true;
    }

    /// <summary>
    /// 逐字显示协程
    /// </summary>
    /// <param name="text">目标文字</param>
    /// <param name="speedMsPerChar">每个字符的显示间隔（毫秒）</param>
    private IEnumerator TypewriterEffect(string text, int speedMsPerChar)
    {
        _campDialogMainText.text = "";

        int charCount = 0;
        // Real-time waits at 30 ms per character, the same timing as BattleTypewriterEffect.
        WaitForSecondsRealtime waitRealtime = new WaitForSecondsRealtime(speedMsPerChar / 1000f);

        foreach (char c in text)
        {
            charCount++;
            _campDialogMainText.text = text.Substring(0, charCount);
            yield return waitRealtime;
        }

        // 逐字完成，清除协程引用
        _typingCoroutine = null;
    }

    /// <summary>
    /// 营地对话框背景点击推进 / 立即显示
    /// </summary>
    private void OnCampDialogBgClicked()
    {
        // Ignores clicks that arrive after the dialogue has already been closed.
        if (_campDialogComp == null) return;

        if (_isTyping)
        {
            // 正在逐字显示：立即完成当前台词
            if (_typingCoroutine != null)
            {
                StopCoroutine(_typingCoroutine);
                _typingCoroutine = null;
            }
            // Shows the whole current line at once; the next click then moves the index forward.
            string key = _currentDialogKeys[_currentDialogIndex];
            _campDialogMainText.text = LanguageManager.Instance.GetText(key);
            _isTyping = false;
            _isWaitingForClick = true;  // 设置为等待点击状态
        }
        else if (_isWaitingForClick)
        {
            // 已显示完成：进入下一句
            _currentDialogIndex++;
            // Moves to the next key; once the index is past the end, ShowCurrentDialogText closes
            // the dialogue.
            StartCoroutine(ShowCurrentDialogText());
        }
    }
    /// <summary>
    /// 关闭营地对话框
    /// - 关闭所有对话框实例
    /// - 触发ShowGuide事件
    /// </summary>
    private void CloseCampDialog()
    {
        // 方式1：通过缓存引用关闭（正常流程）
        if (_campDialogComp != null)
        {
            // The normal path, taken whenever a cached reference exists.
            _campDialogComp.Dispose();
            _campDialogComp = null;
        }
        // 方式2：兜底清理（通过扫描FrontPanel子对象）
        else
        {
            GComponent frontPanel = UIManager.Instance.GetPanelCamp()?.GetFrontPanel();
            if (frontPanel != null)
            {
                // 倒序遍历：避免Dispose时索引偏移问题
                for (int i = frontPanel.numChildren - 1; i >= 0; i--)
                {
                    var child = frontPanel.GetChildAt(i);
                    // Matches children named Comp_CampDialog that are not already disposed, so a
                    // repeat scan does not dispose anything twice.
                    if (child != null && child.name == "Comp_CampDialog" && !child._disposed)
                    {
                        child.Dispose();
                        Debug.LogWarning("[CampDialog] 兜底清理了孤儿对话框");
                    }
                }
            }
        }

        // 清理状态
        _campDialogMainText = null;
        _currentDialogKeys = null;

        // 触发任务对话播完事件
        // 特判：对话 Key=100 播完后触发引导
        if (_currentQuestDialogKey == 100)
        {
            // The only key with an extra action on close: key 100 raises ShowGuide with 400.
            // Callers that must not raise it set the key to 0 first.
            EventManager.Instance.InvokeEvent(EventType.ShowGuide, 400);
        }
        _currentQuestDialogKey = 0;
    }

    /// <summary>
    /// 获取当前激活的对话队伍索引（返回首个匹配，-1 表示无对话）
    /// 用于队伍战失败后判断哪个队有对话（包括挽留对话）
    /// </summary>
    public int GetActiveDialogTeamIndex()
    {
        // Returns the lowest team index with an attached dialogue; if teams 1 and 2 both have one
        // open, this gives 1.
        for (int i = 0; i < _battleDialogComp.Length; i++)
        {
            if (_battleDialogComp[i] != null && _battleDialogComp[i].parent != null)
            {
                return i;
            }
        }
        return -1;
    }

    // Branch 3: 当前战斗对话状态
    private GComponent[] _battleDialogComp = new GComponent[3];       // 当前战斗对话框组件
    /// <summary>
    /// Each of these battle arrays has three slots indexed by team 0–2; a null or zero slot means
    /// that team has no dialogue, or no value for it.
    /// </summary>
    private GTextField[] _battleDialogMainText = new GTextField[3];   // 当前战斗对话框台词文本
    private List<string>[] _currentBattleDialogKeys = new List<string>[3];   // 当前分页的关键词列表
    /// <summary>
    /// Starts at 0 for each new dialogue and is only incremented by OnBattleDialogClicked.
    /// </summary>
    private int[] _currentBattleDialogIndex = new int[3];         // 当前关键词索引
    private bool[] _battleIsTyping = new bool[3];             // 战斗对话框是否正在逐字显示
    private bool[] _battleIsWaitingForClick = new bool[3];    // 战斗对话框是否等待点击推进
    /// <summary>
    /// Cleared by BattleTypewriterEffect when it finishes and by the click and close paths when
    /// they stop it.
    /// </summary>
    private Coroutine[] _battleTypingCoroutine = new Coroutine[3];    // 战斗对话框逐字协程

    // Branch 4: 当前触发该对话框的pauseDialoguekey (BATTLE) 用于判断是否处理后续
    private int[] _currentBattleDialogKey = new int[3];

    // 当前对话发生位置的角色实体（用于恢复 sortingLayer）
    private FighterEntity[] _currentFighter = new FighterEntity[3];

    #endregion
}
