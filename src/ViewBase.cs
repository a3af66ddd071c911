/*
 * Base for center views. GetTab returns null and Update does nothing unless a subclass overrides
 * them.
 */
using FairyGUI;
using UnityEngine;

public class ViewBase : Window
{
    protected GComponent _menu;

    public virtual TabBase GetTab(TabType type)
    {
        return null;
    }

    public virtual void Update(float deltaTime)
    {
    }
}
