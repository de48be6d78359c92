/*
 * Fills one row of the quest list from a Quest: its description, its reward, a type icon, and
 * either a progress bar or a complete button. Sprites and colours come from a QuestPanel handed in
 * through Init and kept in a static field shared by every row, so Init must have run on some row
 * before any Show. Pressing the complete button passes the shown quest back to that panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestField : MonoBehaviour
{
    public Text Description;
    public Text Count;
    public Image Icon;
    public Image FillProgres;
    public Text RewardCount;
    public Image RewardIcon;

    public Button CompleteButton;
    public GameObject Progress;

    private Quest _quest;
    /// <summary>
    /// Static, so the most recent Init call on any row sets the panel for all rows.
    /// </summary>
    private static QuestPanel _questPanel;

    public void Init(QuestPanel questPanel)
    {
        _questPanel = questPanel;
    }

    public void Show(Quest quest)
    {
        _quest = quest;
        Description.text = QuestList.QuestDescription(quest);
        // A quest with a money reward shows its amount and currency icon; otherwise the reward is
        // the chest at index RewardChest, shown with no count.
        if (quest.RewardMoney != null)
        {
            RewardCount.text = quest.RewardMoney.Value.ToString("F0");
            RewardIcon.sprite = quest.RewardMoney.Type != PlayerInfo.Param.PremiumMoney ? _questPanel.SilverIcon : _questPanel.GoldIcon;
        }
        else
        {
            RewardCount.text = string.Empty;
            RewardIcon.sprite = ChestList.Chests[quest.RewardChest].IconSmall;
        }
        
        // Quest types not listed below leave Icon's sprite unchanged from the previous Show.
        switch (quest.Type)
        {
            case Quest.QuestType.EnemyKill:
            case Quest.QuestType.DestroyObject:
            case Quest.QuestType.SpecificEnemyKill:
            case Quest.QuestType.EnemyKillWithWeapon:
            case Quest.QuestType.DuelKill:
            case Quest.QuestType.SpecificDuelKill:
                Icon.sprite = _questPanel.KillIcon;
                break;
            case Quest.QuestType.MissionComplete:
            case Quest.QuestType.MissionWon:
            case Quest.QuestType.MissionStart:
            case Quest.QuestType.DuelStart:
            case Quest.QuestType.DuelWon:
                Icon.sprite = _questPanel.MissionIcon;
                break;
            case Quest.QuestType.CollectHealth:
            case Quest.QuestType.CaseOpen:
            case Quest.QuestType.CardLevelUp:
            case Quest.QuestType.CardUsed:
            case Quest.QuestType.LevelGet:
                Icon.sprite = _questPanel.OtherIcon;
                break;
        }

        if (!quest.Complete)
        {
            Progress.SetActive(true);
            CompleteButton.gameObject.SetActive(false);
            Count.text = QuestList.QuestProgress(quest);
            // Image.fillAmount clamps to the range 0 to 1, so progress past the target still shows
            // a full bar.
            FillProgres.fillAmount = quest.Value/quest.TargetValue;
            Icon.color = _questPanel.NormalColor;
        }
        else
        {
            Progress.SetActive(false);
            CompleteButton.gameObject.SetActive(true);
            Icon.color = _questPanel.CompleteColor;
        }

        gameObject.SetActive(true);
    }

    public void Complete()
    {
        // Does nothing until Show has given this row a quest.
        if (_quest == null) return;
        _questPanel.QuestComplete(_quest);
    }
}
