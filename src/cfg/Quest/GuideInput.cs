/*
 * Reads one guide step from a JSON object. In this order it reads a list of block strings, a
 * dialog side number, a dialog text key, a dialog position list, a pointer side number, then
 * integer lists for pointer position, arrow size, arrow position and locking, and finally an event
 * name. Every field is required. The first absent field or wrong JSON kind, including a single
 * list element of the wrong kind, throws SerializationException. List lengths are not checked, so
 * a position written as [5] or [1,2,3] loads as given. No field links to other tables, so
 * ResolveRef only runs its hook.
 */
namespace cfg.Quest
{
public sealed partial class GuideInput :  Luban.BeanBase 
{
    /// <summary>
    /// blocks is read before any scalar, so a blocks value that is not an array fails before
    /// dialogsSide is looked at. An empty array [] loads as an empty list.
    /// </summary>
    public GuideInput(SimpleJSON.JSONNode _buf) 
    {
        {var _json0 = _buf["blocks"]; if(!_json0.IsArray) { throw new Luban.SerializationException(); } Blocks = new System.Collections.Generic.List<string>(_json0.Count);  foreach(SimpleJSON.JSONNode __e0 in _json0.Children) { string __v0;  if(!__e0.IsString) throw new Luban.SerializationException(); {__v0 = __e0;}  Blocks.Add(__v0); }  }
        // Any JSON number is accepted for the side. A value such as 2 loads unchanged, because no
        // range is enforced here.
        if(!_buf["dialogsSide"].IsNumber) throw new Luban.SerializationException(); DialogsSide = _buf["dialogsSide"]; 
        // dialogsKey must be a JSON string. An empty string passes, but a number such as 12 fails.
        if(!_buf["dialogsKey"].IsString) throw new Luban.SerializationException(); DialogsKey = _buf["dialogsKey"]; 
        {var _json0 = _buf["dialogsPos"]; if(!_json0.IsArray) { throw new Luban.SerializationException(); } DialogsPos = new System.Collections.Generic.List<int>(_json0.Count);  foreach(SimpleJSON.JSONNode __e0 in _json0.Children) { int __v0;  if(!__e0.IsNumber) throw new Luban.SerializationException(); {__v0 = __e0;}  DialogsPos.Add(__v0); }  }
        // Like dialogsSide, pointerSide is only required to be a number. It is read after
        // dialogsPos and before the pointer and arrow lists.
        if(!_buf["pointerSide"].IsNumber) throw new Luban.SerializationException(); PointerSide = _buf["pointerSide"]; 
        {var _json0 = _buf["pointerPos"]; if(!_json0.IsArray) { throw new Luban.SerializationException(); } PointerPos = new System.Collections.Generic.List<int>(_json0.Count);  foreach(SimpleJSON.JSONNode __e0 in _json0.Children) { int __v0;  if(!__e0.IsNumber) throw new Luban.SerializationException(); {__v0 = __e0;}  PointerPos.Add(__v0); }  }
        {var _json0 = _buf["arrowSize"]; if(!_json0.IsArray) { throw new Luban.SerializationException(); } ArrowSize = new System.Collections.Generic.List<int>(_json0.Count);  foreach(SimpleJSON.JSONNode __e0 in _json0.Children) { int __v0;  if(!__e0.IsNumber) throw new Luban.SerializationException(); {__v0 = __e0;}  ArrowSize.Add(__v0); }  }
        {var _json0 = _buf["arrowPos"]; if(!_json0.IsArray) { throw new Luban.SerializationException(); } ArrowPos = new System.Collections.Generic.List<int>(_json0.Count);  foreach(SimpleJSON.JSONNode __e0 in _json0.Children) { int __v0;  if(!__e0.IsNumber) throw new Luban.SerializationException(); {__v0 = __e0;}  ArrowPos.Add(__v0); }  }
        {var _json0 = _buf["locking"]; if(!_json0.IsArray) { throw new Luban.SerializationException(); } Locking = new System.Collections.Generic.List<int>(_json0.Count);  foreach(SimpleJSON.JSONNode __e0 in _json0.Children) { int __v0;  if(!__e0.IsNumber) throw new Luban.SerializationException(); {__v0 = __e0;}  Locking.Add(__v0); }  }
        // eventName is the last field checked. Reaching PostInit means every list and scalar above
        // has passed.
        if(!_buf["eventName"].IsString) throw new Luban.SerializationException(); EventName = _buf["eventName"]; 
        PostInit();
    }

    public static GuideInput DeserializeGuideInput(SimpleJSON.JSONNode _buf)
    {
        return new Quest.GuideInput(_buf);
    }

    /// <summary>
    /// 受影响的按钮key
    /// </summary>
    public readonly System.Collections.Generic.List<string> Blocks;
    /// <summary>
    /// 对话框相对于目标的方位-1Left,1Right,0doNotShow
    /// </summary>
    public readonly int DialogsSide;
    /// <summary>
    /// Text与本表的key对应
    /// </summary>
    public readonly string DialogsKey;
    /// <summary>
    /// 对话框相对于目标的坐标[x,y] (单位与屏幕坐标一致)
    /// </summary>
    public readonly System.Collections.Generic.List<int> DialogsPos;
    /// <summary>
    /// 箭头相对于目标的方位-1Left,1Right,0doNotShow
    /// </summary>
    public readonly int PointerSide;
    /// <summary>
    /// 箭头位置[X,Y](单位与屏幕坐标一致)
    /// </summary>
    public readonly System.Collections.Generic.List<int> PointerPos;
    /// <summary>
    /// 箭头尺寸[X,Y] (单位与屏幕坐标一致)
    /// </summary>
    public readonly System.Collections.Generic.List<int> ArrowSize;
    /// <summary>
    /// 箭头的坐标[X,Y]，若不等于（0，0）则以[x,y]为中心生成，一般保持（0，0）
    /// </summary>
    public readonly System.Collections.Generic.List<int> ArrowPos;
    /// <summary>
    /// 本步骤需要锁定的ui交互
    /// </summary>
    public readonly System.Collections.Generic.List<int> Locking;
    /// <summary>
    /// 从ui页面代码中获取该ui组件的值，写法与其他例外event处相通
    /// </summary>
    public readonly string EventName;

    /// <summary>
    /// GetTypeId returns this constant, overriding BeanBase.
    /// </summary>
    public const int __ID__ = 1759760122;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
        PostResolveRef();
    }

    public override string ToString()
    {
        // Each list prints through Luban.StringUtil.CollectionToString and each scalar prints
        // directly. A step with dialogsSide -1 shows "dialogsSide:-1,". Every field, the last
        // included, is followed by a comma before "}".
        return "{ "
        + "blocks:" + Luban.StringUtil.CollectionToString(Blocks) + ","
        + "dialogsSide:" + DialogsSide + ","
        + "dialogsKey:" + DialogsKey + ","
        + "dialogsPos:" + Luban.StringUtil.CollectionToString(DialogsPos) + ","
        + "pointerSide:" + PointerSide + ","
        + "pointerPos:" + Luban.StringUtil.CollectionToString(PointerPos) + ","
        + "arrowSize:" + Luban.StringUtil.CollectionToString(ArrowSize) + ","
        + "arrowPos:" + Luban.StringUtil.CollectionToString(ArrowPos) + ","
        + "locking:" + Luban.StringUtil.CollectionToString(Locking) + ","
        + "eventName:" + EventName + ","
        + "}";
    }

    partial void PostInit();
    partial void PostResolveRef();
}
}
