/*
 * Builds the crafting tab's recipe list from config data, sorts and filters it, and shows the
 * chosen recipe's stats, rarity odds and material needs. It lets the player pick a forge count and
 * passes forge requests to ForgeManager. Selection flows from RefreshEquipmentList through
 * ShowFilterEquipList and SelectFirstEquipment or OnClickEquipment into RefreshEquipmentInfo,
 * which recomputes the maximum count before RefreshMaterialListInfo. The count, its maximum and
 * the selected recipe are shared fields that the buttons, the slider and the forge button all
 * clamp and read. ForgeManager events refresh the queue slots, the progress bar and the auto-sell
 * and salvage ticks.
 */
using DG.Tweening;
using cfg;
using cfg.Camp;
using cfg.Item;
using cfg.Fighter;
using FairyGUI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TabCrafting : TabBase
{
    private GList _equipmentList;
    private GList _equipInfoList;
    private GList _requireMatList;
    private GList _forgingList;
    private GButton _plusButton;
    private GButton _minusButton;
    private GButton _plus10Button;
    private GButton _plus100Button;
    private GButton _maxButton;
    private GButton _forgeButton;
    private GButton _curEquipButton;
    private GLoader _equipIconLoader;
    private GProgressBar _forgeProgress;
    private GComponent _curForgeItem;
    private GSlider _forgeSlider;
    private GTextField _forgeNumberText;
    private Controller _categoryController;
    private Controller _tempChestController;
    private Controller _autoToBagController;
    private Controller _isLegendController;
    private Controller _autoProcessController;
    /// <summary>
    /// The recipe whose details fill the right side; null while nothing is selected, which makes
    /// the info and material refreshes do nothing.
    /// </summary>
    private EquipmentCraftDetail _curEquipCraftDetail;
    /// <summary>
    /// Unfiltered result of the last RefreshEquipmentList, kept so a filter change can be applied
    /// without querying config again.
    /// </summary>
    private List<EquipmentCraftDetail> _allCraftDetails;
    /// <summary>
    /// What the virtual list renders; RenderCraftItem indexes it directly, so numItems must be set
    /// from its Count after every rebuild.
    /// </summary>
    private List<EquipmentCraftDetail> _displayedCraftDetails;
    private List<GButton> _forgeItems = new List<GButton>();
    /// <summary>
    /// Position in _displayedCraftDetails that RenderCraftItem highlights; -1 highlights nothing.
    /// </summary>
    private int _selectedCraftIndex = -1;
    /// <summary>
    /// Chosen forge count, kept between 1 and _maxForgeNumber by ClampForgeNumber, or 0 when
    /// nothing can be forged.
    /// </summary>
    private int _forgeNumber = 1;
    private GList _filterListWeapon;
    private GList _filterListArmor;
    private GList _filterListAccessory;
    private GButton _filterAllButton;
    /// <summary>
    /// -1 means no filter. Otherwise it is a category offset plus a button position, matched
    /// against the stat detail's DetailType.
    /// </summary>
    private int _filterIndex = -1;
    private Transition _dialogOpenTran;
    private Transition _dialogCloseTran;
    private GTextField _dialogText;
    private WindowTempStorage _windowTempStorage;
    /// <summary>
    /// How many of the current recipe the owned materials can pay for, capped at 999.
    /// </summary>
    private int _maxForgeNumber;
    private Coroutine _dialogTimerCoroutine;
    private Coroutine _typeWriterCoroutine;

    /// <summary>
    /// Indexed by rarity slot in RefreshRareProbText: entries 0 to 3 colour the four probability
    /// figures; entry 4 is not read there.
    /// </summary>
    private Color[] _rarityColors = new Color[]
    {
        new Color(1f, 1f, 1f),              // White
        new Color(0.5f, 0.5f, 1f),          // Blue
        new Color(0.8509804f, 0.34117648f, 0.9882353f),     // Purple
        new Color(1f, 0.62352943f, 0.30980393f),            // Yellow
        new Color(1f, 0f, 0f)               // Red
    };

    /// <summary>
    /// InitComponent runs first so every field exists before ForgeManager events can call into the
    /// handlers.
    /// </summary>
    public TabCrafting(GComponent panel)
    {
        _menu = panel;
        InitComponent();

        SubscribeToManagerEvents();
    }
    /// <summary>
    /// Left empty because the ForgeManager subscriptions are made once in the constructor rather
    /// than on each registration.
    /// </summary>
    protected override void RegisterListener() { }
    protected override void UnRegisterListener()
    {
        // Removes the three ForgeManager handlers so the singleton stops calling into this tab
        // after it is torn down.
        UnsubscribeFromManagerEvents();
        base.UnRegisterListener();
    }
    private void InitComponent()
    {
        // Temp Storage
        var windowTempStorage_GCom = _menu.GetChild("Window_TempStorage").asCom;
        _windowTempStorage = new WindowTempStorage(windowTempStorage_GCom);

        _equipmentList = _menu.GetChild("EquipmentList").asList;
        _equipmentList.SetVirtual();
        _equipmentList.itemRenderer = RenderCraftItem;
        _equipmentList.onClickItem.Add(OnClickEquipment);
        _equipmentList.scrollPane.scrollStep = 10;

        _equipInfoList = _menu.GetChild("EquipmentInfoList").asList; // Attribute Only
        _requireMatList = _menu.GetChild("MaterialRequireList").asList;

        // category tab button
        var tabButtonList = _menu.GetChild("CategoryButtonList").asList;
        tabButtonList.onClickItem.Add(RefreshEquipmentList);

        // bottom forge components
        _plusButton = _menu.GetChild("PlusButton").asButton;
        _plusButton.onClick.Add(OnPlusButtonClicked);
        _minusButton = _menu.GetChild("MinusButton").asButton;
        _minusButton.onClick.Add(OnMinusButtonClicked);
        _plus10Button = _menu.GetChild("+10Button").asButton;
        _plus10Button.onClick.Add(OnPlus10ButtonClicked);
        _plus100Button = _menu.GetChild("+100Button").asButton;
        _plus100Button.onClick.Add(OnPlus100ButtonClicked);
        _maxButton = _menu.GetChild("MaxButton").asButton;
        _maxButton.onClick.Add(OnMaxButtonClicked);
        _forgeButton = _menu.GetChild("ForgeButton").asButton;
        _forgeButton.onClick.Add(ForgeItemClicked);
        _forgeProgress = _menu.GetChild("SmithProgressBar").asProgress;
        _forgeProgress.value = 0;
        _forgeProgress.visible = false;

        _forgingList = _menu.GetChild("ForgingList").asList;
        _forgingList.onRightClickItem.Add(OnRightClickForgeItem);

        _forgeSlider = _menu.GetChild("Slider_Build").asSlider;
        _forgeSlider.onChanged.Add(OnSliderChanged);
        _forgeNumberText = _forgeSlider.GetChild("Text_Num").asTextField;
        _forgeSlider.value = 0;

        _equipIconLoader = _menu.GetChild("Loader_SelectEquipment").asLoader; // Selected Item Icon gLoad

        _filterListWeapon = _menu.GetChild("List_WeapFilter").asList;
        _filterListWeapon.onClickItem.Add(OnFilterButtonClick);
        _filterListArmor = _menu.GetChild("List_ArmorFilter").asList;
        _filterListArmor.onClickItem.Add(OnFilterButtonClick);
        _filterListAccessory = _menu.GetChild("List_AccessFilter").asList;
        _filterListAccessory.onClickItem.Add(OnFilterButtonClick);
        _filterAllButton = _menu.GetChild("Btn_FilterAll").asButton;
        _filterAllButton.onClick.Add(OnFilterAllButtonClick);

        // Each tick pair keeps selling and salvaging exclusive for a rarity: toggling sell for
        // rarity 1 also switches salvage off for rarity 1, and the salvage ticks do the reverse.
        // SyncAutoProcessToggles then reads the manager's sets back into all six ticks.
        _menu.GetChild("Btn_TickSellWhite").asButton.onClick.Add(() => { ForgeManager.Instance.ToggleAutoSell(1); ForgeManager.Instance.DisableAutoSalvage(1); SyncAutoProcessToggles(); });
        _menu.GetChild("Btn_TickSellBlue").asButton.onClick.Add(() => { ForgeManager.Instance.ToggleAutoSell(2); ForgeManager.Instance.DisableAutoSalvage(2); SyncAutoProcessToggles(); });
        _menu.GetChild("Btn_TickSellPurple").asButton.onClick.Add(() => { ForgeManager.Instance.ToggleAutoSell(3); ForgeManager.Instance.DisableAutoSalvage(3); SyncAutoProcessToggles(); });
        _menu.GetChild("Btn_TickSalvageWhite").asButton.onClick.Add(() => { ForgeManager.Instance.ToggleAutoSalvage(1); ForgeManager.Instance.DisableAutoSell(1); SyncAutoProcessToggles(); });
        _menu.GetChild("Btn_TickSalvageBlue").asButton.onClick.Add(() => { ForgeManager.Instance.ToggleAutoSalvage(2); ForgeManager.Instance.DisableAutoSell(2); SyncAutoProcessToggles(); });
        _menu.GetChild("Btn_TickSalvagePurple").asButton.onClick.Add(() => { ForgeManager.Instance.ToggleAutoSalvage(3); ForgeManager.Instance.DisableAutoSell(3); SyncAutoProcessToggles(); });
        
        // Controllers
        _categoryController = _menu.GetController("Category");

        _tempChestController = _menu.GetController("TempChest");
        // Switching the temp chest controller resets the temp storage window, clearing its state
        // whenever the chest view changes.
        _menu.GetController("TempChest").onChanged.Add(ResetSecondMenu);

        _isLegendController = _menu.GetController("IsLegend");
        _autoProcessController = _menu.GetController("AutoProcess");
        _autoToBagController = windowTempStorage_GCom.GetController("AutoSendBag");
        // Writes the chosen auto-send option into player data each time the controller changes.
        _autoToBagController.onChanged.Add(OnAutoToBagChanged);

        _dialogOpenTran = _menu.GetTransition("DialogOpen");
        _dialogCloseTran = _menu.GetTransition("DialogClose");
        _dialogText = _menu.GetChild("Text_Dialog").asTextField;
        // Starts in the legend state; RefreshRareProbText sets the real value once a recipe is
        // selected.
        _isLegendController.selectedIndex = 1;
        // Builds the list and selects its first entry; the forge queue and tick states are then
        // drawn so the tab is complete before its first Show.
        RefreshEquipmentList();
        RefreshForgeWaitingList();
        SyncAutoProcessToggles();
    }

    private void SubscribeToManagerEvents()
    {
        // Subscribe to events from ForgeManager
        ForgeManager.Instance.OnForgeQueueChanged += RefreshForgeWaitingList;
        // Progress values arrive on a 0 to 100 scale; see UpdateForgeProgress.
        ForgeManager.Instance.OnForgeProgressUpdated += UpdateForgeProgress;
        ForgeManager.Instance.OnAutoProcessSettingsChanged += SyncAutoProcessToggles;
    }

    private void UnsubscribeFromManagerEvents()
    {
        // Unsubscribe from events from ForgeManager
        ForgeManager.Instance.OnForgeQueueChanged -= RefreshForgeWaitingList;
        ForgeManager.Instance.OnForgeProgressUpdated -= UpdateForgeProgress;
        ForgeManager.Instance.OnAutoProcessSettingsChanged -= SyncAutoProcessToggles;
    }

    public void Show()
    {
        // Each opening starts from a count of 1; the clamp in RefreshEquipmentList's selection
        // path then fits it to the materials.
        _forgeNumber = 1;
        RefreshForgeNumberText();

        // Stops any timer left running so that repeated Show calls never stack two dialog loops.
        if (_dialogTimerCoroutine != null)
        {
            StopCoroutine(_dialogTimerCoroutine);
        }
        _dialogTimerCoroutine = StartCoroutine(DialogTimerRoutine());

        // Loads the saved auto-send choice into the controller so the toggle matches player data.
        _autoToBagController.selectedIndex = PlayerDataManager.Instance.PlayerData.AutoToBag;
        // Rebuilds the list so that changes to building level, unlocks and material counts made
        // while hidden are shown.
        RefreshEquipmentList();
        SyncAutoProcessToggles();
    }
    public void Hide()
    {
        base.Hide();

        // Both dialog coroutines are stopped and nulled so that the next Show starts a fresh timer
        // and no typewriter keeps writing to a hidden panel.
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

        // Returns the temp chest and auto-process panels to their first state for the next
        // opening.
        _tempChestController.selectedIndex = 0;
        _autoProcessController.selectedIndex = 0;
    }

    #region Initialize and Left List

    /// <summary>
    /// Reads the category from the controller, queries the recipes, sorts and filters them, clears
    /// any filter, and selects the first visible recipe.
    /// </summary>
    public void RefreshEquipmentList()
    {
        var category = (CraftType)_categoryController.selectedIndex;
        int buildingLevel = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.BlackSmith);
        int stageProgress = PlayerDataManager.SafePlayerData?.StageProgress ?? 1;
        var bossStage = LubanManager.Instance.GetChapterBossDetail(stageProgress);

        // Sorting uses a key where LockRare 5 becomes 100 and 6 becomes 99, so those come first,
        // then the rest by descending LockRare, then by descending LevelRange. For example, rares
        // 3, 6, 5, 4 sort to 5, 6, 4, 3. Recipes above the BlackSmith level are removed, and
        // LockRare 5 or 6 recipes appear only once IsLegendEquipUnlocked reports them unlocked.
        var CraftDetails = LubanManager.Instance.GetAllEquipmentCraftDetail(category)
            .OrderByDescending(equip => equip.LockRare == 5 ? 100 : equip.LockRare == 6 ? 99 : equip.LockRare)
            .ThenByDescending(equip => equip.LevelRange)
            .Where(equip => equip.UnlockLevel <= buildingLevel)
            .Where(equip => (equip.LockRare != 5 && equip.LockRare != 6) || PlayerDataManager.Instance.IsLegendEquipUnlocked(equip.IdEq))
            .ToList();

        _allCraftDetails = CraftDetails; // 保留一份完整資料
        _filterIndex = -1; // Activate List All
        ShowFilterEquipList();

        SelectFirstEquipment();
    }

    /// <summary>
    /// A filter button click turns the list's button position into a DetailType to match against.
    /// </summary>
    private void OnFilterButtonClick(EventContext context)
    {
        if (context.sender is not GList list || list.selectedIndex == -1)
            return;

        // Each category owns a block of ten DetailType values: category index 1 with button 3
        // gives _filterIndex 13. A category index outside 0 to 2 falls back to offset 0.
        int[] baseIndices = { 0, 10, 20 };
        int baseIndex = _categoryController.selectedIndex;
        int offset = (baseIndex >= 0 && baseIndex < baseIndices.Length) ? baseIndices[baseIndex] : 0;

        _filterIndex = offset + list.selectedIndex;
        // Clears the All button so that only the clicked filter shows as active.
        _filterAllButton.selected = false;
        ShowFilterEquipList();
    }

    private void OnFilterAllButtonClick()
    {
        // Clears every specific filter button in all three lists so none stays lit after All is
        // chosen.
        _filterIndex = -1;
        _filterAllButton.selected = true; // always set
        ResetFilterButton(_filterListWeapon);
        ResetFilterButton(_filterListArmor);
        ResetFilterButton(_filterListAccessory);
        ShowFilterEquipList();
    }

    /// <summary>
    /// Deselects every button child of one filter list; a null list or a child that is not a button
    /// is skipped.
    /// </summary>
    private void ResetFilterButton(GList? filterList)
    {
        if (filterList == null) return;
        foreach (GObject child in filterList.GetChildren())
        {
            GButton btn = child.asButton;
            if (btn != null && btn.selected)
                btn.selected = false;
        }
    }

    /// <summary>
    /// Rebuilds _displayedCraftDetails from _allCraftDetails and resizes the virtual list to match.
    /// </summary>
    private void ShowFilterEquipList()
    {
        if (_allCraftDetails == null)
        {
            // Before any list has been built, this falls back to an empty list so that rendering
            // and Count never see null.
            _displayedCraftDetails = new List<EquipmentCraftDetail>();
        }
        else if (_filterIndex == -1)
        {
            // A copy is made so that filtering later never alters the stored full list.
            _displayedCraftDetails = new List<EquipmentCraftDetail>(_allCraftDetails);
        }
        else
        {
            // Each recipe's equipment detail gives an IdEqType, which gives a stat detail whose
            // DetailType must equal _filterIndex. A missing equipment detail passes -1 on, and a
            // missing stat detail drops the recipe.
            _displayedCraftDetails = _allCraftDetails
                .Select(dat => (detail: dat, extra: LubanManager.Instance
                    .GetEquipStatDetail(LubanManager.Instance
                        .GetEquipmentDetail(dat.IdEq)?.IdEqType ?? -1)))
                .Where(t => t.extra != null && t.extra.DetailType == _filterIndex)
                .Select(t => t.detail)
                .ToList();
        }

        _equipmentList.numItems = _displayedCraftDetails.Count;
        _equipmentList.RefreshVirtualList();
    }

    /// <summary>
    /// Selects data entry 0 and shows its details. An empty list instead clears the whole panel
    /// through ResetState.
    /// </summary>
    private void SelectFirstEquipment()
    {
        if (_displayedCraftDetails == null || _displayedCraftDetails.Count == 0)
        {
            ResetState();
            return;
        }

        var detail = _displayedCraftDetails[0];

        _curEquipCraftDetail = detail;
        _selectedCraftIndex = 0;

        if (_equipmentList.numItems > 0)
        {
            // With a virtual list, child 0 is the first rendered button, not necessarily entry 0
            // of the data; RefreshMaterialListInfo reads the recipe from _curEquipCraftDetail.
            _curEquipButton = _equipmentList.GetChildAt(0)?.asButton; // 取得第 0 個 item
        }

        // Redraws so that entry 0 shows as highlighted now that _selectedCraftIndex is 0.
        _equipmentList.RefreshVirtualList();

        RefreshEquipmentInfo();
        // Resets the count after the refresh; RefreshEquipmentInfo has already worked out the
        // maximum, and RefreshForgeNumberText redraws with the new value.
        _forgeNumber = 1;
        RefreshForgeNumberText();

        // Shows All as the active filter; callers reach here after setting _filterIndex to -1.
        ResetFilterButton(_filterListWeapon);
        ResetFilterButton(_filterListArmor);
        ResetFilterButton(_filterListAccessory);
        if (_filterAllButton != null)
        {
            _filterAllButton.selected = true;
        }
        SyncAutoProcessToggles();
    }

    /// <summary>
    /// The clicked button carries its recipe in data, set by RenderCraftItem, so the click is
    /// resolved without list indices.
    /// </summary>
    private void OnClickEquipment(EventContext context)
    {
        GButton equipButton = (context.data as GObject)?.asButton;

        if (equipButton == null) return;
        if (equipButton.data is not EquipmentCraftDetail detail) return;
        _curEquipButton = equipButton;
        _curEquipCraftDetail = detail;
        _forgeNumber = 1;
        RefreshForgeNumberText();
        // Looked up by reference in the displayed list, so the highlight follows this recipe when
        // buttons are recycled; a recipe not in the list gives -1.
        _selectedCraftIndex = _displayedCraftDetails != null
            ? _displayedCraftDetails.FindIndex(d => d == detail)
            : -1;
        _equipmentList.RefreshVirtualList();
        RefreshEquipmentInfo();
    }

    /// <summary>
    /// Fills the name, type, level, stat rows and rarity text for the current recipe, then
    /// recomputes the maximum count and refreshes the materials.
    /// </summary>
    private void RefreshEquipmentInfo()
    {
        var curCraftDetail = _curEquipCraftDetail;
        if (curCraftDetail == null)
            return;
        EquipmentDetail equipDetail = LubanManager.Instance.GetEquipmentDetail(curCraftDetail.IdEq);
        // Both config lookups are needed: the equipment detail for icon, name and type id, and the
        // stat detail for the DetailType shown as the type text.
        var extraAttribute = LubanManager.Instance.GetEquipStatDetail(equipDetail.IdEqType);

        UIUtils.SetIcon(_equipIconLoader, equipDetail); // set big item icon
        int stageProgress = PlayerDataManager.SafePlayerData?.StageProgress ?? 1;
        var bossStage = LubanManager.Instance.GetChapterBossDetail(stageProgress);
        // The shown level is the chapter boss level capped at LevelRange times 50. LevelRange 2
        // with boss level 80 gives 80; with boss level 130 it gives 100. The same level feeds the
        // stat ranges below.
        int equipLevel = Mathf.Min(bossStage.ChapLevel, curCraftDetail.LevelRange * 50);

        _menu.GetChild("Text_Name").asTextField.text = LanguageManager.Instance.GetText(equipDetail.LangKey);
        _menu.GetChild("Text_Type").asTextField.text = ItemManager.Instance.GetEquipTypeLangText(extraAttribute.DetailType);
        string CraftLevel = LanguageManager.Instance.GetText("BM/CraftLevel");
        _menu.GetChild("Text_WeaponLevel").asTextField.text = CraftLevel + "Lv." + equipLevel.ToString();

        // The info list is rebuilt from pooled items in order: legend rows, base stat block,
        // legend or hint line, then extra stat block.
        _equipInfoList.RemoveChildrenToPool();
        // LockRare 5 and 6 recipes show their legend passive text when the equipment has one;
        // LockRare 5 first adds a class-restriction row.
        if (curCraftDetail.LockRare == 5 || curCraftDetail.LockRare == 6)
        {
            if (equipDetail.LegendPassiveId != 0)
            {
                PassiveDetail? passive = LubanManager.Instance.GetPassiveDetail(equipDetail.LegendPassiveId);
                if (curCraftDetail.LockRare == 5)
                {
                    var ClassTip = FairyGUI.UIPackage.GetItemURL("MainPackage", "PassiveDesc");
                    var topicText = _equipInfoList.AddItemFromPool(ClassTip).asCom;
                    var ecsName = LanguageManager.Instance.GetText("Equip/ClassOnly");
                    // The class comes from the thousands digit of IdEq: IdEq 23456 gives 23 mod 10
                    // = 3, which GetBaseClass maps to Priest.
                    int classType = (curCraftDetail.IdEq / 1000) % 10;
                    CharacterTypes baseClass = GetBaseClass(classType);
                    var ecsClassName = LanguageManager.Instance.GetText($"Char/{baseClass}");

                    topicText.GetChild("TopicText").asTextField.text = string.Format(ecsName, ecsClassName);
                }
                var legendText = _equipInfoList.AddItemFromPool(FairyGUI.UIPackage.GetItemURL("MainPackage", "PassiveDesc")).asCom;

                legendText.GetChild("TopicText").asTextField.text = LanguageManager.Instance.GetText(passive.DescKey);
            }
        }

        // LockRare 0 shows the full span from param rare 1 up to the display rarity 5 value; any
        // other LockRare uses one fixed param rare for both ends, so low and high come from the
        // same rarity.
        int paramRareLow = curCraftDetail.LockRare == 0 ? 1 : EquipmentStat.GetParamRareForLockRare(curCraftDetail.LockRare);
        int paramRareHigh = curCraftDetail.LockRare == 0 ? EquipmentStat.GetParamRareForDisplayRare(5) : EquipmentStat.GetParamRareForLockRare(curCraftDetail.LockRare);
        EquipmentStat lowStats = EquipmentStat.GetLowestStat(curCraftDetail.IdEq, equipLevel, paramRareLow);
        EquipmentStat highStats = EquipmentStat.GetHighestStat(curCraftDetail.IdEq, equipLevel, paramRareHigh);

        RefreshAttributes(lowStats, highStats);

        if (equipDetail.EqRarity == 1)
        {
            var equipLegendNameItemURL = FairyGUI.UIPackage.GetItemURL("MainPackage", "BM_TextItemLegend");
            GComponent equipLegendNameItem = _equipInfoList.AddItemFromPool(equipLegendNameItemURL).asCom;
            LanguageManager.Instance.UpdateObjectText(equipLegendNameItem);
        }
        else
        {
            var equipAttrText = FairyGUI.UIPackage.GetItemURL("MainPackage", "BM_TextItem");
            _equipInfoList.AddItemFromPool(equipAttrText).asCom.GetChild("Text").asTextField.text = LanguageManager.Instance.GetText("BM/AttrHint");
        }

        RefreshExtraAttributes(lowStats, highStats);

        // The maximum and the clamp are redone here because material counts or the recipe may have
        // changed since the last pass.
        _maxForgeNumber = Mathf.Min(999, CalculateMaxForgeNumber(curCraftDetail));
        _forgeNumber = ClampForgeNumber(_forgeNumber);

        RefreshRareProbText();
        RefreshForgeNumberText();
        // Runs last so that the material rows and forge button use the count clamped just above.
        RefreshMaterialListInfo();  // Refresh Forge Button
    }

    /// <summary>
    /// Maps the class digit of an equipment id to a class; digits outside 1 to 7 give None.
    /// </summary>
    private CharacterTypes GetBaseClass(int index)
    {
        return index switch
        {
            1 => CharacterTypes.Warrior,
            2 => CharacterTypes.Mage,
            3 => CharacterTypes.Priest,
            4 => CharacterTypes.Archer,
            5 => CharacterTypes.Thief,
            6 => CharacterTypes.Orcish,
            7 => CharacterTypes.Elf,
            _ => CharacterTypes.None
        };
    }

    /// <summary>
    /// Virtual list renderer: buttons are reused for different rows, so every property, including
    /// selection, is set on each call.
    /// </summary>
    private void RenderCraftItem(int index, GObject obj)
    {
        GButton btn = obj.asButton;
        var detail = _displayedCraftDetails[index];
        EquipmentDetail equipDetail = LubanManager.Instance.GetEquipmentDetail(detail.IdEq);

        UIUtils.SetIcon(btn.GetChild("Comp_Icon").asCom.GetChild("icon").asLoader, equipDetail);
        UIUtils.SetRare(btn.GetChild("Comp_Icon").asCom, true, detail.LockRare);
        UIUtils.SetRank(btn.GetChild("Comp_Icon").asCom, detail.LevelRange);
        // Stored for OnClickEquipment, which reads the recipe back from the clicked button.
        btn.data = detail;
        btn.selected = index == _selectedCraftIndex;
    }

    /// <summary>
    /// Adds one block with one row per base attribute, showing the low to high range and a tooltip.
    /// </summary>
    private void RefreshAttributes(EquipmentStat lowStats, EquipmentStat highStats)
    {
        var itemURL = FairyGUI.UIPackage.GetItemURL("MainPackage", "BM_PrefixTextItem");
        var attrCom = _equipInfoList.AddItemFromPool(itemURL).asCom; // 這個會自動放到 List 最後
        var attrList = attrCom.GetChild("List_Attr").asList;

        attrList.RemoveChildrenToPool();
        // Row i pairs lowStats and highStats by position, so both must list the same attributes in
        // the same order.
        for (int i = 0; i < lowStats.Attributes.Count; i++)
        {
            bool IsPercent = lowStats.Attributes[i].IsPercent;
            var attrItemURL = FairyGUI.UIPackage.GetItemURL("MainPackage", "EquipInfo");
            GComponent attrItem = attrList.AddItemFromPool(attrItemURL).asCom;
            attrItem.GetChild("TopicText").asTextField.text = GetStatString(lowStats.Attributes[i].Type);
            attrItem.GetChild("ValueText").asTextField.text = GetStatRangeString(lowStats.Attributes[i].Value, highStats.Attributes[i].Value, IsPercent);
            attrItem.GetChild("Image_ToolTip").asGraph.tooltips = GetStatInfoString(lowStats.Attributes[i].Type);
        }
        attrList.ResizeToFit(); // 用來重算子列表自己的大小
    }

    /// <summary>
    /// Same layout as RefreshAttributes for extra attributes; nothing is added when the low stats
    /// have none.
    /// </summary>
    private void RefreshExtraAttributes(EquipmentStat lowStats, EquipmentStat highStats)
    {
        if (lowStats.ExtraAttr.Count <= 0)
            return;

        var itemURL = FairyGUI.UIPackage.GetItemURL("MainPackage", "BM_PrefixTextItem");
        var attrCom = _equipInfoList.AddItemFromPool(itemURL).asCom; // 這個會自動放到 List 最後
        var attrList = attrCom.GetChild("List_Attr").asList;

        attrList.RemoveChildrenToPool();
        for (int i = 0; i < lowStats.ExtraAttr.Count; i++)
        {
            bool IsPercent = lowStats.ExtraAttr[i].IsPercent;
            var attrItemURL = FairyGUI.UIPackage.GetItemURL("MainPackage", "EquipInfo");
            GComponent attrItem = attrList.AddItemFromPool(attrItemURL).asCom;
            attrItem.GetChild("TopicText").asTextField.text = GetStatString(lowStats.ExtraAttr[i].Type);
            attrItem.GetChild("ValueText").asTextField.text = GetStatRangeString(lowStats.ExtraAttr[i].Value, highStats.ExtraAttr[i].Value, IsPercent);
            attrItem.GetChild("Image_ToolTip").asGraph.tooltips = GetStatInfoString(lowStats.ExtraAttr[i].Type);
        }
        attrList.ResizeToFit(); // 用來重算子列表自己的大小
    }

    /// <summary>
    /// Shows the four rarity chances for a normal recipe, or switches to the legend state for
    /// LockRare 5 or 6, which have no odds to show.
    /// </summary>
    private void RefreshRareProbText()
    {
        var rareProbText = _menu.GetChild("Text_RareProb").asTextField;
        var curCraftDetail = _curEquipCraftDetail;

        if (curCraftDetail == null || rareProbText == null || _isLegendController == null)
            return;

        if (curCraftDetail.LockRare == 5 || curCraftDetail.LockRare == 6)
        {
            _isLegendController.selectedIndex = 1;
            return;
        }
        _isLegendController.selectedIndex = 0;

        int blackSmithLevel = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.BlackSmith);
        var upgradeDetail = LubanManager.Instance.GetBuildingUpgradeDetail(blackSmithLevel);

        // Needs at least four weights; otherwise the text keeps whatever it showed before.
        if (upgradeDetail?.BmRareProb == null || upgradeDetail.BmRareProb.Count < 4)
            return;

        var probabilities = upgradeDetail.BmRareProb;
        // The total covers every entry, but only the first four are turned into percentages.
        float total = probabilities.Sum();
        float[] percentages = new float[4];
        int roundedSum = 0;

        for (int i = 0; i < 4; i++)
        {
            // Each chance is rounded to one decimal, and the whole-number sum is used to check for
            // drift. Weights 2, 2, 2, 1 (total 7) give 28.6, 28.6, 28.6 and 14.3, which round to
            // 29, 29, 29 and 14, summing to 101.
            percentages[i] = (float)System.Math.Round(probabilities[i] / total * 100f, 1);
            roundedSum += (int)System.Math.Round(percentages[i]);
        }

        // 調整補正，確保總和是 100
        if (roundedSum != 100)
        {
            // The difference goes onto the largest weight, and the first index wins ties. In the
            // example index 0 takes -1 and becomes 27.6.
            int maxIndex = 0;
            for (int i = 1; i < 4; i++)
            {
                if (probabilities[i] > probabilities[maxIndex])
                    maxIndex = i;
            }
            percentages[maxIndex] += (100 - roundedSum);
        }

        var texts = new List<string>();
        // The first three chances are printed as whole numbers and the fourth with one decimal,
        // each wrapped in its rarity colour tag. The example prints 28%, 29%, 29% and 14.3%.
        for (int i = 0; i < 3; i++)
        {
            string hex = TextUtil.ColorToHex(_rarityColors[i]);
            texts.Add($"[color={hex}]{percentages[i]:0}%[/color]");
        }
        string hex4 = TextUtil.ColorToHex(_rarityColors[3]);
        texts.Add($"[color={hex4}]{percentages[3]:0.0}%[/color]");

        rareProbText.text = string.Join(" ", texts);
    }

    /// <summary>
    /// The recipe is read from _curEquipCraftDetail; it is a no-op while no button is selected.
    /// </summary>
    private void RefreshMaterialListInfo()
    {
        if (_curEquipButton == null) return;
        EquipmentCraftDetail? detail = _curEquipCraftDetail;
        var matList = detail.MaterialCraft;

        // The count is re-clamped against the maximum recomputed from current stock, so it never
        // passes what the materials allow.
        int currentNumber = _forgeNumber;
        _maxForgeNumber = Mathf.Min(999, CalculateMaxForgeNumber(detail));
        _forgeNumber = ClampForgeNumber(currentNumber);

        // Rows are rebuilt from the pool each call; one row per material line of the recipe.
        _requireMatList.RemoveChildrenToPool();

        foreach (var mat in matList)
        {
            var itemURL = FairyGUI.UIPackage.GetItemURL("MainPackage", "MaterialIconHolder");
            GComponent btn = _requireMatList.AddItemFromPool(itemURL).asCom;

            cfg.Prop.ItemDetail item = LubanManager.Instance.GetItemDetail(mat.Id);
            UIUtils.SetIcon(btn.GetChild("icon").asLoader, item);
            
            // Owned amounts below the single-craft requirement show in red; the check is against
            // one craft, not the chosen count.
            double currentMaterialQuantity = ItemManager.Instance.GetMaterialQuantity(mat.Id);

            int requiredNumber = mat.Num;
            GTextField curText = btn.GetChild("Text1").asTextField;
            GTextField requiredText = btn.GetChild("Text2").asTextField;

            if (currentMaterialQuantity < requiredNumber)
                curText.text = "[color=#FF0000]" + TextUtil.FormatNumberToKm(currentMaterialQuantity) + "[/color]";
            else
                curText.text = TextUtil.FormatNumberToKm(currentMaterialQuantity);

            requiredText.text = TextUtil.FormatNumberToKm(requiredNumber) ?? "";

            // Handlers are cleared before adding because pooled rows keep listeners from earlier
            // uses; without this one hover would open several windows.
            btn.onRollOver.Clear();
            btn.onRollOver.Add(() => ShowItemInfoWindow(mat.Id, btn));
            
            btn.onRollOut.Clear();
            btn.onRollOut.Add(() => HideItemInfoWindow());
        }

        RefreshForgeNumberText();
    }

    private void ShowItemInfoWindow(int itemIndex, GComponent btn)
    {
        UIManager.Instance.ShowItemInfoWindow(itemIndex, btn);
    }
    
    private void HideItemInfoWindow()
    {
        UIManager.Instance.HideItemInfoWindow();
    }

    // Get Attribute Name String
    private string GetStatString(StatisticType type)
    {
        return LanguageManager.Instance.GetText($"Stat/{type}");
    }
    private string GetStatInfoString(StatisticType type)
    {
        return LanguageManager.Instance.GetText($"StatInfo/{type}");
    }

    /// <summary>
    /// Flat stats show two decimals. Percent stats use the P2 format, which multiplies by 100, so
    /// 0.125 shows as 12.50 with a percent sign.
    /// </summary>
    private string GetStatRangeString(float lowVal, float highVal, bool isPercent)
    {
        if (isPercent == false)
            return $"+{lowVal:F2}~{highVal:F2}";

        return $"+{lowVal:P2}~{highVal:P2}";
    }
    #endregion

    #region Forge UI Buttons
    private void OnPlusButtonClicked()
    {
        UpdateForgeNumber(1);
    }
    private void OnPlus10ButtonClicked()
    {
        UpdateForgeNumber(10);
    }
    private void OnPlus100ButtonClicked()
    {
        UpdateForgeNumber(100);
    }
    /// <summary>
    /// Jumps straight to the maximum; with nothing affordable that maximum is 0, which also
    /// disables the forge button.
    /// </summary>
    private void OnMaxButtonClicked()
    {
        _forgeNumber = _maxForgeNumber;
        RefreshForgeNumberText();
        RefreshMaterialListInfo();
    }

    private void OnMinusButtonClicked()
    {
        UpdateForgeNumber(-1);
    }

    /// <summary>
    /// Steps the count and clamps it: at a maximum of 40, pressing +100 from 15 gives 40, and minus
    /// from 1 stays at 1.
    /// </summary>
    private void UpdateForgeNumber(int delta)
    {
        _forgeNumber = ClampForgeNumber(_forgeNumber + delta);
        RefreshForgeNumberText();
        RefreshMaterialListInfo();
    }

    /// <summary>
    /// Returns 0 when nothing is affordable; otherwise holds the count between 1 and the maximum.
    /// </summary>
    private int ClampForgeNumber(int number)
    {
        if (_maxForgeNumber <= 0)
            return 0;

        return Mathf.Clamp(number, 1, _maxForgeNumber);
    }

    /// <summary>
    /// Draws the count, moves the slider to the count's share of the maximum on a 0 to 100 scale,
    /// and enables the slider and forge button only when a count can be forged.
    /// </summary>
    private void RefreshForgeNumberText()
    {
        _forgeNumberText.text = $"x {_forgeNumber}";

        if (_maxForgeNumber > 0)
        {
            // For example a count of 15 with a maximum of 40 puts the slider at 37.5.
            _forgeSlider.value = (float)_forgeNumber / _maxForgeNumber * 100;
            _forgeSlider.touchable = true;
            _forgeSlider.grayed = false;
        }
        else
        {
            _forgeSlider.value = 0;
            _forgeSlider.touchable = false;
            _forgeSlider.grayed = true;
        }

        if (_forgeButton != null)
        {
            bool canForge = _forgeNumber > 0 && _maxForgeNumber > 0;
            _forgeButton.grayed = !canForge;
            _forgeButton.touchable = canForge;
        }
    }

    private void OnSliderChanged(EventContext context)
    {
        if (context.sender is not GSlider slider || _maxForgeNumber <= 0)
            return;

        // Converts the slider's 0 to 100 position back to a count: 37.5 with a maximum of 40
        // rounds to 15. The clamp keeps the far left at 1 rather than 0.
        _forgeNumber = ClampForgeNumber(Mathf.RoundToInt((float)(slider.value / 100 * _maxForgeNumber)));
        _forgeNumberText.text = $"x {_forgeNumber}";
        RefreshForgeNumberText();
    }

    private void ForgeItemClicked()
    {
        if (_curEquipCraftDetail == null || _forgeNumber <= 0)
            return;

        // After a successful start the count drops to 1; then RefreshEquipmentInfo runs either way
        // and recomputes the maximum from the remaining stock.
        if (ForgeManager.Instance.StartForge(_curEquipCraftDetail.Id, _forgeNumber))
        {
               _forgeNumber = 1;
        }
        // Refresh For MaterilaInventory
        RefreshEquipmentInfo();
    }
    #endregion

    #region Forge Progress Bar

    // 需要在鍛造管理器發出事件時呼叫
    private void RefreshForgeWaitingList()
    {
        IReadOnlyList<ForgeObject> waitingList = ForgeManager.Instance.ForgeQueue;

        // Walks the fixed slots of the forging list, not the queue, so slot i shows queue entry i.
        // Spare slots are blanked and entries beyond the last slot are not shown.
        for (int i = 0; i < _forgingList.numItems; i++)
        {
            GComponent gCom = _forgingList.GetChildAt(i).asCom;

            if (i < waitingList.Count)
            {
                ForgeObject forgeObject = waitingList[i];
                EquipmentDetail equipDetail = LubanManager.Instance.GetEquipmentDetail(forgeObject.EquipId);
                UIUtils.SetIcon(gCom.GetChild("icon").asLoader, equipDetail);
                gCom.GetChild("title").asTextField.text = forgeObject.Number.ToString();
            }
            else
            {
                gCom.GetChild("icon").asLoader.url = null;
                gCom.GetChild("title").asTextField.text = string.Empty;
            }
        }
    }
    private void OnRightClickForgeItem(EventContext context)
    {
        GObject? item = context.data as GObject;
        if (item == null)
            return;

        // The clicked slot's child index is used as the queue index, matching the order
        // RefreshForgeWaitingList fills slots.
        int index = _forgingList.GetChildIndex(item);
        if (index < 0)
            return;

        IReadOnlyList<ForgeObject> queue = ForgeManager.Instance.ForgeQueue;
        // Empty slots past the end of the queue have nothing to cancel.
        if (index >= queue.Count)
            return;

        if (ForgeManager.Instance.CancelForgeAt(index))
        {
            RefreshForgeWaitingList();
            UpdateForgeProgress(0f); // 立即重置進度條
        }
    }
    /// <summary>
    /// Expects values from 0 to 100; the bar is hidden at either end so it only shows during an
    /// active forge.
    /// </summary>
    private void UpdateForgeProgress(float value)
    {
        if (value == 0 || value == 100) _forgeProgress.visible = false;
        else _forgeProgress.visible = true;

        _forgeProgress.value = value;
    }

    #endregion
    /// <summary>
    /// Counts whole crafts the stock can pay for, limited by the scarcest material. Holding 25 of a
    /// material needing 10 and 7 of one needing 3 gives min(2, 2) = 2.
    /// </summary>
    private int CalculateMaxForgeNumber(EquipmentCraftDetail detail)  // 改成看素材能做幾個
    {
        if (detail == null || detail.MaterialCraft == null || detail.MaterialCraft.Count == 0)
            return 0;

        int maxTimes = int.MaxValue;

        foreach (var mat in detail.MaterialCraft)
        {
            int required = mat.Num;
            // Lines requiring zero or less are skipped; if every line is skipped the count stays
            // at int.MaxValue and the method returns 0.
            if (required <= 0) continue;

            int times = Mathf.FloorToInt((float)(ItemManager.Instance.GetMaterialQuantity(mat.Id) / required));
            if (times < maxTimes)
                maxTimes = times;
        }

        if (maxTimes == int.MaxValue)
            return 0;

        return Mathf.Max(0, maxTimes);
    }

    /// <summary>
    /// Reads the manager's auto-sell and auto-salvage rarity sets into the six tick buttons, so the
    /// display always follows the manager, including changes raised by its event.
    /// </summary>
    private void SyncAutoProcessToggles()
    {
        var sellRares = ForgeManager.Instance.AutoSellRares;
        var salvageRares = ForgeManager.Instance.AutoSalvageRares;

        _menu.GetChild("Btn_TickSellWhite").asButton.selected = sellRares.Contains(1);
        _menu.GetChild("Btn_TickSellBlue").asButton.selected = sellRares.Contains(2);
        _menu.GetChild("Btn_TickSellPurple").asButton.selected = sellRares.Contains(3);
        _menu.GetChild("Btn_TickSalvageWhite").asButton.selected = salvageRares.Contains(1);
        _menu.GetChild("Btn_TickSalvageBlue").asButton.selected = salvageRares.Contains(2);
        _menu.GetChild("Btn_TickSalvagePurple").asButton.selected = salvageRares.Contains(3);
    }

    private void OnAutoToBagChanged()
    {
        PlayerDataManager.Instance.SetAutoToBag(_autoToBagController.selectedIndex);
    }

    private void ResetSecondMenu()
    {
        _windowTempStorage.Reset();
    }

    // ------------------------ Dialog UI ------------------------
    private IEnumerator DialogTimerRoutine()
    {
        // Plays a line at once, then another every 15 seconds until Hide or the next Show stops
        // the loop.
        while (true)
        {
            PlayRandomDialog();
            yield return new WaitForSeconds(15f);
        }
    }
    private void PlayRandomDialog()
    {
        // A new line stops any unfinished typewriter so two coroutines never write into the same
        // text field.
        if (_typeWriterCoroutine != null)
        {
            StopCoroutine(_typeWriterCoroutine);
        }

        // Dialog group 2 supplies localisation keys; an empty group plays nothing.
        var dialogList = LubanManager.Instance.GetDialogDetail(2).List;
        if (dialogList.Count > 0)
        {
            int randIdx = Random.Range(0, dialogList.Count);
            string text = LanguageManager.Instance.GetText(dialogList[randIdx]);
            _typeWriterCoroutine = StartCoroutine(ShowTypewriterDialog(text));
        }
    }
    /// <summary>
    /// Clears the selection and detail panel. The OnFilterAllButtonClick call also rebuilds the
    /// displayed list from _allCraftDetails with no filter.
    /// </summary>
    public void ResetState()
    {
        _selectedCraftIndex = -1;
        _curEquipButton = null;
        _curEquipCraftDetail = null;
        _forgeNumber = 1;
        _filterIndex = -1;
        _equipIconLoader.url = null;
        _menu.GetChild("Text_Name").asTextField.text = "";
        _menu.GetChild("Text_Type").asTextField.text = "";
        _menu.GetChild("Text_WeaponLevel").asTextField.text = "";
        _equipInfoList.RemoveChildrenToPool();
        _requireMatList.RemoveChildrenToPool();
        _equipmentList.RefreshVirtualList();
        OnFilterAllButtonClick();
        RefreshForgeNumberText();
    }
    /// <summary>
    /// Opens the bubble, adds one character every 0.05 seconds, waits 5 seconds, then closes it. A
    /// 40-character line takes about 7 seconds in all, inside the 15-second timer.
    /// </summary>
    private IEnumerator ShowTypewriterDialog(string fullText)
    {
        _dialogOpenTran.Play();

        _dialogText.text = "";
        foreach (char c in fullText)
        {
            _dialogText.text += c;
            yield return new WaitForSeconds(0.05f);
        }

        yield return new WaitForSeconds(5f);
        _dialogCloseTran.Play();
        _typeWriterCoroutine = null;
    }
}
