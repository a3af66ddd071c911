// Stand-in for the Unity Input System: building actions and bindings in code (AddAction, AddBinding,
// AddCompositeBinding ... With, ChangeBinding ... Erase) and RemoveAllBindingOverrides.
// A binding is added right after the action's last binding in its map; a composite's parts follow
// their composite head.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public static class InputActionSetupExtensions
    {
        public static InputAction AddAction(this InputActionMap map, string name, InputActionType type = default,
            string binding = null, string interactions = null, string processors = null, string groups = null,
            string expectedControlLayout = null)
        {
            if (map == null) throw new ArgumentNullException(nameof(map));
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Action must have a name", nameof(name));
            if (map.enabled)
                throw new InvalidOperationException($"Cannot add action '{name}' to map '{map.name}' while the map is enabled");
            if (map.FindAction(name) != null)
                throw new InvalidOperationException($"Cannot add action with duplicate name '{name}' to map '{map.name}'");

            // expectedControlLayout is ignored in this stub, while the Input System stores it on
            // the new action.
            var action = new InputAction(map, name, type);
            map.m_Actions.Add(action);
            if (!string.IsNullOrEmpty(binding))
                action.AddBinding(binding, interactions, processors, groups);
            return action;
        }

        public static BindingSyntax AddBinding(this InputAction action, string path, string interactions = null,
            string processors = null, string groups = null)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            // interactions, processors and groups are never stored on the new binding in this
            // stub, while the Input System's AddBinding sets them on it.
            var binding = new InputBinding { path = path, action = action.name };
            int index = InsertAfterActionBindings(action, binding);
            return new BindingSyntax(action.m_Map, index);
        }

        public static CompositeSyntax AddCompositeBinding(this InputAction action, string composite,
            string interactions = null, string processors = null)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            if (string.IsNullOrEmpty(composite)) throw new ArgumentException("Composite name is required", nameof(composite));
            // interactions and processors are dropped here, unlike the Input System, which puts
            // them on the composite binding.
            var binding = new InputBinding { path = composite, action = action.name, isComposite = true };
            int index = InsertAfterActionBindings(action, binding);
            return new CompositeSyntax(action, index);
        }

        // index counts the action's own bindings (composite heads and parts included).
        public static BindingSyntax ChangeBinding(this InputAction action, int index)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            int mapIndex = action.m_Map.MapIndexOf(action, index);
            if (mapIndex < 0)
                throw new ArgumentOutOfRangeException(nameof(index), $"Action '{action}' has no binding at index {index}");
            return new BindingSyntax(action.m_Map, mapIndex);
        }

        // index counts every binding of the map.
        public static BindingSyntax ChangeBinding(this InputActionMap map, int index)
        {
            if (map == null) throw new ArgumentNullException(nameof(map));
            if (index < 0 || index >= map.m_Bindings.Count)
                throw new ArgumentOutOfRangeException(nameof(index), $"Map '{map}' has no binding at index {index}");
            return new BindingSyntax(map, index);
        }

        private static int InsertAfterActionBindings(InputAction action, InputBinding binding)
        {
            var map = action.m_Map;
            int last = -1;
            for (int i = 0; i < map.m_Bindings.Count; i++)
                if (map.BelongsTo(i, action)) last = i;
            int index = last < 0 ? map.m_Bindings.Count : last + 1;
            map.m_Bindings.Insert(index, binding);
            return index;
        }

        public struct BindingSyntax
        {
            private readonly InputActionMap m_Map;
            private readonly int m_BindingIndex;

            internal BindingSyntax(InputActionMap map, int bindingIndex)
            {
                m_Map = map;
                m_BindingIndex = bindingIndex;
            }

            // Removes the binding; erasing a composite removes its parts too.
            public void Erase()
            {
                if (m_Map == null || m_BindingIndex < 0 || m_BindingIndex >= m_Map.m_Bindings.Count)
                    throw new InvalidOperationException("The binding accessor is not valid");
                var list = m_Map.m_Bindings;
                int count = 1;
                if (list[m_BindingIndex].isComposite)
                    while (m_BindingIndex + count < list.Count && list[m_BindingIndex + count].isPartOfComposite)
                        count++;
                list.RemoveRange(m_BindingIndex, count);
            }
        }

        public struct CompositeSyntax
        {
            private readonly InputAction m_Action;
            private readonly int m_CompositeIndex;

            internal CompositeSyntax(InputAction action, int compositeIndex)
            {
                m_Action = action;
                m_CompositeIndex = compositeIndex;
            }

            // Adds a part (e.g. "Modifier", "Button") after the composite's existing parts.
            public CompositeSyntax With(string name, string binding, string groups = null, string processors = null)
            {
                if (m_Action == null) throw new InvalidOperationException("The composite accessor is not valid");
                List<InputBinding> list = m_Action.m_Map.m_Bindings;
                int index = m_CompositeIndex + 1;
                while (index < list.Count && list[index].isPartOfComposite)
                    index++;
                // groups and processors are not stored on the part in this stub, though the Input
                // System's With sets them on it.
                list.Insert(index, new InputBinding
                {
                    name = name,
                    path = binding,
                    action = m_Action.name,
                    isPartOfComposite = true,
                });
                return this;
            }
        }
    }

    public static class InputActionRebindingExtensions
    {
        public static void RemoveAllBindingOverrides(this InputAction action)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            var map = action.m_Map;
            for (int i = 0; i < map.m_Bindings.Count; i++)
            {
                if (!map.BelongsTo(i, action)) continue;
                var b = map.m_Bindings[i];
                // Only overridePath is cleared in this stub; the Input System also clears a
                // binding's overridden interactions and processors.
                b.overridePath = null;
                map.m_Bindings[i] = b;
            }
        }
    }
}
