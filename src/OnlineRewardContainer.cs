/*
 * Drives the online reward panel with two tabs, one-time and daily, each made of a featured top
 * item plus a list of the other unclaimed rewards. SetMenu binds the FairyGUI children once and
 * routes tab changes into Refresh. Refresh picks the featured reward, initialises the top
 * OnlineRewardItem and resets the list count, and the list renderers then map each cell index onto
 * the unclaimed list with the featured Id removed. Tick pushes elapsed seconds into the top item
 * and the list cells, and OnCurClicked claims the featured reward. The featured detail held by
 * _curItem and the _curIsDaily flag are shared by all of these, so SetMenu must run first and
 * Refresh must run before the lists render.
 */
using System.Collections.Generic;
using cfg.Game;
using UnityEngine;
using FairyGUI;
using cfg.Quest;
using cfg.Item;
using cfg.Prop;

/// <summary>
/// 在线奖励界面的容器脚本（挂载到Menu根 GComponent GameObject）
/// 用于操作FairyGUI中的列表组件
/// </summary>
public class OnlineRewardContainer : MonoBehaviour
{
    /// <summary>
    /// Root component of the panel; SetMenu reassigns it on every call, but child lookups and
    /// handlers are bound only on the first successful call.
    /// </summary>
    public GComponent Menu;

    // UI组件引用（根据实际情况修改名称，FairyGUI中的组件名称）
    private GList _rewardList;
    private GList _dailyRewardList;
    private Controller _typeController;   // 顶部页签控制器：selected=0 一次性 / 1 每日
    private OnlineRewardItem _curItem;     // 顶部展示项（逻辑层/表现层分离）
    private GComponent _curItemComp;       // 顶部展示项的承载 GComponent（傀儡）
    /// <summary>
    /// Set only at the end of SetMenu; while it is false, Refresh and Tick return at once.
    /// </summary>
    private bool _initialized = false;
    private bool _curIsDaily;              // 当前展示项是否为每日类型

    #region 初始化

    public void SetMenu(GComponent menu)
    {
        Menu = menu;
        if (_initialized)
        {
            return;
        }

        _rewardList = menu.GetChild("List_Reward").asList;
        _dailyRewardList = menu.GetChild("List_DailyReward").asList;
        _typeController = menu.GetController("Type");

        // 顶部展示项：唯一一颗关联 List_Reward 的 item，由脚本持有引用
        var curComp = menu.GetChild("Comp_CurItem").asCom;
        // Returning here leaves _initialized false, so Refresh and Tick stay inert and the next
        // SetMenu call repeats every lookup.
        if (curComp == null)
        {
            Debug.LogWarning($"[OnlineRewardContainer] Comp_CurItem not found under Menu");
            return;
        }
        _curItemComp = curComp;
        // A fresh OnlineRewardItem is attached to the top component's GameObject. The null detail
        // gives it a duration of 0, so SetProgress leaves it untouched until Refresh supplies a
        // real detail; the cast only selects the one-time Init overload.
        _curItem = curComp.displayObject.gameObject.AddComponent<OnlineRewardItem>();
        _curItem.Init(curComp, asListItem: false, detail: (OnlineRewardDetail)null);

        // The top item is the only click target that claims rewards here; list cells are made
        // untouchable when OnlineRewardItem is initialised as a list item.
        _curItemComp.onClick.Add(OnCurClicked);

        // 设置列表渲染回调
        if (_rewardList != null)
        {
            // Both lists are filled through these renderers, which FairyGUI calls per cell when
            // Refresh sets numItems.
            _rewardList.itemRenderer = RenderFirstListItem;
        }
        if (_dailyRewardList != null)
        {
            _dailyRewardList.itemRenderer = RenderDailyListItem;
        }
        if (_typeController != null)
        {
            // Every tab switch ends in Refresh, so the tab buttons below only need to change
            // selectedIndex.
            _typeController.onChanged.Add(OnTypeChanged);
        }

        // 顶部页签按钮（默认 FairyGUI GButton 点击即自动切控制器，屏蔽）
        var btn168 = menu.GetChild("n168");
        var btn169 = menu.GetChild("n169");
        if (btn168 != null)
        {
            // With changeStateOnClick off, the button no longer changes state by itself; the
            // handler sets the Type controller directly and skips the assignment when that tab is
            // already selected.
            if (btn168 is GButton b168) b168.changeStateOnClick = false;
            btn168.onClick.Add(() =>
            {
                if (_typeController == null) return;
                if (_typeController.selectedIndex == 0) return;
                _typeController.selectedIndex = 0;
            });
        }
        if (btn169 != null)
        {
            if (btn169 is GButton b169) b169.changeStateOnClick = false;
            btn169.onClick.Add(() =>
            {
                if (_typeController == null) return;
                if (_typeController.selectedIndex == 1) return;
                _typeController.selectedIndex = 1;
            });
        }
        var hoverController = menu.GetController("HoverState");
        if (hoverController != null)
        {
            // HoverState is 1 while the pointer is over the menu and 0 after it leaves.
            menu.onRollOver.Add(() => { hoverController.selectedIndex = 1; });
            menu.onRollOut.Add(() => { hoverController.selectedIndex = 0; });
        }

        _initialized = true;
    }

    private void OnTypeChanged()
    {
        Refresh();
    }

    #endregion

    #region 刷新

    /// <summary>
    /// Fills the top item first and the list count second: the list renderers read the featured
    /// detail back from _curItem to exclude it, so that detail must already be current when
    /// numItems changes.
    /// </summary>
    public void Refresh()
    {
        if (!_initialized)
        {
            return;
        }

        if (OnlineRewardManager.Instance == null)
        {
            return;
        }

        // Any index other than 1, and a missing Type controller, take the one-time branch.
        if (_typeController != null && _typeController.selectedIndex == 1)
        {
            // 每日页签
            var unclaimedDailies = OnlineRewardManager.Instance.GetSortedUnclaimedDailyDetails();
            // When every daily reward is claimed, the pick may come from the full daily table
            // rather than from unclaimedDailies.
            var pickedDaily = PickNearestDaily(unclaimedDailies);
            _curIsDaily = true;
            if (pickedDaily != null)
            {
                _curItem.Init(_curItemComp, asListItem: false, detail: pickedDaily);
                double dailyElapsed = OnlineRewardManager.Instance.GetElapsedDailySeconds();
                bool dailyClaimed = OnlineRewardManager.Instance.IsDailyClaimed(pickedDaily.Id);
                // Elapsed seconds and the claimed flag come from the daily clock; a claimed pick
                // is drawn with status 2, an empty fill and an empty title.
                _curItem.SetProgress(dailyElapsed, dailyClaimed);
            }
            else
            {
                // The cast selects the daily overload, so IsDaily stays true and GetDailyDetail
                // returns null, which the renderers read as no Id to skip.
                _curItem.Init(_curItemComp, asListItem: false, detail: (DailyRewardDetail)null);
                _curItem.SetProgress(0, false);
            }

            if (_dailyRewardList != null)
            {
                // The list shows every unclaimed daily except the featured one: 5 unclaimed with
                // one featured gives 4 cells, while a pick taken from the full table, which only
                // happens when nothing is unclaimed, gives 0 cells.
                int dailyNum = pickedDaily != null ? unclaimedDailies.FindAll(d => d.Id != pickedDaily.Id).Count : unclaimedDailies.Count;
                _dailyRewardList.numItems = 0;
                _dailyRewardList.numItems = dailyNum;
            }
            else
            {
                Debug.LogWarning($"[OnlineRewardContainer] Refresh(daily) _dailyRewardList is null");
            }
        }
        else
        {
            // 一次性页签
            var unclaimed = OnlineRewardManager.Instance.GetSortedUnclaimedDetails();
            var picked = PickNearestFirst(unclaimed);
            _curIsDaily = false;
            if (picked != null)
            {
                _curItem.Init(_curItemComp, asListItem: false, detail: picked);
                double elapsed = OnlineRewardManager.Instance.GetElapsedSeconds();
                bool claimed = OnlineRewardManager.Instance.IsClaimed(picked.Id);
                _curItem.SetProgress(elapsed, claimed);
            }
            else
            {
                _curItem.Init(_curItemComp, asListItem: false, detail: (OnlineRewardDetail)null);
                _curItem.SetProgress(0, false);
            }

            if (_rewardList != null)
            {
                // Same rule for one-time rewards: the featured Id is removed from the count, so 3
                // unclaimed with one featured leaves 2 cells.
                int num = picked != null ? unclaimed.FindAll(d => d.Id != picked.Id).Count : unclaimed.Count;
                _rewardList.numItems = 0;
                _rewardList.numItems = num;
            }
            else
            {
                Debug.LogWarning($"[OnlineRewardContainer] Refresh(first) _rewardList is null");
            }
        }
    }
    /// <summary>
    /// Sets only the one-time top item, the same way as the one-time branch of Refresh, without
    /// touching list counts. It reads OnlineRewardManager.Instance without a null check, so the
    /// manager must exist.
    /// </summary>
    private void RenderCurDisplayFirst(List<OnlineRewardDetail> all)
    {
        if (_curItem == null)
        {
            return;
        }
        _curIsDaily = false;
        var first = PickNearestFirst(all);
        if (first != null)
        {
            _curItem.Init(_curItemComp, asListItem: false, detail: first);
            double elapsed = OnlineRewardManager.Instance.GetElapsedSeconds();
            bool claimed = OnlineRewardManager.Instance.IsClaimed(first.Id);
            _curItem.SetProgress(elapsed, claimed);
        }
        else
        {
            _curItem.Init(_curItemComp, asListItem: false, detail: (OnlineRewardDetail)null);
            _curItem.SetProgress(0, false);
        }
    }

    /// <summary>
    /// Daily counterpart of RenderCurDisplayFirst, using the daily clock and daily claim state.
    /// </summary>
    private void RenderCurDisplayDaily(List<DailyRewardDetail> all)
    {
        if (_curItem == null)
        {
            return;
        }
        _curIsDaily = true;
        var daily = PickNearestDaily(all);
        if (daily != null)
        {
            _curItem.Init(_curItemComp, asListItem: false, detail: daily);
            double elapsed = OnlineRewardManager.Instance.GetElapsedDailySeconds();
            bool claimed = OnlineRewardManager.Instance.IsDailyClaimed(daily.Id);
            _curItem.SetProgress(elapsed, claimed);
        }
        else
        {
            _curItem.Init(_curItemComp, asListItem: false, detail: (DailyRewardDetail)null);
            _curItem.SetProgress(0, false);
        }
    }

    /// <summary>
    /// 选取一次性奖励顶部展示项 data：
    /// (1) 优先在 all（未领取）中，按 Duration 分两组——
    ///     - 已到领取时间：选 Duration 最小者；
    ///     - 未到领取时间：选 Duration 最小者（fillAmount 最大）；
    ///     两组都空时回退 all[0]。
    /// (2) all 为空（已全部领取）：读取全部奖励配置，选 Duration 最大者作为兜底。
    /// </summary>
    private OnlineRewardDetail PickNearestFirst(List<OnlineRewardDetail> all)
    {
        // Elapsed time is read once, so every candidate is compared against the same moment.
        double elapsedFirst = OnlineRewardManager.Instance.GetElapsedSeconds();
        if (all != null && all.Count > 0)
        {
            OnlineRewardDetail minReady = null;
            OnlineRewardDetail minNotReady = null;
            for (int i = 0; i < all.Count; i++)
            {
                var d = all[i];
                if (d == null) continue;
                // Duration is in minutes. With elapsed 320 s, entries of 3 and 5 minutes (180 s,
                // 300 s) are both ready and the 3-minute one wins; with elapsed 100 s and entries
                // of 10 and 15 minutes, none is ready and the 10-minute one is picked. Equal
                // durations keep the earlier entry because the comparisons are strict.
                double dur = d.Duration * 60.0;
                if (elapsedFirst >= dur)
                {
                    if (minReady == null || d.Duration < minReady.Duration)
                        minReady = d;
                }
                else
                {
                    if (minNotReady == null || d.Duration < minNotReady.Duration)
                        minNotReady = d;
                }
            }
            // A ready reward always outranks one still counting, so a claimable entry is what the
            // top item shows. A list holding only null entries falls through to all[0], which is
            // null.
            if (minReady != null) return minReady;
            if (minNotReady != null) return minNotReady;
            // 理论上不会到达这里
            return all[0];
        }

        // 所有一次性奖励已被领取：取全部奖励配置中 Duration 最大者（界面之外所有已计时=full）
        if (OnlineRewardManager.Instance.IsAllFirstClaimed())
        {
            // Fallback used when the list is empty or null and everything is claimed: the largest
            // Duration in the whole table is featured, and the first one enumerated wins ties.
            var table = LubanManager.Instance.GetOnlineRewardTable();
            if (table != null)
            {
                OnlineRewardDetail bestAll = null;
                foreach (var kvp in table)
                {
                    var d = kvp.Value;
                    if (d == null) continue;
                    if (bestAll == null || d.Duration > bestAll.Duration)
                        bestAll = d;
                }
                if (bestAll != null) return bestAll;
            }
        }

        // Null when nothing is unclaimed but not all rewards are claimed, or when the table is
        // missing or empty; Refresh then shows an empty top item.
        return null;
    }

    /// <summary>
    /// 选取每日奖励顶部展示项 data：同一套逻辑
    /// </summary>
    private DailyRewardDetail PickNearestDaily(List<DailyRewardDetail> all)
    {
        // Same selection as PickNearestFirst, but on the daily clock, with the daily all-claimed
        // check and the daily table.
        double elapsedDaily = OnlineRewardManager.Instance.GetElapsedDailySeconds();
        if (all != null && all.Count > 0)
        {
            DailyRewardDetail minReady = null;
            DailyRewardDetail minNotReady = null;
            for (int i = 0; i < all.Count; i++)
            {
                var d = all[i];
                if (d == null) continue;
                double dur = d.Duration * 60.0;
                if (elapsedDaily >= dur)
                {
                    if (minReady == null || d.Duration < minReady.Duration)
                        minReady = d;
                }
                else
                {
                    if (minNotReady == null || d.Duration < minNotReady.Duration)
                        minNotReady = d;
                }
            }
            if (minReady != null) return minReady;
            if (minNotReady != null) return minNotReady;
            return all[0];
        }

        if (OnlineRewardManager.Instance.IsAllDailyClaimed())
        {
            var table = LubanManager.Instance.GetDailyRewardTable();
            if (table != null)
            {
                DailyRewardDetail bestAll = null;
                foreach (var kvp in table)
                {
                    var d = kvp.Value;
                    if (d == null) continue;
                    if (bestAll == null || d.Duration > bestAll.Duration)
                        bestAll = d;
                }
                if (bestAll != null) return bestAll;
            }
        }

        return null;
    }

    #endregion

    #region 列表渲染

    /// <summary>
    /// 一次性奖励列表渲染（只填充未领取的项）
    /// </summary>
    private void RenderFirstListItem(int index, GObject obj)
    {
        // Each cell fetches the sorted unclaimed list again and relies on it matching the list
        // Refresh counted; an empty list leaves the cell as it was.
        var unclaimedAll = OnlineRewardManager.Instance.GetSortedUnclaimedDetails();
        if (unclaimedAll.Count == 0)
            return;
        var comp = obj.asCom;
        if (comp == null)
        {
            Debug.LogWarning($"[OnlineRewardContainer] RenderFirstListItem index={index} obj.asCom is null");
            return;
        }

        // 排除当前展示项：用 Id 精确匹配过滤
        int curFirstId = _curItem != null && _curItem.GetFirstDetail() != null ? _curItem.GetFirstDetail().Id : 0;
        int skipped = 0;
        OnlineRewardDetail pickedFirst = null;
        for (int i = 0; i < unclaimedAll.Count; i++)
        {
            if (unclaimedAll[i].Id == curFirstId)
            {
                skipped++;
                continue;
            }
            // Maps the cell index onto the list with the featured Id removed. For Ids [7, 3, 9, 4]
            // with 3 featured, index 0 gives 7, index 1 gives 9 (i = 2, skipped = 1) and index 2
            // gives 4.
            if (i - skipped == index)
            {
                pickedFirst = unclaimedAll[i];
                break;
            }
        }
        // An index past the remaining entries leaves the cell unchanged apart from the warning.
        if (pickedFirst == null)
        {
            Debug.LogWarning($"[OnlineRewardContainer] RenderFirstListItem index={index} no picked data (curId={curFirstId})");
            return;
        }

        // Cells can be rendered many times, so an existing OnlineRewardItem is reused and
        // re-initialised instead of adding another component.
        var itemComp = comp.displayObject.gameObject.GetComponent<OnlineRewardItem>();
        if (itemComp == null)
            itemComp = comp.displayObject.gameObject.AddComponent<OnlineRewardItem>();
        bool claimedFirst = OnlineRewardManager.Instance.IsClaimed(pickedFirst.Id);
        itemComp.Init(comp, asListItem: true, detail: pickedFirst);
        itemComp.SetProgress(OnlineRewardManager.Instance.GetElapsedSeconds(), claimedFirst);
    }

    /// <summary>
    /// 每日在线奖励列表渲染
    /// </summary>
    private void RenderDailyListItem(int index, GObject obj)
    {
        // Daily twin of RenderFirstListItem: same index mapping, with the featured daily Id
        // skipped and progress taken from the daily clock.
        var unclaimedDaily = OnlineRewardManager.Instance.GetSortedUnclaimedDailyDetails();
        if (unclaimedDaily.Count == 0)
            return;
        var item = obj.asCom;
        if (item == null)
        {
            Debug.LogWarning($"[OnlineRewardContainer] RenderDailyListItem index={index} obj.asCom is null");
            return;
        }

        int curDailyId = _curItem != null && _curItem.GetDailyDetail() != null ? _curItem.GetDailyDetail().Id : 0;
        int skippedD = 0;
        DailyRewardDetail pickedDaily = null;
        for (int i = 0; i < unclaimedDaily.Count; i++)
        {
            if (unclaimedDaily[i].Id == curDailyId)
            {
                skippedD++;
                continue;
            }
            if (i - skippedD == index)
            {
                pickedDaily = unclaimedDaily[i];
                break;
            }
        }
        if (pickedDaily == null)
        {
            Debug.LogWarning($"[OnlineRewardContainer] RenderDailyListItem index={index} no picked data (curId={curDailyId})");
            return;
        }
        var itemComp = item.displayObject.gameObject.GetComponent<OnlineRewardItem>();
        if (itemComp == null)
            itemComp = item.displayObject.gameObject.AddComponent<OnlineRewardItem>();
        bool claimedDaily = OnlineRewardManager.Instance.IsDailyClaimed(pickedDaily.Id);
        itemComp.Init(item, asListItem: true, detail: pickedDaily);
        itemComp.SetProgress(OnlineRewardManager.Instance.GetElapsedDailySeconds(), claimedDaily);
    }


    #endregion

    #region 点击处理

    /// <summary>
    /// 顶部展示项点击：根据 _curIsDaily 分流
    /// </summary>
    private void OnCurClicked()
    {
        // Claims the featured reward of the current tab. Each branch rechecks elapsed time against
        // Duration * 60 before calling the manager, so clicks on an item still counting do
        // nothing. This handler does not call Refresh.
        Debug.Log($"[OnlineRewardContainer] OnCurClicked _curIsDaily={_curIsDaily} _curItem={(_curItem == null ? "null" : "ok")}");
        if (_curItem == null)
        {
            return;
        }

        if (_curIsDaily)
        {
            DailyRewardDetail dailyDetail = _curItem.GetDailyDetail();
            Debug.Log($"[OnlineRewardContainer] dailyDetail={(dailyDetail == null ? "null" : dailyDetail.Id.ToString())} duration={(dailyDetail == null ? "-" : (object)dailyDetail.Duration)}");
            if (dailyDetail == null)
            {
                return;
            }
            // For a 30-minute daily, 1800 s are required, so at 1799.5 s the click returns without
            // claiming.
            double dailyRequired = dailyDetail.Duration * 60.0;
            double elapsedDaily = OnlineRewardManager.Instance.GetElapsedDailySeconds();
            Debug.Log($"[OnlineRewardContainer] daily elapsed={elapsedDaily} required={dailyRequired} claimed={OnlineRewardManager.Instance.IsDailyClaimed(dailyDetail.Id)}");
            if (elapsedDaily < dailyRequired)
            {
                Debug.Log($"[OnlineRewardContainer] guard early-return: elapsed<required");
                return;
            }
            // A null result means the manager granted nothing and no window opens; otherwise the
            // returned reward is shown with the daily title text.
            var claimedDaily = OnlineRewardManager.Instance.TryDailyClaim(dailyDetail.Id);
            Debug.Log($"[OnlineRewardContainer] daily TryDailyClaim result={(claimedDaily == null ? "null" : "ok")}");
            if (claimedDaily != null)
            {
                UIManager.Instance.ShowCommonRewardWindow(claimedDaily, LanguageManager.Instance.GetText("OnlineReward/RewardDaily"));
            }
        }
        else
        {
            OnlineRewardDetail firstDetail = _curItem.GetFirstDetail();
            if (firstDetail == null)
            {
                return;
            }
            double elapsed = OnlineRewardManager.Instance.GetElapsedSeconds();
            double required = firstDetail.Duration * 60.0;
            if (elapsed < required)
            {
                return;
            }
            // Same claim flow for one-time rewards, with the one-time title text.
            var claimed = OnlineRewardManager.Instance.TryClaim(firstDetail.Id);
            if (claimed != null)
            {
                UIManager.Instance.ShowCommonRewardWindow(claimed, LanguageManager.Instance.GetText("OnlineReward/Reward"));
            }
        }
    }

    #endregion

    #region Tick
    
    /// <summary>
    /// Progress is not advanced per frame here; it moves only when Tick is called.
    /// </summary>
    private void Update()
    {
    }

    /// <summary>
    /// 供外部调用，刷新未领取项的进度
    /// </summary>
    public void Tick(double elapsedFirst, double elapsedDaily)
    {
        // Elapsed times come from the caller, not the manager. Only unclaimed details are
        // advanced, and always with claimed = false, so a reward claimed since the last Refresh
        // keeps the look it had then.
        if (!_initialized)
        {
            return;
        }
        if (OnlineRewardManager.Instance == null)
        {
            return;
        }

        // 顶部展示项进度
        if (_curItem != null)
        {
            // _curIsDaily picks which clock drives the top item, matching the detail set by the
            // last Refresh.
            if (_curIsDaily)
            {
                var dailyDetail = _curItem.GetDailyDetail();
                if (dailyDetail != null && !OnlineRewardManager.Instance.IsDailyClaimed(dailyDetail.Id))
                {
                    _curItem.SetProgress(elapsedDaily, false);
                }
            }
            else
            {
                var firstDetail = _curItem.GetFirstDetail();
                if (firstDetail != null && !OnlineRewardManager.Instance.IsClaimed(firstDetail.Id))
                {
                    _curItem.SetProgress(elapsedFirst, false);
                }
            }
        }

        // 一次性列表项进度
        if (_rewardList != null)
        {
            // Only cells carrying an OnlineRewardItem with a one-time detail are updated; other
            // cells are skipped.
            for (int i = 0; i < _rewardList.numItems; i++)
            {
                var item = _rewardList.GetChildAt(i).asCom;
                if (item == null) continue;
                var comp = item.displayObject.gameObject.GetComponent<OnlineRewardItem>();
                if (comp == null) continue;
                var detail = comp.GetFirstDetail();
                if (detail != null && !OnlineRewardManager.Instance.IsClaimed(detail.Id))
                {
                    comp.SetProgress(elapsedFirst, false);
                }
            }
        }

        // 每日列表项进度
        if (_dailyRewardList != null)
        {
            // Same pass for daily cells, on the daily clock.
            for (int i = 0; i < _dailyRewardList.numItems; i++)
            {
                var item = _dailyRewardList.GetChildAt(i).asCom;
                if (item == null) continue;
                var comp = item.displayObject.gameObject.GetComponent<OnlineRewardItem>();
                if (comp == null) continue;
                var detail = comp.GetDailyDetail();
                if (detail != null && !OnlineRewardManager.Instance.IsDailyClaimed(detail.Id))
                {
                    comp.SetProgress(elapsedDaily, false);
                }
            }
        }
    }

    /// <summary>
    /// 内部一次性列表进度更新
    /// </summary>
    private void TickFirstList()
    {
    }

    /// <summary>
    /// 内部每日列表进度更新
    /// </summary>
    private void TickDailyList()
    {
    }

    /// <summary>
    /// 顶部当前项进度更新（一次性）
    /// </summary>
    private void TickFirstCurDisplay()
    {
    }

    /// <summary>
    /// 顶部当前项进度更新（每日）
    /// </summary>
    private void TickDailyCurDisplay()
    {
    }

    #endregion
}
