/*
 * Drives one chest slot in the case panel, in one of three modes: a stored Simple chest with its
 * own timer, a Free chest on a 4-hour cooldown, or a Battle chest needing medals and a 1-day
 * cooldown. Init must supply the panel first, because every time check uses its CurrentTime and
 * its windows. Show stores the chest, ready time and storage index, then Refresh recomputes timer,
 * price and open label. Open and isReady apply the same readiness rules as Refresh. Open either
 * starts CaseOpenWindow and records the next ready time, or sends the player to an info or boost
 * window.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CaseSlot : MonoBehaviour
{
    public CaseSlotType SlotType;
    public Text Name;
    public Image Icon;
    public Text Timer;
    public Text TimerHead;
    public Text MedalCount;
    public Text OpenText;
    public Text OpenPrice;

    /// <summary>
    /// Set only by Init; Refresh, Open and isReady dereference it.
    /// </summary>
    private CasePanel _casePanel;

    private Chest _chest;
    private DateTime _readyTime;   
    /// <summary>
    /// Index into StaticData.CurrentChests and CurrentChestsReadyTime; only Simple slots use it.
    /// </summary>
    private int _simpleChestID;

    public enum CaseSlotType
    {
        Simple,
        Free,
        Battle,
    }

    public void Init(CasePanel casePanel)
    {
        _casePanel = casePanel;
    }

    public void Show(Chest chest, DateTime readyTime, int simpleChestID = 0)
    {
        _chest = chest;
        _readyTime = readyTime;
        _simpleChestID = simpleChestID;

        switch (SlotType)
        {
            case CaseSlotType.Simple:
                Name.gameObject.SetActive(false);
                // Empty Simple slot. Refresh returns early on a null chest, so the hidden timer
                // and price stay hidden.
                if (_chest == null)
                {
                    Icon.gameObject.SetActive(false);
                    Timer.gameObject.SetActive(false);
                    OpenPrice.gameObject.SetActive(false);
                    OpenText.text = Localizator.s("empty").ToUpper();
                }
                else
                {
                    Name.text = Localizator.s(_chest.Name);
                    Icon.sprite = _chest.Icon;
                    Icon.gameObject.SetActive(true);
                }
                break;
            case CaseSlotType.Free:
                Name.text = Localizator.s("FreeCase");
                break;
            case CaseSlotType.Battle:
                Name.text = Localizator.s("BattleCase");
                break;
        }

        Refresh();
    }

    public void Refresh()
    {
        if (_chest == null) return;

        switch (SlotType)
        {
            case CaseSlotType.Free:
                // && binds before ||: the slot is locked while the tutorial is active below step
                // 6, or while the cooldown runs. The timer is hidden only in the tutorial case.
                if (SolbetiaTutorial.isActive && SolbetiaTutorial.instantiate.Step < 6 || _readyTime > _casePanel.CurrentTime)
                {
                    if (SolbetiaTutorial.isActive && SolbetiaTutorial.instantiate.Step < 6)
                    {
                        Timer.gameObject.SetActive(false);
                        TimerHead.gameObject.SetActive(false);
                    }
                    else
                    {
                        Timer.text = TimeSpanToString(_readyTime - _casePanel.CurrentTime);
                        Timer.gameObject.SetActive(true);
                        TimerHead.gameObject.SetActive(true);
                    }
                    OpenText.gameObject.SetActive(false);
                    Icon.sprite = _casePanel.HidenCaseSprite;
                }
                else
                {
                    Timer.gameObject.SetActive(false);
                    TimerHead.gameObject.SetActive(false);
                    OpenText.gameObject.SetActive(true);
                    OpenText.text = Localizator.s("Open").ToUpper();
                    Icon.sprite = _chest.Icon;
                }
                break;
            case CaseSlotType.Battle:
                if (_readyTime > _casePanel.CurrentTime)
                {
                    Timer.text = TimeSpanToString(_readyTime - _casePanel.CurrentTime);
                    Timer.gameObject.SetActive(true);
                }
                else
                {
                    Timer.gameObject.SetActive(false);
                }
                int medalCount = (int)PlayerInfo.Get(PlayerInfo.Param.MissionCompleteMedal);
                if (medalCount >= Constants.BATTLE_CASE_MEDALS && _readyTime <= _casePanel.CurrentTime)
                {
                    MedalCount.gameObject.SetActive(false);
                    TimerHead.gameObject.SetActive(false);
                    OpenText.gameObject.SetActive(true);
                    OpenText.text = Localizator.s("Open").ToUpper();
                    Icon.sprite = _chest.Icon;
                }
                else
                {
                    // Shows progress capped at the requirement. If 10 medals are needed and 13 are
                    // held while the cooldown runs, it reads "10/10".
                    MedalCount.text = (medalCount < Constants.BATTLE_CASE_MEDALS ? medalCount : Constants.BATTLE_CASE_MEDALS) + "/" + Constants.BATTLE_CASE_MEDALS;
                    MedalCount.gameObject.SetActive(true);
                    TimerHead.gameObject.SetActive(true);
                    OpenText.gameObject.SetActive(false);
                    Icon.sprite = _casePanel.HidenCaseSprite;
                }
                break;
            case CaseSlotType.Simple:
                if (_readyTime > _casePanel.CurrentTime)
                {       
                    Timer.text = TimeSpanToString(_readyTime - _casePanel.CurrentTime);
                    Timer.gameObject.SetActive(true);
                    // Remaining seconds times 0.0016667, rounded up. 90 s gives 0.15, so int 0 is
                    // raised to 1. 3600 s gives about 6.00012, so 6 is raised to 7.
                    int price = (int)((_readyTime - _casePanel.CurrentTime).TotalSeconds * 0.0016667f);
                    if (price < (_readyTime - _casePanel.CurrentTime).TotalSeconds * 0.0016667f)
                    {
                        price++;
                    }
                    OpenPrice.text = price.ToString();
                    OpenPrice.gameObject.SetActive(true);
                    OpenText.text = Localizator.s("OpenNow").ToUpper();
                }
                else
                {
                    Timer.gameObject.SetActive(false);
                    OpenPrice.gameObject.SetActive(false);
                    OpenText.text = Localizator.s("Open").ToUpper();
                }
                break;
        }
    }

    public void Open()
    {
        // Nothing opens without a chest or while an opening is already on screen.
        if (_chest == null || _casePanel.CaseOpenWindow.isActiveAndEnabled) return;

        switch (SlotType)
        {
            case CaseSlotType.Free:
                if (SolbetiaTutorial.isActive && SolbetiaTutorial.instantiate.Step < 6 || _readyTime > _casePanel.CurrentTime)
                {
                    InfoWindow.ShowFreeChestStatic();
                    return;
                }
                _casePanel.CaseOpenWindow.Show(_chest);
                // The next free chest is due 4 hours after the synchronized clock; it is stored in
                // StaticData, and Refresh shows the new countdown.
                _readyTime = SynchronizedTime.Time.AddHours(4);
                StaticData.FreeChestReadyTime = _readyTime;
                Refresh();
                break;
            case CaseSlotType.Battle:
                if (!PlayerInfo.Check(PlayerInfo.Param.MissionCompleteMedal, Constants.BATTLE_CASE_MEDALS) || _readyTime > _casePanel.CurrentTime)
                {
                    InfoWindow.ShowBattleChestStatic();
                    return;
                }
                _casePanel.CaseOpenWindow.Show(_chest);
                // Medals are spent right after the window starts, and the cooldown is set to one
                // day.
                PlayerInfo.Add(PlayerInfo.Param.MissionCompleteMedal, -Constants.BATTLE_CASE_MEDALS);
                _readyTime = SynchronizedTime.Time.AddDays(1);
                StaticData.BattleChestReadyTime = _readyTime;
                Refresh();
                break;
            case CaseSlotType.Simple:
                if (_readyTime > _casePanel.CurrentTime)
                {
                    // Before the timer ends, the boost window gets this slot and its index so it
                    // can shorten the wait through BoostTime.
                    _casePanel.CaseBoostWindow.Show(this, _simpleChestID);
                    return;
                }
                _casePanel.CaseOpenWindow.Show(_chest);
                // -1 marks the stored slot empty; Show(null) then resets the visuals to the empty
                // state.
                StaticData.CurrentChests[_simpleChestID] = -1;
                _chest = null;
                Show(null, _readyTime, 0);
                break;
        }
    }

    public void BoostTime(double time)
    {
        // Shifts both the stored and cached ready time by the given seconds and saves. The label
        // updates on the next Refresh.
        StaticData.CurrentChestsReadyTime[_simpleChestID] = StaticData.CurrentChestsReadyTime[_simpleChestID].AddSeconds(time);
        _readyTime = StaticData.CurrentChestsReadyTime[_simpleChestID];

        StaticData.Save();
    }

    /// <summary>
    /// Under a minute gives "Nsec". Otherwise hours appear only when TotalHours exceeds 1, and
    /// minutes only when above 0: 1 h 30 m gives "1h 30m", and 2 h 0 m gives "2h ".
    /// </summary>
    private string TimeSpanToString(TimeSpan time)
    {
        if (time.TotalMinutes < 1)
        {
            return time.Seconds + "sec";
        }
        string result = string.Empty;
        if (time.TotalHours > 1)
        {
            result += "" + (int)time.TotalHours + "h ";
        }
        if (time.Minutes > 0)
        {
            result += "" + time.Minutes + "m";
        }
        return result;
    }

    /// <summary>
    /// Same conditions Open checks, returning false for an empty slot and true only when that slot
    /// type could be opened now.
    /// </summary>
    public bool isReady()
    {
        if (_chest == null) return false;

        switch (SlotType)
        {
            case CaseSlotType.Free:
                if (SolbetiaTutorial.isActive && SolbetiaTutorial.instantiate.Step < 6 || _readyTime > _casePanel.CurrentTime)
                {
                    return false;
                }
                break;
            case CaseSlotType.Battle:
                if (!PlayerInfo.Check(PlayerInfo.Param.MissionCompleteMedal, Constants.BATTLE_CASE_MEDALS) || _readyTime > _casePanel.CurrentTime)
                {
                    return false;
                }
                break;
            case CaseSlotType.Simple:
                if (_readyTime > _casePanel.CurrentTime)
                {
                    return false;
                }
                break;
        }
        return true;
    }
}
