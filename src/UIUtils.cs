/*
 * Fills FairyGUI widgets from item and equipment config: icon URLs from the MainPackage package,
 * localized titles and descriptions, and controller pages for rarity, level range, rank and lock.
 * Badge items are special. Their icon, name and description come from the equipment row linked
 * through Accoicate, and the badge text serves as a format string around the equipment name. The
 * two scroll helpers turn a target index into a horizontal scroll percentage for lists with a
 * scroll pane, and fall back to ScrollToView otherwise.
 */
using FairyGUI;
using UnityEngine;
using cfg.Prop;

/// <summary>
/// UI工具类
/// </summary>
public static class UIUtils
{
     /// <summary>
        /// 根据传入的道具信息设置图标
        /// </summary>
        /// <param name="loader">目标加载器</param>
        /// <param name="itemDetail">当前道具的结构定义</param>
        public static void SetIcon(GLoader loader,ItemDetail itemDetail)
        {
            // A null loader is ignored, so callers can pass the result of a failed child lookup,
            // as the GButton overload does.
            if(loader == null)
            {
                return;
            }
            
            // 如果itemDetail为null或IconLocation为空，清空loader
            if(itemDetail == null || string.IsNullOrEmpty(itemDetail.IconLocation))
            {
                // Setting url to null clears any icon left from an earlier item.
                loader.url = null;
                return;
            }

            // 成就称号
            if(itemDetail.IconLocation == "Icon_Badge")
            {
                // Badges load the shared Icon_Badge graphic first; the linked equipment's icon
                // then goes into that content's Loader_Icon child.
                loader.url = UIPackage.GetItemURL("MainPackage","Icon_Badge");

                var accoicate = itemDetail.Accoicate;
                // When Accoicate is 0 or no equipment row matches, only the badge graphic is
                // shown.
                if(accoicate == 0)
                {
                    return;
                }

                var equipDetail = LubanManager.Instance.GetEquipmentDetail(accoicate);
                if(equipDetail == null)
                {
                    return;
                }

                // The inner icon is set only when the loaded content is a component that has a
                // Loader_Icon child.
                var com = loader.component;
                if(com != null)
                {
                    var iconLoader = com.GetChild("Loader_Icon")?.asLoader;
                    if(iconLoader != null)
                    {
                        iconLoader.url = UIPackage.GetItemURL("MainPackage",equipDetail.IconLocation);
                    }
                }
                return;
            }

            // Every other item maps IconLocation straight to an item name in MainPackage.
            loader.url = UIPackage.GetItemURL("MainPackage",itemDetail.IconLocation);
        }

/// <summary>
/// 根据传入的道具信息设置名称
        /// </summary>
        /// <param name="textField">目标文本</param>
        /// <param name="itemDetail">当前道具的结构定义</param>
public static void SetTitle(GTextField textField,ItemDetail itemDetail)
        {
            // Either null argument leaves the text field unchanged.
            if(textField == null || itemDetail == null)
            {
                return;
            }

            string title = LanguageManager.Instance.GetText(itemDetail.NameKey);

            // Badge names treat the translated NameKey as a format string, e.g. a text "{0} Badge"
            // with equipment name "Sword" yields "Sword Badge".
            if(itemDetail.NameKey == "ItemName/Badge")
            {
                var accoicate = itemDetail.Accoicate;
                if(accoicate == 0)
                {
                    // Returning here skips the assignment below, so a badge without a linked
                    // equipment row keeps the field's previous text.
                    return;
                }

                var equipDetail = LubanManager.Instance.GetEquipmentDetail(accoicate);
                if(equipDetail == null)
                {
                    return;
                }

               
                // This is the same translation already held in title, now used as the format
                // pattern.
                string equipNameKey = LanguageManager.Instance.GetText(itemDetail.NameKey);
                string equipName = LanguageManager.Instance.GetText(equipDetail.LangKey);
                title = string.Format(equipNameKey,equipName);
            }

            textField.text = title;
            
        }

        /// <summary>
        /// 设置描述
        /// </summary>
        public static void SetDesc(GTextField textField,ItemDetail itemDetail)
        {
            if(textField == null || itemDetail == null)
            {
                return;
            }

            string desc = LanguageManager.Instance.GetText(itemDetail.DescKey);
            // Badge descriptions format the translated DescKey with the equipment name in the same
            // way. A missing link returns early and leaves the old description in place.
            if(itemDetail.NameKey == "ItemName/Badge")
            {
                var accoicate = itemDetail.Accoicate;
                if(accoicate == 0)
                {
                    return;
                }

                var equipDetail = LubanManager.Instance.GetEquipmentDetail(accoicate);
                if(equipDetail == null)
                {
                    return;
                }

               
                string equipDescKey = LanguageManager.Instance.GetText(itemDetail.DescKey);
                string equipName = LanguageManager.Instance.GetText(equipDetail.LangKey);
                desc = string.Format(equipDescKey,equipName);
                
            }
            
            textField.text = desc;
        }

        /// <summary>
        /// 设置按钮图标
        /// </summary>
        public static void SetIcon(GButton button,ItemDetail itemDetail)
        {
            // Looks up the button's icon child; a missing child reaches the GLoader overload as
            // null and is ignored there.
            SetIcon(button.GetChild("icon")?.asLoader,itemDetail); 
        }

        /// <summary>
        /// 直接设置icon
        /// </summary>
        public static void SetIcon(this GLoader loader,string iconLocation)
        {
            // Shared by the EquipmentDetail overload, which passes a null location for a null
            // detail and so clears the loader.
            if(loader == null)
            {
                return;
            }
            
            // 如果iconLocation为空，清空loader
            if(string.IsNullOrEmpty(iconLocation))
            {
                loader.url = null;
                return;
            }

            loader.url = UIPackage.GetItemURL("MainPackage",iconLocation);
        }

        /// <summary>
        /// 设置装备图标
        /// </summary>
        public static void SetIcon(this GLoader loader,cfg.Item.EquipmentDetail equipDetail)
        {
            SetIcon(loader,equipDetail?.IconLocation);
        }

        /// <summary>
        /// 设置稀有度 颜色.品质
        /// </summary>
        /// <param name="isEquipment">道具类型</param>
        /// <param name="rare">道具稀有度</param>
        public static void SetRare(this GComponent comp,bool isEquipment,int rare = 0)
        {
            // Components without a Rare controller skip the rarity step. Otherwise rare is clamped
            // to the existing pages, e.g. rare 7 with 5 pages selects page 4.
            var rareCtrl = comp.GetController("Rare");
            if(rareCtrl != null)
            {
                // pageCount = 总页面数
                int pagecount = rareCtrl.pageCount;
                if(pagecount > 0)
                {
                    // 当前稀有度
                    //             Math.Clamp 方法对输入的值进行范围限制
                    // 若输入值小于 0，则返回 0。
                    // 若输入值大于 pagecount - 1，则返回 pagecount - 1。
                    // 若输入值处于 0 和 pagecount - 1 之间，则直接返回该值。
                    // 限制 selectedIndex 的取值范围，能避免访问 controller 不存在的页面。
                    rareCtrl.selectedIndex = Mathf.Clamp(rare, 0, pagecount  - 1);
                }
            }

            // The isItem controller is driven by isEquipment: equipment selects page 1 and
            // anything else page 0.
            var specialCtrl = comp.GetController("isItem");
            if(specialCtrl != null)
            {
                specialCtrl.selectedIndex = isEquipment?1:0;
            }
        }

        /// <summary>
        /// 设置等级得色
        /// </summary>
        public static void SetLevelRange(GComponent comp,int level)
        {
            if(comp == null)
            {
                return;
            }

            var levelRangeCtrl = comp.GetController("LevelRange");
            if(levelRangeCtrl != null)
            {
                // The index from EquipmentStat.GetLevelRange is used unclamped, so it has to lie
                // within the controller's pages.
                levelRangeCtrl.selectedIndex = EquipmentStat.GetLevelRange(level);
            }
        }

        /// <summary>
        /// 设置阶级（0~5）
        /// </summary>
        /// <param name="rank">阶级</param>
        public static void SetRank(this GComponent comp,int rank)
        {
            if(comp == null)
            {
                return;
            }

            // Rank drives the same LevelRange controller as SetLevelRange, clamped to pages 0 to
            // 5, e.g. rank 8 selects page 5.
            var rankCtrl = comp.GetController("LevelRange");
            if(rankCtrl != null)
            {
                rankCtrl.selectedIndex = Mathf.Clamp(rank, 0, 5);
            }
        }

        /// <summary>
        /// 将GList滚动到index在右侧第几个的位置（实现右侧索引）
        /// </summary>
        /// <param name="list">目标GList</param>
        /// <param name="index">要滚动到的目标索引</param>
        /// <param name="visibleItemCount">可视区域内的列表项总数（如4个列表项）</param>
        public static void ScrollToViewRightMost(GList list, int index, int visibleItemCount = 4)
        {
            // A null list, an index outside the items, or a non-positive visible count makes the
            // call do nothing.
            if (list == null || index < 0 || index >= list.numItems || visibleItemCount <= 0)
                return;
    
            // 计算期望的滚动位置：让目标index显示在右侧第n个（0开始计数）
            // 期望显示的起始索引 = 目标索引 - (可视数量 - 1)，确保目标在最右侧
            int expectStartIndex = Mathf.Max(0, index - visibleItemCount + 1);
    
            // 计算滚动位置（根据列表布局类型区分）
            if (list.scrollPane != null)
            {
                // The first child's width stands for every item, so the pixel math holds only for
                // equally sized items laid out in one horizontal row.
                GObject item = list.GetChildAt(0);
                if (item == null) return;
                
                float itemWidth = item.width;
                float columnGap = list.columnGap; // 列表项间距
                float itemTotalWidth = itemWidth + columnGap;
    
                // 计算目标起始位置（像素）
                float targetPosX = expectStartIndex * itemTotalWidth;
    
                // 总内容宽度 = 列表项数量 * 单项宽度 + (项数量-1)*间距
                float totalContentWidth = list.numItems * itemWidth + (list.numItems - 1) * columnGap;
                    
                // 最大可滚动距离 = 总内容宽度 - 可视区域长度
                float maxScroll = totalContentWidth - list.viewWidth;
    
                    // 转换为滚动百分比（0~1）
                    float percX = maxScroll > 0 ? targetPosX / maxScroll : 0f;
                    // Clamping matters near the end, where targetPosX can exceed maxScroll.
                    // Content no wider than the view gives 0.
                    percX = Mathf.Clamp01(percX); // 确保在0-1范围内
                    
                    // Example: 10 items 100 wide, gap 10, viewWidth 430, index 6, 4 visible gives
                    // start 3, targetPosX 330, content 1090, maxScroll 660 and percX 0.5.
                    list.scrollPane.SetPercX(percX, true); // true表示平滑滚动
                
            }
            else
            {
                // 基础滚动方式（无滚动条组件）
                list.ScrollToView(index, true); // true表示平滑滚动
            }
        }

        /// <summary>
        /// 将GList滚动到index在中间位置（偏左1格，4列表项取第2位）
        /// </summary>
        /// <param name="list">目标GList</param>
        /// <param name="index">要滚动到的目标索引</param>
        /// <param name="visibleItemCount">可视区域内的列表项总数（如4个列表项）</param>
        public static void ScrollToViewCenter(GList list, int index, int visibleItemCount = 4)
        {
            if (list == null || index < 0 || index >= list.numItems || visibleItemCount <= 0)
                return;

            // 偏左1格：期望显示的起始索引 = 目标索引 - (可视数量/2)
            int centerOffset = visibleItemCount / 2; 
            // The start is also capped at numItems - visibleItemCount so the last view stays full.
            // Example with 10 items and 4 visible: index 5 gives offset 2 and start 3, while index
            // 9 gives 7, capped to 6. Fewer items than visible go negative and are raised to 0.
            int expectStartIndex = Mathf.Max(0, Mathf.Min(index - centerOffset, list.numItems - visibleItemCount));

            // 计算滚动位置（区分带滚动条组件和纯GList）
            if (list.scrollPane != null)
            {
                GObject item = list.GetChildAt(0);
                if (item == null) return;
                
                float itemWidth = item.width;
                float columnGap = list.columnGap; // 列表项间距
                float itemTotalWidth = itemWidth + columnGap;

                // 计算目标起始位置（像素）
                float targetPosX = expectStartIndex * itemTotalWidth;

                    // 总内容宽度 = 列表项数量 * 单项宽度 + (项数量-1)*间距
                    float totalContentWidth = list.numItems * itemWidth + (list.numItems - 1) * columnGap;
                    
                    // 最大可滚动距离 = 总内容宽度 - 可视区域长度
                    float maxScroll = totalContentWidth - list.viewWidth;

                   // 转换为滚动百分比（0~1）
                    float percX = maxScroll > 0 ? targetPosX / maxScroll : 0f;
                    percX = Mathf.Clamp01(percX); // 确保在0-1范围内
                    
                    // This uses the same pixel-to-percentage conversion as ScrollToViewRightMost,
                    // so the same equal-width requirement holds.
                    list.scrollPane.SetPercX(percX, true); // true表示平滑滚动
            }
            else
            {
                // 基础滚动方式（无滚动条组件）
                // 注意：原生ScrollToView可能无法精确控制"中间位置"，建议使用带滚动条的列表
                list.ScrollToView(index, true); 
            }
        }

        public static void SetLock(GComponent comp,bool isLock)
        {
            // Components without a Lock controller are left unchanged.
            var lockCtrl = comp.GetController("Lock");
            if(lockCtrl != null)
            {
                lockCtrl.selectedIndex = isLock?1:0;
            }
        }
    }
