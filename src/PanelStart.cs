/*
 * Wires the start menu: the start button, three save slots, a language picker, settings, exit and
 * a store link. SetMenu must be called first, because InitComponent looks up every child by name
 * and fills the fields the other methods use. Save slots are reread through SaveManager whenever
 * the save panel opens or a save is deleted. The most recently saved populated slot becomes the
 * start button's target. Picking a language stores it in PlayerPrefs and asks for a restart.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using FairyGUI;
using UnityEngine;

public class PanelStart : MonoBehaviour
{
    /// <summary>
    /// Position i must match item i of List_Language, because a clicked item's child index selects
    /// the language here.
    /// </summary>
    private static readonly LanguageType[] StartPanelLanguageMap =
    {
        LanguageType.ZhS,
        LanguageType.ZhT,
        LanguageType.En,
        LanguageType.Ja,
        LanguageType.Ko,
        LanguageType.EsEs,
        LanguageType.EsLa,
        LanguageType.Fr,
        LanguageType.Ru,
        LanguageType.PtPt,
        LanguageType.PtBr,
        LanguageType.De,
        LanguageType.Tr,
        LanguageType.Vi,
        LanguageType.It,
        LanguageType.Th,
        LanguageType.pl,
        LanguageType.nl,
        LanguageType.ar,
        LanguageType.id,
        LanguageType.cs,
        LanguageType.hu,
        LanguageType.ro,
        LanguageType.sv,
        LanguageType.fi,
        LanguageType.da,
        LanguageType.no,
        LanguageType.uk,
        LanguageType.bg,
        LanguageType.el,
        LanguageType.ms
    };

    private GComponent _menu;
    private Controller _saveController;
    private Controller _languageController;
    private Controller _languagePopUpController;
    private GList _languageList;
    private GTextField _chosenLanguageText;
    private GTextField _curLanguageText;
    private List<GComponent> _saveComps = new();
    /// <summary>
    /// Slot loaded by the start button; it stays 0 when no slot holds data.
    /// </summary>
    private int _newestSaveIndex;

    public void SetMenu(GComponent comp)
    {
        _menu = comp;
        InitComponent();
    }

    public GComponent GetMenu()
    {
        return _menu;
    }

    private void InitComponent()
    {
        _menu.GetChild("Btn_Start").asButton.onClick.Add(() => { OnStartGame(); });

        var saveComp = _menu.GetChild("Comp_Save").asCom;
        // The index in this list is the save index passed to SaveManager and StartGame.
        for (var i = 0; i < 3; i++) _saveComps.Add(saveComp.GetChild($"Comp_SaveSlot{i}").asCom);

        _saveController = _menu.GetController("Save");
        _languageController = _menu.GetController("Language");
        _languagePopUpController = _menu.GetController("LanguagePopUp");
        _saveController.onChanged.Add(OnSaveChanged);

        saveComp.GetChild("Btn_Close").asButton.onClick.Add(() => { _saveController.selectedIndex = 0; });

        _chosenLanguageText = _menu.GetChild("Text_ChosenLanguage").asTextField;
        _curLanguageText = _menu.GetChild("Text_CurLanguage").asTextField;
        _languageList = _menu.GetChild("List_Language").asList;
        _languageList.onClickItem.Add(OnLanguageItemClicked);
        _menu.GetChild("n24").asButton.onClick.Add(OpenLanguagePopup);
        _menu.GetChild("n31").asButton.onClick.Add(CloseLanguagePopup);

        _menu.GetChild("Btn_Setting").asButton.onClick.Add(ShowSettingOptions);
        _menu.GetChild("Btn_Exit").asButton.onClick.Add(() => { EventManager.Instance.InvokeEvent(EventType.LeaveGame); });
        _menu.GetChild("Btn_WishList").asButton.onClick.Add(OpenSteam);

        RefreshSavesData();
        InitPrevSave();
        RefreshTitle();
    }

    /// <summary>
    /// The default of -1 means continue from the newest save, while slot buttons pass their own
    /// index.
    /// </summary>
    private void OnStartGame(int index = -1)
    {
        if (index == -1) index = _newestSaveIndex;

        Debug.Log($"Load Save Index: {index}");

        EventManager.Instance.InvokeEvent(EventType.StartGame, index);
    }

    private void RefreshSavesData()
    {
        var newestTime = DateTime.MinValue;
        var saveManager = new SaveManager();
        for (var i = 0; i < 3; i++)
        {
            // Copies i because the lambdas below capture variables, and the shared loop counter
            // would read 3 by the time any button is clicked.
            var index = i;
            var comp = _saveComps[i];
            var ctrl = comp.GetController("Empty");
            var data = saveManager.GetSavePlayerData(i);

            if (data == null)
            {
                // Empty page 1 shows the new-game layout, and page 0 shows the filled-slot layout.
                ctrl.selectedIndex = 1;

                comp.GetChild("Text_SlotNum").asTextField.text = (i + 1).ToString();
                var btn = comp.GetChild("Btn_StartNew").asButton;
                // Clearing matters because this method reruns on every panel open and after a
                // delete. Without it, handlers would pile up and one click would fire several
                // times.
                btn.onClick.Clear();
                btn.onClick.Add(() => { OnStartGame(index); });
            }
            else
            {
                ctrl.selectedIndex = 0;

                comp.GetChild("Text_SlotNum").asTextField.text = (i + 1).ToString();

                var descTextField = comp.GetChild("Text_Desc").asTextField;
                var chapterDetail = LubanManager.Instance.GetChapterDetail(data.StageProgress);
                var progress = LanguageManager.Instance.GetText("Save/SaveProgress") +
                               $" {chapterDetail.Area} - {chapterDetail.Section}";
                // Example: 25 minutes gives floor(2.5) + 1 = 3, exactly 20 minutes also gives 3,
                // and 0 minutes gives 1.
                var playtime =
                    (int)Math.Floor(data.PlayTime.TotalMinutes / 10) + 1;
                var playTime = string.Format(LanguageManager.Instance.GetText("Save/PlayTime"), playtime);
                var goldAmount = string.Format(LanguageManager.Instance.GetText("Save/GoldAmount"),
                    data.GoldCurrency);
                descTextField.text = progress + "\n" + playTime + "\n" + goldAmount;

                var saveTimeText = comp.GetChild("Text_SaveTime").asTextField;
                var saveTime = LanguageManager.Instance.GetText("Save/SaveTime") +
                               $"\n{data.LastSaveTime:yyyy/MM/dd HH:mm:ss}";
                saveTimeText.text = saveTime;

                // The strict comparison keeps the earlier slot when two saves have the same
                // timestamp.
                if (newestTime < data.LastSaveTime)
                {
                    newestTime = data.LastSaveTime;
                    _newestSaveIndex = i;
                }

                var startBtn = comp.GetChild("Btn_Continue").asButton;
                startBtn.onClick.Clear();
                startBtn.onClick.Add(() => { OnStartGame(index); });

                var deleteBtn = comp.GetChild("Btn_Delete").asButton;
                deleteBtn.onClick.Clear();
                deleteBtn.onClick.Add(() => { ShowDeleteOptions(index); });
            }
        }
    }

    /// <summary>
    /// Waits 100 ms, then broadcasts the latest save's building levels; nothing is sent when none
    /// are returned.
    /// </summary>
    private async UniTask InitPrevSave()
    {
        await UniTask.Delay(100);
        var saveManager = new SaveManager();
        var buildingLevels = saveManager.GetLatestSaveBuildingLevels();
        if (buildingLevels != null)
            EventManager.Instance.InvokeEvent(EventType.PreviewBuildingLevel, buildingLevels);
    }

    private void ShowDeleteOptions(int index)
    {
        UIManager.Instance.ShowOptionWindow(LanguageManager.Instance.GetText("Save/DeleteConfirm"),
            () => { DeleteSave(index); });
    }

    /// <summary>
    /// Refreshing afterwards switches the deleted slot to its empty layout.
    /// </summary>
    private void DeleteSave(int saveIndex)
    {
        var saveManager = new SaveManager();
        saveManager.DeleteSave(saveIndex);
        RefreshSavesData();
    }

    private void ShowSettingOptions()
    {
        UIManager.Instance.ShowSettingWindow();
    }

    private void OnSaveChanged()
    {
        // Reloads only when the save panel opens at index 1, not when it closes.
        if (_saveController.selectedIndex == 1) RefreshSavesData();
    }

    private void OpenLanguagePopup()
    {
        if (_languagePopUpController == null) return;

        _languagePopUpController.selectedIndex = 1;
    }

    private void CloseLanguagePopup()
    {
        if (_languagePopUpController == null) return;

        _languagePopUpController.selectedIndex = 0;
    }

    /// <summary>
    /// The clicked item's position selects the language, and positions outside the map are ignored.
    /// The choice is saved under the Language key as the enum's integer value. The restart hint is
    /// fetched in the newly chosen language, and confirming it quits the application.
    /// </summary>
    private void OnLanguageItemClicked(EventContext context)
    {
        if (_languageList == null) return;

        var clickedObject = context.data as GObject;
        if (clickedObject == null) return;

        var index = _languageList.GetChildIndex(clickedObject);
        if (index < 0 || index >= StartPanelLanguageMap.Length) return;

        var selectedLanguage = StartPanelLanguageMap[index];
        var restartHint = LanguageManager.Instance.GetTextFor(selectedLanguage, "Hint/NeedToRestart");

        PlayerPrefs.SetInt("Language", (int)selectedLanguage);
        PlayerPrefs.Save();

        _chosenLanguageText.text = clickedObject.text;
        _curLanguageText.text = clickedObject.text;
        CloseLanguagePopup();
        UIManager.Instance.ShowErrorWindowSysText(restartHint, selectedLanguage, () => { Application.Quit(); });
    }

    public void CloseSaveWindow()
    {
        _saveController.selectedIndex = 0;
    }

    /// <summary>
    /// Language page is 1 for Unknow, 2 for ZhT and 0 for every other language.
    /// </summary>
    private void RefreshTitle()
    {
        var langType = LanguageManager.Instance.CurrentLanguage;
        if (langType == LanguageType.Unknow)
        {
            _languageController.selectedIndex = 1;
        }
        else if (langType == LanguageType.ZhT)
        {
            _languageController.selectedIndex = 2;
        }
        else
        {
            _languageController.selectedIndex = 0;
        }
        SyncLanguageListSelection(langType);
    }

    private void SyncLanguageListSelection(LanguageType langType)
    {
        if (_languageList == null) return;

        // A language missing from the map, such as Unknow, falls back to En at index 2.
        var languageIndex = Array.IndexOf(StartPanelLanguageMap, langType);
        if (languageIndex < 0) languageIndex = Array.IndexOf(StartPanelLanguageMap, LanguageType.En);

        _languageList.selectedIndex = languageIndex;
        SyncChosenLanguage(languageIndex);
    }

    private void SyncChosenLanguage(int index)
    {
        if (_chosenLanguageText == null || _languageList == null) return;
        // The bounds check uses the list's item count, not the language map.
        if (index < 0 || index >= _languageList.numItems) return;

        _chosenLanguageText.text = _languageList.GetChildAt(index).text;
        _curLanguageText.text = _languageList.GetChildAt(index).text;
    }
    
    /// <summary>
    /// Opens a fixed store page address through Application.OpenURL.
    /// </summary>
    private void OpenSteam()
    {
        Application.OpenURL("https://store.steampowered.com/app/4282780?utm_source=Demo");
    }
}
