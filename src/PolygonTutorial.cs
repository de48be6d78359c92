/*
 * Runs a scripted training mission as a step machine numbered 0 to 10, with each step set up by
 * Action. Each step configures messages, the mission-info panel, the radar, the UI controls and
 * which target group is the mission target. The tutorial moves on when Step is assigned: from
 * message OnHide callbacks, from FixedUpdate (target selection and distance to waypoints), from
 * OnTargetDestroy (a whole group inactive) and from RotateHead (summed turret rotation). Delayed
 * DOTween calls time the messages, with the pending one kept in _messageTween. The last step
 * writes completion to PlayerPrefs and StaticData, then calls GameController.Solbetia.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PolygonTutorial : TutorialController
{
    /// <summary>
    /// Assigned only when Init finds the tutorial active, and set back to null in OnDestroy, so
    /// readers may see null.
    /// </summary>
    public static PolygonTutorial instantiate;

    public WorldController WorldController;
    public WorldMissionController WorldMissionController;
    
    public TutorialMessage TargetMessage;
    public TutorialMessage SlideMessage;
    public TutorialMessage TutorialMessage;
    public TutorialMessage CompleteMessage;
    public TutorialMessage RadarMessage;

    /// <summary>
    /// Enemy groups that become the mission targets in steps 2, 4 and 8; each of these steps ends
    /// in OnTargetDestroy once every object in the group reports isActive false.
    /// </summary>
    public WorldMissionController.MissionTarget FirstTarget;
    public WorldMissionController.MissionTarget SecondaryTarget;
    public WorldMissionController.MissionTarget ThirdTarget;

    /// <summary>
    /// Made the mission targets in steps 6 and 7 so the radar points at them; the check that moves
    /// on measures distance to FirstWaypoint and SecondWaypoint instead.
    /// </summary>
    public WorldMissionController.MissionTarget FirstWaypointTarget;
    public WorldMissionController.MissionTarget SecondWaypointTarget;

    /// <summary>
    /// Enabled in step 5 and disabled again in step 8, so it is only active during the movement
    /// part.
    /// </summary>
    public GameObject WayColliders;

    public RadarImpulse FirstWaypoint;
    public RadarImpulse SecondWaypoint;
    
    /// <summary>
    /// ShowTargetArrows pairs arrow i with radar marker i, so this array needs at least as many
    /// entries as the radar returns markers.
    /// </summary>
    public PolygonTutorialTargetArrow[] TargetArrow;

    public TutorialGraphicsOptimize GraphicsOptimize;
    
    /// <summary>
    /// The single pending delayed call; Action kills it first so a message scheduled by the
    /// previous step cannot appear after the step changes.
    /// </summary>
    private Tween _messageTween;
    private Sequence _radarTween;
    /// <summary>
    /// Copies Active during Init and is cleared in step 10 and in OnDestroy.
    /// </summary>
    public static bool isActive { get; private set; }
    
    /// <summary>
    /// When inactive it returns right after the base call, so the messages, GraphicsOptimize and
    /// instantiate stay untouched; instantiate is set only after every message has been
    /// initialised.
    /// </summary>
    public override void Init()
    {
        base.Init();

        isActive = Active;

        if (!Active)
        {
            return;
        }

        TargetMessage.Init();
        SlideMessage.Init();
        TutorialMessage.Init();
        CompleteMessage.Init();
        RadarMessage.Init();
        GraphicsOptimize.Init();

        instantiate = this;
    }

    /// <summary>
    /// Puts the scene in its starting state: all three enemy groups hidden, arrows reset, radar,
    /// special shot and move control switched off, and both waypoints initialised but inactive.
    /// Step is set to 0 last.
    /// </summary>
    public override void StartTutorial()
    {
        for (int i = 0; i < FirstTarget.Target.Length; i++)
        {
            FirstTarget.Target[i].Hide();
        }
        for (int i = 0; i < SecondaryTarget.Target.Length; i++)
        {
            SecondaryTarget.Target[i].Hide();
        }
        for (int i = 0; i < ThirdTarget.Target.Length; i++)
        {
            ThirdTarget.Target[i].Hide();
        }
        
        for (int i = 0; i < TargetArrow.Length; i++)
        {
            TargetArrow[i].Init();
        }

        WorldController.FightUi.RadarPanel.gameObject.SetActive(false);
        WorldController.FightUi.SpecialShot.gameObject.SetActive(false);
        WorldController.FightUi.MoveControl.gameObject.SetActive(false);
        
        WayColliders.SetActive(false);

        FirstWaypoint.Init();
        FirstWaypoint.gameObject.SetActive(false);
        
        SecondWaypoint.Init();
        SecondWaypoint.gameObject.SetActive(false);
        
        Step = 0;
    }

    /// <summary>
    /// Sets up the step held in _step. Steps 0, 5 and 9 move on when the player closes a message;
    /// the other steps wait for RotateHead, FixedUpdate or OnTargetDestroy to assign Step.
    /// </summary>
    public override void Action()
    {
        SendAnalitic();

        // Cancels any delayed message from the previous step before this step schedules its own.
        if (_messageTween != null)
        {
            _messageTween.Kill();
        }

        switch(_step)
        {
            case 0:
                WorldController.FightUi.MissionInfoPanel.Lock = true;
                TargetMessage.Show(Localizator.s("PilygonTutorial_message0"));
                // Closing the first message moves to step 1; the handler clears itself so a later
                // Show of TargetMessage does not jump back to step 1.
                TargetMessage.OnHide = () =>
                {
                    Step = 1;
                    TargetMessage.OnHide = null;
                };
                
                // Shows the graphics-reset popup at most once, since the flag is cleared right
                // after.
                if (FirstLevelLoad.ShowCrashPopup)
                {
                    PopupWindow.Show(Localizator.s("GraphicReset_title"), Localizator.s("GraphicReset_message"), 1, null, null);
                    FirstLevelLoad.ShowCrashPopup = false;
                }
                
                DOVirtual.DelayedCall(1.0f, () =>
                {
                    PlayerPrefs.SetInt("FirstLaunchGraphic_fail", 0);
                });
                break;
            
            case 1:
                //слайдер повернуть танк
                WorldController.FightUi.MissionInfoPanel.Lock = false;
                WorldController.FightUi.MissionInfoPanel.Refresh(Localizator.s("PilygonTutorial_info0"));

                // Resets the rotation total that RotateHead compares with 40 to finish this step.
                _tankHeadRotation = 0f;
                
                SlideMessage.OnHide = () =>
                {
                    ShowMissionInfo();
                    SlideMessage.OnHide = null;
                };
                SlideMessage.Show(Localizator.s("PilygonTutorial_message1"));
                break;
            
            case 2:
                //атака врагов
                HideMissionInfo();
                
                WorldController.FightUi.MissionInfoPanel.Lock = false;
                WorldController.FightUi.MissionInfoPanel.Refresh(Localizator.s("PilygonTutorial_info1"));
                
                SlideMessage.Hide();
                TutorialMessage.Hide();

                // Only the first group is a mission target now; the radar is re-initialised from
                // this list, and the arrows are hidden and shown again so they match the new
                // markers.
                WorldMissionController.Targets = new[] { FirstTarget };
                for (int i = 0; i < FirstTarget.Target.Length; i++)
                {
                    FirstTarget.Target[i].Init();
                }

                WorldController.FightUi.RadarPanel.gameObject.SetActive(true);
                WorldController.FightUi.RadarPanel.Init(WorldMissionController, WorldController.FightUi.CameraControll.CameraTransform);

                HideTargetArrows();
                ShowTargetArrows();
                
                RadarMessage.OnHide = () =>
                {
                    ShowMissionInfo();
                    RadarMessage.OnHide = null;
                };
                RadarMessage.Show(Localizator.s("PilygonTutorial_message2"));
                break;
            
            case 3:
                HideMissionInfo();
                
                WorldController.FightUi.MissionInfoPanel.Lock = false;
                WorldController.FightUi.MissionInfoPanel.Refresh();
                
                RadarMessage.Hide();
                TutorialMessage.OnHide = () =>
                {
                    ShowMissionInfo();
                    TutorialMessage.OnHide = null;
                };
                // Both the message and the special-shot button wait 0.5 s inside _messageTween, so
                // if the step changes first, Action's Kill cancels them.
                _messageTween = DOVirtual.DelayedCall(0.5f, () =>
                {
                    TutorialMessage.Show(Localizator.s("PilygonTutorial_message3"));
                    WorldController.FightUi.SpecialShot.gameObject.SetActive(true);
                });
                break;
            
            case 4:
                WorldController.FightUi.MissionInfoPanel.Lock = true;
                
                RadarMessage.Hide();
                
                HideTargetArrows();
                ShowTargetArrows();
                
                TutorialMessage.Hide();
                
                // This delayed call is not stored in _messageTween, so Action's Kill does not
                // cancel it. Inside it, the second group replaces the first as the target list and
                // the radar and arrows are rebuilt.
                DOVirtual.DelayedCall(0.5f, () =>
                {
                    TutorialMessage.OnHide = () =>
                    {
                        ShowMissionInfo();
                        TutorialMessage.OnHide = null;
                    };
                    TutorialMessage.Show(Localizator.s("PilygonTutorial_message4"));

                    WorldMissionController.Targets = new[] { SecondaryTarget };
                    for (int i = 0; i < SecondaryTarget.Target.Length; i++)
                    {
                        SecondaryTarget.Target[i].Init();
                    }

                    WorldController.FightUi.RadarPanel.Init(WorldMissionController, WorldController.FightUi.CameraControll.CameraTransform);
            
                    WorldController.FightUi.MissionInfoPanel.Refresh();
                    WorldController.FightUi.MissionInfoPanel.Lock = false;
                    
                    HideTargetArrows();
                    ShowTargetArrows();
                    }
                );
                break;
            
            case 5:
                //появился проход
                HideMissionInfo();
                
                WorldController.FightUi.MissionInfoPanel.Lock = true;
                
                HideTargetArrows();
                
                WayColliders.SetActive(true);
                
                TutorialMessage.Hide();
                
                // Closing this message moves to step 6, which hands over movement.
                TargetMessage.OnHide = () =>
                {
                    Step = 6;
                    TargetMessage.OnHide = null;
                };
                TargetMessage.Show(Localizator.s("PilygonTutorial_message5"));
                break;
            
            case 6:
                //дано движение
                HideMissionInfo();
                
                WorldController.FightUi.MissionInfoPanel.Lock = false;
                WorldController.FightUi.MissionInfoPanel.Refresh(Localizator.s("PilygonTutorial_info2"));

                // FixedUpdate hides the movement hint only once this timer is below zero and the
                // move control is in use, so the hint stays up at least 2 s.
                _hideTimer = 2.0f;
                TutorialMessage.Hide();
                TutorialMessage.OnHide = () =>
                {
                    ShowMissionInfo();
                    TutorialMessage.OnHide = null;
                };
                // A newline character is passed as the format argument for the localised text.
                TutorialMessage.Show(String.Format(Localizator.s("PilygonTutorial_message6"), '\n'));
                
                WorldController.FightUi.MoveControl.gameObject.SetActive(true);
                
                FirstWaypoint.ShowImpulse(FirstWaypoint.transform.position, -1);

                // The waypoint target objects are switched on as well as initialised before the
                // radar is rebuilt around them.
                WorldMissionController.Targets = new[] { FirstWaypointTarget };
                for (int i = 0; i < FirstWaypointTarget.Target.Length; i++)
                {
                    FirstWaypointTarget.Target[i].gameObject.SetActive(true);
                    FirstWaypointTarget.Target[i].Init();
                }

                WorldController.FightUi.RadarPanel.Init(WorldMissionController, WorldController.FightUi.CameraControll.CameraTransform);
                break;
            
            case 7:
                //дано движение 2
                HideMissionInfo();
                
                WorldController.FightUi.MissionInfoPanel.Lock = false;
                WorldController.FightUi.MissionInfoPanel.Refresh(Localizator.s("PilygonTutorial_info2"));
                
                _hideTimer = 2.5f;
                // OnHide is cleared before Hide so that hiding the step 6 message does not call
                // ShowMissionInfo; the new handler is attached only after the delayed Show.
                TutorialMessage.OnHide = null;
                TutorialMessage.Hide();
                DOVirtual.DelayedCall(0.5f, () =>
                {
                    TutorialMessage.Show(String.Format(Localizator.s("PilygonTutorial_message7"), '\n'));
                    TutorialMessage.OnHide = () =>
                    {
                        ShowMissionInfo();
                        TutorialMessage.OnHide = null;
                    };
                });
                
                SecondWaypoint.ShowImpulse(SecondWaypoint.transform.position, -1);
                // The first waypoint is turned off as the second one starts pulsing.
                FirstWaypoint.gameObject.SetActive(false);

                WorldMissionController.Targets = new[] { SecondWaypointTarget };
                for (int i = 0; i < SecondWaypointTarget.Target.Length; i++)
                {
                    SecondWaypointTarget.Target[i].gameObject.SetActive(true);
                    SecondWaypointTarget.Target[i].Init();
                }

                WorldController.FightUi.RadarPanel.Init(WorldMissionController, WorldController.FightUi.CameraControll.CameraTransform);
                break;
            
            case 8:
                HideMissionInfo();
                
                WorldController.FightUi.MissionInfoPanel.Lock = true;
                
                _hideTimer = 2.5f;
                TutorialMessage.OnHide = null;
                TutorialMessage.Hide();
                DOVirtual.DelayedCall(0.5f, () =>
                {
                    TutorialMessage.OnHide = () =>
                    {
                        ShowMissionInfo();
                        TutorialMessage.OnHide = null;
                    };
                    TutorialMessage.Show(Localizator.s("PilygonTutorial_message8"));
                
                    WorldMissionController.Targets = new[] { ThirdTarget };
                    for (int i = 0; i < ThirdTarget.Target.Length; i++)
                    {
                        ThirdTarget.Target[i].Init();
                    }

                    WorldController.FightUi.RadarPanel.Init(WorldMissionController, WorldController.FightUi.CameraControll.CameraTransform);
            
                    WorldController.FightUi.MissionInfoPanel.Refresh();
                    WorldController.FightUi.MissionInfoPanel.Lock = false;
                
                    HideTargetArrows();
                    ShowTargetArrows();
                });
                
                // The way colliders and the second waypoint are switched off at once, while the
                // third group is set up after the 0.5 s delay.
                WayColliders.SetActive(false);
                SecondWaypoint.gameObject.SetActive(false);
                break;
            
            case 9:
                //уничтожение цели
                HideMissionInfo();
                
                WorldController.FightUi.MissionInfoPanel.Lock = true;

                TutorialMessage.Hide();
                // This handler does not clear itself; closing the completion message moves to step
                // 10.
                CompleteMessage.OnHide = () =>
                {
                    Step = 10;
                };
                DOVirtual.DelayedCall(1.0f, () =>
                {
                    CompleteMessage.Show(Localizator.s("PilygonTutorial_message9"));
                });
                break;
            
            case 10:
                // Records completion under TutorialName and sets SolbetiaTutorial to 2, then saves
                // mission 0 of scene Solbetia in StaticData before both active flags are cleared.
                PlayerPrefs.SetInt(TutorialName, 1);
                PlayerPrefs.SetInt("SolbetiaTutorial", 2);

                StaticData.CurrentMission = 0;
                StaticData.CurrentScene = "Solbetia";
                StaticData.Save();

                isActive = false;

                Active = false;
                
                WorldController.GameController.Solbetia();
                break;
        }
    }

    /// <summary>
    /// Opens the mission-info panel only if it is not already open; message OnHide callbacks use
    /// this after the player closes a hint.
    /// </summary>
    private void ShowMissionInfo()
    {
        if (!WorldController.FightUi.MissionInfoPanel.isActive)
        {
            WorldController.FightUi.MissionInfoPanel.Show();
        }
    }

    /// <summary>
    /// Calls the panel's Show only while the panel reports isActive, and leaves a closed panel as
    /// it is.
    /// </summary>
    private void HideMissionInfo()
    {
        if (WorldController.FightUi.MissionInfoPanel.isActive)
        {
            WorldController.FightUi.MissionInfoPanel.Show();
        }
    }

    /// <summary>
    /// Checks once per physics tick the conditions that raise no event: target selection in steps 2
    /// and 3, distance to the waypoints in 6 and 7, and when to hide the movement hint in 6 to 8.
    /// </summary>
    private void FixedUpdate()
    {
        switch(_step)
        {
            case 2:
                //выбрал первую цель
                if (WorldController.FightUi.AutoTargetController.PlayerCurrentTarget == FirstTarget.Target[0])
                {
                    Step = 3;
                }
                break;
                
            case 3:
                //мимо первой цели
                if (WorldController.FightUi.AutoTargetController.PlayerCurrentTarget != FirstTarget.Target[0])
                {
                    Step = 2;
                }
                break;
            
            case 4:
                //уничтожена первая цель
                if (WorldController.FightUi.AutoTargetController.PlayerCurrentTarget != null && _messageTween != null)
                {
                    _messageTween.Kill();
                }
                break;
            
            case 6:
                //начал движение
                _hideTimer -= Time.fixedDeltaTime;
                if (_hideTimer < 0 && WorldController.FightUi.MoveControl.isUse)
                {
                    TutorialMessage.Hide();
                }
                // Moves on once the player is within 10 units of the waypoint; for example, 12
                // units away does nothing and 9 units advances to step 7.
                Vector3 delta = WorldController.PlayerMachine.position - FirstWaypoint.transform.position;
                if (delta.magnitude < 10f)
                {
                    Step = 7;
                }
                break;
            
            case 7:
                //движение 2
                _hideTimer -= Time.fixedDeltaTime;
                if (_hideTimer < 0 && WorldController.FightUi.MoveControl.isUse)
                {
                    TutorialMessage.Hide();
                }
                Vector3 delta2 = WorldController.PlayerMachine.position - SecondWaypoint.transform.position;
                if (delta2.magnitude < 10f)
                {
                    Step = 8;
                }
                break;
            
            case 8:
                //движение до конца
                _hideTimer -= Time.fixedDeltaTime;
                // In step 8 the hint also hides when the player is aiming at something, not only
                // when moving.
                if (_hideTimer < 0)
                {
                    if (WorldController.FightUi.MoveControl.isUse 
                        || WorldController.FightUi.AutoTargetController.CurrentRaycastTarget != null)
                    {
                        TutorialMessage.Hide();
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Checks whether the current step's group is finished. The destroyed object passed in is not
    /// inspected; the step advances only on a call where no object in the group reports isActive.
    /// </summary>
    public void OnTargetDestroy(DestroybleObject target)
    {
        switch(_step)
        {
            // Step 2 can go straight to 4 if the group is destroyed without the first target ever
            // being selected; unlike step 3, it does not refresh the panel.
            case 2:
                for (int i = 0; i < FirstTarget.Target.Length; i++)
                {
                    if (FirstTarget.Target[i].isActive)
                    {
                        return;
                    }
                }

                Step = 4;
                break;
            
            case 3:
                WorldController.FightUi.MissionInfoPanel.Refresh();
                
                for (int i = 0; i < FirstTarget.Target.Length; i++)
                {
                    if (FirstTarget.Target[i].isActive)
                    {
                        return;
                    }
                }

                Step = 4;
                break;
            
            case 4:
                WorldController.FightUi.MissionInfoPanel.Refresh();
                
                for (int i = 0; i < SecondaryTarget.Target.Length; i++)
                {
                    if (SecondaryTarget.Target[i].isActive)
                    {
                        return;
                    }
                }
                
                Step = 5;
                break;
            
            case 8:
                WorldController.FightUi.MissionInfoPanel.Refresh();
                
                for (int i = 0; i < ThirdTarget.Target.Length; i++)
                {
                    if (ThirdTarget.Target[i].isActive)
                    {
                        return;
                    }
                }
                
                Step = 9;
                break;
        }
    }

    #region SlideTank

    private float _tankHeadRotation;

    /// <summary>
    /// Counts rotation only in step 1 and only while the graphics-optimise window is not open,
    /// which also keeps that window from being shown twice. Deltas are summed with their sign, so
    /// turning back subtracts; for example, +25 then +20 gives 45, which reaches 40. With low FPS,
    /// the graphics window is shown and closing it moves to step 2.
    /// </summary>
    public void RotateHead(float deltaRotate)
    {
        if (!Active || _step != 1)
        {
            return;
        }

        if (GraphicsOptimize.Active)
        {
            return;
        }
        
        _tankHeadRotation += deltaRotate;

        if (_tankHeadRotation >= 40f)
        {
            if (!GraphicsOptimize.isFpsLow)
            {
                Step = 2;
            }
            else
            {
                SlideMessage.Hide();
                GraphicsOptimize.OnHide = () =>
                {
                    Step = 2;
                };
                GraphicsOptimize.Show();
            }
        }
    }

    /// <summary>
    /// A reminder that checks every 10 s: it shows the slide message again if the rotation total is
    /// still under 30 and the message is closed. Every reschedule first kills the previous call, so
    /// only one check is pending.
    /// </summary>
    private void TryShowMessage()
    {
        if (_tankHeadRotation < 30f && !SlideMessage.Active)
        {
            SlideMessage.OnHide = () =>
            {
                if (_messageTween != null)
                {
                    _messageTween.Kill();
                }
                _messageTween = DOVirtual.DelayedCall(10f, TryShowMessage);
            };
            SlideMessage.Show(Localizator.s("PilygonTutorial_message1"));
        }

        if (_messageTween != null)
        {
            _messageTween.Kill();
        }
        _messageTween = DOVirtual.DelayedCall(10f, TryShowMessage);
    }

    #endregion
    
    #region Moving

    private float _hideTimer;
    
    /// <summary>
    /// The same pattern for the movement hint, every 5 s. It shows in steps 6 and 7, or in step 8
    /// only with no raycast target, and only while the move control is idle. Showing it resets
    /// _hideTimer to 2 and returns after scheduling the next check.
    /// </summary>
    private void TryShowMove()
    {
        if (!TutorialMessage.Active)
        {
            if (Step == 6 || Step == 7 || (Step == 8 && WorldController.FightUi.AutoTargetController.CurrentRaycastTarget == null))
            {
                if (!WorldController.FightUi.MoveControl.isUse)
                {
                    TutorialMessage.OnHide = () =>
                    {
                        if (_messageTween != null)
                        {
                            _messageTween.Kill();
                        }
                        _messageTween = DOVirtual.DelayedCall(5f, TryShowMove);
                    };
                    _hideTimer = 2f;
                    TutorialMessage.Show();
                    _messageTween = DOVirtual.DelayedCall(5f, TryShowMove);
                    return;
                }
            }
        }

        if (_messageTween != null)
        {
            _messageTween.Kill();
        }
        _messageTween = DOVirtual.DelayedCall(5f, TryShowMove);
    }
    
    #endregion

    #region Target

    /// <summary>
    /// Reads the radar's current markers and starts one arrow per marker, arrow i on marker i.
    /// </summary>
    private void ShowTargetArrows()
    {
        List<Transform> pos = WorldController.FightUi.RadarPanel.GetMarkersTransforms();
        if (_radarTween != null)
        {
            _radarTween.Kill();
        }
        
        _radarTween = DOTween.Sequence();
        
        for (int i = 0; i < pos.Count; i++)
        {
            TargetArrow[i].Show(pos[i]);
        }
    }
    
    private void HideTargetArrows()
    {
        for (int i = 0; i < TargetArrow.Length; i++)
        {
            TargetArrow[i].Hide();
        }
    }

    /// <summary>
    /// Moves each arrow to the matching marker position, pairing by index as in ShowTargetArrows.
    /// </summary>
    private void RefreshTargetArrows()
    {
        List<Vector3> newPos = WorldController.FightUi.RadarPanel.GetMarkersPos();

        for (int i = 0; i < newPos.Count; i++)
        {
            TargetArrow[i].transform.position = newPos[i];
        }
    }

    /// <summary>
    /// Switches off the arrows beyond the marker count; for example, with 3 markers and 5 arrows,
    /// arrows 3 and 4 are disabled.
    /// </summary>
    private void CheckTargetArrows()
    {
        List<Vector3> pos = WorldController.FightUi.RadarPanel.GetMarkersPos();

        for (int i = pos.Count; i < TargetArrow.Length; i++)
        {
            TargetArrow[i].gameObject.SetActive(false);
        }
    }

    #endregion

    /// <summary>
    /// Clears both statics so they no longer report the destroyed tutorial.
    /// </summary>
    private void OnDestroy()
    {
        instantiate = null;
        isActive = false;
    }
}
