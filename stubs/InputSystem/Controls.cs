// Stand-in for the Unity Input System: InputControl, InputControl<T>, InputDevice, Keyboard, KeyControl,
// InputControlExtensions.EnumerateChangedControls and InputControlPath.ToHumanReadableString.
// Only a keyboard exists; its keys are the ones KeyboardLayout maps to UnityEngine.KeyCode.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.LowLevel;

namespace UnityEngine.InputSystem
{
    public abstract class InputControl
    {
        private readonly string m_Name;
        private readonly InputDevice m_Device;

        private protected InputControl(string name, InputDevice device)
        {
            m_Name = name;
            m_Device = device ?? (InputDevice)this;
        }

        public string name => m_Name;
        public InputDevice device => m_Device;

        // e.g. "/Keyboard/e", "/Keyboard"
        public string path => ReferenceEquals(m_Device, this) ? "/" + m_Name : m_Device.path + "/" + m_Name;

        public override string ToString() => $"{GetType().Name}:{path}";
    }

    public abstract class InputControl<TValue> : InputControl where TValue : struct
    {
        private protected InputControl(string name, InputDevice device) : base(name, device)
        {
        }

        // The control's value in the state the event carries; false if the event has none for it.
        public bool ReadValueFromEvent(InputEventPtr inputEvent, out TValue value) =>
            ReadValueFromEventCore(inputEvent, out value);

        private protected abstract bool ReadValueFromEventCore(InputEventPtr inputEvent, out TValue value);
    }

    public class InputDevice : InputControl
    {
        private protected InputDevice(string name) : base(name, null)
        {
        }
    }

    public class Keyboard : InputDevice
    {
        internal static readonly Keyboard s_Instance = new Keyboard();

        internal readonly KeyControl[] m_Keys;

        /// <summary>
        /// Only the per-key controls from KeyboardLayout.Keys exist here; the Input System's
        /// Keyboard also has anyKey and single synthetic shift, ctrl and alt controls.
        /// </summary>
        private Keyboard() : base("Keyboard")
        {
            var keys = KeyboardLayout.Keys;
            m_Keys = new KeyControl[keys.Length];
            for (int i = 0; i < keys.Length; i++)
                m_Keys[i] = new KeyControl(keys[i].controlName, this, i);
        }
    }

    public static class InputControlExtensions
    {
        // The controls whose value the event changes.
        public static IEnumerable<InputControl> EnumerateChangedControls(this InputEventPtr eventPtr,
            InputDevice device = null, float magnitudeThreshold = 0)
        {
            // magnitudeThreshold is never read in this stub, unlike the Input System, which uses
            // it to filter the controls it returns.
            var data = eventPtr.m_Data;
            if (data == null) yield break;
            if (device != null && !ReferenceEquals(device, data.device)) yield break;
            if (!(data.device is Keyboard keyboard)) yield break;
            foreach (int k in data.changedKeys)
                yield return keyboard.m_Keys[k];
        }
    }

    public static class InputControlPath
    {
        [Flags]
        public enum HumanReadableStringOptions
        {
            None = 0,
            OmitDevice = 1 << 1,
            UseShortNames = 1 << 2,
        }

        // "<Keyboard>/leftShift" -> "Left Shift [Keyboard]"; with OmitDevice "Left Shift";
        // with UseShortNames "LShift".
        public static string ToHumanReadableString(string path,
            HumanReadableStringOptions options = HumanReadableStringOptions.None, InputControl control = null)
        {
            if (string.IsNullOrEmpty(path)) return string.Empty;
            if (!KeyboardLayout.SplitPath(path, out string device, out string controlPath))
                return path;

            bool shortNames = (options & HumanReadableStringOptions.UseShortNames) != 0;
            string controlText = controlPath;
            // Only keyboard controls get display names in this stub; a control of any other device
            // keeps its raw path text, whereas the Input System looks names up in that device's
            // layout.
            if (string.IsNullOrEmpty(controlPath))
                controlText = string.Empty;
            else if (KeyboardLayout.IsKeyboard(device) && KeyboardLayout.TryGetDisplayName(controlPath, shortNames, out string display))
                controlText = display;

            if ((options & HumanReadableStringOptions.OmitDevice) != 0 || string.IsNullOrEmpty(device))
                return controlText;
            return string.IsNullOrEmpty(controlText) ? device : $"{controlText} [{device}]";
        }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class KeyControl : InputControl<float>
    {
        internal readonly int m_KeyIndex;

        internal KeyControl(string name, Keyboard keyboard, int keyIndex) : base(name, keyboard)
        {
            m_KeyIndex = keyIndex;
        }

        private protected override bool ReadValueFromEventCore(InputEventPtr inputEvent, out float value)
        {
            var data = inputEvent.m_Data;
            if (data == null || !ReferenceEquals(data.device, device) || data.keyState == null)
            {
                value = 0f;
                return false;
            }
            value = data.keyState[m_KeyIndex] ? 1f : 0f;
            return true;
        }
    }
}
