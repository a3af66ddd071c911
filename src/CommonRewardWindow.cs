/*
 * Builds a centred reward popup that shows reward icons in a single list. Each Show method clears
 * the list and refills it with cells made from the MainPackage InStockItem component, using config
 * lookups to fill them. ShowReward and ShowDailyReward read typed reward entries from config rows,
 * while ShowItems and ShowItemsAndFighters take plain tuples from callers. Show and Hide toggle
 * visibility and the Play transition. A click on the close button or anywhere on the pane asks
 * UIManager to hide the window. Daily rewards also read the day's roll from OnlineRewardManager
 * and the player's completed-area count.
 */
using System.Collections.Generic;
using System.Linq;
using cfg.Fighter;
using FairyGUI;

/// <summary>
/// menu and contentPane hold the same component, so visibility changes made through menu act on the
/// displayed pane.
/// </summary>
public class CommonRewardWindow : Window
{
    public GComponent menu;
    private GList _rewardList;
    private GTextField _titleText;
    /// <summary>
    /// Optional transition named Play; it may be null, so Show and Hide check it before use.
    /// </summary>
    private Transition _playTran;

    public CommonRewardWindow(GComponent com)
    {
        menu = com;
        contentPane = com;

        // The pivot goes at the centre, then the pane is offset by half its size so its centre
        // sits at (960, 540); a 600 by 400 pane gets its top-left at (660, 340).
        contentPane.SetPivot(0.5f, 0.5f);
        contentPane.SetXY(960 - 0.5f * contentPane.width, 540 - 0.5f * contentPane.height);

        // If this lookup finds nothing the field stays null, and every fill method then returns
        // early without touching the list.
        _rewardList = com.GetChild("Llist_Reward").asList;
        _titleText = com.GetChild("Text_Title").asTextField;
        _playTran = com.GetTransition("Play");
        
        // The close button is optional; when present it routes to the same hide call as a click on
        // the root pane.
        var closeBtn = com.GetChild("Btn_Close").asButton;
        if (closeBtn != null) closeBtn.onClick.Add(OnCloseClicked);
        com.onClick.Add(OnHitComp);
    }

    /// <summary>
    /// Rebuilds the list from a config reward row, one cell per entry whose Index is 301, 302 or
    /// 401; null entries and other Index values are skipped. A null detail returns before clearing
    /// and leaves the previous cells, while a null RewardList returns after clearing and leaves the
    /// list empty.
    /// </summary>
    public void ShowReward(cfg.Game.OnlineRewardDetail detail)
    {
        if (detail == null || _rewardList == null) return;

        _rewardList.RemoveChildren();

        if (detail.RewardList == null) return;

        foreach (var reward in detail.RewardList)
        {
            if (reward == null) continue;

            // Index 301 entries take Amount and Index from Param, look Index up as an item, and
            // show Amount in the count label.
            if (reward.Index == 301)
            {
                int amount = (int)reward.Param["Amount"];
                int itemId = (int)reward.Param["Index"];

                // Each cell is a fresh button; when the config lookup returns null, the loader url
                // is set to null so the cell shows no icon.
                GButton btn = UIPackage.CreateObject("MainPackage", "InStockItem").asButton;

                GComponent iconComp = btn.GetChild("Comp_Icon").asCom;
                GLoader iconLoader = iconComp.GetChild("icon").asLoader;
                var itemDetail = LubanManager.Instance.GetItemDetail(itemId);
                if (itemDetail != null)
                {
                    UIUtils.SetIcon(iconLoader, itemDetail);
                    UIUtils.SetRare(iconComp, true, itemDetail.Rare);
                }
                else
                {
                    iconLoader.url = null;
                }

                GObject countObj = btn.GetChild("TextCount");
                if (countObj != null)
                {
                    countObj.asTextField.text = amount.ToString();
                }

                // The Equip and Lock controllers are optional on the template; when present both
                // are set to page 0 so every reward cell starts on its first page.
                Controller equipCtr = btn.GetController("Equip");
                if (equipCtr != null) equipCtr.selectedIndex = 0;

                Controller lockCtr = btn.GetController("Lock");
                if (lockCtr != null) lockCtr.selectedIndex = 0;

                _rewardList.AddChild(btn);
            }
            else if (reward.Index == 302)
            {
                // Index 302 entries show an equipment icon with an empty count label.
                int equipIndex = (int)reward.Param["Index"];

                GButton btn = UIPackage.CreateObject("MainPackage", "InStockItem").asButton;

                GComponent iconComp = btn.GetChild("Comp_Icon").asCom;
                GLoader iconLoader = iconComp.GetChild("icon").asLoader;
                var equipDetail = LubanManager.Instance.GetEquipmentDetail(equipIndex);
                if (equipDetail != null)
                {
                    UIUtils.SetIcon(iconLoader, equipDetail);
                    // EqRarity 0 stays 0, 1 becomes 5, and any other value becomes 6, so EqRarity
                    // 2 passes 6 to SetRare.
                    int rare = equipDetail.EqRarity == 0 ? 0 : equipDetail.EqRarity == 1 ? 5 : 6;
                    UIUtils.SetRare(iconComp, false, rare);
                }
                else
                {
                    iconLoader.url = null;
                }

                GObject countObj = btn.GetChild("TextCount");
                if (countObj != null)
                {
                    countObj.asTextField.text = "";
                }

                Controller equipCtr = btn.GetController("Equip");
                if (equipCtr != null) equipCtr.selectedIndex = 0;

                Controller lockCtr = btn.GetController("Lock");
                if (lockCtr != null) lockCtr.selectedIndex = 0;

                _rewardList.AddChild(btn);
            }
            else if (reward.Index == 401)
            {
                // Index 401 entries show a fighter whose icon name is "Icon_" plus the character's
                // Path.
                int fighterId = (int)reward.Param["Index"];

                GButton btn = UIPackage.CreateObject("MainPackage", "InStockItem").asButton;

                GComponent iconComp = btn.GetChild("Comp_Icon").asCom;
                GLoader iconLoader = iconComp.GetChild("icon").asLoader;
                var fighterDetail = LubanManager.Instance.GetCharacterDetail(fighterId);
                if (fighterDetail != null)
                {
                    UIUtils.SetIcon(iconLoader, "Icon_" + fighterDetail.Path);
                    // The Talent param is multiplied by 6 before GetTalentRare, so Talent 2 passes
                    // 12.
                    int talentRare = FighterTalent.GetTalentRare((int)reward.Param["Talent"] * 6);
                    UIUtils.SetRare(iconComp, false, talentRare);
                }
                else
                {
                    iconLoader.url = null;
                }

                GObject countObj = btn.GetChild("TextCount");
                if (countObj != null)
                {
                    countObj.asTextField.text = "";
                }

                Controller equipCtr = btn.GetController("Equip");
                if (equipCtr != null) equipCtr.selectedIndex = 0;

                Controller lockCtr = btn.GetController("Lock");
                if (lockCtr != null) lockCtr.selectedIndex = 0;

                _rewardList.AddChild(btn);
            }
        }
    }

    /// <summary>
    /// Adds one item cell per tuple in enumeration order and shows each count as plain text;
    /// duplicate item indexes each get their own cell. A null sequence returns before clearing; an
    /// empty one leaves the list empty.
    /// </summary>
    public void ShowItems(IEnumerable<(int itemIndex, int count)> items)
    {
        if (items == null || _rewardList == null) return;

        _rewardList.RemoveChildren();

        foreach (var (itemIndex, count) in items)
        {
            GButton btn = UIPackage.CreateObject("MainPackage", "InStockItem").asButton;

            GComponent iconComp = btn.GetChild("Comp_Icon").asCom;
            GLoader iconLoader = iconComp.GetChild("icon").asLoader;
            var itemDetail = LubanManager.Instance.GetItemDetail(itemIndex);
            if (itemDetail != null)
            {
                UIUtils.SetIcon(iconLoader, itemDetail);
                UIUtils.SetRare(iconComp, true, itemDetail.Rare);
            }
            else
            {
                iconLoader.url = null;
            }

            GObject countObj = btn.GetChild("TextCount");
            if (countObj != null)
            {
                countObj.asTextField.text = count.ToString();
            }

            Controller equipCtr = btn.GetController("Equip");
            if (equipCtr != null) equipCtr.selectedIndex = 0;

            Controller lockCtr = btn.GetController("Lock");
            if (lockCtr != null) lockCtr.selectedIndex = 0;

            _rewardList.AddChild(btn);
        }
    }

    /// <summary>
    /// Only a missing list aborts here. The list is cleared whenever it exists, and either sequence
    /// may be null and is then skipped. Fighter cells come before item cells, and each fighter's
    /// talent level is multiplied by 6 for GetTalentRare, so level 3 passes 18.
    /// </summary>
    public void ShowItemsAndFighters(IEnumerable<(int itemIndex, int count)> items, IEnumerable<(int fighterId, int talentLevel)> fighters)
    {
        if (_rewardList == null) return;

        _rewardList.RemoveChildren();

        // Add fighters first
        if (fighters != null)
        {
            foreach (var (fighterId, talentLevel) in fighters)
            {
                GButton btn = UIPackage.CreateObject("MainPackage", "InStockItem").asButton;

                GComponent iconComp = btn.GetChild("Comp_Icon").asCom;
                GLoader iconLoader = iconComp.GetChild("icon").asLoader;
                var fighterDetail = LubanManager.Instance.GetCharacterDetail(fighterId);
                if (fighterDetail != null)
                {
                    UIUtils.SetIcon(iconLoader, "Icon_" + fighterDetail.Path);
                    int talentRare = FighterTalent.GetTalentRare(talentLevel * 6);
                    UIUtils.SetRare(iconComp, false, talentRare);
                }
                else
                {
                    iconLoader.url = null;
                }

                GObject countObj = btn.GetChild("TextCount");
                if (countObj != null)
                {
                    countObj.asTextField.text = "";
                }

                Controller equipCtr = btn.GetController("Equip");
                if (equipCtr != null) equipCtr.selectedIndex = 0;

                Controller lockCtr = btn.GetController("Lock");
                if (lockCtr != null) lockCtr.selectedIndex = 0;

                _rewardList.AddChild(btn);
            }
        }

        // Then add items
        if (items != null)
        {
            foreach (var (itemIndex, count) in items)
            {
                GButton btn = UIPackage.CreateObject("MainPackage", "InStockItem").asButton;

                GComponent iconComp = btn.GetChild("Comp_Icon").asCom;
                GLoader iconLoader = iconComp.GetChild("icon").asLoader;
                var itemDetail = LubanManager.Instance.GetItemDetail(itemIndex);
                if (itemDetail != null)
                {
                    UIUtils.SetIcon(iconLoader, itemDetail);
                    UIUtils.SetRare(iconComp, true, itemDetail.Rare);
                }
                else
                {
                    iconLoader.url = null;
                }

                GObject countObj = btn.GetChild("TextCount");
                if (countObj != null)
                {
                    countObj.asTextField.text = count.ToString();
                }

                Controller equipCtr = btn.GetController("Equip");
                if (equipCtr != null) equipCtr.selectedIndex = 0;

                Controller lockCtr = btn.GetController("Lock");
                if (lockCtr != null) lockCtr.selectedIndex = 0;

                _rewardList.AddChild(btn);
            }
        }
    }

    /// <summary>
    /// Rebuilds the list from a daily reward row, handling Index 101 item entries and Index 102
    /// equipment entries. A null detail returns before clearing; a null RewardList returns after
    /// clearing.
    /// </summary>
    public void ShowDailyReward(cfg.Game.DailyRewardDetail detail)
    {
        if (detail == null || _rewardList == null) return;

        _rewardList.RemoveChildren();

        if (detail.RewardList == null) return;

        // roll is null when OnlineRewardManager has no instance or returns no roll for this Id;
        // the 102 branch then has no equipment id and shows an empty icon.
        var roll = OnlineRewardManager.Instance != null
            ? OnlineRewardManager.Instance.GetDailyRoll(detail.Id)
            : null;

        foreach (var reward in detail.RewardList)
        {
            if (reward == null) continue;

            if (reward.Index == 101)
            {
                int itemIndex = (int)reward.Param["Index"];
                int baseAmount = (int)reward.Param["Amount"];
                int displayAmount = baseAmount;

                // Only item index 2 scales: the shown amount is the base times one plus the
                // completed-area count, so a base of 50 with 3 completed areas shows 200. Only the
                // displayed text changes.
                if (itemIndex == 2)
                {
                    int numAreaComplete = GetCompletedAreaCount();
                    displayAmount = baseAmount * (1 + numAreaComplete);
                }

                GButton btn = UIPackage.CreateObject("MainPackage", "InStockItem").asButton;

                GComponent iconComp = btn.GetChild("Comp_Icon").asCom;
                GLoader iconLoader = iconComp.GetChild("icon").asLoader;
                var itemDetail = LubanManager.Instance.GetItemDetail(itemIndex);
                if (itemDetail != null)
                {
                    UIUtils.SetIcon(iconLoader, itemDetail);
                    UIUtils.SetRare(iconComp, true, itemDetail.Rare);
                }
                else
                {
                    iconLoader.url = null;
                }

                GObject countObj = btn.GetChild("TextCount");
                if (countObj != null)
                {
                    countObj.asTextField.text = displayAmount.ToString();
                }

                Controller equipCtr = btn.GetController("Equip");
                if (equipCtr != null) equipCtr.selectedIndex = 0;

                Controller lockCtr = btn.GetController("Lock");
                if (lockCtr != null) lockCtr.selectedIndex = 0;

                _rewardList.AddChild(btn);
            }
            else if (reward.Index == 102)
            {
                // The Rare param is the default and is replaced by the roll's Rare when a roll
                // exists. The equipment id comes only from the roll, and an id of 0 skips the
                // lookup.
                int rareIndex = (int)reward.Param["Rare"];
                int equipId = roll != null ? roll.EquipId : 0;

                if (roll != null)
                {
                    rareIndex = roll.Rare;
                }

                GButton btn = UIPackage.CreateObject("MainPackage", "InStockItem").asButton;

                GComponent iconComp = btn.GetChild("Comp_Icon").asCom;
                GLoader iconLoader = iconComp.GetChild("icon").asLoader;
                // An equipId of 0 and a failed lookup both clear the icon, and rareIndex is
                // applied only when a detail was found.
                var equipDetail = equipId > 0 ? LubanManager.Instance.GetEquipmentDetail(equipId) : null;
                if (equipDetail != null)
                {
                    UIUtils.SetIcon(iconLoader, equipDetail);
                    UIUtils.SetRare(iconComp, false, rareIndex);
                }
                else
                {
                    iconLoader.url = null;
                }

                GObject countObj = btn.GetChild("TextCount");
                if (countObj != null)
                {
                    countObj.asTextField.text = "";
                }

                Controller equipCtr = btn.GetController("Equip");
                if (equipCtr != null) equipCtr.selectedIndex = 0;

                Controller lockCtr = btn.GetController("Lock");
                if (lockCtr != null) lockCtr.selectedIndex = 0;

                _rewardList.AddChild(btn);
            }
        }
    }

    /// <summary>
    /// Sets the localized text for the key; a null or empty key, or a missing title field, leaves
    /// the current title unchanged.
    /// </summary>
    public void SetTitle(string titleKey)
    {
        if (_titleText == null) return;
        if (string.IsNullOrEmpty(titleKey)) return;
        _titleText.text = LanguageManager.Instance.GetText(titleKey);
    }

    public void Show()
    {
        menu.visible = true;
        if (_playTran != null)
            _playTran.Play();
    }

    /// <summary>
    /// Stops Play before hiding, the reverse of Show's order. Neither Show nor Hide clears the
    /// list, so calling Show without a fill call displays the previous rewards.
    /// </summary>
    public void Hide()
    {
        if (_playTran != null)
            _playTran.Stop();
        menu.visible = false;
    }

    private void OnCloseClicked()
    {
        UIManager.Instance.HideCommonRewardWindow();
    }

    /// <summary>
    /// A click anywhere on the root pane closes the window the same way as the close button.
    /// </summary>
    private void OnHitComp()
    {
        UIManager.Instance.HideCommonRewardWindow();
    }

    /// <summary>
    /// Counts the distinct non-zero Area values across all chapter rows for which the player has
    /// completed every boss. With chapter areas 1, 1, 2 and 0, areas 1 and 2 are checked once each,
    /// so the result is 0 to 2. Returns 0 when there are no chapter rows.
    /// </summary>
    private int GetCompletedAreaCount()
    {
        List<ChapterDetail> chapterDetails = LubanManager.Instance.GetAllChapterDetails();
        if (chapterDetails == null || chapterDetails.Count == 0) return 0;

        int numCompleted = 0;
        // Distinct keeps each area once, so an area spanning several chapters is counted at most
        // once.
        var areaList = chapterDetails.Select(c => c.Area).Distinct();
        foreach (int area in areaList)
        {
            if (area == 0) continue;
            if (PlayerDataManager.Instance.IsAreaAllBossCompleted(area))
                numCompleted++;
        }
        return numCompleted;
    }
}
