/*
 * Drives a team-building panel. The panel shows one button per team, a row of member slots for the
 * selected team and a preview strip. A team's key is its button index as a string, so button 0
 * (labelled "T1") reads team "0". A fighter is placed in one of two orders: either the window is
 * in pick status and a slot is clicked, or a slot is selected first and a ClickBFTeamChar event
 * arrives after SetListChar. Each placement or removal rewrites the team's member id list through
 * UpdateTeamMembers, which then raises RefreshTeam so that this window redraws.
 */
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using cfg.Fighter;
using FairyGUI.Dynamic;
using UnityEngine.Rendering;
using System;
using System.Linq;

/// <summary>
/// Window for a team list and its member slots. It listens to the global EventManager, so its event
/// subscriptions must be paired through RegisterListener and UnRegisterListener.
/// </summary>
public class TeamBuildWindow : Window
{
    private GComponent _teamTab;
    private GComponent _menu;
    private GList _teamList;
    private GList _teamPreview;
    private GList _teamMember;
    private GButton _curSelectTeam;
    /// <summary>
    /// Team that RefreshWindow last looked up for the selected button. CompareCost reads it, so it
    /// is only as fresh as the last redraw.
    /// </summary>
    FighterTeam _currTeam;
    /// <summary>
    /// Member slot button that is selected, or null. Its data holds the FighterObject shown in that
    /// slot.
    /// </summary>
    private GButton _curSelectMember;
    /// <summary>
    /// True while a character picked from the outer list waits to be dropped into a slot by
    /// clicking it.
    /// </summary>
    private bool _inPickStatus;
    /// <summary>
    /// Character chosen in the outer list through SetListChar. It is cleared whenever pick status
    /// or member selection is cleared.
    /// </summary>
    private FighterObject _curListSelectFighter;
    private Controller _teamEditStatusController;

    public TeamBuildWindow(GComponent panel, GComponent tab)
    {
        _menu = panel;
        _teamTab = tab;
        // Wires the list events and builds the first view at once, so the panel is filled before
        // any event arrives.
        InitComponent();
    }
    
    /// <summary>
    /// RefreshTeamList answers three different events and RefreshTeamBtn answers two.
    /// UnRegisterListener must remove exactly these same pairs.
    /// </summary>
    protected override void RegisterListener()
    {
        EventManager.Instance.RegisterEvent(EventType.RefreshTeam, RefreshTeamList);
        EventManager.Instance.RegisterEvent<bool>(EventType.SetPickStatus, SetPickStatus);
        EventManager.Instance.RegisterEvent(EventType.ClearSelectionOnly, OnClearSelectionOnly);
        EventManager.Instance.RegisterEvent(EventType.RefreshTeamNum, RefreshTeamBtn);
        EventManager.Instance.RegisterEvent(EventType.RefreshCharacter, RefreshTeamList);
        EventManager.Instance.RegisterEvent(EventType.ClickBFTeamChar, OnClickBFTeamChar);
        EventManager.Instance.RegisterEvent(EventType.RefreshCharacterBaseInfo, RefreshTeamList);
        EventManager.Instance.RegisterEvent(EventType.RefreshBattleState, RefreshTeamBtn);
    }
    protected override void UnRegisterListener()
    {
        EventManager.Instance.RemoveEvent(EventType.RefreshTeam, RefreshTeamList);
        EventManager.Instance.RemoveEvent<bool>(EventType.SetPickStatus, SetPickStatus);
        EventManager.Instance.RemoveEvent(EventType.ClearSelectionOnly, OnClearSelectionOnly);
        EventManager.Instance.RemoveEvent(EventType.RefreshTeamNum, RefreshTeamBtn);
        EventManager.Instance.RemoveEvent(EventType.RefreshCharacter, RefreshTeamList);
        EventManager.Instance.RemoveEvent(EventType.ClickBFTeamChar, OnClickBFTeamChar);
        EventManager.Instance.RemoveEvent(EventType.RefreshCharacterBaseInfo, RefreshTeamList);
        EventManager.Instance.RemoveEvent(EventType.RefreshBattleState, RefreshTeamBtn);
    }
    /// <summary>
    /// Public wrappers so the owner of the panel can switch the protected subscriptions on and off
    /// from outside.
    /// </summary>
    public void SubRegisterListener()
    {
        RegisterListener();
    }
    public void SubUnRegisterListener()
    {
        UnRegisterListener();
    }
    protected override void OnHide()
    {
        // Raising SetPickStatus(false) resets the pick state here, if this window is subscribed,
        // and in any other listener.
        EventManager.Instance.InvokeEvent(EventType.SetPickStatus, false);
        SetButtonSelected( _curSelectTeam, false);
        _curSelectTeam = null;
        ClearMemberSelect();
        EventManager.Instance.InvokeEvent(EventType.ClearSelectionOnly);
        base.OnHide();
    }

    private void InitComponent()
    {
        // The shared FairyGUI drag agent is set to a centred 40 by 40 scaled icon for drags
        // started from this panel.
        var agent = DragDropManager.inst.dragAgent;
        agent.align = AlignType.Center;
        agent.fill = FillType.Scale;
        agent.SetSize(40, 40);
        
        _teamList = _menu.GetChild("ListTeam").asList;
        _teamList.onClickItem.Add(OnClickOnTeam);
        _teamPreview = _menu.GetChild("ListMemberLoader").asList;

        _teamMember = _menu.GetChild("ListMember").asList;
        _teamMember.onClickItem.Add(OnClickOnIcon);
        _teamEditStatusController = _menu.GetController("Status");

        // Team buttons must exist before OnShow, because OnShow selects child 0 of the team list.
        RefreshTeamBtn();
        OnShow();
        RefreshTeamList();
        _menu.HandleVisibleChanged();
        
        GButton btnCancel = _menu.GetChild("Btn_Cancel").asButton;
        // Btn_Cancel is optional in the layout, so recall is only wired when the child exists.
        if (btnCancel != null)
        {
            btnCancel.onClick.Add(OnClickCancelBtn);
        }
    }

    /// <summary>
    /// Selects the first team and resets member selection. It needs at least one team button, since
    /// GetChildAt(0) is read without a check.
    /// </summary>
    private void OnShow()
    {
        _curSelectTeam = _teamList.GetChildAt(0).asButton;
        SetButtonSelected(_curSelectTeam, true);
        ClearMemberSelect( );
        EventManager.Instance.InvokeEvent(EventType.ClearSelectionOnly);
        RefreshWindow();
    }
    
    /// <summary>
    /// Unlike OnShow, it clears the selected flag on every team button first. It also announces the
    /// first team through PickTeam with index 0.
    /// </summary>
    public void Show()
    { 
        for (int i = 0; i < _teamList.numItems; i++)
        {
            GButton child = _teamList.GetChildAt(i).asButton;
            child.selected = false;
        }
        _curSelectTeam = _teamList.GetChildAt(0).asButton;
        SetButtonSelected(_curSelectTeam, true);
        EventManager.Instance.InvokeEvent(EventType.PickTeam, _teamList.GetChildIndex(_curSelectTeam));
        UpdateTeamEditStatus();
        RefreshWindow();
    }
    
    // 更新编队按钮
    private void RefreshTeamBtn()
    {
        // The buttons are returned to the pool and rebuilt, so the old selection is remembered by
        // index. It is then reapplied to the new button at that index; -1 means nothing was
        // selected.
        int lastIndex = -1;
        if (_curSelectTeam != null)
        {
            lastIndex = _teamList.GetChildIndex(_curSelectTeam);
        }
        int teamCount = PlayerDataManager.Instance.PlayerData.MaxTeamNumber;
        _teamList.RemoveChildrenToPool();
        for (int i = 0; i < teamCount; i++)
        {
            GButton button = _teamList.AddItemFromPool().asButton;
            // Labels are one-based, so index 2 shows "T3" while its team key is "2".
            button.GetChild("title").asTextField.text = "T" + (i + 1);
            if (lastIndex == i)
            {
                button.selected = true;
                _curSelectTeam = button;
            }
            ApplyTeamButtonState(button, i);
        }
        UpdateTeamEditStatus();
    }
    private void ApplyTeamButtonState(GButton btn, int teamIndex)
    {
        // Reads the team for this index and sets two controllers on its button. Status pages are 0
        // idle, 1 battle and 2 explore. A missing team counts as idle.
        if (btn == null)
            return;
        FighterTeam team = FighterManager.Instance.GetTeam(teamIndex.ToString());
        // 使用 Status 控制底部状态（空闲/战斗中/探索中）
        Controller statusController = btn.GetController("Status");
        Controller showTeamController = btn.GetController("ShowTeam");
        
        switch (team?.State ?? TeamState.Idle)
        {
            case TeamState.Battle:
                if (statusController != null) statusController.selectedIndex = 1;
                // ShowTeam page 0 means no battle slot is shown, so a ShowTeamIndex of 0 selects
                // page 1.
                if (showTeamController != null) showTeamController.selectedIndex = team.ShowTeamIndex + 1;
                break;
            case TeamState.Explore:
                if (statusController != null) statusController.selectedIndex = 2;
                if (showTeamController != null) showTeamController.selectedIndex = 0;
                break;
            default:  // Idle
                if (statusController != null) statusController.selectedIndex = 0;
                if (showTeamController != null) showTeamController.selectedIndex = 0;
                break;
        }
    }

    // 刷新成员列表
    public void RefreshTeamList()
    {
        // The slots are redrawn first, then the team buttons are rebuilt. RefreshTeamBtn keeps the
        // selected button by index across the rebuild.
        RefreshWindow();
        RefreshTeamBtn();
    }
    /// <summary>
    /// Redraws the slots, the preview and the totals for the selected team. With no selected team
    /// it also clears the selection through RemoveAllInfo().
    /// </summary>
    private void RefreshWindow()
    {
        if (_curSelectTeam == null)
        {
            RemoveAllInfo();
            return;
        }
        int currTeamNum = _teamList.GetChildIndex(_curSelectTeam);
        _currTeam = FighterManager.Instance.GetTeam(currTeamNum.ToString());
        
        // Passing false keeps _curSelectTeam and only wipes the slots and the labels before they
        // are refilled.
        RemoveAllInfo(false);
        if (_currTeam == null)
        {
            return;
        }
        // Entry i of TeamMembersId maps to slot button i, so the id list must not be longer than
        // the number of slots. An id whose fighter no longer exists is blanked in place.
        for (int i = _currTeam.TeamMembersId.Count - 1; i >= 0; i--)
        {
            string v = _currTeam.TeamMembersId[i];
            GButton child = _teamMember.GetChildAt(i).asButton;
            if (!string.IsNullOrEmpty(v))
            {
                FighterObject fighter = FighterManager.Instance.GetFighter(v);
                // 清除已不存在的角色
                if (fighter == null)
                {
                    _currTeam.TeamMembersId[i] = "";
                }
                else
                {
                    SetButtonInTeam(child, true, fighter);
                }
            }
        }

        RefreshPreview(_currTeam);
        RefreshTeamValue(_currTeam);
    }
    /// <summary>
    /// Fills the preview loaders from the left in sorted position order and skips empty ids. For
    /// example, sorted ids ["a", "", "b"] fill loaders 0 and 1.
    /// </summary>
    private void RefreshPreview(FighterTeam currTeam)
    {
        List<string> sortTeamMemSet = currTeam.SortFightersByPos();
        int lastPos = 0;
        for (int i = 0; i <= sortTeamMemSet.Count - 1; i++)
        {
            if (!string.IsNullOrEmpty(sortTeamMemSet[i]))
            {
                FighterObject fighter = FighterManager.Instance.GetFighter(sortTeamMemSet[i]);
                CharacterDetail charConfig = LubanManager.Instance.GetCharacterDetail(fighter.Type);
                string itemUrl = UIPackage.GetItemURL("MainPackage", charConfig.Path);
                _teamPreview.GetChildAt(lastPos).asCom.GetChild("LoaderChar").asLoader.url = itemUrl;
                lastPos++;
            }
        }
    }

    private void RefreshTeamValue(FighterTeam currTeam)
    {
        int maxCost = PlayerDataManager.Instance.GetTeamCost();
        // The "N0" format adds group separators and no decimals to the team power.
        _menu.GetChild("TextPower").asTextField.text =  string.Format("{0:N0}",currTeam.TeamPowerCalculate());
        _menu.GetChild("TextCost").asTextField.text = $"{currTeam.TeamCostCalculate()}/{maxCost}";
    }
    /// <summary>
    /// Resets the totals to zero against the current cost limit and strips every slot of its
    /// selection, its in-team look and its fighter data. The default argument also drops the
    /// selected team.
    /// </summary>
    private void RemoveAllInfo(bool ifClearData = true)
    {
        if (ifClearData)
        {
            _curSelectTeam = null;
        }
        int maxCost = PlayerDataManager.Instance.GetTeamCost();
        _menu.GetChild("TextPower").asTextField.text = $"{"0"}";
        _menu.GetChild("TextCost").asTextField.text = $"0/{maxCost}";
        
        for (int i = 0; i < _teamMember.numItems; i++)
        {
            GButton child = _teamMember.GetChildAt(i).asButton;
            SetButtonSelected(child, false);
            SetButtonInTeam(child, false);
            child.data = null;
        }
        for (int i = 0; i < _teamPreview.numItems; i++)
        {
            _teamPreview.GetChildAt(i).asCom.GetChild("LoaderChar").asLoader.url = null;
        }
    }
    
    /// <summary>
    /// 编队界面按钮监听
    /// </summary>
    private void OnClickOnTeam(EventContext context)
    {
        GButton button = (context.data as GObject)?.asButton;
        // Clicking the team that is already selected does nothing, so PickTeam and the redraw do
        // not fire twice.
        if (_curSelectTeam == button)
        {
            return;
        }

        SetButtonSelected(_curSelectTeam, false);

        _curSelectTeam = button;
        SetButtonSelected(button, true);
        // PickTeam carries the index of the team button, which is also the team key used by the
        // managers.
        EventManager.Instance.InvokeEvent(EventType.PickTeam, _teamList.GetChildIndex(_curSelectTeam));
        UpdateTeamEditStatus();
        RefreshWindow();
    }
    /// <summary>
    /// 編隊成員點擊事件
    /// </summary>
    ///
    private void OnClickOnIcon(EventContext context)
    {
        GButton button = (context.data as GObject)?.asButton;
        // 选择状态
        if (_inPickStatus && button != null)
        {
            EventManager.Instance.InvokeEvent(EventType.ClickBFTeamClickBuildBtn);
            // The fighter comes from _curListSelectFighter. A null fighter makes LoadFighterMember
            // return after it has only marked this slot as selected.
            LoadFighterMember(button, _curListSelectFighter);
            // 清除buildChar的选择状态
            ClearMemberSelect();
            EventManager.Instance.InvokeEvent(EventType.ClearSelectionOnly);
        }
        // 非选择状态，仅选中查看
        else
        {
            // 重复点击，取消选中
            if (_curSelectMember == button)
            {
                SetButtonSelected( _curSelectMember, false);
                SetMemberSelect(_curSelectMember, false);
                _curSelectMember = null;
                EventManager.Instance.InvokeEvent(EventType.MemberSelectArrow, false);
            }
            // 选中
            else
            {
                // 清除之前选中的按钮状态
                ClearMemberSelect();
                // 设置当前选中的按钮状态
                _curSelectMember = button;
                SetButtonSelected( button, true);
                SetMemberSelect( button , true);
                EventManager.Instance.InvokeEvent(EventType.MemberSelectArrow, true);
            }
            
            // This runs on both select and deselect, so clicking an occupied slot again still
            // raises ClickBFTeamMember with that fighter's id.
            FighterObject fighter = button?.data as FighterObject;
            if (fighter != null)
            {
                EventManager.Instance.InvokeEvent(EventType.ClickBFTeamMember, fighter.id);
            }
        }
        
    }
    
    /// <summary>
    /// 设置按钮选择状态
    /// </summary>
    /// <param name="button">按钮</param>
    /// <param name="isSelected">是否选中</param>
    private void SetButtonSelected(GButton button, bool isSelected)
    {
        if (button != null)
        {
            button.selected = isSelected;
        }
    }

    /// <summary>
    /// The Select controller uses page 1 for selected and page 0 for not selected. Buttons without
    /// that controller are skipped.
    /// </summary>
    private void SetMemberSelect(GButton button, bool isSelect)
    {
        if (button == null) return;
        if (button.GetController("Select") == null) return;
        
        button.GetController("Select").selectedIndex = isSelect ? 1 : 0;
    }
    /// <summary>
    /// 设置按钮是否在队伍中
    /// </summary>
    private void SetButtonInTeam(GButton button, bool isInTeam, FighterObject fighter = null)
    {
        if (button == null) return;
        
        // 更新按钮状态控制
        if (button.GetController("State") != null)
        {
            button.GetController("State").selectedPage = isInTeam ? "inTeam" : "notInTeam";
        }
        
        // 设置踢出按钮点击事件
        GButton kickButton = button.GetChild("Btn_Kick")?.asButton;
        if (kickButton != null)
        {
            // 先清除所有点击事件
            kickButton.onClick.Clear();
            
            if (isInTeam && fighter != null)
            {
                // 设置踢出按钮点击事件并阻止事件冒泡
                kickButton.onClick.Add((context) =>
                {
                    // Without this the kick click would also reach the list's onClickItem and run
                    // OnClickOnIcon on the same slot.
                    context.StopPropagation(); // 阻止事件冒泡到父组件
                    OnClickKickButton(button);
                });
            }
        }
        
        if (isInTeam && fighter != null)
        {
            CharacterDetail charConfig = LubanManager.Instance.GetCharacterDetail(fighter.Type);
            string itemUrl = UIPackage.GetItemURL("MainPackage", "Icon_" + charConfig.Path);
            // NOTE: 由于没有id为Icon_EFFY_unbind的情况
            if (itemUrl == null)
            {
                itemUrl = UIPackage.GetItemURL("MainPackage", "DefaultChar");
            }
            button.GetChild("icon").asCom.GetChild("icon").asLoader.url = itemUrl;
            UIUtils.SetRank(button.GetChild("icon").asCom, fighter.Rank);
            UIUtils.SetRare(button.GetChild("icon").asCom,false, FighterTalent.GetTalentRare(fighter.TalentStat.TotalTalent));
            button.GetChild("TextLevel").asTextField.text = $"LV.{fighter.Level}";
            button.GetChild("TextPower").asTextField.text = $"{fighter.Power}";
            button.data = fighter;
        }
        else
        {
            GComponent iconContainer = button.GetChild("icon")?.asCom;
            if (iconContainer != null)
            {
                // An empty slot has its rarity frame reset to level 0.
                UIUtils.SetRare(iconContainer,false, 0);
            }
        }
    }
    
    // 列表选择状态回调函数，true：选择状态，false：非选择状态
    private void SetPickStatus(bool isPick)
    {
        // Leaving pick status also drops the waiting fighter. Entering it keeps any fighter
        // already set through SetListChar.
        _inPickStatus = isPick;
        if (!isPick)
        {
            _curListSelectFighter = null;
        }
    }
    private void OnClearSelectionOnly()
    {
        _inPickStatus = false;
        _curListSelectFighter = null;
    }

    /// <summary>
    /// Public reset of the pick state. Unlike OnClearSelectionOnly, it also drops the selected
    /// slot.
    /// </summary>
    public void ClearPickStatus()
    {
        _inPickStatus = false;
        _curListSelectFighter = null;
        ClearMemberSelect();
    }
    /// <summary>
    /// 清除成员选择状态
    /// </summary>
    private void ClearMemberSelect()
    {
        // Always raises MemberSelectArrow(false), even when no slot was selected. It also resets
        // pick status and the waiting fighter.
        if (_curSelectMember != null)
        {
            SetButtonSelected(_curSelectMember, false);
            SetMemberSelect(_curSelectMember, false);
            _curSelectMember = null;
        }
        _curListSelectFighter = null;
        _inPickStatus = false;
        EventManager.Instance.InvokeEvent(EventType.MemberSelectArrow, false);
    }

    /// <summary>
    /// Handles the order where a slot is selected first and a list character arrives next. Both
    /// must be set, and selecting a slot through OnClickOnIcon already clears
    /// _curListSelectFighter, so SetListChar must come after the slot click.
    /// </summary>
    private void OnClickBFTeamChar()
    {
        if (_curSelectMember != null && _curListSelectFighter != null)
        {
            LoadFighterMember(_curSelectMember, _curListSelectFighter);
            // 清除buildChar的选择状态
            ClearMemberSelect();
            EventManager.Instance.InvokeEvent(EventType.ClearSelectionOnly);
        }
    }
    /// <summary>
    /// 编队界面人物底框加载fighter角色
    /// </summary>
    ///
    private void LoadFighterMember(GButton clickedButton, FighterObject fighter)
    {
        _curSelectMember = clickedButton;
        FighterObject replaceFighter = (FighterObject)_curSelectMember.data;
        
        if (fighter == null) {
            return;
        }
        
        // 检查角色运行状态
        if (fighter.Team != -1 && fighter.Team != _teamList.GetChildIndex(_curSelectTeam))
        {
            FighterTeam previousTeam = FighterManager.Instance.GetTeam(fighter.Team.ToString());
            if (previousTeam != null && (previousTeam.State == TeamState.Battle || previousTeam.State == TeamState.Explore))
            {
                _curSelectMember.data = replaceFighter;
                ClearMemberSelect();
                EventManager.Instance.InvokeEvent(EventType.ClearSelectionOnly);
                UIManager.Instance.ShowErrorWindow(LanguageManager.Instance.GetText("Team/CannotAddTeam"));
                return;
            }
        }

        int curTeamNumer = _teamList.GetChildIndex(_curSelectTeam);
        // Cost is checked only for a fighter coming from outside this team. Example: a limit of 10
        // and a total of 8 that includes an occupant costing 3. A newcomer costing 4 gives 8 - 3 +
        // 4 = 9 and is allowed; one costing 6 gives 11 and is refused.
        if (fighter.Team != curTeamNumer && !CompareCost(fighter, replaceFighter))
        {
            ShowCostAlertBF();
            _curSelectMember.data = replaceFighter;
            ClearMemberSelect();
            EventManager.Instance.InvokeEvent(EventType.ClearSelectionOnly);
            return;
        }
        
        // The replaced occupant is given team -1 and position -1, the values this code treats as
        // not in a team.
        replaceFighter?.AddToTeam(-1 , -1);
        _curSelectMember.data = fighter;
        OnPickCallBack();
        EventManager.Instance.InvokeEvent(EventType.RefreshCharacter);
        // These events let the character list and other panels redraw with the new team state.
        EventManager.Instance.InvokeEvent(EventType.RemoveAllInfo);
    }
    /// <summary>
    /// Removes a fighter from its team and, if its slot was the selected one, clears the selection.
    /// UpdateTeamMembers then rebuilds this team's id list from the slot buttons.
    /// </summary>
    private void UnLoadFighterMember(FighterObject fighter)
    {
        if (fighter == null)
        {
            return;
        }
        fighter?.AddToTeam(-1, -1);
        EventManager.Instance.InvokeEvent(EventType.RefreshCharacter);
        int curTeamNumer = _teamList.GetChildIndex(_curSelectTeam);
        // 判断当前成员选择状态
        if (_curSelectMember != null && _curSelectMember.data == fighter)
        {
            ClearMemberSelect();
            EventManager.Instance.InvokeEvent(EventType.ClearSelectionOnly);
        }
        UpdateTeamMembers(curTeamNumer);
    }
    
    /// <summary>
    /// 处理踢出按钮点击事件
    /// </summary>
    /// <param name="memberButton">成员按钮</param>
    private void OnClickKickButton(GButton memberButton)
    {
        // Reads the fighter from the slot's data at click time, not the one present when the
        // handler was attached.
        FighterObject fighter = memberButton?.data as FighterObject;
        if (fighter == null) return;
        
        EventManager.Instance.InvokeEvent(EventType.ClickBFTeamClickBuildBtn);
        UnLoadFighterMember(fighter);
    }

    /// <summary>
    /// Commits the fighter in the selected slot to the selected team at that slot's index. It
    /// returns early if the team, the slot or the slot's fighter is missing.
    /// </summary>
    private void OnPickCallBack()
    {
        if (_curSelectTeam == null || _curSelectMember == null || _curSelectMember.data == null)
        {
            return;
        }
        var fighter = (FighterObject) _curSelectMember.data;
        int currTeamNumber = _teamList.GetChildIndex(_curSelectTeam);
        int memberIndex = _teamMember.GetChildIndex(_curSelectMember);
        // 当前角色是否被其他队伍引用
        if (fighter.Team != -1 && fighter.Team != currTeamNumber && fighter.TeamPosition != -1)
        {
            var memberList = FighterManager.Instance.GetTeamMemberIdList(fighter.Team.ToString());
            if (memberList != null && fighter.TeamPosition < memberList.Count)
            {
                memberList[fighter.TeamPosition] = ""; 
            }
        }
        fighter?.AddToTeam(currTeamNumber , memberIndex);
        UpdateTeamMembers(currTeamNumber);
    }
    /// <summary>
    /// Returns true when the new total stays within the limit after the replaced fighter's cost is
    /// taken off. With no cached team it always allows the move.
    /// </summary>
    private bool CompareCost(FighterObject fighter, FighterObject replace = null)
    {
        if (_currTeam == null)
        {
            return true;
        }
        int maxCost = PlayerDataManager.Instance.GetTeamCost();
        int currCost = _currTeam.TeamCostCalculate();
        int fighterCost = LubanManager.Instance.GetCharacterDetail(fighter.Type).Cost;
        if (replace != null)
        {
            currCost -= LubanManager.Instance.GetCharacterDetail(replace.Type).Cost;
        }
        if (currCost + fighterCost > maxCost)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Shows the over-cost alert: the AlertState page "alert", a bold cost label and the limit
    /// text.
    /// </summary>
    private void ShowCostAlertBF()
    {
        GComponent com = _menu;
        Controller ctrl = com.GetController("AlertState");
        GTextField tipsText = com.GetChild("TextCost").asTextField;
        tipsText.textFormat.bold = true;
        ctrl.selectedPage = "alert";
        string tips = LanguageManager.Instance.GetText("Team/MaxCost");
        com.GetChild("Text_CostLimit").asTextField.text = tips + PlayerDataManager.Instance.GetTeamCost().ToString();

        // FairyGUI Timers.Add(1, 1, ...) runs the callback once after one second, and it puts the
        // page and the bold style back.
        Timers.inst.Add(1, 1, delegate (object param)
        {
            ctrl.selectedPage = "normal";
            tipsText.textFormat.bold = false;
        });
    }
    /// <summary>
    /// Rebuilds a team's id list from the slot buttons, saves it and raises RefreshTeam, which
    /// redraws this window.
    /// </summary>
    private void UpdateTeamMembers(int teamNumber)
    {
        List<string> currMemberList = FighterManager.Instance.GetTeamMemberIdList(teamNumber.ToString());
        
        int slotCount = _teamMember.numItems;  // 界面上最大的槽位数
        // Pads the list to the slot count so each slot has an entry; for example, 3 ids and 5
        // slots gain two "" entries.
        while (currMemberList.Count < slotCount)
        {
            currMemberList.Add("");
        }

        // 按列表位置同步，确保 MemberList 索引与 TeamPosition 一致
        // 同时更新 GButton.data 确保一致性
        for (int i = 0; i < _teamMember.numItems; i++)
        {
            GButton button = _teamMember.GetChildAt(i).asButton;
            FighterObject fighter = button?.data as FighterObject;
            
            // A button's fighter is kept only if its TeamPosition still equals this slot. On a
            // mismatch the slot and button data are cleared, and the fighter leaves its team
            // unless it still belongs to this team at another slot.
            if (fighter != null && fighter.TeamPosition == i)
            {
                // 按钮上存放有角色且位置匹配：确保 MemberList 同步
                currMemberList[i] = fighter.id;
            }
            else
            {
                // 按钮上为空或位置不匹配：清理 MemberList 和 GButton.data
                if (fighter != null && fighter.Team != teamNumber)
                {
                    fighter.AddToTeam(-1, -1);
                }
                currMemberList[i] = "";
                if (button != null)
                {
                    button.data = null;
                }
            }
        }
        
        FighterManager.Instance.SetTeamMemberIdList(teamNumber.ToString(), currMemberList);
        EventManager.Instance.InvokeEvent(EventType.RefreshTeam);
    }

    /// <summary>
    /// A null fighter is ignored, so a fighter already waiting stays in place.
    /// </summary>
    public void SetListChar(FighterObject fighter)
    {
        if (fighter == null)
        {
            return;
        }
        _curListSelectFighter = fighter;
    }

    /// <summary>
    /// Recall only applies to a team in battle or exploring, and it asks for confirmation first.
    /// </summary>
    private void OnClickCancelBtn()
    {
        if (_curSelectTeam == null)
        {
            return;
        }
        
        int teamNumber = _teamList.GetChildIndex(_curSelectTeam);
        FighterTeam team = FighterManager.Instance.GetTeam(teamNumber.ToString());
        if (team == null)
        {
            return;
        }
        
        if (team.State != TeamState.Battle && team.State != TeamState.Explore)
        {
            return;
        }
        
        string message = LanguageManager.Instance.GetText("Team/ConfirmRecall");
        // teamNumber is captured now, so the confirmation acts on this team even if the selection
        // changes while the dialog is open.
        UIManager.Instance.ShowOptionWindow(message, () => 
        {
            ConfirmCancelTeam(teamNumber);
        });
    }

    /// <summary>
    /// Uses the same page order as the team button Status controller: 0 idle, 1 battle, 2 explore.
    /// With no selection it shows idle.
    /// </summary>
    private void UpdateTeamEditStatus()
    {
        if (_teamEditStatusController == null)
        {
            return;
        }
        
        int teamIndex = _curSelectTeam != null ? _teamList.GetChildIndex(_curSelectTeam) : -1;
        FighterTeam team = teamIndex >= 0 ? FighterManager.Instance.GetTeam(teamIndex.ToString()) : null;
        switch (team?.State ?? TeamState.Idle)
        {
            case TeamState.Battle:
                _teamEditStatusController.selectedIndex = 1;
                break;
            case TeamState.Explore:
                _teamEditStatusController.selectedIndex = 2;
                break;
            default:
                _teamEditStatusController.selectedIndex = 0;
                break;
        }
    }
    
    private void ConfirmCancelTeam(int teamNumber)
    {
        // The team is fetched again because its state may have changed while the confirmation was
        // open.
        FighterTeam team = FighterManager.Instance.GetTeam(teamNumber.ToString());
        if (team == null)
        {
            return;
        }
        switch (team.State)
        {
            case TeamState.Battle:
                GlobalStageManager.Instance.ForceEndSelectShowTeam(team.ShowTeamIndex);
                EventManager.Instance.InvokeEvent(EventType.RefreshBattleState);
                RefreshWindow();
                break;
            case TeamState.Explore:
                int stageIdx = ExploreManager.Instance.GetTeamDeployedStage(teamNumber);
                // A negative stage index means the team has no deployed stage, so there is nothing
                // to recall.
                if (stageIdx >= 0)
                {
                    ExploreManager.Instance.RecallTeam(stageIdx);
                }
                break;
        }
        // Raised for every state, so the team buttons and slots redraw after a recall.
        EventManager.Instance.InvokeEvent(EventType.RefreshTeam);
    }
}
