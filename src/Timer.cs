/*
 * Runs delayed callbacks on a pool of hidden Timer objects that survive scene loads. StartTimer
 * reuses the first idle timer or makes a new one, then starts a coroutine that waits and calls
 * back.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System;

public class Timer : MonoBehaviour
{
    /// <summary>
    /// The root of all timer objects; later timers are parented under it so they survive scene
    /// loads with it.
    /// </summary>
    static Timer _firstTimer;
    static List<Timer> _coroutineObjects = new List<Timer>();

    System.Action _onTimerEnd;

    WaitForSeconds _interval;

    /// <summary>
    /// True once a timer's callback has run; new timers start false and are busy from Play on.
    /// </summary>
    bool _free;

    public static void StartTimer(float seconds, Action onTimerEnd)
    {
        Timer timer = _coroutineObjects.FirstOrDefault(x => x._free);

        if (timer == null)
        {
            timer = new GameObject("Timer").AddComponent<Timer>();
            DontDestroyOnLoad(timer);
            _coroutineObjects.Add(timer);

            if (_firstTimer == null)
                _firstTimer = timer;
            else
                timer.transform.parent = _firstTimer.transform;

        }

        timer.Play(seconds, onTimerEnd);
    }

    void Play(float seconds, Action onTimerEnd)
    {
        _onTimerEnd = onTimerEnd;
        _free = false;
        // WaitForSeconds uses scaled time, so a paused game (timeScale 0) delays the callback.
        _interval = new WaitForSeconds(seconds);
        StartCoroutine("TimerCoroutine");
    }

    IEnumerator TimerCoroutine()
    {
        yield return _interval;

        // The callback runs before _free is set, so a StartTimer call from inside it gets a
        // different timer instead of this one.
        if (_onTimerEnd != null)
            _onTimerEnd();

        _free = true;
    }
}
