/*
 * Formats numbers for display, either with invariant-culture comma grouping or with K/M/B suffixes
 * truncated to one decimal. It also picks a localized random character name from config tables.
 * Each K/M/B overload strips the sign, tests thresholds from largest down, and hands the value to
 * FormatScaledNumber, which floors rather than rounds. Random names are looked up by a role-based
 * id and resolved for the current language, falling back to English.
 */
using UnityEngine;
using System;
using System.Globalization;

public static class TextUtil
{ 
    // 整数逗号格式化 用于强化次数和数量
    public static string FormatNumberWithCommas(int number)
    {
        // #,##0 groups thousands and drops decimals. InvariantCulture keeps the comma separator
        // whatever the device locale, so 1234567 becomes "1,234,567".
        return number.ToString("#,##0", CultureInfo.InvariantCulture);
    }
    // 浮点数逗号格式化 用于属性值
    public static string FormatNumberWithCommas(float number)
    {
        // The optional # digits print only the decimals that are needed, so 1234.5f gives
        // "1,234.5" and 1000f gives "1,000" with no trailing point.
        return number.ToString("#,##0.#######", CultureInfo.InvariantCulture);
    }

    // 双精度浮点数逗号格式化
    public static string FormatNumberWithCommas(double number)
    {
        // Sixteen optional decimal places let double precision show without trailing zeros.
        return number.ToString("#,##0.################", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// 重载 整数转K/M/B
    /// </summary>
    /// <param name="number"></param>
    /// <returns></returns>
    public static string FormatNumberToKm(this int number)
    {
        // Negative values are formatted by magnitude and prefixed, e.g. -2500 gives "-2.5K".
        if (number < 0) return "-" + GetNumToKmString(-number); // 负数 取绝对值
        return GetNumToKmString(number);
    }

    /// <summary>
    /// Thresholds are tested from largest down, so each value takes the biggest suffix it reaches.
    /// </summary>
    private static string GetNumToKmString(int number)
    {
        if (number >= 1_000_000_000_000L) // 1T 或以上
        {
            return number.ToString("0.##E+0", CultureInfo.InvariantCulture);
        }
        if (number >= 1_000_000_000L) // 10亿级 (B - Billion)
        {
            return FormatScaledNumber(number, 1_000_000_000.0, "B");
        }
        if (number >= 1_000_000L) // 百万级 (M - Million)
        {
            return FormatScaledNumber(number, 1_000_000.0, "M");
        }
        // Example: 999 stays "999", while 1000 becomes "1.0K" because F1 always prints one
        // decimal.
        if (number >= 1_000L) // 千级 (K - Kilo)
        {
            return FormatScaledNumber(number, 1_000.0, "K");
        }
        // 小于1000，直接返回原数字的字符串
        return number.ToString();
    }

    /// <summary>
    /// 按除数缩放并保留1位小数，附加单位后缀
    /// </summary>
    /// <param name="number"></param>
    /// <param name="divisor"></param>
    /// <param name="suffix"></param>
    /// <returns></returns>
    private static string FormatScaledNumber(double number, double divisor, string suffix)
    {
        
        // (number) / divisor (保留1位小数)
        // 乘以10，舍去小数，再除以10，实现不四舍五入
        double scaledValue = Math.Floor((number / divisor) * 10) / 10;
        // Example: 1,999,999 / 1e6 = 1.999999, times 10 is 19.99999, floored to 19 and divided
        // back to 1.9, giving "1.9M"; rounding would have shown "2.0M".
        return scaledValue.ToString("F1", CultureInfo.InvariantCulture) + suffix;
    }

    /// <summary>
    /// 重载 长整型转K/M/B
    /// </summary>
    /// <param name="number"></param>
    /// <returns></returns>
    public static string FormatNumberToKm(long number)
{
    // Unlike the int overload, this recurses on the magnitude, so the positive branches below
    // handle the value.
    if (number < 0) return "-" + FormatNumberToKm(-number); // 负数取绝对值
    // From one trillion up, scientific notation replaces suffixes, e.g. 2,500,000,000,000 prints
    // "2.5E+12".
    if (number >= 1_000_000_000_000L) // 1T 或以上（长整型范围）
    {
        return number.ToString("0.##E+0", CultureInfo.InvariantCulture);
    }
    if (number >= 1_000_000_000L) // 10亿级 (B)
    {
        return FormatScaledNumber(number, 1_000_000_000.0, "B");
    }
    if (number >= 1_000_000L) // 百万级 (M)
    {
        return FormatScaledNumber(number, 1_000_000.0, "M");
    }
    if (number >= 1_000L) // 千级 (K)
    {
        return FormatScaledNumber(number, 1_000.0, "K");
    }
    return number.ToString(); // 直接处理长整型
}

    /// <summary>
    /// 重载 双精度浮点转K/M/B
    /// </summary>
    /// <param name="number"></param>
    /// <returns></returns>
    public static string FormatNumberToKm(double number)
{
    if (number < 0) return "-" + FormatNumberToKm(-number); // 负数取绝对值
    if (number >= 1e12) // 1e12 = 1万亿（B表示的最大单位）
    {
        return number.ToString("0.##E+0", CultureInfo.InvariantCulture);
    }
    if (number >= 1e9) // 10亿级 (B)
    {
        return FormatScaledNumber(number, 1_000_000_000.0, "B");
    }
    if (number >= 1e6) // 百万级 (M)
    {
        return FormatScaledNumber(number, 1_000_000.0, "M");
    }
    if (number >= 1000) // 千级 (K)
    {
        return FormatScaledNumber(number, 1_000.0, "K");
    }
    // Below 1000 no scaling or truncation happens, so fractions pass through unchanged.
    return number.ToString(); // 直接转为字符串
}

/// <summary>
/// 转换颜色为Hex
/// </summary>
/// <param name="color"></param>
/// <returns></returns>
public static string ColorToHex(Color color) 
{
    // ToHtmlStringRGB gives six hex digits without alpha, so the result has the form "#RRGGBB".
    return "#" + ColorUtility.ToHtmlStringRGB(color);
}

/// <summary>
/// 返回随机名字
/// </summary>
/// <param name="classId"></param>
/// <returns></returns>
public static string GenRandName(int classId)
{
    var characterDetail = LubanManager.Instance.GetCharacterDetail(classId);
    // Range's int upper bound is exclusive, so randNum is 1 to 50; Role 3 therefore gives name ids
    // 301 to 350.
    int randNum = UnityEngine.Random.Range(1,51);
    int randNameId = characterDetail.Role * 100 + randNum;
    var detail = LubanManager.Instance.GetRandomNameDetail(randNameId);
    // A missing name row gives an empty string instead of a null dereference.
    if(detail == null) return string.Empty;
    return GetRandNameByLanguage(detail,LanguageManager.Instance.CurrentLanguage);
}

private static string GetRandNameByLanguage(cfg.Fighter.RandNameDetail detail,LanguageType language)
    {
        // Languages not listed map to English directly.
        string result = language switch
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

            // 越南文.意大利文.泰语
            LanguageType.Vi => detail.Vi,
            LanguageType.It => detail.It,
            LanguageType.Th => detail.Th,
            // 波兰文.土耳其文.荷兰文.阿拉伯文.印尼文.捷克文.匈牙利文.罗马尼亚文.瑞典文.芬兰文.丹麦文.挪威文.乌克兰文.保加利亚文.希腊文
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
            _ => detail.En  // 默认语言
        };

        // 如果当前语言没有对应文本，回退到英文（如果配置存在非空）
        if (string.IsNullOrEmpty(result))
            return detail.En ?? string.Empty;  // 英文兜底

        return result;
    }
/// <summary>
/// Example: 1250 / 100.0 = 12.5, and Math.Round's default banker's rounding gives 12, so the result
/// is 1200; 1350 gives 1400.
/// </summary>
private static int RoundToHundredsInt(int number)
    {
        // 先除以100，四舍五入后再乘100
        return (int)(Math.Round(number / 100.0) * 100);
    }
}
