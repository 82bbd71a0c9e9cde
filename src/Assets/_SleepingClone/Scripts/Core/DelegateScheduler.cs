using System;
using System.Collections;
using UnityEngine;

public class DelegateScheduler : Singleton<DelegateScheduler>
{
    // Runs the action once, after the given game time (paused with Time.timeScale).
    public void Schedule(Action action, float delay)
    {
        StartCoroutine(runAfter(action, delay));
    }

    private IEnumerator runAfter(Action action, float delay)
    {
        yield return new WaitForSeconds(delay);
        action();
    }
}
