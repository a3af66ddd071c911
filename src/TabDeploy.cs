/*
 * 文件名：TabDeploy.cs
 * 说明：探索队伍部署Tab页面，管理玩家队伍到探索站点的部署逻辑
 * 路径：Assets/04_Scripts/90_GameLogic/UI/Tab/TabDeploy.cs
 */

using System;
using System.Collections.Generic;
using cfg.Stage;
using FairyGUI;
using UnityEngine;

public class TabDeploy : TabBase
{
    // ==================== 组件引用 ====================
    
    private GList _ownTeamList;         // 己方队伍列表
    private GList _stageList;           // 已完成关卡选择列表
    private GList _lootList;            // 掉落物品列表
    
    private GTextField _ownPowerText;   // 己方战力显示
    private GTextField _goldText;       // 金币奖励数值
    private GTextField _bookText;       // 经验书奖励数值
    private GTextField _expText;        // 经验奖励数值
    private GTextField _requirePowerText;   // 敌人需求战力
    private GTextField _maxTeamText;        // 最大部署队伍数显示
    
    private GButton _deployBtn;         // 部署按钮
    
    // ==================== 数据 ====================
    
    private List<GComponent> _teamList = new List<GComponent>();
    
    /// <summary>
    /// -1 means no team is selected. Otherwise this is the team's position, which is also its key
    /// in FighterManager and its index in _teamList.
    /// </summary>
    private int _selectTeamIndex = -1;   // 当前选中的己方队伍索引
    /// <summary>
    /// Holds a stage id taken from a stage item's data, not a position in _stageList; it starts at
    /// 1 until a stage is chosen or picked automatically.
    /// </summary>
    private int _selectStageIndex = 1;  // 当前选中的关卡ID
    
    // ==================== 构造函数 ====================
    
    public TabDeploy(GComponent panel)
    {
        _menu = panel;
        // InitComponent only binds children and handlers; list content is built later, on Show.
        InitComponent();
    }
    
    // ==================== 初始化 ====================
    
    protected override void RegisterListener()
    {
    }
    
    protected override void UnRegisterListener()
    {
    }

    private void InitComponent()
    {
        _ownPowerText = _menu.GetChild("Text_Power").asTextField;
        _ownTeamList = _menu.GetChild("List_OwnTeam").asList;
        _ownTeamList.onClickItem.Add(OnSelectTeam);
        _stageList = _menu.GetChild("List_Stage").asList;
        _stageList.onClickItem.Add(OnSelectStage);
        _lootList = _menu.GetChild("List_Loot").asList;
        _goldText = _menu.GetChild("Text_Gold").asTextField;
        _bookText = _menu.GetChild("Text_Book").asTextField;
        _expText = _menu.GetChild("Text_Exp").asTextField;
        _requirePowerText = _menu.GetChild("Text_RequirePower").asTextField;
        _maxTeamText = _menu.GetChild("Text_MaxTeam").asTextField;
        _deployBtn = _menu.GetChild("Btn_Deploy").asButton;
        // The deploy button starts disabled and is only enabled by RefreshDeployBtn once a
        // selected team passes CanDeploy.
        _deployBtn.grayed = true;
        _deployBtn.touchable = false;
        _menu.GetChild("Btn_Deploy").asButton.onClick.Add(OnDeploy);
    }

    #region 刷新显示
    

    public void Show()
    {
        // Order matters: the team list must exist before selections are read. AutoSelectFirstStage
        // reads the stage items still in the list from the previous build, because
        // RefreshStageList only rebuilds them afterwards; RefreshStageInfo then uses the resulting
        // stage id.
        RefreshDeployNumText();
        RefreshOwnTeamList();
        AutoSelectFirstStage();
        RefreshStageList();
        RefreshStageInfo();
    }
    
    /// <summary>
    /// 自动选中第一个关卡
    /// </summary>
    private void AutoSelectFirstStage()
    {
        // With no stage items yet, as on the first Show, _selectStageIndex keeps its current
        // value, initially 1.
        if (_stageList.numItems <= 0)
            return;
        
        GComponent firstItem = _stageList.GetChildAt(0) as GComponent;
        if (firstItem != null)
        {
            // Stage items carry their stage id as boxed int data, set in RefreshStageList.
            int stageId = (int)firstItem.data;
            _selectStageIndex = stageId;
        }
    }
    
    public void Hide()
    {
        // Hiding clears the team selection so the next Show starts with no team picked; the stage
        // selection is kept.
        UnselectTeam();
    }
    
    // ==================== 取消选中 ====================
    
    /// <summary>
    /// 取消当前队伍选中状态
    /// </summary>
    private void UnselectTeam()
    {
        // The bounds check guards against a stale index after the team list has been rebuilt with
        // fewer items.
        if (_selectTeamIndex >= 0 && _selectTeamIndex < _teamList.Count)
        {
            GComponent prevItem = _teamList[_selectTeamIndex];
            
            FighterTeam prevTeam = FighterManager.Instance.GetTeam(_selectTeamIndex.ToString());
            // A missing team is treated as Idle, so its row returns to status index 0.
            TeamState prevState = prevTeam?.State ?? TeamState.Idle;
            
            prevItem.GetController("Select").selectedIndex = 0;
            Controller prevStatus = prevItem.GetController("Status");
            
            // Status controller pages follow TeamState: Idle is 0, Battle is 1 and Explore is 2.
            // Any other state leaves the page unchanged.
            switch (prevState)
            {
                case TeamState.Idle:
                    prevStatus.selectedIndex = 0;
                    break;
                case TeamState.Battle:
                    prevStatus.selectedIndex = 1;
                    break;
                case TeamState.Explore:
                    prevStatus.selectedIndex = 2;
                    break;
            }
        }
        
        _selectTeamIndex = -1;
    }
    
    #endregion
    
    // ==================== 部署数量显示 ====================
    
    /// <summary>
    /// 刷新部署数量显示
    /// </summary>
    private void RefreshDeployNumText()
    {
        int deployCount = ExploreManager.Instance.GetAllDeployInfo().Count;
        int maxCount = ExploreManager.Instance.GetMaxDeployTeamCount();
        
        // Shown as deployed/maximum, for example 2 deployed of 3 allowed reads 2/3.
        _maxTeamText.text = $"{deployCount}/{maxCount}";
    }
    
    #region 己方队伍列表
    
    /// <summary>
    /// 刷新己方队伍列表（只显示已解锁的队伍）
    /// </summary>
    private void RefreshOwnTeamList()
    {
        // _teamList is rebuilt in step with the GList, so _teamList[i] is always the row for team
        // i until the next rebuild.
        _teamList.Clear();
        _ownTeamList.RemoveChildrenToPool();
        
        // Only indexes 0 up to MaxTeamNumber - 1 get rows; teams are looked up in FighterManager
        // by the index as a string.
        int maxTeamNumber = PlayerDataManager.Instance.PlayerData.MaxTeamNumber;
        int teamCost = PlayerDataManager.Instance.GetTeamCost();
        
        // 只显示已解锁的队伍
        for (int i = 0; i < maxTeamNumber; i++)
        {
            // A per-iteration copy, so the cancel button's closure recalls this row's team rather
            // than the loop's final value.
            int teamIndex = i; // 保存循环变量
            int teamID = i;
            
            FighterTeam team = FighterManager.Instance.GetTeam(teamID.ToString());
            GComponent item = _ownTeamList.AddItemFromPool().asCom;
            
            // 【多语言优化】更新子组件中的文本
            LanguageManager.Instance.UpdateObjectText(item);
            
            GList teamMemberList = item.GetChild("List_TeamMember").asList;
            // Team numbers are shown starting at 1, so index 0 displays as 1.
            item.GetChild("Text_TeamNum").asTextField.text = (teamIndex + 1).ToString();
            
            // 撤退按钮
            GButton cancelButton = item.GetChild("Btn_CancelExplore").asButton;
            // Pooled items keep handlers from earlier builds; clearing first leaves a single
            // recall handler per row.
            cancelButton.onClick.Clear();
            cancelButton.onClick.Add(() =>
            {
                // After a recall the count, the team rows and the stage list are all rebuilt so
                // the freed stage and team show as available.
                ExploreManager.Instance.RecallTeamByTeamIndex(teamIndex);
                RefreshDeployNumText();
                RefreshOwnTeamList();
                RefreshStageList();
            });
            
            Controller statusController = item.GetController("Status");
            Controller selectController = item.GetController("Select");
            
            int teamCostSum = 0;
            int powerSum = 0;
            
            if (team == null)
            {
                // 清空所有槽位
                for (int j = 0; j < teamMemberList.numChildren; j++)
                {
                    // With no team object, every existing slot icon is cleared and the row shows
                    // Idle with zero cost and power.
                    teamMemberList.GetChildAt(j).asCom.GetChild("Comp_Icon").asCom.icon = null;
                }
                statusController.selectedIndex = 0; // Idle
            }
            else
            {
                List<string> teamMateIDs = team.TeamMembersId;
                
                // 清空所有槽位
                for (int j = 0; j < 4; j++)
                {
                    // A team row is assumed to have four member slots; these first four icons are
                    // reset before members are filled in.
                    teamMemberList.GetChildAt(j).asCom.GetChild("Comp_Icon").asCom.icon = null;
                }
                
                // 填充队伍成员
                for (int j = 0; j < teamMateIDs.Count; j++)
                {
                    string fighterId = teamMateIDs[j];
                    if (fighterId != null)
                    {
                        FighterObject fighter = FighterManager.Instance.GetFighter(fighterId);
                        if (fighter != null)
                        {
                            cfg.Fighter.CharacterDetail detail = LubanManager.Instance.GetCharacterDetail(fighter.Type);
                            // The icon comes from MainPackage using the character's Path, for
                            // example Path Knight gives the item Icon_Knight.
                            string iconUrl = UIPackage.GetItemURL("MainPackage", $"Icon_{detail.Path}");
               GLoader icon = teamMemberList.GetChildAt(j).asCom.GetChild("Comp_Icon").asCom.GetChild("icon").asLoader;
                            icon.url = iconUrl;
                            // Only members found in FighterManager add their character cost;
                            // missing or null ids add nothing.
                            teamCostSum += detail.Cost;
                        }
                        else
                        {
                            // fighterId不为null但找不到对象，清空显示
                            GComponent icon = teamMemberList.GetChildAt(j).asCom.GetChild("Comp_Icon").asCom;
                            icon.GetChild("icon").asLoader.url = "";
                   UIUtils.SetRank(icon, 0);
                        }
                    }
                    else
                    {
                        // fighterId为null，清空显示
              GComponent icon = teamMemberList.GetChildAt(j).asCom.GetChild("Comp_Icon").asCom;
                        icon.GetChild("icon").asLoader.url = "";
                        UIUtils.SetRank(icon, 0);
                    }
                }
                
                // 清空剩余的空槽位
                for (int j = teamMateIDs.Count; j < 4; j++)
                {
                    GComponent icon = teamMemberList.GetChildAt(j).asCom.GetChild("Comp_Icon").asCom;
                    icon.GetChild("icon").asLoader.url = "";
                    UIUtils.SetRank(icon, 0);
                }
                
                powerSum = team.TeamPowerCalculate();
                
                // 状态控制器
                if (_selectTeamIndex == teamIndex)
                {
                    selectController.selectedIndex = 1;
                    statusController.selectedIndex = 0; // 临时状态
                }
                else
                {
                    selectController.selectedIndex = 0;
                    switch (team.State)
                    {
                        case TeamState.Idle:
                            statusController.selectedIndex = 0;
                            break;
                        case TeamState.Battle:
                            statusController.selectedIndex = 1;
                            // Only battling teams set ShowTeam, using the team's ShowTeamIndex as
                            // the controller page.
                            item.GetController("ShowTeam").selectedIndex = team.ShowTeamIndex;
                            break;
                        case TeamState.Explore:
                            statusController.selectedIndex = 2;
                            break;
                    }
                }
            }
            
            // The team index is stored on the row so OnSelectTeam can read it back from the click
            // event.
            item.data = teamIndex;
            // Shown as current cost over the player's team cost limit, for example members costing
            // 3 and 4 with a limit of 10 read 7/10.
            item.GetChild("Text_Cost").asTextField.text = teamCostSum.ToString() + "/" + teamCost.ToString();
            item.GetChild("Text_Power").asTextField.text = powerSum.ToString();
            
            // 探索状态
            int stageID = ExploreManager.Instance.GetTeamDeployedStage(teamIndex);
            // -1 from GetTeamDeployedStage means the team is not exploring; otherwise the row
            // shows the stage as Area-Section and its accumulated rewards.
            if (stageID != -1)
            {
                cfg.Fighter.ChapterDetail stageDetail = LubanManager.Instance.GetChapterDetail(stageID);
                item.GetChild("Text_CurrentDeploy").asTextField.text = $"{stageDetail.Area}-{stageDetail.Section}";
                ExploreDeployInfo exploreDeployInfo = ExploreManager.Instance.GetStageDeployInfo(stageID);
                if(exploreDeployInfo != null)
                {
                    // Accumulated time is truncated to whole seconds before formatting as hours
                    // and minutes.
                    item.GetChild("Text_Time").asTextField.text = FormatTime((int)exploreDeployInfo.AccumulatedTime);
                    item.GetChild("Text_Gold").asTextField.text = "x" + TextUtil.FormatNumberToKm(exploreDeployInfo.AccumulatedGold);
                    item.GetChild("Text_Book").asTextField.text = "x" + TextUtil.FormatNumberToKm(exploreDeployInfo.AccumulatedBook);
                    item.GetChild("Text_Exp").asTextField.text = "x" + TextUtil.FormatNumberToKm(exploreDeployInfo.AccumulatedExp);
                }
            }
            else
            {
                item.GetChild("Text_CurrentDeploy").asTextField.text = "";
            }
            
            _teamList.Add(item);
        }
        
    }
    
    /// <summary>
    /// 选中己方队伍
    /// </summary>
    private void OnSelectTeam(EventContext ec)
    {
        GComponent teamItem = (GComponent)ec.data;
        // The index comes from the row data set in RefreshOwnTeamList; empty or unknown teams are
        // ignored, so they can never become selected.
        int index = teamItem != null ? (int)teamItem.data : -1;
        
        if (index == -1 || !CheckTeamHasFighter(index))
            return;
        
        Controller selectController = teamItem.GetController("Select");
        Controller statusController = teamItem.GetController("Status");
        
        FighterTeam team = FighterManager.Instance.GetTeam(index.ToString());
        TeamState currentState = team?.State ?? TeamState.Idle;
        
        // 再次点击取消选中
        if (_selectTeamIndex == index)
        {
            _selectTeamIndex = -1;
            selectController.selectedIndex = 0;
            switch (currentState)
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
        else
        {
            // 取消之前选中的
            if (_selectTeamIndex >= 0 && _selectTeamIndex < _teamList.Count)
            {
                GComponent prevItem = _teamList[_selectTeamIndex];
                FighterTeam prevTeam = FighterManager.Instance.GetTeam(_selectTeamIndex.ToString());
                TeamState prevState = prevTeam?.State ?? TeamState.Idle;
                
                prevItem.GetController("Select").selectedIndex = 0;
                Controller prevStatus = prevItem.GetController("Status");
                
                switch (prevState)
                {
                    case TeamState.Idle:
                        prevStatus.selectedIndex = 0;
                        break;
                    case TeamState.Battle:
                        prevStatus.selectedIndex = 1;
                        break;
                    case TeamState.Explore:
                        prevStatus.selectedIndex = 2;
                        break;
                }
            }
            _selectTeamIndex = index;
            selectController.selectedIndex = 1;
            statusController.selectedIndex = 0;
        }
        
        // Power, stage requirement colour and deploy button all depend on the selected team, so
        // each is refreshed after any change in selection.
        RefreshPowerText();
        RefreshStageInfo();
        RefreshDeployBtn();
    }
    
    #endregion
    
    #region 关卡选择列表
    
    /// <summary>
    /// 刷新关卡列表
    /// </summary>
    private void RefreshStageList()
    {
        _stageList.RemoveChildrenToPool();
        // The list holds ids of stages whose boss is complete; id 0 entries are skipped.
        List<int> stageBossIDs = PlayerDataManager.Instance.GetCompleteStageBossList();
        foreach (int stageBossID in stageBossIDs)
        {
            if (stageBossID != 0)
            {
                cfg.Fighter.ChapterDetail exploreDetail = LubanManager.Instance.GetChapterDetail(stageBossID);
                if (exploreDetail == null)
                {
                    // A completed stage with no ChapterDetail row is logged and left out of the
                    // list.
                    Debug.LogError($"ExploreDetail not found for stage {stageBossID}");
                    continue;
                }
                
                GButton item = _stageList.AddItemFromPool().asButton;
                item.GetChild("Text_StageIndex").asTextField.text = $"{exploreDetail.Area}-{exploreDetail.Section}";
                // Map icons are numbered from zero, so stage 3 uses UI_MapIcon_2.
                item.GetChild("Loader_Icon").asLoader.url = UIPackage.GetItemURL("MainPackage", $"UI_MapIcon_{stageBossID - 1}");
                item.GetChild("Text_Name").asTextField.text = LanguageManager.Instance.GetText(exploreDetail.NameKey);
                if (_selectStageIndex == stageBossID)
                {
                    item.selected = false;
                }
                else
                {
                    item.selected = true;
                }
                // 已探索状态
                if (ExploreManager.Instance.IsStageDeployed(stageBossID))
                {
                    item.GetController("Out").selectedIndex = 1;
                    string deployingText = LanguageManager.Instance.GetText("Explore/Exploring");
                    // The Exploring text takes the deploying team's number starting at 1, so team
                    // index 0 is shown as 1.
                    item.GetChild("Text_Desc").asTextField.text = string.Format(deployingText, ExploreManager.Instance.GetStageDeployedTeam(stageBossID) + 1);
                }
                else
                {
                    item.GetController("Out").selectedIndex = 0;
                }
                
                // The stage id is stored on the item for OnSelectStage and AutoSelectFirstStage.
                item.data = stageBossID;
            }
        }
    }
    
    /// <summary>
    /// 选中关卡
    /// </summary>
    private void OnSelectStage(EventContext ec)
    {
        GComponent stageItem = (GComponent)ec.data;
        int index = stageItem != null ? (int)stageItem.data : -1;
        if (index == -1)
            return;
        
        // The stage list is rebuilt so each item's selected flag is set again against the new
        // stage id.
        _selectStageIndex = index;
        
        RefreshStageList();
        RefreshStageInfo();
        RefreshDeployBtn();
    }
    
    #endregion
    
    #region 辅助方法
    
    /// <summary>
    /// 检查队伍是否有成员
    /// </summary>
    private bool CheckTeamHasFighter(int teamNum)
    {
        FighterTeam team = FighterManager.Instance.GetTeam(teamNum.ToString());
        if (team == null)
            return false;
        
        int memberCount = 0;
        // Only ids equal to the empty string are skipped when counting; every other entry counts
        // as a member.
        foreach (string fighterId in team.TeamMembersId)
        {
            if (fighterId != "")
                memberCount++;
        }
        return memberCount > 0;
    }

    #endregion

    #region 刷新信息
    
    /// <summary>
    /// 刷新己方战力显示
    /// </summary>
    private void RefreshPowerText()
    {
        // No selection shows 0 power.
        if (_selectTeamIndex == -1)
        {
            _ownPowerText.text = "0";
            return;
        }
        
        // Only reached from OnSelectTeam after CheckTeamHasFighter found the team, so GetTeam
        // returns a team here.
        int powerSum = FighterManager.Instance.GetTeam(_selectTeamIndex.ToString()).TeamPowerCalculate();
        _ownPowerText.text = powerSum.ToString();
    }
    
    /// <summary>
    /// 刷新选中关卡信息
    /// </summary>
    private void RefreshStageInfo()
    {
        int stageIndex = _selectStageIndex;
        
        cfg.Stage.ExploreDetail exploreDetail = LubanManager.Instance.GetExploreDetail(stageIndex);
        cfg.Fighter.ChapterDetail stageDetail = LubanManager.Instance.GetChapterDetail(stageIndex);
        
        // Both the ExploreDetail and the ChapterDetail rows must exist for the stage id; otherwise
        // the previous reward and power texts stay on screen.
        if(exploreDetail == null || stageDetail == null)
            return;

        _goldText.text = "x" + TextUtil.FormatNumberToKm(exploreDetail.GoldReward);
        _bookText.text = "x" + TextUtil.FormatNumberToKm(exploreDetail.ExpBookReward);
        _expText.text = "x" + TextUtil.FormatNumberToKm(exploreDetail.ExpReward);
        
        int requirePower = GetEnemyPower(stageDetail);
        _requirePowerText.text = LanguageManager.Instance.GetText("Explore/RequirePower") + " " + requirePower.ToString();
        
        // 当前选中队伍战力
        int currentPower = 0;
        if (_selectTeamIndex != -1)
        {
            FighterTeam team = FighterManager.Instance.GetTeam(_selectTeamIndex.ToString());
            if (team != null)
                currentPower = team.TeamPowerCalculate();
        }
        
        // Red marks a shortfall, for example 150 power against 200 required; with no team selected
        // the current power is 0.
        _requirePowerText.color = currentPower >= requirePower ? Color.white : Color.red;
        
        RefreshRewardList(stageIndex);
    }
    
    /// <summary>
    /// 刷新奖励列表
    /// </summary>
    private void RefreshRewardList(int index)
    {
        cfg.Stage.ExploreDetail exploreDetail = LubanManager.Instance.GetExploreDetail(index);
        cfg.Fighter.ChapterDetail stageDetail = LubanManager.Instance.GetChapterDetail(index);
        _lootList.RemoveChildrenToPool();
        
        
        // One set covers both material and equipment ids, so an id already listed as a material is
        // skipped when it appears again, even among equipment.
        HashSet<int> rewardMaterials = new  HashSet<int>();
        
        // 添加材料奖励
        foreach (cfg.Reward.List mat in exploreDetail.RewardListMaterial)
        {
            if (rewardMaterials.Contains(mat.Id)) continue;
            rewardMaterials.Add(mat.Id);
            // 从Luban获取材料数据
            cfg.Prop.ItemDetail matDetail = LubanManager.Instance.GetItemDetail(mat.Id);
            if (matDetail == null)
            {
                Debug.LogError($"Explore表的奖励参数有问题，物品ID：{mat.Id}");
                continue;
            }
        
            GComponent matButton = _lootList.AddItemFromPool().asCom;
            UIUtils.SetIcon(matButton.GetChild("Comp_Icon").asCom.GetChild("icon").asLoader, matDetail);
            UIUtils.SetRare(matButton.GetChild("Comp_Icon").asCom, true, matDetail.Rare);
            matButton.onRollOver.Clear();
            // mat is a foreach variable, so each closure keeps its own reward id for the hover
            // window.
            matButton.onRollOver.Add(() => 
            {
                UIManager.Instance.ShowItemInfoWindow(mat.Id, matButton);
            });
            matButton.onRollOut.Clear();
            matButton.onRollOut.Add(() => 
            {
                UIManager.Instance.HideItemInfoWindow();
            });
        }
        // 添加装备奖励
        foreach (cfg.EquipmentReward.List eq in exploreDetail.RewardListEquipment)
        {
            if (rewardMaterials.Contains(eq.Id)) continue;
            rewardMaterials.Add(eq.Id);
            // 从Luban获取装备数据
            cfg.Item.EquipmentDetail equipDetail = LubanManager.Instance.GetEquipmentDetail(eq.Id);
            if (equipDetail == null)
            {
                Debug.LogError($"Explore表的奖励参数有问题，物品ID：{eq.Id}");
                continue;
            }
            
            GComponent equipButton = _lootList.AddItemFromPool().asCom;
            UIUtils.SetIcon(equipButton.GetChild("Comp_Icon").asCom.GetChild("icon").asLoader, equipDetail);
            UIUtils.SetRare(equipButton.GetChild("Comp_Icon").asCom, true, equipDetail.EqRarity);
            
            equipButton.onRollOver.Clear();
            equipButton.onRollOver.Add(() => 
            {
                // The hover window also gets the chapter level and the equipment rarity, so the
                // preview matches this stage's drop.
                UIManager.Instance.ShowHoverEquipInfoWindow(eq.Id, stageDetail.ChapLevel, equipDetail.EqRarity, equipButton);
            });
            equipButton.onRollOut.Clear();
            equipButton.onRollOut.Add(() => 
            {
                UIManager.Instance.HideEquipInfoWindow();
            });
        }
        // Scrolling back to the first reward keeps the list from staying at an old scroll position
        // after a stage change.
        _lootList.ScrollToView(0);
    }
    
    /// <summary>
    /// 计算关卡敌方总战力
    /// </summary>
    private int GetEnemyPower(cfg.Fighter.ChapterDetail detail)
    {
        int totalPower = 0;
        // Each entry pairs an enemy group id with a level; up to four fighters are built per
        // group, one for each slot whose id is not -1.
        foreach (cfg.Fighter.Team fighter in detail.EnemyIDAndLevel)
        {
            int enemyTypeID = fighter.Id;
            int enemyLevel = fighter.Level;
            cfg.Fighter.EnemyDetail enemyDetail = LubanManager.Instance.GetEnemyDetail(enemyTypeID);
            int fighterPower = 0;
            
            // 创建敌人战斗对象并计算战力
            if (enemyDetail.Enemy1ID != -1)
            {
                FighterObject enemyFighter = FighterObject.CreateFromEnemyDetail(enemyDetail, 1, enemyLevel);
                fighterPower += FighterPowerCalculator.CalculateTotalFighterPower(enemyFighter);
            }
            if (enemyDetail.Enemy2ID != -1)
            {
                FighterObject enemyFighter = FighterObject.CreateFromEnemyDetail(enemyDetail, 2, enemyLevel);
                fighterPower += FighterPowerCalculator.CalculateTotalFighterPower(enemyFighter);
            }
            if (enemyDetail.Enemy3ID != -1)
            {
                FighterObject enemyFighter = FighterObject.CreateFromEnemyDetail(enemyDetail, 3, enemyLevel);
                fighterPower += FighterPowerCalculator.CalculateTotalFighterPower(enemyFighter);
            }
            if (enemyDetail.Enemy4ID != -1)
            {
                FighterObject enemyFighter = FighterObject.CreateFromEnemyDetail(enemyDetail, 4, enemyLevel);
                fighterPower += FighterPowerCalculator.CalculateTotalFighterPower(enemyFighter);
            }
            totalPower += fighterPower;
        }
        // The result is two thirds of the average power per group. For example, two groups
        // totalling 600 and 300 give 900 / 2 * 2 / 3 = 300.
        return (int)((float)totalPower / (float)detail.EnemyIDAndLevel.Count*2/3);
    }
    
    /// <summary>
    /// 格式化时间
    /// </summary>
    private string FormatTime(int seconds)
    {
        // Seconds are dropped: 3725 gives 1 hour and 125 % 60 leftover minutes... that is, 3725 %
        // 3600 = 125, / 60 = 2, shown as 01:02.
        int hours = seconds / 3600;
        int minutes = (seconds % 3600) / 60;
        return $"{hours:D2}:{minutes:D2}";
    }
    #endregion
    
    #region 部署逻辑
    
    /// <summary>
    /// 部署按钮点击
    /// </summary>
    private void OnDeploy()
    {
        if(!CanDeploy())
            return;
        
        FighterTeam team = FighterManager.Instance.GetTeam(_selectTeamIndex.ToString());
        // A battling team needs confirmation; the confirm callback ends its battle selection if it
        // has a show slot, then deploys.
        if (team != null && team.State == TeamState.Battle)
        {
            // 战斗中的队伍不能探索，弹出提示
            UIManager.Instance.ShowOptionWindow(
                LanguageManager.Instance.GetText("Explore/DeployInBattle"),
                () => {
                    // 取消选中的战斗中的队伍
                    int battleShowTeamIndex = team.ShowTeamIndex;
                    if(battleShowTeamIndex >= 0)
                    {
                        GlobalStageManager.Instance.ForceEndSelectShowTeam(battleShowTeamIndex);
                        // 刷新战斗窗口的选择状态
                        EventManager.Instance.InvokeEvent(EventType.RefreshBattleState);
                    }
                    // This callback reads the selection fields when the player confirms, not when
                    // the window opens.
                    ExecuteDeploy(_selectTeamIndex, _selectStageIndex);
                }
            );
            return;
        }
        // Copied into locals so the replace-confirmation callback deploys the team and stage
        // chosen at click time.
        int teamIndex = _selectTeamIndex;
        int stageIndex = _selectStageIndex;
        // 该队伍已经在探索，则撤退然后重新部署
        if (ExploreManager.Instance.GetTeamDeployedStage(teamIndex) != -1)
        {
            // 弹出提示：原队伍已探索，重新部署后已经探索的队伍将重新开始探索
            UIManager.Instance.ShowOptionWindow(
                LanguageManager.Instance.GetText("Explore/Replace"),
                () => {
                    // The team is recalled from its current stage before it is deployed to the new
                    // one.
                    ExploreManager.Instance.RecallTeamByTeamIndex(teamIndex);
                    ExecuteDeploy(teamIndex, stageIndex);
                }
            );
        }
        else
        {
            // 该队伍未探索，直接部署
            ExecuteDeploy(teamIndex, stageIndex);
        }
    }
    
    /// <summary>
    /// 执行部署操作（实际部署逻辑）
    /// </summary>
    /// <param name="teamIndex">队伍索引</param>
    /// <param name="stageIndex">关卡ID</param>
    private void ExecuteDeploy(int teamIndex, int stageIndex)
    {
        // The selection is cleared before deploying, so the rebuilt team list shows no selected
        // row.
        _selectTeamIndex = -1;
        int oldTeamIndex = ExploreManager.Instance.GetStageDeployedTeam(stageIndex);
        // A different team already on this stage is recalled first, so each stage holds one team.
        if (oldTeamIndex != -1 && oldTeamIndex != teamIndex)
        {
            ExploreManager.Instance.RecallTeam(stageIndex);
        }

        // 检查总部署数量是否超过最大部署数量
        int currentDeployCount = ExploreManager.Instance.GetAllDeployInfo().Count;
        int maxDeployCount = ExploreManager.Instance.GetMaxDeployTeamCount();
        
        // When the deploy count has reached the maximum, deployment waits for confirmation in an
        // option window; the refresh calls run only after the player confirms.
        if (currentDeployCount >= maxDeployCount)
        {
            // 弹出确认窗口：保留旧名额，但是掉落期望会减半
            UIManager.Instance.ShowOptionWindow(
                LanguageManager.Instance.GetText("Explore/QuotaFull"),
                () => {
                    if (ExploreManager.Instance.DeployTeam(stageIndex, teamIndex))
                    {
                        // The deploy event is raised only when DeployTeam reports success; the
                        // displays are refreshed either way.
                        EventManager.Instance.InvokeEvent(EventType.RefreshExploreDeploy);
                    }
                    RefreshDeployNumText();
                    RefreshOwnTeamList();
                    RefreshDeployBtn();
                    RefreshStageList();
                }
            );
        }
        else
        {
            if (ExploreManager.Instance.DeployTeam(stageIndex, teamIndex))
            {
                EventManager.Instance.InvokeEvent(EventType.RefreshExploreDeploy);
            }
            
            RefreshDeployNumText();
            RefreshOwnTeamList();
            RefreshDeployBtn();
            RefreshStageList();
        }
        
    }
    
    /// <summary>
    /// 确认部署
    /// </summary>
    private void ConfirmDeploy(int teamIndex, int stageIndex)
    {
        // 如果之前有部署，先撤退
        int oldStageId = ExploreManager.Instance.GetTeamDeployedStage(teamIndex);
        // Recalls the team from the stage it is exploring, if any, before handing over to
        // ExecuteDeploy.
        if (oldStageId != -1)
        {
            ExploreManager.Instance.RecallTeam(oldStageId);
        }
        
        // 执行部署
        ExecuteDeploy(teamIndex, stageIndex);
    }
    
    /// <summary>
    /// 检查是否可以部署
    /// </summary>
    private bool CanDeploy()
    {
        // Deployment needs a selected team with at least one member, a stage with a ChapterDetail
        // row, and team power at least equal to GetEnemyPower for that stage.
        if (_selectTeamIndex == -1)
            return false;
        
        if (_selectStageIndex == -1)
            return false;
        
        if (!CheckTeamHasFighter(_selectTeamIndex))
            return false;
        
        // 战力检查
        cfg.Fighter.ChapterDetail exploreDetail = LubanManager.Instance.GetChapterDetail(_selectStageIndex);
        if (exploreDetail == null)
            return false;
        
        FighterTeam team = FighterManager.Instance.GetTeam(_selectTeamIndex.ToString());
        if (team == null)
            return false;
        
        int requiredPower = GetEnemyPower(exploreDetail);
        return team.TeamPowerCalculate() >= requiredPower;
    }
    
    /// <summary>
    /// 刷新队伍状态显示
    /// </summary>
    private void RefreshTeamStatus(int index)
    {
        // Sets the row's status page from the team state using the same mapping as the other
        // status switches, Idle when the team is missing.
        if (index < 0 || index >= _teamList.Count)
            return;
        
        FighterTeam team = FighterManager.Instance.GetTeam(index.ToString());
        
        Controller statusController = _teamList[index].GetController("Status");
        switch (team?.State ?? TeamState.Idle)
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
    
    #endregion
    
    #region 部署按钮
    
    private void RefreshDeployBtn()
    {
        // With no team selected the button stays grayed and untouchable; otherwise both flags
        // follow CanDeploy.
        if (_selectTeamIndex == -1)
        {
            _deployBtn.grayed = true;
            _deployBtn.touchable = false;
            return;
        }
        
        bool isCanDeploy = CanDeploy();
        _deployBtn.grayed = !isCanDeploy;
        _deployBtn.touchable = isCanDeploy;
    }
    #endregion

}
