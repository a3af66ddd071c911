/*
 * Renders one reward entry, either a one-time or a daily reward, on a FairyGUI component it is
 * attached to at runtime. One of two Init overloads stores the detail, clears the other kind,
 * records the duration in minutes and sets IsDaily. Both overloads then run CommonInit, which
 * looks up the child widgets, sets the Type controller and draws the icon and amount from the
 * first entry of the detail's RewardList. SetProgress is called afterwards, repeatedly, to move
 * the Status controller, the fill image and the elapsed/total text. Init must come first, since
 * SetProgress needs the widgets and duration it sets, and the detail getters let the owner read
 * back which reward is shown.
 */
using cfg.Game;
using cfg.Item;
using cfg.Prop;
using cfg.Quest;
using UnityEngine;
using FairyGUI;

/// <summary>
/// 单个奖励列表项脚本（用于AddComponent动态添加到列表项上）
/// 显示奖励图标、倒计时、填充度、状态
/// 兼容一次性在线奖励与每日在线奖励两套数据
/// </summary>
public class OnlineRewardItem : MonoBehaviour
{
    /// <summary>
    /// The component this item draws into; every Init replaces it.
    /// </summary>
    public GComponent Menu;

    // 装备稀有度物品ID约定（复用于每日奖励随机展示）
    private const int SPECIAL_EQUIP_ID_FOR_RARE4 = 10000;  // 紫
    private const int SPECIAL_EQUIP_ID_FOR_RARE5 = 41000;  // 橙
    private const int SPECIAL_EQUIP_ID_FOR_RARE6 = 53201;  // 特

    // UI组件引用（从Menu中查找）
    private GTextField _titleText;
    private GImage _fillImage;
    private GTextField _numText;
    private Controller _statusCtrl;  // 0未领/1待领/2已领
    private Controller _typeCtrl;     // 0一次性/1每日
    private GComponent _iconComp;    // icon组件

    // 数据类型判别（二选一）
    /// <summary>
    /// 是否为每日类型
    /// </summary>
    public bool IsDaily { get; private set; }

    // 两份数据
    private OnlineRewardDetail _firstDetail;
    private DailyRewardDetail _dailyDetail;

    // 每日奖励 ID 缓存，用于查询随机装备的抽取结果
    private int _currentDailyId = 0;

    // 奖励时间（分钟）：用于 fillAmount 计算
    private int _duration;

    // 是否为列表项实例：列表项不响应点击
    private bool _asListItem;

    #region 外部接口：1. 刷新接口

    /// <summary>
    /// 一次性奖励初始化
    /// </summary>
    public void Init(GComponent menu, bool asListItem, OnlineRewardDetail detail)
    {
        // Clearing _dailyDetail makes GetDailyDetail return null, which the container reads as no
        // daily Id to skip.
        Menu = menu;
        _asListItem = asListItem;
        _firstDetail = detail;
        _dailyDetail = null;
        _currentDailyId = 0;
        // A null detail yields duration 0, so SetProgress returns without touching the widgets and
        // they keep what they last showed.
        _duration = detail != null ? detail.Duration : 0;
        IsDaily = false;

        CommonInit(menu);
    }

    /// <summary>
    /// 每日在线奖励初始化
    /// </summary>
    public void Init(GComponent menu, bool asListItem, DailyRewardDetail detail)
    {
        Menu = menu;
        _asListItem = asListItem;
        _firstDetail = null;
        _dailyDetail = detail;
        // The Id is kept separately as the key for the daily roll lookup in RefreshIconDaily.
        _currentDailyId = detail != null ? detail.Id : 0;
        _duration = detail != null ? detail.Duration : 0;
        IsDaily = true;

        CommonInit(menu);
    }

    /// <summary>
    /// 两个 Init 重载共用的初始化逻辑
    /// </summary>
    private void CommonInit(GComponent menu)
    {
        // Lookups run on every Init, so a re-initialised component picks up the children of the
        // menu passed in.
        _titleText = menu.GetChild("title").asTextField;
        _numText = menu.GetChild("Text_Num").asTextField;
        _statusCtrl = menu.GetController("Status");
        _typeCtrl = menu.GetController("Type");

        // 类型控制器：0 一次性 / 1 每日
        if (_typeCtrl != null)
        {
            // IsDaily is already set by the calling overload, so the controller matches the stored
            // detail.
            _typeCtrl.selectedIndex = IsDaily ? 1 : 0;
        }

        // 进度填充图
        _fillImage = menu.GetChild("n167").asImage;

        // 图标容器（IconFrame）
        var icon = menu.GetChild("icon").asCom;
        if (icon != null)
        {
            _iconComp = icon;
        }

        // 列表项仅作数据承载，禁用自身 touch
        if (_asListItem)
        {
            // List cells stop receiving touch; a component initialised with asListItem false keeps
            // its touch state, so the owner can handle its clicks.
            menu.touchable = false;
        }

        LanguageManager.Instance.UpdateObjectText(menu);

        // 刷新初始状态
        SetIconLock(false);
        RefreshIcon();
        RefreshNum();
    }

    /// <summary>
    /// 刷新进度状态
    /// </summary>
    public void SetProgress(double elapsedSeconds, bool claimed = false)
    {
        // Returns early when widgets are missing or the duration is not positive; otherwise the
        // status becomes 2 when claimed, 1 once elapsed reaches the duration and 0 before that.
        if (_statusCtrl == null || _fillImage == null || _titleText == null)
        {
            // UI组件未准备好，跳过
            return;
        }

        if (_duration <= 0)
        {
            return;
        }

        if (claimed)
        {
            _statusCtrl.selectedIndex = 2;
            _fillImage.fillAmount = 0;
            _titleText.text = "";
            return;
        }

        // 计算规则
        double durationInSeconds = _duration * 60.0;
        bool isReady = elapsedSeconds >= durationInSeconds;

        // 进度计算（0 ~ 1）
        float progress = 0f;
        if (durationInSeconds > 0)
        {
            // Clamping keeps a negative elapsed value at an empty fill.
            progress = (float)(elapsedSeconds / durationInSeconds);
            if (progress < 0f)
            {
                progress = 0f;
            }
            if (progress > 1f)
            {
                progress = 1f;
            }
        }

        if (isReady)
        {
            _statusCtrl.selectedIndex = 1;
            _fillImage.fillAmount = 1f;
        }
        else
        {
            _statusCtrl.selectedIndex = 0;
            _fillImage.fillAmount = progress;
        }

        // 更新格式化倒计时，格式为 已计时/总时长（精度秒级）
        string formattedTimeStr = FormatMMSS(elapsedSeconds);
        string totalTimeStr = FormatMMSS(durationInSeconds);
        string countdown = formattedTimeStr + "/" + totalTimeStr;
        _titleText.text = countdown;
    }

    /// <summary>
    /// 刷新图标信息，需进入界面时调用一次
    /// </summary>
    public void RefreshIcon()
    {
        if (_iconComp == null)
        {
            return;
        }

        // The loader is the child named icon inside the icon frame component, not on the root.
        var iconLoader = _iconComp.GetChild("icon").asLoader;
        if (iconLoader == null)
        {
            return;
        }

        // Picks the parser for the stored detail kind; each one reads only RewardList[0].
        if (IsDaily)
        {
            RefreshIconDaily(iconLoader);
        }
        else
        {
            RefreshIconFirst(iconLoader);
        }
    }

    /// <summary>
    /// 一次性奖励图标渲染
    /// </summary>
    private void RefreshIconFirst(GLoader iconLoader)
    {
        if (_firstDetail == null)
        {
            return;
        }

        // 取奖励列表第一项展示
        if (_firstDetail.RewardList == null || _firstDetail.RewardList.Count == 0)
        {
            iconLoader.url = null;
            return;
        }

        // Only the first reward entry is drawn; later entries in RewardList have no effect on this
        // item.
        var dataParam = _firstDetail.RewardList[0];
        if (dataParam == null)
        {
            iconLoader.url = null;
            return;
        }

        // 道具：Index=301，Param["Index"] 为道具ID
        if (dataParam.Index == 301)
        {
            // Param values are cast straight to int, so the entry must carry an Index parameter.
            ItemDetail itemDetail = LubanManager.Instance.GetItemDetail((int)dataParam.Param["Index"]);
            if (itemDetail != null)
            {
                UIUtils.SetIcon(iconLoader, itemDetail);
                UIUtils.SetRare(_iconComp, true, itemDetail.Rare);
            }
            else
            {
                iconLoader.url = null;
            }
            return;
        }

        // 装备：Index=302
        if (dataParam.Index == 302)
        {
            EquipmentDetail eqDetail = LubanManager.Instance.GetEquipmentDetail((int)dataParam.Param["Index"]);
            if (eqDetail != null)
            {
                UIUtils.SetIcon(iconLoader, eqDetail);
                // EqRarity 0 maps to frame rarity 0, 1 maps to 5, and any other value maps to 6.
                int eqRare = eqDetail.EqRarity == 0 ? 0 : eqDetail.EqRarity == 1 ? 5 : 6;
                UIUtils.SetRare(_iconComp, false, eqRare);
            }
            else
            {
                iconLoader.url = null;
            }
            return;
        }

        // 技师：Index=401，使用 Icon_{Path} + FighterTalent.GetTalentRare 设置外框
        if (dataParam.Index == 401)
        {
            var fighterDetail = LubanManager.Instance.GetCharacterDetail((int)dataParam.Param["Index"]);
            if (fighterDetail != null)
            {
                UIUtils.SetIcon(iconLoader, "Icon_" + fighterDetail.Path);
                UIUtils.SetRare(_iconComp, false, FighterTalent.GetTalentRare((int)dataParam.Param["Talent"] * 6));
            }
            else
            {
                iconLoader.url = null;
            }
            return;
        }

        // Unknown reward kinds clear the icon but leave the rarity frame as it was.
        iconLoader.url = null;
    }

    /// <summary>
    /// 每日奖励图标渲染
    /// </summary>
    private void RefreshIconDaily(GLoader iconLoader)
    {
        if (_dailyDetail == null)
        {
            return;
        }

        // 取奖励列表第一项展示
        if (_dailyDetail.RewardList == null || _dailyDetail.RewardList.Count == 0)
        {
            iconLoader.url = null;
            return;
        }

        var dataParam = _dailyDetail.RewardList[0];
        if (dataParam == null)
        {
            iconLoader.url = null;
            return;
        }

        // 道具：Index=101，Param["Index"] 为道具ID
        if (dataParam.Index == 101)
        {
            ItemDetail itemDetail = LubanManager.Instance.GetItemDetail((int)dataParam.Param["Index"]);
            if (itemDetail != null)
            {
                UIUtils.SetIcon(iconLoader, itemDetail);
                UIUtils.SetRare(_iconComp, true, itemDetail.Rare);
                SetIconLock(false);
            }
            else
            {
                iconLoader.url = null;
            }
            // Text_Num 在 RefreshNum 中处理（支撑叠加）
            return;
        }

        // 随机装备：Index=102，有抽取结果时展示结果，否则按稀有度展示特殊装备外观
        if (dataParam.Index == 102)
        {
            // The configured Rare is the default. When the manager holds a roll for this daily Id,
            // the rolled equipment and rarity replace it and the icon is unlocked; otherwise Rare
            // picks the placeholder, so Rare 5 looks up equipment 41000, framed at rarity 5 and
            // locked.
            int dailyRare = (int)dataParam.Param["Rare"];
            int specialEqId = 0;
            OnlineRewardManager.DailyRollEnvelope envelope = OnlineRewardManager.Instance != null
                ? OnlineRewardManager.Instance.GetDailyRoll(_currentDailyId)
                : null;
            if (envelope != null)
            {
                specialEqId = envelope.EquipId;
                dailyRare = envelope.Rare;
            }
            else if (dailyRare == 4)
                specialEqId = SPECIAL_EQUIP_ID_FOR_RARE4;
            else if (dailyRare == 5)
                specialEqId = SPECIAL_EQUIP_ID_FOR_RARE5;
            else if (dailyRare == 6)
                specialEqId = SPECIAL_EQUIP_ID_FOR_RARE6;

            // With no roll and a rare outside 4 to 6, the Id stays 0, the lookup is skipped and
            // the icon is cleared.
            EquipmentDetail eqDetail = specialEqId > 0
                ? LubanManager.Instance.GetEquipmentDetail(specialEqId)
                : null;
            if (eqDetail != null)
            {
                UIUtils.SetIcon(iconLoader, eqDetail);
                UIUtils.SetRare(_iconComp, false, dailyRare);
            }
            else
            {
                iconLoader.url = null;
            }
            // 装备随机奖励固定为1，不可叠加，RefreshNum 中显示为1
            // 未抽取时锁定图标
            SetIconLock(envelope == null);
            return;
        }

        // 其他类型：置空加载器
        iconLoader.url = null;
        // Other kinds clear the icon and unlock it, so a lock left on this component by an earlier
        // random reward does not stay.
        SetIconLock(false);
    }

    /// <summary>
    /// Lock index 1 shows the locked state and 0 the normal one; a frame without a Lock controller
    /// is left alone.
    /// </summary>
    private void SetIconLock(bool isLock)
    {
        if (_iconComp == null)
        {
            return;
        }

        var lockCtrl = _iconComp.GetController("Lock");
        if (lockCtrl != null)
        {
            lockCtrl.selectedIndex = isLock ? 1 : 0;
        }
    }

    /// <summary>
    /// 刷新数量信息（Text_Num）
    /// </summary>
    public void RefreshNum()
    {
        if (_numText == null)
        {
            return;
        }

        // As in RefreshIcon, the daily and one-time paths read different Index codes from
        // RewardList[0].
        if (IsDaily)
        {
            RefreshNumDaily();
        }
        else
        {
            RefreshNumFirst();
        }
    }

    /// <summary>
    /// 一次性奖励数量渲染
    /// </summary>
    private void RefreshNumFirst()
    {
        if (_firstDetail == null)
        {
            return;
        }

        // 取奖励列表第一项展示
        if (_firstDetail.RewardList == null || _firstDetail.RewardList.Count == 0)
        {
            _numText.text = "";
            return;
        }

        var dataParam = _firstDetail.RewardList[0];
        if (dataParam == null)
        {
            _numText.text = "";
            return;
        }

        // 装备（Index=302）或技师（Index=401）数量显示为1
        if (dataParam.Index == 302 || dataParam.Index == 401)
        {
            _numText.text = "1";
            return;
        }

        // 道具：Index=301，显示 Param["Amount"]
        if (dataParam.Index == 301)
        {
            _numText.text = ((int)dataParam.Param["Amount"]).ToString();
            return;
        }
        // Any other kind shows an empty amount.
        _numText.text = "";
    }

    /// <summary>
    /// 每日奖励数量渲染
    /// </summary>
    private void RefreshNumDaily()
    {
        if (_dailyDetail == null)
        {
            return;
        }

        // 取奖励列表第一项展示
        if (_dailyDetail.RewardList == null || _dailyDetail.RewardList.Count == 0)
        {
            _numText.text = "";
            return;
        }

        var dataParam = _dailyDetail.RewardList[0];
        if (dataParam == null)
        {
            _numText.text = "";
            return;
        }

        // 随机装备（Index=102），数量固定显示1
        if (dataParam.Index == 102)
        {
            _numText.text = "1";
            return;
        }

        // 道具（Index=101）读取 Amount，技能点（道具ID=2）按已完成地图组数量倍率显示
        if (dataParam.Index == 101)
        {
            int itemIndex = (int)dataParam.Param["Index"];
            int baseAmount = (int)dataParam.Param["Amount"];
            if (itemIndex == 2)
            {
                int completedAreaCount = GetCompletedAreaCount();
                // A base amount of 10 with 2 areas fully cleared shows 30; with none cleared it
                // shows the base 10.
                int displayAmount = baseAmount * (1 + completedAreaCount);
                _numText.text = displayAmount.ToString();
            }
            else
            {
                _numText.text = baseAmount.ToString();
            }
            return;
        }

        _numText.text = "";
    }

    /// <summary>
    /// 获取当前详情数据源
    /// </summary>
    public object GetDetail()
    {
        // Returns the detail matching IsDaily as object; it is null when that Init received null.
        if (!IsDaily)
        {
            return _firstDetail;
        }
        return _dailyDetail;
    }

    /// <summary>
    /// 强类型访问：一次性详情
    /// </summary>
    public OnlineRewardDetail GetFirstDetail()
    {
        return _firstDetail;
    }

    /// <summary>
    /// 强类型访问：每日详情
    /// </summary>
    public DailyRewardDetail GetDailyDetail()
    {
        return _dailyDetail;
    }

    #endregion

    #region 外部接口：2. 工具接口 - 给UI数据使用

    /// <summary>
    /// m:ss 格式化
    /// 将秒数格式化为 m:ss（如 0:05、1:30）
    /// 格式规则
    /// - 秒数补零两位，分钟直接显示不补零
    /// - 超过60分钟：分钟数继续累加（65分30秒 -> 65:30）
    /// - 负数按 0 处理
    /// </summary>
    public static string FormatMMSS(double totalSeconds)
    {
        if (totalSeconds < 0)
        {
            totalSeconds = 0;
        }

        // Minutes come from TotalMinutes truncated, so hours fold into minutes, and seconds come
        // from the seconds part of the TimeSpan, dropping fractions: 3725.9 s gives 62:05.
        var span = System.TimeSpan.FromSeconds(totalSeconds);
        int minutes = (int)span.TotalMinutes;
        int seconds = span.Seconds;
        return string.Format(
            System.Globalization.CultureInfo.InvariantCulture,
            "{0}:{1:00}",
            minutes,
            seconds);
    }

    /// <summary>
    /// 统计已完成地图组数量
    /// </summary>
    private int GetCompletedAreaCount()
    {
        // Counts distinct non-zero Area values whose bosses are all completed. Chapters with areas
        // [1, 1, 2, 0, 3], where areas 1 and 3 are complete, give 2; area 0 is never counted and a
        // repeated area counts once.
        var chapters = LubanManager.Instance.GetAllChapterDetails();
        if (chapters == null || chapters.Count == 0)
        {
            return 0;
        }

        var uniqueAreas = new System.Collections.Generic.HashSet<int>();
        foreach (var chapter in chapters)
        {
            if (chapter.Area != 0)
            {
                uniqueAreas.Add(chapter.Area);
            }
        }

        int count = 0;
        foreach (var area in uniqueAreas)
        {
            if (PlayerDataManager.Instance.IsAreaAllBossCompleted(area))
            {
                count++;
            }
        }

        return count;
    }

    #endregion
}
