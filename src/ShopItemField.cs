/*
 * Displays one shop entry, either as a regular field or as a card, and forwards taps to the owning
 * ShopWindow with the index given in Show. Init must run before Show, because Show moves the price
 * label relative to the position Init cached. A pointer that moves 5 units or more between down
 * and up, as when scrolling, does not count as a click.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ShopItemField : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
  public GameObject Field;
  public Text Name;
  public Image Image;
  public Text Description;
  public Image DescriptionIcon;
  public Text Price;
  public Image AdIcon;
  public Image MoneyIcon;
  public Image CardField;
  public Image CardImage;
  public Text CardName;

  private ShopWindow _shopWindow;
  private int _num;
  private RectTransform _priceRectTransform;
  private Vector2 _pricePosition;
  private Vector2 _clickDistancePoint;

  public void Init(ShopWindow shopWindow)
  {
    this._shopWindow = shopWindow;
    this._priceRectTransform = this.Price.GetComponent<RectTransform>();
    // Restored in Show whenever a money icon is displayed.
    this._pricePosition = this._priceRectTransform.anchoredPosition;
  }

  public void Show(
    int num,
    string name,
    Sprite image,
    string description,
    Sprite descriptionSprite,
    string price,
    Sprite priceSprite,
    bool card = false,
    Sprite cardField = null)
  {
    this._num = num;
    this.CardField.gameObject.SetActive(card);
    this.Field.gameObject.SetActive(!card);
    // Without a frame sprite, the frame for the Simple rarity is used.
    if (card)
      this.CardField.sprite = cardField != null ? cardField : CardList.CardFields[Card.CardRare.Simple];
    // Name and image go to the card widgets in card mode and to the regular ones otherwise; a null
    // or empty value hides that widget.
    if (string.IsNullOrEmpty(name))
    {
      (!card ? this.Name : this.CardName).gameObject.SetActive(false);
    }
    else
    {
      (!card ? this.Name : this.CardName).gameObject.SetActive(true);
      (!card ? this.Name : this.CardName).text = name;
    }
    if (image == null)
    {
      (!card ? this.Image : this.CardImage).gameObject.SetActive(false);
    }
    else
    {
      (!card ? this.Image : this.CardImage).sprite = image;
      (!card ? this.Image : this.CardImage).gameObject.SetActive(true);
    }
    if (string.IsNullOrEmpty(description))
    {
      this.Description.gameObject.SetActive(false);
      this.DescriptionIcon.gameObject.SetActive(false);
    }
    else
    {
      this.Description.gameObject.SetActive(true);
      this.Description.text = description;
      if (descriptionSprite != null)
      {
        this.DescriptionIcon.sprite = descriptionSprite;
        this.DescriptionIcon.gameObject.SetActive(true);
      }
      else
        this.DescriptionIcon.gameObject.SetActive(false);
    }
    // An empty price or "0" shows the ad icon instead of the price and money icon.
    if (price == string.Empty || price == "0")
    {
      this.AdIcon.gameObject.SetActive(true);
      this.MoneyIcon.gameObject.SetActive(false);
      this.Price.gameObject.SetActive(false);
    }
    else
    {
      this.AdIcon.gameObject.SetActive(false);
      this.Price.gameObject.SetActive(true);
      this.Price.text = price;
      // The position is reset on every call because an earlier call without a sprite may have
      // moved the label to x 0.
      if (priceSprite != null)
      {
        this._priceRectTransform.anchoredPosition = this._pricePosition;
        this.MoneyIcon.sprite = priceSprite;
        this.MoneyIcon.gameObject.SetActive(true);
      }
      else
      {
        this._priceRectTransform.anchoredPosition = new Vector2(0.0f, this._priceRectTransform.anchoredPosition.y);
        this.MoneyIcon.gameObject.SetActive(false);
      }
    }
  }

  public void Buy()
  {
    this._shopWindow.Buy(this._num);
  }

  public void OnPointerDown(PointerEventData eventData)
  {
    this._clickDistancePoint = eventData.position;
  }

  public void OnPointerUp(PointerEventData eventData)
  {
    // Example: down at (100, 100) and up at (103, 104) is a distance of 5, so there is no click;
    // up at (102, 102) is about 2.8, so ClickField runs.
    if ((eventData.position - this._clickDistancePoint).magnitude >= 5f)
      return;
    this._shopWindow.ClickField(this._num);
  }
}
