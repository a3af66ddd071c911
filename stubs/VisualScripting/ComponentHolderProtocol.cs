// Stand-in for Unity.VisualScripting: ComponentHolderProtocol.AddComponent<T>, the extension that adds
// a component to whatever GameObject a UnityEngine.Object (GameObject or Component) stands for.
using System;
using UnityEngine;

namespace Unity.VisualScripting
{
    public static class ComponentHolderProtocol
    {
        public static T AddComponent<T>(this UnityEngine.Object uo) where T : Component
        {
            if (uo is GameObject go) return go.AddComponent<T>();
            if (uo is Component component) return component.gameObject.AddComponent<T>();
            throw new NotSupportedException($"{uo?.GetType().Name ?? "null"} is neither a GameObject nor a Component.");
        }
    }
}
