/*
 * Shows one recruitable fighter held in the panel's data and lets the player buy it. SetData
 * stores the fighter, and LoadRecruitChar fills the names, talent grades, skill icons, portrait,
 * rarity, tier, position and gold cost, or clears the panel when no fighter is set. The recruit
 * button's click handler, Recruit, adds the fighter, deducts gold, removes the candidate from the
 * tavern, clears the panel, updates recruit statistics and achievements, and raises recruit
 * events. GetCharType reports the type shown, or None after clearing.
 */
using System.Collections.Generic;
using cfg.Camp;
using cfg.Fighter;
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

public class RecruitCharWindow : Window
{
    /// <summary>
    /// The panel's data holds the displayed FighterObject and is null while the panel is empty.
    /// </summary>
    private GComponent _menu;
    private GComponent _skillDesc;
    /// <summary>
    /// Set on load and reset to None when emptied; returned by GetCharType.
    /// </summary>
    private CharacterTypes _charType;
    /// <summary>
    /// Position page 0 to 2 bucketed from the character's spawn point.
    /// </summary>
    private Controller _posController;

    public RecruitCharWindow(GComponent panel)
    {
        _menu = panel;
        InitComponent();
    }

    private void InitComponent()
    {
        _skillDesc = UIPackage.CreateObject("MainPackage", "Comp_SkillDesc").asCom;
        _posController = _menu.GetChild("Comp_CharPos").asCom.GetController("Pos");
        // Runs at construction, before any SetData, so the panel normally starts empty unless its
        // data was already set.
        LoadRecruitChar();
    }

    public void Reset()
    {
        EmptyRecruitItem(_menu);
    }

    /// <summary>
    /// Only stores the fighter; the UI changes when LoadRecruitChar is called.
    /// </summary>
    public void SetData(FighterObject fighterData)
    {
        _menu.data = fighterData;
    }

    public void LoadRecruitChar()
    {
        if (_menu.data == null)
        {
            EmptyRecruitItem(_menu);
            return;
        }

        FighterObject fighterData = (FighterObject)_menu.data;
        CharacterDetail charData = LubanManager.Instance.GetCharacterDetail(fighterData.Type);
        _charType = fighterData.Type;
        _menu.GetController("RecruitState").selectedPage = "off";
        _menu.GetChild("TextCharName").asTextField.text =
            LanguageManager.Instance.GetText("Char/" + charData.Path);
        _menu.GetChild("TextRank").asTextField.text = $"{charData.Rank}";
        _menu.GetChild("TextCost").asTextField.text = $"{charData.Cost}";
        _menu.GetChild("Text_Level").asTextField.text = $"Lv.{fighterData.Level}";
        // Each grade is shown by name and colored from the grade color map when the map has an
        // entry for it.
        SetTalentTextWithGrade(_menu.GetChild("TextStrength").asTextField, fighterData.TalentStat.Strength,
            GlobalConfig.GradeColorMap);
        SetTalentTextWithGrade(_menu.GetChild("TextKnowledge").asTextField, fighterData.TalentStat.Knowledge,
            GlobalConfig.GradeColorMap);
        SetTalentTextWithGrade(_menu.GetChild("TextStamina").asTextField, fighterData.TalentStat.Stamina,
            GlobalConfig.GradeColorMap);
        SetTalentTextWithGrade(_menu.GetChild("TextAgility").asTextField, fighterData.TalentStat.Agility,
            GlobalConfig.GradeColorMap);
        SetTalentTextWithGrade(_menu.GetChild("TextSpirit").asTextField, fighterData.TalentStat.Spirit,
            GlobalConfig.GradeColorMap);
        SetTalentTextWithGrade(_menu.GetChild("TextLuck").asTextField, fighterData.TalentStat.Luck,
            GlobalConfig.GradeColorMap);

        string iconStr = LubanManager.Instance.GetSkillDetail(charData.AttSkill).IconPath;
        string iconURL = UIPackage.GetItemURL("MainPackage", iconStr);
        GLoader attIcon = _menu.GetChild("Loader_AttackIcon").asLoader;
        attIcon.url = iconURL;
        attIcon.tooltips = LanguageManager.Instance.GetText("BasicAttack/" + charData.Path);
        iconStr = LubanManager.Instance.GetSkillDetail(charData.AbiSkill).IconPath;
        iconURL = UIPackage.GetItemURL("MainPackage", iconStr);
        GLoader abiIcon = _menu.GetChild("Loader_AbilityIcon").asLoader;
        abiIcon.url = iconURL;
        abiIcon.tooltips = LanguageManager.Instance.GetText("Ability/" + charData.Path);
        int passiveId = fighterData.PassiveSkillConfigs;
        PassiveDetail passiveDeatil = LubanManager.Instance.GetPassiveDetail(passiveId);
        iconURL = UIPackage.GetItemURL("MainPackage", passiveDeatil.IconPath);
        GLoader passIcon = _menu.GetChild("Loader_PassiveIcon").asLoader;
        passIcon.url = iconURL;

        string text = passiveDeatil.DescKey;
        _menu.GetChild("Text_Passive").text = LanguageManager.Instance.GetText(text);

        string charPath = LubanManager.Instance.GetCharacterDetail(fighterData.Type).Path;
        iconURL = UIPackage.GetItemURL("MainPackage", charPath);
        // A character without its own package item falls back to the default portrait.
        if (iconURL == null)
        {
            iconURL = UIPackage.GetItemURL("MainPackage", "DefaultChar");
        }

        _menu.GetChild("Loader_Char").asLoader.url = iconURL;

        iconURL = UIPackage.GetItemURL("MainPackage", charData.IconPath);
        _menu.GetChild("Comp_CharIcon").asCom.GetChild("icon").asLoader.url = iconURL;
        // The rarity frame comes from the fighter's total talent; EmptyRecruitItem resets it to 0.
        UIUtils.SetRare(_menu.GetChild("Comp_CharIcon").asCom, false,
            FighterTalent.GetTalentRare(fighterData.TalentStat.TotalTalent));
        _menu.data = fighterData;
        GButton recruitButton = _menu.GetChild("RecruitButton").asButton;
        recruitButton.selected = false;
        recruitButton.enabled = true;
        // The button carries the panel, not the fighter, so Recruit reads whichever fighter is in
        // the panel's data at click time.
        recruitButton.data = _menu;
        // Clearing first keeps repeated loads from stacking several Recruit handlers on one
        // button.
        recruitButton.onClick.Clear();
        recruitButton.onClick.Add(Recruit);
        double gold = PlayerDataManager.Instance.GoldCurrency;
        int cost = GetRecruitCost(charData.Rank);
        _menu.GetChild("TextCoin").asTextField.text = TextUtil.FormatNumberToKm(cost);
        // If the player cannot afford the cost, the cost is shown in red and the button is
        // disabled; otherwise it is shown in black and enabled.
        if (cost > gold)
        {
            _menu.GetChild("TextCoin").asTextField.color = Color.red;
            recruitButton.enabled = false;
        }
        else
        {
            _menu.GetChild("TextCoin").asTextField.color = Color.black;
            recruitButton.enabled = true;
        }


        _menu.GetController("Tier").selectedIndex = charData.Rank;
        // Example: spawn point 3.3 gives page 0, 5.0 gives page 1, and 7.0 gives page 2.
        int index = charData.SpawnPoint <= 3.3f ? 0 :
            charData.SpawnPoint <= 6.6f ? 1 : 2;

        _posController.selectedIndex = index;
    }

    private void Recruit(EventContext context)
    {
        GButton btn = context.sender as GButton;
        // The fighter is taken from the panel's data before Reset clears it, and the local copy is
        // used for every later step.
        FighterObject fighterObj = (FighterObject)((GComponent)btn.data).data;
        CharacterDetail charData = LubanManager.Instance.GetCharacterDetail(fighterObj.Type);
        int cost = GetRecruitCost(charData.Rank);
        btn.selected = true;
        FighterManager.Instance.AddFighter(fighterObj);
        PlayerDataManager.Instance.MinusGold(cost);
        // Removing the candidate from the tavern before clearing the panel prevents the same
        // fighter from being recruited twice.
        TavernManager.Instance.RemoveRecruitCharacter(fighterObj);
        Reset();
        RecordRecruitEvent(fighterObj);
        EventManager.Instance.InvokeEvent(EventType.RecruitChooseFirst);
    }

    //倍率5倍
    private int GetRecruitCost(int rank)
    {
        if (rank <= 1)
        {
            return 1000;
        }
        else
        {
            int basic = 1000;
            for (int i = 1; i < rank; i++)
            {
                // checked makes an overflow throw OverflowException instead of wrapping to a wrong
                // or negative cost.
                basic = checked(basic * 5);
            }

            return basic;
        }
    }

    /// <summary>
    /// Blanks every field, sets data to null, and disables the recruit button with its handlers
    /// removed, so an emptied panel cannot recruit.
    /// </summary>
    private void EmptyRecruitItem(GComponent com)
    {
        _menu.GetController("RecruitState").selectedPage = "off";
        _menu.GetController("Tier").selectedIndex = 0;
        _posController.selectedIndex = 0;
        com.GetChild("TextCharName").asTextField.text = "";
        com.GetChild("TextRank").asTextField.text = "";
        com.GetChild("TextCost").asTextField.text = "";
        com.GetChild("Text_Level").asTextField.text = "";
        com.GetChild("TextCoin").asTextField.text = "0";
        com.GetChild("TextCoin").asTextField.color = Color.black;
        com.GetChild("TextStrength").asTextField.text = "";
        com.GetChild("TextKnowledge").asTextField.text = "";
        com.GetChild("TextStamina").asTextField.text = "";
        com.GetChild("TextAgility").asTextField.text = "";
        com.GetChild("TextSpirit").asTextField.text = "";
        com.GetChild("TextLuck").asTextField.text = "";
        com.GetChild("Text_Passive").asTextField.text = "";
        com.GetChild("Loader_PassiveIcon").asLoader.url = "";
        com.GetChild("Loader_AttackIcon").asLoader.url = "";
        com.GetChild("Loader_AbilityIcon").asLoader.url = "";
        com.GetChild("Loader_AttackIcon").asLoader.tooltips = "";
        com.GetChild("Loader_AbilityIcon").asLoader.tooltips = "";
        com.GetChild("Loader_Char").asLoader.url = "";

        com.GetChild("Comp_CharIcon").asCom.GetChild("icon").asLoader.url = "";
        UIUtils.SetRare(com.GetChild("Comp_CharIcon").asCom, false, 0);
        com.data = null;
        _charType = CharacterTypes.None;
        GButton recruitButton = com.GetChild("RecruitButton").asButton;
        recruitButton.enabled = false;
        recruitButton.onClick.Clear();
    }

    private void SetTalentTextWithGrade(GTextField textField, TalentLevel value,
        Dictionary<string, string> gradeColorMap)
    {
        // The enum name is the map key. Without a matching color only the text is set, and the
        // field keeps its previous color.
        if (gradeColorMap.TryGetValue(value.ToString(), out string hexColor))
        {
            textField.text = $"{value}";
            textField.color = ToolSet.ConvertFromHtmlColor(hexColor);
        }
        else
        {
            textField.text = value.ToString();
        }
    }

    /// <summary>
    /// Counts the recruit and unlocks achievements at 10 and 100 recruits. It also counts recruits
    /// per rarity from total talent and unlocks further achievements when rarity 4 or rarity 5
    /// reaches 30. Then it raises the recruit event with the fighter and adds to the recruit count
    /// of the character's role.
    /// </summary>
    private void RecordRecruitEvent(FighterObject fighter)
    {
        PlayerDataManager.Instance.PlayerData.TotalFightersRecruited++;
        if (PlayerDataManager.Instance.PlayerData.TotalFightersRecruited >= 10)
        {
            SteamManager.UnlockAchievement("ARH_RECRUIT_FIGHTER_1");
        }

        if (PlayerDataManager.Instance.PlayerData.TotalFightersRecruited >= 100)
        {
            SteamManager.UnlockAchievement("ARH_RECRUIT_FIGHTER_2");
        }

        int rare = FighterTalent.GetTalentRare(fighter.TalentStat.TotalTalent);
        Dictionary<int, int> totalFightersRecruitedRare = PlayerDataManager.Instance.PlayerData.TotalFightersRecruitedRare;
        // A missing rarity key is created at 0 so the increment below cannot throw.
        if (!totalFightersRecruitedRare.ContainsKey(rare))
        {
            totalFightersRecruitedRare[rare] = 0;
        }

        totalFightersRecruitedRare[rare]++;
        if (totalFightersRecruitedRare.TryGetValue(4, out int orangeCount) && orangeCount >= 30)
        {
            SteamManager.UnlockAchievement("ARH_RECRUIT_FIGHTER_ORANGE");
        }

        if (totalFightersRecruitedRare.TryGetValue(5, out int redCount) && redCount >= 30)
        {
            SteamManager.UnlockAchievement("ARH_RECRUIT_FIGHTER_RED");
        }

        Dictionary<string, object> eventData = new Dictionary<string, object>
        {
            { "Fighter", fighter },
        };

        CharacterDetail charDetail = LubanManager.Instance.GetCharacterDetail(fighter.Type);
        EventManager.Instance.InvokeEvent<Dictionary<string, object>>(EventType.OnRecruitAdventurer, eventData);
        PlayerDataManager.Instance.AddMainClassRecruitCount(charDetail.Role);
    }

    public void RefreshTask()
    {
    }

    /// <summary>
    /// Returns None while the panel is empty.
    /// </summary>
    public CharacterTypes GetCharType()
    {
        return _charType;
    }
}
