/*
 * Runs the shop's runtime state as one persistent scene object: item stock, timed refills, hourly
 * auction slots, the player's sale board, auto-buy choices and a paid refresh counter. Stock is
 * counted per config entry key, but reads, deductions and refunds go through (tableId, cost)
 * groups filtered by the shop building level. Refill deadlines are kept both as game minutes and
 * as wall-clock time; the two advance together because game minutes are saved play time plus real
 * time elapsed since start. FixedUpdate drives refills, Update drives auction refresh once a
 * second, and a shop upgrade event restocks everything and restarts the refill timer. Save code
 * reads state through the Get*SaveData methods and restores it through the Load* methods, which
 * copy their inputs rather than keeping them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cfg.Camp;
using cfg.Item;
using cfg.Shop;
using UnityEngine;

/// <summary>
/// 商店管理器：负责商店库存与定时补货、整点拍卖、玩家上架出售区、自动购买选择、刷新次数计费与存档管理。
/// 核心职责：
/// 1) 按药铺等级配置的补货间隔定时将库存恢复为满量；
/// 2) 与建筑升级事件联动，升级后重置库存并刷新拍卖；
/// 3) 每个整点按权重随机生成拍卖条目；
/// 4) 按 (tableId, cost) 聚合查询、扣减与归还库存。
/// </summary>
public class ShopManager : MonoBehaviour
{
    /// <summary>
    /// Resolves the singleton lazily: it first finds an existing component in the scene, and only
    /// if there is none creates a new GameObject that survives scene loads. Awake then accepts it
    /// as the instance.
    /// </summary>
    public static ShopManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<ShopManager>();
                if (_instance == null)
                {
                    GameObject go = new GameObject("ShopManager");
                    _instance = go.AddComponent<ShopManager>();
                    DontDestroyOnLoad(go);
                }
            }
            return _instance;
        }
    }

    private static ShopManager _instance;

    /// <summary> 下一次补货触发时间（游戏累计分钟）。 </summary>
    public long NextRefillGameMinutes => _nextRefillGameMinutes;

    /// <summary> 拍卖下一刷新时间。 </summary>
    public DateTime AuctionNextRefreshTime => _auctionData.NextRefreshTime;

    /// <summary>
    /// Fixed multiplier applied to every board sale after the building sell bonus; the public
    /// property below exposes the same value for display.
    /// </summary>
    private const float BoardSellingBonus = 3f;
    public float BoardSellingBonusMultiplier => BoardSellingBonus;

    /// <summary>
    /// 商店动态库存：ShopDetail Key -> 数量（补货与购买时会改变）。
    /// </summary>
    public Dictionary<int, int> DynamicStock { get; private set; } = new Dictionary<int, int>();

    /// <summary>玩家上架出售区条目。</summary>
    public List<ShopBoardItemSaveData> BoardItems { get; private set; } = new List<ShopBoardItemSaveData>();

    /// <summary>购物车：暂时扣除库存的商品（(tableId, cost) -> 数量）。</summary>
    public Dictionary<(int tableId, int cost), int> ShoppingCart { get; private set; } = new Dictionary<(int tableId, int cost), int>();

    /// <summary>
    /// Refill deadline in accumulated game minutes. It is compared against GetCurrentGameMinutes to
    /// decide when stock resets to full.
    /// </summary>
    private long _nextRefillGameMinutes;
    /// <summary>
    /// Refill interval in game days, read from the shop level's upgrade config; 0 means refills are
    /// off and FixedUpdate does nothing.
    /// </summary>
    private float _currentRefillInterval;
    /// <summary>
    /// Seconds accumulated since the last refill check, so the check runs at most once per
    /// TickInterval rather than every physics step.
    /// </summary>
    private float _tickAcc;
    /// <summary>
    /// Real-time (realtimeSinceStartup) threshold that throttles auction checks in Update to once
    /// per second.
    /// </summary>
    private float _nextAuctionTickTime;
    private const float TickInterval = 0.2f;
    public const int ShopRefreshBaseCost = 10000;
    public const int ShopRefreshCostStep = 10000;
    public const double ShopRefreshResetIntervalMinutes = 120d;
    /// <summary>
    /// Number of paid refreshes in the current two-hour window; it drives the price in
    /// GetShopRefreshCost and is zeroed when the window expires.
    /// </summary>
    private int _shopRefreshCount;
    /// <summary>
    /// End of the current refresh-count window in game minutes; a value of 0 or below means not yet
    /// initialised.
    /// </summary>
    private double _shopNextResetMinutes;
    /// <summary>
    /// Selected (tableId, cost) pairs for auto-buy. A set, so toggling or loading the same pair
    /// twice keeps one entry.
    /// </summary>
    private readonly HashSet<(int tableId, int cost)> _autoBuyKeys = new HashSet<(int tableId, int cost)>();
    /// <summary>
    /// Wall-clock twin of _nextRefillGameMinutes, used for countdown display. DateTime.MinValue
    /// marks it as never set, which EnsureRefillRefreshed tests.
    /// </summary>
    private DateTime _nextRefillRealTime = DateTime.MinValue;
    private ShopAuctionSaveData _auctionData = new ShopAuctionSaveData();

    public IReadOnlyList<ShopAuctionSlotSaveData> AuctionItems => _auctionData.Slots;

    /// <summary> 自动购买选中键 (tableId, cost)。 </summary>
    public IReadOnlyCollection<(int TableId, int Cost)> AutoBuyKeys => _autoBuyKeys;

    #region Unity 周期

    /// <summary>
    /// Keeps the first instance and makes it persistent; any later copy destroys its whole
    /// GameObject and returns before touching refill or auction state.
    /// </summary>
    private void Awake()
    {
        // 全局单例保护
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (_instance != this)
        {
            // 已存在实例时整体销毁重复的 GameObject
            Destroy(gameObject);
            return;
        }

        // Both calls initialise only when no valid state exists yet, so a later LoadFromSave or
        // LoadAuctionFromSave can still overwrite what is set here.
        EnsureRefillRefreshed();
        EnsureAuctionRefreshed();
    }

    private void OnEnable()
    {
        // Subscription is paired with the removal in OnDisable, so a disabled shop stops reacting
        // to building upgrades.
        EventManager.Instance.RegisterEvent<(BuildingType type, int newLevel)>(EventType.UpgradeBuildingLevel, OnBuildingLevelUpdated);
    }

    private void OnDisable()
    {
        EventManager.Instance.RemoveEvent<(BuildingType type, int newLevel)>(EventType.UpgradeBuildingLevel, OnBuildingLevelUpdated);
    }

    private void OnApplicationQuit()
    {
        // Raises the cart dispose request on quit so listeners can act on cart contents before the
        // game exits.
        EventManager.Instance.InvokeEvent(EventType.ShopCartDisposeRequest);
    }

    private void FixedUpdate()
    {        
        // A zero interval means refills are disabled for the current shop level, so nothing is
        // accumulated.
        if (_currentRefillInterval == 0)
        {
            return;
        }
        // Inside FixedUpdate, Unity returns the fixed timestep for deltaTime, so the accumulator
        // grows one physics step at a time until it reaches 0.2 seconds.
        _tickAcc += Time.deltaTime;
        if (_tickAcc < TickInterval)
        {
            return;
        }

        // The refill check itself works on game minutes, not on the accumulated seconds; the
        // accumulator only limits how often it runs.
        TickRefillByTime(_tickAcc);
        _tickAcc = 0f;
    }

    private void Update()
    {
        // Uses realtimeSinceStartup so the once-per-second auction tick is unaffected by time
        // scale.
        if (Time.realtimeSinceStartup < _nextAuctionTickTime)
            return;
        
        // The next threshold is set before the work, so a slow refresh cannot trigger back-to-back
        // ticks.
        _nextAuctionTickTime = Time.realtimeSinceStartup + 1f;
        
        EnsureAuctionRefreshed();
        // Fires every second whether or not the auction changed, so countdown UI can redraw.
        EventManager.Instance.InvokeEvent(EventType.AuctionTimerTick);
    }
    #endregion
    
    #region 补货与查询

    /// <summary>
    /// 若尚未设置下一次补货时间，则按当前补货间隔初始化。
    /// </summary>
    public void EnsureRefillRefreshed()
    {
        // Only initialises; once both deadlines exist this does nothing, so it never pushes an
        // existing refill further away.
        if (_nextRefillRealTime != DateTime.MinValue && _nextRefillGameMinutes > 0)
            return;
        RecalculateRefillInterval();
        SetNextRefillFromNow(ComputeRefillGameMinutes());
    }

    /// <summary>当前累计游戏时长（分钟）：PlayTime + (Now - StartTime)。</summary>
    private static long GetCurrentGameMinutes()
    {
        PlayerData pd = PlayerDataManager.Instance.PlayerData;
        // Example: PlayTime of 3 hours and a StartTime 20 minutes ago give 200 minutes. Because
        // real elapsed time is added directly, one game minute passes per real minute.
        var elapsed = pd.PlayTime + (DateTime.Now - pd.StartTime);
        return (long)elapsed.TotalMinutes;
    }

    /// <summary>计算补货间隔（游戏分钟）。1游戏日=10真实分钟，SRefillDays=0 时返回 0（停止补货）。</summary>
    private long ComputeRefillGameMinutes()
    {
        // SRefillDays is scaled by 10 to get minutes, so 1.5 days gives 15 minutes; the fraction
        // is truncated by the cast.
        return (long)(_currentRefillInterval * 10f);
    }

    /// <summary>根据当前时间和游戏间隔，设置下一次补货时间。</summary>
    private void SetNextRefillFromNow(long gameMinutesFromNow)
    {
        // The same minute count is added to both the game clock and the wall clock, which works
        // only because the two advance at the same rate.
        _nextRefillGameMinutes = GetCurrentGameMinutes() + gameMinutesFromNow;
        _nextRefillRealTime = DateTime.Now.AddMinutes(gameMinutesFromNow);
    }

    /// <summary>供存档：普通库存副本、下一补货游戏分钟、购物车 (tableId, cost) -> 数量。</summary>
    public (Dictionary<int, int> DynamicStock, long NextRefillGameMinutes, Dictionary<(int tableId, int cost), int> Cart) GetSaveData()
    {
        // The cart and the stock are copied into new dictionaries so later purchases do not alter
        // a snapshot that is waiting to be written.
        var cart = new Dictionary<(int tableId, int cost), int>(ShoppingCart.Count);
        foreach (var kv in ShoppingCart)
            cart[kv.Key] = kv.Value;
        // The refill deadline is saved in game minutes, which stays meaningful across sessions,
        // unlike the wall-clock deadline.
        return (new Dictionary<int, int>(DynamicStock), _nextRefillGameMinutes, cart);
    }

    /// <summary>供存档：玩家上架出售区条目快照。</summary>
    public List<ShopBoardItemSaveData> GetBoardSaveData()
    {
        // A new list that holds the same entry objects, so removing board items later does not
        // change the snapshot's count.
        return new List<ShopBoardItemSaveData>(BoardItems);
    }

    /// <summary>供存档：拍卖快照。</summary>
    public ShopAuctionSaveData GetAuctionSaveData()
    {
        // A deep copy of the slots, so marking a slot purchased afterwards does not change a
        // snapshot already handed out.
        return CloneAuctionData(_auctionData);
    }

    /// <summary>
    /// 从存档快照加载商店状态。若 stock 为 null 或结构与配置不一致，则执行重置与满量库存。
    /// </summary>
    public void LoadFromSave(Dictionary<int, int> stock, long nextRefillGameMinutes,
        Dictionary<(int tableId, int cost), int> cart)
    {
        // The saved dictionary is copied, so the caller keeps ownership of its own instance.
        DynamicStock = stock != null ? new Dictionary<int, int>(stock) : new Dictionary<int, int>();
        var savedKeyCount = stock?.Count ?? 0;

        // The config entry list is the reference set of keys; a save whose key set differs in any
        // way is treated as stale.
        var allShopDetails = LubanManager.Instance.GetAllShopDetails();
        // A single missing or extra key causes a full reset; the counts computed next feed only
        // the log line.
        var needsReset = NeedsShopStockReset(DynamicStock, allShopDetails);

        // 计算匹配细节
        var extraInSave = 0; // 存档中多出来的键数量
        var missingInSave = 0; // 配置中有但存档中没有的键数量
        var matchedCount = 0; // 两边都存在的键数量

        // Counts keys in both directions. A key absent from the save raises missingInSave, and a
        // saved key absent from config raises extraInSave.
        if (stock != null)
        {
            for (var i = 0; i < allShopDetails.Count; i++)
            {
                if (DynamicStock.ContainsKey(allShopDetails[i].Key))
                    matchedCount++;
                else
                    missingInSave++;
            }

            // 检查存档中的键是否都在配置中
            foreach (var savedKey in DynamicStock.Keys)
            {
                var foundInConfig = false;
                for (var i = 0; i < allShopDetails.Count; i++)
                {
                    if (allShopDetails[i].Key == savedKey)
                    {
                        foundInConfig = true;
                        break;
                    }
                }

                if (!foundInConfig)
                    extraInSave++;
            }
        }
        else
        {
            // With no saved stock, every config key counts as missing from the save.
            missingInSave = allShopDetails.Count;
        }

        // The interval must be current before ComputeRefillGameMinutes is used in either branch
        // below.
        RecalculateRefillInterval();
        // A non-positive saved deadline is treated like a bad save: stock is refilled to full and
        // the timer restarts from now.
        if (needsReset || nextRefillGameMinutes <= 0)
        {
            FillFullStockFromConfig();
            SetNextRefillFromNow(ComputeRefillGameMinutes());
        }
        else
        {
            // 正常加载存档：恢复记录的游戏时间 + 重算真实时间
            _nextRefillGameMinutes = nextRefillGameMinutes;
            // The longest valid wait is one full interval from now; a saved deadline further out
            // than that cannot be genuine.
            var maxGameInterval = ComputeRefillGameMinutes();
            // Example: a saved deadline of 500 with 490 game minutes elapsed gives 10, so the
            // wall-clock deadline is set 10 minutes ahead. A negative difference puts it in the
            // past, and the next refill tick refills at once.
            var currentGameDiff = _nextRefillGameMinutes - GetCurrentGameMinutes();
            // Example: a 15-minute interval and a difference of 1000 restart the timer at now plus
            // 15.
            if (currentGameDiff > maxGameInterval)
            {
                // 异常大值保护（如 MaxValue），截断到最大间隔
                SetNextRefillFromNow(maxGameInterval);
            }
            else
            {
                // Here the game deadline is kept as saved and only the wall-clock deadline is
                // rebuilt from it.
                _nextRefillRealTime = DateTime.Now.AddMinutes(currentGameDiff);
            }
        }

        // Clears the accumulated seconds so the first refill check after loading waits a full
        // TickInterval.
        _tickAcc = 0f;
        Debug.Log($"[Shop][LoadFromSave] savedKeyCount={savedKeyCount}, " +
                  $"matchedKeyCount={matchedCount}/{allShopDetails.Count} currentKeys, " +
                  $"missingFromCurrent={extraInSave}, missingFromSave={missingInSave}, " +
                  $"tookReset={needsReset}, reason=" +
                  (stock == null ? "stockIsNull" :
                      extraInSave > 0 ? "saveHasUnknownKeys" :
                      missingInSave > 0 ? "currentKeysNotInSave" : "normal") + ", " +
                  $"nextRefillGameMinutes_in={nextRefillGameMinutes}, nextRefillGameMinutes_set={_nextRefillGameMinutes}");
        // Cart contents represent stock held back from a session that did not finish buying; they
        // are returned to stock below and the cart ends up empty.
        ShoppingCart = cart != null ? new Dictionary<(int, int), int>(cart) : new Dictionary<(int, int), int>();
        if (ShoppingCart.Count > 0)
        {
            int shopLevel = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Shop);
            foreach (var entry in ShoppingCart)
            {
                // Refunds go to the first tier unlocked at the current shop level. This runs after
                // any reset above, so returned amounts are added on top of the stock already set.
                RefundAggregateStock(entry.Key.tableId, entry.Key.cost, entry.Value, shopLevel);
            }
            ShoppingCart.Clear();
        }

        EventManager.Instance.InvokeEvent(EventType.ShopStockChanged);
    }

    /// <summary>
    /// Membership test on the exact (tableId, cost) pair; the same item at a different cost is a
    /// separate selection.
    /// </summary>
    public bool IsAutoBuySelected(int tableId, int cost)
    {
        return _autoBuyKeys.Contains((tableId, cost));
    }

    /// <summary>
    /// Flips membership: a selected pair is removed, an unselected one is added.
    /// </summary>
    public void ToggleAutoBuySelection(int tableId, int cost)
    {
        var key = (tableId, cost);
        if (_autoBuyKeys.Contains(key))
            _autoBuyKeys.Remove(key);
        else
            _autoBuyKeys.Add(key);
    }

    public void ClearAutoBuySelection()
    {
        _autoBuyKeys.Clear();
    }

    public void CommitAutoBuySelection()
    {
    }

    /// <summary>
    /// Replaces the whole selection. Pairs whose item is not unlocked at the current shop level are
    /// dropped, so a loaded selection can shrink after a config change.
    /// </summary>
    public void SetAutoBuySelection(IEnumerable<(int tableId, int cost)> keys)
    {
        _autoBuyKeys.Clear();
        int shopLevel = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Shop);
        foreach (var key in keys)
        {
            if (IsKeyVisibleAtLevel(key.tableId, key.cost, shopLevel))
                _autoBuyKeys.Add(key);
        }
    }

    /// <summary>
    /// True when at least one config entry with this tableId and cost has UnlockLevel at or below
    /// the given level; this is a linear scan of all entries.
    /// </summary>
    private bool IsKeyVisibleAtLevel(int tableId, int cost, int shopLevel)
    {
        var all = LubanManager.Instance.GetAllShopDetails();
        for (int i = 0; i < all.Count; i++)
        {
            var d = all[i];
            if (d.TableId == tableId && d.Cost == cost && d.UnlockLevel <= shopLevel)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns a copy so callers cannot modify the live set.
    /// </summary>
    public List<(int tableId, int cost)> GetAutoBuySaveData()
    {
        return new List<(int tableId, int cost)>(_autoBuyKeys);
    }

    /// <summary>
    /// The saved selection is two parallel lists. Null lists or an empty id list clear the
    /// selection.
    /// </summary>
    public void LoadAutoBuySelection(List<int> tableIds, List<int> costs)
    {
        if (tableIds == null || costs == null || tableIds.Count == 0)
        {
            _autoBuyKeys.Clear();
            return;
        }
        // Pairs are matched by index and truncated to the shorter list; for example 3 ids and 2
        // costs give 2 pairs.
        int count = Mathf.Min(tableIds.Count, costs.Count);
        var keys = new List<(int, int)>(count);
        for (int i = 0; i < count; i++)
            keys.Add((tableIds[i], costs[i]));
        SetAutoBuySelection(keys);
    }

    /// <summary>
    /// Copies the list; a null list gives an empty board.
    /// </summary>
    public void LoadBoardFromSave(List<ShopBoardItemSaveData> items)
    {
        BoardItems = items != null ? new List<ShopBoardItemSaveData>(items) : new List<ShopBoardItemSaveData>();
    }

    /// <summary>
    /// Deep-copies the saved auction, then limits its refresh time so a restored session never
    /// waits past the next top of the hour.
    /// </summary>
    public void LoadAuctionFromSave(ShopAuctionSaveData data)
    {
        _auctionData = CloneAuctionData(data);
        if (_auctionData == null)
        {
            _auctionData = new ShopAuctionSaveData();
        }

        // Example: loading at 14:37 gives a target of 15:00. A saved time of 18:00 is pulled back
        // to 15:00, and a saved time of 14:00 stays and is already due.
        DateTime now = DateTime.Now;
        DateTime targetNextHour = GetNextHour(now);
        if (_auctionData.NextRefreshTime == DateTime.MinValue)
        {
            _auctionData.NextRefreshTime = targetNextHour;
        }
        else if (targetNextHour < _auctionData.NextRefreshTime)
        {
            // Pulling a later saved time back to the next hour covers saves written ahead of the
            // current clock.
            _auctionData.NextRefreshTime = targetNextHour;
        }

        // Regenerates slots if the restored time has passed or the saved slot list was empty.
        EnsureAuctionRefreshed();
    }

    public int GetShopRefreshCount()
    {
        return _shopRefreshCount;
    }

    /// <summary>
    /// Cost grows linearly with refreshes used in the current window. For example, 2 refreshes give
    /// 10000 + 2 × 10000 = 30000.
    /// </summary>
    public int GetShopRefreshCost()
    {
        CheckAndResetShopRefreshIfExpired();
        // The window expiry check runs first, so a price read just after a boundary already uses a
        // count of 0.
        return ShopRefreshBaseCost + _shopRefreshCount * ShopRefreshCostStep;
    }

    /// <summary>
    /// The expiry check runs before incrementing, so the first refresh after a boundary is counted
    /// in the new window.
    /// </summary>
    public void IncreaseShopRefreshCount()
    {
        CheckAndResetShopRefreshIfExpired();
        _shopRefreshCount++;
    }

    /// <returns>距刷新时间重置剩余时间（2小时整点），时间已过则返回 0。</returns>
    public TimeSpan GetShopRefreshRemainingTime()
    {
        // Game minutes are converted as real minutes here, which holds because the game clock
        // advances one minute per real minute.
        CheckAndResetShopRefreshIfExpired();
        long currentMinutes = GetCurrentGameMinutes();
        // An expired window never reaches this point with a negative value, because the check
        // above has already moved the boundary forward; the clamp only guards against rounding.
        TimeSpan remaining = TimeSpan.FromMinutes(_shopNextResetMinutes - currentMinutes);
        return remaining <= TimeSpan.Zero ? TimeSpan.Zero : remaining;
    }
    
    /// <summary>
    /// Only lazily sets the boundary; unlike the other refresh getters, it does not reset an
    /// expired window.
    /// </summary>
    public double GetShopNextResetMinutes()
    {
        EnsureShopRefreshTimerInitialized();
        return _shopNextResetMinutes;
    }

    /// <summary>
    /// 从存档加载商店刷新计数和重置时间。
    /// </summary>
    public void LoadShopRefreshCount(int count, double nextResetMinutes)
    {
        // A negative saved count is raised to 0. The reset time is kept as given, and a value of 0
        // or below is rebuilt on the next expiry check.
        _shopRefreshCount = Mathf.Max(0, count);
        _shopNextResetMinutes = nextResetMinutes;
    }

    /// <summary>
    /// 若 _shopNextResetMinutes 未初始化则按当前时间初始化。
    /// </summary>
    private void EnsureShopRefreshTimerInitialized()
    {
        // 0 or below is the unset marker, since a real boundary is always at least one interval.
        if (_shopNextResetMinutes <= 0)
        {
            _shopNextResetMinutes = GetNextShopResetBoundaryMinutes(GetCurrentGameMinutes());
        }
    }

    /// <summary>
    /// 计算晚于当前时刻、且对齐到 ShopRefreshResetIntervalMinutes 整倍数的边界时间。
    /// 若当前时刻刚好在边界上，返回下一个边界。
    /// </summary>
    private static double GetNextShopResetBoundaryMinutes(double currentMinutes)
    {
        // At the very start of play time the first boundary is the first interval mark, 120.
        if (currentMinutes <= 0)
            return ShopRefreshResetIntervalMinutes;

        // Rounds up to the next multiple of 120. For example, 250 minutes gives ceil(2.08) × 120 =
        // 360.
        double next = Math.Ceiling(currentMinutes / ShopRefreshResetIntervalMinutes) * ShopRefreshResetIntervalMinutes;
        // Exactly on a boundary, rounding up returns the same value; for example, 240 gives 240,
        // which is bumped to 360 so the result is strictly in the future.
        if (next <= currentMinutes)
            next += ShopRefreshResetIntervalMinutes;
        return next;
    }

    /// <summary>
    /// 检查是否到达刷新计数重置边界；到达则重置 _shopRefreshCount 为 0，
    /// 并推进到下一个 2 小时整点边界。
    /// <para>若计时器指向的重置时间距当前时间超过一个完整周期（2 小时），
    /// 视为时间错乱（如修改系统时钟或加载过时存档），
    /// 同样重置 _shopRefreshCount = 0 并重新对齐到下一整点边界。</para>
    /// </summary>
    private void CheckAndResetShopRefreshIfExpired()
    {
        // Whole game minutes are compared with a double boundary, so the window ends as soon as
        // the elapsed minutes reach it.
        long currentMinutes = GetCurrentGameMinutes();

        // An unset boundary starts a fresh window with a zero count.
        if (_shopNextResetMinutes <= 0)
        {
            // 计时器未初始化（极端边界），重置并初始化
            _shopRefreshCount = 0;
            _shopNextResetMinutes = GetNextShopResetBoundaryMinutes(currentMinutes);
            return;
        }

        // 时间错乱检测：计时器指向的重置时间距离当前时间已超过一个周期
        // （说明玩家修改过系统时钟，或加载的存档时间过时）
        if (_shopNextResetMinutes - currentMinutes > ShopRefreshResetIntervalMinutes ||
            currentMinutes >= _shopNextResetMinutes)
        {
            // Reached in two cases. The boundary has passed: 400 minutes against a 360 boundary
            // moves it to 480. Or the boundary is over one interval ahead: 100 minutes against a
            // 360 boundary means the clock or save is out of step, and it is realigned to 120.
            _shopRefreshCount = 0;
            _shopNextResetMinutes = GetNextShopResetBoundaryMinutes(currentMinutes);
        }
    }
    
    /// <summary>
    /// Repairs null data and a null slot list before the checks, so callers can index Slots
    /// afterwards without null tests.
    /// </summary>
    public void EnsureAuctionRefreshed()
    {
        DateTime now = DateTime.Now;
        if (_auctionData == null)
            _auctionData = new ShopAuctionSaveData();
        if (_auctionData.Slots == null)
            _auctionData.Slots = new List<ShopAuctionSlotSaveData>();

        // Regenerates when there are no slots, no refresh time, or the refresh hour has arrived.
        // An empty candidate pool gives zero slots, which re-triggers a refresh on the next call.
        if (_auctionData.Slots.Count == 0 || _auctionData.NextRefreshTime == DateTime.MinValue || now >= _auctionData.NextRefreshTime)
        {
            RefreshAuctionItems(now);
        }
    }

    /// <summary>
    /// Ensures the auction is current first, so an expired timer is replaced by the next hour
    /// instead of reporting zero.
    /// </summary>
    public TimeSpan GetAuctionRemainingTime()
    {
        EnsureAuctionRefreshed();
        // After EnsureAuctionRefreshed a MinValue time is not expected, but it is still reported
        // as no time left.
        if (_auctionData.NextRefreshTime == DateTime.MinValue) return TimeSpan.Zero;

        TimeSpan remaining = _auctionData.NextRefreshTime - DateTime.Now;
        return remaining <= TimeSpan.Zero ? TimeSpan.Zero : remaining;
    }

    /// <summary>
    /// Reports time until the next stock refill for display. It relies on the wall-clock deadline
    /// and falls back to game minutes only when that deadline was never set.
    /// </summary>
    public TimeSpan GetRefillRemainingTime()
    {
        EnsureRefillRefreshed();
        // Any set wall-clock deadline takes this path; a future deadline returns its difference
        // directly.
        if (_nextRefillRealTime > DateTime.MinValue)
        {
            TimeSpan diff = _nextRefillRealTime - DateTime.Now;
            if (diff > TimeSpan.Zero) return diff;

            // 时间已过仍有下次补货：重算间隔并续期，避免一直显示 0
            // A refill that is already due is left to TickRefillByTime, which refills and renews
            // both deadlines; this getter neither refills nor raises events.
            RecalculateRefillInterval();
            // When refills are on and the game deadline is also due, zero is returned and the
            // deadline is left for the refill tick to act on.
            if (_currentRefillInterval > 0 && GetCurrentGameMinutes() >= _nextRefillGameMinutes)
                return TimeSpan.Zero;
            // Otherwise, for example when refills are off, the deadline is moved to now plus the
            // current interval, which is 0 when the interval is 0.
            SetNextRefillFromNow(ComputeRefillGameMinutes());
            return _nextRefillRealTime - DateTime.Now;
        }

        // 兜底（理论上不会走到这里）
        long currentMinutes = GetCurrentGameMinutes();
        // Used only when the wall-clock deadline is still MinValue after EnsureRefillRefreshed.
        long diffMinutes = _nextRefillGameMinutes - currentMinutes;
        return diffMinutes <= 0 ? TimeSpan.Zero : TimeSpan.FromMinutes(diffMinutes);
    }
    
    /// <summary>
    /// 拍卖行购买：消耗“整点拍卖”池中的物品并立刻入背包。
    /// </summary>
    public bool TryPurchaseAuctionItem(int slotIndex)
    {
        // Refreshes first, so an index from an old slot list is checked against the current list;
        // after an hourly refresh the same index can point at a different item.
        EnsureAuctionRefreshed();
        if (slotIndex < 0 || slotIndex >= _auctionData.Slots.Count)
            return false;

        ShopAuctionSlotSaveData slot = _auctionData.Slots[slotIndex];
        if (slot == null || slot.IsPurchased)
            return false;

        // Empty or free slots are rejected, so a purchase always moves a positive count for a
        // positive price.
        if (slot.Count <= 0 || slot.TotalCost <= 0)
            return false;

        // Compares the whole slot price with the player's gold; there is no partial purchase.
        if (slot.TotalCost > PlayerDataManager.Instance.GoldCurrency)
            return false;

        // Checks that the slot's item id still exists in config before anything is granted or
        // charged.
        var detail = LubanManager.Instance.GetItemDetail(slot.TableId);
        if (detail == null)
            return false;

        // Grants the item, charges gold and counts the purchase in that order, then marks the slot
        // so the same slot cannot be bought twice before the next refresh replaces it.
        ItemManager.Instance.AddItem(slot.TableId, slot.Count, true);
        PlayerDataManager.Instance.MinusGold(slot.TotalCost);
        PlayerDataManager.Instance.IncrementAuctionPurchases();
        // The flag lives on the shared slot object, so AuctionItems readers see the slot as sold
        // immediately.
        slot.IsPurchased = true;
        EventManager.Instance.InvokeEvent(EventType.RefreshGoldCurrency);
        EventManager.Instance.InvokeEvent(EventType.ShopStockChanged);
        return true;
    }

    /// <summary>
    /// Sells one board entry for gold, pricing it from config, and returns the gold granted or 0
    /// when the sale is refused.
    /// </summary>
    public double PurchaseBoardItem(ShopBoardItemSaveData boardItem)
    {
        if (boardItem == null) return 0;
        // Only entries actually on the board can be sold; the check uses the list's equality test
        // on the entry object.
        if (!BoardItems.Contains(boardItem)) return 0;

        // The shop level's sell bonus is clamped to 0–1, so a missing or out-of-range config adds
        // between 0% and 100%.
        int shopLevel = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Shop);
        float rate = 0f;
        var buildingUpgradeDetail = LubanManager.Instance.GetBuildingUpgradeDetail(shopLevel);
        // Without upgrade config for this level, the sell bonus stays at 0.
        if (buildingUpgradeDetail != null)
            rate = Mathf.Clamp(buildingUpgradeDetail.SSellBonus, 0f, 1f);

        float singlePrice;
        if (boardItem.IsEquipment)
        {
            if (boardItem.Equipment == null)
                return 0;
            var equipmentDetail = LubanManager.Instance.GetEquipmentDetail(boardItem.Equipment.Id);
            if (equipmentDetail == null)
                return 0;
            int rare = boardItem.Equipment.Rare;
            float rareMultiplier = 1f;
            // Equipment price is scaled by a per-rarity multiplier from global config; a rarity
            // with no entry keeps the multiplier at 1.
            if (GlobalConfig.EquipRareSellBonus != null && GlobalConfig.EquipRareSellBonus.TryGetValue(rare, out float configured))
                rareMultiplier = configured;
            singlePrice = equipmentDetail.SellCost * rareMultiplier;
        }
        else
        {
            var itemDetail = LubanManager.Instance.GetItemDetail(boardItem.ItemId);
            if (itemDetail == null)
                return 0;
            singlePrice = itemDetail.SellCost;
        }

        // Example: a sell cost of 100, a 0.2 bonus and the 3× board multiplier give 100 × 1.2 × 3
        // = 360 per unit.
        float priceWithRate = singlePrice * (1f + rate);
        float alteredPrice = priceWithRate * BoardSellingBonus;
        // Rounded to the nearest gold and never below 1, so cheap items still pay something.
        int unitPrice = Mathf.Max(1, Mathf.RoundToInt(alteredPrice));
        // An amount below 1 is sold as 1. For example, 360 per unit × 2 units grants 720.
        double amount = Math.Max(1d, boardItem.Amount);
        double finalGoldGain = unitPrice * amount;

        PlayerDataManager.Instance.AddGold(finalGoldGain);
        BoardItems.Remove(boardItem);
        EventManager.Instance.InvokeEvent(EventType.RefreshGoldCurrency);
        EventManager.Instance.InvokeEvent(EventType.PassengerPopUp);
        return finalGoldGain;
    }

    /// <summary>
    /// Index-based wrapper that rejects out-of-range indexes with 0 before delegating.
    /// </summary>
    public double PurchaseBoardItemAt(int index)
    {
        if (index < 0 || index >= BoardItems.Count)
            return 0;
        return PurchaseBoardItem(BoardItems[index]);
    }

    /// <summary>
    /// Picks a uniformly random board entry; Random.Range with int bounds excludes the upper bound,
    /// so every index is valid.
    /// </summary>
    public double PurchaseRandomBoardItem()
    {
        if (BoardItems == null || BoardItems.Count == 0)
            return 0;

        // An empty board returned 0 above, so the range here is never empty.
        int randomIndex = UnityEngine.Random.Range(0, BoardItems.Count);
        return PurchaseBoardItemAt(randomIndex);
    }

    /// <summary>
    /// 将库存重置为配置满量，并通知库存变化与恢复。
    /// </summary>
    public void ResetStock()
    {
        // Raises both the changed and the restored events after the rebuild, so listeners see the
        // full stock.
        FillFullStockFromConfig();
        Debug.Log("Shop stock reset to full.");
        EventManager.Instance.InvokeEvent(EventType.ShopStockChanged);
        EventManager.Instance.InvokeEvent(EventType.ShopStockRestored);
    }

    /// <summary>
    /// 按当前药铺档计算『tableId × cost』下所有 ShopDetail 当前 DynamicStock 的合计。
    /// 未开放的档位不计入。
    /// </summary>
    public int GetAggregateStock(int tableId, int cost, int shopLevel)
    {
        int total = 0;
        var all = LubanManager.Instance.GetAllShopDetails();
        for (int i = 0; i < all.Count; i++)
        {
            var d = all[i];
            if (d.TableId != tableId || d.Cost != cost) continue;
            // Entries above the current shop level are skipped, so locked tiers do not add to the
            // visible total.
            if (d.UnlockLevel > shopLevel) continue;
            // A config key absent from stock counts as 0.
            total += DynamicStock.GetValueOrDefault(d.Key, 0);
        }
        return total;
    }

    /// <summary>
    /// 从同 (tableId, cost) 的多档 ShopDetail 中聚合扣减，按配置顺序逐档扣减。
    /// 资源不足时整批返回 false，不修改任何字段。
    /// </summary>
    public bool TryConsumeAggregateStock(int tableId, int cost, int amount, int shopLevel)
    {
        // A zero or negative request succeeds without touching stock.
        if (amount <= 0) return true;

        var all = LubanManager.Instance.GetAllShopDetails();
        // Deductions are planned first and applied only once the full amount is covered, so a
        // failed request changes nothing.
        var toDeduct = new List<KeyValuePair<int, int>>();
        int remaining = amount;
        for (int i = 0; i < all.Count; i++)
        {
            var d = all[i];
            if (d.TableId != tableId || d.Cost != cost) continue;
            if (d.UnlockLevel > shopLevel) continue;
            int current = DynamicStock.GetValueOrDefault(d.Key, 0);
            if (current <= 0) continue;
            // Example: tiers holding 3 and 5 and a request of 6 take 3 from the first and 3 from
            // the second, leaving 0 and 2. A request of 10 leaves 2 uncovered and fails.
            int take = Mathf.Min(current, remaining);
            toDeduct.Add(new KeyValuePair<int, int>(d.Key, take));
            remaining -= take;
            if (remaining <= 0) break;
        }

        // An uncovered remainder means the unlocked tiers cannot supply the amount.
        if (remaining > 0) return false;

        // Stock cannot go below zero here because each take is at most the value read in the plan.
        foreach (var kv in toDeduct)
            DynamicStock[kv.Key] = DynamicStock.GetValueOrDefault(kv.Key, 0) - kv.Value;
        return true;
    }

    /// <summary>
    /// 退货：将 amount 归还到同 tableId × cost 下满足 UnlockLevel &lt;= shopLevel 的第一个 ShopDetail。
    /// 若无可用档位则回退到第一个未开放档位。
    /// </summary>
    public void RefundAggregateStock(int tableId, int cost, int amount, int shopLevel)
    {
        if (amount <= 0) return;

        var all = LubanManager.Instance.GetAllShopDetails();
        // Remembers the first locked tier key as a fallback target; -1 means none was seen.
        int anyKey = -1;
        for (int i = 0; i < all.Count; i++)
        {
            var d = all[i];
            if (d.TableId != tableId || d.Cost != cost) continue;
            // A locked tier is only a fallback candidate; the scan keeps looking for an unlocked
            // one.
            if (d.UnlockLevel > shopLevel)
            {
                if (anyKey < 0) anyKey = d.Key;
                continue;
            }
            int current = DynamicStock.GetValueOrDefault(d.Key, 0);
            // The whole amount goes to the first unlocked tier in config order, whatever the
            // tier's original quantity.
            DynamicStock[d.Key] = current + amount;
            return;
        }

        // With no unlocked tier, the amount goes to the first locked tier; if no config entry
        // matches at all, the amount is not stored anywhere.
        if (anyKey >= 0)
        {
            int current = DynamicStock.GetValueOrDefault(anyKey, 0);
            DynamicStock[anyKey] = current + amount;
        }
    }

    /// <summary>
    /// 按 (tableId, cost) 返回当前档位下所有合法 ShopDetail。
    /// </summary>
    public List<ShopDetail> GetShopDetailsByAggregate(int tableId, int cost, int shopLevel)
    {
        // Uses the same tableId, cost and unlock filter as GetAggregateStock, and keeps config
        // order.
        var result = new List<ShopDetail>();
        var all = LubanManager.Instance.GetAllShopDetails();
        for (int i = 0; i < all.Count; i++)
        {
            var d = all[i];
            if (d.TableId != tableId || d.Cost != cost) continue;
            if (d.UnlockLevel > shopLevel) continue;
            result.Add(d);
        }
        return result;
    }

    /// <summary>
    /// 加载时判断存档 Key 是否与当前配置一致。
    /// </summary>
    private static bool NeedsShopStockReset(Dictionary<int, int> dynamicStock, List<ShopDetail> allShopDetails)
    {
        // Null stock forces a reset; the caller passes a non-null dictionary, so this guards other
        // call sites.
        if (dynamicStock == null) return true;
        for (int i = 0; i < allShopDetails.Count; i++)
        {
            if (!dynamicStock.ContainsKey(allShopDetails[i].Key))
                return true;
        }

        // Each saved key is checked against the config list with a nested scan, so the cost grows
        // with the product of the two key counts.
        foreach (var savedKey in dynamicStock.Keys)
        {
            bool existsInConfig = false;
            for (int i = 0; i < allShopDetails.Count; i++)
            {
                if (allShopDetails[i].Key == savedKey)
                {
                    existsInConfig = true;
                    break;
                }
            }

            if (!existsInConfig)
                return true;
        }

        return false;
    }

    /// <summary>
    /// 以当前配置全量重建满量库存。
    /// </summary>
    private void FillFullStockFromConfig()
    {
        var all = LubanManager.Instance.GetAllShopDetails();
        // Clearing first removes keys that are no longer in config, so afterwards the stock keys
        // match config exactly.
        DynamicStock.Clear();
        foreach (var d in all)
            DynamicStock[d.Key] = d.Num;
    }
    #endregion
    
    #region 建筑联动与补货

    /// <summary>
    /// Updates the refill interval from the current shop level's upgrade config.
    /// </summary>
    private void RecalculateRefillInterval()
    {
        int shopLevel = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Shop);
        // A negative level leaves the previous interval unchanged instead of resetting it.
        if (shopLevel < 0)
            return;

        var upgradeDetail = LubanManager.Instance.GetBuildingUpgradeDetail(shopLevel);
        // A missing upgrade config yields 0, which disables refills for that level.
        float interval = upgradeDetail != null ? upgradeDetail.SRefillDays : 0;
        if (interval < 0) interval = 0; // 0 = 停止补货

        _currentRefillInterval = interval;
    }

    /// <summary>订阅建筑升级事件，用于联动刷新建筑效果并刷新商店库存/物品表。</summary>
    private void OnBuildingLevelUpdated((BuildingType type, int newLevel) args)
    {
        // 只关心药铺升级（或者药铺等级初始化变化）
        BuildingType type = args.Item1;
        // Only shop upgrades with a non-negative level are handled; other building types return at
        // once.
        int newLevel = args.Item2;
        if (type != BuildingType.Shop) return;
        if (newLevel < 0) return;
        
        // The new level's interval is read first, so the restarted timer below uses the upgraded
        // refill rate.
        RecalculateRefillInterval();
        ResetStock();
        // The timer restarts after the restock, so the next refill is a full interval after the
        // upgrade.
        SetNextRefillFromNow(ComputeRefillGameMinutes());
        EnsureAuctionRefreshed();
        EventManager.Instance.InvokeEvent(EventType.ShopStockChanged);
    }
    
    /// <summary>
    /// Refills stock to full when the game-minute deadline has passed, then schedules the next
    /// deadline.
    /// </summary>
    private void TickRefillByTime(float elapsedSeconds)
    {
        if (_currentRefillInterval <= 0)
        {
            return;
        }

        // Game minutes are compared here, not the wall-clock deadline, so the saved deadline
        // governs refills across sessions.
        if (GetCurrentGameMinutes() >= _nextRefillGameMinutes)
        {
            // The interval is re-read before rescheduling so a level change is applied to the next
            // deadline.
            RecalculateRefillInterval();
            ResetStock();
            SetNextRefillFromNow(ComputeRefillGameMinutes());
        }
    }
    
    /// <summary>
    /// Builds a new set of up to three auction slots and sets the refresh time to the next top of
    /// the hour.
    /// </summary>
    public void RefreshAuctionItems(DateTime now)
    {
        var candidates = GetAvailableAuctionDetails();
        DateTime targetNextHour = GetNextHour(now);
        // Capacity 3 matches the loop below. Picks are made with replacement, so the same auction
        // entry can fill more than one slot.
        var slots = new List<ShopAuctionSlotSaveData>(3);

        int shopLevel = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Shop);
        // The building's buy discount is clamped to 0–1, so unit prices never rise above config
        // cost.
        float discountRate = 0f;
        var buildingUpgradeDetail = LubanManager.Instance.GetBuildingUpgradeDetail(shopLevel);
        if (buildingUpgradeDetail != null)
        {
            discountRate = Mathf.Clamp(buildingUpgradeDetail.SBuyDiscount, 0f, 1f);
        }

        for (int i = 0; i < 3; i++)
        {
            // A null pick means no weighted candidates, and the auction is left with fewer slots,
            // possibly none.
            AuctionDetail selected = PickWeightedAuctionDetail(candidates);
            if (selected == null) break;

            int count = GetAuctionCount(selected);
            // Example: a cost of 200 and a 0.25 discount give 150 per unit; a count of 3 gives a
            // total cost of 450.
            int unitPrice = Mathf.Max(1, Mathf.RoundToInt(selected.Cost * (1f - discountRate)));
            slots.Add(new ShopAuctionSlotSaveData
            {
                AuctionKey = selected.Key,
                TableId = selected.TableId,
                Count = count,
                TotalCost = Mathf.Max(1, count * unitPrice),
                IsPurchased = false
            });
        }

        // Replaces the whole auction object, so purchase flags from the previous hour are
        // discarded.
        _auctionData = new ShopAuctionSaveData
        {
            Slots = slots,
            NextRefreshTime = targetNextHour
        };
    }
    
    /// <summary>
    /// Candidates must be non-null, unlocked at the current level, still below their Locklevel cap,
    /// and carry positive weight.
    /// </summary>
    private List<AuctionDetail> GetAvailableAuctionDetails()
    {
        int shopLevel = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Shop);
        return LubanManager.Instance.GetAllAuctionDetails().Where(detail =>
        {
            if (detail == null) return false;
            if (detail.UnlockLevel > shopLevel) return false;
            if (!IsAuctionLevelOpen(detail, shopLevel)) return false;
            return detail.Weight > 0;
        }).ToList();
    }

    /// <summary>
    /// A Locklevel of 0 or below means no cap. For example, a Locklevel of 5 keeps the entry at
    /// shop level 4 but removes it at level 5.
    /// </summary>
    private bool IsAuctionLevelOpen(AuctionDetail detail, int shopLevel)
    {
        // Locklevel 表示“生效等级上限”：当商店等级 < Locklevel 时有效。
        if (detail.Locklevel <= 0) return true;
        return shopLevel < detail.Locklevel;
    }

    /// <summary>
    /// Weighted random choice: each candidate owns a band of the roll range sized by its weight.
    /// </summary>
    private AuctionDetail PickWeightedAuctionDetail(List<AuctionDetail> candidates)
    {
        if (candidates == null || candidates.Count == 0) return null;

        // Negative weights count as 0, so such entries can never be chosen.
        int totalWeight = 0;
        foreach (var c in candidates)
        {
            totalWeight += Mathf.Max(0, c.Weight);
        }
        if (totalWeight <= 0) return null;

        // Example: weights 5, 3 and 2 give a total of 10 and a roll from 0 to 9. Running sums of
        // 5, 8 and 10 mean a roll of 6 selects the second entry.
        int roll = UnityEngine.Random.Range(0, totalWeight);
        int current = 0;
        foreach (var c in candidates)
        {
            current += Mathf.Max(0, c.Weight);
            if (roll < current) return c;
        }

        // Reached only if no band matched; with a roll below the total this does not happen, so it
        // is a fallback.
        return candidates[candidates.Count - 1];
    }

    /// <summary>
    /// Slot quantity comes from the Num config: no values give 1, one value gives that value raised
    /// to at least 1, and two values give a random count between them, both ends included.
    /// </summary>
    private int GetAuctionCount(AuctionDetail detail)
    {
        if (detail.Num == null || detail.Num.Count == 0) return 1;
        if (detail.Num.Count == 1) return Mathf.Max(1, detail.Num[0]);

        // The two bounds may be stored in either order. Example: [5, 2] becomes 2–5, and Range(2,
        // 6) then yields 2 to 5.
        int min = Mathf.Min(detail.Num[0], detail.Num[1]);
        int max = Mathf.Max(detail.Num[0], detail.Num[1]);
        return UnityEngine.Random.Range(min, max + 1);
    }

    /// <summary>
    /// Truncates to the hour and adds one, so 14:37 and 14:00 both give 15:00, keeping the date's
    /// Kind.
    /// </summary>
    private DateTime GetNextHour(DateTime now)
    {
        return new DateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0).AddHours(1);
    }

    /// <summary>
    /// Deep copy used on both save and load, so stored snapshots and live slots never share
    /// objects; a null source becomes empty auction data.
    /// </summary>
    private ShopAuctionSaveData CloneAuctionData(ShopAuctionSaveData source)
    {
        if (source == null)
        {
            return new ShopAuctionSaveData();
        }

        ShopAuctionSaveData clone = new ShopAuctionSaveData
        {
            NextRefreshTime = source.NextRefreshTime,
            Slots = new List<ShopAuctionSlotSaveData>()
        };

        if (source.Slots == null)
        {
            return clone;
        }
        
        // Null slots are dropped, so a copy can have fewer slots than its source and slot indexes
        // shift accordingly.
        foreach (var slot in source.Slots)
        {
            if (slot == null) continue;
            clone.Slots.Add(new ShopAuctionSlotSaveData
            {
                AuctionKey = slot.AuctionKey,
                TableId = slot.TableId,
                Count = slot.Count,
                TotalCost = slot.TotalCost,
                IsPurchased = slot.IsPurchased
            });
        }
        return clone;
    }
    #endregion
}
