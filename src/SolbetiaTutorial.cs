/*
 * Runs the first-session tutorial on the main screen as a numbered sequence of steps. Init reads
 * the saved progress and decides whether the tutorial runs, and Action sets up the UI for the
 * current _step. Steps 0–2 introduce the mission button and the chest, steps 3–5 guide the player
 * through equipping three cards, and step 6 ends the tutorial. Steps 7 and 8 point back to the
 * Solbetia tab or to the mission button. The static isActive and instantiate fields let other
 * panels check the tutorial. Delayed hints run through _messageTween and _handTween, which each
 * Action kills first so that hints from an earlier step cannot fire.
 */
using System;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SolbetiaTutorial : TutorialController
{
	public static SolbetiaTutorial instantiate;

	public ShowHideMove MissionButton;
	public ShowHideMove TankDuelButton;
	public TutorialMessage TutorialMessage;
	public TutorialMessage MessageTutor;
	public TutorialMessage CaseHand;
	public TutorialMessage TargetMessage;
	public CardEquipWindow CardEquipWindow;
	public TutorialHandMessage TutorialHand;
	public Transform FirstCardPosition;
	public Transform TankCardGrid;
	public Transform FirstCaseSlot;
	public SolbetiaController SolbetiaController;
	public ExperienceWindow ExpWindow;

	public Button QuestButtons;
	public Button DuelButton;
	public Button ShopButton;
	public Button CardButton;
	public Button CaseButton;

	public RightButtonPanel RightButtons;
	public LeftButtonPanel LeftButtons;

	public Text MissionButtonText;

	private Tween _messageTween;
	private Tween _handTween;

	/// <summary>
	/// Whether step 4 has run before in this session; it controls how long the first equip message
	/// waits.
	/// </summary>
	private bool _messageShowed;

	public static bool isActive { get; private set; }

	public override void Init()
	{
		// A saved value of 1 disables the tutorial, and higher values are reduced by one. Example:
		// a saved 4 (written by step 3) resumes at step 3, while a saved 7 (written by steps 6 and
		// 8) becomes 6 and disables it.
		int step = PlayerPrefs.GetInt(TutorialName, 0);

		if (step == 1)
		{
			Active = false;
		}
		else
		{
			if ( step > 1 )
			{
				step--;
			}
			Active = step < 6;
		}

		isActive = Active;
		
		if ( !Active )
		{
			return;
		}
		
		TutorialMessage.Init();
		TargetMessage.Init();
		TutorialHand.Init();
		MessageTutor.Init();
		CaseHand.Init();
		
		// Set only when the tutorial runs, so other code must check isActive before using
		// instantiate.
		instantiate = this;
		
		DuelButton.gameObject.SetActive(false);
		QuestButtons.interactable = false;
		Step = step;

		_messageShowed = false;
	}

	public override void Action()
	{
		SendAnalitic();
		
		if ( _messageTween != null )
		{
			_messageTween.Kill();
		}
		
		if ( _handTween != null )
		{
			_handTween.Kill();
		}
		
		switch (_step)
		{	
			case 0:
				LeftButtons.InstantHide();
				RightButtons.InstantHide();
				MissionButton.Show(); 
				TankDuelButton.InstantHide();
				TutorialHand.Hide();
				TutorialMessage.Hide();
				break;
			
			case 1:
				LeftButtons.InstantHide();
				RightButtons.InstantHide();
				TutorialHand.Hide();

				// While the experience window is open, the step waits and runs again when that
				// window closes.
				if ( ExpWindow.isActive )
				{
					ExpWindow.OnHide = () => { Step = 1; };
				}
				else
				{
					MissionButton.Show();
					TargetMessage.OnHide = () =>
					{
						TryShowHand(MissionButtonText.transform.position, -95f);
						TargetMessage.OnHide = null;
					};
					TargetMessage.Show(Localizator.s("SolbetiaTutorial_message1"));
					TutorialHand.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
				}
				break;
			
			case 2:
				LeftButtons.InstantHide();
				RightButtons.InstantHide();
				MissionButton.InstantHide();
				TutorialHand.Hide();

				if ( ExpWindow.isActive )
				{
					ExpWindow.OnHide = () => { Step = 2; };
				}
				else
				{
					QuestButtons.interactable = false;
					RightButtons.ShowChest();

					// The chest hint appears 3 s after this step starts.
					_messageTween = DOVirtual.DelayedCall(3f, TryShowCaseHand);
				
					MessageTutor.Show(Localizator.s("SolbetiaTutorial_message2"));
				}
				break;
			
			case 3:
				// When three or more cards are already equipped, the equip steps are skipped and
				// step 8 runs.
				if ( StaticData.EquipedCards.Count >= 3 )
				{
					Step = 8;
				}
				else
				{
					// Saves 4, which Init reads back as step 3 after a restart.
					PlayerPrefs.SetInt("SolbetiaTutorial", 4);
					MessageTutor.Hide();
					TutorialHand.Hide();
					TutorialMessage.Hide();
					CaseHand.Hide();
					CaseButton.interactable = false;
					QuestButtons.interactable = false;
					RightButtons.Show();
					
					MissionButton.Hide();
					ShopButton.interactable = false;

					_messageTween = DOVirtual.DelayedCall(0.2f, () =>
					{
						MessageTutor.OnHide = () =>
						{
							TryShowHand(LeftButtons.CardsButton.Icon.transform.position, 75f);
							MessageTutor.OnHide = null;
						};

						MessageTutor.Show(Localizator.s("SolbetiaTutorial_message3"));
					});

					LeftButtons.ShowNewShopCardIcon(false);
					LeftButtons.Show();
				}
				break;

			case 4:
				if ( StaticData.EquipedCards.Count >= 3 )
				{
					Step = 8;
				}
				else
				{
					CaseHand.Hide();
					MessageTutor.Hide();
					TutorialMessage.Hide();
					// The first equip message appears after 0.2 s; later returns to this step wait
					// 10 s. The drag hint follows after 5 s.
					_messageTween = DOVirtual.DelayedCall(!_messageShowed ? 0.2f : 10f, TryShowMessage);
					_handTween = DOVirtual.DelayedCall(5f, TryShowHand);
					_messageShowed = true;
				}
				break;
				
			case 5:
				// With three cards equipped, closing the message moves to step 7; otherwise the
				// tutorial returns to step 4.
				if ( StaticData.EquipedCards.Count >= 3 )
				{
					TutorialHand.Hide();
					TutorialMessage.Hide();

					TargetMessage.OnHide = () =>
					{
						Step = 7;
					};

					_messageTween = DOVirtual.DelayedCall(0.2f, () =>
					{
						TargetMessage.Show(Localizator.s("SolbetiaTutorial_message4"));
					});
				}
				else
				{
					Step = 4;
				}
				break;

			case 6:
				// Saving 7 makes Init disable the tutorial next time. The free chest timer starts
				// now.
				PlayerPrefs.SetInt("SolbetiaTutorial", 7);
				Active = false;
				isActive = false;
				QuestButtons.interactable = true;
				DuelButton.gameObject.SetActive(true);
				StaticData.FreeChestReadyTime = SynchronizedTime.Time.AddSeconds(Constants.FREE_CASE_TIME);
				break;

			case 7:
				_messageTween = DOVirtual.DelayedCall(0.2f, () =>
				{
					MessageTutor.OnHide = () =>
					{
						 TryShowHand(LeftButtons.SolbetiaButton.Icon.transform.position, 75f);
						MessageTutor.OnHide = null;
					};
					
					MessageTutor.Show(Localizator.s("SolbetiaTutorial_message5"));
				});
				break;

			case 8:
				// Same save and chest timer as step 6, but the tutorial stays active in this
				// session so the mission-button hint can run.
				PlayerPrefs.SetInt("SolbetiaTutorial", 7);
				StaticData.FreeChestReadyTime = SynchronizedTime.Time.AddSeconds(Constants.FREE_CASE_TIME);
				CaseHand.Hide();
				MessageTutor.Hide();
				
				ShopButton.interactable = false;
				CardButton.interactable = false;
				CaseButton.interactable = false;

				_messageTween = DOVirtual.DelayedCall(0.2f, () =>
				{
					MessageTutor.OnHide = () =>
					{
						TryShowHand(MissionButtonText.transform.position, -95f);
						MessageTutor.OnHide = null;
					};
					
					MessageTutor.Show(Localizator.s("SolbetiaTutorial_message6"));
				});
				break;
		}
	}

	private void TryShowMessage()
	{
		// Reschedules itself every 10 s. It shows the message only when fewer than three cards are
		// equipped, the equip window is open and the message is not already visible.
		if ( StaticData.EquipedCards.Count < 3 && CardEquipWindow.isActive && !TutorialMessage.Active )
		{
			TutorialMessage.OnHide = () =>
			{
				if ( _messageTween != null )
				{
					_messageTween.Kill();
				}
				_messageTween = DOVirtual.DelayedCall(10f, TryShowMessage);
			};
			TutorialMessage.Show(Localizator.s("Tutorial_equipCard"));
		}
		
		if ( _messageTween != null )
		{
			_messageTween.Kill();	
		}
		_messageTween = DOVirtual.DelayedCall(10f, TryShowMessage);
	}

	private void TryShowCaseHand()
	{
		// Runs only when some chest slot holds a value other than −1. It then pulses the pointer
		// between scale 1 and 1.1 without end, and keeps that loop in _messageTween so the next
		// Action stops it.
		if ( StaticData.CurrentChests.Any(x => x != -1) && !CaseHand.Active )
		{
			CaseHand.transform.position = FirstCaseSlot.position;
			CaseHand.Show();
			if ( _messageTween != null )
			{
				_messageTween.Kill();
			}
			_messageTween = CaseHand.transform.DOScale(1.1f, 1f).SetLoops(-1, LoopType.Yoyo);
		}
	}
	
	/// <summary>
	/// Reuses CaseHand as a pointer rotated by angle about z: −95 for the mission button and 75 for
	/// the left tab icons.
	/// </summary>
	private void TryShowHand(Vector3 position, float angle = 0f)
	{
		if ( !CaseHand.Active )
		{
			CaseHand.transform.localEulerAngles = new Vector3(0f, 0f, angle);
			CaseHand.transform.position = position;
			CaseHand.Show();
			if ( _messageTween != null )
			{
				_messageTween.Kill();
			}
		}
	}

	private void TryShowHand()
	{
		// Shows a drag from the first card to the tank grid while fewer than two cards are
		// equipped, and checks again every 10 s.
		if ( StaticData.EquipedCards.Count < 2 && CardEquipWindow.isActive && !TutorialHand.Active )
		{
			TutorialHand.OnHide = () =>
			{
				if ( _handTween != null )
				{
					_handTween.Kill();
				}
				_handTween = DOVirtual.DelayedCall(10f, TryShowHand);
			};
			TutorialHand.Show(FirstCardPosition.position, TankCardGrid.position);
		}
		
		if ( _handTween != null )
		{
			_handTween.Kill();
		}
		_handTween = DOVirtual.DelayedCall(10f, TryShowHand);
	}

	public void StartFirstPolygon()
	{
        // The scene name and mission index are set before LoadScene is called.
        StaticData.CurrentScene = "TutorPolygon";
		StaticData.CurrentMission = 0;
		StaticController.LoadLevel.LoadScene();
	}

	public void StartFirstMission()
	{
		SolbetiaController.StartMission(0);
	}

	public void StartSecondMission()
	{
		SolbetiaController.StartMission(1);
	}

	private void OnDestroy()
	{
		// Resets the statics so that panels created later do not see this destroyed tutorial.
		instantiate = null;
		isActive = false;
	}

	public void HideCaseMessage()
	{
		MessageTutor.Hide();
		TutorialHand.Hide();
		TutorialMessage.Hide();
		CaseHand.Hide();	
	}
}
