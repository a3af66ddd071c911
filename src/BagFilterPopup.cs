/*
 * Drives a popup that edits an equipment filter made of a lock flag, an equipped flag, a set of
 * stat types and at most one passive id. The constructor creates the component, adds it hidden to
 * the root and wires every handler. Show copies the caller's filter into private fields, rebuilds
 * both lists and syncs the toggles before popping up. The click handlers change only those private
 * fields. Confirm sends a copy to the SetOnApply callback and hides the popup, while Reset clears
 * fields and UI and then calls the SetOnReset callback.
 */
using FairyGUI;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using cfg.Fighter;
using Object = UnityEngine.Object;

public class BagFilterPopup
{
    public GComponent menu;
    private GButton _toggleLock;
    private GButton _toggleEquiped;
    private GList _listAttr;
    private GList _listPassive;
    private GButton _btnReset;
    private GButton _btnConfirm;
    private GButton _closeButton;

    // 当前筛选状态
    private bool _lockSelected;
    private bool _equipedSelected;
    private HashSet<StatisticType> _selectedAttrs = new HashSet<StatisticType>();
    private int? _selectedPassive;  // null 表示不限制

    // 词条/被动列表缓存
    private List<StatisticType> _attrTypes = new List<StatisticType>();
    /// <summary>
    /// Index-aligned with the items of _listPassive, because OnPassiveClick maps the list's
    /// selectedIndex back through this list to get the passive id.
    /// </summary>
    private List<int> _passiveIds = new List<int>();

    // 回调
    private Action<bool, bool, HashSet<StatisticType>, int?> _onConfirm;
    private Action _onReset;  // 重置回调，用于同步加载面板

    public BagFilterPopup()
    {
        menu = UIPackage.CreateObject("MainPackage", "Comp_Filter").asCom;
        GRoot.inst.AddChild(menu);
        menu.visible = false;
        LanguageManager.Instance.UpdateObjectText(menu);

        _toggleLock = menu.GetChild("Toggle_Lock").asButton;
        _toggleEquiped = menu.GetChild("Toggle_Equiped").asButton;
        _listAttr = menu.GetChild("List_Attr").asList;
        _listPassive = menu.GetChild("List_Passive").asList;
        _btnReset = menu.GetChild("Btn_Reset").asButton;
        _btnConfirm = menu.GetChild("Btn_Confirm").asButton;
        _closeButton = menu.GetChild("closeButton").asButton;

        // 绑定事件
        _toggleLock.onClick.Add(OnLockToggle);
        // Toggle_Equiped may be missing from the component, so every access to it is null-checked;
        // the other children are used unchecked.
        if (_toggleEquiped != null) _toggleEquiped.onClick.Add(OnEquipedToggle);
        _listAttr.onClickItem.Add(OnAttrClick);
        _listPassive.onClickItem.Add(OnPassiveClick);
        _btnReset.onClick.Add(OnReset);
        _btnConfirm.onClick.Add(OnConfirm);
        _closeButton.onClick.Add(OnClose);
    }

    /// <summary>
    /// 设置确认回调
    /// </summary>
    public void SetOnApply(Action<bool, bool, HashSet<StatisticType>, int?> onConfirm)
    {
        _onConfirm = onConfirm;
    }

    /// <summary>
    /// 设置重置回调（用于同步加载面板状态）
    /// </summary>
    public void SetOnReset(Action onReset)
    {
        _onReset = onReset;
    }

    /// <summary>
    /// 显示弹窗，带当前筛选状态
    /// </summary>
    public void Show(int category, bool lockSelected, bool equipedSelected, HashSet<StatisticType> attrSelected, int? passiveSelected)
    {
        _lockSelected = lockSelected;
        _equipedSelected = equipedSelected;
        // The popup works on a private copy, so the caller's set changes only through the confirm
        // callback; a null argument starts with an empty set.
        _selectedAttrs = attrSelected != null ? new HashSet<StatisticType>(attrSelected) : new HashSet<StatisticType>();
        _selectedPassive = passiveSelected;

        // Both lists are rebuilt on every Show, so button selection always reflects the state
        // passed in, not what was last clicked.
        BuildAttrList(category);
        BuildPassiveList();

        _toggleLock.selected = _lockSelected;
        if (_toggleEquiped != null) _toggleEquiped.selected = _equipedSelected;

        menu.visible = true;
        GRoot.inst.ShowPopup(menu);
    }

    public void Hide()
    {
        // Safe to call before the menu exists, and from both Confirm and Close.
        if (menu == null) return;
        GRoot.inst.HidePopup(menu);
        menu.visible = false;
    }

    /// <summary>
    /// 根据装备分类构建词条列表
    /// </summary>
    private void BuildAttrList(int category)
    {
        _attrTypes.Clear();
        // Shared by both passes below, so a stat type found in config and again on owned equipment
        // is listed once.
        var seenAttrTypes = new HashSet<StatisticType>();

        // 1. 遍历当前分类下所有装备类型，累加 Stats
        // 同时避免重复：多个装备可能有相同的 IdEqType
        var allEquipDetails = LubanManager.Instance.GetAllEquipmentDetails();
        var visitedEquipTypes = new HashSet<int>();
        foreach (var detail in allEquipDetails)
        {
            if (detail == null) continue;
            // Each equipment type id is looked up once; three details sharing IdEqType 5 cause one
            // GetEquipStatDetail call.
            if (!visitedEquipTypes.Add(detail.IdEqType)) continue; // 已遍历过该类型
            var statDetail = LubanManager.Instance.GetEquipStatDetail(detail.IdEqType);
            if (statDetail == null || statDetail.EqType != category) continue;
            foreach (var stat in statDetail.Stats)
            {
                if (seenAttrTypes.Add(stat.Id))
                {
                    _attrTypes.Add(stat.Id);
                }
            }
        }

        // 2. 获取当前玩家拥有的该分类装备的附加属性类型
        var allEquipment = ItemManager.Instance.GetAllEquipment();
        foreach (var equipObject in allEquipment)
        {
            var equipDetail = LubanManager.Instance.GetEquipmentDetail(equipObject.Id);
            if (equipDetail == null) continue;
            // 判断该装备是否属于当前分类
            var statDetail = LubanManager.Instance.GetEquipStatDetail(equipDetail.IdEqType);
            if (statDetail == null || statDetail.EqType != category) continue;
            // 遍历实际的附加属性
            if (equipObject.BaseStat == null) continue;
            foreach (var extraAttr in equipObject.BaseStat.ExtraAttr)
            {
                if (seenAttrTypes.Add(extraAttr.Type))
                {
                    _attrTypes.Add(extraAttr.Type);
                }
            }
        }

        // 排序（枚举值顺序）
        _attrTypes.Sort((a, b) => ((int)a).CompareTo((int)b));

        _listAttr.RemoveChildrenToPool();
        foreach (var attrType in _attrTypes)
        {
            GButton btn = _listAttr.AddItemFromPool().asButton;
            // OnAttrClick casts this data back to StatisticType to rebuild the selected set.
            btn.data = attrType;
            btn.title = LanguageManager.Instance.GetText($"Stat/{attrType}");
            btn.selected = _selectedAttrs.Contains(attrType);
        }
    }

    /// <summary>
    /// 构建被动列表
    /// </summary>
    private void BuildPassiveList()
    {
        _passiveIds.Clear();
        // Options come straight from GlobalConfig in its order; that order defines the index
        // mapping used by OnPassiveClick.
        _passiveIds.AddRange(GlobalConfig.EquipRandPassiveList);

        _listPassive.RemoveChildrenToPool();
        foreach (var pid in _passiveIds)
        {
            var detail = LubanManager.Instance.GetPassiveDetail(pid);
            GButton btn = _listPassive.AddItemFromPool().asButton;
            btn.data = pid;
            // A passive with no config detail shows its raw id as its title.
            btn.title = detail != null ? LanguageManager.Instance.GetText(detail.DescKey) : pid.ToString();
            btn.selected = _selectedPassive.HasValue && _selectedPassive.Value == pid;
        }
    }

    private void OnLockToggle()
    {
        _lockSelected = _toggleLock.selected;
    }

    private void OnEquipedToggle()
    {
        _equipedSelected = _toggleEquiped != null && _toggleEquiped.selected;
    }

    private void OnAttrClick(EventContext context)
    {
        GList list = context.sender as GList;
        if (list == null) return;

        // The set is rebuilt from every button's state, not toggled per click, so it always
        // matches what the list shows.
        _selectedAttrs.Clear();
        for (int i = 0; i < list.numItems; i++)
        {
            GObject child = list.GetChildAt(i);
            if (child == null) continue;
            GButton btn = child.asButton;
            if (btn != null && btn.selected)
            {
                _selectedAttrs.Add((StatisticType)btn.data);
            }
        }
    }

    private void OnPassiveClick(EventContext context)
    {
        GList list = context.sender as GList;
        if (list == null) return;

        // 单选逻辑：点击时清除其他已选，只保留当前点击项
        int clickedIndex = list.selectedIndex;
        for (int i = 0; i < list.numItems; i++)
        {
            GObject child = list.GetChildAt(i);
            if (child == null) continue;
            child.asButton.selected = (i == clickedIndex);
        }
        _selectedPassive = (clickedIndex >= 0 && clickedIndex < _passiveIds.Count)
            ? (int?)_passiveIds[clickedIndex]
            : null;
    }

    private void OnReset()
    {
        _lockSelected = false;
        _equipedSelected = false;
        _selectedAttrs.Clear();
        _selectedPassive = null;

        _toggleLock.selected = false;
        if (_toggleEquiped != null) _toggleEquiped.selected = false;

        ClearListSelection(_listAttr);
        ClearListSelection(_listPassive);

        // Reset neither hides the popup nor calls the confirm callback; the caller learns of it
        // only through _onReset.
        if (_onReset != null) _onReset();
    }

    private void OnConfirm()
    {
        // An empty selection is sent as null rather than an empty set, and a non-empty one as a
        // fresh copy the receiver may keep.
        HashSet<StatisticType> attrSet = _selectedAttrs.Count > 0 ? new HashSet<StatisticType>(_selectedAttrs) : null;
        // Without a callback set, confirming only hides the popup.
        _onConfirm?.Invoke(_lockSelected, _equipedSelected, attrSet, _selectedPassive);
        Hide();
    }

    private void OnClose()
    {
        Hide();
    }

    private void ClearListSelection(GList list)
    {
        if (list == null) return;
        for (int i = 0; i < list.numItems; i++)
        {
            GObject child = list.GetChildAt(i);
            // Clears the UI only; the caller resets the matching fields.
            if (child != null) child.asButton.selected = false;
        }
    }
}
