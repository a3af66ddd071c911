// Stand-in for the Unity Input System: the InputSystem class (onEvent) and the per-frame update that
// reads the keyboard through UnityEngine.Input, sends state events to onEvent listeners and triggers
// enabled actions.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.LowLevel;

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        // Add and remove listeners with += and -=; the setter itself does nothing.
        public static InputEventListener onEvent
        {
            get => default;
            set { }
        }
    }

    internal static class InputUpdater
    {
        private static bool s_Hooked;
        private static readonly List<InputAction> s_EnabledActions = new List<InputAction>();

        private static bool[] s_KeyDown;
        // Order in which keys went down, so a modifier can be required to be pressed before its button.
        private static long[] s_PressStamp;
        private static long s_Stamp;

        internal static void EnsureHooked()
        {
            if (s_Hooked) return;
            s_Hooked = true;
            int n = KeyboardLayout.Keys.Length;
            s_KeyDown = new bool[n];
            s_PressStamp = new long[n];
            EngineLoop.Updating += Update;
        }

        internal static void Register(InputAction action)
        {
            EnsureHooked();
            if (!s_EnabledActions.Contains(action))
                s_EnabledActions.Add(action);
        }

        internal static void Unregister(InputAction action) => s_EnabledActions.Remove(action);

        // Runs once a frame, after MonoBehaviour.Update.
        private static void Update()
        {
            var keys = KeyboardLayout.Keys;
            var state = new bool[keys.Length];
            List<int> pressedAgain = null;
            for (int i = 0; i < keys.Length; i++)
            {
                bool down = Input.GetKeyDown(keys[i].keyCode);
                state[i] = down || Input.GetKey(keys[i].keyCode);
                // A key that went down again while seen as held was released in between.
                if (down && s_KeyDown[i])
                    (pressedAgain ??= new List<int>()).Add(i);
            }

            if (pressedAgain != null)
            {
                var released = (bool[])s_KeyDown.Clone();
                foreach (int i in pressedAgain) released[i] = false;
                Apply(released);
            }
            Apply(state);
        }

        private static void Apply(bool[] state)
        {
            var changed = new List<int>();
            for (int i = 0; i < state.Length; i++)
                if (state[i] != s_KeyDown[i]) changed.Add(i);
            if (changed.Count == 0) return;

            s_Stamp++;
            foreach (int i in changed)
                if (state[i]) s_PressStamp[i] = s_Stamp;

            // Listeners see the event before it is applied to the device state, as in the Input System.
            if (InputEventListener.s_Listeners.Count > 0)
            {
                var data = new InputEventData
                {
                    type = StateEvent.Type,
                    device = Keyboard.s_Instance,
                    keyState = (bool[])state.Clone(),
                    changedKeys = changed.ToArray(),
                };
                var eventPtr = new InputEventPtr(data);
                foreach (var listener in InputEventListener.s_Listeners.ToArray())
                {
                    try
                    {
                        listener(eventPtr, Keyboard.s_Instance);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }

            Array.Copy(state, s_KeyDown, state.Length);

            foreach (var action in s_EnabledActions.ToArray())
                if (action.enabled) action.Evaluate();
        }

        // Whether any of the action's bindings is actuated by the keys now held.
        internal static bool IsActuated(InputAction action)
        {
            if (s_KeyDown == null) return false;
            var map = action.m_Map;
            var list = map.m_Bindings;
            for (int i = 0; i < list.Count; i++)
            {
                if (!map.BelongsTo(i, action)) continue;
                var b = list[i];
                if (b.isComposite)
                {
                    if (IsCompositeActuated(list, i)) return true;
                }
                else if (!b.isPartOfComposite && AnyHeld(b.effectivePath, out _))
                {
                    return true;
                }
            }
            return false;
        }

        // ButtonWithOneModifier / OneModifier: Modifier held, then Button;
        // ButtonWithTwoModifiers / TwoModifiers: Modifier1 and Modifier2 held, then Button.
        private static bool IsCompositeActuated(List<InputBinding> list, int headIndex)
        {
            string composite = list[headIndex].effectivePath ?? string.Empty;
            int paren = composite.IndexOf('(');
            if (paren >= 0) composite = composite.Substring(0, paren);
            composite = composite.Trim();

            string[] modifiers;
            if (Is(composite, "ButtonWithOneModifier") || Is(composite, "OneModifier"))
                modifiers = new[] { "Modifier" };
            else if (Is(composite, "ButtonWithTwoModifiers") || Is(composite, "TwoModifiers"))
                modifiers = new[] { "Modifier1", "Modifier2" };
            else
                return false;

            if (!PartHeld(list, headIndex, "Button", "Binding", out long buttonStamp, latest: true))
                return false;
            foreach (var modifier in modifiers)
            {
                if (!PartHeld(list, headIndex, modifier, null, out long modifierStamp, latest: false))
                    return false;
                if (modifierStamp > buttonStamp)
                    return false;
            }
            return true;
        }

        private static bool PartHeld(List<InputBinding> list, int headIndex, string partName, string altName,
            out long stamp, bool latest)
        {
            bool held = false;
            stamp = latest ? long.MinValue : long.MaxValue;
            for (int i = headIndex + 1; i < list.Count && list[i].isPartOfComposite; i++)
            {
                var part = list[i];
                if (!Is(part.name, partName) && !(altName != null && Is(part.name, altName))) continue;
                if (!AnyHeld(part.effectivePath, out long s)) continue;
                held = true;
                stamp = latest ? Math.Max(stamp, s) : Math.Min(stamp, s);
            }
            return held;
        }

        // stamp: the earliest press among the held keys of the path.
        private static bool AnyHeld(string path, out long stamp)
        {
            stamp = long.MaxValue;
            bool held = false;
            foreach (int k in KeyboardLayout.Resolve(path))
            {
                if (!s_KeyDown[k]) continue;
                held = true;
                stamp = Math.Min(stamp, s_PressStamp[k]);
            }
            return held;
        }

        private static bool Is(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    }
}
