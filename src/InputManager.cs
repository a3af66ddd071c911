/*
 * Owns the game's GameInput actions, restores player key bindings from PlayerPrefs at startup and
 * runs an interactive keyboard rebinding session. Init must run once before anything else: it
 * registers the instance, records how many bindings each action has in the default asset, applies
 * saved overrides and enables input. StartRebind disables normal input and listens to raw keyboard
 * events. OnInputEvent queues pressed keys and Update groups up to three distinct keys into a
 * combo. FinalizeCombo then writes a simple or composite binding, saves its paths joined by '&',
 * restores input and reports a display name through the callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.InputSystem.Utilities;

/// <summary>
/// 输入管理器，负责游戏内的输入处理和重绑定逻辑。
/// </summary>
public class InputManager : MonoBehaviour
{
    /// <summary>
    /// Set only by Init. The getter never creates an instance and returns null until Init has run.
    /// </summary>
    private static InputManager _instance;
    public static InputManager Instance
    {
        get
        {
            // 直接返回实例。
            // 如果实例为 null，调用者（如 UserInput）应该能够正确处理 null 的情况。
            if (_instance == null)
            {
                return null; // 返回 null 让调用者 UserInput.Awake() 中的 null 检查起作用
            }
            return _instance;
        }
    }
    
    /// <summary>
    /// Created in Init when not assigned, and disabled for the whole length of a rebind session.
    /// </summary>
    public GameInput inputActions;

    // === 绑定会话字段 ===
    // 默认映射中每个动作的绑定数量
    private static Dictionary<string, int> _baseBindingCounts = new Dictionary<string, int>();

    /// <summary>
    /// Non-null while a rebind session is active. OnInputEvent, Update and CancelRebind all check
    /// it to decide whether to do anything.
    /// </summary>
    private InputAction _actionToRebind;
    /// <summary>
    /// Receives the display name on success or null on failure, and is cleared by ResetRebindState.
    /// </summary>
    private Action<string> _finishRebindCb;

    // 组合键相关
    private const int MaxComboKeys = 3;
    /// <summary>
    /// A combo ends once this many seconds of real time pass without a new distinct key.
    /// </summary>
    private const float ComboInterval = 0.5f; // 同时按下判定窗口
    /// <summary>
    /// Distinct keys of the current combo in press order; the order decides which keys become
    /// modifiers and which becomes the button.
    /// </summary>
    private readonly List<InputControl> _comboControls = new List<InputControl>();
    // 待处理的按键
    private readonly List<InputControl> _pendingControls = new List<InputControl>(4);
    /// <summary>
    /// Real-time stamp of the last key added to the combo. It uses realtimeSinceStartup, so a
    /// changed time scale does not stretch or stall the window.
    /// </summary>
    private float _lastComboPressTime = 0f;

    // 全键位捕获（事件监听）
    private InputAction _captureAnyKey;              // 全键位捕获动作
    private bool _captureByEvent = false;            // 事件监听是否已注册
    private bool _suppressGameInput = false;         // 绑定时临时禁用原有输入，防止 Tab 等残留触发

    /// <summary>
    /// A second instance calling Init destroys its own GameObject and keeps the first.
    /// </summary>
    public void Init()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(this.gameObject);

            if (inputActions == null)
            {
                inputActions = new GameInput();
            }

            // 1. 先缓存默认映射数量，保证后续重置时不会擦除原本绑定
            CacheBaseBindingCounts();

            // Loading runs after the counts are cached because it erases and adds bindings.
            // Caching afterward would count saved player bindings as defaults.
            LoadBindingOverrides();

            inputActions.Enable();

            EnsureCaptureAction();
            
            // 初始化esc输入
            var escAction = new InputAction("Escape", InputActionType.Button, "<Keyboard>/escape");
            // Escape lives in its own action outside inputActions, so disabling inputActions
            // during a rebind leaves it working.
            escAction.performed += OnEscapePressed;
            escAction.Enable();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Releases the capture action and unhooks the global event listener so no input callback
    /// reaches a destroyed manager.
    /// </summary>
    void OnDestroy()
    {
        if (_captureAnyKey != null)
        {
            _captureAnyKey.started -= OnCaptureAnyKeyStarted;
            _captureAnyKey.Disable();
            _captureAnyKey.Dispose();
            _captureAnyKey = null;
        }
        if (_captureByEvent)
        {
            InputSystem.onEvent -= OnInputEvent;
            _captureByEvent = false;
        }
    }
    
    /// <summary>
    /// 开启绑定模式
    /// </summary>
    /// <param name="actionName">要绑定的动作名称</param>
    /// <param name="finishCb">绑定完成后的回调</param>
    public void StartRebind(string actionName, Action<string> finishCb = null)
    {
        CancelRebind(); // 任何时候开启绑定先清掉旧的状态

        EnsureCaptureAction();

        // 检查依赖是否存在
        if (inputActions == null)
        {
            Debug.LogError("[InputManager] inputActions 为空，Init 可能没跑");
            finishCb?.Invoke(null);
            return;
        }

        if (_captureAnyKey == null)
        {
            Debug.LogError("[InputManager] _captureAnyKey 为空且 EnsureCaptureAction 失败");
            finishCb?.Invoke(null);
            return;
        }

        // 找到目标动作
        var target = inputActions.FindAction(actionName, throwIfNotFound: false);
        if (target == null)
        {
            Debug.LogError($"找不到动作: {actionName}");
            finishCb?.Invoke(null);
            return;
        }

        // 设置绑定状态
        _actionToRebind = target;
        _finishRebindCb = finishCb;
        _comboControls.Clear();
        _pendingControls.Clear();
        // Starting the window here does not finalize anything early, because Update only checks
        // the timeout once at least one key is collected.
        _lastComboPressTime = Time.realtimeSinceStartup;

        // 临时禁用主输入，避免执行原动作（如打开 Tag 窗口）
        _suppressGameInput = true;
        // Disabling the whole set stops keys pressed while choosing a binding from triggering
        // their current actions. ResetRebindState re-enables it.
        inputActions.Disable();

        _captureAnyKey.Enable();

        // 注册全局输入事件监听（键盘）
        if (!_captureByEvent)
        {
            // Raw device events are used so every keyboard key is seen, including keys that no
            // action is bound to.
            InputSystem.onEvent += OnInputEvent;
            _captureByEvent = true;
        }
    }


    void EnsureCaptureAction()
    {
        if (_captureAnyKey == null)
        {
            // Binds to every keyboard control through the ** wildcard.
            _captureAnyKey = new InputAction("CaptureAnyKey", InputActionType.Button);
            _captureAnyKey.AddBinding("<Keyboard>/**");
            _captureAnyKey.started += OnCaptureAnyKeyStarted;
        }
    }

    // 全局输入事件：捕获键盘按键，并写入绑定（支持组合键）
    void OnInputEvent(InputEventPtr eventPtr, InputDevice device)
    {
        // Ignored outside a rebind session and for anything other than keyboard state or
        // delta-state events.
        if (_actionToRebind == null) return;
        if (eventPtr.type != StateEvent.Type && eventPtr.type != DeltaStateEvent.Type) return;
        if (!(device is Keyboard)) return;

        foreach (var control in eventPtr.EnumerateChangedControls(device))
        {
            if (control is KeyControl keyControl)
            {
                // 仅在按下时记录
                if (keyControl.ReadValueFromEvent(eventPtr, out float val) && val >= 0.5f)
                {
                    // Every press event is appended, repeats included. Update drops keys already
                    // in the combo.
                    _pendingControls.Add(keyControl);
                }
            }
        }
    }

    void OnCaptureAnyKeyStarted(InputAction.CallbackContext ctx)
    {
        // 保留现有逻辑（如果需要保留兼容旧模式）
    }

    private void Update()
    {
        // Handles at most one queued key per frame. For example, Shift pressed at 0.0 s and E at
        // 0.2 s give the combo [Shift, E]; if nothing new arrives, the first frame after 0.7 s
        // finalizes it as Shift + E.
        if (_actionToRebind == null) return;

        // 1. 处理按下的键
        if (_pendingControls.Count > 0)
        {
            float now = Time.realtimeSinceStartup;

            // 如果距离上次按键超过窗口，直接结算之前积累的组合键
            if (_comboControls.Count > 0 && (now - _lastComboPressTime > ComboInterval))
            {
                // When the window has already expired, the queued key is not added.
                // FinalizeCombo's reset clears the pending queue, so that key is dropped.
                FinalizeCombo();
                return; // 结算后直接 return，不处理当前这帧的新按键（避免和上一组混淆）
            }

            // 取出最新的一个键
            var ctrl = _pendingControls[0];
            _pendingControls.RemoveAt(0);

            // 如果是新键（不是按住不放的重复触发），加入组合键序列
            if (!_comboControls.Any(c => c.path == ctrl.path))
            {
                // Only a new distinct key is added and restarts the 0.5 second window. Pressing a
                // key already in the combo changes nothing.
                _comboControls.Add(ctrl);
                _lastComboPressTime = now;
            }

            // 如果达到最大数量，立即结算
            if (_comboControls.Count >= MaxComboKeys)
            {
                // A third distinct key ends the combo at once without waiting for the window.
                FinalizeCombo();
                return;
            }
        }
        // 2. 如果这一帧没按新键，但是我们有积累的组合键，检查是否超时
        else if (_comboControls.Count > 0)
        {
            // Also finalizes when no further key arrives, so a single key press becomes a one-key
            // binding 0.5 seconds later.
            if (Time.realtimeSinceStartup - _lastComboPressTime > ComboInterval)
            {
                FinalizeCombo();
                return;
            }
        }
    }

    /// <summary>
    /// Captures the session fields in locals first, because ResetRebindState clears them before the
    /// callback runs.
    /// </summary>
    private void FinalizeCombo()
    {
        if (_actionToRebind == null || _comboControls.Count == 0)
        {
            ResetRebindState();
            return;
        }

        // 把需要的引用先捏死在局部变量里
        var action       = _actionToRebind;
        var paths        = _comboControls.Select(c => c.path).ToArray();
        var finishCb     = _finishRebindCb;

        // 1. 把自己“静音”，防止再被当成目标动作
        _captureAnyKey?.Disable();

        string displayName;
        try
        {
            // 2. 构建并应用新的绑定
            action.Disable();
            // Bindings are edited while the action is disabled. Every existing binding of this
            // action is removed first so only the new one remains.
            ClearAllBindings(action);

            // Press order maps to parts: with [Shift, Ctrl, E], Shift becomes Modifier1, Ctrl
            // becomes Modifier2 and E becomes the Button.
            if (paths.Length == 1)
            {
                action.AddBinding(paths[0]);
            }
            else if (paths.Length == 2)
            {
                var comp = action.AddCompositeBinding("ButtonWithOneModifier");
                comp.With("Modifier", paths[0]);
                comp.With("Button",   paths[1]);
            }
            else
            {
                var comp = action.AddCompositeBinding("ButtonWithTwoModifiers");
                comp.With("Modifier1", paths[0]);
                comp.With("Modifier2", paths[1]);
                comp.With("Button",    paths[2]);
            }

            // Persisted as the paths joined by '&', such as <Keyboard>/shift&<Keyboard>/e, which
            // ApplySavedPathToAction splits again on the next Init.
            SaveBindingOverride(action.name, paths);
            action.Enable();
        }
        catch (Exception e)
        {
            // On failure the session is reset, which re-enables inputActions, and the callback
            // receives null.
            Debug.LogError($"[InputManager] 应用新绑定失败: {e}");
            ResetRebindState();
            finishCb?.Invoke(null);
            return;
        }

        // 这里拿着自己的局部引用，不再依赖 _actionToRebind

        displayName = string.Join(" + ",
                                  _comboControls.Select(c =>
                                                            FormatKeyName(GetControlDisplayName(c))));

        // The display name was built from _comboControls before ResetRebindState clears it. It
        // uses each key's device-free short name in upper case.
        Debug.Log($"绑定成功，动作={action.name}，显示名称={displayName}");

        // 先清理状态
        ResetRebindState();

        // 再调用回调
        finishCb?.Invoke(displayName);
    }

    // 取消绑定
    public void CancelRebind()
    {
        // Does nothing when no session is active, so StartRebind can call it unconditionally.
        if (_actionToRebind == null) return;
        Debug.Log($"已取消动作 '{_actionToRebind.name}' 的绑定操作。");
        ResetRebindState();
    }

    /// <summary>
    /// Ends a session on every path (success, failure or cancel). It stops capture, unhooks the
    /// event listener, clears collected keys, and re-enables inputActions only if StartRebind had
    /// suppressed it.
    /// </summary>
    private void ResetRebindState()
    {
        _captureAnyKey?.Disable();

        if (_captureByEvent)
        {
            InputSystem.onEvent -= OnInputEvent;
            _captureByEvent = false;
        }

        _pendingControls.Clear();
        _comboControls.Clear();
        _actionToRebind = null;
        _finishRebindCb = null;
        _lastComboPressTime = 0f;

        // 恢复主输入
        if (_suppressGameInput)
        {
            _suppressGameInput = false;
            try { inputActions?.Enable(); }
            catch (Exception e)
            { Debug.LogWarning($"[InputManager] 重新启用 inputActions 失败: {e}"); }
        }
    }

    #region 绑定保存和读取

    /// <summary>
    /// 删除指定动作身上的全部绑定（兼容 simple / composite）。
    /// </summary>
    /// <param name="action">需要清除绑定的动作</param>
    private void ClearAllBindings(InputAction action)
    {
        if (action == null) return;
        var map = action.actionMap;
        if (map == null) return;

        var indices = new List<int>();
        int len = map.bindings.Count;
        for (int i = 0; i < len; i++)
        {
            // Map bindings carry the name of their action, composite heads and parts included, so
            // both kinds are collected.
            if (map.bindings[i].action == action.name)
            {
                indices.Add(i);
            }
        }

        // Erasing from the highest index down keeps the lower collected indices pointing at the
        // same bindings.
        for (int k = indices.Count - 1; k >= 0; k--)
        {
            int i = indices[k];
            map.ChangeBinding(i).Erase();
        }
    }

    // 存储绑定
    /// <summary>
    /// 把绑定信息保存到 PlayerPrefs
    /// </summary>
    /// <param name="actionName">动作名称</param>
    /// <param name="paths">绑定路径</param>
    private void SaveBindingOverride(string actionName, string[] paths)
    {
        // Stored in PlayerPrefs under the action's name and written to disk immediately.
        string pathsStr = string.Join("&", paths);
        PlayerPrefs.SetString(actionName, pathsStr);
        PlayerPrefs.Save();
    }



    // 加载绑定
    /// <summary>
    /// 从 PlayerPrefs 中读取绑定
    /// </summary>
    private void LoadBindingOverrides()
    {
        // Each action is first trimmed back to its default bindings, then replaced by the saved
        // paths if its name has a key. ApplySavedPathToAction clears every binding first, so saved
        // paths fully replace the defaults.
        foreach (var action in inputActions)
        {
            ResetActionToBaseBindings(action);
            if (action != null)
            {
                string actionName = action.name;

                if (PlayerPrefs.HasKey(actionName))
                {
                    // 存在自定义绑定，应用它们
                    ApplySavedPathToAction(action, PlayerPrefs.GetString(actionName));
                }
                else
                {
                    // 没有自定义绑定，恢复默认值
                    action.RemoveAllBindingOverrides();
                }
            }
        }
    }


    // 重置绑定
    /// <summary>
    /// 重置绑定到默认值（删掉持久化 + 清理覆盖）
    /// </summary>
    public void ResetToDefaults()
    {
        // Deletes the saved entry for every action and trims each one back to its default
        // bindings.
        foreach (var action in inputActions)
        {
            PlayerPrefs.DeleteKey(action.name);
            ResetActionToBaseBindings(action); // 不把默认项一起抹掉
        }

        // Hide then gets Shift + E, and this is saved as an override, so after a reset Hide is the
        // only action with a PlayerPrefs entry.
        ApplyDefaultHideBinding();
        PlayerPrefs.Save();
    }

    /// <summary>
    /// 缓存每个动作在默认映射中的绑定数量，供后续重置使用。
    /// </summary>
    private void CacheBaseBindingCounts()
    {
        // Runs once in Init before any override is applied, so the counts describe the bindings
        // defined in the asset.
        _baseBindingCounts.Clear();

        foreach (var action in inputActions)
        {
            if (action == null) continue;

            var map = action.actionMap;
            if (map == null) continue;

            int count = 0;
            int len = map.bindings.Count;
            for (int i = 0; i < len; i++)
            {
                if (map.bindings[i].action == action.name)
                {
                    count++;
                }
            }

            // Counts per action across its map. Reset compares this count against the action's own
            // binding indices.
            _baseBindingCounts[action.name] = count;
        }
    }

    /// <summary>
    /// 将指定动作的绑定恢复到默认映射中的状态。
    /// </summary>
    /// <param name="action">需要恢复的输入动作。</param>
    private void ResetActionToBaseBindings(InputAction action)
    {
        if (action == null) return;

        // Overrides are removed first, then bindings past the default count are erased from the
        // end. With a default count of 2 and four bindings, indices 3 and then 2 are erased.
        action.RemoveAllBindingOverrides();

        if (_baseBindingCounts.TryGetValue(action.name, out int baseCount))
        {
            var map = action.actionMap;
            if (map == null) return;

            var allBindings = action.bindings;
            for (int i = allBindings.Count - 1; i >= baseCount; i--)
            {
                if (i < 0) break; // 防御性检查，避免索引负数
                action.ChangeBinding(i).Erase();
            }
        }
        // 如果动作没有在默认映射中定义，则不进行修改
    }



    // 应用绑定
    /// <summary>
    /// 将存储路径应用到指定动作
    /// </summary>
    /// <param name="action">动作</param>
    /// <param name="savedPath">存储的路径</param>
    private void ApplySavedPathToAction(InputAction action, string savedPath)
    {
        // An empty or missing saved string leaves the action's bindings untouched.
        if (action == null || string.IsNullOrEmpty(savedPath)) return;

        // 确保只有一份用户绑定
        ClearAllBindings(action);

        // Empty pieces are dropped. With more than three paths only the first three are used, the
        // third becoming the button.
        string[] paths = savedPath.Split(new[] {'&'}, StringSplitOptions.RemoveEmptyEntries);
        if (paths.Length == 1)
        {
            action.AddBinding(paths[0]);
        }
        else if (paths.Length == 2)
        {
            var comp = action.AddCompositeBinding("ButtonWithOneModifier");
            comp.With("Modifier", paths[0]);
            comp.With("Button", paths[1]);
        }
        else if (paths.Length >= 3)
        {
            var comp = action.AddCompositeBinding("ButtonWithTwoModifiers");
            comp.With("Modifier1", paths[0]);
            comp.With("Modifier2", paths[1]);
            comp.With("Button", paths[2]);
        }
    }

    private void ApplyDefaultHideBinding()
    {
        // Does nothing when the set has no Hide action.
        var hideAction = inputActions.FindAction("Hide");
        if (hideAction == null) return;

        ClearAllBindings(hideAction);

        var comp = hideAction.AddCompositeBinding("ButtonWithOneModifier");
        comp.With("Modifier", "<Keyboard>/shift");
        comp.With("Button", "<Keyboard>/e");

        SaveBindingOverride(hideAction.name, new[] { "<Keyboard>/shift", "<Keyboard>/e" });
    }

    /// <summary>
    /// 获取绑定着某个动作的输入的名称
    /// </summary>
    /// <param name="actionName">动作名称</param>
    /// <returns>绑定名称，如果没有，就返回未绑定</returns>
    public string GetActionBindingDisplayName(string actionName)
    {
        var action = inputActions.FindAction(actionName, throwIfNotFound: false);
        if (action == null)
        {
            Debug.LogWarning($"尝试获取不存在的动作 '{actionName}' 的绑定名称。");
            return "未绑定";
        }

        var map = action.actionMap;
        if (map == null) return "未绑定";

        var bindings = map.bindings;
        int bindingIndex = -1;
        int len = bindings.Count;
        for (int i = 0; i < len; i++)
        {
            // Scans this action's bindings in the map and takes the first whose effective path is
            // not empty.
            if (bindings[i].action == action.name && !string.IsNullOrEmpty(bindings[i].effectivePath))
            {
                bindingIndex = i;
                break;
            }
        }

        if (bindingIndex < 0) return "未绑定";

        return ParseBindingPathToDisplayName(action, bindingIndex);
    }

    /// <summary>
    /// 解析绑定路径为显示名称
    /// </summary>
    /// <param name="action">动作</param>
    /// <param name="bindingIndex">绑定索引</param>
    /// <returns>显示名称</returns>
    private string ParseBindingPathToDisplayName(InputAction action, int bindingIndex)
    {
        // Returns the unbound placeholder text for a missing map or an out-of-range index.
        if (action == null || action.actionMap == null) return "未绑定";

        var bindings = action.actionMap.bindings;
        if (bindingIndex < 0 || bindingIndex >= bindings.Count) return "未绑定";

        var binding = bindings[bindingIndex];
        
        // 如果是组合绑定（ButtonWithOneModifier, ButtonWithTwoModifiers），收集主绑定和修饰键
        if (binding.isComposite)
        {
            var paths = new List<string>();
            // Composite parts follow their head directly in the map, so scanning forward until the
            // first non-part collects them in order. For example, a head followed by Modifier
            // shift and Button e gives SHIFT + E.
            int i = bindingIndex + 1;
            while (i < bindings.Count && bindings[i].isPartOfComposite)
            {
                var p = bindings[i].effectivePath;
                if (!string.IsNullOrEmpty(p)) paths.Add(p);
                i++;
            }
            if (paths.Count > 0)
            {
                return string.Join(" + ", paths.Select(p => FormatKeyName(GetControlDisplayNameFromPath(p))));
            }
        }

        // 如果本身是 Composite 的一部分（如 Modifier/Button），向回查找 Composite 头，以便按顺序显示
        if (binding.isPartOfComposite)
        {
            // A part index walks back to the first part of its run. If the binding just before
            // that run is a composite head, the head is formatted instead.
            int start = bindingIndex;
            while (start > 0 && bindings[start - 1].isPartOfComposite)
            {
                start--;
            }

            if (start > 0)
            {
                // 紧邻的上一条一定是 composite 头
                if (bindings[start - 1].isComposite)
                {
                    return ParseBindingPathToDisplayName(action, start - 1);
                }
            }
        }
        
        // 对于 Simple Binding 或无法解析的情况，直接解析路径字符串
        string path = binding.effectivePath;
        if (string.IsNullOrEmpty(path)) return "未绑定";

        // 清理尖括号
        path = path.Replace("<", "").Replace(">", "");
        
        // 如果包含 & 或 +，则按拆分处理
        char[] separators = new[] { '&', '+' };
        // For a simple path such as <Keyboard>/space, the brackets are stripped to Keyboard/space,
        // which forms one part whose name after the last slash is space, shown as SPACE.
        string[] parts = path.Split(separators, StringSplitOptions.RemoveEmptyEntries);
        
        if (parts.Length > 0)
        {
             var names = parts.Select(GetControlDisplayNameFromPath).Where(s => !string.IsNullOrEmpty(s)).ToList();
             if (names.Count > 0)
             {
                 return string.Join(" + ", names.Select(FormatKeyName));
             }
        }
        
        // Fallback
        string[] segments = path.Split('/');
        // Reached when no part has a name after a slash; a path with no slash at all is then shown
        // whole in upper case.
        return FormatKeyName(segments.Last());
    }

    private string GetControlDisplayNameFromPath(string pathPart)
    {
        // Returns the text after the last slash, or an empty string when there is no slash or the
        // slash is last. Keyboard>/shift gives shift, while Keyboard/ gives an empty string.
        pathPart = pathPart.Replace("<", "");
        // e.g. Keyboard/shift
        var lastSlash = pathPart.LastIndexOf('/');
        if (lastSlash != -1 && lastSlash < pathPart.Length - 1)
        {
             return pathPart.Substring(lastSlash + 1);
        }
        return string.Empty;
    }
    #endregion

    #region 辅助功能
    // 格式化控件名称
    private string GetControlDisplayName(InputControl control)
    {
        // Turns a control path into a short name without the device, used for the display text
        // after a successful rebind.
        return InputControlPath.ToHumanReadableString(
            control.path,
            InputControlPath.HumanReadableStringOptions.OmitDevice | InputControlPath.HumanReadableStringOptions.UseShortNames
        );
    }

    // 格式化键名称（转为大写）
    private string FormatKeyName(string str)
    {
        // Null and empty strings pass through unchanged.
        return string.IsNullOrEmpty(str) ? str : str.ToUpperInvariant();
    }
    
    private void OnEscapePressed(InputAction.CallbackContext context)
    {
        // Escape is ignored while the guide runs. Otherwise the first matching case wins: close
        // the center view, else hide the settings window, else toggle the main menu's right
        // option.
        if (QuestManager.Instance != null && QuestManager.Instance.IsGuideActive)
        {
            //如果新手引导正在运行
            return;
        }
        if (UIManager.Instance != null && UIManager.Instance.IsAnyCenterViewVisible())
        {
            //判断当前是否正在显示中心UI
            UIManager.Instance.CloseCurrentCenterView();
        }
        else if (UIManager.Instance != null && UIManager.Instance.IsSettingWindowVisible())
        {
            UIManager.Instance.HideSettingWindow();
            //判断当前是否正在显示设置
        }
        else if (UIManager.Instance != null && UIManager.Instance.GetMainMenuController() != null)
        {
            //判断当前是否正在显示菜单
            MainMenuController menu = UIManager.Instance.GetMainMenuController();
            if (menu.IsRightOptionOpen())
            {
                EventManager.Instance.InvokeEvent(EventType.CloseRightOption);
            }
            else
            {
                menu.OpenRightOption();
            }
        }
    }
    #endregion
}
