/*
 * Base class for tutorials: a PlayerPrefs key named TutorialName decides if the tutorial runs, a
 * step counter drives the subclass's Action, and each new highest step is logged once to
 * analytics.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class TutorialController : MonoBehaviour 
{
    public string TutorialName;
    public bool Active;

    protected int _step;

    protected int _analiticStep = -1;

    virtual public void Init()
    {
        // A missing or zero key means the tutorial has not been completed; any other value turns
        // this object off.
        Active = PlayerPrefs.GetInt(TutorialName, 0) == 0;
        if (!Active)
        {
            gameObject.SetActive(false);
            return;
        }
    }

    virtual public void StartTutorial ()
    {
        Step = 0;
    }

    /// <summary>
    /// Setting Step always calls Action, even when the value is unchanged, so it can be used to
    /// rerun the current step.
    /// </summary>
    public int Step
    {
        get { return _step; }
        set
        {
            _step = value;
            Action();
        }
    }

    public void NextStep()
    {
        _step++;
        Action();
    }

    /// <summary>
    /// Logs only steps above the highest one logged so far; e.g. the steps 0, 1, 1, 0, 2 log 0, 1
    /// and 2. Starting at -1 makes step 0 count.
    /// </summary>
    public void SendAnalitic()
    {
        if (_step > _analiticStep)
        {
            _analiticStep = _step;
            Amplitude.Instance.logEvent(TutorialName, new Dictionary<string, object> { { "Step", _analiticStep } });
        }
    }

    
    abstract public void Action();
}
