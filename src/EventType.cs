/// <summary>
/// Event identifiers with implicit values counted from None = 0 in declaration order. Inserting or
/// removing a member anywhere therefore shifts the number of every later member, so any stored
/// numeric event value would then name a different event. Members are grouped by area. The groups
/// cover launch, system and settings actions, UI refreshes, shop stock notifications between data
/// and UI, tab switching, battle flow and combat UI, buildings, quests, currency changes, dialogs,
/// towers, progress hooks named On..., and guide click steps.
/// </summary>
public enum EventType
{
    None,

    // Launch Screen
    StartGame,
    OnStartGameComplete,

    // System
    SaveGame,
    LoadGame,
    LeaveGame,
    OnNewDay,
    ReturnToMainScreen,
    ResetMapMist,
    ReApplyWindowOffset,
    SetGameSpeed,
    ToggleGameSpeed,
    SetDisplaySize,
    SwitchDisplayScreen,
    LoadLanguageComplete,
    UpdateGuideLevel,

    // UI
    CloseWindowCamp,
    CloseWindowMap,
    CloseRightOption,

    RefreshRecruitList,

    RefreshCharacter,
    RefreshCharacterBaseInfo,
    RefreshTeam,
    RefreshItem,
    RefreshMaterial,
    RefreshEquipment,
    RefreshTempStorageWindow,
    RefreshFollower,
    RefreshQuest,
    RefreshTask,
    RefreshTitle,
    RefreshHasNewQuest,
    RefreshCompleteQuest,
    RefreshTeamNum,
    CharRecruitUnlock,
    ShowReward,
    RecruitChooseFirst,
    RefreshRecruitSettings,
    ShowWishListReminder,

    RefreshShopBuyStock,
    // UI ↔ Data 解耦事件
    ShopStockChanged,        // 库存变化通知（Data → UI）
    ShopStockRestored,       // 购物车恢复库存（UI → Data）
    ShopCartDisposeRequest,  // 请求回收ShopCart（ShopEntry → UI）

    AuctionTimerTick,

    // Tab Event
    SetIsOnBattleTab, // this is a trigger to update the windows show on character menu
    SwitchToBattleTab,
    SwitchToCampTab,
    OpenMap,
    OpenQuestTab,
    CloseQuestTab,
    CloseLootWindow,
    ClearLootWindow,
    RefreshGoldCurrency,
    RefreshExpCurrency,

    NotEnoughExp,

    SetPickStatus,
    ClearSelectionOnly, // This is for heal up process, this info will only be deleted after wind panel gets closed
    RemoveAllInfo, //this is for action like leave stage,
    PickTeam,

    PlayBattleAnim,
    OnBattleStart,
    OnBattleEnd,
    ForceEndBattle,
    ResetCombatUI,
    SetCombatUI,
    SetStageUI,
    SetBattleRewardUI,
    CombatFadeEvent,
    RefreshBattleState,
    EnemyDropMaterial,
    EnemyDropEquipment,
    ShowBuffIcon,
    ShowTowerBuffIcon,
    UnlockStage,
    FarmStageFail,
    SkillTriggered,
    SwitchShowBattleTeam,

    UpdateBuildingLevel,
    UpgradeBuildingLevel,
    PreviewBuildingLevel,
    PassengerPopUp,
    RefreshExploreDeploy,
    OnExploreRewardReady,

    Menu_LevelUp,

    Recruit_Refresh,

    AddQuest,
    CompleteQuest,
    QuestToggleMark,
    RefreshMarkedQuests,

    UseGold,
    UseExperience,
    GainGold,
    GainExperience,
    GainFollower,
    RecordDamage,//伤害统计

    ShowDialogHint,//对话交互提示

    OnPauseDialogOpened,
    OnPauseDialogClosed,

    UnlockTower,
    OnCompleteTowerLevel,

    OnEnterStage,
    OnStageCompleted,
    OnForgeEquipment,
    OnDismantleEquipment,
    OnEnchantEquipment,
    OnSellEquipment,
    OnBoardItem,
    OnShopPurchase,
    OnCharLevelUp,
    OnCharJobChange,
    OnRecruitAdventurer,
    OnExploreTickReward,

    // Guide
    ShowGuide,
    ClickQuickQuest,
    ClickQuestTabBtn,
    ClickQuestInfo,
    ClickMap,
    ClickStage,
    ClickStageTeam,
    ClickStageStart,
    ClickBF,
    ClickBFCharTab,
    ClickBFBag,
    ClickBFLevelUp,
    ClickSwitchBossStatus,
    ClickBFTeamTab,
    ClickBFTeamChar,
    ClickBFTeamMember,
    ClickBFTeamClickBuildBtn,
    MemberSelectArrow,
    ClickTrain,
    ClickTrainClass,
    ClickTrainChar,
    ClickAbility,
    ClickAutoAbility,
    AutoAbilityChanged,
    StartBattle,
    ClickQuestFinish,
    ClickCampTabBtn,
    ClickBattleTabBtn,
    SyncAlwaysTopState,
    SettingSeasonChanged
}
