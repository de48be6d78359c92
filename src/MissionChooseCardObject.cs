/*
 * One recommended-card slot. Show fills it from a card and keeps that card, Hide clears it, and
 * ShowInfo opens the card info window only while a card is kept.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionChooseCardObject : MonoBehaviour
{
	public Image CardField;
	public Image Icon;
	public Text Name;
	public Text LevelText;

	private Card _card;
	
	public void Show(Card card)
	{	
		_card = card;
		CardField.sprite = CardList.CardFields[_card.RareType];
		Icon.sprite = _card.Icon;
		Name.text = Localizator.s(_card.Name);
		LevelText.text = "1";
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		_card = null;
		gameObject.SetActive(false);
	}

	public void ShowInfo()
	{
		if (_card == null)
			return;
		
		CardInfoWindow.ShowStatic(_card);
	}
}
