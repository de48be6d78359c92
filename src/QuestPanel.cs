/*
 * Drives the daily quest panel: Init loads the last update day, replaces stale quests once per new
 * day and saves the result. Refresh packs the non-null quests into the fixed set of quest fields.
 * QuestComplete shows the reward, logs the event, removes the quest and redraws. Each physics tick
 * counts empty quest slots to place and update the countdown until new quests. A static instance
 * lets other code call RefreshStatic while the panel exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuestPanel : MonoBehaviour
{
    public CaseOpenWindow CaseOpenWindow;
    public QuestCompleteWindow QuestCompleteWindow;
    public QuestField[] QuestFields;
    public SolbetiaUpperIndicator SilverIndicator, GoldIndicator;
    private RectTransform _panelTransform;
    public Sprite GoldIcon, SilverIcon, KillIcon, MissionIcon, OtherIcon;
    public Color CompleteColor;
    public Color NormalColor;
    public Text AvaibleTimer;
    private int _updateDay;
    private Vector3 _avaibleTextStartPosition;
    private int _lastNullQuests;
    /// <summary>
    /// Set in Init and cleared in OnDestroy, so static callers and FixedUpdate do nothing before
    /// Init or after destruction.
    /// </summary>
    private static QuestPanel _instantiate;
    public void Init()
    {
        _instantiate = this;
        // Must load before QuestsUpdate; -1 makes the first run replace quests.
        _updateDay = SPlayerPrefs.GetInt("QuestUpdateDay", -1);
        for (int i = 0; i < QuestFields.Length; i++)
        {
            QuestFields[i].Init(this);
        }
        QuestsUpdate();
        _avaibleTextStartPosition = AvaibleTimer.transform.localPosition;
        _panelTransform = GetComponent<RectTransform>();
        // Zero hides the timer until FixedUpdate finds an empty slot, then UpdateAvaibleText
        // places it.
        _lastNullQuests = 0;
        AvaibleTimer.gameObject.SetActive(false);
    }
    private void QuestsUpdate()
    {
        // Runs at most once per played day, because the day is stored after replacement.
        if (_updateDay < SynchronizedTime.DaysPlayed)
        {
            for (int i = 0; i < QuestList.Quests.Count; i++)
            {
                if (QuestList.Quests[i] != null)
                {
                    // Completed quests stay so their reward can still be claimed, and quests
                    // updated within the last day are also kept; null slots fall through and are
                    // refilled.
                    if (QuestList.Quests[i].Complete) continue;
                    if ((SynchronizedTime.Time - QuestList.Quests[i].UpdateTime).TotalDays <= 1)
                        continue;
                }
                QuestList.Quests[i] = QuestList.GenerateQuest();
            }
            _updateDay = SynchronizedTime.DaysPlayed;
            QuestList.Save();

            SPlayerPrefs.SetInt("QuestUpdateDay", _updateDay);
        }
    }
    public void Show()
    {
        Refresh();
        gameObject.SetActive(true);
    }
    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void QuestComplete(Quest quest)
    {
        // A null money reward means the quest pays a case instead.
        if (quest.RewardMoney == null)
            QuestCompleteWindow.ShowCase(QuestList.QuestDescription(quest), quest.RewardChest);
        else
            QuestCompleteWindow.ShowMoney(QuestList.QuestDescription(quest), quest.RewardMoney);
        SendAmplitude(quest);
        // Removed before Refresh so the redraw no longer shows the finished quest.
        QuestList.RemoveQuest(quest);
        QuestList.Save();
        Refresh();
        PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.QuestComplete, 1);
    }
    public void Refresh()
    {
        int i = 0;
        // Non-null quests fill the fields in order with no gaps, so the field count must cover
        // every non-null quest.
        for (int j = 0; j < QuestList.Quests.Count; j++)
        {
            if (QuestList.Quests[j] != null)
                QuestFields[i++].Show(QuestList.Quests[j]);
        }
        while (i < QuestFields.Length)
            QuestFields[i++].gameObject.SetActive(false);
    }
    void FixedUpdate()
    {
        if (_instantiate == null) return;
        int nullSlots = 0;
        for (int i = 0; i < QuestList.Quests.Count; i++)
        {
            if (QuestList.Quests[i] == null)
                nullSlots++;
        }
        if (_lastNullQuests != nullSlots)
        {
            _lastNullQuests = nullSlots;
            UpdateAvaibleText();
        }
        if (_lastNullQuests != 0)
        {
            // The countdown runs only while the stored update day is the current day; otherwise
            // the timer is hidden.
            if (SynchronizedTime.DaysPlayed != _updateDay)
                AvaibleTimer.gameObject.SetActive(false);
            else
            {
                var time = SynchronizedTime.TimeToDayUpdate;
                AvaibleTimer.text = string.Format("{0}   {1}:{2}:{3}",
                    Localizator.s("NewQuestsAvaibleIn"), time.Hours.ToString("00"), time.Minutes.ToString("00"), time.Seconds.ToString("00"));
            }
        }
    }

    private void UpdateAvaibleText()
    {
        Vector3 localPos = _avaibleTextStartPosition;
        // Example: with a panel height of 600, one empty slot moves the timer down 200 and two
        // empty slots move it down 100. Three or more empty slots keep the start position.
        switch (_lastNullQuests)
        {
            case 0:
                AvaibleTimer.gameObject.SetActive(false);
                return;
            case 1:
                localPos.y = localPos.y - _panelTransform.sizeDelta.y / 3;
                break;
            case 2:
                localPos.y = localPos.y - _panelTransform.sizeDelta.y / 6;
                break;
        }
        AvaibleTimer.transform.localPosition = localPos;
        AvaibleTimer.gameObject.SetActive(true);
    }

    public static void RefreshStatic()
    {
        if (_instantiate == null)
            return;
        _instantiate.Refresh();
        // The new-quest icon is shown only while some quest is complete.
        RightButtonPanel.ShowNewQuestIcon(QuestList.HaveCompleteQuest());
    }
    private void OnDestroy()
    {
        _instantiate = null;
    }

    private void SendAmplitude(Quest quest)
    {
        var amplitude = Amplitude.Instance;
        var eventName = "Quest complete";
        var eventProperties = new Dictionary<string, object>();
        // The key is the quest type's name, and the value is formatted with no decimal places.
        eventProperties.Add(quest.Type.ToString(), quest.Value.ToString("F0"));
        eventProperties.Add("Player Level", StaticData.PlayerLevel.Value);
        amplitude.logEvent(eventName, eventProperties);
    }
}
