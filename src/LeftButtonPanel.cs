/*
 * Drives the left tab bar, which switches the screen between three views: the main Solbetia view,
 * the card equip window and the shop. Each switch shows the windows and side panels for that view
 * and hides the rest, updates the new-card badges and records the view in _state. Clicking the tab
 * of the view already open (cards or shop) goes back to the Solbetia view. Init must run first: it
 * records the static instance used by NewCardGain and ShowShopStatic, sets up the child panels and
 * windows, and opens the Solbetia view. MoveButtons then resizes the three tab buttons, and the
 * highlighted icon appears only when that resize finishes.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LeftButtonPanel : ShowHideMove
{

	/// <summary>
	/// One tab button: its RectTransform is resized by MoveButtons, and SetActive swaps the icon
	/// sprite and toggles every object in OtherParts.
	/// </summary>
	[Serializable]
	public class ButtonItem
	{
		public RectTransform RectTransform;
		public Image Icon;
		public Sprite ShowSprite;
		public Sprite HideSprite;
		public GameObject[] OtherParts;

		public void SetActive(bool active)
		{
			Icon.sprite = active ? ShowSprite : HideSprite;
			for (int i = 0; i < OtherParts.Length; i++)
			{
				OtherParts[i].SetActive(active);
			}
		}
	}


	/// <summary>
	/// The view currently shown by the bar; Hide means the bar itself is hidden.
	/// </summary>
	private enum LeftBarState
	{
		Hide,
		Solbetia,
		Cards,
		Shop,
	}
	
	public ButtonItem CardsButton;
	public ButtonItem SolbetiaButton;
	public ButtonItem ShopButton;

	public ShowHideMove MissionButton;
	public ShowHideMove DuelButtons;
	public RightButtonPanel RightButtonPanelPanel;
	public ShopWindow ShopWindow;
	public CardEquipWindow CardsWindow;
	public CardInfoWindow CardInfoWindow;
	public GameObject NewCardsIcon;
	public GameObject NewShopCardsIcon;
	public Text NewCardsCount;

	/// <summary>
	/// Target sizeDelta values for the selected tab and the unselected tabs during MoveButtons.
	/// </summary>
	public Vector2 ButtonActiveHeight;
	public Vector2 ButtonInactiveHeight;

	private LeftBarState _state;

	/// <summary>
	/// Set by Init and cleared by OnDestroy, so the static entry points do nothing when no panel
	/// exists.
	/// </summary>
	private static LeftButtonPanel _instantiate;

	/// <summary>
	/// Kept so that a new switch can stop a resize that is still running.
	/// </summary>
	private Sequence _moveButtonSequence;
	public void Init()
	{
		_instantiate = this;
		_showPosition = transform.localPosition;
		_hidePosition = transform.localPosition;
		// The hidden position moves left by 1.2 times the anchored x. For example, show x 100 with
		// anchored x 100 gives hide x −20.
		_hidePosition.x -= GetComponent<RectTransform>().anchoredPosition.x * 1.2f;
		MissionButton.Init();
		// The hidden position is to the right by 1.15 times the button width. For example, a width
		// of 200 moves it 230 units.
		MissionButton.SetShowHidePosition(MissionButton.transform.localPosition,
			MissionButton.transform.localPosition + new Vector3(MissionButton.GetComponent<RectTransform>().sizeDelta.x * 1.15f, 0f, 0f));
		DuelButtons.Init();
		DuelButtons.SetShowHidePosition(DuelButtons.transform.localPosition,
			DuelButtons.transform.localPosition +
			new Vector3(DuelButtons.GetComponent<RectTransform>().sizeDelta.x * 1.15f, 0f, 0f));
		RightButtonPanelPanel.Init();
		CardInfoWindow.Init();
		CardsWindow.Init();
		ShopWindow.Init();
		
		_state = LeftBarState.Hide;
		
		// Show and ShowSolbetia set the logical state first, and the Instant calls after them
		// place the child panels directly in their starting states.
		Show();
		ShowSolbetia();
		RightButtonPanelPanel.ShowQuest();
		MissionButton.InstantShow();
		DuelButtons.InstantHide();
		ShopWindow.InstantHide();
		CardsWindow.InstantHide();
		CardInfoWindow.InstantHide();
	}

	private void ShowNewCardIcon(int count)
	{
		// Zero or a negative count hides the badge; otherwise it shows the number.
		if ( count < 1 )
		{
			NewCardsIcon.SetActive(false);
		}
		else
		{
			NewCardsCount.text = count.ToString();
			NewCardsIcon.SetActive(true);
		}
	}

	public void ShowNewShopCardIcon(bool state)
	{
		// The shop badge stays hidden while the tutorial runs, whatever state is passed.
		NewShopCardsIcon.SetActive(SolbetiaTutorial.isActive ? false : state);
	}

	public override void Hide()
	{
		MissionButton.Hide();
		RightButtonPanelPanel.Hide();
		CardInfoWindow.Hide();
		base.Hide();
		_state = LeftBarState.Hide;
	}

	/// <summary>
	/// Acts as a toggle: a second click while the cards view is open returns to the Solbetia view.
	/// </summary>
	public void ShowCardsWindow()
	{
		if ( _state == LeftBarState.Cards )
		{
			ShowSolbetia();
		}
		else
		{
			CardsButton.SetActive(true);
			SolbetiaButton.SetActive(false);
			ShopButton.SetActive(false);
			CardInfoWindow.Hide();
			CardsWindow.Show();
			ShopWindow.Hide();
			MissionButton.Hide();
			RightButtonPanelPanel.Hide();

			// The card badge is cleared because the cards are now on screen.
			ShowNewCardIcon(0);
			ShowNewShopCardIcon(!ShopWindow.NewCardShowed);
			_state = LeftBarState.Cards;

			MoveButtons();
		}
	}
	
	public void ShowSolbetia()
	{
		CardsButton.SetActive(false);
		SolbetiaButton.SetActive(true);
		ShopButton.SetActive(false);
		CardInfoWindow.Hide();
		RightButtonPanelPanel.Show();
		CardsWindow.Hide();
		ShopWindow.Hide();
		
		// Lets this method also bring the bar back after Hide.
		if ( !isActive )
		{
			Show();
		}

		// SolbetiaTutorial.instantiate is read only when the tutorial is active, because it is set
		// only in that case. The mission button stays hidden until tutorial step 6.
		if ( !SolbetiaTutorial.isActive || SolbetiaTutorial.instantiate.Step > 5 )
		{
			MissionButton.Show();
		}
		ShowNewCardIcon(StaticData.NotShowedCards);
		ShowNewShopCardIcon(!ShopWindow.NewCardShowed);
		_state = LeftBarState.Solbetia;

		MoveButtons();
	}

	/// <summary>
	/// Toggle like ShowCardsWindow: clicking the shop tab while in the shop returns to the Solbetia
	/// view.
	/// </summary>
	public void ShowShop()
	{
		if ( _state == LeftBarState.Shop )
		{
			ShowSolbetia();
		}
		else
		{
			CardsButton.SetActive(false);
			SolbetiaButton.SetActive(false);
			ShopButton.SetActive(true);
			CardInfoWindow.Hide();
			CardsWindow.Hide();
			ShopWindow.Show();
			MissionButton.Hide();
			RightButtonPanelPanel.Hide();
			ShowNewCardIcon(StaticData.NotShowedCards);
			ShowNewShopCardIcon(false);
			_state = LeftBarState.Shop;

			MoveButtons();
		}
	}

	public static void NewCardGain()
	{
		// Does nothing before Init or after the panel is destroyed.
		if ( _instantiate == null )
		{
			return;
		}

		// While the cards window is open, new cards are already on screen, so the badge is
		// cleared.
		if ( _instantiate.CardsWindow.isActive )
		{
			_instantiate.ShowNewCardIcon(0);
		}
		else
		{
			_instantiate.ShowNewCardIcon(StaticData.NotShowedCards);
		}
	}
	
	public static void ShowShopStatic(ShopWindow.ShopType type = ShopWindow.ShopType.Cards)
	{
		if ( _instantiate == null )
		{
			return;
		}
		
		// Goes through ShowShop, so the toggle rule applies. The Cards shop type is the one
		// ShowShop opens by default.
		_instantiate.ShowShop();
		
		if ( type != ShopWindow.ShopType.Cards)
		{
			_instantiate.ShopWindow.Show(type);
		}
	}
		
	private void OnDestroy()
	{
		_instantiate = null;
	}

	private void MoveButtons()
	{
		// Stops any resize already running, so quick clicks do not leave two sequences changing
		// the same buttons.
		if(_moveButtonSequence != null)
			_moveButtonSequence.Kill();
		
		if ( _state == LeftBarState.Hide )
			return;
		// All icons are switched off first; only the selected one is switched back on when the
		// resize ends.
		CardsButton.SetActive(false);
		SolbetiaButton.SetActive(false);
		ShopButton.SetActive(false);
		
		_moveButtonSequence = DOTween.Sequence();
		
		// The three resizes are joined, so they run in parallel over 0.5 s.
		_moveButtonSequence.Append(SolbetiaButton.RectTransform.DOSizeDelta(
			_state != LeftBarState.Solbetia ? ButtonInactiveHeight : ButtonActiveHeight, 0.5f));
		
		_moveButtonSequence.Join(CardsButton.RectTransform.DOSizeDelta(
			_state != LeftBarState.Cards ? ButtonInactiveHeight : ButtonActiveHeight, 0.5f));
		
		_moveButtonSequence.Join(ShopButton.RectTransform.DOSizeDelta(
			_state != LeftBarState.Shop ? ButtonInactiveHeight : ButtonActiveHeight, 0.5f));

		_moveButtonSequence.OnComplete(() =>
		{
			// Reads _state when the sequence completes, not when it started. There is no Hide
			// case, so no icon is lit in that state.
			switch (_state)
			{
				case LeftBarState.Solbetia:
					SolbetiaButton.SetActive(true);
					break;
				case LeftBarState.Cards:
					CardsButton.SetActive(true);
					break;
				case LeftBarState.Shop:
					ShopButton.SetActive(true);
					break;
			}
		});
	}

	public void CameraClick()
	{
		// Camera clicks are ignored while the tutorial runs. When the cards window is open, a
		// click closes it by returning to the Solbetia view.
		if ( SolbetiaTutorial.isActive ) return;
		if ( RightButtonPanelPanel.isActive )
		{
			RightButtonPanelPanel.Show();
		}
		if ( CardsWindow.isActive )
		{
			ShowSolbetia();
		}
	}
}
