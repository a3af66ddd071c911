// Stand-in for the Unity Input System (UnityEngine.InputSystem.Utilities): ReadOnlyArray<T> and FourCC.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.InputSystem.Utilities
{
    public struct ReadOnlyArray<TValue> : IReadOnlyList<TValue>
    {
        private readonly TValue[] m_Array;

        /// <summary>
        /// Internal here and always wrapping the whole array; Unity's ReadOnlyArray has public
        /// constructors, one of which also takes a start index and a length to wrap a slice.
        /// </summary>
        internal ReadOnlyArray(TValue[] array)
        {
            m_Array = array;
        }

        public int Count => m_Array?.Length ?? 0;

        public TValue this[int index]
        {
            get
            {
                if (index < 0 || index >= Count) throw new ArgumentOutOfRangeException(nameof(index));
                return m_Array[index];
            }
        }

        public IEnumerator<TValue> GetEnumerator() =>
            ((IEnumerable<TValue>)(m_Array ?? Array.Empty<TValue>())).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    // A four-character code naming an event or format ('STAT', 'DLTA').
    public struct FourCC
    {
        private readonly int m_Code;

        public FourCC(int code)
        {
            m_Code = code;
        }

        public static implicit operator int(FourCC fourCC) => fourCC.m_Code;

        public override string ToString() => new string(new[]
        {
            (char)((m_Code >> 24) & 0xff), (char)((m_Code >> 16) & 0xff), (char)((m_Code >> 8) & 0xff), (char)(m_Code & 0xff),
        });
    }
}
