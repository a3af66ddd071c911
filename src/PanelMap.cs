/*
 * Drives a FairyGUI world map: it binds the stage location buttons, area mist images and hell
 * icons under the menu component, and zooms the map with a slider and the mouse wheel while
 * keeping the viewport centre in place. It also scrolls to centre a chosen stage. EventManager
 * events trigger refreshes of the stage icons, the in-battle markers for three team slots, the
 * tower button and the hell icons, and play unlock animations for stages queued in the player's
 * waiting list. SetMenu must run first, because it resolves every reference and registers the
 * listeners. OnShow then marks the panel open, a flag that Update and OnUnlockStage check.
 */
using System;
using System.Collections.Generic;
using cfg.Combat;
using cfg.EndGame;
using cfg.Fighter;
using Cysharp.Threading.Tasks;
using FairyGUI;
using UnityEngine;

/// <summary>
/// A MonoBehaviour whose UI references are filled by SetMenu, not by Unity callbacks, so every
/// member that touches _mapCore, the controllers or the lists assumes SetMenu has already run.
/// </summary>
public class PanelMap : MonoBehaviour
{
    /// <summary>
    /// Stage buttons in the order Btn_Location0 upward, so list index i is stage number i + 1;
    /// RefreshIconState, PlayFlagOpenAnim and CheckUnlockWaiting all index it with stage - 1.
    /// </summary>
    List<GButton> _locationList = new List<GButton>();
    // Hell
    List<GButton> _hellIconList = new List<GButton>();
    // Mist
    List<GImage> _mistImageList = new List<GImage>();

    /// <summary>
    /// Root component given to SetMenu; the panel's children, controllers and transitions are all
    /// looked up from it.
    /// </summary>
    private GComponent _menu;

    private GComponent _mapCore;
    /// <summary>
    /// Resized rather than scaled: OnSliderValueChanged sets it to the base size times the zoom,
    /// e.g. 1800 x 1080 at scale 1.5, while _mapCore itself gets the scale.
    /// </summary>
    private GGraph _mapSample;
    private GSlider _zoomSlider;
    private GList _inBattleList;

    private Vector2 _mapCoreOriginalPos;
    private const float Base_Map_Width = 1200f;
    private const float Base_Map_Height = 720f;

    private Controller _locationController;

    private Controller _towerController;
    private Controller _stageUnlockController;
    private GButton _btnTower;
    private Transition _stageUnlockTransition;
    private GTextField _unlockText;
    /// <summary>
    /// Zero-based index into _locationList of the stage last centred; -1 until anything is centred.
    /// </summary>
    private int _centerLocationIndex = -1;
    /// <summary>
    /// Ranges from 1 at slider value 0 to Max_Zoom_Scale at slider value 100.
    /// </summary>
    private float _currentZoomScale = 1f;
    /// <summary>
    /// Set by OnShow and cleared by the CloseWindowMap event; Update ignores the wheel and
    /// OnUnlockStage does nothing while it is false.
    /// </summary>
    private bool _isPanelOpen = false;
    // PVP / 自动战斗等锁定滚轮放大时不可放大（滚轮事件在 FairyGUI 内部消费，见 SetScrollWheelZoomLocked）
    private bool _isScrollWheelZoomLocked = false;
    private const float Max_Zoom_Scale = 2.25f;

    /// <summary>
    /// Set by the UnlockTower event and consumed by the next OnShow, which plays the tower button's
    /// Unlocking transition once; ResetMap clears it.
    /// </summary>
    private bool _pendingUnlockTower = false;

    /// <summary>
    /// Called at the end of InitComponent; each registration here has a matching RemoveEvent in
    /// OnDestroy, and a new event needs to be added in both places.
    /// </summary>
    private void InitListener()
    {
        EventManager.Instance.RegisterEvent(EventType.RefreshFollower, OnRefreshFollower);
        EventManager.Instance.RegisterEvent(EventType.ResetMapMist, ResetMap);
        EventManager.Instance.RegisterEvent(EventType.RefreshBattleState, RefreshBattleState);
        EventManager.Instance.RegisterEvent(EventType.OnBattleEnd, OnBattleEnd);
        EventManager.Instance.RegisterEvent(EventType.UnlockStage, OnUnlockStage);
        EventManager.Instance.RegisterEvent(EventType.CloseWindowMap, OnPanelClose);
        EventManager.Instance.RegisterEvent(EventType.UnlockTower, OnUnlockTower);
    }

    private void OnDestroy()
    {
        EventManager.Instance.RemoveEvent(EventType.RefreshFollower, OnRefreshFollower);
        EventManager.Instance.RemoveEvent(EventType.ResetMapMist, ResetMap);
        EventManager.Instance.RemoveEvent(EventType.RefreshBattleState, RefreshBattleState);
        EventManager.Instance.RemoveEvent(EventType.OnBattleEnd, OnBattleEnd);
        EventManager.Instance.RemoveEvent(EventType.UnlockStage, OnUnlockStage);
        EventManager.Instance.RemoveEvent(EventType.CloseWindowMap, OnPanelClose);
        EventManager.Instance.RemoveEvent(EventType.UnlockTower, OnUnlockTower);
    }

    /// <summary>
    /// Entry point that must precede OnShow, Reset or any event, since it builds every reference
    /// this panel uses.
    /// </summary>
    public void SetMenu(GComponent com)
    {
        _menu = com;
        InitComponent();
    }

    /// <summary>
    /// Selecting index 0 on the map's Location controller needs SetMenu to have run, otherwise
    /// _locationController is still null.
    /// </summary>
    public void Reset()
    {
        _locationController.selectedIndex = 0;
        UIManager.Instance.HideAllCenterViews();
    }

    /// <summary>
    /// Reset to initial map view (plain map) and hide all center views.
    /// </summary>
    public void HideAllWindows()
    {
        Reset();
    }

    private void InitComponent()
    {
        GComponent comContainer = _menu.GetChild("Comp_Container").asCom;

        _mapCore = comContainer.GetChild("Comp_Map").asCom;
        _mapSample = comContainer.GetChild("Image_Sample").asGraph;

        _mapCoreOriginalPos = new Vector2(_mapCore.x, _mapCore.y);

        // The bound must match the MAX_CHAPTER stages used in RefreshIconState, which indexes
        // _locationList[i - 1] for i up to MAX_CHAPTER.
        for (int i = 0; i < GlobalConfig.MAX_CHAPTER; i++)
        {
            // Expects children named Btn_Location0 through Btn_Location{MAX_CHAPTER - 1}; a
            // missing one fails on this line.
            GButton func_Location = _mapCore.GetChild($"Btn_Location{i}").asButton;
            // Copies the loop variable, because a C# for loop shares one variable across
            // iterations and each click closure needs its own index.
            int index = i;
            func_Location.onClick.Add(() =>
            {
                _centerLocationIndex = index;
                CenterOnLocationWithScrollPane(index);
                // The stage window takes the 1-based stage number, so the button at index 0 opens
                // stage 1.
                UIManager.Instance.ShowStageWindow(index + 1, false);
            });
            // The button's "shader" loader reuses the button's own icon URL.
            func_Location.GetChild("shader").asLoader.url = func_Location.icon;
            _locationList.Add(func_Location);
        }
        // Sixteen mist images, 0 to 15, are stored so that a chapter's Area value indexes this
        // list directly in RefreshIconState and CheckUnlockWaiting.
        for (int i = 0; i <= 15; i++)
        {
            GImage mist = _mapCore.GetChild($"Image_Mist{i}").asImage;
            _mistImageList.Add(mist);
        }
        // Fifteen hell icons for areas 1 to 15, each stored at position area - 1, which is how
        // RefreshHellIconState reads them back.
        for (int i = 1; i <= 15; i++)
        {
            GButton hellIcon = _mapCore.GetChild($"Image_HellHover{i}").asButton;
            int area = i; // Area 1-15
            hellIcon.onClick.Add(() => OnHellIconClick(area));
            _hellIconList.Add(hellIcon);
        }

        _locationController = _mapCore.GetController("Location");
        _towerController = _mapCore.GetController("TowerUnlock");

        _stageUnlockController = _menu.GetController("StageUnlock");
        _btnTower = _mapCore.GetChild("Btn_Tower").asButton;
        _btnTower.onClick.Add(() =>
        {
            UIManager.Instance.ShowTowerView();
        });
        _menu.GetChild("Btn_Close").asButton.onClick.Add(() =>
        {
            EventManager.Instance.InvokeEvent(EventType.CloseWindowMap);
        });
        _stageUnlockTransition = _menu.GetTransition("StageUnlock");
        _unlockText = _menu.GetChild("Text_Unlock").asTextField;
        _inBattleList = _menu.GetChild("List_InBattle").asList;
        // One in-battle list item per team slot 0 to 2; its cancel button ends that slot's battle
        // and then fires RefreshBattleState, which this panel handles by refreshing the stage
        // icons and the tower button.
        for (int i = 0; i < 3; i++)
        {
            int showTeam = i;
            _inBattleList.GetChildAt(i).asCom.GetChild("Btn_CancelBattle").asButton.onClick.Add(() =>
            {
                GlobalStageManager.Instance.ForceEndSelectShowTeam(showTeam);
                EventManager.Instance.InvokeEvent(EventType.RefreshBattleState);
            });
        }
        _zoomSlider = _menu.GetChild("Slider_Zoom").asSlider;
        _zoomSlider.onChanged.Add(OnSliderValueChanged);
        // The map starts at slider 100, that is at maximum zoom 2.25; the handler is then called
        // explicitly so the scale and the sample size are applied right away.
        _zoomSlider.value = 100;
        OnSliderValueChanged();

        // Zoom handled by this panel's scroll wheel; disable ScrollPane's own wheel scroll to avoid double processing and flicker.
        var scrollPane = _mapCore.scrollPane ?? _mapCore.parent?.scrollPane;
        if (scrollPane != null)
            scrollPane.mouseWheelEnabled = false;

        // Track whether pointer is over the map so Update only handles wheel when hovering (FairyGUI wheel events are consumed by internal panes).
        _mapCore.onRollOver.Add(() => _isPointerOverMap = true);
        _mapCore.onRollOut.Add(() => _isPointerOverMap = false);

        // Listeners are registered last, so any event handled afterwards finds every reference
        // already resolved.
        InitListener();
    }

    /// <summary>
    /// Toggled by the map's roll-over and roll-out handlers set in InitComponent.
    /// </summary>
    private bool _isPointerOverMap = false;
    /// <summary>
    /// Slider units per unit of wheel delta; a delta of 1 moves the slider 5 of its 100, which is
    /// 0.0625 of scale.
    /// </summary>
    private const float ScrollZoomStep = 5f;

    /// <summary>
    /// The wheel is handled only while the panel is open, the pointer is over the map and zoom is
    /// not locked; deltas below 0.0001 are ignored as noise.
    /// </summary>
    private void Update()
    {
        if (!_isPanelOpen || !_isPointerOverMap) return;
        if (_isScrollWheelZoomLocked) return;
        float scrollY = Input.mouseScrollDelta.y;
        if (Mathf.Abs(scrollY) > 0.0001f && _zoomSlider != null)
        {
            // The slider value is clamped before the scale is applied, e.g. 98 plus one notch
            // gives 103, which becomes 100.
            _zoomSlider.value = Mathf.Clamp((float)_zoomSlider.value + scrollY * ScrollZoomStep, 0, 100);
            OnSliderValueChanged();
        }
    }

    public void OnShow()
    {
        _isPanelOpen = true;
        bool isUnlocked = PlayerDataManager.Instance.IsTowerUnlocked();
        // Controller index 1 is the unlocked look of the tower, index 0 the locked one.
        _towerController.selectedIndex = isUnlocked ? 1 : 0;

        if (_pendingUnlockTower)
        {
            _pendingUnlockTower = false;
            _mapCore.GetChild("Btn_Tower").asCom.GetTransition("Unlocking").Play();
        }

        PlayerData player = PlayerDataManager.SafePlayerData;
        // A missing player falls back to stage 1, and the index is clamped to the list, so a
        // StageProgress of 0 still centres index 0.
        int targetStage = player != null ? player.StageProgress : 1;
        _centerLocationIndex = Mathf.Clamp(targetStage - 1, 0, _locationList.Count - 1);
        CenterOnLocationWithScrollPane(_centerLocationIndex);
        // Only the first queued unlock is animated per call; any further stages stay in the
        // waiting list.
        CheckUnlockWaiting().Forget();
        RefreshBtnTower();
    }

    /// <summary>
    /// Lock or unlock mouse wheel zoom and ScrollPane touch dragging.
    /// When locking and requested, zoom to max and focus on Stage 1.
    /// </summary>
    public void SetScrollWheelZoomLocked(bool locked, bool resetZoomAndFocusStage1OnUnlock = false)
    {
        // Turning touchEffect off stops ScrollPane dragging as well as wheel zoom; the zoom reset
        // and stage 1 focus run only when locked is true and the second argument is set.
        _isScrollWheelZoomLocked = locked;
        var scrollPane = GetMapScrollPane();
        if (scrollPane != null)
            scrollPane.touchEffect = !locked;
        if (locked && resetZoomAndFocusStage1OnUnlock)
            ApplyZoomToMaxAndFocusStage1();
    }


    /// <summary>
    /// A battle end refreshes the stage icons asynchronously and updates the tower button straight
    /// away.
    /// </summary>
    private void OnBattleEnd()
    {
        RefreshIconState().Forget();
        RefreshBtnTower();
    }

    private void OnPanelClose()
    {
        _isPanelOpen = false;
    }

    /// <summary>
    /// Ignored while the panel is closed; the stage stays in the waiting list and the next OnShow
    /// animates it.
    /// </summary>
    private void OnUnlockStage()
    {
        if (!_isPanelOpen) return;

        CheckUnlockWaiting().Forget();
    }

    private void OnRefreshFollower()
    {
        RefreshIconState().Forget();
    }

    /// <summary>
    /// Yields first, so its reads of battle and unlock state happen on a later player-loop step
    /// than the event that triggered it.
    /// </summary>
    private async UniTask RefreshIconState()
    {
        await UniTask.Yield();
        // Current battle chapter of each team
        List<int> serverStages = new List<int>();
        // Entry j is the chapter that team slot j is fighting; tower battles are stored as 0 so
        // they never match a stage number of 1 or more below.
        for (int i = 0; i < 3; i++)
        {
            if (GlobalStageManager.Instance.GetCurrentStageType(i) == StageManagerType.Tower)
                serverStages.Add(0);
            else
                serverStages.Add(GlobalStageManager.Instance.GetCurrentBattleChapter(i));
        }


        for (int i = 1; i <= GlobalConfig.MAX_CHAPTER; i++)
        {
            ChapterDetail chapterDetail = LubanManager.Instance.GetChapterDetail(i);
            bool isUnLocked = PlayerDataManager.Instance.GetMapUnlockState(i);
            GButton icon = _locationList[i - 1];
            // Clears the team flag and label first, so a stage that no team is fighting any more
            // does not keep the old marker.
            ResetStageButtonVisual(icon);
            icon.GetController("Unlocked").selectedIndex = isUnLocked ? 1 : 0;
            // Locked stage buttons are made untouchable, so their click handler cannot open a
            // stage window.
            icon.touchable = isUnLocked;

            icon.GetChild("Text_StageName").text = LanguageManager.Instance.GetText(chapterDetail.NameKey);
            icon.GetChild("Text_StageIndex").text = $"{chapterDetail.Area} - {chapterDetail.Section}";

            //Fog of Shadow Removal
            if (isUnLocked && _mistImageList[chapterDetail.Area].visible)
            {
                _mistImageList[chapterDetail.Area].visible = false;
            }
            ChapterBossDetail chapterBossDetail = LubanManager.Instance.GetChapterBossDetail(i);

            Controller bossController = icon.GetController("State");
            Controller inBattleControll = icon.GetController("InBattle");
            bool meetConditionChapter = PlayerDataManager.Instance.Follower >= chapterBossDetail.UnLockFans;
            bool meetConditionArea = PlayerDataManager.Instance.GetMapClearState(i);
            bool clearBossState = PlayerDataManager.Instance.GetStageBossCompleteState(i);
            // IndexOf gives the first team slot fighting this stage, or -1 if none; when two slots
            // fight the same chapter, only the lower slot is shown.
            int showTeam = serverStages.IndexOf(i);

            if (showTeam >= 0)
            {
                inBattleControll.SetSelectedIndex(1);
                var flagIdleAnim = icon.GetChild("Anim_FlagIdle").asLoader;
                icon.GetController("ShowTeam").selectedIndex = showTeam;
                if (flagIdleAnim != null)
                    flagIdleAnim.visible = true;
                GTextField teamText = icon.GetChild("Text_Team").asTextField;
                List<int> battleTeamNums = GlobalStageManager.Instance.GetBattleTeamNums(showTeam);
                // The team label is shown only when exactly one team number is returned, e.g. a
                // list holding 2 shows "T3".
                if (battleTeamNums.Count == 1)
                {
                    teamText.text = $"T{battleTeamNums[0] + 1}";
                    teamText.visible = true;
                }
                else
                {
                    teamText.text = string.Empty;
                    teamText.visible = false;
                }
                // The completion is scaled by 100, clamped to 0 to 100 and shown without decimals,
                // so 0.456 shows as "46%".
                float progress = Mathf.Clamp((float)(PlayerDataManager.Instance.GetCurrentChapterCompletion(chapterBossDetail.IdChapter) * 100), 0f, 100f);
                icon.GetChild("Text_Percent").text = $"{progress:F0}%";
            }
            else
            {
                inBattleControll.selectedIndex = 0;
            }



            // The boss marker shows only when the follower count reaches the boss's UnLockFans,
            // the map clear state is set and the boss is not yet beaten.
            if (meetConditionChapter && meetConditionArea && !clearBossState)
            {
                bossController.selectedIndex = 1;
            }
            else
            {
                bossController.selectedIndex = 0;
            }
        }
        RefreshHellIconState();
        RefreshInBattleList();
    }

    /// <summary>
    /// Returns a stage button to its idle look: team slot 0, idle flag hidden, team text emptied.
    /// </summary>
    private void ResetStageButtonVisual(GButton icon)
    {
        icon.GetController("ShowTeam").selectedIndex = 0;
        var flagIdleAnim = icon.GetChild("Anim_FlagIdle").asLoader;
        if (flagIdleAnim != null)
            flagIdleAnim.visible = false;
        GTextField teamText = icon.GetChild("Text_Team").asTextField;
        teamText.text = string.Empty;
        teamText.visible = true; // Reset到默认可见状态，避免影响FlagOpen过渡动画
    }


    /// <summary>
    /// A hell icon is visible only while its area hell is unlocked and the area's reward is not yet
    /// claimed; the Clear controller reads 1 once every hell stage of the area is completed.
    /// </summary>
    private void RefreshHellIconState()
    {
        for (int i = 1; i <= 15; i++)
        {
            GButton hellIcon = _hellIconList[i - 1];
            GTextField progressText = hellIcon.GetChild("Text_Progress").asTextField;

            bool isUnlocked = PlayerDataManager.Instance.IsAreaHellUnlocked(i);
            bool isTalentUnlocked = PlayerDataManager.Instance.IsAreaHellRewardClaimed(i);

            hellIcon.visible = isUnlocked && !isTalentUnlocked;

            Controller clear = hellIcon.GetController("Clear");
            BattleBuffDetail forbidden = LubanManager.Instance.GetBattleBuffDetail(i);
            // Areas without a battle buff detail keep whatever tooltip they had before.
            if (forbidden != null)
            {
                string buffName = LanguageManager.Instance.GetText(forbidden.NameKey);
                hellIcon.GetChild("Image_Hover").asGraph.tooltips = LanguageManager.Instance.GetText("Stage/HellHint") + " -- " + buffName;
            }

            progressText.text = PlayerDataManager.Instance.GetAreaHellProgress(i);
            clear.selectedIndex = PlayerDataManager.Instance.IsAreaAllHellCompleted(i) ? 1 : 0;
        }
    }

    /// <summary>
    /// Tower battles show their layer number, PVP battles hide the item, and any other type shows
    /// "Area - Section"; a chapter of 0 or less hides the item for tower and other types.
    /// </summary>
    private void RefreshInBattleList()
    {
        for (int i = 0; i < 3; i++)
        {
            GComponent battleItem = _inBattleList.GetChildAt(i).asCom;
            StageManagerType stageType = GlobalStageManager.Instance.GetCurrentStageType(i);
            int serverBattleChapter = GlobalStageManager.Instance.GetCurrentBattleChapter(i);
            if (stageType == StageManagerType.Tower)
            {
                if (serverBattleChapter > 0)
                {
                    TowerDetail towerDetail = LubanManager.Instance.GetTowerDetail(serverBattleChapter);
                    battleItem.GetChild("Text_Stage").asTextField.text = $"{towerDetail.IdLayer}";
                    battleItem.GetController("ShowTeam").selectedIndex = i;
                    battleItem.visible = true;
                }
                else
                {
                    battleItem.visible = false;
                }
            }
            else if (stageType == StageManagerType.Pvp)
            {
                battleItem.visible = false;
            }
            else
            {
                if (serverBattleChapter > 0)
                {
                    ChapterDetail chapterDetail = LubanManager.Instance.GetChapterDetail(serverBattleChapter);
                    battleItem.GetChild("Text_Stage").asTextField.text = $"{chapterDetail.Area} - {chapterDetail.Section}";
                    battleItem.GetController("ShowTeam").selectedIndex = i;
                    battleItem.visible = true;
                }
                else
                {
                    battleItem.visible = false;
                }
            }
        }
    }

    /// <summary>
    /// Clicking a hell icon claims the area's reward once all its hell stages are completed, then shows the reward window.
    /// </summary>
    private void OnHellIconClick(int area)
    {
        // The reward can only be claimed when every hell stage of the area is done and the reward
        // is still unclaimed; the icons are refreshed before the reward window opens.
        if (PlayerDataManager.Instance.IsAreaAllHellCompleted(area) && !PlayerDataManager.Instance.IsAreaHellRewardClaimed(area))
        {
            PlayerDataManager.Instance.UnlockSkill(area);
            RefreshHellIconState();
            UIManager.Instance.ShowAbilityRewardWindow(area);
        }
    }

    /// <summary>
    /// Turns the slider value into a scale and keeps the viewport centre fixed, e.g. slider 50
    /// gives 1 + 0.5 × 1.25 = 1.625; from scale 1 with posX 0 and a 1000-wide view, the centre 500
    /// maps to 812.5, so posX becomes 312.5 before clamping.
    /// </summary>
    private void OnSliderValueChanged()
    {
        float t = Mathf.Clamp((float)_zoomSlider.value, 0f, 100f);
        float prevScale = _mapCore.scaleX;

        // New scale: 1 at 0, Max_Zoom_Scale at 100
        _currentZoomScale = 1f + (t / 100f) * (Max_Zoom_Scale - 1f);

        _mapSample.size = new Vector2(Base_Map_Width * _currentZoomScale, Base_Map_Height * _currentZoomScale);
        _mapCore.scaleX = _currentZoomScale;
        _mapCore.scaleY = _currentZoomScale;

        var scrollPane = _mapCore.scrollPane ?? _mapCore.parent?.scrollPane;
        if (scrollPane != null)
        {
            // 以“视口中心点”为锚点缩放，让地图看起来是朝向中间方向缩放
            float viewportCenterX = scrollPane.posX + scrollPane.viewWidth * 0.5f;
            float viewportCenterY = scrollPane.posY + scrollPane.viewHeight * 0.5f;

            // Falls back to 1 if the previous scale is not positive, so the division below never
            // divides by zero.
            float prev = prevScale > 0f ? prevScale : 1f;

            // 中心点在“缩放前地图坐标系”中的位置
            float worldX = viewportCenterX / prev;
            float worldY = viewportCenterY / prev;

            // 中心点在“缩放后地图坐标系”中的位置
            float newCenterX = worldX * _currentZoomScale;
            float newCenterY = worldY * _currentZoomScale;

            // 调整 ScrollPane 位置，使视口中心保持在缩放中心
            float newPosX = newCenterX - scrollPane.viewWidth * 0.5f;
            float newPosY = newCenterY - scrollPane.viewHeight * 0.5f;

            // 再基于“最新 contentWidth/contentHeight”夹紧到合法范围
            float maxX = Mathf.Max(0f, scrollPane.contentWidth - scrollPane.viewWidth);
            float maxY = Mathf.Max(0f, scrollPane.contentHeight - scrollPane.viewHeight);
            newPosX = Mathf.Clamp(newPosX, 0f, maxX);
            newPosY = Mathf.Clamp(newPosY, 0f, maxY);

            // Update UI directly, avoid triggering its scroll animation
            scrollPane.SetPosX(newPosX, false);
            scrollPane.SetPosY(newPosY, false);
        }
    }

    /// <summary>
    /// Zoom to max and focus on Stage 1.
    /// </summary>
    private void ApplyZoomToMaxAndFocusStage1()
    {
        // Does nothing before SetMenu has created the slider.
        if (_zoomSlider == null) return;
        _zoomSlider.value = 100;
        OnSliderValueChanged();
        _centerLocationIndex = 0;
        CenterOnLocationWithScrollPane(0);
    }

    /// <summary>
    /// Uses the map's own ScrollPane or else its parent's; the null-conditional operators make it
    /// return null before SetMenu instead of throwing.
    /// </summary>
    private ScrollPane GetMapScrollPane()
    {
        return _mapCore?.scrollPane ?? _mapCore ?.parent?.scrollPane;
    }

    /// <summary>
    /// Out-of-range indices and a missing pane are ignored; the button position is scaled by the
    /// current map scale, e.g. x 400 at scale 2 is 800, and with a 1000-wide view posX becomes 300,
    /// then it is clamped and scrolled with animation.
    /// </summary>
    private void CenterOnLocationWithScrollPane(int idx)
    {
        if (idx < 0 || idx >= _locationList.Count)
        {
            return;
        }

        var scrollPane = GetMapScrollPane();
        if (scrollPane == null)
        {
            return;
        }

        GButton target = _locationList[idx];
        float targetX = target.position.x * _mapCore.scaleX;
        float targetY = target.position.y * _mapCore.scaleY;

        float newPosX = targetX - scrollPane.viewWidth * 0.5f;
        float newPosY = targetY - scrollPane.viewHeight * 0.5f;

        float maxX = Mathf.Max(0f, scrollPane.contentWidth - scrollPane.viewWidth);
        float maxY = Mathf.Max(0f, scrollPane.contentHeight - scrollPane.viewHeight);

        newPosX = Mathf.Clamp(newPosX, 0f, maxX);
        newPosY = Mathf.Clamp(newPosY, 0f, maxY);
        scrollPane.SetPosX(newPosX, true);
        scrollPane.SetPosY(newPosY, true);
    }

    /// <summary>
    /// Runs on the RefreshBattleState event, including after an in-battle cancel button is clicked.
    /// </summary>
    private void RefreshBattleState()
    {
        RefreshStageIcon();
        RefreshBtnTower();
    }

    /// <summary>
    /// The first team slot in tower mode drives the tower button's InBattle and ShowTeam
    /// controllers; with none, both go back to 0.
    /// </summary>
    private void RefreshBtnTower()
    {
        if (_btnTower == null) return;
        Controller inBattleController = _btnTower.GetController("InBattle");
        Controller showTeamController = _btnTower.GetController("ShowTeam");
        bool found = false;
        for (int team = 0; team < 3; team++)
        {
            if (GlobalStageManager.Instance.GetCurrentStageType(team) == StageManagerType.Tower)
            {
                inBattleController.selectedIndex = 1;
                showTeamController.selectedIndex = team;
                found = true;
                break;
            }
        }
        if (!found)
        {
            inBattleController.selectedIndex = 0;
            showTeamController.selectedIndex = 0;
        }
    }

    /// <summary>
    /// Reads the battle chapters before awaiting the icon refresh, then plays the flag-open
    /// animation for each non-tower slot with a chapter above 0, using the list index as the team
    /// slot.
    /// </summary>
    private async UniTask RefreshStageIcon()
    {
        List<int> currentBattleIndexs = GlobalStageManager.Instance.GetCurrentBattleChapters();
        await RefreshIconState();

        for (int i = 0; i < currentBattleIndexs.Count; i++)
        {
            int stage = currentBattleIndexs[i];
            if (stage > 0)
            {
                if (GlobalStageManager.Instance.GetCurrentStageType(i) == StageManagerType.Tower)
                    continue;
                PlayFlagOpenAnim(stage, i).Forget();
            }
        }
        await UniTask.Delay(1000);
    }

    /// <summary>
    /// stageId must be 1 to MAX_CHAPTER because it indexes _locationList at stageId - 1; the idle
    /// flag stays hidden for the 800 ms of the FlagOpen transition and is then shown.
    /// </summary>
    private async UniTask PlayFlagOpenAnim(int stageId, int showTeam)
    {
        var icon = _locationList[stageId - 1];
        var flagIdleAnim = icon.GetChild("Anim_FlagIdle").asLoader;
        icon.GetController("ShowTeam").selectedIndex = showTeam;
        flagIdleAnim.visible = false;
        icon.GetTransition("FlagOpen").Play();
        await UniTask.Delay(800);
        flagIdleAnim.visible = true;
    }

    /// <summary>
    /// Shows every mist image, returns the tower to its locked look, refreshes the icons and drops
    /// any pending tower unlock animation.
    /// </summary>
    private void ResetMap()
    {
        foreach (var mist in _mistImageList)
        {
            mist.visible = true;
        }
        _towerController.selectedIndex = 0;
        RefreshIconState().Forget();
        _pendingUnlockTower = false;
    }

    /// <summary>
    /// Takes the head of the player's shared waiting list and removes it before any await, so the
    /// same stage is not taken again by a later call.
    /// </summary>
    private async UniTask CheckUnlockWaiting()
    {
        var unlockStageWaitingList = PlayerDataManager.Instance.UnlockStageWaitingList;
        if (unlockStageWaitingList.Count <= 0) return;

        int unlockStage = unlockStageWaitingList[0];
        unlockStageWaitingList.RemoveAt(0);
        // Locate target map icon first
        CenterOnLocationWithScrollPane(unlockStage - 1);

        // Remove the "fog" corresponding to the target level (first find the chapter's Area, because the fog corresponds to the Area)
        var chapterDetail = LubanManager.Instance.GetChapterDetail(unlockStage);
        // The mist list is indexed by the chapter's Area, as in RefreshIconState.
        if (_mistImageList[chapterDetail.Area].visible)
        {
            _mistImageList[chapterDetail.Area].visible = false;
        }

        GButton icon = _locationList[unlockStage - 1];
        icon.GetTransition("Unlocking").Play();
        // Made clickable at once, ahead of the next RefreshIconState.
        icon.touchable = true;
        // Waits 1.5 seconds for the button's Unlocking transition, then shows the unlock banner
        // and waits until its transition stops playing before switching the controller back to 0.
        await UniTask.Delay(1500);

        _unlockText.text = LanguageManager.Instance.GetText("Map/Unlock") + "\n" + LanguageManager.Instance.GetText(chapterDetail.NameKey);
        _stageUnlockController.selectedIndex = 1;
        _stageUnlockTransition.Play();
        await UniTask.WaitUntil(() => !_stageUnlockTransition.playing);
        _stageUnlockController.selectedIndex = 0;
    }

    /// <summary>
    /// Only records the unlock, so the tower animation plays the next time OnShow runs.
    /// </summary>
    private void OnUnlockTower()
    {
        _pendingUnlockTower = true;
    }
}
