// Stand-in for the Unity Input System (UnityEngine.InputSystem.LowLevel): input events and the
// InputSystem.onEvent listener list. Each keyboard state change is one StateEvent carrying the whole
// keyboard state and the keys that changed.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem.LowLevel
{
    public struct StateEvent
    {
        public const int Type = 0x53544154; // 'STAT'
    }

    public struct DeltaStateEvent
    {
        public const int Type = 0x444C5441; // 'DLTA'
    }

    public struct InputEventPtr
    {
        internal readonly InputEventData m_Data;

        internal InputEventPtr(InputEventData data)
        {
            m_Data = data;
        }

        public FourCC type => m_Data != null ? new FourCC(m_Data.type) : default;
    }

    internal sealed class InputEventData
    {
        public int type;
        public InputDevice device;
        public bool[] keyState;      // state after the event, by keyboard key index
        public int[] changedKeys;    // key indices whose state the event changes
    }

    // Stands for InputSystem.onEvent: += / -= add and remove listeners.
    public struct InputEventListener
    {
        internal static readonly List<Action<InputEventPtr, InputDevice>> s_Listeners =
            new List<Action<InputEventPtr, InputDevice>>();

        public static InputEventListener operator +(InputEventListener _, Action<InputEventPtr, InputDevice> callback)
        {
            if (callback == null) throw new ArgumentNullException(nameof(callback));
            if (!s_Listeners.Contains(callback))
                s_Listeners.Add(callback);
            InputUpdater.EnsureHooked();
            return default;
        }

        public static InputEventListener operator -(InputEventListener _, Action<InputEventPtr, InputDevice> callback)
        {
            if (callback == null) throw new ArgumentNullException(nameof(callback));
            s_Listeners.Remove(callback);
            return default;
        }
    }
}
