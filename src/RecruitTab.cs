/*
 * Drives the tavern recruit tab. It lists the recruitable fighters held by TavernManager, filtered
 * by rank, and shows the selected one in a RecruitCharWindow. It offers single and tenfold paid
 * refreshes, which spawn passengers. It keeps a row of wine slots in step with TavernManager's
 * configured wine and fills a countdown on today's active slot. The constructor wires every
 * control and builds the list once; ShowTab starts repeating timers and the dialog coroutine, and
 * HideTab stops them. Registered events rebuild the list, button states and wine row, and both
 * refresh paths share one cooldown flag, so neither can start while the other's run is pending.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using cfg.Fighter;
using Cysharp.Threading.Tasks;
using FairyGUI;
using UnityEngine;

public class RecruitTab : TabBase
{

    /// <summary>
    /// Stores the panel and wires every child control at once, so the tab is usable before ShowTab
    /// is first called.
    /// </summary>
    public RecruitTab(GComponent panel)
    {
        _menu = panel;
        InitComponent();
    }

    private void InitComponent()
    {
        _charList = _menu.GetChild("List_Char").asList;
        _charList.onClickItem.Add(OnCharacterClick);

        // Both refresh buttons are optional: when the panel lacks one, its field stays null and
        // the state and tooltip updaters return early for it.
        var refreshButton = _menu.GetChild("Btn_Refresh").asButton;
        if (refreshButton != null)
        {
            refreshButton.onClick.Add(OnRefreshButtonClick);
            _btnRefresh = refreshButton;
        }

        var refresh10Button = _menu.GetChild("Btn_Refresh10").asButton;
        if (refresh10Button != null)
        {
            refresh10Button.onClick.Add(OnRefresh10ButtonClick);
            _btnRefresh10 = refresh10Button;
        }

        _menu.GetChild("Btn_Remove").asButton.onClick.Add(OnRemoveCharacter);
        _maxRecruitNumText = _menu.GetChild("Text_Max").asTextField;
        _btnFilterAll = _menu.GetChild("Btn_All").asButton;
        _charFilter = _menu.GetChild("List_Filter").asList;
        // InitFilter must follow the two assignments above, because it registers handlers on them
        // and SetRankFilter sets their selected state.
        InitFilter();
        _wineList = _menu.GetChild("List_Wine").asList;
        // 开始时隐藏列表的文字
        for (var i = 0; i < _wineList.numChildren; i++)
        {
            _wineList.GetChildAt(i).asButton.GetChild("Text_Num").asTextField.text = "";
        }

        _wineDescText = _menu.GetChild("Text_WineDesc").asTextField;
        // Runs after _wineDescText is fetched, because it writes the description of the resolved
        // wine.
        InitWineList();
        // The character window is created before LoadRecruitList below, which selects the first
        // fighter into it.
        _charWindow = new RecruitCharWindow(_menu.GetChild("Comp_CharWindow").asCom);

        _dialogOpenTran = _menu.GetTransition("DialogOpen");
        _dialogCloseTran = _menu.GetTransition("DialogClose");
        _ringBellTran = _menu.GetTransition("RingBell");
        _dialogText = _menu.GetChild("Text_Dialog").asTextField;

        _menu.GetChild("Btn_RemoveAll").onClick.Add(RemoveAllCharacters);

        LoadRecruitList();
        UpdateCostTextColor();
        // LoadRecruitList has just selected a fighter, but this clears the window and
        // _selectedFighter, so the tab starts with nothing shown until ShowTab picks the first
        // fighter.
        ResetCharWindow();
    }

    /// <summary>
    /// Starts at rank 0, meaning no rank filter, without rebuilding the list, since LoadRecruitList
    /// has not run yet.
    /// </summary>
    private void InitFilter()
    {
        if (_btnFilterAll != null)
        {
            _btnFilterAll.onClick.Add(OnFilterAllButtonClick);
        }

        if (_charFilter != null)
        {
            _charFilter.onClickItem.Add(OnFilterRankButtonClick);
        }

        SetRankFilter(0, false);
    }

    private void ResetCharWindow()
    {
        _charWindow.Reset();
        _selectedFighter = null;
    }

    /// <summary>
    /// Asks TavernManager to resolve a valid configured wine first, then draws the slots and points
    /// the list's selection and description at that resolved index.
    /// </summary>
    private void InitWineList()
    {
        if (_wineList == null)
        {
            return;
        }

        _wineList.onClickItem.Add(OnWineClick);
        var selectedIndex = TavernManager.Instance.EnsureValidConfiguredWine();
        RefreshWineButtons();
        _wineList.selectedIndex = selectedIndex;
        UpdateWineDesc(selectedIndex);
    }

    /// <summary>
    /// With FairyGUI Timers a repeat count of 0 repeats until removed, and HideTab removes all
    /// three callbacks. Quest tasks refresh every second, the wine fill every three seconds and the
    /// reset tooltip every second. The last two also run once right away, so the tab is current on
    /// open.
    /// </summary>
    public void ShowTab()
    {
        Timers.inst.Add(1f, 0, OnRefreshQuestTasksTimer);
        ResetCharWindow();
        Timers.inst.Add(3f, 0, UpdateWineVisual);
        UpdateWineVisual(null);
        UpdateCostTextColor();
        UpdateRefreshTimeTooltip(null);
        Timers.inst.Add(1f, 0, UpdateRefreshTimeTooltip);
        if (_selectedFighter == null && _charList != null && _charList.numChildren > 0)
        {
            SelectFirstCharacter();
        }

        // Any running dialog loop is stopped first, so reopening the tab never leaves two loops
        // writing to the dialog text.
        if (_dialogTimerCoroutine != null)
        {
            StopCoroutine(_dialogTimerCoroutine);
        }

        _dialogTimerCoroutine = StartCoroutine(DialogTimerRoutine());
    }

    /// <summary>
    /// Undoes ShowTab by removing its three timers and stopping both coroutines, then drops the
    /// selection.
    /// </summary>
    public void HideTab()
    {
        Timers.inst.Remove(OnRefreshQuestTasksTimer);
        Timers.inst.Remove(UpdateWineVisual);
        Timers.inst.Remove(UpdateRefreshTimeTooltip);
        if (_dialogTimerCoroutine != null)
        {
            StopCoroutine(_dialogTimerCoroutine);
            _dialogTimerCoroutine = null;
        }

        if (_typeWriterCoroutine != null)
        {
            StopCoroutine(_typeWriterCoroutine);
            _typeWriterCoroutine = null;
        }

        ResetCharWindow();
        ClearCharListSelection();
    }

    /// <summary>清除角色列表中的选中状态，避免从其他标签页切回来时仍高亮之前选中的人物。</summary>
    private void ClearCharListSelection()
    {
        if (_charList == null)
        {
            return;
        }

        for (var i = 0; i < _charList.numChildren; i++)
        {
            var btn = _charList.GetChildAt(i)?.asButton;
            if (btn != null)
            {
                btn.selected = false;
            }
        }
    }

    /// <summary>
    /// Each handler registered here is removed in UnRegisterListener with the same event type and
    /// method; keep the two lists in step when adding events.
    /// </summary>
    protected override void RegisterListener()
    {
        EventManager.Instance.RegisterEvent(EventType.RefreshRecruitList, LoadRecruitList);
        EventManager.Instance.RegisterEvent(EventType.RefreshGoldCurrency, RefreshButtons);
        EventManager.Instance.RegisterEvent(EventType.RefreshMaterial, OnWineInventoryChanged);
        EventManager.Instance.RegisterEvent(EventType.OnNewDay, OnNewDayRefreshWineVisual);
        EventManager.Instance.RegisterEvent(EventType.RecruitChooseFirst, SelectFirstCharacter);
    }

    protected override void UnRegisterListener()
    {
        EventManager.Instance.RemoveEvent(EventType.RefreshRecruitList, LoadRecruitList);
        EventManager.Instance.RemoveEvent(EventType.RefreshGoldCurrency, RefreshButtons);
        EventManager.Instance.RemoveEvent(EventType.RefreshMaterial, OnWineInventoryChanged);
        EventManager.Instance.RemoveEvent(EventType.OnNewDay, OnNewDayRefreshWineVisual);
        EventManager.Instance.RemoveEvent(EventType.RecruitChooseFirst, SelectFirstCharacter);
    }

    /// <summary>
    /// Rebuilds the list from TavernManager's current recruits, skipping those whose rank differs
    /// from a nonzero _rankFilter, and stores each FighterObject in its button's data for the click
    /// and selection code. The previous selection's id is read before the rebuild so it can be
    /// restored afterwards.
    /// </summary>
    private void LoadRecruitList()
    {
        var list = TavernManager.Instance.CurrentRecruitList;
        var prevSelectedId = _selectedFighter != null ? _selectedFighter.id : null;
        _charList.RemoveChildrenToPool();
        foreach (var fighter in list)
        {
            var charDetail = LubanManager.Instance.GetCharacterDetail(fighter.Type);
            if (_rankFilter != 0 && fighter.Rank != _rankFilter)
            {
                continue;
            }

            var item = _charList.AddItemFromPool().asButton;
            item.GetChild("title").asTextField.text = "";
            var compIcon = item.GetChild("Comp_Icon").asCom;
            UIUtils.SetIcon(compIcon.GetChild("icon").asLoader, "Icon_" + charDetail.Path);
            UIUtils.SetRare(compIcon, false, FighterTalent.GetTalentRare(fighter.TalentStat.TotalTalent));
            UIUtils.SetRank(compIcon, fighter.Rank);
            item.data = fighter;
        }

        // The id is checked against the unfiltered list; if the fighter is present but filtered
        // out, SelectCharacterById finds no button and falls back to the first entry.
        if (!string.IsNullOrEmpty(prevSelectedId) && list.Any(f => f.id == prevSelectedId))
        {
            SelectCharacterById(prevSelectedId);
        }
        else
        {
            SelectFirstCharacter();
        }

        var maxCapStr = LanguageManager.Instance.GetText("Recruit/MaxCap");
        // The counter uses the unfiltered count, so 7 recruits with a cap of 10 show the MaxCap
        // text followed by 7/10 even when the filter shows fewer.
        _maxRecruitNumText.text = $"{maxCapStr}{list.Count}/{TavernManager.Instance.GetMaxRecruitNum()}";
        UpdateRefreshButtonState();
        UpdateRefresh10ButtonState();
    }

    /// <summary>
    /// Selects the first shown button and loads its fighter; with an empty list it clears
    /// _selectedFighter and the window instead. It is also the RecruitChooseFirst event handler.
    /// </summary>
    private void SelectFirstCharacter()
    {
        ClearCharListSelection();
        if (_charList.numChildren > 0)
        {
            var firstBtn = _charList.GetChildAt(0).asButton;
            if (firstBtn != null)
            {
                var fighter = firstBtn.data as FighterObject;
                _selectedFighter = fighter;
                _charWindow.SetData(fighter);
                _charWindow.LoadRecruitChar();
                firstBtn.selected = true;
            }
        }
        else
        {
            _selectedFighter = null;
            _charWindow.Reset();
        }
    }

    /// <summary>
    /// Reselects a fighter by id among the buttons currently shown; an empty id or no match falls
    /// back to SelectFirstCharacter.
    /// </summary>
    private void SelectCharacterById(string fighterId)
    {
        if (string.IsNullOrEmpty(fighterId))
        {
            SelectFirstCharacter();
            return;
        }

        ClearCharListSelection();
        for (var i = 0; i < _charList.numChildren; i++)
        {
            var btn = _charList.GetChildAt(i)?.asButton;
            if (btn?.data is FighterObject fighter && fighter.id == fighterId)
            {
                _selectedFighter = fighter;
                _charWindow.SetData(fighter);
                _charWindow.LoadRecruitChar();
                btn.selected = true;
                return;
            }
        }

        SelectFirstCharacter();
    }

    private void OnFilterAllButtonClick()
    {
        SetRankFilter(0, true);
    }

    /// <summary>
    /// Filter items map to ranks by position, so the item at index 2 sets rank 3. A negative
    /// selectedIndex means no item is selected and is ignored.
    /// </summary>
    private void OnFilterRankButtonClick(EventContext context)
    {
        if (_charFilter == null)
        {
            return;
        }

        var index = _charFilter.selectedIndex;
        if (index < 0)
        {
            return;
        }

        SetRankFilter(index + 1, true);
    }

    /// <summary>
    /// Rank 0 shows every rank. InitFilter passes refreshList false because the list is not built
    /// yet, while clicks pass true to rebuild it.
    /// </summary>
    private void SetRankFilter(int rank, bool refreshList)
    {
        _rankFilter = rank;
        UpdateFilterButtonInteract();
        if (refreshList)
        {
            LoadRecruitList();
        }
    }

    /// <summary>
    /// Mirrors _rankFilter on the buttons: the All button is selected only for rank 0; otherwise
    /// only the filter item at index rank minus 1 is selected, so rank 2 selects index 1.
    /// </summary>
    private void UpdateFilterButtonInteract()
    {
        var intScreening = _rankFilter == 0;
        SetButtonInteractState(_btnFilterAll, intScreening);
        if (_charFilter == null)
        {
            return;
        }

        for (var i = 0; i < _charFilter.numChildren; i++)
        {
            var button = _charFilter.GetChildAt(i)?.asButton;
            var interact = !intScreening && _rankFilter == (i + 1);
            SetButtonInteractState(button, interact);
        }
    }

    private void SetButtonInteractState(GButton btn, bool interact)
    {
        if (btn == null)
        {
            return;
        }

        btn.selected = interact;
    }

    /// <summary>
    /// Deselects every button before selecting the clicked one, then loads its fighter into the
    /// window.
    /// </summary>
    private void OnCharacterClick(EventContext context)
    {
        for (var i = 0; i < _charList.numChildren; i++)
        {
            _charList.GetChildAt(i).asButton.selected = false;
        }

        var obj = context.data as GObject;
        var btn = obj?.asButton;
        var fighterObject = btn.data as FighterObject;
        btn.selected = true;

        // 更新右侧窗口
        _charWindow.SetData(fighterObject);
        _charWindow.LoadRecruitChar();

        // 记录当前选中对象（用于窗口逻辑）
        _selectedFighter = fighterObject;
    }

    /// <summary>
    /// After a click, the list's selection is TavernManager's resolved wine, not necessarily the
    /// clicked slot. The click toggles that slot's configuration, and EnsureValidConfiguredWine
    /// then decides which index counts.
    /// </summary>
    private void OnWineClick(EventContext context)
    {
        if (_wineList == null)
        {
            return;
        }

        var clickedIndex = _wineList.selectedIndex;
        if (clickedIndex < 0)
        {
            return;
        }

        TavernManager.Instance.ToggleWineConfig(clickedIndex);
        var resolvedIndex = TavernManager.Instance.EnsureValidConfiguredWine();

        RefreshWineButtons();
        _wineList.selectedIndex = resolvedIndex;
        UpdateWineDesc(resolvedIndex);
    }

    /// <summary>
    /// Syncs each slot with TavernManager. Unavailable slots are hidden and deselected; available
    /// ones get the item icon, a quantity, and a selected state equal to IsWineConfigured.
    /// </summary>
    private void RefreshWineButtons()
    {
        if (_wineList == null)
        {
            return;
        }

        for (var i = 0; i < _wineList.numChildren; i++)
        {
            var btn = _wineList.GetChildAt(i)?.asButton;
            if (btn == null)
            {
                continue;
            }

            var available = TavernManager.Instance.IsWineSlotAvailable(i);
            btn.visible = available;
            if (!available)
            {
                btn.selected = false;
                continue;
            }

            var itemId = TavernManager.Instance.GetWineItemId(i);
            var itemDetail = LubanManager.Instance.GetItemDetail(itemId);

            // The icon may sit inside a Comp_Icon child or directly on the button, and the nested
            // one is tried first.
            var iconLoader = btn.GetChild("Comp_Icon")?.asCom?.GetChild("icon")?.asLoader;
            if (iconLoader == null)
            {
                iconLoader = btn.GetChild("icon")?.asLoader;
            }

            UIUtils.SetIcon(iconLoader, itemDetail);

            var numText = btn.GetChild("Text_Num")?.asTextField;
            if (numText != null)
            {
                // The plain water (WineItemIdStart) never shows a count. Other items show their
                // quantity only when it is above zero.
                if (itemId == TavernManager.WineItemIdStart)
                {
                    numText.text = string.Empty;
                }
                else
                {
                    var materialNum = ItemManager.Instance.GetMaterialQuantity(itemId);
                    numText.text = materialNum > 0 ? materialNum.ToString() : string.Empty;
                }
            }

            var isConfigured = TavernManager.Instance.IsWineConfigured(i);
            btn.selected = isConfigured;
        }
    }

    /// <summary>
    /// Writes empty text for a negative index, an unconfigured slot or an empty description key;
    /// otherwise it writes the localized text of that key.
    /// </summary>
    private void UpdateWineDesc(int index)
    {
        if (_wineDescText == null)
        {
            return;
        }

        if (index < 0 || !TavernManager.Instance.IsWineConfigured(index))
        {
            _wineDescText.text = string.Empty;
            return;
        }

        var descKey = TavernManager.Instance.GetWineDescKey(index);
        _wineDescText.text = !string.IsNullOrEmpty(descKey)
            ? LanguageManager.Instance.GetText(descKey)
            : string.Empty;
    }

    /// <summary>
    /// Timer callback whose parameter is unused. Only the visible slot at today's active index
    /// shows Image_Process, filled with the remaining fraction of the current cycle. Every other
    /// slot is hidden with zero fill, and a negative index hides them all.
    /// </summary>
    private void UpdateWineVisual(object param)
    {
        if (_wineList == null)
        {
            return;
        }

        var activeIndex = TavernManager.Instance.GetActiveWineIndexToday();
        var hasActive = activeIndex >= 0;
        var dayRemain01 = GetCurrentDayRemaining01();

        for (var i = 0; i < _wineList.numChildren; i++)
        {
            var btn = _wineList.GetChildAt(i)?.asButton;
            if (btn == null)
            {
                continue;
            }

            var imageProcess = btn.GetChild("Image_Process")?.asImage;
            if (imageProcess == null)
            {
                continue;
            }

            var isActiveSlot = hasActive && i == activeIndex && btn.visible;
            imageProcess.visible = isActiveSlot;
            imageProcess.fillAmount = isActiveSlot ? dayRemain01 : 0f;
        }
    }

    /// <summary>
    /// Play time is the stored PlayTime plus the time since StartTime, taken modulo a 600-second
    /// cycle. For 900 seconds of play, 900 mod 600 is 300, progress is 0.5, and 0.5 is returned.
    /// Mathf.Max keeps the divisor at least 1.
    /// </summary>
    private float GetCurrentDayRemaining01()
    {
        var playerData = PlayerDataManager.Instance.PlayerData;
        var playTime = playerData.PlayTime + (System.DateTime.Now - playerData.StartTime);
        var refreshSeconds = Mathf.Max(1, 10 * 60);
        var cycleProgress = (playTime.TotalSeconds % refreshSeconds) / refreshSeconds;
        return Mathf.Clamp01(1f - (float)cycleProgress);
    }

    /// <summary>
    /// Refreshes the slots first so their visibility is current before the fill is drawn, since
    /// UpdateWineVisual fills only visible slots.
    /// </summary>
    private void OnNewDayRefreshWineVisual()
    {
        OnWineInventoryChanged();
        UpdateWineVisual(null);
    }

    /// <summary>
    /// Redraws the slots, then resolves the configured wine again and moves the list selection and
    /// description to it.
    /// </summary>
    private void OnWineInventoryChanged()
    {
        if (_wineList == null)
        {
            return;
        }

        RefreshWineButtons();
        var resolvedIndex = TavernManager.Instance.EnsureValidConfiguredWine();
        _wineList.selectedIndex = resolvedIndex;
        UpdateWineDesc(resolvedIndex);
    }

    private void RefreshButtons()
    {
        UpdateCostTextColor();
        UpdateRefreshButtonState();
        UpdateRefresh10ButtonState();
        UpdateRefreshTimeTooltip(null);
    }

    /// <summary>
    /// Rounds the remaining reset time up to whole seconds and clamps it at 0, then splits it for
    /// the template. For example, 125.3 seconds becomes 126, shown as 2 and 6, and a negative time
    /// shows 0 and 0.
    /// </summary>
    private void UpdateRefreshTimeTooltip(object param)
    {
        if (_btnRefresh == null)
        {
            return;
        }

        var remain = TavernManager.Instance.GetRemainingTimeForReset();
        var totalSeconds = Mathf.Max(0, Mathf.CeilToInt((float)remain.TotalSeconds));
        var min = totalSeconds / 60;
        var sec = totalSeconds % 60;
        var template = LanguageManager.Instance.GetText("Tavern/RefreshTimeRemain");
        _btnRefresh.tooltips = string.Format(template, min, sec);
    }

    private int GetRefreshCost()
    {
        return TavernManager.Instance.GetRefreshCost();
    }

    /// <summary>
    /// Shows the single refresh cost, black when gold covers it and red otherwise, and recomputes
    /// both button states.
    /// </summary>
    private void UpdateCostTextColor()
    {
        var text = _menu.GetChild("TextCoin").asTextField;
        var cost = GetRefreshCost();
        var enough = PlayerDataManager.Instance.GoldCurrency >= cost;
        text.color = enough ? Color.black : Color.red;
        text.text = TextUtil.FormatNumberToKm(cost);

        UpdateRefreshButtonState();
        UpdateRefresh10ButtonState();
    }

    /// <summary>
    /// 刷新按钮的可点击状态：金额不足、人才已达上限或处于冷却时不可点击。
    /// </summary>
    private void UpdateRefreshButtonState()
    {
        if (_btnRefresh == null)
        {
            return;
        }

        var cost = GetRefreshCost();
        var goldEnough = PlayerDataManager.Instance.GoldCurrency >= cost;
        var recruitFull = TavernManager.Instance.CurrentRecruitList.Count >=
                          TavernManager.Instance.GetMaxRecruitNum();
        var canRefresh = goldEnough && !recruitFull && !_isRefreshOnCooldown;
        _btnRefresh.touchable = canRefresh;
        _btnRefresh.grayed = !canRefresh;
    }

    /// <summary>
    /// Checks run in the order cap, gold, cooldown, and only a full list recomputes the buttons
    /// before returning. On success the cooldown is set first so a second click is refused; then
    /// one refresh is counted, the gold is paid and the bell plays without being awaited.
    /// </summary>
    private void OnRefreshButtonClick()
    {
        var cost = GetRefreshCost();
        if (TavernManager.Instance.CurrentRecruitList.Count >=
            TavernManager.Instance.GetMaxRecruitNum())
        {
            UpdateRefreshButtonState();
            UpdateRefresh10ButtonState();
            return;
        }

        if (PlayerDataManager.Instance.GoldCurrency < cost)
        {
            return;
        }

        if (_isRefreshOnCooldown)
        {
            return;
        }

        _isRefreshOnCooldown = true;
        TavernManager.Instance.IncreaseRefreshCount();
        PlayerDataManager.Instance.MinusGold(cost);

        // 以上都判断通过，直接播放铃铛   
        PlayTavernRingBellFeedback();
        UpdateCostTextColor();
        UpdateRefreshButtonState();
        UpdateRefresh10ButtonState();
        UpdateRefreshTimeTooltip(null);

        // Random.Range with int bounds excludes the upper bound, so 2 to 4 passengers spawn.
        var spawnCount = Random.Range(2, 5);
        if (PassengerManager.Instance != null)
        {
            PassengerManager.Instance.SpawnPassengersForRecruit(spawnCount);
        }

        // A one-shot timer clears the cooldown after one second and re-enables the buttons.
        Timers.inst.Add(1f, 1, ClearRefreshCooldown);
    }

    private void RefreshQuestTasks()
    {
        _charWindow.RefreshTask();
    }

    /// <summary>
    /// Timer callback for RefreshQuestTasks; ShowTab runs it every second while the tab is open.
    /// </summary>
    private void OnRefreshQuestTasksTimer(object param)
    {
        RefreshQuestTasks();
    }

    /// <summary>
    /// Shared end of both refresh paths: clears the flag and recomputes both buttons.
    /// </summary>
    private void ClearRefreshCooldown(object param)
    {
        _isRefreshOnCooldown = false;
        UpdateRefreshButtonState();
        UpdateRefresh10ButtonState();
    }

    /// <summary>
    /// 获取连续刷新 10 次的花费（与 10 次 RefreshCount 一致）。
    /// </summary>
    private int GetRefresh10Cost()
    {
        return TavernManager.Instance.GetRefreshCostTimes(Refresh10WaveCount);
    }

    /// <summary>
    /// 更新「连续刷新 10 次」按钮状态：金额不足、人才上限或处于冷却时不可点击。
    /// </summary>
    private void UpdateRefresh10ButtonState()
    {
        if (_btnRefresh10 == null)
        {
            return;
        }

        var totalCost = GetRefresh10Cost();
        var goldEnough = PlayerDataManager.Instance.GoldCurrency >= totalCost;
        var recruitFull = TavernManager.Instance.CurrentRecruitList.Count >=
                          TavernManager.Instance.GetMaxRecruitNum();
        var canRefresh = goldEnough && !recruitFull && !_isRefreshOnCooldown;
        _btnRefresh10.touchable = canRefresh;
        _btnRefresh10.grayed = !canRefresh;
    }

    /// <summary>
    /// 连续刷新 10 次：改为分批生成人才，每批生成有限数量，
    /// 批次之间用间隔拉开，观感上有「逐个到店」的动态变化。
    /// </summary>
    private async void OnRefresh10ButtonClick()
    {
        if (_isRefreshOnCooldown)
        {
            return;
        }

        var totalCost = GetRefresh10Cost();
        if (PlayerDataManager.Instance.GoldCurrency < totalCost)
        {
            UpdateRefresh10ButtonState();
            return;
        }

        // 检查是否已达到上限
        if (TavernManager.Instance.CurrentRecruitList.Count >= TavernManager.Instance.GetMaxRecruitNum())
        {
            UpdateRefresh10ButtonState();
            return;
        }

        try
        {
            // 只扣费一次，保证和原来 10 次累积花费一致
            PlayerDataManager.Instance.MinusGold(totalCost);

            // 元数据层面一次性累加 10 次刷新计数，保持花费计算不变
            for (var i = 0; i < Refresh10WaveCount; i++)
            {
                TavernManager.Instance.IncreaseRefreshCount();
            }

            _isRefreshOnCooldown = true;
            UpdateCostTextColor();
            UpdateRefreshButtonState();
            UpdateRefresh10ButtonState();
            UpdateRefreshTimeTooltip(null);

            PlayTavernRingBellFeedback();

            _remainingRefresh10Waves = Refresh10WaveCount;

            while (_remainingRefresh10Waves > 0)
            {
                if (PassengerManager.Instance != null)
                {
                    var spawnCount = Random.Range(2, 5);
                    PassengerManager.Instance.SpawnBatchPassengersForRecruit(spawnCount);
                }

                // 更新剩余批次数
                _remainingRefresh10Waves--;

                // 最后一次刷新后不需要再等待下一批
                if (_remainingRefresh10Waves > 0)
                {
                    await UniTask.Delay(Refresh10WaveIntervalMs, true);
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError($"[RecruitTab] OnRefresh10ButtonClick exception: {e}");
        }
        finally
        {
            // The finally block schedules the cooldown reset even when a wave throws, so the
            // buttons do not stay disabled.
            Timers.inst.Add(1f, 1, ClearRefreshCooldown);
        }
    }

    /// <summary>
    /// Plays a line immediately, then another every 15 seconds until ShowTab or HideTab stops the
    /// loop.
    /// </summary>
    private IEnumerator DialogTimerRoutine()
    {
        while (true)
        {
            PlayRandomDialog();
            yield return new WaitForSeconds(15f);
        }
    }

    /// <summary>
    /// Stops the previous typewriter so only one writes to the dialog text, then picks a random
    /// entry from dialog detail 3; an empty entry list plays nothing.
    /// </summary>
    private void PlayRandomDialog()
    {
        if (_typeWriterCoroutine != null)
        {
            StopCoroutine(_typeWriterCoroutine);
        }

        var textList = LubanManager.Instance.GetDialogDetail(3).List;
        if (textList.Count > 0)
        {
            var randomIndex = Random.Range(0, textList.Count);
            var textToDisplay = LanguageManager.Instance.GetText(textList[randomIndex]);
            _typeWriterCoroutine = StartCoroutine(ShowTypewriterDialog(textToDisplay));
        }
    }

    /// <summary>
    /// Opens the dialog, types one character every 0.05 seconds, holds for 5 seconds, then closes.
    /// A 40-character line takes 2 seconds to type and 7 seconds in total, inside the 15-second
    /// cycle.
    /// </summary>
    private IEnumerator ShowTypewriterDialog(string fullText)
    {
        _dialogOpenTran.Play();
        _dialogText.text = "";

        foreach (var c in fullText)
        {
            _dialogText.text += c;
            yield return new WaitForSeconds(0.05f);
        }

        yield return new WaitForSeconds(5f);
        _dialogCloseTran.Play();


        // Cleared at the end so PlayRandomDialog and HideTab see no running typewriter.
        _typeWriterCoroutine = null;
    }

    /// <summary>
    /// Removes the selected fighter through TavernManager, then selects the first remaining button.
    /// </summary>
    private void OnRemoveCharacter()
    {
        if (_selectedFighter == null)
        {
            return;
        }

        TavernManager.Instance.RemoveRecruitCharacter(_selectedFighter);

        _selectedFighter = null;
        _charWindow.Reset();
        SelectFirstCharacter();
    }

    /// <summary>
    /// Removes every recruit matching the current rank filter, or all of them when the filter is 0.
    /// Walking from the end keeps the remaining indices valid if removal shrinks this same list.
    /// </summary>
    private void RemoveAllCharacters()
    {
        var list = TavernManager.Instance.CurrentRecruitList;
        for (var i = list.Count - 1; i >= 0; i--)
        {
            var f = list[i];
            if (_rankFilter != 0 && f.Rank != _rankFilter)
            {
                continue;
            }

            TavernManager.Instance.RemoveRecruitCharacter(f);
        }

        _selectedFighter = null;
        _charWindow.Reset();
        SelectFirstCharacter();
    }

    /// <summary>
    /// Plays the ring-bell transition and the bell sound twice, 500 ms apart, ignoring time scale.
    /// </summary>
    public async UniTask PlayTavernRingBellFeedback()
    {
        _ringBellTran.Play();
        AudioManager.Instance.PlayCampEffect("Audio/Effect/bell", 1f);
        await UniTask.Delay(500, true);
        AudioManager.Instance.PlayCampEffect("Audio/Effect/bell", 1f);
    }

    /// <summary>
    /// 分批刷新时的批次数，以及批次间隔（毫秒）。
    /// 可以按需求微调这两个数值来控制「方块逐个出现」的节奏。
    /// </summary>
    private const int Refresh10WaveCount = 10; // 总共批次数，对应之前的 10 次刷新
    private const int Refresh10WaveIntervalMs = 1000; // 批次之间的间隔
    private GList _charList; // 角色列表
    private RecruitCharWindow _charWindow; // 角色窗口
    private GTextField _maxRecruitNumText;
    private GTextField _callMoreText;

    private GList _charFilter;
    private GButton _btnFilterAll;
    private GButton _btnRefresh;

    private GList _wineList; // 酒类列表
    private GTextField _wineDescText;

    private FighterObject _selectedFighter; // 当前选中的角色
    /// <summary>
    /// 0 means no rank filter; any other value is the only rank shown.
    /// </summary>
    private int _rankFilter;

    private Transition _dialogOpenTran;
    private Transition _dialogCloseTran;
    private Transition _ringBellTran;
    private GTextField _dialogText;
    private Coroutine _dialogTimerCoroutine;
    private Coroutine _typeWriterCoroutine;

    /// <summary>
    /// Set by either refresh and cleared only by ClearRefreshCooldown; while it is set, both
    /// buttons are disabled and clicks return early.
    /// </summary>
    private bool _isRefreshOnCooldown;
    private GButton _btnRefresh10;

    /// <summary>
    /// Waves left in the current tenfold run, counted down once per wave.
    /// </summary>
    private int _remainingRefresh10Waves;
}
