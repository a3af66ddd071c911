/*
 * Runs delayed callbacks and coroutines for code that has no MonoBehaviour. On first access,
 * Instance creates a host GameObject that survives scene loads, and every coroutine runs on that
 * host.
 */
using System;
using System.Collections;
using UnityEngine;

public class CoroutineHelper : MonoBehaviour
{
    private static CoroutineHelper _instance;

    public static CoroutineHelper Instance
    {
        get
        {
            // Unity's == treats a destroyed host as null, so a new one is created then.
            if (_instance == null)
            {
                GameObject go = new GameObject("CoroutineHelper");
                _instance = go.AddComponent<CoroutineHelper>();
                DontDestroyOnLoad(go);
            }

            return _instance;
        }
    }

    public void PlayCoroutine(Action coroutine, float time)
    {
        StartCoroutine(ExecuteAfterTime(coroutine, time));
    }
    
    public void PlayCoroutineRealTime(Action coroutine, float time = 0f)
    {
        StartCoroutine(ExecuteAfterTimeRealTime(coroutine, time));
    }

    public static IEnumerator ExecuteAfterTime(Action func, float time)
    {
        // Scaled time: while Time.timeScale is 0, the callback waits.
        yield return new WaitForSeconds(time); // 等待指定时间

        func?.Invoke(); // 执行要执行的函数
    }
    
    public static IEnumerator ExecuteAfterTimeRealTime(Action func, float time)
    {
        // Realtime waiting ignores Time.timeScale, so the callback still fires while the game is
        // paused.
        yield return new WaitForSecondsRealtime(time); // 等待指定的真实时间

        func?.Invoke(); // 执行要执行的函数
    }
    
    public Coroutine StartManagedCoroutine(IEnumerator routine)
    {
        // A null routine returns null without starting anything.
        if (routine == null)
        {
            return null;
        }

        return StartCoroutine(routine);
    }

    public void StopManagedCoroutine(Coroutine routine)
    {
        if (routine != null)
        {
            StopCoroutine(routine);
        }
    }
}
