/*
 * Edits one auto-recruit slot whose class is fixed when the window is built; the class number
 * minus one is the slot index. The constructor runs InitComponent, which builds the passive list,
 * the talent sliders and the controllers, and then SyncFromSetting, which loads the setting back
 * into that UI. Passive toggles stay in a local list until ConfirmPassFilter copies them into the
 * setting and the slot. Slider changes go through SetLevelList, which clamps them to the tavern
 * cap, writes them to the setting and the slot, and updates the talent error state. When more than
 * eight passives are confirmed, a coroutine scrolls the icon strip up and down.
 */
using System.Collections.Generic;
using System.Linq;
using cfg.Building;
using cfg.Camp;
using cfg.Fighter;
using cfg.Guild;
using FairyGUI;
using UnityEngine;

public class LegacyRecruitConWindow : Window
{
    /// <summary>
    /// Root panel of this window; every child, controller and transition below is looked up from it
    /// by name.
    /// </summary>
    private GComponent _menu;
    private GList _passSkillList;

    /// <summary>
    /// 当前选中的被动过滤器列表
    /// </summary>
    private List<int> _passiveFilter;

    /// <summary>
    /// Read-only icon strip inside PassiveSelectButton that shows the confirmed passive filters,
    /// not the pending toggles.
    /// </summary>
    private GList _passIconList;
    /// <summary>
    /// Its first six children are treated as the six talent sliders, in the same order as
    /// MinTalentLevels.
    /// </summary>
    private GList _talentSliderList;
    private GButton _classIconButton;
    private GTextField _classNameText;
    private FairyGUI.Controller _classTypeController;
    private FairyGUI.Controller _talentErrorController;
    /// <summary>
    /// Page 1 of the Select controller means the slot is active; the other pages mean inactive.
    /// </summary>
    private FairyGUI.Controller _selectedController;
    private FairyGUI.Controller _tipsController;
    /// <summary>
    /// Page index is set to the tavern talent cap, 0 to 6.
    /// </summary>
    private FairyGUI.Controller _talentCapController;
    private FairyGUI.Transition _selectAnimTran;

    /// <summary>
    /// 当前绑定的招募配置
    /// </summary>
    private RecruitSetting _setting;

    /// <summary>
    /// 当前槽位索引
    /// </summary>
    private int _slotIndex;

    /// <summary>
    /// 自动滚动协程
    /// </summary>
    private Coroutine _autoScrollCoroutine;

    /// <summary>
    /// Autoscroll starts only when the icon strip holds more than this many items, so nine or more.
    /// </summary>
    private const int AUTO_SCROLL_THRESHOLD = 8; // 超过8个技能时自动滚动

    /// <summary>
    /// 获取招募设置
    /// </summary>
    public RecruitSetting Setting => _setting;

    /// <summary>
    /// 获取固定职业类型
    /// </summary>
    public int FixedClassType { get; private set; }

    /// <summary>
    /// Overwritten by the constructor with the fixed class, so the default of 1 is only the initial
    /// field value.
    /// </summary>
    private int _selectClassType = 1;

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="panel">面板</param>
    /// <param name="setting">招募设置</param>
    /// <param name="fixedClassType">固定职业类型（1-7）</param>
    public LegacyRecruitConWindow(GComponent panel, RecruitSetting setting, int fixedClassType)
    {
        // A null setting is replaced with a fresh one, so the rest of the class can read _setting
        // without null checks.
        _setting = setting ?? new RecruitSetting();
        FixedClassType = fixedClassType;
        // Example: class 3 maps to slot 2. Class 0 or a negative value is clamped to slot 0.
        _slotIndex = Mathf.Max(0, fixedClassType - 1); // 1-7 转 0-6
        // 强制锁定职业
        _selectClassType = fixedClassType;
        _setting.ClassType = fixedClassType;

        _menu = panel;
        if (_menu != null)
        {
            _menu.visible = true;
        }

        // InitComponent must run first, because SyncFromSetting writes into the lists, sliders and
        // controllers that it looks up.
        InitComponent();
        SyncFromSetting();
    }

    private void InitComponent()
    {
        // A copy, so toggling passives does not change the setting's list until ConfirmPassFilter
        // runs.
        _passiveFilter = new List<int>(_setting.PassiveFilters);

        // 核心：从按钮的子物体里取出渲染好的 List 结构！
        _passIconList = _menu.GetChild("PassiveSelectButton").asCom.GetChild("PassiveList").asList;
        _passIconList.RemoveChildrenToPool();

        _passSkillList = _menu.GetChild("PassiveSkill").asList;
        // 彻底关闭 ScrollPane 的鼠标滚轮拦截
        _passSkillList.scrollPane.mouseWheelEnabled = false;

        _passSkillList.RemoveChildrenToPool();
        // One toggle button is built per configured random passive. The passive ID goes into
        // btn.data, and SetPassFilterList and SyncFromSetting read it back from there.
        foreach (int passiveId in GlobalConfig.FighterRandPassiveList)
        {
            string passItemURL = UIPackage.GetItemURL("MainPackage", "OccupationButton");
            GButton btn = _passSkillList.AddItemFromPool(passItemURL).asButton;
            PassiveDetail passDetail = LubanManager.Instance.GetPassiveDetail(passiveId);
            string iconURL = UIPackage.GetItemURL("MainPackage", passDetail.IconPath);
            // GetItemURL returns null when the package has no item of that name, so a generic
            // passive icon is used instead.
            if (iconURL == null)
            {
                iconURL = UIPackage.GetItemURL("MainPackage", "icon_passive_01");
            }

            btn.icon = iconURL;
            btn.GetChild("icon").tooltips = LanguageManager.Instance.GetText(passDetail.DescKey);
            btn.data = passiveId;
            // 每个按钮单独绑定
            btn.onClick.Set(() => { SetPassFilterList(btn); });
        }

        // Select-all and cancel-all only change the toggles and the pending list; nothing reaches
        // the setting until the confirm button calls ConfirmPassFilter.
        _menu.GetChild("SelectAllButton").asButton.onClick.Set(SetPassFilterAll);
        _menu.GetChild("CanceAllButton").asButton.onClick.Set(CancelPassFilterAll);
        _menu.GetChild("ConfirmButton").asButton.onClick.Set(ConfirmPassFilter);
        _talentSliderList = _menu.GetChild("TalentSetList").asList;

        // 天赋上限基于酒馆等级，必须先计算
        int maxTalent = GetMaxTalentForTavern();

        // Sliders run from 0 to the tavern cap. At most six are set up, even if the list has more
        // children.
        for (int i = 0; i < _talentSliderList.numChildren && i < 6; i++)
        {
            GSlider talentSlider = _talentSliderList.GetChildAt(i).asSlider;
            talentSlider.min = 0;
            talentSlider.max = maxTalent;
            // A missing saved entry starts at the cap. Example: saved {2,3} with cap 5 gives 2, 3,
            // 5, 5, 5, 5. SyncFromSetting later overwrites these sliders from the normalized list,
            // where missing entries are padded with 0.
            int savedValue = (i < _setting.MinTalentLevels.Count) ? _setting.MinTalentLevels[i] : maxTalent;
            talentSlider.value = Mathf.Min(savedValue, maxTalent);
            // Any slider change rereads all six sliders through SetLevelList, not only the slider
            // that moved.
            talentSlider.onChanged.Set(SetLevelList);
        }

        // Buttons level0 to level6 set every slider to that grade; index is copied per iteration
        // so each lambda keeps its own value.
        for (int i = 0; i <= 6; i++)
        {
            int index = i;
            GButton btn = _menu.GetChild($"level{i}").asButton;
            if (btn != null)
            {
                btn.onClick.Set(() => { SetLevelAll(index); });
            }
        }

        _classTypeController = _menu.GetController("ClassType");
        _talentErrorController = _menu.GetController("TalentError");
        _selectedController = _menu.GetController("Select");
        // Switching the Select page calls OnChangeSelected, which pushes IsActive to the slot and
        // rechecks the talent error.
        _selectedController.onChanged.Set(OnChangeSelected);
        _tipsController = _menu.GetController("Tips");
        _talentCapController = _menu.GetController("TalentCap");
        _selectAnimTran = _menu.GetTransition("SelectAnim");
        _classNameText = _menu.GetChild("Text_ClassName").asTextField;
        // 职业已锁定，不再需要按钮刷新显示（RefreshClassInfo 只用于更新文本和显示状态）
        RefreshClassInfo();
        ValidateTalentError();
    }

    /// <summary>
    /// 从 Setting 同步到 UI
    /// </summary>
    private void SyncFromSetting()
    {
        // ConfirmPassFilter rebuilds the icon strip from this list, writes it into the setting and
        // the slot, and restarts autoscroll.
        _passiveFilter = new List<int>(_setting.PassiveFilters);
        ConfirmPassFilter();
        // Restores each toggle's selected state from the filter by the passive ID stored in
        // button.data.
        foreach (GObject child in _passSkillList.GetChildren())
        {
            GButton button = child.asButton;
            if (button != null)
            {
                button.selected = _passiveFilter.Contains((int)button.data);
            }
        }

        // 确保 MinTalentLevels 列表完整（6 维天赋）。
        NormalizeMinTalentLevels();
        // 限制天赋Slider的最大值，并确保 MinTalentLevels 被 clamp 到合法范围
        int maxTalent = GetMaxTalentForTavern();
        // After normalization Count is exactly 6, so this loop sets each of the six sliders,
        // clamped to 0 and the current cap.
        if (_setting.MinTalentLevels.Count >= 6)
        {
            for (int i = 0; i < 6; i++)
            {
                GSlider talentSlider = _talentSliderList.GetChildAt(i)?.asSlider;
                if (talentSlider != null)
                {
                    talentSlider.value = Mathf.Clamp(_setting.MinTalentLevels[i], 0, maxTalent);
                }
            }
        }

        // Reads the clamped slider values back into the setting and the slot, and updates the
        // error and cap controllers.
        SetLevelList();
        RefreshClassInfo();
        _selectedController.selectedIndex = _setting.IsActive ? 1 : 0;
    }

    /// <summary>
    /// 将当前 UI 状态应用到 Setting
    /// </summary>
    public void ApplySetting()
    {
        // Reads the UI into the setting and then copies every field into the manager slot. The
        // lists are copied, so the slot never shares a list with this window.
        _setting.IsActive = _selectedController.selectedIndex == 1;
        _setting.ClassType = _selectClassType; // 职业已锁定，保留窗口对应的固定职业
        _setting.PassiveFilters = new List<int>(_passiveFilter);
        NormalizeMinTalentLevels();
        ValidateTalentError(); // 先让 talent_error_controller 反映最新状态
        // 同步到 TavernManager 的 AutoRecruitSettings 确保订单生成时使用最新值
        List<RecruitSetting> autoList = TavernManager.Instance.AutoRecruitSettings;
        // An out-of-range slot, for example class 9 with seven slots, skips the manager update but
        // still leaves the setting updated.
        if (autoList != null && _slotIndex >= 0 && _slotIndex < autoList.Count)
        {
            autoList[_slotIndex].IsActive = _setting.IsActive;
            // 职业已锁定，直接用当前窗口的固定职业
            autoList[_slotIndex].ClassType = _setting.ClassType;
            // 被动过滤器：复制一份新列表，而不是直接赋引用
            autoList[_slotIndex].PassiveFilters = new List<int>(_setting.PassiveFilters ?? new List<int>());
            autoList[_slotIndex].MinTalentLevels = new List<int>(_setting.MinTalentLevels ?? new List<int>());
        }

    }

    /// <summary>
    /// 确保MinTalentLevels列表正好有6个元素，不足的补默认值，超出的裁剪
    /// </summary>
    private void NormalizeMinTalentLevels()
    {
        // Forces exactly six entries. Null becomes six zeros. {1,2,3,4,5,6,7,8} keeps the last
        // six, {3,...,8}. {4,4} becomes {4,4,0,0,0,0}. GetRange returns a new list, so only the
        // trimming branch replaces the list reference.
        if (_setting.MinTalentLevels == null)
        {
            _setting.MinTalentLevels = new List<int> { 0, 0, 0, 0, 0, 0 };
        }
        else if (_setting.MinTalentLevels.Count == 6)
        {
            return;
        }
        else if (_setting.MinTalentLevels.Count > 6)
        {
            // 超出部分从开头裁剪，保留最后6个
            _setting.MinTalentLevels = _setting.MinTalentLevels.GetRange(_setting.MinTalentLevels.Count - 6, 6);
        }
        else
        {
            while (_setting.MinTalentLevels.Count < 6)
            {
                _setting.MinTalentLevels.Add(0);
            }
        }
    }

    /// <summary>
    /// The pending filter is rebuilt from every button's selected state rather than by toggling
    /// clickedButton. The order therefore follows the list order, not the click order, and
    /// duplicates cannot occur.
    /// </summary>
    private void SetPassFilterList(GButton clickedButton)
    {
        // 防御：忽略空按钮
        if (clickedButton == null)
        {
            return;
        }
        _passiveFilter.Clear();
        foreach (GObject child in _passSkillList.GetChildren())
        {
            GButton button = child.asButton;
            if (button != null && button.selected)
            {
                _passiveFilter.Add((int)button.data);
            }
        }
    }

    private void SetPassFilterAll()
    {
        _passiveFilter.Clear();
        foreach (GObject child in _passSkillList.GetChildren())
        {
            GButton button = child.asButton;
            if (button != null)
            {
                button.selected = true;
                _passiveFilter.Add((int)button.data);
            }
        }
    }

    private void CancelPassFilterAll()
    {
        _passiveFilter.Clear();
        foreach (GObject child in _passSkillList.GetChildren())
        {
            GButton button = child.asButton;
            if (button != null)
            {
                button.selected = false;
            }
        }
    }

    private void ConfirmPassFilter()
    {
        // The select button hosts both the icon strip and its Select controller, which shows page
        // "yes" when there is at least one filter and page "no" when there are none.
        GButton selectIconButton = _menu.GetChild("PassiveSelectButton").asButton;
        Controller iconController = selectIconButton.GetController("Select");

        _passIconList.RemoveChildrenToPool();
        if (_passiveFilter.Count > 0)
        {
            iconController.selectedPage = "yes";
            foreach (int value in _passiveFilter)
            {
                string passItemURL = UIPackage.GetItemURL("MainPackage", "OccupationButton");
                GButton btn = _passIconList.AddItemFromPool(passItemURL).asButton;
                PassiveDetail passDetail = LubanManager.Instance.GetPassiveDetail(value);
                string iconURL = UIPackage.GetItemURL("MainPackage", passDetail.IconPath);
                btn.icon = iconURL;
                // The icons are display-only; clicks and edits go through the toggle list.
                btn.touchable = false;
                btn.tooltips = LanguageManager.Instance.GetText(passDetail.DescKey);
            }
        }
        else
        {
            iconController.selectedPage = "no";
        }

        _setting.PassiveFilters = new List<int>(_passiveFilter);
        // 直接同步到 TavernManager.AutoRecruitSettings，不依赖 Window 关闭回调。
        SyncPassiveFiltersToManager();
        // Restarting here keeps the scroll state in step with the new icon count; a strip of eight
        // or fewer simply stops.
        StartPassiveListAutoScrollIfNeeded();
    }

    private void SetLevelList()
    {
        // 确保MinTalentLevels能容纳所有6个天赋滑块的数据
        NormalizeMinTalentLevels();
        // The cap is read again on every call, because the tavern level can change while the
        // window is open.
        int maxTalent = GetMaxTalentForTavern();
        for (int i = 0; i <= 5; i++)
        {
            GSlider slider = _talentSliderList.GetChildAt(i)?.asSlider;
            if (slider != null)
            {
                // 防御：滑块 max 和当前值可能因酒馆降级而不一致
                if (slider.value > maxTalent)
                {
                    slider.value = maxTalent;
                }

                // Slider values are floats, and the cast truncates them; sliders are expected to
                // hold whole grades 0 to 6.
                _setting.MinTalentLevels[i] = (int)slider.value;
            }
        }

        SyncMinTalentLevelsToManager();
        ValidateTalentError();
        // The tips page and select animation play only for an active slot; Stop before Play
        // restarts an animation that is already running.
        if (_setting.IsActive)
        {
            _tipsController.selectedIndex = 1;
            _selectAnimTran.Stop();
            _selectAnimTran.Play();
        }

        if (_talentCapController != null)
        {
            _talentCapController.selectedIndex = maxTalent;
        }
    }

    /// <summary>
    /// 把当前窗口的被动过滤器同步到 TavernManager.AutoRecruitSettings 中对应的槽位。
    /// </summary>
    private void SyncPassiveFiltersToManager()
    {
        // The slot receives its own copy of the list, so later edits to _setting's list do not
        // reach the manager.
        List<RecruitSetting> autoList = TavernManager.Instance.AutoRecruitSettings;
        if (autoList == null || _slotIndex < 0 || _slotIndex >= autoList.Count)
        {
            // 槽位无效就不同步，避免越界写入
            return;
        }
        // 深拷贝到 manager，不要直接复制引用
        autoList[_slotIndex].PassiveFilters = new List<int>(_setting.PassiveFilters);
    }

    /// <summary>
    /// 把当前窗口的天赋最低要求同步到 TavernManager.AutoRecruitSettings[_slotIndex]，
    /// 确保订单生成使用的天赋下限与面板显示一致。
    /// </summary>
    private void SyncMinTalentLevelsToManager()
    {
        List<RecruitSetting> autoList = TavernManager.Instance.AutoRecruitSettings;
        if (autoList == null || _slotIndex < 0 || _slotIndex >= autoList.Count)
        {
            return;
        }

        autoList[_slotIndex].MinTalentLevels = new List<int>(_setting.MinTalentLevels);
    }

    /// <summary>
    /// Values above the cap are clamped by SetLevelList. Example: level6 with cap 4 stores 4 in all
    /// six entries.
    /// </summary>
    private void SetLevelAll(int level)
    {
        for (int i = 0; i <= 5; i++)
        {
            GSlider slider = _talentSliderList.GetChildAt(i)?.asSlider;
            if (slider != null)
            {
                slider.value = level;
            }
        }

        SetLevelList();
    }

    /// <summary>
    /// 设置职业（由主窗口点击职业按钮时调用）
    /// </summary>
    public void SetClassType(int classType)
    {
        _selectClassType = classType;
        RefreshClassInfo();
    }

    private void RefreshClassInfo()
    {
        // Class 0 leaves the controller and name text unchanged; otherwise the ClassType page
        // index equals the class number.
        if (_selectClassType == 0)
        {
            return;
        }

        _classTypeController.selectedIndex = _selectClassType;
        _classNameText.text = GetClassStr(_selectClassType);
    }

    /// <summary>
    /// 获取职业名称（使用与酒馆职业图标相同的本地化key）
    /// </summary>
    private string GetClassStr(int classType)
    {
        // Classes 1 to 7 map to localization keys; any other number yields an empty string.
        switch (classType)
        {
            case 1:
                return LanguageManager.Instance.GetText("Char/Warrior");
            case 2:
                return LanguageManager.Instance.GetText("Char/Mage");
            case 3:
                return LanguageManager.Instance.GetText("Char/Priest");
            case 4:
                return LanguageManager.Instance.GetText("Char/Archer");
            case 5:
                return LanguageManager.Instance.GetText("Char/Thief");
            case 6:
                return LanguageManager.Instance.GetText("Char/Orcish");
            case 7:
                return LanguageManager.Instance.GetText("Char/Elf");
            default:
                return "";
        }
    }

    private void OnChangeSelected()
    {
        // Only IsActive is synced here; the filters and talent levels reach the slot through their
        // own sync methods.
        _setting.IsActive = _selectedController.selectedIndex == 1;

        // 同步到 TavernManager 的 AutoRecruitSettings
        List<RecruitSetting> autoList = TavernManager.Instance.AutoRecruitSettings;
        if (autoList != null && _slotIndex >= 0 && _slotIndex < autoList.Count)
        {
            autoList[_slotIndex].IsActive = _setting.IsActive;
        }

        ValidateTalentError();
    }

    /// <summary>
    /// 获取酒馆等级对应的最大天赋上限
    /// 酒馆等级小于0时返回6（S级，最大值）
    /// </summary>
    private int GetMaxTalentForTavern()
    {
        // With no tavern the cap is 6. Otherwise it is the tavern level's TTalentCap grade
        // converted to 0 to 6.
        int tavernLevel = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Tavern);
        if (tavernLevel < 0)
        {
            return 6; // 酒馆等级不存在，默认最大
        }

        BuildingUpgradeDetail build = LubanManager.Instance.GetBuildingUpgradeDetail(tavernLevel);
        return Mathf.Min(TranslateTalentLevel(build.TTalentCap), 6);
    }

    /// <summary>
    /// 酒馆等级变化时调用，刷新所有天赋Slider的最大值和当前值
    /// </summary>
    public void RefreshTalentCap()
    {
        int maxTalent = GetMaxTalentForTavern();
        for (int i = 0; i < _talentSliderList.numChildren && i < 6; i++)
        {
            GSlider slider = _talentSliderList.GetChildAt(i)?.asSlider;
            if (slider != null)
            {
                slider.max = maxTalent;
                if (slider.value > maxTalent)
                {
                    slider.value = maxTalent;
                }
            }
        }

        if (_talentCapController != null)
        {
            _talentCapController.selectedIndex = maxTalent;
        }

        SetLevelList();
    }

    /// <summary>
    /// F to S map to 0 to 6. An unknown or null grade counts as S (6), so an unrecognized cap never
    /// blocks a slider.
    /// </summary>
    private int TranslateTalentLevel(string level)
    {
        switch (level)
        {
            case "F":
                return 0;
            case "E":
                return 1;
            case "D":
                return 2;
            case "C":
                return 3;
            case "B":
                return 4;
            case "A":
                return 5;
            case "S":
                return 6;
            default:
                return 6;
        }
    }

    private void ValidateTalentError()
    {
        if (_talentErrorController == null)
        {
            return;
        }

        // With no tavern there is no recruit or cap data to compare against, so the error page is
        // cleared.
        int tavernLevel = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Tavern);
        if (tavernLevel < 0)
        {
            _talentErrorController.selectedIndex = 0;
            return;
        }

        RecruitDetail recruitList = LubanManager.Instance.GetRecruitDetail(tavernLevel);
        BuildingUpgradeDetail build = LubanManager.Instance.GetBuildingUpgradeDetail(tavernLevel);
        int maxTalent = TranslateTalentLevel(build.TTalentCap);
        maxTalent = Mathf.Min(maxTalent, 6);
        bool exceedsCap = false;
        // Every stored entry is checked against the cap, including entries beyond the sixth.
        foreach (int minLevel in _setting.MinTalentLevels)
        {
            if (minLevel > maxTalent)
            {
                exceedsCap = true;
                break;
            }
        }

        // 取当前酒馆招募配置中的最大值作为天赋总和上限，无配置时不限制
        int learnMax = (recruitList?.Value is { Count: > 0 })
            ? recruitList.Value.Max()
            : int.MaxValue;

        // 计算当前设置的天赋总和
        int currentTotalMin = 0;
        if (_setting.MinTalentLevels.Count >= 6)
        {
            for (int i = 0; i < 6; i++)
            {
                currentTotalMin += _setting.MinTalentLevels[i];
            }
        }

        // The error page is shown only for an active slot. Example: cap C gives 3, levels
        // {3,3,3,3,3,2} sum to 17, and the largest recruit value is 15, so 17 > 15 shows the
        // error. Any level of 4 would also show it.
        if ((currentTotalMin > learnMax || exceedsCap) && _setting.IsActive)
        {
            _talentErrorController.selectedIndex = 1;
        }
        else
        {
            _talentErrorController.selectedIndex = 0;
        }
    }

    /// <summary>
    /// 重置被动列表滚动位置，使内容滚动到最上方
    /// </summary>
    public void ResetPassiveListScroll()
    {
        if (_passIconList == null || _passIconList.scrollPane == null)
        {
            return;
        }

        // The coroutine is stopped first so it cannot move posY away from the top on its next
        // frame.
        StopAutoScroll();
        _passIconList.scrollPane.posY = 0;
    }

    /// <summary>
    /// 启动被动列表自动滚动（超过8个技能时）
    /// </summary>
    public void StartPassiveListAutoScrollIfNeeded()
    {
        if (_passIconList == null || _passIconList.scrollPane == null)
        {
            return;
        }

        // Any running coroutine is stopped first, so at most one coroutine drives the strip
        // through _autoScrollCoroutine.
        StopAutoScroll();
        if (_passIconList.numItems > AUTO_SCROLL_THRESHOLD)
        {
            // The coroutine runs on the helper's instance, which must exist, and stops on its own
            // when the strip is hidden.
            _autoScrollCoroutine = CoroutineHelper.Instance.StartCoroutine(PassiveListAutoScrollCoroutine());
        }
    }

    /// <summary>
    /// 停止自动滚动
    /// </summary>
    public void StopAutoScroll()
    {
        if (_autoScrollCoroutine != null)
        {
            CoroutineHelper.Instance.StopCoroutine(_autoScrollCoroutine);
            _autoScrollCoroutine = null;
        }
    }

    /// <summary>
    /// 被动技能列表自动滚动协程
    /// 使用 WaitForSecondsRealtime 确保在 Time.timeScale=0 时仍能滚动
    /// </summary>
    private System.Collections.IEnumerator PassiveListAutoScrollCoroutine()
    {
        const float scrollPauseDuration = 2f; // 暂停时间（上方+下方）
        const float easeDuration = 4f;  // 每次滚动的时间

        // Each cycle pauses 2 s at the top, eases down for 4 s, pauses 2 s at the bottom, then
        // eases back up for 4 s, 12 s in total. Each wait and frame first checks that the strip
        // still exists and is visible.
        while (_passIconList != null && _passIconList.visible)
        {
            // 第一次暂停：在顶部停留2秒
            yield return new WaitForSecondsRealtime(scrollPauseDuration);
            if (_passIconList == null || !_passIconList.visible)
            {
                yield break;
            }

            // 向下滚动4秒
            float startY = _passIconList.scrollPane.scrollingPosY;
            // Scroll distance is content height minus view height. Example: 300 content in a 200
            // view gives a target of 100. If the content does not overflow, the coroutine ends.
            float targetY = _passIconList.scrollPane.contentHeight - _passIconList.scrollPane.viewHeight;
            if (targetY - startY <= 0)
            {
                yield break; // 内容高度不足以滚动
            }

            float elapsed = 0;
            while (elapsed < easeDuration)
            {
                if (_passIconList == null || !_passIconList.visible)
                {
                    yield break;
                }

                elapsed += Time.unscaledDeltaTime; // 使用 Realtime 确保在 timeScale=0 时仍执行
                float t = Mathf.Clamp01(elapsed / easeDuration); // 0→1 的插值进度
                // Linear interpolation. Example: after 1 s of 4, t = 0.25, so posY is a quarter of
                // the way from startY to targetY.
                _passIconList.scrollPane.posY = Mathf.Lerp(startY, targetY, t);
                yield return null;
            }

            _passIconList.scrollPane.posY = targetY;

            // 第二次暂停：在底部停留2秒
            yield return new WaitForSecondsRealtime(scrollPauseDuration);
            if (_passIconList == null || !_passIconList.visible)
            {
                yield break;
            }

            // 向上滚动4秒
            elapsed = 0;
            while (elapsed < easeDuration)
            {
                if (_passIconList == null || !_passIconList.visible)
                {
                    yield break;
                }

                elapsed += Time.unscaledDeltaTime; // 使用 Realtime 确保在 timeScale=0 时仍执行
                float t = Mathf.Clamp01(elapsed / easeDuration);
                // The upward pass always returns to 0, not to startY, so the next cycle starts
                // from the top.
                _passIconList.scrollPane.posY = Mathf.Lerp(targetY, 0, t);
                yield return null;
            }

            _passIconList.scrollPane.posY = 0;
        }
    }
}
