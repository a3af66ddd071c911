/*
 * Displays one character's config details in a popup attached to a caller's component: class
 * names, rank, cost, attack and ability descriptions with icons, tier and spawn-position page.
 * ShowWindow stores the index, opens the popup above or below the anchor, and then RefreshWindow
 * reads config and language text. A coroutine on the shared helper then scrolls both description
 * lists repeatedly. It ends by itself once the menu is hidden, and StopAutoScroll cancels any
 * earlier run before a new one starts.
 */
using UnityEngine;
using FairyGUI;
using cfg.Fighter;
using System.Collections.Generic;
using FairyGUI.Utils;

public class CharInfoWindow : Window
{
    public GComponent menu;

    private GTextField _className;
    private GTextField _mainClassName;
    private GTextField _rankText;
    private GTextField _costText;
    private GList _attackTextList;
    private GComponent _attackTextComp;
    private GList _abilityTextList;
    private GComponent _abilityTextComp;

    // 自动滚动支持
    private UnityEngine.Coroutine _autoScrollCoroutine;

    private GComponent _charIconLoader;
    private GLoader _charAnimLoader;
    private GLoader _atkLoader;
    private GLoader _abilityLoader;

    private Controller _tierController;
    private Controller _posController;

    private int _charIndex;

    public CharInfoWindow(GComponent comp)
    {
        menu = comp;
        InitComponent();
    }

    private void InitComponent()
    {
        _className = menu.GetChild("Text_ClassName").asTextField;
        _mainClassName = menu.GetChild("Text_MainClassName").asTextField;
        _rankText = menu.GetChild("Text_RankText").asTextField;
        _costText = menu.GetChild("Text_CostText").asTextField;
        _attackTextList = menu.GetChild("Text_AtkDesc").asList;
        // Only the first item of each list is used, and its "title" field receives the whole
        // description; each list must already hold at least one item when the window is built.
        _attackTextComp = _attackTextList.GetChildAt(0).asCom;
        _abilityTextList = menu.GetChild("Text_AbilityDesc").asList;
        _abilityTextComp = _abilityTextList.GetChildAt(0).asCom;
        _charIconLoader = menu.GetChild("Comp_CharIcon").asCom;
        _charAnimLoader = menu.GetChild("Loader_Char").asLoader;
        _atkLoader = menu.GetChild("Loader_AttackIcon").asLoader;
        _abilityLoader = menu.GetChild("Loader_AbilityIcon").asLoader;
        _tierController = menu.GetController("Tier");
        _posController = menu.GetChild("Comp_CharPos").asCom.GetController("Pos");
    }

    public void ShowWindow(int charIndex,GComponent parent)
    {
        _charIndex = charIndex;
        // The anchor's global top-left decides the direction; for example, on a 1080-high stage an
        // anchor at y 600 is in the lower half, so the popup opens upward.
        if (parent.LocalToGlobal(new Vector2(0,0)).y >= Stage.inst.size.y * 0.5f)
        {
            GRoot.inst.ShowPopup(menu, parent,PopupDirection.Up);
        }
        else
        {
            GRoot.inst.ShowPopup(menu, parent,PopupDirection.Down);
        }
        RefreshWindow();
    }

    private void RefreshWindow()
    {
        CharacterDetail charDetail = LubanManager.Instance.GetCharacterDetail(_charIndex);

        // An unknown index returns before any field is written, so the popup keeps showing the
        // previous character.
        if (charDetail == null)
        {
            return;
        }
        CharacterTypes type = GetBaseClass(charDetail.Role);
        // The key is built from the enum name; for example, Role 2 gives "Char/Mage".
        string baseClassKey = $"Char/{type}";
        string baseClassName = LanguageManager.Instance.GetText(baseClassKey);
        
        _className.text = LanguageManager.Instance.GetText(charDetail.NameKey);
        _mainClassName.text = LanguageManager.Instance.GetText(baseClassName);
        _rankText.text = charDetail.Rank.ToString();
        _costText.text = charDetail.Cost.ToString();
        
        SkillDetail attackInfo = LubanManager.Instance.GetSkillDetail(charDetail.AttSkill);
        string? attackText = LanguageManager.Instance.GetText("BasicAttack/" + charDetail.Path);
        _attackTextComp.GetChild("title").asTextField.text = attackText;

        SkillDetail abilityInfo = LubanManager.Instance.GetSkillDetail(charDetail.AbiSkill);
        string? abilityText = LanguageManager.Instance.GetText("Ability/" + charDetail.Path);
        _abilityTextComp.GetChild("title").asTextField.text = abilityText;
        
        UIUtils.SetIcon(_charIconLoader.GetChild("icon").asLoader,"Icon_" + charDetail.Path);
        _charAnimLoader.url = UIPackage.GetItemURL("MainPackage",charDetail.Path);
        _atkLoader.url = UIPackage.GetItemURL("MainPackage", attackInfo.IconPath);
        _abilityLoader.url = UIPackage.GetItemURL("MainPackage", abilityInfo.IconPath);

        // The tier page is the rank number itself, so ranks must stay within the controller's page
        // count.
        _tierController.selectedIndex = charDetail.Rank;
        // The spawn point picks one of three pages: up to 3.3 gives page 0, up to 6.6 gives page
        // 1, and anything higher gives page 2. For example, 5.0 selects page 1.
        float p = charDetail.SpawnPoint;
        int page;
        if (p <= 3.3f)
        {
            page = 0;
        }
        else if (p <= 6.6f)
        {
            page = 1;
        }
        else
        {
            page = 2;
        }
        _posController.selectedIndex = page;

        // 启动描述文本的自动滚动
        StartAutoScroll();
    }

    private void StartAutoScroll()
    {
        // Only the attack list's pane is checked here; the ability list is expected to have a
        // scroll pane as well.
        if (_attackTextList == null || _attackTextList.scrollPane == null) return;
        // Stopping first keeps at most one scroll coroutine running across repeated refreshes.
        StopAutoScroll();
        _attackTextList.scrollPane.posY = 0;
        _abilityTextList.scrollPane.posY = 0;
        _autoScrollCoroutine = CoroutineHelper.Instance.StartCoroutine(CharInfoAutoScrollCoroutine());
    }

    private void StopAutoScroll()
    {
        if (_autoScrollCoroutine != null)
        {
            CoroutineHelper.Instance.StopCoroutine(_autoScrollCoroutine);
            _autoScrollCoroutine = null;
        }
    }

    private System.Collections.IEnumerator CharInfoAutoScrollCoroutine()
    {
        // Each cycle resets both lists to the top, waits 3 real seconds, scrolls down over 3
        // seconds and waits 3 more. The loop ends once the menu is null or hidden.
        while (menu != null && menu.visible)
        {
            // 回到顶部后等待 3 秒
            _attackTextList.scrollPane.posY = 0;
            _abilityTextList.scrollPane.posY = 0;
            yield return new WaitForSecondsRealtime(3);
            // Each list scrolls by its own content height over the same duration.
            float targetY = _attackTextList.scrollPane.contentHeight;
            float abilityTargetY = _abilityTextList.scrollPane.contentHeight;
            // When neither list has any content height, the coroutine ends for good instead of
            // looping.
            if (targetY <= 0 && abilityTargetY <= 0) yield break;

            // 向下滚动 targetY，用无缩放时间驱动
            float elapsed = 0;
            while (elapsed < 3f)
            {
                if (menu == null || !menu.visible) yield break;
                // Unscaled time keeps the scroll speed unchanged when the game's time scale is
                // altered or set to zero.
                elapsed += Time.unscaledDeltaTime;
                // t runs from 0 to 1 over three seconds; for example, at 1.5 s a list with content
                // height 400 sits at posY 200.
                float t = Mathf.Clamp01(elapsed / 3f);
                float y = Mathf.Lerp(0, targetY, t);
                _attackTextList.scrollPane.posY = y;
                _abilityTextList.scrollPane.posY = Mathf.Lerp(0, abilityTargetY, t);
                yield return null;
            }

            // 等待 3 秒后回到顶部，循环
            yield return new WaitForSecondsRealtime(3);
        }
    }

    /// <summary>
    /// Maps config role numbers 1 to 7 to base classes; any other number gives None.
    /// </summary>
    private CharacterTypes GetBaseClass(int index)
    {
        switch (index)
        {
            case 1: return CharacterTypes.Warrior;
            case 2: return CharacterTypes.Mage;
            case 3: return CharacterTypes.Priest;
            case 4: return CharacterTypes.Archer;
            case 5: return CharacterTypes.Thief;
            case 6: return CharacterTypes.Orcish;
            case 7: return CharacterTypes.Elf;
            default: return CharacterTypes.None;
        }
    }
}
