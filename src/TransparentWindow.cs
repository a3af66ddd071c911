/*
 * Makes the Unity game window on Windows see-through and lets mouse clicks fall through it, except
 * where the pointer is over UI or a 2D collider. ReapplyTransparency finds this process's window
 * handle and extends the DWM frame over the client area. It then clears and re-adds the layered
 * and transparent extended styles and sets either alpha or color-key layering, adjusting the
 * camera clear color and MSAA to match. Update checks each frame whether the pointer is over
 * something interactive and toggles click-through only when that answer changes. hWnd stays zero
 * until ReapplyTransparency resolves a window, and until then click-through toggling does nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;
using FairyGUI;  // FGUI 核心命名空间
using UnityEngine.EventSystems;


public class TransparentWindow : MonoBehaviour
{
    /// <summary>
    /// Panel that HandleOrientationChanged rescales; it can be set in the Inspector or through
    /// SetUI.
    /// </summary>
    public GComponent fguiMainPanel;
    /// <summary>
    /// PlayerPrefs key read by ShouldUseAlphaMode; when the key is absent the default of 1 selects
    /// alpha mode.
    /// </summary>
    private const string TransparentModeAlphaKey = "TransparentModeAlpha";
    private const int GWL_EXSTYLE = -20;
    private const uint WS_EX_LAYERED = 0x00080000;
    /// <summary>
    /// On a layered window this bit makes mouse input pass to the windows below; SetClickThrough
    /// toggles only this bit.
    /// </summary>
    private const uint WS_EX_TRANSPARENT = 0x00000020;
    private const uint LWA_COLORKEY = 0x00000001;
    private const uint LWA_ALPHA = 0x00000002;
    /// <summary>
    /// ApplyExtendedStyle combines these SWP flags so SetWindowPos moves, resizes, reorders and
    /// activates nothing, and only makes the new frame style take effect.
    /// </summary>
    private const uint SWP_NOMOVE = 0x0002;
    private const uint SWP_NOSIZE = 0x0001;
    private const uint SWP_NOZORDER = 0x0004;
    private const uint SWP_NOACTIVATE = 0x0010;
    private const uint SWP_FRAMECHANGED = 0x0020;
    /// <summary>
    /// Set only by ReapplyTransparency, and overwritten on every call; zero means no window of this
    /// process was found.
    /// </summary>
    private IntPtr hWnd;
    private Camera _camera;
    /// <summary>
    /// Last result of IsMouseOverInteractiveObject, so Update calls SetClickThrough only when the
    /// result changes.
    /// </summary>
    private bool _lastInteractiveState;
    /// <summary>
    /// -1 means nothing is cached; otherwise it holds the MSAA level to restore when leaving
    /// color-key mode or on destroy.
    /// </summary>
    private int _cachedAntiAliasing = -1;

    [Header("Color Key (用于透明的背景色)")]
    [SerializeField] private bool _useColorKey = true;
    /// <summary>
    /// Only the RGB channels are used: they are packed into a COLORREF and written into the camera
    /// clear color.
    /// </summary>
    [SerializeField] private Color32 _colorKey = new Color32(255, 0, 255, 255);
    /// <summary>
    /// Color keying removes only exact matches, and MSAA edge blending makes pixels near the key
    /// color that would stay visible.
    /// </summary>
    [SerializeField] private bool _disableMsaaWhenColorKey = true;
    [SerializeField] private bool _forceMainCameraClearToKey = true;
    /// <summary>
    /// When true, alpha mode is used regardless of _useColorKey and the saved preference.
    /// </summary>
    [SerializeField] private bool _preferAlphaFallback = false;
    [Header("Orientation Scaling")]
    [SerializeField] private float _transparentPortraitScale = 0.5f;
    [SerializeField] private float _transparentLandscapeScale = 1f;

    /// <summary>
    /// When set, Awake clears the target camera to opaque black, so frames drawn before
    /// transparency is applied show black.
    /// </summary>
    [SerializeField] private bool _renderBlackBeforeTransparency = true;
    /// <summary>
    /// Camera whose clear color is changed; if unset, Awake falls back to Camera.main.
    /// </summary>
    [SerializeField] private Camera _backgroundCamera;

    [DllImport("user32.dll")]
    public static extern int MessageBox(IntPtr hWnd, string text, string caption, int type);

    // 获取当前进程的激活窗口ID ==== GetActiveWindow
    [DllImport("user32.dll")]
    public static extern IntPtr GetActiveWindow();

    // 获取当前进程的前台窗口 ==== GetForegroundWindow
    [DllImport("user32.dll")]
    private static extern IntPtr GetForegroundWindow();

    // 给指定ID的窗口新增样式 ==== SetWindowLong
    #pragma warning disable CS0108 // 成员隐藏继承的成员；缺少关键字 new
    [DllImport("user32.dll", SetLastError = true)]
    public static extern int SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong);

    // 获取指定ID窗口的样式 ==== GetWindowLong
    [DllImport("user32.dll", SetLastError = true)]
    private static extern uint GetWindowLong(IntPtr hWnd, int nIndex);
    #pragma warning restore CS0108 // 成员隐藏继承的成员；缺少关键字 new

    // ==== SetWindowPos
    [DllImport("user32.dll", SetLastError = true)]
    private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

    // 获取指定的窗口 ==== FindWindowExA
    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    private static extern IntPtr FindWindowExA(IntPtr hWndParent, IntPtr hWndChildAfter, string lpszClass, string lpszWindow);

    // 添加或移除透明设置 ==== SetLayeredWindowAttributes
    [DllImport("user32.dll", SetLastError = true)]
    private static extern bool SetLayeredWindowAttributes(IntPtr hwnd, uint crKey, byte bAlpha, uint dwFlags);

    // 获取窗口所属的进程id ==== GetWindowThreadProcessId
    [DllImport("user32.dll")]
    private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

    //设置窗口的边距
    struct MARGINS { public int cxLeftWidth, cxRightWidth, cyTopHeight, cyBottomHeight; }

    //用点处理api将指定窗口的指定位置的周围区域都透明
    [DllImport("Dwmapi.dll")]
    private static extern uint DwmExtendFrameIntoClientArea(IntPtr hWnd, ref MARGINS margins);

    void Awake()
    {
        // Cached for the screen-to-world conversion in the 2D collider check.
        _camera = Camera.main;
        if (_backgroundCamera == null)
        {
            _backgroundCamera = _camera;
        }

        PrepareBlackStartupFrame();
    }

    private void OnEnable()
    {
        // Paired with the unsubscribe in OnDisable so a disabled component gets no orientation
        // callbacks.
        GameDriver.OnOrientationChanged += HandleOrientationChanged;
    }

    private void OnDisable()
    {
        GameDriver.OnOrientationChanged -= HandleOrientationChanged;
    }

    /// <summary>
    /// A null panel shows a modal Win32 message box and leaves the field null, so
    /// HandleOrientationChanged then skips the rescale.
    /// </summary>
    public void SetUI(GComponent comp)
    {
        fguiMainPanel = comp;
        if (fguiMainPanel == null)
        {
            MessageBox(IntPtr.Zero, "请在 Inspector 给 fguiMainPanel 赋值！", "FGUI错误", 0);
            return;
        }
    }

    IEnumerator Start()
    {
        // Keeps the player updating when its window loses focus, which happens whenever a click
        // passes through to another window.
        Application.runInBackground = true;
        yield break;
    }

    /// <summary>
    /// If no handle resolves, hWnd becomes zero and the method returns, which also disables later
    /// click-through toggling.
    /// </summary>
    public void ReapplyTransparency()
    {
        hWnd = ResolveWindowHandle();
        if (hWnd == IntPtr.Zero)
        {
            UnityEngine.Debug.LogWarning("ReapplyTransparency failed: no valid game window handle was resolved.");
            return;
        }

        ApplyTransparencyInternal(ShouldUseAlphaMode());
    }

    private void PrepareBlackStartupFrame()
    {
        if (!_renderBlackBeforeTransparency)
        {
            return;
        }

        Camera targetCam = GetTargetCamera();
        if (targetCam == null)
        {
            return;
        }

        targetCam.clearFlags = CameraClearFlags.SolidColor;
        targetCam.backgroundColor = Color.black;
    }

    private Camera GetTargetCamera()
    {
        return _backgroundCamera != null ? _backgroundCamera : Camera.main;
    }

    /// <summary>
    /// Example: with _preferAlphaFallback false, _useColorKey true and a stored preference of 0,
    /// the result is false and color-key mode is used; with no stored preference it is true.
    /// </summary>
    private bool ShouldUseAlphaMode()
    {
        if (_preferAlphaFallback)
        {
            return true;
        }

        if (!_useColorKey)
        {
            return true;
        }

        return PlayerPrefs.GetInt(TransparentModeAlphaKey, 1) == 1;
    }

    /// <summary>
    /// colorKey stays 0 in alpha mode. In color-key mode the current MSAA level is cached only
    /// while it is above zero, so a repeated call does not overwrite the cache with 0.
    /// </summary>
    private void PrepareRenderMode(Camera targetCam, bool useAlpha, ref uint colorKey)
    {
        if (useAlpha)
        {
            if (targetCam != null)
            {
                targetCam.clearFlags = CameraClearFlags.SolidColor;
                // Clearing to alpha 0 leaves the empty background fully transparent in alpha mode.
                targetCam.backgroundColor = new Color(0f, 0f, 0f, 0f);
            }

            RestoreAntiAliasingIfNeeded();
            return;
        }

        if (_disableMsaaWhenColorKey && QualitySettings.antiAliasing > 0)
        {
            _cachedAntiAliasing = QualitySettings.antiAliasing;
            QualitySettings.antiAliasing = 0;
        }

        colorKey = ToColorRef(_colorKey);

        if (_forceMainCameraClearToKey && targetCam != null)
        {
            targetCam.clearFlags = CameraClearFlags.SolidColor;
            // Alpha is forced to 255 because the key comparison uses RGB only.
            targetCam.backgroundColor = new Color32(_colorKey.r, _colorKey.g, _colorKey.b, 255);
        }
    }

    private void RestoreAntiAliasingIfNeeded()
    {
        if (_cachedAntiAliasing < 0)
        {
            return;
        }

        // Resetting the cache to -1 makes later restore calls do nothing until MSAA is cached
        // again.
        QualitySettings.antiAliasing = _cachedAntiAliasing;
        _cachedAntiAliasing = -1;
    }

    /// <summary>
    /// Example: (255, 0, 255) gives 0x00FF00FF, and (0x12, 0x34, 0x56) gives 0x00563412.
    /// </summary>
    private uint ToColorRef(Color32 c)
    {
        // Win32 COLORREF 格式为 0x00BBGGRR
        return (uint)c.r | ((uint)c.g << 8) | ((uint)c.b << 16);
    }

    private void ApplyTransparencyInternal(bool useAlpha)
    {
        //创建一个边距数据对象。
        //这实际上是一个技巧指令：将边距设置为负值（这里是左边距 -1），意味着要将整个窗口
        //的工作区都改为与 DWM 效果提供的边框区域完全一致（即完全无边框）
        MARGINS margins = new MARGINS { cxLeftWidth = -1 };
        // 1、告诉 Windows 桌面管理器（DWM）在整个工作区（客户区）周围绘制一个特殊的边框区域，
        //   这个区域完全由 DWM 而不是窗口自己处理，通常是为了实现阴影、透明等效果。设置为 -1
        //   实际上是传递了最大范围的调整，让整个窗口表面都由 DWM 完全管理——也就是说，窗口
        //   自身的客户区内容会被 DWM 接管并可能进行混合，这是实现透明或特殊 UI（如毛玻璃效果）
        //   的前提
        // 2、如果窗口当前没有启用合成（比如 Aero 被关闭），这个函数会返回错误码
        // 3、并没有真正设置透明的部分，只是给 DWM提供了一个“画框”的机会
        uint result = DwmExtendFrameIntoClientArea(hWnd, ref margins);
        // A DWM failure is only logged, and the layered setup below still runs.
        if (result != 0)
        {
            UnityEngine.Debug.LogWarning($"DwmExtendFrameIntoClientArea failed. hwnd={hWnd}, result={result}");
        }

        Camera targetCam = GetTargetCamera();
        uint flags = useAlpha ? LWA_ALPHA : LWA_COLORKEY;
        uint colorKey = 0;

        // Both style bits are removed before render mode and layering are set again, so each call
        // starts from the same window state.
        ResetLayeredWindowState();
        PrepareRenderMode(targetCam, useAlpha, ref colorKey);

        // This first sets the window click-through; the pointer check below then corrects that at
        // once.
        uint targetStyle = GetWindowLong(hWnd, GWL_EXSTYLE) | WS_EX_LAYERED | WS_EX_TRANSPARENT;
        ApplyExtendedStyle(targetStyle);

        // An alpha of 255 leaves the window-wide opacity at full, so only the alpha or color-key
        // rule decides what shows through.
        if (!SetLayeredWindowAttributes(hWnd, colorKey, 255, flags))
        {
            // 1、为分层窗口设置透明或透明相关的属性
            // 2、设置 Alpha 透明模式或者 ColorKey 抠色透明模式
            // 3、如果设置失败，会记录警告和错误码，但并不会导致崩溃
            UnityEngine.Debug.LogWarning($"SetLayeredWindowAttributes failed. hwnd={hWnd}, flags={flags}, key={colorKey}, error={Marshal.GetLastWin32Error()}");
        }

        // Storing the state here stops Update from toggling again for the same pointer position.
        bool interactive = IsMouseOverInteractiveObject();
        SetClickThrough(!interactive);
        _lastInteractiveState = interactive;
    }

    private void ResetLayeredWindowState()
    {
        uint rootStyle = GetWindowLong(hWnd, GWL_EXSTYLE);
        rootStyle &= ~WS_EX_LAYERED;
        rootStyle &= ~WS_EX_TRANSPARENT;
        ApplyExtendedStyle(rootStyle);
    }

    /// <summary>
    /// Candidates are tried in order: foreground, process main window, active window, then a search
    /// by Unity window class and product title, then by title alone. Each must pass
    /// IsSelfProcessWindow, since the foreground window may belong to another program; zero is
    /// returned if none does.
    /// </summary>
    private IntPtr ResolveWindowHandle()
    {
        IntPtr foregroundWindow = GetForegroundWindow();
        if (IsSelfProcessWindow(foregroundWindow))
        {
            return foregroundWindow;
        }

        IntPtr processWindow = Process.GetCurrentProcess().MainWindowHandle;
        if (IsSelfProcessWindow(processWindow))
        {
            return processWindow;
        }

        IntPtr activeWindow = GetActiveWindow();
        if (IsSelfProcessWindow(activeWindow))
        {
            return activeWindow;
        }

        IntPtr unityWindow = FindWindowExA(IntPtr.Zero, IntPtr.Zero, "UnityWndClass", Application.productName);
        if (IsSelfProcessWindow(unityWindow))
        {
            return unityWindow;
        }

        IntPtr titleWindow = FindWindowExA(IntPtr.Zero, IntPtr.Zero, null, Application.productName);
        if (IsSelfProcessWindow(titleWindow))
        {
            return titleWindow;
        }

        return IntPtr.Zero;
    }

    private bool IsSelfProcessWindow(IntPtr handle)
    {
        if (handle == IntPtr.Zero)
        {
            return false;
        }

        // The owning process id comes back through the out parameter and is compared with this
        // process.
        GetWindowThreadProcessId(handle, out uint ownerPid);
        return ownerPid == Process.GetCurrentProcess().Id;
    }

    /// <summary>
    /// Example: in portrait with the default fields, the panel is scaled to 0.5 on both axes; in
    /// landscape it is scaled to 1.
    /// </summary>
    private void HandleOrientationChanged(bool isPortrait)
    {
        float targetScale = isPortrait ? _transparentPortraitScale : _transparentLandscapeScale;
        if (fguiMainPanel != null)
        {
            try
            {
                fguiMainPanel.SetScale(targetScale, targetScale);
            }
            catch
            {
                // Fallback if SetScale throws: the two axes are set one at a time.
                fguiMainPanel.scaleX = targetScale;
                fguiMainPanel.scaleY = targetScale;
            }
        }

        // Runs even when the panel is null, so the window handle and layering are refreshed on
        // every orientation change.
        ReapplyTransparency();
    }

    void Update()
    {   
        //是否是显示界面的区域
        bool interactive = IsMouseOverInteractiveObject();

		//如果状态改变才发送switch
        if (interactive != _lastInteractiveState)
        {
            SetClickThrough(!interactive);
            _lastInteractiveState = interactive;
        }
    }

    /// <summary>
    /// UGUI hits are checked first, then FairyGUI, then a 2D collider under the mouse in world
    /// space; any hit counts as interactive.
    /// </summary>
    private bool IsMouseOverInteractiveObject()
    {
        if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject())
        {
            return true;
        }

        if (IsMouseOverFairyGuiInteractiveObject())
        {
            return true;
        }

        //如果不是FGUI的区域，就判断是否存在2d角色之类的实体
        if (_camera != null && Physics2D.OverlapPoint(_camera.ScreenToWorldPoint(Input.mousePosition)) != null)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// When Stage or GRoot is missing, the result is false, which makes the window click-through.
    /// </summary>
    private bool IsMouseOverFairyGuiInteractiveObject()
    {
        // 确保必要的对象存在
        if (Stage.inst == null || GRoot.inst == null)
        {
            return false;
        }

        
        // 检查触摸目标
        DisplayObject hitTarget = Stage.inst.touchTarget;
        // A hit on the root display object counts as empty background, not UI.
        if (hitTarget == null || hitTarget == GRoot.inst.displayObject)
        {
            return false;
        }

        // 验证GObject有效性
        GObject hitObject = hitTarget.gOwner;
        if (hitObject != null)
        {
            // The owning GObject must not be the root and must be both touchable and visible.
            return hitObject != GRoot.inst && hitObject.touchable && hitObject.visible;
        }
        else
        {
            // A display object with no GObject owner falls back to its own touchable flag.
            return hitTarget.touchable;
        }
    }

    private void SetClickThrough(bool clickThrough)
    {
        if (hWnd == IntPtr.Zero)
        {
            return;
        }

        // The layered bit is always kept set; only the transparent bit depends on the argument.
        uint currentStyle = GetWindowLong(hWnd, GWL_EXSTYLE) | WS_EX_LAYERED;

        if (clickThrough)
        {
            currentStyle |= WS_EX_TRANSPARENT;
        }
        else
        {
            currentStyle &= ~WS_EX_TRANSPARENT;
        }

        ApplyExtendedStyle(currentStyle);
    }

    /// <summary>
    /// SetWindowPos with SWP_FRAMECHANGED is what makes the new extended style apply; the return
    /// values of both calls are not checked.
    /// </summary>
    private void ApplyExtendedStyle(uint targetStyle)
    {
        SetWindowLong(hWnd, GWL_EXSTYLE, targetStyle);
        SetWindowPos(
            hWnd,
            IntPtr.Zero,
            0,
            0,
            0,
            0,
            SWP_NOMOVE | SWP_NOSIZE | SWP_NOZORDER | SWP_NOACTIVATE | SWP_FRAMECHANGED
        );
    }

    private void OnDestroy()
    {
        // QualitySettings is global, so MSAA is restored here rather than left at 0 after
        // color-key mode.
        RestoreAntiAliasingIfNeeded();
    }
}
