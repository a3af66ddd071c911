/*
 * Keeps a separate loot collection for each team and shows the selected team's loot in a virtual
 * list. Equipment and stackable items go through AddEquipmentTo and AddItemTo into a per-team list
 * plus an index keyed by id. The expression properties _lootItems and _itemByUniqueId resolve to
 * whichever team is selected. RefreshLootList sorts that team's list into _displayedLootItems,
 * which the row renderer reads by index, so new entries appear only after SetCurrentShowTeam or
 * Show. Six tick buttons write per-rarity auto-loot actions to CombatManager, and its
 * settings-changed event lights the ticks back up.
 */
using System.Collections.Generic;
using System.Linq;
using cfg.Item;
using cfg.Prop;
using FairyGUI;
using UnityEngine;

public class LootWindow : Window
{
    /// <summary>物品列表数据（每个队伍独立存一份）。</summary>
    private List<LootItemData> _lootItems =>
        _lootItemsByTeam.TryGetValue(_currentShowTeamIndex, out var list) ? list : EmptyList;

    /// <summary>道具ID到数据字典（每个队伍独立存一份）。</summary>
    private Dictionary<int, LootItemData> _itemByUniqueId =>
        _itemByUniqueIdByTeam.TryGetValue(_currentShowTeamIndex, out var dict) ? dict : EmptyDict;

    /// <summary>按队伍隔离的战利品列表。</summary>
    private readonly Dictionary<int, List<LootItemData>> _lootItemsByTeam = new Dictionary<int, List<LootItemData>>();
    /// <summary>按队伍隔离的道具ID索引。</summary>
    private readonly Dictionary<int, Dictionary<int, LootItemData>> _itemByUniqueIdByTeam = new Dictionary<int, Dictionary<int, LootItemData>>();
    /// <summary>排序后用于列表渲染的数据。</summary>
    private List<LootItemData> _displayedLootItems = new List<LootItemData>();
    
    /// <summary>
    /// Fallbacks returned by the two properties; the add paths here never write to them because
    /// EnsureTeamBucket creates the team's own bucket first.
    /// </summary>
    private static readonly List<LootItemData> EmptyList = new List<LootItemData>();
    private static readonly Dictionary<int, LootItemData> EmptyDict = new Dictionary<int, LootItemData>();
    
    /// <summary>窗口主组件。</summary>
    public GComponent menu;
    private GList _lootList;
    /// <summary>当前正在展示的队伍。</summary>
    private int _currentShowTeamIndex = 0;
    
    /// <summary>
    /// Places the panel at a fixed screen position and wires every button and list callback once.
    /// </summary>
    public LootWindow(GComponent com)
    {
        this.menu = com;
        this.contentPane = com;
        contentPane.SetXY(1300f,0f);
        InitComponent();
    }
    
    private void InitComponent()
    {
        // ==================== 绑定关闭按钮事件 ====================
        menu.GetChild("closeButton").asButton.onClick.Add(() =>
        {

            // 重置筛选按钮状态（都默认关闭）
            Controller autoSellCtrl = menu.GetController("AutoSell");
            if (autoSellCtrl != null) autoSellCtrl.selectedIndex = 0;
            
            Controller autoSalCtrl = menu.GetController("AutoSalvage");
            if (autoSalCtrl != null) autoSalCtrl.selectedIndex = 0;
            
            // The handler only resets the tick controllers and raises the event; hiding the window
            // is left to whoever handles CloseLootWindow.
            EventManager.Instance.InvokeEvent(EventType.CloseLootWindow);
        });
        
        _lootList = menu.GetChild("ItemList").asList;
        // In virtual mode rows are pooled and reused, so RenderLootItem must reset every visual
        // field on each call.
        _lootList.SetVirtual();
        _lootList.itemRenderer = RenderLootItem;
        
        // 离线自动拾取：每稀有度独立开关
        BindAutoLootTick(menu.GetChild("Btn_TickSellWhite").asButton, 1, AutoLootAction.Sell);
        BindAutoLootTick(menu.GetChild("Btn_TickSellBlue").asButton, 2, AutoLootAction.Sell);
        BindAutoLootTick(menu.GetChild("Btn_TickSellPurple").asButton, 3, AutoLootAction.Sell);
        // Sell and Salvage ticks share rarity numbers 1 to 3, and CombatManager returns one action
        // per rarity; for example, enabling Salvage for rarity 2 replaces Sell for rarity 2.
        BindAutoLootTick(menu.GetChild("Btn_TickSalWhite").asButton, 1, AutoLootAction.Salvage);
        BindAutoLootTick(menu.GetChild("Btn_TickSalBlue").asButton, 2, AutoLootAction.Salvage);
        BindAutoLootTick(menu.GetChild("Btn_TickSalPurple").asButton, 3, AutoLootAction.Salvage);

        // Syncing once right after subscribing shows the current settings before any change event
        // fires.
        CombatManager.Instance.OnAutoLootSettingsChanged += SyncAutoLootToggles;
        SyncAutoLootToggles();
    }

    /// <summary>绑定开关勾：点击当前已开启则关闭，否则独占开启。</summary>
    private void BindAutoLootTick(GButton btn, int rare, AutoLootAction action)
    {
        btn.onClick.Add(() =>
        {
            // If rarity 2 is set to Sell, clicking the Sell Blue tick sets None, while clicking
            // Salvage Blue sets Salvage; the tick highlight is rewritten by SyncAutoLootToggles,
            // not taken from the click.
            if (CombatManager.Instance.GetAutoLootAction(rare) == action)
                CombatManager.Instance.SetAutoLootAction(rare, AutoLootAction.None);
            else
                CombatManager.Instance.SetAutoLootAction(rare, action);
        });
    }

    /// <summary>把 CombatManager 当前开关同步到界面勾的亮灭。</summary>
    private void SyncAutoLootToggles()
    {
        for (int rare = 1; rare <= 3; rare++)
        {
            AutoLootAction act = CombatManager.Instance.GetAutoLootAction(rare);
            // These suffixes must match the button names bound in InitComponent; rarities outside
            // 1 to 3 have no ticks.
            string rareName = rare == 1 ? "White" : (rare == 2 ? "Blue" : "Purple");
            GButton sellBtn = menu.GetChild("Btn_TickSell" + rareName).asButton;
            GButton salBtn = menu.GetChild("Btn_TickSal" + rareName).asButton;
            // At most one tick of each pair is lit, and both are off when the action is None.
            sellBtn.selected = (act == AutoLootAction.Sell);
            salBtn.selected = (act == AutoLootAction.Salvage);
        }
    }

    /// <summary>
    /// Drops every team's loot but leaves _currentShowTeamIndex unchanged, so the properties return
    /// the empty fallbacks until that team's bucket is recreated.
    /// </summary>
    public void Clear()
    {
        _lootItemsByTeam.Clear();
        _itemByUniqueIdByTeam.Clear();
        _displayedLootItems.Clear();

        if (_lootList != null)
        {
            // Zeroing the count stops the virtual list from calling the renderer with indexes into
            // the now-empty display list.
            _lootList.numItems = 0;
            _lootList.RefreshVirtualList();
        }
    }

    /// <summary>
    /// Creates the team's bucket the same way EnsureTeamBucket does, then re-sorts so the list
    /// shows that team.
    /// </summary>
    public void SetCurrentShowTeam(int showTeamIndex)
    {
        _currentShowTeamIndex = showTeamIndex;
        if (!_lootItemsByTeam.ContainsKey(showTeamIndex))
        {
            _lootItemsByTeam[showTeamIndex] = new List<LootItemData>();
            _itemByUniqueIdByTeam[showTeamIndex] = new Dictionary<int, LootItemData>();
        }
        RefreshLootList();
    }
    
    /// <summary>
    /// Declared with new, so a call through a Window reference runs only the base Show and skips
    /// the refresh.
    /// </summary>
    public new void Show()
    {
        base.Show();
        RefreshLootList();
    }
    
    public new void Hide()
    {
        base.Hide();
    }

    /// <summary>
    /// 添加装备到当前队伍容器。
    /// </summary>
    /// <param name="obj">装备对象。</param>
    public void AddEquipment(EquipmentObject obj)
    {
        AddEquipmentTo(_currentShowTeamIndex, obj);
    }

    /// <summary>添加装备到指定队伍容器。</summary>
    public void AddEquipmentTo(int teamIndex, EquipmentObject obj)
    {
        if (obj == null) return;
        EnsureTeamBucket(teamIndex);
        int uniqueId = obj.uuid;
        var dict = _itemByUniqueIdByTeam[teamIndex];
        // Equipment with a uuid already present is updated in place and keeps its list position;
        // quantity resets to 1, so duplicates never stack.
        if (dict.TryGetValue(uniqueId, out LootItemData existing) && existing != null)
        {
            existing.TableId = obj.Id;
            existing.Detail = LubanManager.Instance.GetEquipmentDetail(obj.Id);
            existing.DataObject = obj;
            existing.Quantity = 1;
            return;
        }
        EquipmentDetail detail = LubanManager.Instance.GetEquipmentDetail(obj.Id);
        // Equipment with no table detail is silently dropped.
        if (detail == null) return;
        var newData = new LootItemData
        {
            IsEquipment = true, TableId = obj.Id, UniqueId = uniqueId, Quantity = 1, Detail = detail, DataObject = obj
        };
        _lootItemsByTeam[teamIndex].Add(newData);
        dict[uniqueId] = newData;
    }

    /// <summary>
    /// 添加物品到当前队伍容器。
    /// </summary>
    /// <param name="itemId">物品配置表ID。</param>
    /// <param name="quantity">物品数量。</param>
    public void AddItem(int itemId, double quantity)
    {
        AddItemTo(_currentShowTeamIndex, itemId, quantity);
    }

    /// <summary>添加物品到指定队伍容器。</summary>
    public void AddItemTo(int teamIndex, int itemId, double quantity)
    {
        EnsureTeamBucket(teamIndex);
        AddItemInternalTo(teamIndex, itemId, quantity);
    }
    
    /// <summary>添加物品内部实现。</summary>
    private void AddItemInternalTo(int teamIndex, int itemId, double quantity)
    {
        // Zero or negative ids and quantities are ignored.
        if (itemId <= 0 || quantity <= 0) return;
        // Items are keyed by table id, so repeated drops stack; adding 5 and then 3 of id 1001
        // leaves one entry with quantity 8. An equipment entry under the same key is never stacked
        // onto.
        int uniqueId = itemId;
        var dict = _itemByUniqueIdByTeam[teamIndex];
        if (dict.TryGetValue(uniqueId, out LootItemData existing) && existing != null && !existing.IsEquipment)
        {
            existing.Quantity += quantity;
            return;
        }
        ItemDetail detail = LubanManager.Instance.GetItemDetail(itemId);
        if (detail == null) return;
        var newData = new LootItemData
        {
            IsEquipment = false, TableId = itemId, UniqueId = uniqueId, Quantity = quantity, Detail = detail, DataObject = null
        };
        _lootItemsByTeam[teamIndex].Add(newData);
        dict[uniqueId] = newData;
    }

    /// <summary>确保队伍容器存在。</summary>
    private void EnsureTeamBucket(int teamIndex)
    {
        if (!_lootItemsByTeam.ContainsKey(teamIndex))
        {
            _lootItemsByTeam[teamIndex] = new List<LootItemData>();
            _itemByUniqueIdByTeam[teamIndex] = new Dictionary<int, LootItemData>();
        }
    }
    
    /// <summary>
    /// Sorts on two keys: equipment gets key 0 and items key 1, then rarity descending within each
    /// group, giving for example equipment rarity 3, equipment rarity 1, item rarity 3. OrderBy is
    /// stable, so equal ranks keep their insertion order. Equipment rarity is read from the object
    /// and item rarity from its table detail.
    /// </summary>
    private void RefreshLootList()
    {
        // 排序：装备优先，然后按稀有度降序排序
        _displayedLootItems = _lootItems
            .OrderBy(d => d.IsEquipment ? 0 : 1)
            .ThenByDescending(d => d.IsEquipment 
                ? ((EquipmentObject)d.DataObject).Rare 
                : ((ItemDetail)d.Detail).Rare)
            .ToList();
        
        // The sorted list is still rebuilt when the list widget is missing, so the renderer's data
        // stays current.
        if (_lootList == null) return;
        _lootList.numItems = _displayedLootItems.Count;
        _lootList.RefreshVirtualList();
    }
    
    /// <summary>虚拟列表渲染回调。</summary>
    private void RenderLootItem(int index, GObject obj)
    {
        GButton itemBtn = obj.asButton;
        // The index is within range because numItems was set to this list's count in
        // RefreshLootList.
        LootItemData lootData = _displayedLootItems[index];
        if (lootData == null) return;

        // Any exception in the visual setup is swallowed, so the data and hover handlers below are
        // still bound for this row.
        try
        {
            GComponent iconCom = itemBtn.GetChild("Comp_Icon").asCom;       // 物品图标容器
            GLoader iconLoader = iconCom.GetChild("icon").asLoader;

            if (lootData.IsEquipment)
            {
                // 装备
                EquipmentDetail equipDetail = (EquipmentDetail)lootData.Detail;
                EquipmentObject equipObj = (EquipmentObject)lootData.DataObject;

                UIUtils.SetIcon(iconLoader, equipDetail);
                UIUtils.SetRare(iconCom, true, equipObj.Rare);

                Controller equipCtrl = itemBtn.GetController("Equip");
                // Page 1 marks equipment currently worn by a fighter.
                if (equipCtrl != null) equipCtrl.selectedIndex = (equipObj.CurrentEquipFighterId != null) ? 1 : 0;

                Controller lockCtrl = itemBtn.GetController("Lock");
                if (lockCtrl != null) lockCtrl.selectedIndex = equipObj.IsLock ? 1 : 0;

                // 隐藏数量文本，防止残留旧数据
                GObject countObj = itemBtn.GetChild("TextCount");
                // Cleared because a pooled row may last have shown an item count.
                if (countObj != null) countObj.asTextField.text = "";
            }
            else
            {
                // 物品
                ItemDetail _itemDetail = (ItemDetail)lootData.Detail;

                UIUtils.SetIcon(iconLoader, _itemDetail);
                UIUtils.SetRare(iconCom, true, _itemDetail.Rare);

                Controller equipCtrl = itemBtn.GetController("Equip");
                if (equipCtrl != null) equipCtrl.selectedIndex = 0;

                Controller lockCtrl = itemBtn.GetController("Lock");
                if (lockCtrl != null) lockCtrl.selectedIndex = 0;

                GObject countObj = itemBtn.GetChild("TextCount");
                // Quantity is a double, so 8 prints as "8" and 2.5 as "2.5".
                if (countObj != null) countObj.asTextField.text = lootData.Quantity.ToString();
            }

        }
        catch
        {

        }

        itemBtn.data = lootData;
        // Rows are reused, so old handlers are cleared first; otherwise each render would add
        // another tooltip callback.
        itemBtn.onRollOver.Clear();
        itemBtn.onRollOut.Clear();
        itemBtn.onRollOver.Add(() => OnItemRollOver(itemBtn));
        itemBtn.onRollOut.Add(OnItemRollOut);
    }
    
    private void OnItemRollOver(GButton btn)
    {
        // Reads the entry stored on the row by RenderLootItem, so the tooltip matches whatever the
        // reused row shows now.
        if (btn.data is not LootItemData lootData) return;
        if (lootData.IsEquipment)
        {
            UIManager.Instance.ShowEquipInfoWindow((EquipmentObject)lootData.DataObject, btn);
            return;
        }
        UIManager.Instance.ShowItemInfoWindow(lootData.TableId, btn);
    }  
    
    private void OnItemRollOut()
    {
        // Both tooltips are hidden because this handler does not know which one the rollover
        // opened.
        UIManager.Instance.HideEquipInfoWindow();
        UIManager.Instance.HideItemInfoWindow();
    }
    
    /// <summary>战利品展示数据类（支持装备和物品统一格式）。</summary>
    private class LootItemData
    {
        /// <summary>是否为装备（区分装备和物品）。</summary>
        public bool IsEquipment;
        /// <summary>配置表唯一ID（EquipmentTable 或 ItemTable）。</summary>
        public int TableId;
        /// <summary>数据唯一ID（装备用 uuid，物品用 itemId）。</summary>
        public int UniqueId;
        /// <summary>数量（装备固定为1）。</summary>
        public double Quantity;
        /// <summary>详情数据（根据 IsEquipment 转换为对应类型使用）。</summary>
        public object Detail;
        /// <summary>原始数据对象（EquipmentObject 或 null）。</summary>
        public object DataObject;
    }
}
