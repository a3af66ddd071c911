/*
 * Tabs are FairyGUI windows, not MonoBehaviours, so coroutine start and stop are routed through
 * the shared CoroutineHelper instance.
 */
using System.Collections;
using FairyGUI;
using UnityEngine;

public class TabBase : Window
{
    protected GComponent _menu;

    protected Coroutine StartCoroutine(IEnumerator routine)
    {
        return CoroutineHelper.Instance.StartCoroutine(routine);
    }

    protected void StopCoroutine(Coroutine coroutine)
    {
        CoroutineHelper.Instance.StopCoroutine(coroutine);
    }
}
