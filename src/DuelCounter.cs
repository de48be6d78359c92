/*
 * Runs the clock and kill score for a timed duel round, and decides the result when time runs out.
 * Init must come first: it logs a start event, arms a delayed flag write, sets the clock and
 * zeroes both scores. FixedUpdate then counts down by the physics step and redraws the clock. Once
 * the clock is below zero while GameController.isGame holds, it compares the two kill counts to
 * report a loss, win or draw.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DuelCounter : MonoBehaviour
{
    public Text TimerMin;
    public Text TimerDots;
    public Text TimerSec;
    public Text LeftTeam;
    public Text RightTeam;

    private float _timer;
    private int _leftTeamKills;
    private int _rightTeamKills;

    /// <summary>
    /// Setting either kill property also rewrites its label, so scores should change through the
    /// properties rather than the fields.
    /// </summary>
    public int LeftTeamKills
    {
        get { return _leftTeamKills; }
        set 
        { 
            _leftTeamKills = value;
            LeftTeam.text = _leftTeamKills.ToString();
        }
    }

    public int RightTeamKills
    {
        get { return _rightTeamKills; }
        set 
        { 
            _rightTeamKills = value;
            RightTeam.text = _rightTeamKills.ToString();
        }
    }

    /// <summary>
    /// Cycles from 0 up to 1 second; the separator shows a colon for the first half of each cycle
    /// and a space for the second.
    /// </summary>
    private float _dotsTimer;

    public void Init(float roundDuration)
    {
        StaticData.CheckDuelGames();
        Amplitude.Instance.logEvent("Duel Start", new System.Collections.Generic.Dictionary<string, object>() { { "Duel", "Duel_" + (int)MissionData.Missions[StaticData.CurrentMission].Value } });
        // Killing any pending call first means re-running Init restarts the 10-second wait instead
        // of stacking two writes.
        if (_startTween != null)
            _startTween.Kill();

        _startTween = DOVirtual.DelayedCall(10, () =>
        {
            PlayerPrefs.SetInt("Duel_" + (int)MissionData.Missions[StaticData.CurrentMission].Value + "_started", 1);
        });

        _timer = roundDuration;
        _dotsTimer = 0;
        if (_timer >= 0)
        {
            // Example: 125.7 seconds shows "2" and "05"; a negative duration leaves the labels as
            // they were.
            TimerMin.text = ((int)(_timer / 60.0f)).ToString("#0");
            TimerDots.text = _dotsTimer < 0.5f ? ":" : " ";
            TimerSec.text = ((int)(_timer % 60.0f)).ToString("00");
        }

        LeftTeamKills = 0;
        RightTeamKills = 0;
    }

    void FixedUpdate()
    {
        _timer -= Time.fixedDeltaTime;
        _dotsTimer += Time.fixedDeltaTime;
        if (_dotsTimer >= 1.0f)
        {
            _dotsTimer = 0;
        }

        if (_timer >= 0)
        {
            TimerMin.text = ((int)(_timer / 60.0f)).ToString("#0");
            TimerDots.text = _dotsTimer < 0.5f ? ":" : " ";
            TimerSec.text = ((int)(_timer % 60.0f)).ToString("00");
        }

        if (_timer < 0 && GameController.isGame)
        {
            // Right-team kills are logged as Kills and left-team kills as Deaths. The same sides
            // decide the result: more left kills is a loss, more right kills is a win that also
            // raises a stored win count, and equal counts are a draw.
            Amplitude.Instance.logEvent("Duel End Result", new System.Collections.Generic.Dictionary<string, object>() { { "Kills", _rightTeamKills }, { "Deaths", _leftTeamKills } });
            if (_leftTeamKills > _rightTeamKills)
            {
                Amplitude.Instance.logEvent("Duel End", new System.Collections.Generic.Dictionary<string, object>() { { "Duel_" + (int)MissionData.Missions[StaticData.CurrentMission].Value, "Lose" } });
                GameController.instance.GameDuelLose();
            }
            else if (_rightTeamKills > _leftTeamKills)
            {
                Amplitude.Instance.logEvent("Duel End", new System.Collections.Generic.Dictionary<string, object>() { { "Duel_" + (int)MissionData.Missions[StaticData.CurrentMission].Value, "Won" } });
                GameController.instance.GameDuelWon();

                SPlayerPrefs.SetInt("Duel_" + (int)MissionData.Missions[StaticData.CurrentMission].Value + "_won", SPlayerPrefs.GetInt("Duel_" + (int)MissionData.Missions[StaticData.CurrentMission].Value + "_won", 0) + 1);
            }
            else
            {
                Amplitude.Instance.logEvent("Duel End", new System.Collections.Generic.Dictionary<string, object>() { { "Duel_" + (int)MissionData.Missions[StaticData.CurrentMission].Value, "Draw" } });
                GameController.instance.GameDuelDraw();
            }
            StaticData.CheckDuelGames();
        }
    }

    private Tween _startTween;

    /// <summary>
    /// Killing the tween keeps the delayed flag write from running after this object is gone.
    /// </summary>
    private void OnDestroy()
    {
        if (_startTween != null)
            _startTween.Kill();
    }
}
