/*
 * Uses the latest view that ran Load as a shared coroutine host, so plain classes can delay a
 * callback by some seconds. Load must run before SimpleCoroutine is called.
 */
using UnityEngine;
using System.Collections;

public class GameSingletonView : thelab.mvc.View<MagiTech>
{
    public static GameSingletonView _instance;
    public void Load()
    {
        _instance = this;
    }

    public static IEnumerator PerformCoroutine(System.Action callback, float time)
    {
        yield return new WaitForSeconds(time);
        callback();
    }

    public static void SimpleCoroutine(System.Action callback, float time)
    {
        _instance.StartCoroutine(PerformCoroutine(callback, time));
    }
}
