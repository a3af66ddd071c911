// Stand-in for the Unity Input System: InputAction, InputActionMap, InputBinding, InputActionType,
// InputActionReference. Actions are driven by the keyboard state read from UnityEngine.Input each frame
// (see InputUpdater): a Button action fires started + performed when one of its bindings becomes
// actuated and canceled when none is any more.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public enum InputActionType
    {
        Value,
        Button,
        PassThrough,
    }

    public struct InputBinding
    {
        public string name { get; set; }
        public string path { get; set; }
        public string action { get; set; }
        public bool isComposite { get; set; }
        public bool isPartOfComposite { get; set; }

        // Set by binding overrides; null when there is none.
        internal string overridePath;

        public string effectivePath => overridePath ?? path;

        public override string ToString() =>
            string.IsNullOrEmpty(action) ? effectivePath : $"{action}:{effectivePath}";
    }

    public sealed class InputAction : IDisposable
    {
        public struct CallbackContext
        {
            internal InputAction m_Action;

            public InputAction action => m_Action;
        }

        private readonly string m_Name;
        private readonly InputActionType m_Type;
        // A standalone action keeps its bindings in a hidden map of its own; actionMap reports null for it.
        internal readonly InputActionMap m_Map;

        private bool m_Enabled;
        private bool m_InputActuated;
        private bool m_InProgress;

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public InputAction(string name = null, InputActionType type = InputActionType.Value, string binding = null,
            string interactions = null, string processors = null, string expectedControlType = null)
        {
            m_Name = name;
            m_Type = type;
            m_Map = new InputActionMap(null, isSingleton: true);
            m_Map.m_Actions.Add(this);
            if (!string.IsNullOrEmpty(binding))
                this.AddBinding(binding, interactions, processors);
        }

        internal InputAction(InputActionMap map, string name, InputActionType type)
        {
            m_Name = name;
            m_Type = type;
            m_Map = map;
        }

        public string name => m_Name;
        public InputActionType type => m_Type;
        public InputActionMap actionMap => m_Map.m_IsSingleton ? null : m_Map;
        public bool enabled => m_Enabled;

        // The action's own bindings, in map order (composite heads and parts included).
        public ReadOnlyArray<InputBinding> bindings
        {
            get
            {
                var own = new List<InputBinding>();
                for (int i = 0; i < m_Map.m_Bindings.Count; i++)
                    if (m_Map.BelongsTo(i, this)) own.Add(m_Map.m_Bindings[i]);
                return new ReadOnlyArray<InputBinding>(own.ToArray());
            }
        }

        public void Enable()
        {
            if (m_Enabled) return;
            m_Enabled = true;
            // A key already held when the action is enabled does not trigger it; only a new press does.
            m_InputActuated = InputUpdater.IsActuated(this);
            m_InProgress = false;
            InputUpdater.Register(this);
        }

        public void Disable()
        {
            if (!m_Enabled) return;
            m_Enabled = false;
            InputUpdater.Unregister(this);
            m_InputActuated = false;
            // Disabling an action that is in progress cancels it.
            if (m_InProgress)
            {
                m_InProgress = false;
                Fire(canceled);
            }
        }

        public void Dispose()
        {
            Disable();
            started = null;
            performed = null;
            canceled = null;
        }

        // Called by InputUpdater after the keyboard state changed.
        internal void Evaluate()
        {
            bool actuated = InputUpdater.IsActuated(this);
            if (actuated == m_InputActuated) return;
            m_InputActuated = actuated;
            if (actuated)
            {
                m_InProgress = true;
                Fire(started);
                if (m_Enabled && m_InProgress)
                    Fire(performed);
                if (m_Type == InputActionType.PassThrough)
                    m_InProgress = false;
            }
            else if (m_InProgress)
            {
                m_InProgress = false;
                Fire(canceled);
            }
        }

        private void Fire(Action<CallbackContext> callbacks)
        {
            if (callbacks == null) return;
            var context = new CallbackContext { m_Action = this };
            // Like the Input System, an exception in one callback is logged and the others still run.
            foreach (Action<CallbackContext> callback in callbacks.GetInvocationList())
            {
                try
                {
                    callback(context);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        public override string ToString() =>
            actionMap != null ? $"{actionMap.name}/{m_Name}" : m_Name ?? "<Unnamed>";
    }

    public sealed class InputActionMap : IEnumerable<InputAction>, IDisposable
    {
        private readonly string m_Name;
        internal readonly bool m_IsSingleton;
        internal readonly List<InputAction> m_Actions = new List<InputAction>();
        internal readonly List<InputBinding> m_Bindings = new List<InputBinding>();

        public InputActionMap(string name = null)
        {
            m_Name = name;
        }

        internal InputActionMap(string name, bool isSingleton)
        {
            m_Name = name;
            m_IsSingleton = isSingleton;
        }

        public string name => m_Name;

        // A snapshot: later binding changes do not show in an array already taken.
        public ReadOnlyArray<InputAction> actions => new ReadOnlyArray<InputAction>(m_Actions.ToArray());
        public ReadOnlyArray<InputBinding> bindings => new ReadOnlyArray<InputBinding>(m_Bindings.ToArray());

        public bool enabled
        {
            get
            {
                foreach (var a in m_Actions)
                    if (a.enabled) return true;
                return false;
            }
        }

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            if (actionNameOrId == null) throw new ArgumentNullException(nameof(actionNameOrId));
            foreach (var a in m_Actions)
                if (string.Equals(a.name, actionNameOrId, StringComparison.OrdinalIgnoreCase))
                    return a;
            if (throwIfNotFound)
                throw new ArgumentException($"No action '{actionNameOrId}' in map '{m_Name}'", nameof(actionNameOrId));
            return null;
        }

        public void Enable()
        {
            foreach (var a in m_Actions.ToArray()) a.Enable();
        }

        public void Disable()
        {
            foreach (var a in m_Actions.ToArray()) a.Disable();
        }

        public void Dispose()
        {
            foreach (var a in m_Actions.ToArray()) a.Dispose();
        }

        public IEnumerator<InputAction> GetEnumerator() => ((IEnumerable<InputAction>)m_Actions.ToArray()).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        // Whether the binding at a map index belongs to the action.
        internal bool BelongsTo(int mapIndex, InputAction action) =>
            m_IsSingleton || string.Equals(m_Bindings[mapIndex].action, action.name, StringComparison.OrdinalIgnoreCase);

        // The map index of the action's index-th binding, or -1.
        internal int MapIndexOf(InputAction action, int bindingIndexOnAction)
        {
            int n = 0;
            for (int i = 0; i < m_Bindings.Count; i++)
            {
                if (!BelongsTo(i, action)) continue;
                if (n == bindingIndexOnAction) return i;
                n++;
            }
            return -1;
        }

        public override string ToString() => m_Name ?? "<Unnamed Action Map>";
    }

    // An asset-held reference to an action; converts to the action it points at.
    public class InputActionReference : UnityEngine.Object
    {
        private InputAction m_Action;

        public static implicit operator InputAction(InputActionReference reference) => reference?.m_Action;
    }
}
