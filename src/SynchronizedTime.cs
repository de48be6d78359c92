/*
 * Keeps a game clock that does not follow the device's wall clock. The clock starts from the saved
 * time, or from UtcNow on first run, and moves forward by the change in a millisecond counter from
 * Timer.Instance. A server time read once per run can push it forward but never back. State is
 * saved every three seconds, on pause or lost focus, and on quit. The class also counts played
 * days by stepping a saved day boundary forward one day at a time. Init must be called before
 * Time, DaysPlayed or TimeToDayUpdate, since they use the single instance without a null check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SynchronizedTime : MonoBehaviour 
{
    static SynchronizedTime _instantinate;

    DateTime _currentTime;
    /// <summary>
    /// Counter reading at which _currentTime was last advanced; elapsed time is the difference
    /// between readings, treated as milliseconds.
    /// </summary>
    long _lastTimerTime;
    Coroutine _serverSynchroCoroutine;
    int _playedDays;
    DateTime _nextDayUpdate;

    public bool Synchronized { get; private set; }

    static public void Init()
    {
        if (_instantinate != null)
            return;

        // The instance is assigned before Load runs, because Load reads Time, which goes through
        // _instantinate.
        _instantinate = new GameObject("SynchronizedTime").AddComponent<SynchronizedTime>();
        _instantinate.Load();
    }

    void Load()
    {
        DontDestroyOnLoad(this);
        Synchronized = false;
        if (SPlayerPrefs.HasKey("LastSynchroTime"))
        {
            _currentTime = StaticData.LoadPrefData<DateTime>("LastSynchroTime");
            _lastTimerTime = StaticData.LoadPrefData<long>("LastTimerTime");
            long newTime = Dordevel.Timer.Instance.GetCurrentTime();
            // Saved counter 1000 and current reading 61000 add 60 seconds. A lower reading adds
            // nothing and keeps the saved counter, and the next UpdateTime resets the baseline to
            // the lower reading.
            if (newTime > _lastTimerTime)
            {
                _currentTime = _currentTime.AddMilliseconds(newTime - _lastTimerTime);
                _lastTimerTime = newTime;
            }
        }
        else
        {
            _currentTime = DateTime.UtcNow;
            _lastTimerTime = Dordevel.Timer.Instance.GetCurrentTime();
        }
        _playedDays = SPlayerPrefs.GetInt("PlayedDays", 0);
        if (SPlayerPrefs.HasKey("LastDayUpdate"))
            _nextDayUpdate = StaticData.LoadPrefData<DateTime>("LastDayUpdate");
        else
        {
            // First run: the first day boundary falls 24 hours after the current game time.
            _nextDayUpdate = Time.AddDays(1);
        }
        _serverSynchroCoroutine = StartCoroutine("SynchronizeCoroutine");
        StartCoroutine("SaveCoroutine");
    }

    static public void Save()
    {
        if (_instantinate == null)
            return;

        StaticData.SavePrefData<DateTime>("LastSynchroTime", Time);
        StaticData.SavePrefData<long>("LastTimerTime", _instantinate._lastTimerTime);
        SPlayerPrefs.SetInt("PlayedDays", _instantinate._playedDays);
        StaticData.SavePrefData<DateTime>("LastDayUpdate", _instantinate._nextDayUpdate);
    }

    static public DateTime Time
    {
        get
        {
            _instantinate.UpdateTime();
            return _instantinate._currentTime;
        }
    }

    void UpdateTime()
    {
        long newTime = Dordevel.Timer.Instance.GetCurrentTime();
        // A counter that went backwards becomes the new baseline, so the delta is zero and the
        // clock never moves back.
        if (newTime < _lastTimerTime)
            _lastTimerTime = newTime;
        _currentTime = _currentTime.AddMilliseconds(newTime - _instantinate._lastTimerTime);
        _lastTimerTime = newTime;
    }

    static public void TimeForward(float seconds)
    {
    }

    /// <summary>
    /// Polls every five seconds until a positive integer arrives, then reads it as Unix seconds in
    /// UTC. The server time is adopted only if it is later than the game clock. Any positive reply
    /// ends the loop, even when Synchronized stays false, so the next focus or resume event starts
    /// a new attempt.
    /// </summary>
    IEnumerator SynchronizeCoroutine()
    {
        WaitForSeconds tryDelay = new WaitForSeconds(5);
        while (!Synchronized)
        {
            WWW request = new WWW(Constants.TIME_SERVER_ADRESS);
            yield return request;
            long serverTime = 0;
            long.TryParse(request.text, out serverTime);
            if (serverTime > 0)
            {
                DateTime serverDT = new DateTime(1970, 1, 1).AddSeconds(serverTime);
                if (serverDT > Time) //если локальная борда раньше серверной
                {
                    _currentTime = serverDT;
                    _lastTimerTime = Dordevel.Timer.Instance.GetCurrentTime();
                    Synchronized = true;
                }
                break;
            }
            yield return tryDelay;
        }
        _serverSynchroCoroutine = null;
    }

    IEnumerator SaveCoroutine()
    {
        WaitForSeconds saveDelay = new WaitForSeconds(3f);
        while (true)
        {
            yield return saveDelay;
            Save();
        }
    }

    private void OnApplicationQuit()
    {
        Save();
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
        {
            if (_serverSynchroCoroutine == null)
                _serverSynchroCoroutine = StartCoroutine("SynchronizeCoroutine");
        }
        else
            Save();
    }

	private void OnApplicationPause(bool pauseStatus)
	{
        if (!pauseStatus)
        {
            if (_serverSynchroCoroutine == null)
                _serverSynchroCoroutine = StartCoroutine("SynchronizeCoroutine");
        }
        else
            Save();
	}

    static public int DaysPlayed
    {
        get
        {
            RefreshDays();
            return _instantinate._playedDays;
        }
    }
    /// <summary>
    /// Adds one day for each missed boundary; three days away adds three, because the boundary
    /// moves by exactly one day each pass.
    /// </summary>
    static void RefreshDays()
    {
        while (_instantinate._nextDayUpdate < Time)
        {
            ++_instantinate._playedDays;
            _instantinate._nextDayUpdate = _instantinate._nextDayUpdate.AddDays(1);
        }
    }
    /// <summary>
    /// Refreshes first so the result is never negative; it is the time left until the next
    /// boundary.
    /// </summary>
    static public TimeSpan TimeToDayUpdate
    {
        get
        {
            RefreshDays();
            return _instantinate._nextDayUpdate - Time;
        }
    }
}
