/*
 * Runs a three-slot quest panel: SetMenu finds the slot texts, buttons, tick images and
 * controllers, hooks the quest and screen events, and starts a one-second polling timer. While the
 * "OpenInfo" controller is on index 1 (expanded), RefreshInfo picks up to three quests and stores
 * their ids in _displayQuestIds, padded with -1. A 12-second coroutine flips each filled slot
 * between a type-and-title line and its task details, and text wider than its slot is scrolled by
 * a coroutine for that slot. Collapsing stops these coroutines and puts the text back. Clicking a
 * slot button maps it to a slot with GetRealIndex and opens that quest in the quest tab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using cfg.Camp;
using cfg.Quest;
using DG.Tweening;
using FairyGUI;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;

/// <summary>
///     右上角的小窗口 快速任务
/// </summary>
public class QuickQuestView : MonoBehaviour
{
    /// <summary>
    /// Holds one component per "Text_QuestSlot1..3", in slot order. Every other per-slot list here
    /// uses the same 0..2 index.
    /// </summary>
    private List<GComponent> _questTextList = new(); // 任务描述文本
    /// <summary>
    /// RefreshInfo fills this with the real quest ids first, then -1 for the rest of the slots.
    /// Every reader treats an id of 0 or below as an empty slot.
    /// </summary>
    private List<int> _displayQuestIds = new(3); // 每个槽位展示的任务 ID（-1 = 无任务）
    /// <summary>
    /// RefreshInfo adds entries only for filled slots, so the count can be below three. Code that
    /// reads it either checks the count or reads only slots with a positive id, and those are
    /// exactly the filled ones.
    /// </summary>
    private List<bool> _showTaskText = new(3); // 每个槽位当前显示的文本类型：false=类型+标题，true=明细

    // 水平滚动相关
    private List<Coroutine> _scrollCoroutines = new(3); // 每个槽位的滚动协程
    /// <summary>
    /// StartHorizontalScrollIfNeeded resets this to 0 before each scroll, and the text is put back
    /// to it whenever a slot's scroll stops.
    /// </summary>
    private List<float> _originalTextX = new(3); // 每个槽位的原始X位置

    private GComponent _menu;

    //Controller
    private Controller _statusController;
    private Controller _questNumController;
    private Controller _openInfoController; // 0=收起，1=展开
    private Transition _newQuestTransition;
    private Transition _hideNewQuestTransition;
    /// <summary>
    /// Set only after ShowNewQuest has played, and cleared when HideNewQuest plays. This keeps the
    /// hide transition to once for each show.
    /// </summary>
    private bool _hasPlayedNewQuestAnim;
    private List<GImage> _tickImages; // 完成图标列表

    // 文本切换相关
    private Coroutine _textCycleCoroutine; // 文本切换协程

    /// <summary>
    /// This is the entry point, and every other member depends on _menu and the controllers it
    /// sets. InitComponent runs before InitRegister, so any event handler finds its controllers
    /// ready.
    /// </summary>
    public void SetMenu(GComponent com)
    {
        _menu = com;
        InitComponent();
        InitRegister();
    }

    private void InitRegister()
    {
        EventManager.Instance.RegisterEvent(EventType.AddQuest, OnNewQuestAdded);
        EventManager.Instance.RegisterEvent(EventType.RefreshMarkedQuests, RefreshInfo);
        EventManager.Instance.RegisterEvent(EventType.RefreshQuest, RefreshInfo);
        EventManager.Instance.RegisterEvent(EventType.OnStartGameComplete, OnStartGameComplete);
        EventManager.Instance.RegisterEvent(EventType.OpenQuestTab, OnQuestTabOpened);
        EventManager.Instance.RegisterEvent(EventType.ReturnToMainScreen, OnReturnToMainScreen);
    }

    /// <summary>
    /// Mirrors InitRegister. It also removes the polling timer, so the timer callback cannot run
    /// after the object is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        // 注销事件监听
        EventManager.Instance.RemoveEvent(EventType.AddQuest, OnNewQuestAdded);
        EventManager.Instance.RemoveEvent(EventType.RefreshMarkedQuests, RefreshInfo);
        EventManager.Instance.RemoveEvent(EventType.RefreshQuest, RefreshInfo);
        EventManager.Instance.RemoveEvent(EventType.OnStartGameComplete, OnStartGameComplete);
        EventManager.Instance.RemoveEvent(EventType.OpenQuestTab, OnQuestTabOpened);
        EventManager.Instance.RemoveEvent(EventType.ReturnToMainScreen, OnReturnToMainScreen);
        StopQuestTaskPolling();

        // 清理协程
        CleanupTextCycle();
        CleanupScrollCoroutines();

        // 清理引用
        _menu = null;
        _questTextList.Clear();
        _tickImages.Clear();
        _scrollCoroutines.Clear();
        _originalTextX.Clear();
        _displayQuestIds.Clear();
        _showTaskText.Clear();
        _statusController = null;
        _questNumController = null;
        _openInfoController = null;
        _newQuestTransition = null;
        _hideNewQuestTransition = null;
    }

    private void CleanupTextCycle()
    {
        if (_textCycleCoroutine != null)
        {
            try { StopCoroutine(_textCycleCoroutine); } catch { }
            _textCycleCoroutine = null;
        }
    }

    private void CleanupScrollCoroutines()
    {
        if (_scrollCoroutines == null) return;

        // i caches the count. For each slot, the loop stops its scroll and puts its text back at
        // the stored x. It skips any slot whose component or text field is missing or disposed.
        for (int i = _scrollCoroutines.Count, j = 0; j < i; j++)
        {
            var coroutine = _scrollCoroutines[j];
            if (coroutine != null)
            {
                try { StopCoroutine(coroutine); } catch { }
                _scrollCoroutines[j] = null;
            }

            if (j >= _questTextList.Count) continue;
            var component = _questTextList[j];
            if (component == null || component.isDisposed) continue;

            var text = component.GetChild("Text");
            if (text == null || text.isDisposed) continue;

            var richText = text as GRichTextField;
            if (richText == null || j >= _originalTextX.Count) continue;

            try { richText.x = _originalTextX[j]; } catch { }
        }
    }

    private void InitComponent()
    {
        // Adds one entry per slot for slots 1..3, so the parallel lists line up on index 0..2.
        _tickImages = new List<GImage>(3);
        _showTaskText = new List<bool>(3);

        for (var i = 1; i <= 3; i++)
        {
            var com = _menu.GetChild($"Text_QuestSlot{i}").asCom;
            _questTextList.Add(com);
            _showTaskText.Add(false);
            _originalTextX.Add(0);
            _scrollCoroutines.Add(null);
        }

        _statusController = _menu.GetController("QuestStatus");
        _questNumController = _menu.GetController("QuestNum");
        _openInfoController = _menu.GetController("OpenInfo");
        _newQuestTransition = _menu.GetTransition("ShowNewQuest");
        _hideNewQuestTransition = _menu.GetTransition("HideNewQuest");

        // Switching between collapsed and expanded runs OnOpenInfoChanged.
        _openInfoController.onChanged.Add(OnOpenInfoChanged);

        for (var i = 1; i <= 3; i++)
        {
            var btn = _menu.GetChild($"Btn_Quest{i}").asButton;
            // A C# for-loop variable is shared across iterations, so this copy gives each click
            // handler its own button number from 1 to 3.
            var index = i;
            btn.onClick.Add(() =>
            {
                ShowQuest(index);
            });

            var img = _menu.GetChild($"Image_Complete{i}").asImage;
            _tickImages.Add(img);
        }

        // Polling starts as soon as the components exist. RefreshQuestTask returns at once until
        // the panel is expanded.
        StartQuestTaskPolling();
    }

    private void StartQuestTaskPolling()
    {
        // Removing first leaves a single timer even if this is called again. A repeat count of 0
        // makes FairyGUI repeat the timer every second with no limit.
        Timers.inst.Remove(RefreshQuestTaskTimer);
        Timers.inst.Add(1f, 0, RefreshQuestTaskTimer);
    }

    private void StopQuestTaskPolling()
    {
        Timers.inst.Remove(RefreshQuestTaskTimer);
    }

    private void RefreshQuestTaskTimer(object _)
    {
        // `this == null` uses Unity's overloaded equality, which is true once the MonoBehaviour is
        // destroyed. A late timer tick then does nothing.
        if (this == null || _menu == null) return;

        try
        {
            RefreshQuestTask();
        }
        catch
        {
            // 忽略销毁过程中的异常
        }
    }

    /// <summary>
    /// If the quest tab is already on screen, no animation plays and the flag is cleared, so a
    /// later tab-open or return event plays no hide transition.
    /// </summary>
    private void OnNewQuestAdded()
    {
        if (IsQuestTabOpen())
        {
            _hasPlayedNewQuestAnim = false;
            return;
        }

        _newQuestTransition.Play();
        _hasPlayedNewQuestAnim = true;
    }

    /// <summary>
    /// True only when the center view is the BoneFire building, the quest view is a BoneFireView,
    /// and its page controller is on the "Quest" page.
    /// </summary>
    private bool IsQuestTabOpen()
    {
        var curView = UIManager.Instance.GetCurrentCenterViewType();
        if (curView != BuildingType.BoneFire) return false;
        if (UIManager.Instance.GetView(TabType.Quest) is not BoneFireView boneFireView) return false;
        return boneFireView.GetPageController().selectedPage == "Quest";
    }

    private void OnQuestTabOpened()
    {
        if (_hasPlayedNewQuestAnim)
        {
            _hideNewQuestTransition?.Play();
            _hasPlayedNewQuestAnim = false;
        }
    }

    private void OnReturnToMainScreen()
    {
        if (_hasPlayedNewQuestAnim)
        {
            _hideNewQuestTransition?.Play();
            _hasPlayedNewQuestAnim = false;
        }
    }

    private void OnOpenInfoChanged()
    {
        // On expand, the content is rebuilt first, then the text cycle restarts, so the 12-second
        // wait starts again from zero. Each slot is then checked for overflow.
        if (_openInfoController.selectedIndex == 1)
        {
            RefreshInfo();

            // 准备文本切换
            if (_textCycleCoroutine != null)
            {
                StopCoroutine(_textCycleCoroutine);
            }

            _textCycleCoroutine = StartCoroutine(TextCycleCoroutine());

            for (var i = 0; i < _displayQuestIds.Count && i < _questTextList.Count; i++)
            {
                StartHorizontalScrollIfNeeded(i);
            }
        }
        else
        {
            // 停止文本切换
            if (_textCycleCoroutine != null)
            {
                StopCoroutine(_textCycleCoroutine);
                _textCycleCoroutine = null;
            }

            // 停止所有水平滚动并重置文本位置
            for (var i = 0; i < _scrollCoroutines.Count; i++)
            {
                StopHorizontalScrollForSlot(i);

                // 恢复文本到原始位置
                if (i < _questTextList.Count)
                {
                    // On collapse, each slot's scroll stops and its text goes back to the stored
                    // x.
                    var richText = _questTextList[i].GetChild("Text").asRichTextField;
                    if (i >= _originalTextX.Count) continue;
                    richText.x = _originalTextX[i];
                }
            }
        }
    }

    private void RefreshInfo()
    {
        // While collapsed this returns at once. Events that arrive while collapsed change nothing,
        // because expanding calls this method again.
        if (_openInfoController.selectedIndex != 1) return;

        _displayQuestIds.Clear();
        _showTaskText.Clear();

        var markedQuestIds = QuestManager.Instance.GetMarkedQuestIds();
        var allQuests = QuestManager.Instance.GetAllQuests();

        UpdateQuestEmptyStatus(allQuests);

        var displayQuests = new List<QuestObject>();
        // Type 1 is treated as the main quest, the same value GetQuestTypeText uses for the
        // main-quest label.
        var mainQuests = allQuests.Where(q => q.Type == 1).ToList();

        // 第一条是主线任务，第二第三条从标记任务里获取
        if (markedQuestIds.Count > 0)
        {
            // Keeps the order of the marked ids and drops any id with no matching quest.
            var markedQuests = markedQuestIds
                .Select(id => allQuests.FirstOrDefault(q => q.QuestId == id))
                .Where(q => q != null)
                .ToList();

            // Example: marked [A, B, C] with no main quest among them and main quest M available
            // gives [M, A, B]. Marked [M, A, B, C] gives the first three, [M, A, B].
            var hasMainQuest = markedQuests.Any(q => q.Type == 1);
            if (!hasMainQuest && mainQuests.Count > 0)
            {
                displayQuests.Add(mainQuests[0]);
                foreach (var quest in markedQuests)
                {
                    if (displayQuests.Count >= 3) break;
                    displayQuests.Add(quest);
                }
            }
            else
            {
                displayQuests.AddRange(markedQuests.Take(3));
            }

            // The QuestNum page is the count minus one, so one quest gives page 0 and three give
            // page 2.
            _questNumController.selectedIndex = displayQuests.Count - 1;
        }
        else
        {
            if (allQuests.Count > 0)
            {
                // 第一条是主线任务
                if (mainQuests.Count > 0)
                {
                    displayQuests.Add(mainQuests[0]);
                }

                // 第二第三条
                foreach (var quest in allQuests)
                {
                    if (displayQuests.Count >= 3) break;
                    // Contains skips the main quest added above so it is not listed twice.
                    // Example: allQuests [S1, M, S2, S3] gives [M, S1, S2].
                    if (!displayQuests.Contains(quest))
                    {
                        displayQuests.Add(quest);
                    }
                }
            }

            // 计算实际显示的任务数量，确保有足够的槽位
            var displayCount = Math.Min(displayQuests.Count, 3);
            // With no quests this stays on page 0, and every slot is padded as empty below.
            _questNumController.selectedIndex = displayCount > 0 ? displayCount - 1 : 0;
        }

        foreach (var quest in displayQuests)
        {
            _displayQuestIds.Add(quest.QuestId);
            _showTaskText.Add(false);
        }

        // Each unused slot has its text cleared, its scroll stopped and its position reset before
        // it gets -1.
        for (var i = _displayQuestIds.Count; i < _questTextList.Count; i++)
        {
            var text = _questTextList[i].GetChild("Text").asRichTextField;
            text.text = string.Empty;
            StopHorizontalScrollForSlot(i);

            if (i < _originalTextX.Count)
            {
                text.x = _originalTextX[i];
            }
            _displayQuestIds.Add(-1);
        }

        // Only ticks of empty slots are hidden here. RefreshTask sets the ticks of filled slots to
        // match completeness.
        for (var i = 0; i < _tickImages.Count; i++)
        {
            if (i >= _displayQuestIds.Count || _displayQuestIds[i] <= 0)
            {
                _tickImages[i].visible = false;
            }
        }

        // Ticks are updated before the texts are rebuilt.
        RefreshTask();
        UpdateQuestTextDisplayForAllSlots();
    }

    /// <summary>
    /// Joins each task's text with a newline. A null quest, or a quest with no tasks, gives an
    /// empty string.
    /// </summary>
    private string GetQuestTaskText(QuestObject quest)
    {
        if (quest == null || quest.Tasks == null || quest.Tasks.Count == 0)
        {
            return string.Empty;
        }

        var builder = new System.Text.StringBuilder();
        for (var i = 0; i < quest.Tasks.Count; i++)
        {
            if (i > 0)
            {
                builder.Append("\n");
            }

            builder.Append(quest.Tasks[i].GetText());
        }

        return builder.ToString();
    }

    /// <summary>
    /// Builds a FairyGUI color tag around the bracketed localized type name. Type 1 uses the
    /// main-quest color and every other type the side-quest color. Types other than 1, 2 and 4 look
    /// up the key "Unknown".
    /// </summary>
    private string GetQuestTypeText(int questType)
    {
        var typeKey = questType switch
        {
            1 => "Quest/MainQuest",
            2 => "Quest/SideQuest",
            4 => "Quest/RandomQuest",
            _ => "Unknown"
        };

        var typeColorKey = questType switch
        {
            1 => GlobalConfig.MainQuestColor,
            2 => GlobalConfig.SideQuestColor,
            4 => GlobalConfig.SideQuestColor,
            _ => GlobalConfig.SideQuestColor
        };

        return "[color=" + typeColorKey + "][" + LanguageManager.Instance.GetText(typeKey) + "] [/color]";
    }

    /// <summary>
    /// questIndex is the 1-based button number, not a slot index.
    /// </summary>
    private void ShowQuest(int questIndex)
    {
        var realIndex = GetRealIndex(questIndex);
        if (realIndex < 0 || realIndex >= _displayQuestIds.Count) return;

        var questId = _displayQuestIds[realIndex];
        if (questId <= 0) return;

        // Continues only if both the quest tab and the BoneFire view exist. The view is shown and
        // switched to the quest tab before the quest is selected.
        if (!TryOpenQuestTab(out var questTab, out var boneFireView)) return;

        questTab.ShowQuest(questId);
        EventManager.Instance.InvokeEvent(EventType.ClickQuickQuest);
    }

    private bool TryOpenQuestTab(out QuestTab questTab, out BoneFireView boneFireView)
    {
        questTab = UIManager.Instance.GetTab(TabType.Quest) as QuestTab;
        boneFireView = UIManager.Instance.GetView(TabType.Quest) as BoneFireView;
        if (questTab == null || boneFireView == null) return false;

        UIManager.Instance.ShowView(BuildingType.BoneFire);
        boneFireView.SwitchToQuestTab();
        return true;
    }

    /// <summary>
    /// Maps a button number to a slot index through the QuestNum page, with the count clamped to
    /// 1..3. With one quest, every button gives slot 0. With two, button 1 gives 0 and any other
    /// gives 1. With three, buttons 1, 2 and 3 give slots 0, 2 and 1.
    /// </summary>
    private int GetRealIndex(int index)
    {
        var displayCount = Mathf.Clamp(_questNumController.selectedIndex + 1, 1, 3);

        return displayCount switch
        {
            1 => 0,
            2 => index == 1 ? 0 : 1,
            _ => index switch
            {
                2 => 2,
                3 => 1,
                _ => 0
            }
        };
    }

    /// <summary>
    /// Loops until it is stopped by a collapse or by destroy. Every 12 seconds it flips the text
    /// mode of each filled slot, and does nothing while collapsed.
    /// </summary>
    private IEnumerator TextCycleCoroutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(12f);

            if (_openInfoController.selectedIndex == 1)
            {
                for (var i = 0; i < _displayQuestIds.Count && i < _showTaskText.Count; i++)
                {
                    if (_displayQuestIds[i] > 0)
                    {
                        _showTaskText[i] = !_showTaskText[i];
                    }
                }
                UpdateQuestTextDisplayForAllSlots();
            }
        }
    }

    /// <summary>
    /// Shows task details when the slot is flipped and its quest is still in QuestManager's list.
    /// Otherwise, or when the quest is not found, it shows the type prefix followed by the
    /// localized title from config.
    /// </summary>
    private void UpdateQuestTextDisplay(int slotIndex)
    {
        if (slotIndex >= _displayQuestIds.Count || slotIndex >= _questTextList.Count) return;

        var questId = _displayQuestIds[slotIndex];
        if (questId <= 0) return;

        var detail = LubanManager.Instance.GetQuestDetail(questId);

        var questMap = new Dictionary<int, QuestObject>();
        var allQuests = QuestManager.Instance.GetAllQuests();
        foreach (var quest in allQuests)
        {
            questMap[quest.QuestId] = quest;
        }

        var content = string.Empty;
        if (_showTaskText[slotIndex] && questMap.TryGetValue(questId, out var questObj))
        {
            content = GetQuestTaskText(questObj);
        }
        else
        {
            content = GetQuestTypeText(detail.QuestType) + LanguageManager.Instance.GetText(detail.TitleKey);
        }

        var textField = _questTextList[slotIndex].GetChild("Text").asRichTextField;
        // Returning on identical text keeps the one-second poll from restarting a running scroll.
        if (textField.text == content) return;

        textField.text = content;
        // New content can change the text width, so whether to scroll is worked out again.
        StartHorizontalScrollIfNeeded(slotIndex);
    }

    private void UpdateQuestTextDisplayForAllSlots()
    {
        for (var i = 0; i < _displayQuestIds.Count && i < _questTextList.Count; i++)
        {
            if (_displayQuestIds[i] <= 0) continue;
            UpdateQuestTextDisplay(i);
        }
    }

    private void OnStartGameComplete()
    {
        // Setting index 1 expands the panel. Through the onChanged hook, that runs
        // OnOpenInfoChanged.
        _openInfoController.selectedIndex = 1;
    }

    /// <summary>
    /// Runs every second from the timer. Texts are rebuilt when a tick changed or when any filled
    /// slot shows details, so task progress text stays current.
    /// </summary>
    private void RefreshQuestTask()
    {
        if (_openInfoController == null || _openInfoController.selectedIndex != 1)
        {
            return;
        }

        var taskChanged = RefreshTask();
        var hasExpandedSlot = false;
        for (var i = 0; i < _displayQuestIds.Count && i < _showTaskText.Count; i++)
        {
            if (_displayQuestIds[i] > 0 && _showTaskText[i])
            {
                hasExpandedSlot = true;
                break;
            }
        }

        if (taskChanged || hasExpandedSlot)
        {
            UpdateQuestTextDisplayForAllSlots();
        }
    }

    /// <summary>
    /// Sets each filled slot's tick to match the quest's completeness and returns whether any tick
    /// changed. Quests no longer found keep their current tick state.
    /// </summary>
    private bool RefreshTask()
    {
        if (_openInfoController.selectedIndex != 1)
        {
            return false;
        }

        var hasChanges = false;
        for (var i = 0; i < _displayQuestIds.Count && i < _tickImages.Count; i++)
        {
            var questId = _displayQuestIds[i];
            if (questId <= 0) continue;
            var quest = QuestManager.Instance.GetQuestById(questId);
            if (quest == null) continue;

            var complete = quest.GetCompleteness();
            if (_tickImages[i].visible == complete) continue;

            _tickImages[i].visible = complete;
            hasChanges = true;
        }

        return hasChanges;
    }

    /// <summary>
    /// Any running scroll for the slot is stopped first, and its origin is reset to 0. Example:
    /// text 300 wide in a slot 200 wide overflows by 100, so it scrolls from x 0 to x -100. Text
    /// that fits is simply placed at 0.
    /// </summary>
    private void StartHorizontalScrollIfNeeded(int slotIndex)
    {
        var textField = _questTextList[slotIndex].GetChild("Text").asRichTextField;
        StopHorizontalScrollForSlot(slotIndex);

        _originalTextX[slotIndex] = 0;

        var textWidth = textField.textWidth;
        var containerWidth = _questTextList[slotIndex].width;

        if (textWidth > containerWidth)
        {
            var overflowWidth = textWidth - containerWidth;
            _scrollCoroutines[slotIndex] = StartCoroutine(
                HorizontalScrollCoroutine(slotIndex, textField, overflowWidth, _originalTextX[slotIndex]));
        }
        else
        {
            textField.x = _originalTextX[slotIndex];
        }
    }

    private void StopHorizontalScrollForSlot(int slotIndex)
    {
        if (slotIndex < 0 || slotIndex >= _scrollCoroutines.Count) return;

        var coroutine = _scrollCoroutines[slotIndex];
        if (coroutine != null)
        {
            try { StopCoroutine(coroutine); } catch { }
            _scrollCoroutines[slotIndex] = null;
        }
    }

    /// <summary>
    /// Each cycle waits 2 seconds, slides left by the overflow over 2 seconds, holds for 2 seconds,
    /// then jumps back. It uses unscaled time, so the time scale does not affect it. On exit it
    /// restores x and clears its own entry in _scrollCoroutines.
    /// </summary>
    private IEnumerator HorizontalScrollCoroutine(int slotIndex, GRichTextField textField, float overflowWidth, float originalX)
    {
        // The condition is checked once per cycle. The loop ends when the panel collapses or the
        // slot becomes empty.
        while (_openInfoController != null
               && _openInfoController.selectedIndex == 1
               && slotIndex < _displayQuestIds.Count
               && _displayQuestIds[slotIndex] > 0)
        {
            yield return new WaitForSecondsRealtime(2);

            var duration = 2f;
            var elapsed = 0f;
            var startX = originalX;
            var targetX = originalX - overflowWidth;

            while (elapsed < duration)
            {
                elapsed += Time.unscaledDeltaTime;
                var t = Mathf.Clamp01(elapsed / duration);
                textField.x = Mathf.Lerp(startX, targetX, t);
                yield return null;
            }

            textField.x = targetX;
            yield return new WaitForSecondsRealtime(2);

            // 快速恢复
            textField.x = originalX;
            yield return null;
        }

        if (textField != null)
        {
            textField.x = originalX;
        }

        if (slotIndex >= 0 && slotIndex < _scrollCoroutines.Count)
        {
            _scrollCoroutines[slotIndex] = null;
        }
    }

    private void UpdateQuestEmptyStatus(List<QuestObject> allQuests)
    {
        // Page 0 means there are no quests at all, and page 1 means at least one exists.
        _statusController.selectedIndex = allQuests.Count == 0 ? 0 : 1;
    }
}
