/*
 * Builds a two-level help browser from configuration data. LubanManager supplies the categories,
 * each holding help entries, and every title and description is looked up through LanguageManager
 * by key. The constructor wires the close button, finds the text fields and fills the category
 * list once. Clicking a category's expand button collapses every category, expands that one,
 * selects its first entry and shows it. Clicking an entry shows its title and description in the
 * shared text fields.
 */
using System;
using FairyGUI;
using cfg.Help;

/// <summary>
/// 帮助窗口视图 - 使用 Luban 重构
/// </summary>
public class HelpGuideView : TabBase
{
    // UI 组件引用
    private GList _categoryList;
    private GTextField _titleText;
    private GTextField _descText;
    
    public HelpGuideView(GComponent panel)
    {
        this.contentPane = panel;
        _menu = panel;
        
        // InitComponent reads every child through _menu, so _menu must be assigned before this
        // call; the category list is built only here, once per view.
        InitComponent();
    }

    public void Show()
    {
        // Show and Hide only toggle visibility and never rebuild the lists, so configuration or
        // language changes after construction are not shown.
        _menu.visible = true;
    }

    public void Hide()
    {
        _menu.visible = false;
    }

    /// <summary>
    /// 初始化 UI 组件
    /// </summary>
    private void InitComponent()
    {
        // 绑定事件
        _menu.GetChild("closeButton").asButton.onClick.Add(() =>
        {
            // Closing goes through UIManager and hides all center views, not just this panel.
            UIManager.Instance.HideAllCenterViews();
        });

        _categoryList = _menu.GetChild("List_Category").asList;
        _titleText = _menu.GetChild("Text_Title").asTextField;
        // The description field sits inside the first item of List_Desc, so that list must already
        // contain at least one item when the view is constructed.
        _descText = _menu.GetChild("List_Desc").asList.GetChildAt(0).asCom.GetChild("Text_Desc").asTextField;
        
        LoadCategories();
    }

    /// <summary>
    /// 从 Luban 加载分类数据
    /// </summary>
    private void LoadCategories()
    {
        var allInfos = LubanManager.Instance.GetAllInfoDetail(); 
        // Items go back to the pool, so any reload reuses components instead of creating new ones.
        _categoryList.RemoveChildrenToPool();

        foreach (var categoryInfo in allInfos)
        {
            GComponent categoryItem = _categoryList.AddItemFromPool().asCom;
            categoryItem.GetChild("title").asTextField.text = LanguageManager.Instance.GetText(categoryInfo.CategoryKey);
            categoryItem.GetChild("Btn_Expend").asButton.onClick.Add(() =>
            {
                OnClickCategoryItem(categoryItem);
            });
            
            GList helpEntryList = categoryItem.GetChild("List_Entry").asList;
            helpEntryList.RemoveChildrenToPool();

            // 遍历该分类下的所有词条
            foreach (var helpEntry in categoryInfo.HelpItems)
            {
                GButton helpEntryItem = helpEntryList.AddItemFromPool().asButton;
                helpEntryItem.title = LanguageManager.Instance.GetText(helpEntry.TitleKey);
                // The entry is stored on the button so OnClickCategoryItem can later read it back
                // from the first item and display it.
                helpEntryItem.data = helpEntry;
                
                // 绑定点击：显示详情
                helpEntryItem.onClick.Add(() =>
                {
                    ShowHelpContent(helpEntry);
                });
            }
            // Resizing to fit makes the nested entry list as tall as its items, so the expanded
            // category shows every entry without scrolling.
            helpEntryList.ResizeToFit();
        }
    }

    /// <summary>
    /// 显示指定词条内容
    /// </summary>
    private void ShowHelpContent(HelpEntry helpEntry)
    {
        // 替换标题
        _titleText.text = LanguageManager.Instance.GetText(helpEntry.TitleKey);
        // 把 HelpEntry 的 DescKey 转成真实文本
        string desc = LanguageManager.Instance.GetText(helpEntry.DescKey);
        // 处理换行
        _descText.text = new System.Text.StringBuilder(desc)
            .Replace("\\n", "\n")
            .Replace("\n", "\n")
            .ToString();
    }

    /// <summary>
    /// 折叠所有列表
    /// </summary>
    private void CollapseAllCategories()
    {
        for (int i = 0; i < _categoryList.numItems; i++)
        {
            GComponent categoryItem = _categoryList.GetChildAt(i).asCom;
            // Index 0 of the Expend controller is the collapsed state and index 1 the expanded
            // one, matching OnClickCategoryItem.
            categoryItem.GetController("Expend").selectedIndex = 0;
            GList helpItemList = categoryItem.GetChild("List_Entry").asList;
            for (int j = 0; j < helpItemList.numItems; j++)
            {
                helpItemList.GetChildAt(j).asButton.selected = false;
            }
        }
    }

    /// <summary>
    /// 点击分类：切换列表展开状态 + 自动显示第一个词条
    /// </summary>
    private void OnClickCategoryItem(GComponent categoryItem)
    {
        // 折叠所有列表
        CollapseAllCategories();

        // 展开此列表
        categoryItem.GetController("Expend").selectedIndex = 1;

        GList helpEntryList = categoryItem.GetChild("List_Entry").asList;
        // For a category with no entries, the category only expands and the title and description
        // already shown stay as they are.
        if (helpEntryList.numItems > 0 && helpEntryList.GetChildAt(0).asButton is GButton firstItem)
        {
            firstItem.selected = true;
            if (firstItem.data is HelpEntry helpEntry)
            {
                ShowHelpContent(helpEntry);
            }
        }
    }
}
