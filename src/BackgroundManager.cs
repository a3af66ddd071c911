/*
 * Loads map sprites from Resources and puts them into one indexed slot of three parallel renderer
 * arrays: background, foreground and shade. The map is chosen from a chapter's area, from a raw
 * region number, or from a tower level. A single scene-wide instance is reached through Instance,
 * and each missing sprite path is reported only once through a static set.
 */
using UnityEngine;
using System.Collections.Generic;

public class BackgroundManager : MonoBehaviour
{
    [SerializeField] private SpriteRenderer[] _backgroundRenderer;
    [SerializeField] private SpriteRenderer[] _foregroundRenderer;
    [SerializeField] private SpriteRenderer[] _shadeRenderer;
    /// <summary>
    /// This set is static and lasts for the whole run. HashSet.Add returns false for a path already
    /// present, so each missing path logs a warning only once.
    /// </summary>
    static HashSet<string> _warnedMissingBg = new HashSet<string>();
    private static BackgroundManager _instance;
    public static BackgroundManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<BackgroundManager>();
                if (_instance == null)
                {
                    // When no manager exists in the scene, one is created on a new GameObject, so
                    // the property never returns null.
                    _instance = new GameObject("BackgroundManager").AddComponent<BackgroundManager>();
                }
            }
            return _instance;
        }
    }

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        else if (_instance != this)
        {
            // A second manager, for example one whose Awake runs after Instance already cached
            // another, destroys its whole GameObject so that only the first stays registered.
            Destroy(gameObject);
        }
    }

    public void SetBackground(int index, int chapterIndex)
    {
        cfg.Fighter.ChapterDetail chapter = LubanManager.Instance.GetChapterDetail(chapterIndex);

        // The chapter's Area picks the map: for Area 3 the paths are Map/Map_3 and Map/Map_3_F.
        string bgPath = "Map/" + string.Format("Map_{0}", chapter.Area);
        string fgPath = "Map/" + string.Format("Map_{0}_F", chapter.Area);

        Sprite bgSprite = Resources.Load<Sprite>(bgPath);
        Sprite fgSprite = Resources.Load<Sprite>(fgPath);

        if (bgSprite == null && _warnedMissingBg.Add(bgPath))
            Debug.LogWarning("[BackgroundManager] Background sprite not found: " + bgPath);
        if (fgSprite == null && _warnedMissingBg.Add(fgPath))
            Debug.LogWarning("[BackgroundManager] Foreground sprite not found: " + fgPath);

        // Sprites are assigned even when loading failed, so a missing asset clears the slot
        // instead of leaving the previous map in place. The index must be valid in all three
        // arrays.
        _backgroundRenderer[index].sprite = bgSprite;
        _foregroundRenderer[index].sprite = fgSprite;
        // The shade reuses the background sprite and starts hidden until SetBackgroundShade
        // enables it.
        _shadeRenderer[index].sprite = bgSprite;

        _shadeRenderer[index].enabled = false;
    }

    /// <summary>
    /// 根据区域号切换背景（用于无尽模式）
    /// </summary>
    public void SetBackgroundByRegion(int index, int region)
    {
        string bgPath = "Map/" + string.Format("Map_{0}", region);
        string fgPath = "Map/" + string.Format("Map_{0}_F", region);

        Sprite bgSprite = Resources.Load<Sprite>(bgPath);
        Sprite fgSprite = Resources.Load<Sprite>(fgPath);

        if (bgSprite == null && _warnedMissingBg.Add(bgPath))
            Debug.LogWarning("[BackgroundManager] Background sprite not found: " + bgPath);
        if (fgSprite == null && _warnedMissingBg.Add(fgPath))
            Debug.LogWarning("[BackgroundManager] Foreground sprite not found: " + fgPath);

        // Unlike SetBackground, this leaves the shade renderer untouched.
        _backgroundRenderer[index].sprite = bgSprite;
        _foregroundRenderer[index].sprite = fgSprite;
    }

    /// <summary>
    /// 根据塔层数切换背景（用于无尽模式等级塔）
    /// </summary>
    public void SetBackgroundTower(int index, int level)
    {
        int numLevel = GetRangeLevel(level);
        string bgPath = "Map/Map_Tower" + numLevel.ToString();

        Sprite bgSprite = Resources.Load<Sprite>(bgPath);

        if (bgSprite == null && _warnedMissingBg.Add(bgPath))
            Debug.LogWarning("[BackgroundManager] Tower background sprite not found: " + bgPath);

        _backgroundRenderer[index].sprite = bgSprite;
        // Tower maps have no foreground layer, so any earlier foreground is cleared.
        _foregroundRenderer[index].sprite = null;
    }

    public void SetBackgroundShade(int index, bool isShade)
    {
        _shadeRenderer[index].enabled = isShade;
    }

    /// <summary>
    /// Maps a level to one of five bands of 20 within each hundred. For example, 145 % 100 = 45
    /// gives 3. A remainder of 20 gives 1, 100 gives 0 and so 1, and 81 to 99 give 5. A negative
    /// input leaves a negative remainder and falls into band 1.
    /// </summary>
    public static int GetRangeLevel(int num)
    {
        int result = num % 100;

        if (result <= 20)
        {
            return 1;
        }
        else if (result <= 40)
        {
            return 2;
        }
        else if (result <= 60)
        {
            return 3;
        }
        else if (result <= 80)
        {
            return 4;
        }
        else
        {
            return 5;
        }
    }
}
