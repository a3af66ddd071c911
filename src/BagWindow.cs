/*
 * Runs a bag panel on a FairyGUI component. It shows either equipment, for categories 0 to 2, or
 * plain items for any other category. The constructor binds every control once. After that,
 * LoadItemList is the central path: it sorts all equipment with SortItems, applies the category,
 * sub-type, lock, equipped, stat and passive filters, stores the result and sets numItems, which
 * makes the virtual list call RenderItem for each visible row. Hovering a row shows a floating
 * info window, and clicking pins a static one. While a window is pinned, _infoWindowStatic blocks
 * hover handling, and _suppressStaticCloseSync keeps this class's own hide from being processed
 * twice. Filter popup, sub-type buttons, sort combo and order controller each change state fields
 * and then call LoadItemList again.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

public class BagWindow : Window
{
    /// <summary>
    /// Root component given to the constructor; every child and controller lookup in Start goes
    /// through it.
    /// </summary>
    private GComponent menu;
    private GList _itemList;
    private GTextField _textMaxNum;
    /// <summary>
    /// Row whose detail window is pinned. It is cleared and deselected whenever the static window
    /// is hidden here or closed elsewhere.
    /// </summary>
    private GButton _curSelectButton;

    // ÐÞ¸Ä£º´æ´¢µ±Ç°ÏÔÊ¾µÄÆ·ÖÖ¶ÔÏóÁÐ±í£¨×°±¸ ? ÎïÆ·£©
    private List<EquipmentObject> _displayedEquipment;

    /// <summary>
    /// Item ids in the enumeration order of GetAllItem; RenderItem reads this only while
    /// _usingEquipmentView is false.
    /// </summary>
    private List<int> _displayedItemKeys; // ³ÖÓÐÎïÆ·Ê±£¬´æ key£¨ItemId£©

    // µ±ÏÔÊ¾Ä£Ê½Îª×°±¸Ê±£º_displayedEquipment ÓÐÐ§£»·ñÔòÎïÆ·Ê±Ê¹ï_displayedItemKeys ÓÐÐ§
    private bool _usingEquipmentView;

    // Êäï¿½Æ±ï¿½ï¿½×´Ì¬ï¿½ï¿½0=ï¿½ï¿½ï¿½Æ£ï¿½1=ï¿½ï¿½Í¨ï¿½ï¿½2=È«ï¿½ï¿½ï¿½ï¿½
    private Controller _filterController;

    // Êä°¥²Ë±ò£º0=ÉýÐò£º1=½µÐò
    private Controller _orderController;

    // ÅÅÐòÏÂÀ­¿ò
    private GComboBox _sortComboBox;

    /// <summary>
    /// True while a pinned static info window is open; both roll-over and roll-out handlers return
    /// early while it is set.
    /// </summary>
    private bool _infoWindowStatic;

    private FighterObject _curFighterObj;
    /// <summary>
    /// Last category passed explicitly to LoadItemList, starting at 0; a call with -1 reuses it. It
    /// also selects the sub-type offset in OnFilterButtonClick.
    /// </summary>
    private int _currentFilter;
    private GList _filterListWeapon;
    private GList _filterListArmor;
    private GList _filterListAccessory;
    private GButton _filterAllButton;
    /// <summary>
    /// Created lazily on the first Btn_Filter click, so it stays null until then and
    /// HideFilterPopup checks for that.
    /// </summary>
    private BagFilterPopup _filterPopup;
    /// <summary>
    /// When true, only equipment with IsLock set passes the filter in LoadItemList.
    /// </summary>
    private bool _filterLockApplied;
    private bool _filterLockWantLocked;
    /// <summary>
    /// When true, only equipment whose CurrentEquipFighterId is non-null passes.
    /// </summary>
    private bool _filterEquipedApplied;
    /// <summary>
    /// Null means no passive filter; otherwise an item's PassiveIndex must equal this value.
    /// </summary>
    private int? _filterPassiveId;
    /// <summary>
    /// Invoked by the close button; SetOnCloseHandler replaces it rather than adding to it.
    /// </summary>
    private Action _onCloseRequested;
    /// <summary>
    /// -1 means all sub-types; otherwise it holds a DetailType value such as 11, which an item must
    /// match exactly.
    /// </summary>
    private int _filterIndex = -1;
    /// <summary>
    /// Stat types an item must carry all of, counting both base and extra attributes; an empty set
    /// disables this filter.
    /// </summary>
    private HashSet<cfg.Fighter.StatisticType> _filterAttrTypes = new HashSet<cfg.Fighter.StatisticType>();
    /// <summary>
    /// All wiring happens in Start, so the component must already contain every named child and
    /// controller that Start looks up.
    /// </summary>
    public BagWindow(GComponent com)
    {
        menu = com;
        Start();
    }
    public void SetOnCloseHandler(Action onClose)
    {
        _onCloseRequested = onClose;
    }
    /// <summary>
    /// Binds the controls in a fixed order. The sort combo is read from saved settings before the
    /// order controller is bound, and the default order is set only after its listener and all
    /// controls that LoadItemList reads are in place.
    /// </summary>
    private void Start()
    {

        // ¼àÌý¾²Ì¬¹ØÏµÏ¢´°¿Ú¹Ø±Õ£¬Í¬²½»ò×÷×´Ì¬
        UIManager.Instance.OnStaticEquipInfoClosed -= HandleStaticEquipInfoClosed;
        // Removing before adding keeps at most one subscription of this handler from this
        // instance.
        UIManager.Instance.OnStaticEquipInfoClosed += HandleStaticEquipInfoClosed;

        _itemList = menu.GetChild("ItemList").asList;
        // A virtual list creates only the visible rows and reuses them, so RenderItem has to set
        // every piece of row state again each time a row is bound.
        _itemList.SetVirtual();
        _itemList.itemRenderer = RenderItem;
        _itemList.onClickItem.Add(OpenDetail);
        // The event data is the clicked row object, which ToggleEquip casts to GButton.
        _itemList.onRightClickItem.Add(button => { ToggleEquip(button.data);});
        _filterController = menu.GetController("Filter");

        _textMaxNum = menu.GetChild("Text_MaxNum").asTextField;
        _filterListWeapon = menu.GetChild("List_WeapFilter").asList;
        // All three sub-type lists share one handler, which turns the clicked index into a
        // DetailType using _currentFilter.
        _filterListWeapon.onClickItem.Add(OnFilterButtonClick);
        _filterListArmor = menu.GetChild("List_ArmorFilter").asList;
        _filterListArmor.onClickItem.Add(OnFilterButtonClick);
        _filterListAccessory = menu.GetChild("List_AccessFilter").asList;
        _filterListAccessory.onClickItem.Add(OnFilterButtonClick);
        _filterAllButton = menu.GetChild("Btn_FilterAll").asButton;
        _filterAllButton.onClick.Add(OnFilterAllButtonClick);

        // ³õÊ¼»¯ÅÅÐòÏÂÀ­¿ò
        _sortComboBox = menu.GetChild("Combo_Sort").asComboBox;
        _sortComboBox.onChanged.Add(OnSortComboBoxChanged);

        // Ô¤ÏÈ¶ÁÈ¡ÅÅÐò·½Ê½
        LoadSortSettings();

        // ³õÊ¼»¯ÅÅÐòÊå¿Ø¼þ
        _orderController = menu.GetController("Order");
        _orderController.onChanged.Add(SetSortAndRefresh);
        // Index 1 is descending in SortItems, because only index 0 counts as ascending.
        _orderController.selectedIndex = 1;

        // The popup is hidden before the close callback so it does not outlive the window.
        menu.GetChild("Btn_Close").asButton.onClick.Add(() =>
        {
            HideFilterPopup();
            _onCloseRequested?.Invoke();
        });

        menu.GetChild("Btn_Filter").asButton.onClick.Add(OnBtnFilterClick);
    }

    // ×¢²âÎïÆ·Ð§
    protected override void RegisterListener()
    {
        // a´ç½×¶Î£ºÕâÀïÈ«²¿Ë¢ï¿½ï¿½ÊµÏÖï¿½ï¿½È±ï¿½ÙµÄÏîÄ¿£¨¿ï¿½Å»ï¿½
        EventManager.Instance.RegisterEvent(EventType.RefreshEquipment, OnRefreshEquipment);
    }
    protected override void UnRegisterListener()
    {
        EventManager.Instance.RemoveEvent(EventType.RefreshEquipment, OnRefreshEquipment);
    }

    /// <summary>
    /// Passing -1 reloads the current category and keeps every active filter.
    /// </summary>
    private void OnRefreshEquipment()
    {
        LoadItemList(-1);
    }

    //------------------Íâï¿½ï¿½API--------------------------
    public void Reset()
    {
        // ½«ÆäËûUIËø¶¨²¢Òþï¿½ï¿½

        // Òþ²Ø¾²Ì¬ÏÂÏîÏî¹ØÏµÏ¢´°¿Ú£¨ÈôÓÐ£©
        HideStaticEquipInfoWindow();
        // With no fighter, RenderItem and SortItems stop graying or pushing back role-restricted
        // equipment on later loads.
        _curFighterObj = null;
        // Only the controller changes here; _currentFilter and the list contents stay as they are
        // until the next LoadItemList.
        _filterController.selectedIndex = 0;
        // Only rows the virtual list has currently instantiated are visited; rows bound later get
        // their state from RenderItem.
        foreach (var child in _itemList.GetChildren())
        {
            var itemButton = child.asButton;
            if (itemButton != null)
            {
                // Ê¹ÓÃmodeÀ´±íÊ¾ê²»¿ÉÓÑØÐÐ²Ù×÷
                itemButton.grayed = false;
                itemButton.touchable = true; // ¿Éï¿½Ù²é¿´ÐÅÏ¢
            }
        }
    }
    /// <summary>
    /// Clears the popup filters and the sub-type choice without reloading. LoadItemList calls it on
    /// an explicit category and OnHide calls it on hide.
    /// </summary>
    public void ResetAllFilters()
    {
        _filterLockApplied = false;
        _filterLockWantLocked = false;
        _filterEquipedApplied = false;
        _filterAttrTypes.Clear();
        _filterPassiveId = null;
        _filterIndex = -1;
        _filterAllButton.selected = true;
        ResetFilterButton(_filterListWeapon);
        ResetFilterButton(_filterListArmor);
        ResetFilterButton(_filterListAccessory);
        // Cleared before the static window is hidden, so HideStaticEquipInfoWindow finds no button
        // to deselect.
        _curSelectButton = null;
        HideEquipInfoStatic();
    }
    /// <summary>
    /// Ê¹ÓÃØ³ÐèÒªÉèÖÃµ±Ç°ÐÐ¶¯½ÇÉ«Ê¹ï¿½ºó°²×°×°±¸
    /// </summary>
    /// <param name="fighter">current fighter</param>
    public void SetCurrentFighter(FighterObject fighter)
    {
        // Read by RenderItem, SortItems, hover comparison and ToggleEquip; null turns off all
        // role-restriction checks.
        _curFighterObj = fighter;
    }
    public void LoadItemList(int type = -1)
    {
        // The count covers all equipment, whatever filter or view is active.
        RefreshItemMaxNum();
        // È·¶¨²ÙÈÏÎªÒÑÕ¹Ê¾µÄÆ·ÖÖ
        if (type == -1) type = _currentFilter; else { ResetAllFilters(); _currentFilter = type; }
        _filterController.selectedIndex = type;

        // ¸ï¿½ï¿½Ä¬ÏÏÔÊ¾ÎïÆ·
        if (type >= 0 && type < 3)
        {

            // ×°±¸¸ï¿½ï¿½
            var all = ItemManager.Instance.GetAllEquipment();
            // ï¿½Ú¼ï¿½ï¿½ï¿½ÉŒï¿½Ç°×¢ï¿½ï¿½ SortItems ï¿½ï¿½ï¿½ï¿½ï¿½ğ£¬ï¿½á¹©ï¿½ï¿½ï¿½Ðµï¿½ sortType ï¿½ï¿½ isAscending
            var sortedAll = SortItems(all);

            // Items are appended in sorted order, so the filtered list keeps the order that
            // SortItems produced.
            var filtered = new List<EquipmentObject>();
            foreach (var obj in sortedAll)
            {
                cfg.Item.EquipmentDetail getDetail = LubanManager.Instance.GetEquipmentDetail(obj.Id);
                cfg.Item.EquipmentStatDetail getstatDetail = LubanManager.Instance.GetEquipStatDetail(getDetail.IdEqType);
                // Each item's category comes from its stat detail, which is reached through its
                // equipment detail's IdEqType.
                if (getstatDetail.EqType != type)
                {
                    continue;
                }

                // ×ÓÀàï¿½Ë¥ï¿½ 0-9Îªï¿½ï¿½±ø£ï¿½10-19ÎªÒ£×°£ï¿½20-29ÎªÊ×ÊÎ
                if (_filterIndex != -1 && getstatDetail.DetailType != _filterIndex)
                {
                    continue;
                }

                // ¾«ÁéËø²»를¸ï¿½ï¿½ï¿½
                if (_filterLockApplied && !obj.IsLock)
                {
                    continue;
                }
                // ÒÑ×°µÈÂÊï¿½Ë¥ï¿½
                if (_filterEquipedApplied && obj.CurrentEquipFighterId == null)
                {
                    continue;
                }
                // ¸½Î¬Ö÷¹Ø¸ï¿½ï¿½×¥
                if (_filterAttrTypes != null && _filterAttrTypes.Count > 0)
                {
                    bool has = false;
                    if (obj.BaseStat != null)
                    {
                        HashSet<cfg.Fighter.StatisticType> matched = null;
                        // Ö÷ï¿½Ô´ï¿½
                        if (obj.BaseStat.Attributes != null)
                        {
                            for (int i = 0; i < obj.BaseStat.Attributes.Count; i++)
                            {
                                var t = obj.BaseStat.Attributes[i].Type;
                                if (_filterAttrTypes.Contains(t))
                                {
                                    // The set is allocated on the first hit only, so matched stays
                                    // null when nothing matches and has stays false.
                                    matched ??= new HashSet<cfg.Fighter.StatisticType>();
                                    matched.Add(t);
                                }
                            }
                        }
                        // Ð¡ï¿½ÔµÎ»ï¿½
                        if (obj.BaseStat.ExtraAttr != null)
                        {
                            for (int i = 0; i < obj.BaseStat.ExtraAttr.Count; i++)
                            {
                                var t = obj.BaseStat.ExtraAttr[i].Type;
                                if (_filterAttrTypes.Contains(t))
                                {
                                    matched ??= new HashSet<cfg.Fighter.StatisticType>();
                                    matched.Add(t);
                                }
                            }
                        }
                        // ï¿½ï¿½ï¿½ï¿½Æ¥ï¿½ä²»ï¿½ë¡°È«ï¿½ï¿½ï¿½ï¿½ï¿½Ô±ï¿½ï¿½ï¿½ï¿½ï¿½
                        if (matched != null)
                        {
                            // Checks that the wanted set is a subset of matched; one missing type
                            // rejects the item.
                            bool allMatch = true;
                            foreach (var want in _filterAttrTypes)
                            {
                                if (!matched.Contains(want)) { allMatch = false; break; }
                            }
                            has = allMatch;
                        }
                    }
                    if (!has) continue;
                }
                // ÌØÊâ±»ï¿½Ë
                if (_filterPassiveId.HasValue && obj.PassiveIndex != _filterPassiveId.Value)
                {
                    continue;
                }
                // Reaching this point means the item passed every active filter, including the
                // passive check above.
                filtered.Add(obj);
            }

            // ï¿½ï¿½ï¿½ï¿½_displayedEquipment
            _displayedEquipment = filtered;
            // Both fields must be set before numItems, because setting numItems makes the list
            // call RenderItem, which reads them.
            _usingEquipmentView = true;
            _itemList.numItems = _displayedEquipment.Count;
            // Clearing the selection keeps a highlighted row from carrying over onto different
            // data after the reload.
            _itemList.ClearSelection();
        }
        // ¸ï¿½ï¿½Ôªï¿½ï¿½ï¿½ï¿½ï¿½ï¿½
        else
        {
            // È«ï¿½ï¿½Ô±ï¿½ï¿½ï¿½ï¿½ï¿½
            var all = ItemManager.Instance.GetAllItem(); // ï¿½ï¿½Ê½½ï¿½ï¿½ <itemId, amount>
            var keys = new List<int>();
            // The item view stores keys only; none of the filters or sort options apply to it.
            foreach (var kv in all) keys.Add(kv.Key);
            // ´ðµzï¿½ï¿½ï¿½Ë²ï¿½
            _displayedItemKeys = keys;
            _usingEquipmentView = false;

            _itemList.numItems = _displayedItemKeys.Count;
            _itemList.ClearSelection();
        }
        // Every reload closes the pinned detail window and deselects its row, since row contents
        // may have shifted.
        HideStaticEquipInfoWindow();
    }
    // ï¿½ï¿½Å£ï¿½ï¿½ï¿½ï¿½ï¿½Ã»Ä¬ï¿½Ï°ï¿½Å¥ÆµÈª
    private void RenderItem(int index, GObject obj)
    {
        // Binds one virtual-list row by index to the current view's data. Both the equipment and
        // the item branch set item.data, which the hover, click and right-click handlers read
        // later.
        var item = obj.asButton;

        if (_usingEquipmentView)
        {
            // Guards against an index outside the stored list, and leaves such a row unchanged.
            if (index < 0 || index >= _displayedEquipment.Count)
                return;

            var equip = _displayedEquipment[index];
            var detail = LubanManager.Instance.GetEquipmentDetail(equip.Id);
            UIUtils.SetIcon(item.GetChild("Comp_Icon").asCom.GetChild("icon").asLoader, detail);
            UIUtils.SetRare(item.GetChild("Comp_Icon").asCom, true, equip.Rare);
            item.GetChild("Text_Level").asTextField.text = equip.Level.ToString();
            item.data = equip;

            // È¥ï¿½ï¿½ï¿½ï¿½ï¿½Ë¥Ë©ï¿½ï¿½ï¿½ï¿½Ë½ÇÉ«ï¿½ï¿½ä°²×°
            if (_curFighterObj != null && equip.IsRestrictedByRole(_curFighterObj))
            {
                // A restricted row is grayed and cannot be touched, so clicks, right-clicks and
                // hovers never reach it.
                item.grayed = true;
                item.touchable = false;
                item.GetController("Equiped").selectedIndex = 0;
            }
            else
            {
                item.grayed = false;
                item.touchable = true;
                item.GetController("New").selectedIndex = equip.IsNew ? 1 : 0;
            }

            // ï¿½Ñ°ï¿½×°ï¿½Ô¿ï¿½ï¿½ï¿½Ë¢ï¿½ï¿½ï¿½Ô»ï¿½ï¿½ì¡´ÒÑ×°Öã¡±ï¿½ï¿½Ç©ï¿½ï¿½Ç©ï¿½ï¿½ŸŒ×°ï¿½ï¿½ï¿½Ë¸ï¿½Í·ï¿½ï¿½
            if (equip.CurrentEquipFighterId != null)
            {
                // The fighter icon is set only when the fighter is found; the Equiped tag is shown
                // either way.
                var fo = FighterManager.Instance.GetFighter(equip.CurrentEquipFighterId);
                item.GetController("Equiped").selectedIndex = 1;
                if (fo != null)
                {
                    var fd = LubanManager.Instance.GetCharacterDetail(fo.Type);
                    item.GetChild("Loader_EquipFighterIcon").asLoader.url = UIPackage.GetItemURL("MainPackage", fd.IconPath);
                }
            }
            else
            {
                // elder icon is not available -> ensure hiding equip icon
                item.GetController("Equiped").selectedIndex = 0;
                // Clearing the URL matters because a reused row may still show a previous item's
                // fighter icon.
                item.GetChild("Loader_EquipFighterIcon").asLoader.url = "";
            }
        }
        else
        {
            // ï¿½ï¿½Æ·ï¿½ï¿½Í¾ï¿½ï¿½Ê¾
            if (index < 0 || index >= _displayedItemKeys.Count)
                return;

            int itemId = _displayedItemKeys[index];
            var detail = LubanManager.Instance.GetItemDetail(itemId);
            item.title = LanguageManager.Instance.GetText(detail.NameKey);
            UIUtils.SetIcon(item.GetChild("Comp_Icon").asCom.GetChild("icon").asLoader, detail);
            UIUtils.SetRare(item.GetChild("Comp_Icon").asCom, true, detail.Rare);
            // In this view data is an item detail rather than an EquipmentObject. Hover therefore
            // does nothing, ToggleEquip returns, and the static window receives a null equipment
            // from its cast.
            item.data = detail;
        }
        // Clearing before adding stops a reused row from piling up duplicate hover handlers.
        item.onRollOver.Clear();
        item.onRollOver.Add(OnItemRollOver);
        item.onRollOut.Clear();
        item.onRollOut.Add(OnItemRollOut);
    }

    // ï¿½×¼ï¿½×°ï¿½ï¿½ï¿½ï¿½Â·ï¿½Î»×¢ï¿½ï¿½ï¿½ó£¬²ï¿½Ú»Ö½ßµï¿½ FighterInfoWindow ï¿½ï¿½ï¿½××¹ï¿½ï¿½p
    private void OnItemRollOver(EventContext context)
    {
        if (_infoWindowStatic) return;
        var sender = context.sender as GObject;
        GButton item = sender?.asButton;
        if (item == null) return;

        var equip = item.data as EquipmentObject;

        if (equip != null)
        {
            if (equip.IsNew)
            {
                // The flag is cleared on the data object, so later renders of this equipment also
                // show it as not new.
                equip.IsNew = false;
                Controller controller = item.GetController("New");
                if (controller != null) controller.selectedIndex = 0;   // ï¿½Ô°ô”¹Û¿ï¿½Ê±ï¿½ï¿½ï¿½ï¿½ï¿½Ë²î£¨Ì¸ï¿½ï¿½µ½ï¿½ï¿½È¾ï¿½ï¿½ï¿½ï¿½ï¿½Îªï¿½ç¿½ï¿½ï¿½
            }
            if (_curFighterObj != null)
            {
                cfg.Item.EquipmentDetail equipmentDetail = LubanManager.Instance.GetEquipmentDetail(equip.Id);
                cfg.Item.EquipmentStatDetail equipStatDetail = LubanManager.Instance.GetEquipStatDetail(equipmentDetail.IdEqType);
                EquipmentObject temp = null;

                // The slot is chosen from EqType; values outside the three groups leave temp null,
                // which gives the single hover window.
                switch ((cfg.Item.EquipmentGroup)equipStatDetail.EqType)
                {
                    case cfg.Item.EquipmentGroup.Weapon:
                        temp = _curFighterObj.Weapon;
                        break;
                    case cfg.Item.EquipmentGroup.Armor:
                        temp = _curFighterObj.Armor;
                        break;
                    case cfg.Item.EquipmentGroup.Accessory:
                        temp = _curFighterObj.Accessory;
                        break;
                }
                if (temp != null)
                {
                    // When the current fighter wears something in the same slot, both pieces are
                    // shown for comparison and the single window is skipped.
                    UIManager.Instance.ShowTwoEquipInfoWindow(equip, temp, item);
                    return;
                }
            }
            UIManager.Instance.ShowHoverEquipInfoWindow(equip, item);
        }
    }

    private void OnItemRollOut(EventContext context)
    {
        // Èç¹ûÒÑï¿½ï¿½½°ï¿½ï¿½Ã£ï¿½ï¿½ë²»³ï¿½ * °ï¿½×¼ï¿½×°ï¿½ï¿½ï¿½ï¿½ï¿½Ô´°¿ï¿½×Ô´ï¿½ï¿½ï¿SheläµÄ¼ï¿½ï¿½ï¿½ï¿½ï¿½ï¿½
        if (_infoWindowStatic) return;
        UIManager.Instance.HideHoverEquipInfoWindows();
    }

    private void OpenDetail(EventContext context)
    {
        // For a click, context.data is the clicked row, which is unlike the roll-over handlers
        // that use context.sender.
        GButton itemSummary = (context.data as GObject)?.asButton;
        if (itemSummary == null) return;

        var equip = itemSummary.data as EquipmentObject;
        if (equip != null && equip.IsNew)
        {
            equip.IsNew = false;
            Controller controller = itemSummary.GetController("New");
            if (controller != null) controller.selectedIndex = 0;
        }

        // ï¿½ï¿½ï¿½ô¾²Ì¬
        if (_curSelectButton != null && _curSelectButton != itemSummary)
            _curSelectButton.selected = false;
        // The previous row is deselected first, so at most one row shows as selected while pinned.
        _curSelectButton = itemSummary;

        ShowEquipInfStatic();
    }

    //ï¿½Ä¾ï¿½Ì¬ï¿½ï¿½ï¿½Ú´ï¿½ï¿½иï¿½ï¿½á¹©ï¿½Ä¶ï¿½
    //p: ï¿½Ä¾ï¿½Ì¬ï¿½ï¿½ï¿½Ú´ï¿½ï¿½á¹©ï¿½Ä¶à¼¶
    private void ShowEquipInfStatic()
    {
        if (_curSelectButton == null) return;
        // The flag is set before showing, so hover events during or after the show are ignored.
        _infoWindowStatic = true;
        UIManager.Instance.ShowStaticEquipInfoWindow(_curSelectButton.data as EquipmentObject, _curFighterObj, _curSelectButton);
    }

    // ï¿½Ş¸Ä´Ë·ï¿½ï¿½ï¿½ï¿½ï¿½ÎªÖ±ï¿½Óµï¿½ï¿½Ã£ï¿½ï¿½ï¿½Òªï¿½ï¿½×ªï¿½ï¿½ï¿½ó¾²Ì¬×·ï¿½ï¿½
    private void HideEquipInfoStatic()
    {
        HideStaticEquipInfoWindow();
    }

    private void HideStaticEquipInfoWindow()
    {
        // The flag is raised around the hide, so HandleStaticEquipInfoClosed ignores any close
        // event raised during it; the state is then reset below instead.
        _suppressStaticCloseSync = true;
        UIManager.Instance.HideStaticEquipInfoWindow();
        _suppressStaticCloseSync = false;

        _infoWindowStatic = false;
        if (_curSelectButton != null)
        {
            _curSelectButton.selected = false;
            _curSelectButton = null;
        }
    }

    private bool _suppressStaticCloseSync = false;

    // ï¿½ï¿½ï¿½Ú¾ï¿½Ì¬ï¿½ï¿½ï¿½ï¿½ï¿½Ø±ÕºóµÄ»Øµï¿½Í¬ï¿½Î»ï¿½×´Ì¬
    private void HandleStaticEquipInfoClosed()
    {
        // Handles closes that this class did not start, and resets the same pinned state that
        // HideStaticEquipInfoWindow resets.
        if (_suppressStaticCloseSync) return;
        _infoWindowStatic = false;
        if (_curSelectButton != null)
        {
            _curSelectButton.selected = false;
            _curSelectButton = null;
        }
    }

    private void RefreshItemMaxNum()
    {
        // For example, 37 pieces of equipment show as "37/99999".
        _textMaxNum.text = $"{ItemManager.Instance.GetAllEquipment().Count}/99999";
    }
    // ï¿½ï¿½/Ð¶ï¿½ï¿½×°ï¿½ï¿½
    // ï¿½ï¿½ï¿½ï¿½ï¿½ï¿½Ó°ï¿½ï¿½UIï¿½ï¿½Ê¾ï¿½ï¿½ï¿½ï¿½ßµï¿½ ï¿½ï¿½ï¿½UnmountEquipment ï¿½ï¿½ ManageEquipment ï¿½ï¿½ï¿½ï¿½logç¿½;
    // ï¿½ï¿½ï¿½×¾ç¾µï¿½ï¿½Ì¿Ë¾ï¿½ï¿½ï¿½Ç·ï¿½ï¿½×°ï¿½ï¿½ï¿½ï¿½ä¼¶ï¿½ï¿½ï¿½Ò£ï¿½Ê¼ï¿½Õ´ï¿½ï¿½ï¿½Øµï¿½Ç°å¡´ï¿½Ò¡ï¿½ï¿½
    private void ToggleEquip(object dat)
    {
        // The right-click handler receives the row button; in item view the data is not an
        // EquipmentObject, so nothing happens.
        EquipmentObject temp = ((GButton)dat).data as EquipmentObject;
        if (temp == null) return;
        // ï¿½ï¿½ï¿½ï¿½ï¿½Ë¥Ë©ï¿½ï¿½ï¿½ï¿½Ë½ï¿½ï¿½ï¿½ä£º½ï¿½Ö¹ï¿½ï¿½ï¿½Ò°ï¿½×°
        if (_curFighterObj != null && temp.IsRestrictedByRole(_curFighterObj))
            return;

        // Equipment without a fighter id is equipped to _curFighterObj, which is passed as is even
        // when null; otherwise the equipment is unequipped.
        if (temp.CurrentEquipFighterId == null)
        {
            ItemManager.Instance.EquipEquipment(temp, _curFighterObj);
        }
        else
        {
            ItemManager.Instance.UnEquipEquipment(temp, true);
        }
    }

    /// Filter Button
    private void OnFilterButtonClick(EventContext context)
    {
        var clickedList = context.sender as GList;
        if (clickedList == null) return;
        int selectedIndex = clickedList.selectedIndex;
        if (selectedIndex == -1) return;
        // The sub-type becomes the category offset plus the clicked index. With _currentFilter 1
        // and the second button clicked, this gives 10 + 1 = 11. A category outside 0 to 2 uses
        // offset 0.
        int[] typeStart = { 0, 10, 20 };
        int baseStart = (_currentFilter >= 0 && _currentFilter < typeStart.Length) ? typeStart[_currentFilter] : 0;
        _filterIndex = baseStart + selectedIndex; //0-2 Weapon,10-12 Armor,20-22 Accessory
        _filterAllButton.selected = false;
        // Passing -1 keeps the category and all popup filters, and only the sub-type changes.
        LoadItemList(-1);
    }
    /// <summary>
    /// Goes back to all sub-types and clears every sub-type button, leaving the popup filters in
    /// place.
    /// </summary>
    private void OnFilterAllButtonClick()
    {
        _filterIndex = -1;
        _filterAllButton.selected = true;
        ResetFilterButton(_filterListWeapon);
        ResetFilterButton(_filterListArmor);
        ResetFilterButton(_filterListAccessory);
        LoadItemList(-1);
    }

    /// <summary>
    /// Deselects only the children that are buttons; other children are skipped.
    /// </summary>
    private void ResetFilterButton(GList filterList)
    {
        if (filterList == null) return;
        foreach (var child in filterList.GetChildren())
        {
            var item = child.asButton;
            if (item != null && item.selected)
            {
                item.selected = false;
            }
        }
    }

    private void ResetSelectState()
    {
        ResetFilterButton(_filterListWeapon);
        ResetFilterButton(_filterListArmor);
        ResetFilterButton(_filterListAccessory);
        _filterIndex = -1;
        _filterAllButton.selected = true;
        _curSelectButton = null;
        HideEquipInfoStatic();
    }

    /// <summary>
    /// ¹ýÆ÷·þÎÝ£ºÊèÐ¡Òø´îÊæ·þ
    /// </summary>
    private void OnBtnFilterClick()
    {
        // Created once, so the apply and reset callbacks are bound only once.
        if (_filterPopup == null)
        {
            _filterPopup = new BagFilterPopup();
            _filterPopup.SetOnApply(OnFilterPopupApply);
            _filterPopup.SetOnReset(OnFilterPopupReset);
        }
        // The lock state is reported as false unless the lock filter is applied. The live
        // attribute set is passed in, and apply stores a copy of what it gets back.
        _filterPopup.Show(_currentFilter,
            _filterLockApplied ? _filterLockWantLocked : false,
            _filterEquipedApplied,
            _filterAttrTypes,
            _filterPassiveId);
    }

    /// <summary>
    /// ±»¹ýÆ÷·þÎÝµÄÉèÖÃÏÂÒÆÈÌÉýÂÙÑÅÍ¨ÕËÒÀÈ»ÏÐ
    /// </summary>
    /// <param name="lockSelected">¾«ÁéËø£ºÒ»¼¶ï¿½ï¿½Ô¥</param>
    /// <param name="equipedSelected">ÍÀÏÃ°²×°£º¶þê¹ï¿½ï¿½Ô¥</param>
    /// <param name="attrs">Íøï¿½ê·¨±ð£ºÉÙö¾¡¼â¼¶ï¿½ï¿½Ô¥ï¿½ï¿½ï¿½üÁãÈé£</param>
    /// <param name="passive">ÊÆ¸÷±»¹ç¾µï¿½ï¿½ñ·´²é£ºÓö·öº®±»ê¹Ó·ï¿½ï¿½·æÈÌ¡ïŒ_</param>
    private void OnFilterPopupApply(bool lockSelected, bool equipedSelected, HashSet<cfg.Fighter.StatisticType> attrs, int? passive)
    {
        _filterLockApplied = lockSelected;
        _filterLockWantLocked = lockSelected;
        _filterEquipedApplied = equipedSelected;
        // Copying keeps the popup's set and this field from sharing one instance, so a later Clear
        // here does not affect the popup.
        _filterAttrTypes = attrs != null ? new HashSet<cfg.Fighter.StatisticType>(attrs) : new HashSet<cfg.Fighter.StatisticType>();
        _filterPassiveId = passive;
        // The default -1 keeps the category and sub-type and re-filters with the new popup values.
        LoadItemList();
    }

    /// <summary>
    /// ²ð¸©¶£ÐÄµùÑÅÍ¨
    /// </summary>
    private void OnFilterPopupReset()
    {
        // Only the popup filters are cleared; the sub-type choice in _filterIndex stays.
        _filterLockApplied = false;
        _filterLockWantLocked = false;
        _filterEquipedApplied = false;
        _filterAttrTypes.Clear();
        _filterPassiveId = null;
        LoadItemList();
    }

    public void HideFilterPopup()
    {
        if (_filterPopup != null)
        {
            _filterPopup.Hide();
        }
    }

    /// <summary>
    /// The popup is hidden and the filters are cleared, which also closes the pinned window, before
    /// the base hide runs.
    /// </summary>
    protected override void OnHide()
    {
        HideFilterPopup();
        ResetAllFilters();
        base.OnHide();
    }

    /// <summary>
    /// Any order change reloads the list, which sorts again with the new direction.
    /// </summary>
    private void SetSortAndRefresh()
    {
        LoadItemList();
    }

    private void OnSortComboBoxChanged()
    {
        // The index is saved and flushed straight away, then the list is reloaded so the new sort
        // applies.
        UnityEngine.PlayerPrefs.SetInt("BagWindow_SortIndex", _sortComboBox.selectedIndex);
        UnityEngine.PlayerPrefs.Save();
        LoadItemList();
    }

    private void LoadSortSettings()
    {
        // Without a saved key, the combo keeps its designed default index.
        if (UnityEngine.PlayerPrefs.HasKey("BagWindow_SortIndex"))
        {
            int sortIndex = UnityEngine.PlayerPrefs.GetInt("BagWindow_SortIndex", 0);
            _sortComboBox.selectedIndex = sortIndex;
        }
    }

    /// <summary>
    /// Sorts a copy, so the list from ItemManager keeps its own order. List.Sort is not stable, so
    /// items that compare equal may change places between loads.
    /// </summary>
    private List<EquipmentObject> SortItems(List<EquipmentObject> items)
    {
        var sortedItems = new List<EquipmentObject>(items);
        // ï¿½ï¿½È¡ï¿½ï¿½ï¿½ò·½Ê½ï¿½ï¿½0=ï¿½ï¿½ï¿½ï¿½ï¿½È£ï¿½1=×°±¸µÈ¼ï¿½ï¿½ï¿½2=Ï¡ï¿½ï¿½ï¿½Èš
        int sortType = _sortComboBox.selectedIndex;
        // ï¿½ï¿½È¡ï¿½ï¿½ï¿½ò·½ÏŸï¿½ï¿½0=ï¿½ï¿½ï¿½ï¿½1=ï¿½Ù¶ï¿½
        bool isAscending = _orderController.selectedIndex == 0;

        // Role-restricted equipment always goes after unrestricted equipment, whatever the
        // direction. Among the rest, for example, ascending by power with a at 50 and b at 80
        // gives -1, so a comes first; descending gives 1, so b comes first.
        sortedItems.Sort((a, b) =>
        {
            // ï¿½ï¿½Ò¼×°ï¿½ï¿½ï¿½ï¿½ï¿½Ô½ï¿½ï¿½ï¿½ï¿½ï¿½ï¿????
            bool aRestricted = _curFighterObj != null && a.IsRestrictedByRole(_curFighterObj);
            bool bRestricted = _curFighterObj != null && b.IsRestrictedByRole(_curFighterObj);
            if (aRestricted != bRestricted)
            {
                return aRestricted ? 1 : -1; // ï¿½ï¿½ï¿½ï¿½ï¿½Ôµ×°å´°
            }

            switch (sortType)
            {
                case 0: // ï¿½ï¿½ï¿½ï¿½ï¿½ï¿½
                    // Sort index 0 compares power first and uses level to break ties, both in the
                    // chosen direction.
                    int powerComparison = a.Power.CompareTo(b.Power);
                    if (powerComparison != 0)
                        return isAscending ? powerComparison : -powerComparison;
                    // ï¿½ï¿½ï¿½ï¿½ï¿½È£ï¿½ï¿½Ù¶È¾ï¿½ï¿½ï¿½×°ï¿½ï¿½ï¿½Ç´ï¿½×¹ï¿½î’äµÈ¼ï¿½ï¿½ï¿½ï¿½ï¿½
                    int levelComparison = a.Level.CompareTo(b.Level);
                    return isAscending ? levelComparison : -levelComparison;
                case 1: // ×°±¸µÈ¼¶
                    // Sort index 1 compares level first and breaks ties by power.
                    int levelComparison2 = a.Level.CompareTo(b.Level);
                    if (levelComparison2 != 0)
                        return isAscending ? levelComparison2 : -levelComparison2;
                    // ï¿½À¼ï¿½×°±¸µÈ¼¶ï¿½ï¿½ï¿½ï¿½ï¿½È¾ï¿½ï¿½ï¿½Ù¶È¾ß·ï¿½ï¿½Ç´ï¿½×¹ï¿½îž…ï¿½Ë¸ï¿½
                    int powerComparison2 = a.Power.CompareTo(b.Power);
                    return isAscending ? powerComparison2 : -powerComparison2;
                case 2: // Ï¡ï¿½ï¿½ï¿½È¡ï¿½ï¿½ä¿‘×¹ï¿½î‚©Î»ï¿½À¹Ò¿ï¿½×·ï¿½×°±¸ï¿½ï¿½ï¿½Èº
                    // Sort index 2 compares rarity first and breaks ties by level.
                    int rareComparison = a.Rare.CompareTo(b.Rare);
                    if (rareComparison != 0)
                        return isAscending ? rareComparison : -rareComparison;
                    // Ï¡ï¿½ï¿½×°±¸ï¿½ï¿½ï¿½ï¿½ï¿½ä¿‘×¹ï¿½î¼ëµ×±ä¼¶ï¿½ï¿½ï¿½ï¿½ï¿½È¡ï¿½ï¿½×·ï¿½ï¿½×°±¸ï¿½ï¿½×¹ï¿½î’Å¾ï¿½ç¡´ï¿½ï¿½
                    int levelComparison3 = a.Level.CompareTo(b.Level);
                    return isAscending ? levelComparison3 : -levelComparison3;
                default:
                    // Any other index treats the items as equal, so only the restriction order
                    // applies.
                    return 0;
            }
        });

        return sortedItems;
    }
}
