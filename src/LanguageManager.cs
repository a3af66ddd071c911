/*
 * Loads localized strings for a chosen language into a key-to-text map, switches the FairyGUI
 * default font, and rewrites text on UI objects that already exist. LoadLanguage works in order:
 * it sets CurrentLanguage, loads and registers that language's font, rebuilds the map through
 * GetString, walks the UI tree with UpdateObjectText, and saves the choice in PlayerPrefs. GetText
 * reads the map and returns the key itself when it is missing. GetTextFor reads the language table
 * directly for any language and leaves the map alone. The singleton is created on first access and
 * survives scene loads.
 */
using System.Collections.Generic;
using cfg;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;

public class LanguageManager : MonoBehaviour
{
    private static LanguageManager _instance;

    public static LanguageManager Instance
    {
        get
        {
            if (_instance == null)
            {
                var newManager = new GameObject("LanguageManager");
                _instance = newManager.AddComponent<LanguageManager>();
                // Kept across scene loads, so the map and CurrentLanguage persist after the first
                // LoadLanguage.
                DontDestroyOnLoad(newManager);
            }

            return _instance;
        }
    }
    
    /// <summary>
    /// English until LoadLanguage runs. GetString and the parameterless GetLanguageFont both read
    /// this value.
    /// </summary>
    public LanguageType CurrentLanguage { get; private set; } = LanguageType.En;

    /// <summary>
    /// Filled only by LoadLanguage, so before that call GetText returns every key unchanged.
    /// </summary>
    private Dictionary<string, string> _textMap = new();

    /// <summary>
    /// UI创建后调用
    /// </summary>
    public void LoadLanguage(LanguageType languageCode)
    {
        // Must be set first, because the font choice and GetString both read CurrentLanguage.
        CurrentLanguage = languageCode;

        // Step 1
        var newFontName = GetLanguageFont();
        var newFontAsset = Resources.Load<TMP_FontAsset>("Fonts/" + newFontName);
        // A missing font asset is logged, and the method carries on.
        if (newFontAsset == null)
        {
            Debug.LogError($"[LanguageManager] Font not found: Fonts/{newFontName}");
        }

        FairyGUI.FontManager.RegisterFont(new FairyGUI.TMPFont { name = newFontName, fontAsset = newFontAsset });

        // New FairyGUI text then uses the font registered just above.
        FairyGUI.UIConfig.defaultFont = newFontName;

        // Step 2
        _textMap.Clear();

        // Every table entry is cast to Localization, and the indexer overwrites any existing key.
        foreach (var (key, obj) in LubanManager.Instance.GetLanguageTable())
        {
            var localization = obj as Localization;
            var value = GetString(localization);
            _textMap[key] = value;
        }

        // Step 3
        UpdateAllViews();
        
        // Stored as the enum's int value under the "Language" key.
        PlayerPrefs.SetInt("Language", (int)languageCode);
    }
    
    #region 供UI直接读取

    public string GetText(string key)
    {
        // A missing key returns the key itself. For example, GetText("Foo") returns "Foo".
        return _textMap.GetValueOrDefault(key, key);
    }

    /// <summary>
    /// 获取指定语言文本
    /// </summary>
    public string GetTextFor(LanguageType language, string key)
    {
        var table = LubanManager.Instance.GetLanguageTable();
        if (table == null)
        {
            // With no table or no matching key, the key is returned as is.
            return key;
        }

        if (!table.TryGetValue(key, out var localization))
        {
            return key;
        }

        var translation = language switch
        {
            LanguageType.ZhS => localization.ZhCn,
            LanguageType.ZhT => localization.ZhT,
            LanguageType.En => localization.En,
            LanguageType.Ja => localization.Ja,
            LanguageType.Ko => localization.Ko,
            LanguageType.EsEs => localization.EsEs,
            LanguageType.EsLa => localization.EsLa,
            LanguageType.Fr => localization.Fr,
            LanguageType.Ru => localization.Ru,
            LanguageType.PtPt => localization.PtPt,
            LanguageType.PtBr => localization.PtBr,
            LanguageType.De => localization.De,
            LanguageType.Vi => localization.Vi,
            LanguageType.It => localization.It,
            LanguageType.Th => localization.Th,
            LanguageType.pl => localization.Pl,
            LanguageType.Tr => localization.Tr,
            LanguageType.nl => localization.Nl,
            LanguageType.ar => localization.Ar,
            LanguageType.id => localization.Id,
            LanguageType.cs => localization.Cs,
            LanguageType.hu => localization.Hu,
            LanguageType.ro => localization.Ro,
            LanguageType.sv => localization.Sv,
            LanguageType.fi => localization.Fi,
            LanguageType.da => localization.Da,
            LanguageType.no => localization.No,
            LanguageType.uk => localization.Uk,
            LanguageType.bg => localization.Bg,
            LanguageType.el => localization.El,
            LanguageType.ms => localization.Ms,
            _ => localization.En
        };

        // A null translation falls back to English, and languages without an arm above also get
        // English.
        return translation ?? localization.En;
    }

    #endregion

    #region 辅助

    private void UpdateAllViews()
    {
        var root = FairyGUI.GRoot.inst;
        if (root == null)
        {
            // Does nothing when the FairyGUI root does not exist yet.
            return;
        }

        for (var i = 0; i < root.numChildren; i++)
        {
            var child = root.GetChildAt(i);
            if (child != null)
            {
                UpdateObjectText(child);
            }
        }

        // MainMenu and FrontMainMenu are walked as well whenever they are non-null.
        var mainMenu = UIManager.Instance.MainMenu;
        if (mainMenu != null)
        {
            for (var i = 0; i < mainMenu.numChildren; i++)
            {
                var child = mainMenu.GetChildAt(i);
                if (child != null)
                {
                    UpdateObjectText(child);
                }
            }
        }

        var frontMainMenu = UIManager.Instance.FrontMainMenu;
        if (frontMainMenu != null)
        {
            for (var i = 0; i < frontMainMenu.numChildren; i++)
            {
                var child = frontMainMenu.GetChildAt(i);
                if (child != null)
                {
                    UpdateObjectText(child);
                }
            }
        }
    }

    public void UpdateObjectText(FairyGUI.GObject obj)
    {
        // Null or disposed objects are skipped, which also ends the recursion.
        if (obj == null || obj._disposed)
        {
            return;
        }

        // Buttons and labels change text only when data holds a key. An empty lookup result keeps
        // the current text.
        if (obj.asButton != null)
        {
            var key = obj.data as string;
            if (!string.IsNullOrEmpty(key))
            {
                var finalText = GetText(key);
                obj.asButton.text = string.IsNullOrEmpty(finalText) ? obj.asButton.text : finalText;
            }
        }

        // Text fields fall back to their own text as the key. Text that is not a key comes back
        // unchanged from GetText, so it stays the same.
        if (obj.asTextField != null)
        {
            var key = obj.data as string;
            if (string.IsNullOrEmpty(key))
            {
                key = obj.asTextField.text;
            }

            if (!string.IsNullOrEmpty(key))
            {
                obj.asTextField.text = GetText(key);
            }
        }

        if (obj.asRichTextField != null)
        {
            var key = obj.data as string;
            if (string.IsNullOrEmpty(key))
            {
                key = obj.asRichTextField.text;
            }

            if (!string.IsNullOrEmpty(key))
            {
                obj.asRichTextField.text = GetText(key);
            }
        }

        if (obj.asLabel != null)
        {
            var key = obj.data as string;
            if (!string.IsNullOrEmpty(key))
            {
                var finalText = GetText(key);
                obj.asLabel.text = string.IsNullOrEmpty(finalText) ? obj.asLabel.text : finalText;
            }
        }

        // Components recurse into every child, so one call updates a whole subtree. One object can
        // match several of these casts and pass through more than one branch.
        if (obj.asCom != null)
        {
            for (var i = 0; i < obj.asCom.numChildren; i++)
            {
                UpdateObjectText(obj.asCom.GetChildAt(i));
            }
        }
    }

    /// <summary>
    /// 按表的当前语言取对应的文本
    /// </summary>
    private string GetString(Localization detail)
    {
        // CurrentLanguage picks the table column. Languages without an arm read English.
        var text = CurrentLanguage switch
        {
            LanguageType.ZhS => detail.ZhCn,
            LanguageType.ZhT => detail.ZhT,
            LanguageType.En => detail.En,
            LanguageType.Ja => detail.Ja,
            LanguageType.Ko => detail.Ko,
            LanguageType.EsEs => detail.EsEs,
            LanguageType.EsLa => detail.EsLa,
            LanguageType.Fr => detail.Fr,
            LanguageType.Ru => detail.Ru,
            LanguageType.PtPt => detail.PtPt,
            LanguageType.PtBr => detail.PtBr,
            LanguageType.De => detail.De,
            LanguageType.It => detail.It,
            LanguageType.Th => detail.Th,
            LanguageType.Vi => detail.Vi,
            LanguageType.pl => detail.Pl,
            LanguageType.Tr => detail.Tr,
            LanguageType.nl => detail.Nl,
            LanguageType.ar => detail.Ar,
            LanguageType.id => detail.Id,
            LanguageType.cs => detail.Cs,
            LanguageType.hu => detail.Hu,
            LanguageType.ro => detail.Ro,
            LanguageType.sv => detail.Sv,
            LanguageType.fi => detail.Fi,
            LanguageType.da => detail.Da,
            LanguageType.no => detail.No,
            LanguageType.uk => detail.Uk,
            LanguageType.bg => detail.Bg,
            LanguageType.el => detail.El,
            LanguageType.ms => detail.Ms,
            _ => detail.En
        };

        // A null entry is logged with its key, and the English text is returned in its place.
        if (text == null)
        {
            Debug.LogError("Language " + detail.Key + " has no language text");
            return detail.En;
        }

        return text;
    }
    
    /// <summary>
    /// 获取当前语言字体
    /// </summary>
    public string GetLanguageFont()
    {
        return GetLanguageFont(CurrentLanguage);
    }
    
    /// <summary>
    /// 获取指定语言字体
    /// </summary>
    public string GetLanguageFont(LanguageType language)
    {
        // Many languages share one font. Languages not listed, such as Ru's neighbours pl, nl or
        // cs, take the default arm.
        var fontName = language switch
        {
            LanguageType.ZhS => "fusion-pixel-12px-monospaced-zh_hans",
            LanguageType.ZhT => "fusion-pixel-12px-monospaced-zh_hant",
            LanguageType.En => "fusion-pixel-12px-monospaced-latin",
            LanguageType.Ja => "fusion-pixel-12px-monospaced-ja",
            LanguageType.Ko => "fusion-pixel-12px-monospaced-ko",
            LanguageType.EsEs => "fusion-pixel-12px-monospaced-latin",
            LanguageType.EsLa => "fusion-pixel-12px-monospaced-latin",
            LanguageType.Fr => "fusion-pixel-12px-monospaced-latin",
            LanguageType.Ru => "fusion-pixel-12px-monospaced-latin",
            LanguageType.PtPt => "fusion-pixel-12px-monospaced-latin",
            LanguageType.PtBr => "fusion-pixel-12px-monospaced-latin",
            LanguageType.De => "PixelifySans-Medium",
            LanguageType.Th => "BetterVCR 25.09",
            LanguageType.Vi => "GoogleSansFlex-VariableFont_GRAD,ROND,opsz,slnt,wdth,wght SDF",
            LanguageType.ar => "NotoSansArabic-Medium",
            LanguageType.It => "fusion-pixel-12px-monospaced-latin",
            LanguageType.Tr => "fusion-pixel-12px-monospaced-latin",
            _ => "fusion-pixel-12px-monospaced-latin",
        };

        return fontName;
    }
    #endregion
}
