/*
 * Masks everything outside a rectangular region of the camera's view with a solid color, using one
 * of two paths: a CameraMaskEffect component added to the camera and fed the rectangle, color and
 * optional material, or a screen-space overlay canvas holding a full-screen colored panel with a
 * transparent child sized to the rectangle. Every property setter funnels into UpdateMask.
 * UpdateMask first turns the stored rectangle into a normalized one through
 * CalculateAdjustedMaskRect, which handles pixel conversion and an optional offset when the screen
 * aspect ratio reaches a threshold. It then pushes the result to whichever path useUIMaskMethod
 * selects. EnableMaskEffect and DisableMaskEffect build or hide the active path, and OnEnable,
 * OnDisable and OnDestroy tie them to the component's lifetime.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Camera))]
public class CameraScissorRect : MonoBehaviour
{
    [Header("Mask Settings")]
    [Tooltip("遮罩区域 (0-1 标准化坐标)")]
    [SerializeField] private Rect maskRect = new(0.25f, 0.25f, 0.5f, 0.5f);

    [Tooltip("启用遮罩效果")]
    [SerializeField] private bool enableMask;

    [Tooltip("遮罩区域外的颜色")]
    [SerializeField] private Color maskColor = Color.black;

    [Header("Widescreen Settings")]
    [Tooltip("启用宽屏检测和偏移")]
    [SerializeField] private bool enableWidescreenAdjustment = true;

    [Tooltip("宽屏判定阈值 (宽高比)")]
    [SerializeField] private float widescreenThreshold = 1.6f;

    [Tooltip("宽屏时的水平偏移 (标准化坐标)")]
    [SerializeField] private float widescreenHorizontalOffset = 0.1f;

    [Tooltip("宽屏时的垂直偏移 (标准化坐标)")]
    [SerializeField] private float widescreenVerticalOffset;

    [Header("Alternative Methods")] [Tooltip("使用像素坐标而不是标准化坐标")] [SerializeField]
    private bool usePixelCoordinates;

    [Tooltip("遮罩材质 (可选，使用自定义材质)")] [SerializeField]
    private Material customMaskMaterial;

    [Tooltip("使用UI遮罩方法 (最稳定的解决方案)")] [SerializeField]
    private bool useUIMaskMethod = false;

    [Tooltip("在编辑器中也启用遮罩效果 (仅用于调试)")] [SerializeField]
    private bool enableInEditor = false;

    private Camera mainCamera;
    /// <summary>
    /// Added to the camera's GameObject on first use by EnableMaskEffect, and destroyed when
    /// switching to the UI path or on destroy.
    /// </summary>
    private CameraMaskEffect maskEffect;
    /// <summary>
    /// Either a canvas created here and named CameraMaskCanvas, or an existing overlay canvas found
    /// in the scene; that name decides whether OnDestroy destroys it.
    /// </summary>
    private GameObject uiMaskCanvas;
    private Image maskImage;
    
    // Properties
    public Rect MaskRect
    {
        get => maskRect;
        // Clamps before updating, so the mask never receives a stored rectangle that leaves the
        // screen.
        set
        {
            maskRect = value;
            ClampMaskRect();
            UpdateMask();
        }
    }

    public bool EnableMask
    {
        get => enableMask;
        set
        {
            // Stored before EnableMaskEffect runs because UpdateMask, reached from there, returns
            // early while the flag is false.
            enableMask = value;
            if (value)
                EnableMaskEffect();
            else
                DisableMaskEffect();
        }
    }

    public Color MaskColor
    {
        get => maskColor;
        set
        {
            maskColor = value;
            UpdateMask();
        }
    }

    public bool UsePixelCoordinates
    {
        get => usePixelCoordinates;
        set
        {
            // Only changes how the stored numbers are read; they are not converted, so the same
            // rectangle is reinterpreted in the new unit.
            usePixelCoordinates = value;
            UpdateMask();
        }
    }

    public bool UseUIMaskMethod
    {
        get => useUIMaskMethod;
        set
        {
            // Only a real change rebuilds: the off-then-on toggle below first hides or disables
            // the current path in DisableMaskEffect, then builds the newly selected one in
            // EnableMaskEffect.
            if (useUIMaskMethod != value)
            {
                useUIMaskMethod = value;
                if (enableMask)
                {
                    // 重新启用遮罩以应用新方法
                    EnableMask = false;
                    EnableMask = true;
                }
            }
        }
    }

    public bool EnableInEditor
    {
        get => enableInEditor;
        set => enableInEditor = value;
    }

    public bool EnableWidescreenAdjustment
    {
        get => enableWidescreenAdjustment;
        set
        {
            enableWidescreenAdjustment = value;
            UpdateMask();
        }
    }

    public float WidescreenThreshold
    {
        get => widescreenThreshold;
        set
        {
            widescreenThreshold = value;
            UpdateMask();
        }
    }

    public float WidescreenHorizontalOffset
    {
        get => widescreenHorizontalOffset;
        set
        {
            widescreenHorizontalOffset = value;
            UpdateMask();
        }
    }

    public float WidescreenVerticalOffset
    {
        get => widescreenVerticalOffset;
        set
        {
            widescreenVerticalOffset = value;
            UpdateMask();
        }
    }

    private void Awake()
    {
        mainCamera = GetComponent<Camera>();
    }

    private void OnEnable()
    {
        // OnDisable always hides the mask but keeps enableMask, so re-enabling the component
        // restores the mask here.
        if (enableMask)
            EnableMaskEffect();
    }

    private void OnDisable()
    {
        DisableMaskEffect();
    }

    /// <summary>
    /// 注册显示器切换事件监听
    /// </summary>
    private void RegisterDisplaySwitchEvent()
    {
        // 监听 SwitchDisplayScreen 事件
        EventManager.Instance?.RegisterEvent<int>(EventType.SwitchDisplayScreen, OnDisplaySwitched);
        // The null-conditional skips registration when no EventManager instance exists, but this
        // log line still runs.
        Debug.Log("Registered display switch event listener");
    }

    /// <summary>
    /// 取消注册显示器切换事件监听
    /// </summary>
    private void UnregisterDisplaySwitchEvent()
    {
        EventManager.Instance?.RemoveEvent<int>(EventType.SwitchDisplayScreen, OnDisplaySwitched);
        Debug.Log("Unregistered display switch event listener");
    }

    /// <summary>
    /// 当收到显示器切换事件时的回调方法
    /// </summary>
    /// <param name="displayIndex">显示器索引</param>
    private void OnDisplaySwitched(int displayIndex)
    {
        Debug.Log($"Display switched to index: {displayIndex}");

        // 延迟一帧执行更新，确保显示器信息已经更新
        StartCoroutine(DelayedUpdateMaskAfterDisplaySwitch());
    }

    /// <summary>
    /// 显示器切换后延迟更新遮罩效果（等待显示器信息更新完成）
    /// </summary>
    private IEnumerator DelayedUpdateMaskAfterDisplaySwitch()
    {
        // 等待一帧确保显示器信息已更新
        yield return null;

        // 再等待一帧确保Screen信息已更新
        yield return null;

        // Read after both waits so the log reflects the new display's resolution; the widescreen
        // check inside UpdateMask reads Screen directly as well.
        var (aspectRatio, isWidescreen, aspectInfo) = GetScreenInfo();
        Debug.Log($"Screen updated after display switch: {aspectInfo}, Widescreen: {isWidescreen}");

        // 如果遮罩效果已启用，重新应用遮罩
        if (enableMask)
        {
            UpdateMask();
            Debug.Log("Mask updated after display switch");
        }

        // Only logs; the offset itself was already applied inside UpdateMask through
        // CalculateAdjustedMaskRect.
        if (enableWidescreenAdjustment && isWidescreen)
        {
            Debug.Log(
                $"Reapplied widescreen offset: H{widescreenHorizontalOffset:F2} V{widescreenVerticalOffset:F2}");
        }
    }

    private void OnDestroy()
    {
        // 确保取消事件监听
        UnregisterDisplaySwitchEvent();

        // The effect is a separate component on the camera object, so it is destroyed explicitly
        // rather than going away with this component.
        if (maskEffect != null)
            Destroy(maskEffect);

        // 清理UI方法创建的Canvas（但不删除已存在的Canvas）
        if (uiMaskCanvas != null && uiMaskCanvas.name == "CameraMaskCanvas")
        {
            // A borrowed scene canvas keeps its own name and is therefore left alive.
            Destroy(uiMaskCanvas);
        }
    }

    private void EnableMaskEffect()
    {
        // The UI path always goes through CreateUIMask, which reuses an existing canvas reference
        // and only reactivates it.
        if (useUIMaskMethod)
        {
            CreateUIMask();
            UpdateMask();
        }
        else
        {
            if (maskEffect == null)
                maskEffect = mainCamera.gameObject.AddComponent<CameraMaskEffect>();

            // Re-enables a component that DisableMaskEffect left disabled instead of adding a
            // second one.
            maskEffect.enabled = true;
            UpdateMask();
        }
    }

    private void CreateUIMask()
    {
        // 清除之前的遮罩效果
        if (maskEffect != null)
        {
            // Removing the material-path effect keeps the two paths from drawing at the same time.
            Destroy(maskEffect);
            maskEffect = null;
        }

        // 创建或获取UI遮罩Canvas
        if (uiMaskCanvas == null)
        {
            // 先尝试查找场景中已有的Canvas
            var existingCanvas = FindObjectsOfType<Canvas>();
            Canvas targetCanvas = null;

            // 寻找一个Screen Space的Canvas，总是渲染在最上层
            foreach (var canvas in existingCanvas)
            {
                if (canvas.renderMode == RenderMode.ScreenSpaceOverlay)
                {
                    targetCanvas = canvas;
                    break;
                }
            }

            // 如果没找到合适的Canvas，创建一个专门的遮罩Canvas
            if (targetCanvas == null)
            {
                uiMaskCanvas = new GameObject("CameraMaskCanvas");
                var canvas = uiMaskCanvas.AddComponent<Canvas>();
                canvas.renderMode = RenderMode.ScreenSpaceOverlay;
                canvas.sortingOrder = 9999; // 确保总是在最上层

                // 添加CanvasScaler
                var scaler = uiMaskCanvas.AddComponent<CanvasScaler>();
                // The scaler does not move the mask, since both panel and hole are placed purely
                // by anchors with zero offsets.
                scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
                scaler.referenceResolution = new Vector2(1920, 1080);
                scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
                scaler.matchWidthOrHeight = 0.5f;

                // 添加GraphicRaycaster
                uiMaskCanvas.AddComponent<GraphicRaycaster>();
            }
            else
            {
                // 使用现有的Canvas
                uiMaskCanvas = targetCanvas.gameObject;
            }

            // 在Canvas下创建遮罩面板
            CreateUIMaskPanel();
        }

        // 确保Canvas激活
        if (uiMaskCanvas != null)
        {
            uiMaskCanvas.SetActive(true);
        }
    }

    private void CreateUIMaskPanel()
    {
        if (uiMaskCanvas == null) return;

        // 创建遮罩面板
        var maskPanel = new GameObject("MaskPanel");
        maskPanel.transform.SetParent(uiMaskCanvas.transform, false);

        // 设置RectTransform
        var maskRectTransform = maskPanel.AddComponent<RectTransform>();
        // Anchors at the corners with zero offsets stretch the panel over the whole canvas.
        maskRectTransform.anchorMin = Vector2.zero;
        maskRectTransform.anchorMax = Vector2.one;
        maskRectTransform.offsetMin = Vector2.zero;
        maskRectTransform.offsetMax = Vector2.zero;

        // 添加遮罩图像
        maskImage = maskPanel.AddComponent<Image>();
        maskImage.color = maskColor;
        maskImage.raycastTarget = false; // 不阻挡射线检测

        // 创建可见区域"洞"
        var visibleArea = new GameObject("VisibleArea");
        // The names MaskPanel and VisibleArea form the path UpdateUIMask searches, so they must
        // stay in step.
        visibleArea.transform.SetParent(maskPanel.transform, false);

        var visibleRectTransform = visibleArea.AddComponent<RectTransform>();
        // Uses the raw maskRect; the UpdateMask call that follows CreateUIMask overwrites these
        // anchors with the adjusted rectangle.
        visibleRectTransform.anchorMin = new Vector2(maskRect.x, maskRect.y);
        visibleRectTransform.anchorMax = new Vector2(maskRect.x + maskRect.width, maskRect.y + maskRect.height);
        visibleRectTransform.offsetMin = Vector2.zero;
        visibleRectTransform.offsetMax = Vector2.zero;

        // 添加透明图像作为"洞"
        var visibleImage = visibleArea.AddComponent<Image>();
        visibleImage.color = Color.clear;
        visibleImage.raycastTarget = false;
    }

    /// <summary>
    /// Hides rather than destroys, so the effect component and the canvas survive for a later
    /// EnableMaskEffect; a borrowed scene canvas is deactivated as a whole.
    /// </summary>
    private void DisableMaskEffect()
    {
        if (maskEffect != null)
            maskEffect.enabled = false;

        if (uiMaskCanvas != null)
        {
            uiMaskCanvas.SetActive(false);
        }
    }

    private void UpdateMask()
    {
        // Since every setter calls this, changes made while the mask is off are stored but only
        // applied once EnableMaskEffect runs.
        if (!enableMask) return;

        // 获取调整后的遮罩区域
        var adjustedRect = CalculateAdjustedMaskRect();

        if (useUIMaskMethod)
        {
            // 使用UI方法
            UpdateUIMask(adjustedRect);
        }
        else
        {
            // 使用材质方法
            if (maskEffect == null) return;

            // 转换坐标
            // CalculateAdjustedMaskRect has already converted pixels to normalized values.
            maskEffect.maskRect = adjustedRect;
            // All fields are assigned before UpdateMaskParameters so the effect receives them
            // together.
            maskEffect.maskColor = maskColor;
            maskEffect.customMaterial = customMaskMaterial;
            maskEffect.UpdateMaskParameters();
        }
    }

    /// <summary>
    /// 计算调整后的遮罩区域（考虑宽屏适配）
    /// </summary>
    /// <returns>调整后的标准化遮罩区域</returns>
    private Rect CalculateAdjustedMaskRect()
    {
        // Rect is a struct, so this is a copy and the stored maskRect is never changed here.
        var adjustedRect = maskRect;

        // 如果使用像素坐标，先转换为标准化坐标进行宽屏调整
        if (usePixelCoordinates)
        {
            // Example: (480, 270, 960, 540) on a 1920x1080 screen becomes (0.25, 0.25, 0.5, 0.5).
            adjustedRect = new Rect(
                maskRect.x / Screen.width,
                maskRect.y / Screen.height,
                maskRect.width / Screen.width,
                maskRect.height / Screen.height
            );
        }

        // 在标准化坐标下进行宽屏调整
        if (enableWidescreenAdjustment && IsWidescreen())
        {
            // 应用水平偏移
            adjustedRect.x += widescreenHorizontalOffset;

            // 应用垂直偏移
            adjustedRect.y += widescreenVerticalOffset;

            // 确保调整后的区域在有效范围内
            adjustedRect.x = Mathf.Clamp01(adjustedRect.x);
            // Example at 1920x1080 with offset 0.1: x 0.6 becomes 0.7, and a width of 0.5 is then
            // cut to 1 - 0.7 = 0.3 so the right edge stays at 1.
            adjustedRect.y = Mathf.Clamp01(adjustedRect.y);

            // 确保宽度和高度不会超出边界
            adjustedRect.width = Mathf.Clamp(adjustedRect.width, 0.01f, 1f - adjustedRect.x);
            adjustedRect.height = Mathf.Clamp(adjustedRect.height, 0.01f, 1f - adjustedRect.y);
        }

        return adjustedRect;
    }

    /// <summary>
    /// 检查当前是否为宽屏模式
    /// </summary>
    /// <returns>是否为宽屏</returns>
    private bool IsWidescreen()
    {
        // Same test as GetScreenInfo, reading the live Screen size on each call.
        var currentAspectRatio = (float)Screen.width / Screen.height;
        return currentAspectRatio >= widescreenThreshold;
    }

    /// <summary>
    /// 获取当前屏幕宽高比信息
    /// </summary>
    /// <returns>宽高比和宽屏状态</returns>
    public (float aspectRatio, bool isWidescreen, string aspectInfo) GetScreenInfo()
    {
        var aspectRatio = (float)Screen.width / Screen.height;
        var isWidescreen = aspectRatio >= widescreenThreshold;
        // Example: 1920x1080 gives "1920:1080 (1.78:1)".
        var aspectInfo = $"{Screen.width}:{Screen.height} ({aspectRatio:F2}:1)";

        return (aspectRatio, isWidescreen, aspectInfo);
    }

    private void UpdateUIMask(Rect adjustedRect)
    {
        // Returns quietly if CreateUIMask has not run yet.
        if (uiMaskCanvas == null) return;

        // 更新遮罩颜色
        if (maskImage != null)
        {
            maskImage.color = maskColor;
        }

        // 查找并更新可见区域
        var visibleArea = uiMaskCanvas.transform.Find("MaskPanel/VisibleArea");
        // Found by path under the canvas, so it locates the panel from CreateUIMaskPanel even on a
        // borrowed canvas.
        if (visibleArea != null)
        {
            var visibleRectTransform = visibleArea.GetComponent<RectTransform>();
            if (visibleRectTransform != null)
            {
                visibleRectTransform.anchorMin = new Vector2(adjustedRect.x, adjustedRect.y);
                // anchorMax is the far corner (x + width, y + height); the offsets stay zero from
                // creation, so the hole matches the anchors exactly.
                visibleRectTransform.anchorMax = new Vector2(adjustedRect.x + adjustedRect.width, adjustedRect.y + adjustedRect.height);
            }
        }
    }

    private void ClampMaskRect()
    {
        if (usePixelCoordinates)
        {
            // 像素坐标限制
            maskRect.x = Mathf.Clamp(maskRect.x, 0, Screen.width);
            maskRect.y = Mathf.Clamp(maskRect.y, 0, Screen.height);
            // The minimum size is one pixel; x and y are clamped first so the remaining space is
            // measured from the clamped origin.
            maskRect.width = Mathf.Clamp(maskRect.width, 1, Screen.width - maskRect.x);
            maskRect.height = Mathf.Clamp(maskRect.height, 1, Screen.height - maskRect.y);
        }
        else
        {
            // 标准化坐标限制 (0-1)
            maskRect.x = Mathf.Clamp01(maskRect.x);
            maskRect.y = Mathf.Clamp01(maskRect.y);
            // Example: x 0.8 with width 0.5 gives width 0.2, keeping the right edge at 1, while
            // the 0.01 floor keeps small rectangles from collapsing.
            maskRect.width = Mathf.Clamp(maskRect.width, 0.01f, 1f - maskRect.x);
            maskRect.height = Mathf.Clamp(maskRect.height, 0.01f, 1f - maskRect.y);
        }
    }

    // 在编辑器中实时预览
    private void OnValidate()
    {
        // Also runs on inspector edits outside play mode; the mask is refreshed only while
        // playing, when mainCamera has been set in Awake.
        ClampMaskRect();
        if (Application.isPlaying && enableMask)
            UpdateMask();
    }

    /// <summary>
    /// 调试显示当前屏幕信息（仅在编辑器中使用）
    /// </summary>
    private void OnGUI()
    {
        // Application.isEditor is also true in play mode inside the editor, which is when this
        // label draws.
        if (!enableMask || !Application.isEditor) return;

        var (aspectRatio, isWidescreen, aspectInfo) = GetScreenInfo();

        GUI.Label(new Rect(10, 10, 300, 60),
            $"Screen: {aspectInfo}\n" +
            $"Widescreen: {isWidescreen}\n" +
            $"Offset: H{widescreenHorizontalOffset:F2} V{widescreenVerticalOffset:F2}");
    }

    // 兼容旧版本的属性
    [Obsolete("Use MaskRect instead")]
    public Rect ScissorRect
    {
        get => maskRect;
        set => MaskRect = value;
    }

    [Obsolete("Use EnableMask instead")]
    public bool KeepOriginalSize
    {
        get => enableMask;
        set => EnableMask = value;
    }

    [Obsolete("Use ResetMask instead")]
    public void ResetScissorRect()
    {
        // Sets the rectangle before disabling, so the MaskRect setter still applies it to the
        // active path before EnableMask hides it.
        MaskRect = new Rect(0, 0, 1, 1);
        EnableMask = false;
    }

    // 公共方法：直接创建遮罩物体（备用方法）
    public GameObject CreateMaskObject()
    {
        // Independent of both mask paths: the returned object is parented to this camera, and
        // nothing in this class updates or destroys it.
        var maskObject = new GameObject("CameraMask");
        maskObject.transform.SetParent(transform);

        var meshRenderer = maskObject.AddComponent<MeshRenderer>();
        var meshFilter = maskObject.AddComponent<MeshFilter>();

        // 创建全屏四边形
        var mesh = new Mesh
        {
            vertices = new[]
            {
                new Vector3(-1, -1, 1), // 左下
                new Vector3(-1, 1, 1), // 左上
                new Vector3(1, 1, 1), // 右上
                new Vector3(1, -1, 1) // 右下
            },
            uv = new[]
            {
                new Vector2(0, 0),
                new Vector2(0, 1),
                new Vector2(1, 1),
                new Vector2(1, 0)
            },
            triangles = new[] { 0, 1, 2, 0, 2, 3 }
        };

        // Triangles 0-1-2 and 0-2-3 cover the quad from (-1, -1) to (1, 1) at z = 1 in local
        // space, with UVs matching each corner.
        meshFilter.mesh = mesh;
        meshRenderer.material = CreateMaskMaterial();

        return maskObject;
    }

    /// <summary>
    /// 创建遮罩材质 
    /// </summary>
    /// <returns></returns>
    private Material CreateMaskMaterial() => new Material(Shader.Find("Unlit/Transparent")) { color = maskColor };
}
