using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.InputSystem;

/// <summary>
/// The game's input actions (the class Unity's Input System generates from
/// GameInput.inputactions): map "Player" with Hide (Shift + E, the default InputManager restores)
/// and map "UI" with Escape. InputManager enables them, walks them to load and save rebinds, and
/// finds them by name. Hide keeps a map of its own, because InputManager shows the first binding
/// of the action's map as its key.
/// </summary>
public class GameInput : IEnumerable<InputAction>, IDisposable
{
    private readonly InputActionMap m_Player;
    private readonly InputActionMap m_UI;

    public GameInput()
    {
        m_Player = new InputActionMap("Player");
        m_Player.AddAction("Hide", InputActionType.Button)
            .AddCompositeBinding("ButtonWithOneModifier")
            .With("Modifier", "<Keyboard>/shift")
            .With("Button", "<Keyboard>/e");

        m_UI = new InputActionMap("UI");
        m_UI.AddAction("Escape", InputActionType.Button, "<Keyboard>/escape");
    }

    public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
    {
        var action = m_Player.FindAction(actionNameOrId) ?? m_UI.FindAction(actionNameOrId);
        if (action == null && throwIfNotFound)
        {
            throw new ArgumentException($"No action '{actionNameOrId}' in GameInput", nameof(actionNameOrId));
        }
        return action;
    }

    public void Enable()
    {
        m_Player.Enable();
        m_UI.Enable();
    }

    public void Disable()
    {
        m_Player.Disable();
        m_UI.Disable();
    }

    public void Dispose()
    {
        m_Player.Dispose();
        m_UI.Dispose();
    }

    public IEnumerator<InputAction> GetEnumerator()
    {
        foreach (var action in m_Player)
        {
            yield return action;
        }
        foreach (var action in m_UI)
        {
            yield return action;
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
