/*
 * Declares an empty GComponent subclass with no added behaviour.
 */
using cfg.Fighter;
using FairyGUI;
using UnityEngine;

public class MapView : GComponent
{
    public MapView()
    {
    }
}
