/*
 * Drives a fight HUD panel that switches between a readout of the player's auto-aim target (its
 * name and a health bar) and a queue of short messages about destroyed targets and completed
 * objectives. Init must run before anything else, because it creates the queue, hides both canvas
 * groups and initialises every floating reward popup. ShowDestroyed and ShowTarget add messages to
 * the queue, but they start ShowNext only when no message is already showing. After that, ShowNext
 * calls itself again through each sequence's OnComplete until the queue is empty. While messages
 * are showing, _targetActive is false, so FixedUpdate stops tracking the target. One _showSequence
 * field is shared by both modes, so starting any fade kills the one that was running.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TargetMessageController : MonoBehaviour 
{
    #region  memeber vars
    public CanvasGroup
        Message,
        Target;

    public Color
        TargetColor,
        SecondaryColor,
        FriendlyColor;

    public Text
        MessageHead,
        MessageBody,
        TargetName;

    public GameObject
        Money,
        Premium,
        Exp;

    public Text
        MoneyCount,
        PremiumCount,
        ExpCount;

    public List<TargetMessageReward>
        TargetMessageRewards;

    public Image 
        Health,
        HealthFill;

    private WorldMissionController 
        _worldMissionController;

    private AutoTargetController 
        _autoTargetController;

    /// <summary>
    /// _messageActive is true while ShowNext is working through the queue, and _targetActive is
    /// false during that same time so that FixedUpdate leaves the target panel alone.
    /// </summary>
    private bool 
        _messageActive,
        _targetActive;

    /// <summary>
    /// Only one fade runs at a time, because every place that builds a new sequence first kills the
    /// one stored here.
    /// </summary>
    private Sequence 
        _showSequence;

    /// <summary>
    /// Works as a first-in, first-out queue: ShowNext always displays entry 0 and then removes it.
    /// </summary>
    private List<MessageInfo> 
        _messageList;

    /// <summary>
    /// _currentTarget is the target now on screen, and _autoAimTarget is the latest one read from
    /// the auto-target controller; FixedUpdate compares the two to notice a change.
    /// </summary>
    private MapActiveObject 
        _currentTarget,
        _autoAimTarget;

    /// <summary>
    /// Each destruction takes the next popup from this iterator over TargetMessageRewards.
    /// </summary>
    private ListIterator<TargetMessageReward>
        _targetMessageIterator;
    #endregion

    /// <summary>
    /// Resets all state, so calling it again also kills any sequence that is still running.
    /// </summary>
    public void Init(WorldMissionController worldMission, AutoTargetController autoTarget)
    {
        _worldMissionController = worldMission;
        _autoTargetController = autoTarget;
        _messageList = new List<MessageInfo>();
        // Target tracking starts straight away, so FixedUpdate can fade the target panel in on the
        // first step that has an auto-aim target.
        _targetActive = true;
        _messageActive = false;
        Message.alpha = 0;
        Target.alpha = 0;
        _currentTarget = null;
        _autoAimTarget = null;
        if (_showSequence != null)
        {
            _showSequence.Kill();
        }
        _targetMessageIterator = new ListIterator<TargetMessageReward>(TargetMessageRewards);
        for (int i = 0; i < TargetMessageRewards.Count; i++)
        {
            // All popups are given the same FightUi from WorldController, and they use it to turn
            // world positions into screen positions.
            TargetMessageRewards[i].Init(WorldController.FightUi);
        }
    }

    public void ShowDestroyed(DestroybleObject destroybleObject)
    {
        // Objects without a MapActiveObject component are ignored without any error.
        MapActiveObject mapActiveObject = destroybleObject.GetComponent<MapActiveObject>();
        if (mapActiveObject == null)
        {
            return;
        }
        ShowDestroyed(mapActiveObject);
    }

    public void ShowDestroyed(MapActiveObject mapActiveObject)
    {
        // The player's own machine never gets a popup or a message.
        if (WorldController.PlayerMachine == mapActiveObject)
        {
            return;
        }
        // Every non-player object gets a floating "Destroyed" popup with its reward at its centre,
        // but only targets also get a HUD message in the queue.
        _targetMessageIterator.next.Show(Localizator.s("Destroyed"), mapActiveObject.Reward, mapActiveObject.center);
        if (mapActiveObject.isTarget)
        {
            _messageList.Add(new MessageInfo
            {
                Type = MessageInfo.MessageType.Destroyed,
                Object = mapActiveObject
            });
            // If a message is already showing, the new one waits, and the running sequence's
            // OnComplete will pick it up later.
            if (_messageActive == false)
            {
                ShowNext();
            }
        }
    }

    public void ShowTarget(WorldMissionController.MissionTarget missionTarget)
    {
        // Objective messages are always added to the queue, whatever kind of target the mission
        // has.
        _messageList.Add(new MessageInfo
        {
            Type = MessageInfo.MessageType.ObjectiveComplete,
            MissionTarget = missionTarget
        });
        if (_messageActive == false)
        {
            ShowNext();
        }
    }

    #region private methods
    private void ShowNext()
    {
        if (_showSequence != null)
        {
            _showSequence.Kill();
        }
        if (_messageList.Count > 0)
        {
            _messageActive = true;
            // Only the first entry is formatted here; any later entries wait for the next ShowNext
            // call.
            switch (_messageList[0].Type)
            {
                case MessageInfo.MessageType.ObjectiveComplete:
                    MessageHead.text = Localizator.s("ObjectiveComplete").ToUpper();
                    // For Save missions, the count is of targets that are still active; for other
                    // missions, it is of inactive ones. For example, a mission with 3 targets, 2
                    // of them inactive, reads "… 2/3".
                    MessageBody.text = Localizator.s(_messageList[0].MissionTarget.Description) + " " + _messageList[0].MissionTarget.Target.Count(x => _messageList[0].MissionTarget.TargetAction == WorldMissionController.MissionTarget.ActionType.Save ? x.isActive : !x.isActive) + "/" + _messageList[0].MissionTarget.Target.Length;
                    MessageBody.gameObject.SetActive(true);
                    // Save missions use the friendly colour, missions among the primary Targets
                    // use the target colour, and all others use the secondary colour.
                    if (_messageList[0].MissionTarget.TargetAction == WorldMissionController.MissionTarget.ActionType.Save)
                    {
                        MessageBody.color = FriendlyColor;
                    }
                    else if (_worldMissionController.Targets.Contains(_messageList[0].MissionTarget))
                    {
                        MessageBody.color = TargetColor;
                    }
                    else
                    {
                        MessageBody.color = SecondaryColor;
                    }
                    SetReward(_messageList[0].MissionTarget.Rewards);
                    break;
                case MessageInfo.MessageType.Destroyed:
                    BuildingPart buildingPart = GetBuildingPart(_messageList[0].Object);
                    // A building part that does not have ForseFaction set is reported as its whole
                    // BaseBuilding, so the name and the mission lookup both use the building.
                    MapActiveObject mapActiveObject = buildingPart != null && !buildingPart.ForseFaction ? buildingPart.BaseBuilding : _messageList[0].Object;
                    if (mapActiveObject.isTarget)
                    {
                        WorldMissionController.MissionTarget mission = null;
                        // Primary targets are searched first and then secondary ones, and the
                        // first mission whose list contains the object is used.
                        for (int i = 0; i < _worldMissionController.Targets.Length; i++)
                        {
                            if (_worldMissionController.Targets[i].Target.Contains(mapActiveObject))
                            {
                                mission = _worldMissionController.Targets[i];
                                break;
                            }
                        }
                        if (mission == null)
                        {
                            for (int i = 0; i < _worldMissionController.SecondaryTargets.Length; i++)
                            {
                                if (_worldMissionController.SecondaryTargets[i].Target.Contains(mapActiveObject))
                                {
                                    mission = _worldMissionController.SecondaryTargets[i];
                                    break;
                                }
                            }
                        }
                        MessageHead.text = Localizator.s(mapActiveObject.Name) + " " + mission.Target.Count(x => mission.TargetAction == WorldMissionController.MissionTarget.ActionType.Save ? x.isActive : !x.isActive) + "/" + mission.Target.Length;
                        MessageHead.gameObject.SetActive(true);
                        // The colour depends on the faction of the destroyed object itself, not on
                        // that of the base building.
                        if (_messageList[0].Object.faction == DestroybleObject.Faction.Friend)
                        {
                            MessageHead.color = FriendlyColor;
                        }
                        else if (_worldMissionController.Targets.Contains(mission))
                        {
                            MessageHead.color = TargetColor;
                        }
                        else
                        {
                            MessageHead.color = SecondaryColor;
                        }
                        // Progress is shown in the headline, so the body is hidden.
                        MessageBody.gameObject.SetActive(false);
                    }
                    else
                    {
                        MessageHead.text = Localizator.s("ObjectDestroyed").ToUpper();
                        MessageBody.gameObject.SetActive(false);
                    }
                    // Destroyed messages hide all reward rows; the reward appears on the floating
                    // popup instead.
                    SetReward(null);
                    break;
            }
            // The entry is removed before the animation starts, so when OnComplete calls ShowNext
            // again it moves on to the next entry.
            _messageList.RemoveAt(0);
            _targetActive = false;
            _showSequence = DOTween.Sequence();
            // The target panel is faded out first only if it is visible, which avoids an extra 0.2
            // s wait.
            if (Target.alpha > 0)
            {
                _showSequence.Append(Target.DOFade(0, 0.2f));
            }
            _showSequence.Append(Message.DOFade(1, 0.2f));
            // Each message takes 0.2 s to fade in, stays for 1.5 s and takes 0.2 s to fade out,
            // which is 1.9 s in total (2.1 s if the target panel had to fade out first).
            _showSequence.AppendInterval(1.5f);
            _showSequence.Append(Message.DOFade(0, 0.2f));
            _showSequence.OnComplete(ShowNext);
            // Setting update to true makes the sequence ignore Time.timeScale, so messages keep
            // playing while the game is slowed or paused.
            _showSequence.SetUpdate(true);
            _showSequence.Play();
        }
        else
        {
            // When the queue is empty, tracking starts again. Clearing _currentTarget makes
            // FixedUpdate see a change if an auto-aim target still exists, so the target panel
            // fades back in.
            _targetActive = true;
            _messageActive = false;
            _currentTarget = null;
        }
    }

    /// <summary>
    /// Looks through the whole list, comparing each entry to the object, and returns the last
    /// match, or null if nothing matches.
    /// </summary>
    private BuildingPart GetBuildingPart(MapActiveObject mapActiveObject)
    {
        BuildingPart buildingPart = null;
        for (int i = 0; i < WorldController.BuildingsPartsList.Count; i++)
        {
            if (WorldController.BuildingsPartsList[i] == mapActiveObject)
            {
                buildingPart = WorldController.BuildingsPartsList[i];
            }
        }
        return buildingPart;
    }

    private void FixedUpdate()
    {
        if (!_targetActive)
        {
            return;
        }
        // Read on every physics step, but only while no message is showing.
        _autoAimTarget = _autoTargetController.PlayerCurrentTarget;
        if (_autoAimTarget != _currentTarget)
        {
            Refreshtarget();
            // When the target is lost, the target panel fades out over 0.2 s.
            if (_currentTarget == null)
            {
                if (_showSequence != null)
                {
                    _showSequence.Kill();
                }
                _showSequence = DOTween.Sequence();
                _showSequence.Append(Target.DOFade(0, 0.2f));
                _showSequence.SetUpdate(true);
                _showSequence.Play();
            }
        }
        if (_currentTarget != null)
        {
            // The health value goes straight into the fill amount, which Image reads as a value
            // from 0 to 1.
            HealthFill.fillAmount = _currentTarget.health;
        }
    }

    private void Refreshtarget()
    {
        _currentTarget = _autoAimTarget;
        if (_currentTarget == null)
        {
            return;
        }
        BuildingPart buildingPart = GetBuildingPart(_currentTarget);
        MapActiveObject targetMapActiveObject = (buildingPart != null && !buildingPart.ForseFaction) ? buildingPart.BaseBuilding : _currentTarget;
        // An object that still has the default name is stored as the current target but is never
        // shown. Because _currentTarget already matches, FixedUpdate will not try again until the
        // target changes.
        if (targetMapActiveObject.Name == "MapActiveObject")
        {
            return;
        }
        TargetName.text = Localizator.s(targetMapActiveObject.Name);
        // The faction is taken from the part that was hit. A non-friendly target starts with the
        // secondary colour and gets the target colour only if its base object is in a primary
        // mission; secondary missions are not checked here.
        if (_currentTarget.faction == DestroybleObject.Faction.Friend)
        {
            TargetName.color = FriendlyColor;
        }
        else
        {
            TargetName.color = SecondaryColor;
            for (int i = 0; i < _worldMissionController.Targets.Length; i++)
            {
                if (_worldMissionController.Targets[i].Target.Contains(targetMapActiveObject))
                {
                    TargetName.color = TargetColor;
                    break;
                }
            }
        }
        // The health bar always uses the same colour as the name.
        HealthFill.color = TargetName.color;
        if (_showSequence != null)
        {
            _showSequence.Kill();
        }
        _showSequence = DOTween.Sequence();
        _showSequence.Append(Target.DOFade(1, 0.2f));
        _showSequence.SetUpdate(true);
        _showSequence.Play();
    }

    private void SetReward(Price[] rewards)
    {
        // All three rows are hidden first, so a null array or a missing reward type leaves that
        // row hidden.
        Money.SetActive(false);
        Premium.SetActive(false);
        Exp.SetActive(false);

        if (rewards == null)
            return;

        for (int i = 0; i < rewards.Length; i++)
        {
            // If the same type appears more than once, the last value is the one shown; types
            // other than these three are ignored. "F0" rounds each value to a whole number.
            switch (rewards[i].Type)
            {
                case PlayerInfo.Param.Money:
                    MoneyCount.text = rewards[i].Value.ToString("F0");
                    Money.SetActive(true);
                    break;
                case PlayerInfo.Param.PremiumMoney:
                    PremiumCount.text = rewards[i].Value.ToString("F0");
                    Premium.SetActive(true);
                    break;
                case PlayerInfo.Param.Experience:
                    ExpCount.text = rewards[i].Value.ToString("F0");
                    Exp.SetActive(true);
                    break;
            }
        }
    }
    #endregion

    /// <summary>
    /// A queue entry: Object is used by Destroyed messages and MissionTarget by ObjectiveComplete
    /// messages.
    /// </summary>
    private class MessageInfo
    {
        public MessageType 
            Type;

        public MapActiveObject 
            Object;

        public WorldMissionController.MissionTarget 
            MissionTarget;

        public enum MessageType
        {
            Destroyed,
            ObjectiveComplete
        }
    }
}
