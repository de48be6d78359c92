/*
 * Shows one selectable mission: its icon, its name, its recommended cards, and a lock overlay when
 * the player's level is below the mission's requirement. Init must run before Show, because Show
 * uses the card slots collected from CardsPull.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MissionChooseField : MonoBehaviour
{
	public Mission Mission { get; private set; }
	
	public Image Icon;
	public Text Name;
	public Transform CardsPull;
	public Image BlockImage;
	public Text BlockText;
	public Text BlockDescrText;

	private List<MissionChooseCardObject> _cardObjects;
	
	public void Init()
	{
		_cardObjects = CardsPull.GetListOf<MissionChooseCardObject>();
	}

	public void Show(Mission mission)
	{
		Mission = mission;
		Icon.sprite = Mission.Icon;
		Name.text = Localizator.s(Mission.Name);

		// Slots beyond the number of recommended cards are hidden; recommended cards beyond the
		// number of slots are not shown.
		for (int i = 0; i < _cardObjects.Count; i++)
		{
			if ( i < Mission.RecommendedCards.Length )
			{
				_cardObjects[i].Show(CardList.Cards[Mission.RecommendedCards[i]]);
			}
			else
			{
				_cardObjects[i].Hide();
			}
		}

		// A player whose level equals LevelReq is not blocked. The "##" in the localized text is
		// replaced by the required level.
		if ( mission.LevelReq > StaticData.PlayerLevel.Value )
		{
			BlockText.text = mission.LevelReq.ToString();
			BlockDescrText.text = Localizator.s("GainLevelToUnlock").Replace("##", mission.LevelReq.ToString());
			BlockImage.gameObject.SetActive(true);
		}
		else
		{
			BlockImage.gameObject.SetActive(false);
		}
	}
}
