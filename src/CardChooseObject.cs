/*
 * Drives a card tile in the equip screen's scrollable list: it shows art, level, new-card marker
 * and upgrade progress from StaticData, and it tells a horizontal scroll from a drag out of the
 * list. A dragged tile is reparented to the window and follows the pointer until
 * CardEquipWindow.DropCard decides where it lands. A press and release within 5 pixels counts as a
 * click and opens the card info window. When the tile sits in a CardChooseField, the slot shows
 * the card and this tile turns invisible. Init must run before Show or any pointer event.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Dordevel;

public class CardChooseObject : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IEndDragHandler, IBeginDragHandler
{
    public Image CardField;
    public Image Icon;
    public Text LevelText;
    public Text Name;
    public GameObject NewCardIcon;
    public CanvasGroup CanvasGroup;
    public Image BarFill;
    public Image UpIcon;
    public Text FillCount;

    [HideInInspector]
    public Card Card;
    private CardChooseField _cardSlot;
    [HideInInspector]
    public CardChooseField CardSlot {
        get
        {
            return _cardSlot;
        }
        set
        {
            _cardSlot = value;

            if (_cardSlot != null)
            {
                _cardSlot.CardPut(Card);
                CanvasGroup.alpha = 0;
                // The tile can receive pointer events again after a drag that turned them off.
                _myForm.raycastTarget = true;
            }
            else
            {
                CanvasGroup.alpha = 1;
            }
        }
    }

    public bool Active { get; private set; }

    /// <summary>
    /// Static, so every tile uses the window from the latest Init.
    /// </summary>
    private static CardEquipWindow _cardEquipWindow;

    private Image _myForm;

    /// <summary>
    /// Screen position at pointer down, used to tell a click (under 5 px of travel) from a drag,
    /// and as the snap-back point.
    /// </summary>
    private Vector2 _clickDistancePoint;

    public void Init(CardEquipWindow cardEquipWindow)
    {
        _cardEquipWindow = cardEquipWindow;
        _myForm = GetComponent<Image>();
        Active = false;
    }

    public void Show(Card card)
    {
        Card = card;

        // The "new" marker shows for bought cards that StaticData.ShowedBoughtCards does not yet
        // mark as seen.
        NewCardIcon.SetActive(StaticData.CardsCollection[Card.ID].Bought && !StaticData.ShowedBoughtCards[Card.ID]);

        CardField.sprite = CardList.CardFields[Card.RareType];

        Icon.sprite = Card.Icon;

        Name.text = Card.Name.s();

        if (Card.Type == global::Card.CardType.Skin)
        {
            LevelText.gameObject.SetActive(false);
        }
        else
        {
            LevelText.gameObject.SetActive(true);
            LevelText.text = StaticData.CardsCollection[Card.ID].Level.ToString();
        }

        // Skins and max-level cards show a full bar labelled MAX with no upgrade marker.
        if (StaticData.CardsCollection[Card.ID].Level == Constants.CARD_MAX_LEVEL || Card.Type == global::Card.CardType.Skin)
        {
            BarFill.sprite = _cardEquipWindow.FullBar;
            BarFill.fillAmount = 1;
            FillCount.text = "MAX";
            UpIcon.gameObject.SetActive(false);
        }
        else
        {
            // Progress is owned copies over the count needed at this level. For example, 3 of 4
            // gives 0.75. Counts over the threshold give values above 1, which Image clamps to a
            // full bar.
            BarFill.fillAmount = (float) StaticData.CardsCollection[Card.ID].Count/Constants.CARD_LEVEL_COUNT[StaticData.CardsCollection[Card.ID].Level-1];
            if (StaticData.CardsCollection[Card.ID].Count >= Constants.CARD_LEVEL_COUNT[StaticData.CardsCollection[Card.ID].Level - 1])
            {
                BarFill.sprite = _cardEquipWindow.FullBar;
                // Once the threshold is reached, the label shows the threshold twice, such as
                // "4/4", even if more copies are owned.
                FillCount.text = Constants.CARD_LEVEL_COUNT[StaticData.CardsCollection[Card.ID].Level - 1] + "/" +
                                 Constants.CARD_LEVEL_COUNT[StaticData.CardsCollection[Card.ID].Level - 1];

                UpIcon.gameObject.SetActive(true);
            }
            else
            {
                BarFill.sprite = _cardEquipWindow.SimpleBar;
                FillCount.text = StaticData.CardsCollection[Card.ID].Count + "/" +
                                 Constants.CARD_LEVEL_COUNT[StaticData.CardsCollection[Card.ID].Level - 1];

                UpIcon.gameObject.SetActive(false);
            }

            
        }


        gameObject.SetActive(true);
        Active = true;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        Active = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
        // While the tile is still a child of the list, movement that is mostly horizontal scrolls
        // the list. A delta of (10, 3) scrolls because |dy| < 8. A delta of (20, 10) has a ratio
        // of 0.5, so it lifts the card out. So does (5, 12).
        if (transform.parent == _cardEquipWindow.CardsParent)
        {
            if (Mathf.Abs(eventData.delta.y) < 8 || (Mathf.Abs(eventData.delta.x) > 8 && Mathf.Abs(eventData.delta.y/eventData.delta.x) < 0.4f))
            {
                _cardEquipWindow.ScrollCards(eventData.delta);
            }
            else
            {
                transform.parent = _cardEquipWindow.transform;

                transform.position = eventData.position;

                // Stops the carried image from catching pointer raycasts while it follows the
                // pointer.
                _myForm.raycastTarget = false;
            }
        }
        else
        {
            transform.position = eventData.position;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // More than 5 px from the press point is treated as a real drop. A raycastTarget still
        // false means the card was lifted, so the drop sound plays.
        if ((eventData.position - _clickDistancePoint).magnitude > 5)
        {
            _cardEquipWindow.DropCard(this);
            if(!_myForm.raycastTarget)
            {
                SoundManager.Play("card_drop");
            }
        }
        else
        {
            transform.position = _clickDistancePoint;
        }

        _myForm.raycastTarget = true;

        if (SolbetiaTutorial.isActive)
        {
            // The tutorial moves to step 4 while fewer than two cards are equipped, otherwise to
            // step 5.
            SolbetiaTutorial.instantiate.Step = StaticData.EquipedCards.Count < 2 ? 4 : 5;
        }

        _startDrag = false;

        if (_cardSlot != null)
        {
            CanvasGroup.alpha = 0;
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // A tile that is not in the list, such as one released from a slot, is lifted at once
        // without the scroll test.
        if (transform.parent != _cardEquipWindow.CardsParent)
        {
            transform.parent = _cardEquipWindow.transform;

            transform.position = eventData.position;

            _myForm.raycastTarget = false;
        }

        if (!_startDrag && _cardSlot != null)
        {
            // Picking up a slotted card clears the slot's icon and makes this tile visible to
            // carry.
            _cardSlot.CardGet();
            CanvasGroup.alpha = 1;
        }

        SoundManager.Play("card_pick");
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        _clickDistancePoint = eventData.position;
    }

    private bool _startDrag;
    public void OnPointerUp(PointerEventData eventData)
    {
        if ((eventData.position - _clickDistancePoint).magnitude < 5 && Card != null)
        {
            // The unseen flag is read before the info window opens; for a card unseen until then,
            // the equip window is shown again after it.
            bool wasNew = !StaticData.ShowedBoughtCards[Card.ID];
            CardInfoWindow.ShowStatic(Card);
            if (wasNew)
            {
                _cardEquipWindow.Show();
            }
        }
        _startDrag = false;
    }

    /// <summary>
    /// Updates only the new marker and level text; the progress bar keeps the values from Show.
    /// </summary>
    public void Refresh()
    {
        NewCardIcon.SetActive(StaticData.CardsCollection[Card.ID].Bought && !StaticData.ShowedBoughtCards[Card.ID]);
        
        if (Card.Type != global::Card.CardType.Skin)
        {
            LevelText.text = StaticData.CardsCollection[Card.ID].Level.ToString();
        }
    }
}
