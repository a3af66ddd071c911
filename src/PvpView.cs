/*
 * Runs the PVP screen, where the player picks exactly three of their own teams, exports them as a
 * share code to defend, imports an opponent's code to challenge, and starts a PVP stage on one
 * show-team slot. The constructor binds named children and controllers. Show rebuilds every list,
 * and the Refresh methods read the shared selection list _selectTeam and the decoded challenge
 * data to set texts, flags and button states. Own teams are fetched from FighterManager by their
 * index as a string, so list position and team number must match. Starting a battle passes through
 * confirmation prompts, then an async sequence that a ForceEndBattle event can cancel before the
 * stage is entered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cfg.Camp;
using cfg.Combat;
using cfg.Fighter;
using Cysharp.Threading.Tasks;
using FairyGUI;
using UnityEngine;

/// <summary>
/// PVP
/// </summary>
public class PvpView : Window
{
    // UI组件
    private GComponent _menu;
    /// <summary>
    /// Rebuilt by RefreshOwnTeamList with one item per owned team, so item i shows team i.
    /// </summary>
    private GList _ownTeamList; // 我的队伍列表
    private GTextField _powerText; // 战力文本
    /// <summary>
    /// Filled only after a successful defend click, from the same three selected teams.
    /// </summary>
    private GList _defendList; // 防御排序列表
    /// <summary>
    /// Receives the encoded share code of the defending teams; the copy button re-copies whatever
    /// text it holds.
    /// </summary>
    private GTextField _inputOwn; // 我的队伍口令输入框
    private GButton _btnCopy; // 复制按钮
    private GButton _btnDefend; // 防御按钮
    /// <summary>
    /// Holds the opponent's share code, which is decoded when the enter button is clicked.
    /// </summary>
    private GTextField _inputChallenge; // 挑战队伍口令输入框
    private GButton _btnEnter; // 输入口令按钮
    private GList _challengeList; // 挑战队伍列表
    private GButton _btnStartBattle; // 开始战斗按钮
    private GButton _btnClose; // 关闭按钮
    private GButton _btnShowTeam0; // 出战队伍0按钮
    private GButton _btnShowTeam1; // 出战队伍1按钮
    private GButton _btnShowTeam2; // 出战队伍2按钮
    private GButton _btnHint; // 提示按钮
    private GButton _btnEditTeam; // 编辑按钮
    private GButton _btnSelectAll; // 全选按钮

    // 技能选择
    private GComponent _selectSkillComp;
    /// <summary>
    /// Null when the ability component or its PassiveSkill child is missing; RefreshAbilityList
    /// then does nothing.
    /// </summary>
    private GList _abilityList;

    // 队伍数量列表
    private List<GComponent> _teamList = new();

    // 选择的队伍索引列表
    private List<int> _selectTeam = new();
    /// <summary>
    /// Team whose player skill the ability menu is editing; -1 means no team, and then the skill
    /// click handlers return early.
    /// </summary>
    private int _curSelectTeamAbilityIndex = -1;

    // 控制器
    private Controller _selectShowTeamController; // 选择出战队伍控制器
    /// <summary>
    /// Set to 1 while fewer than RequiredTeamCount teams are selected and to 0 once the selection
    /// is full.
    /// </summary>
    private Controller _selectArrowController; // 选择队伍索引加箭头控制器
    private Controller _waitController; // 等待控制器
    private Controller _startFightController; // 开始战斗控制器
    /// <summary>
    /// Index 1 shows the ability menu and index 0 hides it; the skill handlers close it after they
    /// change a team.
    /// </summary>
    private Controller _abilityMenuController; // 能力选择菜单控制器

    // 动画过渡
    private Transition _startFightTransition;

    // 挑战队伍数据
    private List<FighterTeam> _challengeTeams;
    /// <summary>
    /// Decoded opponent fighters; challenge members are looked up here by id rather than in the
    /// local roster.
    /// </summary>
    private List<FighterObject> _challengeFighters;
    private List<EquipmentObject> _challengeEquipments; // 装备口令表

    // 战斗强制结束标记
    private static readonly string HintTabName = "PVP";
    private const int RequiredTeamCount = 3;
    /// <summary>
    /// One flag per show-team slot, starting false. StartPvpBattle clears its slot's flag and
    /// checks it again after the animation, so a ForceEndBattle during that time cancels the stage
    /// entry.
    /// </summary>
    private List<bool> _forceEnds = new(new bool[RequiredTeamCount]);

    /// <summary>
    /// Uses the same component as both the window content and the menu root, then binds all
    /// children straight away, so the component must already hold the named children.
    /// </summary>
    public PvpView(GComponent com)
    {
        contentPane = com;
        _menu = com;
        InitComponent();
    }

    /// <summary>
    /// Each handler here has a matching removal in UnRegisterListener; a handler added to one and
    /// not the other would stay subscribed after the window is gone.
    /// </summary>
    protected override void RegisterListener()
    {
        EventManager.Instance.RegisterEvent(EventType.RefreshTeam, RefreshOwnTeamList);
        EventManager.Instance.RegisterEvent(EventType.OnBattleStart, OnBattleStart);
        // OnBattleEnd receives a bool (named isWin in its handler) and only rebuilds the team
        // list.
        EventManager.Instance.RegisterEvent<bool>(EventType.OnBattleEnd, OnBattleEnd);
        // The int argument is a show-team slot index into _forceEnds.
        EventManager.Instance.RegisterEvent<int>(EventType.ForceEndBattle, SetForceEnd);
    }

    protected override void UnRegisterListener()
    {
        EventManager.Instance.RemoveEvent(EventType.RefreshTeam, RefreshOwnTeamList);
        EventManager.Instance.RemoveEvent(EventType.OnBattleStart, OnBattleStart);
        EventManager.Instance.RemoveEvent<bool>(EventType.OnBattleEnd, OnBattleEnd);
        EventManager.Instance.RemoveEvent<int>(EventType.ForceEndBattle, SetForceEnd);
    }

    /// <summary>
    /// 显示界面
    /// </summary>
    public void Show()
    {
        _menu.visible = true;
        // Rebuilds own teams first, because the later refreshes read _teamList and _selectTeam.
        RefreshOwnTeamList();
        RefreshChallengeList();
        RefreshAbilityList();
        RefreshButtonStates();
        RefreshShowTeamButtonLock();
    }

    /// <summary>
    /// 隐藏界面
    /// </summary>
    public void Hide()
    {
        // Clears the selection and its highlights before hiding, so each opening starts with no
        // teams selected.
        UnselectOwnTeam();
        _menu.visible = false;
        UIManager.Instance.HideErrorWindow();
        UIManager.Instance.HideAllOptionWindows();
    }

    /// <summary>
    /// 初始化组件
    /// </summary>
    private void InitComponent()
    {
        _ownTeamList = _menu.GetChild("List_OwnTeam").asList;
        _powerText = _menu.GetChild("Text_Power").asTextField;
        _defendList = _menu.GetChild("List_Defend").asList;
        _inputOwn = _menu.GetChild("Input_Own").asTextField;
        _btnCopy = _menu.GetChild("Btn_Copy").asButton;
        _btnDefend = _menu.GetChild("Btn_Defend").asButton;
        _inputChallenge = _menu.GetChild("Input_Challenge").asTextField;
        _btnEnter = _menu.GetChild("Btn_Enter").asButton;
        _challengeList = _menu.GetChild("List_Challenge").asList;
        _btnStartBattle = _menu.GetChild("Btn_StartBattle").asButton;
        _btnClose = _menu.GetChild("Btn_Close").asButton;
        _btnShowTeam0 = _menu.GetChild("Btn_ShowTeam0").asButton;
        _btnShowTeam1 = _menu.GetChild("Btn_ShowTeam1").asButton;
        _btnShowTeam2 = _menu.GetChild("Btn_ShowTeam2").asButton;
        // The hint, edit and select-all buttons are optional and reached with null-conditional
        // access; every other child above is needed, and a missing one would throw on first use.
        _btnHint = _menu.GetChild("Btn_Hint")?.asButton;
        if (_btnHint != null)
        {
            UpdateHintTooltip();
        }

        _btnEditTeam = _menu.GetChild("Btn_EditTeam")?.asButton;
        _btnSelectAll = _menu.GetChild("Btn_SelectAll")?.asButton;

        _selectShowTeamController = _menu.GetController("SelectShowTeam");
        if (_selectShowTeamController != null)
        {
            // Changing the show-team slot, by a button or otherwise, passes through
            // OnSelectShowTeamChanged, which checks the slot against the team limit.
            _selectShowTeamController.onChanged.Add(OnSelectShowTeamChanged);
        }

        _selectArrowController = _menu.GetController("SelectArrow");
        _waitController = _menu.GetController("Waiting");
        _startFightController = _menu.GetController("StartFight");
        _startFightTransition = _menu.GetTransition("StartFight");
        _abilityMenuController = _menu.GetController("AbilityMenu");

        _selectSkillComp = _menu.GetChild("Comp_ChooseAbility")?.asCom;
        if (_selectSkillComp != null)
        {
            _abilityList = _selectSkillComp.GetChild("PassiveSkill")?.asList;
        }

        _btnClose.onClick.Add(OnCloseClick);
        _btnDefend.onClick.Add(OnDefendClick);
        _btnCopy.onClick.Add(OnCopyClick);
        _btnEnter.onClick.Add(OnEnterClick);
        _btnStartBattle.onClick.Add(OnStartBattleClick);
        
        if (_btnEditTeam != null)
        {
            _btnEditTeam.onClick.Add(OnEditTeamClick);
        }

        if (_btnSelectAll != null)
        {
            _btnSelectAll.onClick.Add(SelectAllTeams);
        }

        if (_btnShowTeam0 != null)
        {
            // Each button only sets the controller index, and the onChanged handler does the rest.
            _btnShowTeam0.onClick.Add(() => SetShowTeamIndex(0));
        }

        if (_btnShowTeam1 != null)
        {
            _btnShowTeam1.onClick.Add(() => SetShowTeamIndex(1));
        }

        if (_btnShowTeam2 != null)
        {
            _btnShowTeam2.onClick.Add(() => SetShowTeamIndex(2));
        }

        // Locks or unlocks slot buttons 1 and 2 at creation, before the first Show.
        RefreshShowTeamButtonLock();
    }

    /// <summary>
    /// 根据当前语言更新提示按钮的tooltip
    /// </summary>
    private void UpdateHintTooltip()
    {
        if (_btnHint == null)
        {
            return;
        }

        // Looks up the text key built from HintTabName, which gives "Hint/PVP".
        _btnHint.tooltips = LanguageManager.Instance.GetText($"Hint/{HintTabName}");
    }

    private void OnEditTeamClick()
    {
        // 骨火营地
        BoneFireView boneFireView = UIManager.Instance.GetView(TabType.Quest) as BoneFireView;
        UIManager.Instance.ShowView(BuildingType.BoneFire);
        if (boneFireView == null)
        {
            return;
        }

        boneFireView.SwitchToTeamTab();
    }

    private void SetShowTeamIndex(int index)
    {
        if (_selectShowTeamController == null)
        {
            return;
        }

        _selectShowTeamController.selectedIndex = index;
    }

    private void OnSelectShowTeamChanged()
    {
        // Sends the slot back to 0 if it is beyond the owned team count; for example, with
        // MaxTeamNumber 2 a move to slot 2 resets to 0.
        int ownedCount = PlayerDataManager.Instance.PlayerData.MaxTeamNumber;
        if (_selectShowTeamController != null && _selectShowTeamController.selectedIndex >= ownedCount)
        {
            _selectShowTeamController.selectedIndex = 0;
        }

        // Selected teams had their ShowTeam controller set to the old slot, so any selection is
        // dropped rather than kept with stale slot marks.
        if (_selectTeam.Count > 0)
        {
            UnselectOwnTeam();
        }

        RefreshShowFlag();
    }

    /// <summary>
    /// 刷新出战队伍按钮锁定状态
    /// </summary>
    private void RefreshShowTeamButtonLock()
    {
        // Slot 0 is never locked. With MaxTeamNumber 2, slot 1 is enabled and slot 2 is grayed,
        // not touchable, and its Lock controller is set to 1.
        int maxTeamNumber = PlayerDataManager.Instance.PlayerData.MaxTeamNumber;
        if (_btnShowTeam1 != null)
        {
            _btnShowTeam1.grayed = maxTeamNumber < 2;
            _btnShowTeam1.touchable = maxTeamNumber >= 2;
            SetLockController(_btnShowTeam1, maxTeamNumber >= 2);
        }

        if (_btnShowTeam2 != null)
        {
            _btnShowTeam2.grayed = maxTeamNumber < 3;
            _btnShowTeam2.touchable = maxTeamNumber >= 3;
            SetLockController(_btnShowTeam2, maxTeamNumber >= 3);
        }
    }

    /// <summary>
    /// 设置按钮的Lock控制器状态
    /// </summary>
    /// <param name="btn">按钮组件</param>
    /// <param name="unlocked">true=已解锁，false=锁定</param>
    private void SetLockController(GButton btn, bool unlocked)
    {
        if (btn == null)
        {
            return;
        }

        Controller lockController = btn.GetController("Lock");
        if (lockController == null)
        {
            return;
        }

        // Lock controller index 0 means unlocked and 1 means locked.
        lockController.selectedIndex = unlocked ? 0 : 1;
    }

    /// <summary>
    /// 刷新我的队伍列表
    /// </summary>
    private void RefreshOwnTeamList()
    {
        // Clears and pools every item, then re-adds one per owned team. Any handler set on a
        // reused item is cleared before a new one is added, so pooled items do not keep handlers
        // from a previous team.
        _teamList.Clear();
        _ownTeamList.RemoveChildrenToPool();

        int maxTeamCount = PlayerDataManager.Instance.PlayerData.MaxTeamNumber;
        for (int i = 0; i < maxTeamCount; i++)
        {
            // Team i is stored under the key i.ToString(); a null result means the slot has no
            // team and its member cells are blanked.
            FighterTeam team = FighterManager.Instance.GetTeam(i.ToString());
            GComponent com = _ownTeamList.AddItemFromPool().asCom;
            LanguageManager.Instance.UpdateObjectText(com);
            GList memberList = com.GetChild("List_TeamMember").asList;
            // Copies the loop variable so each click lambda keeps its own team index.
            int indexCopy = i;
            GButton selBtn = com.GetChild("Btn_Selected")?.asButton;
            if (selBtn != null)
            {
                selBtn.onClick.Clear();
                selBtn.onClick.Add(() => OnSelectTeam(indexCopy));
            }

            GButton longBtn = com.GetChild("Btn_Long")?.asButton;
            if (longBtn != null)
            {
                longBtn.onClick.Clear();
                longBtn.onClick.Add(() => OnSelectTeam(indexCopy));
            }

            GButton skillBtn = com.GetChild("Btn_ChooseSKill")?.asButton;
            if (skillBtn != null)
            {
                skillBtn.onClick.Clear();
                skillBtn.onClick.Add(() => OnSelectSkill(indexCopy));
            }

            GLoader skillLoader = com.GetChild("Loader_PlayerSkill")?.asLoader;
            com.GetChild("Text_TeamNum").asTextField.text = (i + 1).ToString();
            Controller statusController = com.GetController("Status");

            int totalCost = 0;
            int totalPower = 0;
            if (team == null)
            {
                // Blanks every existing member cell so a pooled item shows no portraits left from
                // an earlier build.
                for (int j = 0; j < memberList.numChildren; j++)
                {
                    GComponent headComp = memberList.GetChildAt(j).asCom.GetChild("Comp_Icon").asCom;
                    headComp.GetChild("icon").asLoader.url = "";
                    UIUtils.SetRank(headComp, 0);
                    memberList.GetChildAt(j).asCom.GetChild("Text_Level").asTextField.text = "";
                }

                if (skillLoader != null)
                {
                    skillLoader.url = null;
                }

                statusController.selectedIndex = 0;
            }
            else
            {
                List<string> members = team.TeamMembersId;
                // A PlayerSkillId of -1 means no skill is set; an id that has no buff detail also
                // leaves the icon empty.
                if (team.PlayerSkillId != -1 && skillLoader != null)
                {
                    BattleBuffDetail skillDetail = LubanManager.Instance.GetBattleBuffDetail(team.PlayerSkillId);
                    skillLoader.url = skillDetail != null ? UIPackage.GetItemURL("MainPackage", skillDetail.IconPath) : null;
                }
                else if (skillLoader != null)
                {
                    skillLoader.url = null;
                }

                // Fills cells by member position, so the member list item must hold at least as
                // many children as the team has member ids. Null ids are skipped and leave that
                // cell as it was.
                for (int j = 0; j < members.Count; j++)
                {
                    string memberId = members[j];
                    if (memberId == null)
                    {
                        continue;
                    }

                    FighterObject member = FighterManager.Instance.GetFighter(memberId);
                    if (member != null)
                    {
                        GComponent headComp = memberList.GetChildAt(j).asCom.GetChild("Comp_Icon").asCom;
                        CharacterDetail detail = LubanManager.Instance.GetCharacterDetail(member.Type);
                        string url = UIPackage.GetItemURL("MainPackage", "Icon_" + detail.Path);
                        headComp.asCom.GetChild("icon").asLoader.url = url;
                        UIUtils.SetRank(headComp, member.Rank);
                        memberList.GetChildAt(j).asCom.GetChild("Text_Level").asTextField.text = member.Level.ToString();
                        // Cost is summed only over members that resolve to a fighter.
                        totalCost += detail.Cost;
                    }
                    else
                    {
                        GComponent headComp = memberList.GetChildAt(j).asCom.GetChild("Comp_Icon").asCom;
                        headComp.asCom.GetChild("icon").asLoader.url = "";
                        UIUtils.SetRank(headComp, 0);
                        memberList.GetChildAt(j).asCom.GetChild("Text_Level").asTextField.text = "";
                    }
                }

                totalPower = team.TeamPowerCalculate();

                // 设置选中状态
                if (_selectTeam.Contains(i))
                {
                    statusController.selectedIndex = 0;
                }
                else
                {
                    switch (team.State)
                    {
                        case TeamState.Idle:
                            statusController.selectedIndex = 0;
                            break;
                        case TeamState.Battle:
                            statusController.selectedIndex = 1;
                            // Shows which slot a battling team is deployed on.
                            com.GetController("ShowTeam").selectedIndex = team.ShowTeamIndex;
                            break;
                        case TeamState.Explore:
                            statusController.selectedIndex = 2;
                            break;
                    }
                }
            }

            // The denominator 99 is fixed in this text.
            com.GetChild("Text_Cost").asTextField.text = $"{totalCost}/99";
            com.GetChild("Text_Power").asTextField.text = TextUtil.FormatNumberToKm(totalPower);
            _teamList.Add(com);
        }

        // Runs after the rebuild because these refreshes index _teamList through _selectTeam,
        // which is kept across rebuilds.
        RefreshHighlightText();
        RefreshShowFlag();
        RefreshPowerText();
        RefreshSelectArrow();
    }

    /// <summary>
    /// 选择队伍（我的队伍列表）
    /// </summary>
    private void OnSelectTeam(int index)
    {
        // 检查队伍是否有有效成员
        if (!CheckTeamHasFighter(index))
        {
            return;
        }

        // 如果已选中，则取消选择
        if (_selectTeam.Contains(index))
        {
            // On deselect, the highlight is cleared here because RefreshHighlightText only writes
            // to teams that are still selected. The remaining teams are renumbered by order, so
            // [2,0,1] minus 0 gives [2,1] labelled 1 and 2.
            GComponent childCom = _teamList[index].asCom;
            childCom.GetController("button").selectedIndex = 0; // 取消选中状态
            childCom.GetChild("Text_HighlightText").asTextField.text = "";
            _selectTeam.Remove(index);
            RefreshTeamStatus(index);
        }
        else
        {
            // 如果未选中，检查是否已达到最大数量
            if (_selectTeam.Count >= RequiredTeamCount)
            {
                return;
            }

            // 添加新选中
            GComponent childCom = _teamList[index].asCom;
            childCom.GetController("button").selectedIndex = 1; // 设置选中状态
            _selectTeam.Add(index);
            childCom.GetController("Status").selectedIndex = 0;
            // Marks the new team with the slot it will occupy in battle.
            childCom.GetController("ShowTeam").selectedIndex = _selectShowTeamController != null ? _selectShowTeamController.selectedIndex : 0;
        }

        EventManager.Instance.InvokeEvent(EventType.ClickStageTeam);
        RefreshHighlightText();
        RefreshShowFlag();
        RefreshButtonStates();
        RefreshPowerText();
        RefreshSelectArrow();
    }

    private void SelectAllTeams()
    {
        // Starts from an empty selection, then takes teams in index order, skipping teams without
        // fighters, until three are chosen. With teams 0 to 4 and team 1 empty, the picks are 0, 2
        // and 3.
        UnselectOwnTeam();
        int maxCount = PlayerDataManager.Instance.PlayerData.MaxTeamNumber;
        for (int i = 0; i < maxCount; i++)
        {
            if (_selectTeam.Count >= RequiredTeamCount)
            {
                break;
            }

            if (!CheckTeamHasFighter(i))
            {
                continue;
            }

            GComponent childCom = _teamList[i].asCom;
            // Uses button controller index 3, unlike the index 1 set by single selection.
            childCom.GetController("button").selectedIndex = 3;
            childCom.GetController("Status").selectedIndex = 0;
            childCom.GetController("ShowTeam").selectedIndex = _selectShowTeamController != null ? _selectShowTeamController.selectedIndex : 0;
            _selectTeam.Add(i);
        }

        EventManager.Instance.InvokeEvent(EventType.ClickStageTeam);
        RefreshHighlightText();
        RefreshShowFlag();
        RefreshButtonStates();
        RefreshPowerText();
        RefreshSelectArrow();
    }

    private void RefreshHighlightText()
    {
        // The template gets the 1-based position of each team in the selection order.
        string highlightTemplate = LanguageManager.Instance.GetText("Stage/SelectTeamBoss");
        for (int i = 0; i < _selectTeam.Count; i++)
        {
            GTextField textField = _teamList[_selectTeam[i]].GetChild("Text_HighlightText")?.asTextField;
            if (textField != null)
            {
                textField.text = string.Format(highlightTemplate, i + 1);
            }
        }
    }

    private void RefreshShowFlag()
    {
        if (_teamList.Count == 0)
        {
            return;
        }

        // A team is flagged only if it is in Battle on the slot the controller currently shows;
        // with no controller, slot 0 is used.
        int showTeamIdx = _selectShowTeamController != null ? _selectShowTeamController.selectedIndex : 0;
        for (int i = 0; i < _teamList.Count; i++)
        {
            FighterTeam team = FighterManager.Instance.GetTeam(i.ToString());
            Controller flagCtrl = _teamList[i].GetController("ShowFlag");
            if (flagCtrl != null)
            {
                if (team != null && team.State == TeamState.Battle && team.ShowTeamIndex == showTeamIdx)
                {
                    flagCtrl.selectedIndex = 1;
                }
                else
                {
                    flagCtrl.selectedIndex = 0;
                }
            }
        }
    }

    private void RefreshTeamStatus(int index)
    {
        if (index < 0 || index >= _teamList.Count)
        {
            return;
        }

        FighterTeam team = FighterManager.Instance.GetTeam(index.ToString());
        Controller statusController = _teamList[index].asCom.GetController("Status");
        // A missing team is shown as Idle.
        switch (team == null ? TeamState.Idle : team.State)
        {
            case TeamState.Idle:
                statusController.selectedIndex = 0;
                break;
            case TeamState.Battle:
                statusController.selectedIndex = 1;
                break;
            case TeamState.Explore:
                statusController.selectedIndex = 2;
                break;
        }
    }

    /// <summary>
    /// 取消选择队伍（我的队伍列表）
    /// </summary>
    private void UnselectOwnTeam()
    {
        // IndexOf gives each item's team index because _teamList holds items in team order.
        foreach (GComponent child in _teamList)
        {
            GComponent childCom = child.asCom;
            childCom.GetController("button").selectedIndex = 0; // 取消选中状态
            GTextField textField = childCom.GetChild("Text_HighlightText")?.asTextField;
            if (textField != null)
            {
                textField.text = "";
            }

            int index = _teamList.IndexOf(child);
            RefreshTeamStatus(index);
        }

        // Clears the selection only after the loop, then refreshes every display that depends on
        // it.
        _selectTeam.Clear();
        RefreshButtonStates();
        RefreshPowerText();
        RefreshSelectArrow();
    }

    /// <summary>
    /// 检查队伍是否有有效成员
    /// </summary>
    private bool CheckTeamHasFighter(int teamNum)
    {
        // Counts member ids that are not the empty string; the team is valid when that count is at
        // least 1.
        FighterTeam team = FighterManager.Instance.GetTeam(teamNum.ToString());
        if (team == null)
        {
            return false;
        }

        int count = 0;
        foreach (string memberId in team.TeamMembersId)
        {
            if (memberId != "")
            {
                count++;
            }
        }

        return count > 0;
    }

    /// <summary>
    /// 刷新战力文本
    /// </summary>
    private void RefreshPowerText()
    {
        if (_selectTeam.Count == 0)
        {
            _powerText.text = "0";
            return;
        }

        int totalPower = 0;
        foreach (int index in _selectTeam)
        {
            FighterTeam team = FighterManager.Instance.GetTeam(index.ToString());
            // A missing team adds 0. The total uses comma formatting, while list items use
            // FormatNumberToKm.
            totalPower += team?.TeamPowerCalculate() ?? 0;
        }

        _powerText.text = TextUtil.FormatNumberWithCommas(totalPower);
    }

    /// <summary>
    /// 刷新选择箭头
    /// </summary>
    private void RefreshSelectArrow()
    {
        if (_selectArrowController == null)
        {
            return;
        }

        _selectArrowController.selectedIndex = _selectTeam.Count < RequiredTeamCount ? 1 : 0;
    }

    /// <summary>
    /// 刷新按钮状态
    /// </summary>
    private void RefreshButtonStates()
    {
        // 防御按钮可用条件：已选择3只队伍
        bool canDefend = _selectTeam.Count == RequiredTeamCount;
        _btnDefend.grayed = !canDefend;
        _btnDefend.touchable = canDefend;

        // Starting needs both three selected teams and a decoded challenge with at least one team;
        // defending needs only the three teams.
        bool canStart = _challengeTeams != null && _challengeTeams.Count > 0 && _selectTeam.Count == RequiredTeamCount;
        _btnStartBattle.grayed = !canStart;
        _btnStartBattle.touchable = canStart;

        GTextField startText = _menu.GetChild("Text_Start")?.asTextField;
        if (startText == null)
        {
            return;
        }

        // When start is unavailable the label shows progress, such as "(2/3)" with two teams
        // selected.
        startText.text = canStart
            ? LanguageManager.Instance.GetText("Stage/StartFight")
            : $"({_selectTeam.Count}/{RequiredTeamCount})";
    }

    /// <summary>
    /// 点击防御按钮
    /// </summary>
    private void OnDefendClick()
    {
        // The guard repeats the button's disabled state, because that state is only set when the
        // refresh methods run.
        if (_selectTeam.Count != RequiredTeamCount)
        {
            return;
        }

        // 收集选中的三只队伍
        List<FighterTeam> teams = _selectTeam.Select(i => FighterManager.Instance.GetTeam(i.ToString())).ToList();
        // 收集所有出战精灵
        List<FighterObject> fighters = teams
            .SelectMany(t => t.TeamMembersId)
            .Where(id => !string.IsNullOrEmpty(id))
            .Select(id => FighterManager.Instance.GetFighter(id))
            .Where(f => f != null)
            .ToList();

        // The code is written both to the input field and to the system clipboard.
        string shareCode = TeamShareCode.Encode(teams, fighters);
        _inputOwn.text = shareCode;
        GUIUtility.systemCopyBuffer = shareCode;

        RefreshDefendList();
    }

    /// <summary>
    /// 刷新防御列表
    /// </summary>
    private void RefreshDefendList()
    {
        // Pools the old items first, so a selection that is not full leaves the list empty.
        _defendList.RemoveChildrenToPool();
        if (_selectTeam.Count != RequiredTeamCount)
        {
            return;
        }

        for (int i = 0; i < _selectTeam.Count; i++)
        {
            int teamIndex = _selectTeam[i];
            FighterTeam team = FighterManager.Instance.GetTeam(teamIndex.ToString());
            if (team == null)
            {
                continue;
            }

            string listItemURL = UIPackage.GetItemURL("MainPackage", "Stage_TeamItem");
            GComponent com = _defendList.AddItemFromPool(listItemURL).asCom;
            com.GetChild("Text_TeamNum").asTextField.text = (i + 1).ToString();

            GList memberList = com.GetChild("List_TeamMember").asList;
            int totalPower = 0;
            // Always walks four member cells, so the Stage_TeamItem template must hold at least
            // four. Each icon is reset first so pooled items do not show old fighters.
            for (int j = 0; j < 4; j++)
            {
                GComponent cardCom = memberList.GetChildAt(j).asCom.GetChild("Comp_Icon").asCom;
                cardCom.GetChild("icon").asLoader.url = "";
                if (j < team.TeamMembersId.Count)
                {
                    string memberId = team.TeamMembersId[j];
                    if (!string.IsNullOrEmpty(memberId))
                    {
                        FighterObject member = FighterManager.Instance.GetFighter(memberId);
                        if (member != null)
                        {
                            CharacterDetail detail = LubanManager.Instance.GetCharacterDetail(member.Type);
                            cardCom.GetChild("icon").asLoader.url = UIPackage.GetItemURL("MainPackage", detail.IconPath);
                            // Power here is the sum of per-fighter power, not the team's own power
                            // calculation.
                            totalPower += FighterPowerCalculator.CalculateTotalFighterPower(member);
                        }
                    }
                }

                if (string.IsNullOrEmpty(cardCom.GetChild("icon").asLoader.url))
                {
                    cardCom.GetChild("icon").asLoader.url = "";
                }
            }

            com.GetChild("Text_Power").asTextField.text = totalPower.ToString();
        }
    }

    /// <summary>
    /// 点击复制按钮
    /// </summary>
    private void OnCopyClick()
    {
        // Copies the existing code again without re-encoding; an empty field is ignored.
        string text = _inputOwn.text;
        if (!string.IsNullOrEmpty(text))
        {
            GUIUtility.systemCopyBuffer = text;
        }
    }

    /// <summary>
    /// 点击输入口令按钮
    /// </summary>
    private void OnEnterClick()
    {
        string shareCode = _inputChallenge.text;
        // Empty input and a decode error show the same message, and the earlier challenge data
        // stays in place.
        if (string.IsNullOrEmpty(shareCode))
        {
            UIManager.Instance.ShowErrorWindow(LanguageManager.Instance.GetText("PVP/ParseFailed"), null);
            return;
        }

        (List<FighterTeam> teams, List<FighterObject> fighters, List<EquipmentObject> equipments, string error) =
            TeamShareCode.Decode(shareCode);
        if (error != null)
        {
            UIManager.Instance.ShowErrorWindow(LanguageManager.Instance.GetText("PVP/ParseFailed"), null);
            return;
        }

        // Only a successful decode replaces all three challenge collections together, so teams,
        // fighters and equipments always come from the same code.
        _challengeTeams = teams;
        _challengeFighters = fighters;
        _challengeEquipments = equipments;
        RefreshChallengeList();
        RefreshButtonStates();
    }

    /// <summary>
    /// 刷新挑战队伍列表
    /// </summary>
    private void RefreshChallengeList()
    {
        // Clearing first means that with no challenge loaded the list stays empty.
        _challengeList.RemoveChildrenToPool();
        if (_challengeTeams == null || _challengeTeams.Count == 0)
        {
            return;
        }

        for (int i = 0; i < _challengeTeams.Count; i++)
        {
            FighterTeam team = _challengeTeams[i];
            string listItemURL = UIPackage.GetItemURL("MainPackage", "Stage_TeamItem");
            GComponent com = _challengeList.AddItemFromPool(listItemURL).asCom;
            com.GetChild("Text_TeamNum").asTextField.text = (i + 1).ToString();

            GList memberList = com.GetChild("List_TeamMember").asList;
            int totalPower = 0;
            for (int j = 0; j < 4; j++)
            {
                GComponent cardCom = memberList.GetChildAt(j).asCom.GetChild("Comp_Icon").asCom;
                cardCom.GetChild("icon").asLoader.url = "";
                if (j < team.TeamMembersId.Count)
                {
                    string fighterId = team.TeamMembersId[j];
                    if (!string.IsNullOrEmpty(fighterId))
                    {
                        // Finds members by id among the decoded fighters, since opponent fighters
                        // are not in the local FighterManager.
                        FighterObject member = _challengeFighters?.FirstOrDefault(f => f.id == fighterId);
                        if (member != null)
                        {
                            CharacterDetail detail = LubanManager.Instance.GetCharacterDetail(member.Type);
                            cardCom.GetChild("icon").asLoader.url = UIPackage.GetItemURL("MainPackage", detail.IconPath);
                            totalPower += FighterPowerCalculator.CalculateTotalFighterPower(member);
                        }
                    }
                }

                if (string.IsNullOrEmpty(cardCom.GetChild("icon").asLoader.url))
                {
                    cardCom.GetChild("icon").asLoader.url = "";
                }
            }

            com.GetChild("Text_Power").asTextField.text = totalPower.ToString();
        }
    }

    private void OnSelectSkill(int index)
    {
        if (_selectSkillComp == null || _abilityMenuController == null)
        {
            return;
        }

        if (index < 0 || index >= _teamList.Count)
        {
            return;
        }

        // 用队伍Comp的Y坐标定位
        Vector2 teamGlobalPos = _teamList[index].LocalToGlobal(Vector2.zero);
        Vector2 localPos = _menu.GlobalToLocal(teamGlobalPos);
        _selectSkillComp.y = localPos.y + 350;

        _abilityMenuController.selectedIndex = 1;
        _curSelectTeamAbilityIndex = index;
    }

    private void RefreshAbilityList()
    {
        if (_abilityList == null)
        {
            return;
        }

        _abilityList.RemoveChildrenToPool();

        // The list holds a remove option first, followed by one button per owned skill id.
        List<int> ownedIds = PlayerDataManager.Instance.GetPlayerSkillIds();

        // 添加移除选项
        GButton removeBtn = _abilityList.AddItemFromPool().asButton;
        // The remove entry is the item with its Close controller set to 1.
        removeBtn.GetController("Close").selectedIndex = 1;
        removeBtn.onClick.Clear();
        removeBtn.onClick.Add(RemoveSkill);

        foreach (int id in ownedIds)
        {
            GButton btn = _abilityList.AddItemFromPool().asButton;
            BattleBuffDetail detail = LubanManager.Instance.GetBattleBuffDetail(id);
            if (detail != null)
            {
                btn.icon = UIPackage.GetItemURL("MainPackage", detail.IconPath);
            }

            btn.onClick.Clear();
            // Each lambda captures its own id from the foreach variable.
            btn.onClick.Add(() => OnClickSkill(id));

            btn.onRollOver.Clear();
            btn.onRollOut.Clear();
            btn.onRollOver.Add(() => UIManager.Instance.ShowPlayerSkillWindow(id, btn));
            btn.onRollOut.Add(() => UIManager.Instance.HidePlayerSkillWindow());
        }

        _abilityList.ResizeToFit();
    }

    private void RemoveSkill()
    {
        // 从队伍移除技能
        if (_curSelectTeamAbilityIndex == -1)
        {
            return;
        }

        FighterTeam targetTeam = FighterManager.Instance.GetTeam(_curSelectTeamAbilityIndex.ToString());
        if (targetTeam == null)
        {
            return;
        }

        // Setting -1 clears the team's player skill, which RefreshOwnTeamList then shows as an
        // empty icon.
        targetTeam.PlayerSkillId = -1;
        RefreshOwnTeamList();

        if (_abilityMenuController != null)
        {
            _abilityMenuController.selectedIndex = 0;
        }
    }

    private void OnClickSkill(int skillId)
    {
        if (_curSelectTeamAbilityIndex == -1)
        {
            return;
        }

        // The skill must still be among the player's owned skills when it is clicked, not only
        // when the list was built.
        if (!PlayerDataManager.Instance.GetPlayerSkillIds().Contains(skillId))
        {
            return;
        }

        FighterTeam targetTeam = FighterManager.Instance.GetTeam(_curSelectTeamAbilityIndex.ToString());
        if (targetTeam == null)
        {
            return;
        }

        targetTeam.PlayerSkillId = skillId;
        RefreshOwnTeamList();

        if (_abilityMenuController != null)
        {
            _abilityMenuController.selectedIndex = 0;
        }
    }

    /// <summary>
    /// 点击开始战斗按钮
    /// </summary>
    private void OnStartBattleClick()
    {
        // The guard matches the start button's enabled state, in case the handler runs while the
        // button looks enabled.
        if (_selectTeam.Count != RequiredTeamCount || _challengeTeams == null || _challengeTeams.Count == 0)
        {
            return;
        }

        // The slot is read once and passed on, so changing it during a prompt does not change the
        // target.
        int showTeamIndex = _selectShowTeamController != null ? _selectShowTeamController.selectedIndex : 0;

        // Only the first selected team on exploration is handled. Its prompt comes before the
        // battle check, so if both apply only the exploration prompt is shown.
        int exploreTeamIndex = -1;
        foreach (int teamIndex in _selectTeam)
        {
            FighterTeam team = FighterManager.Instance.GetTeam(teamIndex.ToString());
            if (team != null && team.State == TeamState.Explore)
            {
                exploreTeamIndex = teamIndex;
                break;
            }
        }

        if (exploreTeamIndex != -1)
        {
            UIManager.Instance.ShowOptionWindow(LanguageManager.Instance.GetText("Explore/CurExplore"), () =>
            {
                // Confirming claims the stage reward and recalls the team when it is deployed,
                // then starts the battle.
                int stageIndex = ExploreManager.Instance.GetTeamDeployedStage(exploreTeamIndex);
                if (stageIndex != -1)
                {
                    ExploreManager.Instance.ClaimReward(stageIndex);
                    ExploreManager.Instance.RecallTeamByTeamIndex(exploreTeamIndex);
                }

                StartPvpBattle(showTeamIndex);
            });
            return;
        }

        bool anyBattling = false;
        foreach (int teamIndex in _selectTeam)
        {
            FighterTeam team = FighterManager.Instance.GetTeam(teamIndex.ToString());
            // A team already battling on the same slot does not prompt; only a team on another
            // slot asks for confirmation.
            if (team != null && team.State == TeamState.Battle && team.ShowTeamIndex != showTeamIndex)
            {
                anyBattling = true;
                break;
            }
        }

        if (anyBattling)
        {
            UIManager.Instance.ShowOptionWindow(LanguageManager.Instance.GetText("Explore/DeployInBattle"),
                () => StartPvpBattle(showTeamIndex));
            return;
        }

        StartPvpBattle(showTeamIndex);
    }

    /// <summary>
    /// 异步执行PVP战斗开始流程
    /// </summary>
    private async void StartPvpBattle(int showTeamIndex)
    {
        EventManager.Instance.InvokeEvent(EventType.ClickStageStart);

        // 等待代表队全部准备就绪
        if (GlobalStageManager.Instance.GetIsEntering(showTeamIndex) || GlobalStageManager.Instance.GetIsExiting(showTeamIndex))
        {
            if (_waitController != null)
            {
                _waitController.selectedIndex = 1;
            }

            await UniTask.WaitUntil(() =>
                !GlobalStageManager.Instance.GetIsEntering(showTeamIndex) && !GlobalStageManager.Instance.GetIsExiting(showTeamIndex));
            if (_waitController != null)
            {
                _waitController.selectedIndex = 0;
            }
        }

        GlobalStageManager.Instance.ForceEndSelectShowTeam(showTeamIndex);
        EventManager.Instance.InvokeEvent(EventType.RefreshBattleState);

        // Cleared after the slot is ready, so only a ForceEndBattle raised during the animation or
        // the delay cancels entry.
        _forceEnds[showTeamIndex] = false;

        if (_startFightController != null)
        {
            _startFightController.selectedIndex = 1;
        }

        if (_startFightTransition != null)
        {
            _startFightTransition.Play();
            await UniTask.WaitUntil(() => !_startFightTransition.playing);
        }

        // The second argument makes the one-second delay ignore Unity's time scale.
        await UniTask.Delay(1000, true);
        // Reset before the force-end check, so the start overlay is hidden in both outcomes.
        if (_startFightController != null) // 刷新页面到默认状态
        {
            _startFightController.selectedIndex = 0;
        }

        if (_forceEnds[showTeamIndex])
        {
            return;
        }

        UIManager.Instance.GetMainMenuController()?.GetPanelBattleBase(showTeamIndex);
        EventManager.Instance.InvokeEvent(EventType.SwitchToBattleTab);
        EventManager.Instance.InvokeEvent(EventType.SwitchShowBattleTeam, showTeamIndex);
        // Passes a copy of the selection because Hide, called next, clears _selectTeam through
        // UnselectOwnTeam.
        GlobalStageManager.Instance.EnterPvpStage(showTeamIndex, _selectTeam.ToList(),
            _challengeTeams, _challengeFighters, _challengeEquipments);
        Hide();
    }

    private void SetForceEnd(int showTeamIndex)
    {
        // Out-of-range slot indices are ignored.
        if (showTeamIndex < 0 || showTeamIndex >= _forceEnds.Count)
        {
            return;
        }

        _forceEnds[showTeamIndex] = true;
    }

    /// <summary>
    /// 战斗开始回调
    /// </summary>  
    private void OnBattleStart()
    {
        // Rebuilds the list so teams show their new Battle state and slot.
        RefreshOwnTeamList();
    }

    /// <summary>
    /// 战斗结束回调
    /// </summary>
    private void OnBattleEnd(bool isWin)
    {
        RefreshOwnTeamList();
    }

    private void OnCloseClick()
    {
        // Closing goes through UIManager rather than calling Hide directly.
        UIManager.Instance.HidePvpView();
    }
}
