/*
 * A card loadout window where bought cards are dragged between a scrollable pull and a column of
 * equip slots. Show binds pooled card objects to bought cards and opens slots by player level,
 * then one ad-unlockable slot, then level-locked slots. It then puts the IDs from
 * StaticData.EquipedCards back into slots. CardPutToSlot and CardReturnToPull are the only places
 * that move card objects, and they keep the slot links, EquipedCards and the tank preview in step.
 * DropCard runs when a drag ends and reads the hovered areas recorded by MouseOnPull and
 * MouseOnSlot. From them it equips, swaps, unequips or rejects with a shake, and IsMustHaveWeapon
 * checks keep a machine gun or special gun equipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CardEquipWindow : ShowHideMove
{
	/// <summary>
	/// Values match TypeButtons indices and the integer passed to Show(int) by position: 0 All, 1
	/// Maingun, 2 Machinegun, 3 Action, 4 Bonus, 5 Skins.
	/// </summary>
	private enum ShowType
	{
		All,
		Maingun,
		Machinegun,
		Action,
		Bonus,
		Skins
	}

	public MissionChooseWindow MissionChooseWindow;

	public MouseEnterCheck CardPull;

	public MouseEnterCheck SlotsPull;

	public Transform CardsParent;

	public Transform CardSlotsParent;

	public ShowHideMove CardsPanel;

	public ShowHideMove SlotsPanel;

	public ScrollRect CardScroll;

	public Sprite FullBar;

	public Sprite SimpleBar;

	public Image[] TypeButtons;

	public Color TypeButtonShowColor;

	public Color TypeButtonHideColor;

	public Color TypeButtonSignalColor;

	public Vector3 ShakeAngle;

	private TankSkinController _tankSkin;

	private List<CardChooseField> _cardSlots;

	private List<CardChooseObject> _cards;

	/// <summary>
	/// Hovered drop area, either CardPull, SlotsPull or null; any exit event clears it.
	/// </summary>
	private GameObject _mouseOnPull;

	/// <summary>
	/// Hovered slot, set and cleared through MouseOnSlot in the same way.
	/// </summary>
	private CardChooseField _mouseOnSlot;

	/// <summary>
	/// When true, the slot after the level-opened ones shows as Empty instead of Adunlock.
	/// </summary>
	private bool _adSlotUnblock;

	private ShowType _showType;

	private Sequence _typeButtonSignal;

	/// <summary>
	/// There are two sequences so the dragged card and a conflicting slot can shake at the same
	/// time; ShakeCardObject picks one by seqNum.
	/// </summary>
	private Sequence _cardObjectShake;

	private Sequence _cardObjectShake2;

	/// <summary>
	/// Counts refused attempts to unequip the last machine gun or special gun; on reaching 5 a
	/// popup shows and the count restarts.
	/// </summary>
	private int _cardFailCounter;

	/// <summary>
	/// Last window given a tank skin; RefreshCardsStatic reads it and OnDestroy clears it.
	/// </summary>
	private static CardEquipWindow _instantiate;

	public void Init(TankSkinController tankSkin)
	{
		_tankSkin = tankSkin;
		Init();
		_instantiate = this;
	}

	/// <summary>
	/// Runs once per window and ends hidden, so the first Show slides both panels in.
	/// </summary>
	public override void Init()
	{
		if (!_initialized)
		{
			base.Init();
			SlotsPanel.Init();
			CardsPanel.Init();
			// The hidden position of the slots panel is one panel width to the right; the cards
			// panel hides one panel height lower.
			Vector3 localPosition = SlotsPanel.transform.localPosition;
			Vector3 from = localPosition;
			from.x += SlotsPanel.GetComponent<RectTransform>().sizeDelta.x;
			SlotsPanel.SetShowHidePosition(localPosition, from);
			SlotsPanel.InstantHide();
			localPosition = CardsPanel.transform.localPosition;
			from = localPosition;
			from.y -= CardsPanel.GetComponent<RectTransform>().sizeDelta.y;
			CardsPanel.SetShowHidePosition(localPosition, from);
			CardsPanel.InstantHide();
			// Card objects and slots form fixed pools that Show rebinds each time.
			_cards = CardsParent.GetListOf<CardChooseObject>(true);
			for (int i = 0; i < _cards.Count; i++)
			{
				_cards[i].Init(this);
			}
			_cardSlots = CardSlotsParent.transform.GetListOf<CardChooseField>(true);
			for (int j = 0; j < _cardSlots.Count; j++)
			{
				_cardSlots[j].Init(this);
			}
			CardPull.OnEnter = delegate
			{
				MouseOnPull(CardPull.gameObject, enter: true);
			};
			CardPull.OnExit = delegate
			{
				MouseOnPull(CardPull.gameObject, enter: false);
			};
			SlotsPull.OnEnter = delegate
			{
				MouseOnPull(SlotsPull.gameObject, enter: true);
			};
			SlotsPull.OnExit = delegate
			{
				MouseOnPull(SlotsPull.gameObject, enter: false);
			};
			_initialized = true;
			_adSlotUnblock = false;
			InstantHide();
		}
	}

	/// <summary>
	/// Changes only the filter. For example, Show(5) keeps bought skins and every equipped card
	/// visible.
	/// </summary>
	public void Show(int typeNum)
	{
		_showType = (ShowType)typeNum;
		Refresh();
		RefreshTypeButtons();
	}

	public override void Show()
	{
		if (SolbetiaTutorial.isActive)
		{
			SolbetiaTutorial.instantiate.Step = 4;
			_adSlotUnblock = true;
		}
		// _cards is filled in collection order, and each bought entry i takes CardList.Cards[i],
		// so both lists share the same indexing.
		int cardIndex = 0;
		for (int i = 0; i < StaticData.CardsCollection.Count; i++)
		{
			if (StaticData.CardsCollection[i].Bought)
			{
				_cards[cardIndex++].Show(CardList.Cards[i]);
			}
		}
		while (cardIndex < _cards.Count)
		{
			_cards[cardIndex++].Hide();
		}
		int slotIndex = 0;
		// Levels below zero count as neither open nor locked. Example: levels {0, 5, 10} at player
		// level 5 give openSlotCount 2, so slots 0–1 are Empty, slot 2 is the ad slot and slot 3
		// is Lock showing 10.
		int openSlotCount = Constants.WEAPON_SLOTS_LEVEL.Count(x => x >= 0 && x <= StaticData.PlayerLevel.Value);
		while (slotIndex < openSlotCount)
		{
			_cardSlots[slotIndex++].Show(CardChooseField.FieldState.Empty);
		}
		_cardSlots[slotIndex++].Show((!_adSlotUnblock) ? CardChooseField.FieldState.Adunlock : CardChooseField.FieldState.Empty);
		if (!_adSlotUnblock)
		{
			Amplitude.Instance.logEvent("Video Ad Button Showed", new Dictionary<string, object>
			{
				{
					"Card Slot Unblock",
					1
				}
			});
			// Without the ad slot only openSlotCount cards fit, so one surplus ID is dropped: the
			// newest, unless it is a must-have weapon, in which case the one before it goes.
			if (StaticData.EquipedCards.Count > openSlotCount)
			{
				if (CardList.Cards[StaticData.EquipedCards[StaticData.EquipedCards.Count - 1]].Type == Card.CardType.Weapon && IsMustHaveWeapon(CardList.Cards[StaticData.EquipedCards[StaticData.EquipedCards.Count - 1]].WeaponType))
				{
					StaticData.EquipedCards.RemoveAt(StaticData.EquipedCards.Count - 2);
				}
				else
				{
					StaticData.EquipedCards.RemoveAt(StaticData.EquipedCards.Count - 1);
				}
			}
		}
		for (int j = 0; j < Constants.WEAPON_SLOTS_LEVEL.Length; j++)
		{
			if (Constants.WEAPON_SLOTS_LEVEL[j] > StaticData.PlayerLevel.Value)
			{
				_cardSlots[slotIndex++].Show(CardChooseField.FieldState.Lock, Constants.WEAPON_SLOTS_LEVEL[j]);
			}
		}
		// filledSlotIndex only advances on a placement, so an ID without a card object uses no
		// slot, and placing stops once a non-Empty slot is reached.
		int filledSlotIndex = 0;
		// A snapshot is needed because CardPutToSlot can return a slot's earlier occupant and
		// remove its ID from EquipedCards during this loop.
		int[] equipedCards = StaticData.EquipedCards.ToArray();
		for (int k = 0; k < equipedCards.Length; k++)
		{
			CardChooseObject cardChooseObject = _cards.FirstOrDefault(x => x.Card.ID == equipedCards[k]);
			if (cardChooseObject != null && _cardSlots[filledSlotIndex].State == CardChooseField.FieldState.Empty)
			{
				CardPutToSlot(cardChooseObject, _cardSlots[filledSlotIndex++]);
			}
		}
		Refresh();
		gameObject.SetActive(value: true);
		SlotsPanel.Show();
		CardsPanel.Show();
		RefreshTypeButtons();
		// Sorted after placement so only cards still in the pull are reordered.
		SortPull();
		SolbetiaCamera.MovePositionStatic(SolbetiaCamera.CameraPositionType.TopLeft);
		_active = true;
		_cardFailCounter = 0;
	}

	/// <summary>
	/// Redraws cards without needing a reference to the window, and does nothing before
	/// Init(tankSkin) or after destruction. Only active, visible cards are re-shown; slot occupants
	/// are redrawn through CardPut.
	/// </summary>
	public static void RefreshCardsStatic()
	{
		if (_instantiate == null)
		{
			return;
		}
		for (int i = 0; i < _instantiate._cards.Count; i++)
		{
			if (_instantiate._cards[i].Active && _instantiate.ShowingCard(_instantiate._cards[i].Card.ID))
			{
				_instantiate._cards[i].Show(_instantiate._cards[i].Card);
			}
		}
		for (int j = 0; j < _instantiate._cardSlots.Count; j++)
		{
			if (_instantiate._cardSlots[j].CardObject != null)
			{
				_instantiate._cardSlots[j].CardPut(_instantiate._cardSlots[j].CardObject.Card);
			}
		}
	}

	public void RefreshCards()
	{
		for (int i = 0; i < _cards.Count; i++)
		{
			if (_cards[i].Active)
			{
				_cards[i].Refresh();
			}
		}
	}

	/// <summary>
	/// Equipped cards stay visible whatever the filter, because ShowingCard lets them through.
	/// </summary>
	public void Refresh()
	{
		for (int i = 0; i < _cards.Count; i++)
		{
			if (_cards[i].Active)
			{
				_cards[i].gameObject.SetActive(ShowingCard(_cards[i].Card.ID));
			}
		}
	}

	/// <summary>
	/// The window is deactivated only when the slots panel finishes hiding, via OnHide. In the
	/// tutorial, step 7 moves on to 8 and other steps above 3 fall back to 3.
	/// </summary>
	public override void Hide()
	{
		SlotsPanel.OnHide = delegate
		{
			gameObject.SetActive(value: false);
		};
		SlotsPanel.Hide();
		CardsPanel.Hide();
		SolbetiaCamera.MovePositionStatic(SolbetiaCamera.CameraPositionType.Center);
		_active = false;
		if (SolbetiaTutorial.isActive)
		{
			if (SolbetiaTutorial.instantiate.Step == 7)
			{
				SolbetiaTutorial.instantiate.Step = 8;
			}
			else if (SolbetiaTutorial.instantiate.Step > 3)
			{
				SolbetiaTutorial.instantiate.Step = 3;
			}
		}
	}

	public override void InstantHide()
	{
		SlotsPanel.InstantHide();
		CardsPanel.InstantHide();
		gameObject.SetActive(value: false);
		_active = false;
	}

	public override void InstantShow()
	{
		gameObject.SetActive(value: true);
		SlotsPanel.InstantShow();
		CardsPanel.InstantShow();
		_active = true;
	}

	/// <summary>
	/// Pull order follows CardType enum order, with weapons grouped by WeaponPlace order. Numbering
	/// starts at 1, so child 0 of CardsParent stays first. Casting 0..count-1 needs both enums to
	/// be contiguous from zero.
	/// </summary>
	public void SortPull()
	{
		int siblingIndex = 1;
		int typeCount = Enum.GetValues(typeof(Card.CardType)).Length;
		for (int i = 0; i < typeCount; i++)
		{
			Card.CardType type = (Card.CardType)i;
			if (type == Card.CardType.Weapon)
			{
				int placeCount = Enum.GetValues(typeof(Weapon.WeaponPlace)).Length;
				for (int j = 0; j < placeCount; j++)
				{
					Weapon.WeaponPlace place = (Weapon.WeaponPlace)j;
					for (int k = 0; k < _cards.Count; k++)
					{
						if (_cards[k].CardSlot == null && _cards[k].Card != null && _cards[k].Card.Type == type && WeaponList.WeaponPlace(_cards[k].Card.WeaponType) == place)
						{
							_cards[k].transform.SetSiblingIndex(siblingIndex++);
						}
					}
				}
				continue;
			}
			for (int l = 0; l < _cards.Count; l++)
			{
				if (_cards[l].CardSlot == null && _cards[l].Card != null && _cards[l].Card.Type == type)
				{
					_cards[l].transform.SetSiblingIndex(siblingIndex++);
				}
			}
		}
	}

	public void MouseOnSlot(CardChooseField slot, bool enter)
	{
		_mouseOnSlot = ((!enter) ? null : slot);
	}

	/// <summary>
	/// An exit does not compare the pull, so it clears the field even if another area was entered
	/// first.
	/// </summary>
	public void MouseOnPull(GameObject pull, bool enter)
	{
		_mouseOnPull = ((!enter) ? null : pull);
	}

	/// <summary>
	/// A card from the pull is handled by hover target; a slotted card can move, swap, be
	/// unequipped or snap back.
	/// </summary>
	public void DropCard(CardChooseObject cardObject)
	{
		if (cardObject.CardSlot == null)
		{
			// Dropped anywhere but the slots area, the card goes back to the pull.
			if (_mouseOnPull != SlotsPull.gameObject)
			{
				CardReturnToPull(cardObject);
				return;
			}
			if (_mouseOnSlot != null && _mouseOnSlot.State == CardChooseField.FieldState.Empty)
			{
				// The hovered slot holds the same kind (same non-weapon type, or a weapon of the
				// same place), so it is replaced. CardPutToSlot sends the old card to the pull and
				// the old card's type button flashes.
				if (_mouseOnSlot.CardObject != null && ((cardObject.Card.Type != Card.CardType.Weapon && _mouseOnSlot.CardObject.Card.Type == cardObject.Card.Type) || (_mouseOnSlot.CardObject.Card.Type == Card.CardType.Weapon && cardObject.Card.Type == Card.CardType.Weapon && WeaponList.Items[_mouseOnSlot.CardObject.Card.WeaponType].Place == WeaponList.Items[cardObject.Card.WeaponType].Place)))
				{
					TypeButtonSignal(ConvertCardToShowType(_mouseOnSlot.CardObject.Card));
					CardPutToSlot(cardObject, _mouseOnSlot);
					_mouseOnSlot.WaveIcon();
					return;
				}
				// The card goes into the hovered slot only if some slotted weapon is must-have in
				// another slot, or the dragged card is must-have itself. Otherwise the drop falls
				// through to auto-placing in the first free slot.
				if (_cardSlots.Any(t => (t.CardObject != null && t.CardObject.Card.Type == Card.CardType.Weapon && ((IsMustHaveWeapon(t.CardObject.Card.WeaponType) && t != _mouseOnSlot) || (cardObject.Card.Type == Card.CardType.Weapon && IsMustHaveWeapon(cardObject.Card.WeaponType))))))
				{
					// Only one skin may be equipped; a second one bounces back and both cards
					// shake.
					if (cardObject.Card.Type == Card.CardType.Skin)
					{
						if (_cardSlots.Any(x => x.CardObject != null && x.CardObject.Card.Type == Card.CardType.Skin))
						{
							CardReturnToPull(cardObject);
							ShakeCardObject(cardObject.transform);
							ShakeCardObject(_cardSlots.First(x => x.CardObject != null && x.CardObject.Card.Type == Card.CardType.Skin).transform, 1);
							return;
						}
					}
					// A weapon whose place is already filled bounces back.
					if (cardObject.Card.Type == Card.CardType.Weapon && _cardSlots.Any(t => t.CardObject != null && t.CardObject.Card.Type == Card.CardType.Weapon && WeaponList.Items[t.CardObject.Card.WeaponType].Place == WeaponList.Items[cardObject.Card.WeaponType].Place))
					{
						CardReturnToPull(cardObject);
						ShakeCardObject(cardObject.transform);
						ShakeCardObject(_cardSlots.First(t => t.CardObject != null && t.CardObject.Card.Type == Card.CardType.Weapon && WeaponList.Items[t.CardObject.Card.WeaponType].Place == WeaponList.Items[cardObject.Card.WeaponType].Place).transform, 1);
						return;
					}
					if (_mouseOnSlot.CardObject != null)
					{
						TypeButtonSignal(ConvertCardToShowType(_mouseOnSlot.CardObject.Card));
					}
					CardPutToSlot(cardObject, _mouseOnSlot);
					_mouseOnSlot.WaveIcon();
					return;
				}
			}
			// Auto-place. Adunlock and Lock slots never count as free, so with none Empty and
			// unoccupied the card is rejected.
			if (_cardSlots.Count(x => x.State == CardChooseField.FieldState.Empty && x.CardObject == null) == 0)
			{
				CardReturnToPull(cardObject);
				ShakeCardObject(cardObject.transform);
			}
			else if (cardObject.Card.Type == Card.CardType.Weapon && _cardSlots.Any(t => t.CardObject != null && t.CardObject.Card.Type == Card.CardType.Weapon && WeaponList.Items[t.CardObject.Card.WeaponType].Place == WeaponList.Items[cardObject.Card.WeaponType].Place))
			{
				CardReturnToPull(cardObject);
				ShakeCardObject(cardObject.transform);
				ShakeCardObject(_cardSlots.First(t => t.CardObject != null && t.CardObject.Card.Type == Card.CardType.Weapon && WeaponList.Items[t.CardObject.Card.WeaponType].Place == WeaponList.Items[cardObject.Card.WeaponType].Place).transform, 1);
			}
			else
			{
				CardChooseField emptySlot = _cardSlots.First(x => x.State == CardChooseField.FieldState.Empty && x.CardObject == null);
				CardPutToSlot(cardObject, emptySlot);
				emptySlot.WaveIcon();
			}
			return;
		}
		// From here the dragged card comes from a slot.
		if (_mouseOnPull == CardPull.gameObject)
		{
			// Unequipping is allowed only while another slot still holds a must-have weapon.
			if (_cardSlots.Any(x => x != cardObject.CardSlot && x.CardObject != null && x.CardObject.Card.Type == Card.CardType.Weapon && IsMustHaveWeapon(x.CardObject.Card.WeaponType)))
			{
				CardReturnToPull(cardObject);
				TypeButtonSignal(ConvertCardToShowType(cardObject.Card));
			}
			else
			{
				CardPutToSlot(cardObject, cardObject.CardSlot);
				cardObject.CardSlot.ShakeIcon();
				_cardFailCounter++;
				if (_cardFailCounter == 5)
				{
					PopupWindow.Show(Localizator.s("CardEquipFail_title"), Localizator.s("CardEquipFail_message"), 1);
					_cardFailCounter = 0;
				}
			}
		}
		else if (_mouseOnSlot != null && _mouseOnSlot != cardObject.CardSlot && _mouseOnSlot.State == CardChooseField.FieldState.Empty)
		{
			// Swap. The first put returns the dragged card to the pull, because its old slot still
			// holds it, and moves the occupant there. The second put re-equips the dragged card
			// and appends its ID to EquipedCards.
			if (_mouseOnSlot.CardObject != null)
			{
				cardObject.CardSlot.WaveIcon();
				CardPutToSlot(_mouseOnSlot.CardObject, cardObject.CardSlot);
			}
			CardPutToSlot(cardObject, _mouseOnSlot);
			_mouseOnSlot.WaveIcon();
		}
		else
		{
			CardPutToSlot(cardObject, cardObject.CardSlot);
			cardObject.CardSlot.ShakeIcon();
		}
	}

	/// <summary>
	/// Unlinks both sides, re-sorts the pull and removes the ID with a favorites update. It
	/// reapplies the filter because an unequipped card may no longer pass it.
	/// </summary>
	private void CardReturnToPull(CardChooseObject cardObject)
	{
		cardObject.transform.parent = CardsParent;
		if (cardObject.CardSlot != null)
		{
			cardObject.CardSlot.CardObject = null;
		}
		cardObject.CardSlot = null;
		SortPull();
		if (StaticData.EquipedCards.Contains(cardObject.Card.ID))
		{
			StaticData.EquipedCards.Remove(cardObject.Card.ID);
			StaticData.FavoriteCards.Update(cardObject.Card.ID);
		}
		string equipedList = string.Empty;
		for (int i = 0; i < StaticData.EquipedCards.Count; i++)
		{
			equipedList = equipedList + StaticData.EquipedCards[i] + ", ";
		}
		Debug.Log("StaticData.Equiped: " + equipedList);
		_tankSkin.Refresh();
		Refresh();
	}

	/// <summary>
	/// Any occupant goes back to the pull first. IDs are appended, so EquipedCards keeps equip
	/// order, which Show uses to refill slots and to trim surplus. This method does not re-sort or
	/// re-filter.
	/// </summary>
	private void CardPutToSlot(CardChooseObject cardObject, CardChooseField slot)
	{
		if (slot.CardObject != null)
		{
			CardReturnToPull(slot.CardObject);
		}
		if (cardObject.CardSlot != null)
		{
			cardObject.CardSlot.CardObject = null;
		}
		slot.CardObject = cardObject;
		cardObject.CardSlot = slot;
		cardObject.transform.parent = slot.transform;
		cardObject.transform.position = slot.transform.position;
		if (!StaticData.EquipedCards.Contains(cardObject.Card.ID))
		{
			StaticData.EquipedCards.Add(cardObject.Card.ID);
		}
		string equipedList = string.Empty;
		for (int i = 0; i < StaticData.EquipedCards.Count; i++)
		{
			equipedList = equipedList + StaticData.EquipedCards[i] + ", ";
		}
		Debug.Log("StaticData.Equiped: " + equipedList);
		_tankSkin.Refresh();
	}

	/// <summary>
	/// Re-runs Show so the ad slot is rebuilt as Empty.
	/// </summary>
	public void UnblockAdSlot()
	{
		_adSlotUnblock = true;
		Amplitude.Instance.logEvent("Video Ad Showed", new Dictionary<string, object>
		{
			{
				"Card Slot Unblock",
				1
			}
		});
		Amplitude.Instance.logEvent("CardEquip", new Dictionary<string, object>
		{
			{
				"UnblockAdSlot",
				1
			}
		});
		Show();
	}

	/// <summary>
	/// Adding the delta to the velocity lets the ScrollRect carry on with inertia along x.
	/// </summary>
	public void ScrollCards(Vector2 delta)
	{
		CardsParent.transform.localPosition += new Vector3(delta.x, 0f);
		CardScroll.velocity += new Vector2(delta.x, 0f);
	}

	/// <summary>
	/// Machine gun and special gun places count as must-have; every other place returns false.
	/// </summary>
	private bool IsMustHaveWeapon(Weapon.WeaponType weaponType)
	{
		if (WeaponList.Items[weaponType].Place != Weapon.WeaponPlace.Machinegun)
		{
			return WeaponList.Items[weaponType].Place == Weapon.WeaponPlace.SpecialGun;
		}
		return true;
	}

	/// <summary>
	/// In the tutorial the step becomes 3, whatever Hide set.
	/// </summary>
	public void Back()
	{
		Hide();
		if (!SolbetiaTutorial.isActive)
		{
			MissionChooseWindow.Show();
		}
		else
		{
			SolbetiaTutorial.instantiate.Step = 3;
		}
	}

	/// <summary>
	/// Card IDs are used directly as indices into CardsCollection and CardList.Cards.
	/// </summary>
	private bool ShowingCard(int cardID)
	{
		return StaticData.CardsCollection[cardID].Bought && (_showType == ShowType.All || StaticData.EquipedCards.Contains(cardID) || _showType == ConvertCardToShowType(CardList.Cards[cardID]));
	}

	/// <summary>
	/// Kills any running flash so it cannot overwrite the colors set here.
	/// </summary>
	private void RefreshTypeButtons()
	{
		if (_typeButtonSignal != null)
		{
			_typeButtonSignal.Kill();
		}
		for (int i = 0; i < TypeButtons.Length; i++)
		{
			TypeButtons[i].color = ((i != (int)_showType) ? TypeButtonHideColor : TypeButtonShowColor);
			TypeButtons[i].transform.localScale = Vector3.one;
			if (SolbetiaTutorial.isActive)
			{
				TypeButtons[i].GetComponent<Button>().interactable = false;
			}
		}
	}

	/// <summary>
	/// SpecialGun maps to Maingun; an unmatched type or place gives All.
	/// </summary>
	private ShowType ConvertCardToShowType(Card card)
	{
		switch (card.Type)
		{
		case Card.CardType.Weapon:
			switch (WeaponList.WeaponPlace(card.WeaponType))
			{
			case Weapon.WeaponPlace.Machinegun:
				return ShowType.Machinegun;
			case Weapon.WeaponPlace.SpecialGun:
				return ShowType.Maingun;
			case Weapon.WeaponPlace.Action:
				return ShowType.Action;
			}
			break;
		case Card.CardType.Bonus:
			return ShowType.Bonus;
		case Card.CardType.Skin:
			return ShowType.Skins;
		}
		return ShowType.All;
	}

	/// <summary>
	/// Flashes for 0.5 s to the signal color at scale 1.1, then takes 0.5 s back to the color for
	/// the current filter at scale 1.
	/// </summary>
	private void TypeButtonSignal(ShowType type)
	{
		if (_typeButtonSignal != null)
		{
			_typeButtonSignal.Kill();
		}
		Image image = TypeButtons[(int)type];
		_typeButtonSignal = DOTween.Sequence();
		_typeButtonSignal.Append(image.DOColor(TypeButtonSignalColor, 0.5f));
		_typeButtonSignal.Join(image.transform.DOScale(1.1f, 0.5f));
		_typeButtonSignal.Append(image.DOColor((_showType != type) ? TypeButtonHideColor : TypeButtonShowColor, 0.5f));
		_typeButtonSignal.Join(image.transform.DOScale(1f, 0.5f));
	}

	/// <summary>
	/// Kill(complete: true) finishes the previous shake and runs its rotation reset. The ten steps
	/// alternate sign, going from 1.1×ShakeAngle over 0.107 s at i=0 down to 0.2× over 0.044 s at
	/// i=9.
	/// </summary>
	private void ShakeCardObject(Transform cardObjectTransform, int seqNum = 0)
	{
		Sequence sequence = ((seqNum != 1) ? _cardObjectShake : _cardObjectShake2);
		if (sequence != null)
		{
			sequence.Kill(complete: true);
		}
		if (seqNum == 1)
		{
			_cardObjectShake2 = DOTween.Sequence();
			sequence = _cardObjectShake2;
		}
		else
		{
			_cardObjectShake = DOTween.Sequence();
			sequence = _cardObjectShake;
		}
		for (int i = 0; i < 10; i++)
		{
			float dx = 1f - 0.1f * (i - 1);
			float dt = 1f - 0.07f * (i - 1);
			sequence.Append(cardObjectTransform.DOLocalRotate(ShakeAngle * dx * ((i % 2 != 0) ? (-1) : 1), 0.1f * dt));
		}
		sequence.OnComplete(delegate
		{
			cardObjectTransform.localEulerAngles = Vector3.zero;
		});
	}

	/// <summary>
	/// Clears the static reference so RefreshCardsStatic stops using a destroyed window.
	/// </summary>
	private void OnDestroy()
	{
		_instantiate = null;
	}
}
