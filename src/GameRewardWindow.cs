/*
 * The end-of-battle window, the fuller successor of GameWonWindow: the result, the battle's
 * stats and, for a win, a MissionCompleteMedal and maybe the mission's reward chest put into a
 * free chest slot. The game is paused while it shows; Retry restarts the level, Home goes back
 * to Solbetia.
 */
using System;
using System.Text;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class GameRewardWindow : MonoBehaviour
{
    private static GameRewardWindow instance;

    public Transform Window;
    public Text HeadText;
    public Text MessageText;
    public Text StatsText;
    public GameObject Medal;
    public Image ChestIcon;

    Sequence _showSequence;
    CanvasGroup _canvasGroup;

    void Awake()
    {
        instance = this;
        _canvasGroup = GetComponent<CanvasGroup>();
        if (_canvasGroup == null)
        {
            _canvasGroup = gameObject.AddComponent<CanvasGroup>();
        }
    }

    static void CheckInstance()
    {
        if (instance == null)
        {
            instance = FindObjectOfType<GameRewardWindow>();
            if (instance == null)
            {
                instance = Instantiate(Resources.Load("Prefab/Game/Windows/GameRewardWindow") as GameObject).GetComponent<GameRewardWindow>();
            }
        }
    }

    void OnDestroy()
    {
        instance = null;
    }

    public static void ShowLose(string message)
    {
        CheckInstance();
        instance.Show("MissionFailed", message, false);
    }

    public static void ShowWon()
    {
        CheckInstance();
        instance.Show("MissionComplete", string.Empty, true);
    }

    public static void ShowDuelDraw()
    {
        CheckInstance();
        instance.Show("DuelDraw", string.Empty, false);
    }

    public static void ShowDuelWon()
    {
        CheckInstance();
        instance.Show("DuelWon", string.Empty, true);
    }

    public static void ShowDuelLose()
    {
        CheckInstance();
        instance.Show("DuelLose", string.Empty, false);
    }

    void Show(string head, string message, bool won)
    {
        Time.timeScale = 0f;
        HeadText.text = Localizator.s(head).ToUpper();
        MessageText.text = message;
        StatsText.text = GetStatsText(GameController.GameStatsCounter);

        int chest = won ? GiveWinReward(MissionData.Missions[StaticData.CurrentMission]) : -1;
        Medal.SetActive(won);
        ChestIcon.gameObject.SetActive(chest >= 0);
        if (chest >= 0)
        {
            ChestIcon.sprite = ChestList.Chests[chest].Icon;
        }
        StaticData.Save();

        gameObject.SetActive(true);
        if (_showSequence != null)
        {
            _showSequence.Kill();
        }
        _canvasGroup.alpha = 0f;
        Window.localScale = Vector3.zero;
        _showSequence = DOTween.Sequence();
        _showSequence.Append(_canvasGroup.DOFade(1f, 0.3f));
        _showSequence.Join(Window.DOScale(1, 0.3f));
        _showSequence.SetUpdate(true);
        _showSequence.Play();
    }

    /// <summary>
    /// One line for each stat above zero.
    /// </summary>
    public static string GetStatsText(GameStatsCounter stats)
    {
        StringBuilder text = new StringBuilder();
        foreach (var stat in stats.GetAllStats())
        {
            if (stat.Value > 0)
            {
                text.AppendLine(Localizator.s(stat.Key.ToString()) + ": " + stat.Value.ToString("F0"));
            }
        }
        return text.ToString();
    }

    /// <summary>
    /// Adds a medal and puts the mission's reward chest, if one drops and a slot is free, into
    /// StaticData.CurrentChests; returns that chest's ID, or -1.
    /// </summary>
    public static int GiveWinReward(Mission mission)
    {
        PlayerInfo.Add(PlayerInfo.Param.MissionCompleteMedal, 1);
        int chest = RollChest(mission);
        if (chest >= 0 && PutChest(chest) < 0)
        {
            chest = -1;
        }
        return chest;
    }

    /// <summary>
    /// The first of the mission's reward chests that passes its Chance, or -1.
    /// </summary>
    public static int RollChest(Mission mission)
    {
        if (mission.RewardChests == null)
        {
            return -1;
        }
        for (int i = 0; i < mission.RewardChests.Length; i++)
        {
            if (Random.value <= mission.RewardChests[i].Chance)
            {
                return mission.RewardChests[i].Chest.ID;
            }
        }
        return -1;
    }

    /// <summary>
    /// Puts the chest into the first empty slot, ready after its TimeToOpen; returns the slot, or
    /// -1 when all are taken.
    /// </summary>
    public static int PutChest(int chestID)
    {
        int slot = Array.IndexOf(StaticData.CurrentChests, -1);
        if (slot < 0)
        {
            return -1;
        }
        StaticData.CurrentChests[slot] = chestID;
        StaticData.CurrentChestsReadyTime[slot] = SynchronizedTime.Time.AddSeconds(ChestList.Chests[chestID].TimeToOpen);
        return slot;
    }

    public void Retry()
    {
        Hide();
        GameController.instance.StartLevel();
    }

    public void Home()
    {
        Time.timeScale = 1f;
        GameController.instance.Solbetia();
    }

    public void Hide()
    {
        Time.timeScale = 1f;
        if (_showSequence != null)
        {
            _showSequence.Kill();
        }
        _showSequence = DOTween.Sequence();
        _showSequence.Append(_canvasGroup.DOFade(0f, 0.3f));
        _showSequence.Join(Window.DOScale(0, 0.3f));
        _showSequence.OnComplete(() => { gameObject.SetActive(false); });
        _showSequence.SetUpdate(true);
        _showSequence.Play();
    }
}
