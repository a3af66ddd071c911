/*
 * Lets the player raise one of a fighter's six talent dimensions by sacrificing other fighters of
 * the same base class. Open stores the owner, builds and sorts candidates for the selected
 * dimension and renders both lists. Dimension and candidate clicks update _selectedDim and the
 * list selection, then refresh the progress bar. Upgrade only switches to a confirm page.
 * Confirming banks the sacrifice count, promotes level by level, removes the sacrificed fighters
 * for player experience, saves and raises refresh events. _busy blocks the click handlers
 * meanwhile, and a RefreshCharacter event re-fetches the owner and rebuilds.
 */
using System;
using System.Collections.Generic;
using cfg.Fighter;
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

/// <summary>
/// 角色天赋突破窗口
/// </summary>
public class WindowTalentUpgrade : Window
{
    public GComponent menu;
    
    // 六边形维度数量
    private const int DimCount = 6;
    
    // UI 组件
    private GList _talentList;        // 左侧维度列表
    private GList _characterList;     // 右侧素材列表
    private GButton _upgradeBtn;      // 突破按钮
    private GButton _confirmBtn;      // 确认按钮（二次确认页）
    private GComponent _progressBar;  // 进度条 ProgressBar
    private Controller _preLevelCtrl;  // 维度突破前等级 0=F,1=E,2=D,3=C,4=B,5=A,6=S
    private Controller _postLevelCtrl; // 维度突破后等级 同上
    private Controller _maxCtrl;      // 是否满级 0=否,1=是
    private Controller _confirmMenuCtrl; // 二次确认菜单
    
    // 当前数据
    private FighterObject _owner;     // 当前角色
    /// <summary>
    /// This list is rebuilt whenever the dimension or owner changes and is sorted for _selectedDim;
    /// row i of the candidate list renders element i.
    /// </summary>
    private List<FighterObject> _sacrificeCandidates = new List<FighterObject>(); // 可用素材列表
    /// <summary>
    /// Valid values are 0 to 5. The index drives the candidate sort, the usability threshold, the
    /// level controllers and the progress bar.
    /// </summary>
    private int _selectedDim;         // 当前选中的维度下标
    /// <summary>
    /// It is true only inside OnConfirmClick; the dimension, candidate, upgrade and confirm
    /// handlers all return early while it is set.
    /// </summary>
    private bool _busy;               // 是否正在播放突破动画
    /// <summary>
    /// It is invoked at the end of a confirmed sacrifice, after the window has already rebuilt its
    /// lists.
    /// </summary>
    public Action OnSacrificeDone;    // 突破完成回调
    
    public WindowTalentUpgrade(GComponent com)
    {
        menu = com;
        contentPane = com;
        InitComponent();
    }
    
    private void InitComponent()
    {
        // 绑定左侧维度列表
        _talentList = menu.GetChild("List_Talent").asList;
        _talentList.itemRenderer = RenderTalentItem;
        _talentList.onClickItem.Add(OnTalentItemClick);
        
        // 绑定右侧素材列表
        _characterList = menu.GetChild("List_Character").asList;
        _characterList.itemRenderer = RenderCandidateItem;
        _characterList.onClickItem.Add(OnCandidateItemClick);
        
        // 绑定突破按钮
        _upgradeBtn = menu.GetChild("Btn_Upgrade").asButton;
        _upgradeBtn.onClick.Add(OnUpgradeClick);
        
        // 绑定确认按钮
        _confirmBtn = menu.GetChild("Button_Confirm").asButton;
        _confirmBtn.onClick.Add(OnConfirmClick);
        
        // 绑定进度条
        _progressBar = menu.GetChild("ProgressBar").asCom;
        
        // 绑定控制器
        _preLevelCtrl = menu.GetController("PreLevel");
        _postLevelCtrl = menu.GetController("PostLevel");
        _maxCtrl = menu.GetController("Max");
        _confirmMenuCtrl = menu.GetController("ConfirmMenu");
        // The window starts on the main page rather than the confirm page, with the max-level page
        // off.
        _confirmMenuCtrl.selectedIndex = 0;
        _maxCtrl.selectedIndex = 0;
        
        // 关闭按钮
        menu.GetChild("closeButton").asButton.onClick.Add(Close);
    }
    
    protected override void RegisterListener()
    {
        // This window's own confirm raises RefreshCharacter, so while registered it also rebuilds
        // itself after every sacrifice.
        EventManager.Instance.RegisterEvent(EventType.RefreshCharacter, OnRefreshCharacter);
    }
    
    protected override void UnRegisterListener()
    {
        EventManager.Instance.RemoveEvent(EventType.RefreshCharacter, OnRefreshCharacter);
    }
    
    /// <summary>
    /// 打开突破窗口
    /// </summary>
    public void Open(FighterObject owner)
    {
        // A null owner changes nothing, and the window is not shown.
        if (owner == null)
        {
            return;
        }
        _owner = owner;
        // Each open starts on the first dimension, and it must be set before BuildCandidates
        // because the sort reads _selectedDim.
        _selectedDim = 0;
        _sacrificeCandidates.Clear();
        BuildCandidates();
        // Setting the item count renders the six dimension buttons whose LevelUp transitions are
        // stopped below.
        BuildSacrificeList();
        if (_confirmMenuCtrl != null)
        {
            _confirmMenuCtrl.selectedIndex = 0;
        }
        if (_maxCtrl != null)
        {
            _maxCtrl.selectedIndex = 0;
        }
        // 停止维度列表中所有按钮的 LevelUp Transition
        if (_talentList != null)
        {
            // Stops any level-up effect still playing from an earlier confirm.
            for (int i = 0; i < DimCount; i++)
            {
                GButton b = _talentList.GetChildAt(i)?.asButton;
                b?.GetTransition("LevelUp")?.Stop();
            }
        }
        RefreshAll();
        Show();
        // Places the window centered horizontally and 100 units above vertical center; for
        // example, on a 1920x1080 root an 800x600 window goes to (560, 140).
        SetXY((GRoot.inst.width - this.width) / 2f, (GRoot.inst.height - this.height) / 2f - 100);
    }
    
    /// <summary>
    /// 关闭窗口
    /// </summary>
    public void Close()
    {
        _owner = null;
        _sacrificeCandidates.Clear();
        if (_confirmMenuCtrl != null)
        {
            _confirmMenuCtrl.selectedIndex = 0;
        }
        Hide();
    }
    
    #region 候选角色构建
    
    /// <summary>
    /// 构建可用素材列表
    /// 规则：与当前角色相同大职业的其他角色
    /// 显示顺序：未上阵、未收藏、非导师且维度等级不低于当前角色的排在前面，其余按等级从低到高
    /// </summary>
    private void BuildCandidates()
    {
        // Cleared again here so that a rebuild after a dimension change or a refresh never
        // duplicates fighters.
        _sacrificeCandidates.Clear();
        if (_owner == null)
        {
            return;
        }
        // 获取当前角色大职业
        CharacterDetail ownerCfg = LubanManager.Instance.GetCharacterDetail(_owner.Type);
        if (ownerCfg == null)
        {
            return;
        }
        CharacterTypes ownerBaseClass = GetBaseClass(ownerCfg.Role);
        // 遍历所有角色
        foreach (KeyValuePair<string, FighterObject> kv in FighterManager.Instance.GetAllFighters())
        {
            FighterObject f = kv.Value;
            // Skips the owner by id, then any fighter with no config or a different base class;
            // for example, a role-2 owner collects only other Mage fighters.
            if (f == null || f.id == _owner.id)
            {
                continue;
            }
            CharacterDetail cfg = LubanManager.Instance.GetCharacterDetail(f.Type);
            if (cfg == null)
            {
                continue;
            }
            CharacterTypes baseClass = GetBaseClass(cfg.Role);
            if (baseClass != ownerBaseClass)
            {
                continue;
            }
            _sacrificeCandidates.Add(f);
        }
        // A candidate must reach at least the owner's level in the selected dimension to count as
        // usable.
        int ownerLevel = _owner != null ? (int)_owner.TalentStat.GetLevelByDim(_selectedDim) : 0;
        _sacrificeCandidates.Sort((a, b) =>
        {
            int aLv = (int)a.TalentStat.GetLevelByDim(_selectedDim);
            int bLv = (int)b.TalentStat.GetLevelByDim(_selectedDim);
            // A fighter is protected when it is on a team (Team not -1), favorited or of the
            // Instructor type; protected fighters are never usable, whatever their level.
            bool aIsProtected = a.Team != -1 || a.Favorite || a.Type == CharacterTypes.Instructor;
            bool bIsProtected = b.Team != -1 || b.Favorite || b.Type == CharacterTypes.Instructor;
            bool aIsUsable = aLv >= ownerLevel && !aIsProtected;
            bool bIsUsable = bLv >= ownerLevel && !bIsProtected;
            // Usable fighters come first, and each group is ordered by ascending level. For
            // example, with the owner at level 3, a free level 3, a free level 4, a free level 2
            // and a level 6 team member sort as 3, 4, 2, 6.
            if (aIsUsable != bIsUsable)
            {
                // Here exactly one side is usable, so this gives -1 when a is the usable one and 1
                // when b is.
                return aIsUsable ? (bIsUsable ? 0 : -1) : (bIsUsable ? 1 : 0);
            }
            return aLv.CompareTo(bLv);
        });
    }
    
    /// <summary>
    /// 根据职业编号获取大职业枚举
    /// </summary>
    private CharacterTypes GetBaseClass(int index)
    {
        switch (index)
        {
            case 1: return CharacterTypes.Warrior;
            case 2: return CharacterTypes.Mage;
            case 3: return CharacterTypes.Priest;
            case 4: return CharacterTypes.Archer;
            case 5: return CharacterTypes.Thief;
            case 6: return CharacterTypes.Orcish;
            case 7: return CharacterTypes.Elf;
            default: return CharacterTypes.None;
        }
    }
    
    #endregion
    
    #region UI 渲染
    
    /// <summary>
    /// 构建素材列表显示
    /// 使用 List_Talent 作为维度选择列表，显示角色当前六个维度等级
    /// </summary>
    private void BuildSacrificeList()
    {
        // 6个维度
        _talentList.numItems = DimCount;
    }
    
    /// <summary>
    /// 渲染左侧维度列表项
    /// </summary>
    private void RenderTalentItem(int index, GObject obj)
    {
        GButton btn = obj.asButton;
        if (btn == null)
        {
            return;
        }
        // 维度名称
        string[] dimKeys = { "Character/Strength", "Character/Knowledge", "Character/Stamina",
                             "Character/Agility", "Character/Spirit", "Character/Luck" };
        string key = index >= 0 && index < dimKeys.Length ? dimKeys[index] : "Character/Unknown";
        string dimName = LanguageManager.Instance.GetText(key);
        btn.title = dimName;
        // The localized name goes both into the button title and into child "n13" when that child
        // exists.
        GTextField nameText = btn.GetChild("n13")?.asTextField;
        if (nameText != null)
        {
            nameText.text = dimName;
        }
        // 维度等级
        Controller rankCtrl = btn.GetController("Rank");
        if (rankCtrl != null)
        {
            // The Rank page equals the level's numeric value; with no owner, page 0 is shown.
            TalentLevel cur = (TalentLevel)(_owner != null ? (int)_owner.TalentStat.GetLevelByDim(index) : 0);
            rankCtrl.selectedIndex = (int)cur;
        }
        // Only the item for the selected dimension is shown as selected.
        btn.selected = index == _selectedDim;
    }
    
    /// <summary>
    /// 渲染右侧素材列表项
    /// </summary>
    private void RenderCandidateItem(int index, GObject obj)
    {
        GButton btn = obj.asButton;
        if (btn == null)
        {
            return;
        }
        if (index < 0 || index >= _sacrificeCandidates.Count)
        {
            return;
        }
        FighterObject f = _sacrificeCandidates[index];
        // OnConfirmClick later reads the fighter back from data to know which fighters were
        // chosen.
        btn.data = f;
        // 维度等级
        TalentLevel level = f.TalentStat.GetLevelByDim(_selectedDim);
        TalentLevel ownerLevel = (TalentLevel)(_owner != null ? (int)_owner.TalentStat.GetLevelByDim(_selectedDim) : 0);
        // The candidate must be at least the owner's level in this dimension; for example, an
        // owner at 3 cannot use a level 2 fighter.
        bool canSacrifice = (int)level >= (int)ownerLevel;
        // The title follows a priority. A team member shows its team number from 1 (Team 0 shows
        // "T1"), a favorite shows nothing, and anyone else shows the level name, tinted when the
        // grade colour map has an entry for it.
        if (f.Team != -1)
        {
            btn.title = $"T{f.Team + 1}";
            // 编组角色标题按钮文本显白色
            btn.titleColor = Color.white;
        }
        else if (f.Favorite)
        {
            btn.title = "";
        }
        else
        {
            btn.title = level.ToString();
            if (GlobalConfig.GradeColorMap.TryGetValue(level.ToString(), out string htmlColor))
            {
                btn.titleColor = ToolSet.ConvertFromHtmlColor(htmlColor);
            }
        }
        // 等级
        GTextField levelText = btn.GetChild("Level")?.asTextField;
        if (levelText != null)
        {
            levelText.text = f.Level.ToString();
        }
        // 图标
        string path = LubanManager.Instance.GetCharacterDetail(f.Type)?.Path;
        GComponent iconCom = btn.GetChild("n25")?.asCom;
        if (iconCom != null && !string.IsNullOrEmpty(path))
        {
            GLoader icon = iconCom.GetChild("icon")?.asLoader;
            if (icon != null)
            {
                UIUtils.SetIcon(icon, $"Icon_{path}");
            }
        }
        // 收藏状态
        Controller favCtrl = btn.GetController("Fav");
        if (favCtrl != null)
        {
            favCtrl.selectedIndex = f.Favorite ? 1 : 0;
        }
        // 灰掉不可选择的项
        bool isInstructor = f.Type == CharacterTypes.Instructor;
        // Team members, favorites, instructors and fighters below the owner's level are grayed and
        // made untouchable, so they cannot be picked by clicking.
        bool isDefaultGray = (f.Team != -1) || f.Favorite || isInstructor || !canSacrifice;
        btn.grayed = isDefaultGray;
        btn.touchable = !isDefaultGray;
        // Every render starts unselected, so a rebuilt list carries no earlier selection.
        btn.selected = false;
    }
    
    private void RefreshAll()
    {
        // Without an owner nothing is redrawn, and the last state stays on screen until the next
        // Open.
        if (_owner == null)
        {
            return;
        }
        // 刷新左侧维度列表（总是6项）
        _talentList.numItems = DimCount;
        _talentList.selectedIndex = _selectedDim;
        // 设置 PreLevel/PostLevel 控制器
        TalentLevel preLevel = _owner.TalentStat.GetLevelByDim(_selectedDim);
        int preIndex = (int)preLevel;
        if (_preLevelCtrl != null)
        {
            _preLevelCtrl.selectedIndex = preIndex;
        }
        // The post level is one step above the pre level, capped at 6, and at S it equals the pre
        // level; for example, pre 3 shows post 4.
        int postIndex = preIndex;
        if (preLevel != TalentLevel.S)
        {
            postIndex = preIndex + 1;
            if (postIndex > 6)
            {
                postIndex = 6;
            }
        }
        if (_postLevelCtrl != null)
        {
            _postLevelCtrl.selectedIndex = postIndex;
        }
        // 设置满级控制器
        if (_maxCtrl != null)
        {
            // Page 1 only when the selected dimension is already at S.
            _maxCtrl.selectedIndex = preLevel == TalentLevel.S ? 1 : 0;
        }
        // 刷新进度条
        UpdateProgressBar();
        // 刷新候选角色列表
        _characterList.ClearSelection();
        _characterList.numItems = _sacrificeCandidates.Count;
        // 突破按钮置灰
        if (_upgradeBtn != null)
        {
            _upgradeBtn.grayed = CountSelectedCandidates() == 0;
        }
    }
    
    /// <summary>
    /// 更新进度条显示
    /// </summary>
    private void UpdateProgressBar()
    {
        if (_owner == null || _progressBar == null)
        {
            return;
        }
        GProgressBar progress = _progressBar.asProgress;
        if (progress == null)
        {
            return;
        }
        TalentLevel level = _owner.TalentStat.GetLevelByDim(_selectedDim);
        if (level == TalentLevel.S)
        {
            // At S there is no cost, so the bar is zeroed and its title text is left as it was.
            progress.max = 0;
            progress.value = 0;
            return;
        }
        int need = FighterTalent.GetUpgradeCost(level);
        int currentProgress = _owner.TalentStat.GetSacrificeCount(_selectedDim);
        int selectedNow = CountSelectedCandidates();
        // The display adds banked progress to the current selection; for example, a cost of 5 with
        // 2 banked and 2 selected shows 4/5.
        int displayValue = currentProgress + selectedNow;
        // When the sum passes the cost, max is raised to the value so the bar shows full while the
        // text keeps the real cost, for example 7/5.
        if (displayValue > need)
        {
            progress.max = displayValue;
            progress.value = displayValue;
            GTextField progressText = _progressBar.GetChild("title")?.asTextField;
            if (progressText != null)
            {
                progressText.text = $"{displayValue}/{need}";
            }
            return;
        }
        progress.max = need;
        progress.value = currentProgress + selectedNow;
        GTextField progressText2 = _progressBar.GetChild("title")?.asTextField;
        if (progressText2 != null)
        {
            progressText2.text = $"{currentProgress + selectedNow}/{need}";
        }
    }
    
    /// <summary>
    /// 统计当前已选中的候选角色数量
    /// </summary>
    private int CountSelectedCandidates()
    {
        if (_characterList == null)
        {
            return 0;
        }
        int count = 0;
        // The count comes from the on-screen button states, not from the candidate data.
        for (int i = 0; i < _characterList.numItems; i++)
        {
            GObject obj = _characterList.GetChildAt(i);
            if (obj == null || obj.asButton == null)
            {
                continue;
            }
            if (obj.asButton.selected)
            {
                count++;
            }
        }
        return count;
    }
    
    /// <summary>
    /// 计算当前维度可选择的最大素材数量（当前等级的突破需求）
    /// </summary>
    private int GetMaxSelectable()
    {
        if (_owner == null)
        {
            return 0;
        }
        // The cap equals the upgrade cost of the current level, and S or a non-positive cost gives
        // 0. OnCandidateItemClick then skips its cap check, while OnConfirmClick admits no
        // fighters.
        TalentLevel level = _owner.TalentStat.GetLevelByDim(_selectedDim);
        if (level == TalentLevel.S)
        {
            return 0;
        }
        int need = FighterTalent.GetUpgradeCost(level);
        if (need <= 0)
        {
            return 0;
        }
        return need;
    }
    #endregion

    #region 事件处理
    
    /// <summary>
    /// 点击左侧维度列表
    /// </summary>
    private void OnTalentItemClick(EventContext context)
    {
        if (_busy)
        {
            return;
        }
        if (_talentList == null)
        {
            return;
        }
        int idx = _talentList.selectedIndex;
        // Selections outside the six dimensions are ignored.
        if (idx < 0 || idx >= DimCount)
        {
            return;
        }
        _selectedDim = idx;
        // A rebuild is needed because both the sort order and the usability threshold depend on
        // the selected dimension.
        BuildCandidates();
        RefreshAll();
    }
    
    /// <summary>
    /// 点击右侧素材列表
    /// </summary>
    private void OnCandidateItemClick(EventContext context)
    {
        if (_busy)
        {
            return;
        }
        // 超出部分取消选中
        int max = GetMaxSelectable();
        // When the selection exceeds the cap, a click that just selected a button is undone.
        // Otherwise the first selected row past the cap, in list order, is deselected. For
        // example, with a cap of 3 the fourth pick is cleared again.
        if (max > 0 && CountSelectedCandidates() > max)
        {
            GObject obj = context != null ? context.data as GObject : null;
            GButton clicked = obj != null ? obj.asButton : null;
            if (clicked == null || !clicked.selected)
            {
                // 找到超出上限的第一个选中项取消掉
                int count = 0;
                for (int i = 0; i < _characterList.numItems; i++)
                {
                    GButton b = _characterList.GetChildAt(i)?.asButton;
                    if (b != null && b.selected)
                    {
                        count++;
                        if (count > max)
                        {
                            clicked = b;
                            break;
                        }
                    }
                }
            }
            if (clicked != null)
            {
                clicked.selected = false;
            }
        }
        UpdateProgressBar();
        if (_upgradeBtn != null)
        {
            _upgradeBtn.grayed = CountSelectedCandidates() == 0;
        }
    }
    
    /// <summary>
    /// 突破按钮点击
    /// </summary>
    private void OnUpgradeClick()
    {
        if (_busy)
        {
            return;
        }
        if (_owner == null)
        {
            return;
        }
        if (CountSelectedCandidates() == 0)
        {
            return;
        }
        // This only switches to the confirm page; no data changes until OnConfirmClick.
        if (_confirmMenuCtrl != null)
        {
            _confirmMenuCtrl.selectedIndex = 1;
        }
    }
    
    private void OnConfirmClick()
    {
        if (_busy || _owner == null)
        {
            return;
        }
        // 重新获取最新的角色对象，确保刷新后的数据一致
        FighterObject latestOwner = FighterManager.Instance.GetFighter(_owner.id);
        if (latestOwner == null)
        {
            Close();
            return;
        }
        _owner = latestOwner;
        int dim = _selectedDim;
        int max = GetMaxSelectable();
        List<FighterObject> list = new List<FighterObject>();
        // Selected rows are collected in list order, with protected fighters skipped again, and
        // collection stops once the cap is reached.
        for (int i = 0; i < _characterList.numItems; i++)
        {
            GObject obj = _characterList.GetChildAt(i);
            if (obj == null)
            {
                continue;
            }
            GButton btn = obj.asButton;
            if (btn == null || !btn.selected)
            {
                continue;
            }
            FighterObject f = btn.data as FighterObject;
            if (f == null)
            {
                continue;
            }
            if (f.Team != -1 || f.Favorite || f.Type == CharacterTypes.Instructor)
            {
                continue;
            }
            if (list.Count >= max)
            {
                break;
            }
            list.Add(f);
        }
        // With nothing valid selected, the window returns to the main page without changing any
        // data.
        if (list.Count == 0)
        {
            if (_confirmMenuCtrl != null)
            {
                _confirmMenuCtrl.selectedIndex = 0;
            }
            return;
        }
        _busy = true;
        // 记录消耗
        _owner.TalentStat.AddSacrificeCount(dim, list.Count);
        // 循环检查是否可以连续突破（如消耗量超过需求）
        bool hasPromoted = false;
        // The loop promotes while banked progress covers the current cost and carries the
        // remainder forward. For example, 6 banked against costs 2 then 3 gains two levels and
        // leaves 1, provided the next cost is above 1.
        while (true)
        {
            TalentLevel curLevel = _owner.TalentStat.GetLevelByDim(dim);
            if (curLevel == TalentLevel.S)
            {
                break;
            }
            int need = FighterTalent.GetUpgradeCost(curLevel);
            int curProgress = _owner.TalentStat.GetSacrificeCount(dim);
            if (curProgress < need)
            {
                break;
            }
            // 突破本级
            TalentLevel nextLevel = (TalentLevel)((int)curLevel + 1);
            _owner.TalentStat.SetLevelByDim(dim, nextLevel);
            _owner.TalentStat.SetSacrificeCount(dim, curProgress - need);
            hasPromoted = true;
            // Reaching S ends the loop, and any leftover progress stays banked.
            if (nextLevel == TalentLevel.S)
            {
                break;
            }
        }
        // 吞噬选中的角色
        foreach (FighterObject sacrifice in list)
        {
            SacrificeFighter(sacrifice);
        }
        // 刷新角色并同步回存档
        FighterManager.Instance.UpdateFighter(_owner);
        EventManager.Instance.InvokeEvent(EventType.RefreshCharacter);
        EventManager.Instance.InvokeEvent(EventType.RefreshCharacterBaseInfo);
        // 回到突破页
        if (_confirmMenuCtrl != null)
        {
            _confirmMenuCtrl.selectedIndex = 0;
        }
        // The rebuild runs after removal, so sacrificed fighters disappear and the new level sets
        // a new threshold.
        BuildCandidates();
        RefreshAll();
        if (hasPromoted)
        {
            // The effect plays on the dimension item only when at least one level was gained.
            PlayLevelUpTransition(_selectedDim);
        }
        OnSacrificeDone?.Invoke();
        _busy = false;
    }
    
    /// <summary>
    /// 角色被突破吞噬：赠送经验给玩家
    /// </summary>
    private void SacrificeFighter(FighterObject fighter)
    {
        if (fighter == null)
        {
            return;
        }
        int exp = (int)(fighter.GetTotalExperience() * 0.7f);
        if (exp > 0)
        {
            PlayerDataManager.Instance.AddExp(exp);
        }
        FighterManager.Instance.RemoveFighter(fighter);
    }
    
    /// <summary>
    /// 播放维度列表项的 LevelUp 动效
    /// </summary>
    private void PlayLevelUpTransition(int dim)
    {
        if (_talentList == null)
        {
            return;
        }
        if (dim < 0 || dim >= _talentList.numItems)
        {
            return;
        }
        GButton button = _talentList.GetChildAt(dim)?.asButton;
        if (button == null)
        {
            return;
        }
        Transition trans = button.GetTransition("LevelUp");
        if (trans != null)
        {
            // Stopping first restarts the effect from the beginning if it is still playing.
            trans.Stop();
            trans.Play();
        }
    }
    
    /// <summary>
    /// 角色数据刷新事件
    /// </summary>
    private void OnRefreshCharacter()
    {
        if (_owner == null)
        {
            return;
        }
        // 重新获取最新的角色对象
        FighterObject latest = FighterManager.Instance.GetFighter(_owner.id);
        if (latest == null)
        {
            Close();
            return;
        }
        _owner = latest;
        BuildCandidates();
        RefreshAll();
    }
    
    #endregion
}
