/*
 * Shows a single end-of-level window that pauses the game, lists nonzero stats from
 * GameStatsCounter and offers a two-step button that leads to a level restart. The static Show
 * finds the instance in the scene or instantiates it from Resources, then fills the texts. Hide
 * restores normal time.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class GameWonWindow : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so a destroyed window is looked up again rather than
    /// reused.
    /// </summary>
    private static GameWonWindow instance;

    public Text HeadText;
    public Text MessageText;
    public Button NextButton;
    public Text NextButtonText;

    GameStatsCounter _gameStatsCounter;

    void Awake()
    {
        instance = this;
    }

    static void CheckInstance()
    {
        if (instance == null)
        {
            GenerateWindow();
        }
    }

    static void GenerateWindow()
    {
        instance = FindObjectOfType<GameWonWindow>();
        if (instance == null)
        {
            instance = Instantiate(Resources.Load("Prefab/Game/Windows/GameWonWindow") as GameObject).GetComponent<GameWonWindow>();
        }

    }

    void OnDestroy()
    {
        instance = null;
    }

    static public void Show(GameStatsCounter gameStatsCounter)
    {
        CheckInstance();
        instance._gameStatsCounter = gameStatsCounter;
        instance.Show();
    }

    void Show()
    {
        // Freezes scaled time until Hide sets it back to 1.
        Time.timeScale = 0f;
        HeadText.text = "Congratulations!".ToUpper() + '\n' + "Mission complete";
        StringBuilder message = new StringBuilder();
        if (_gameStatsCounter.GetStats(GameStatsCounter.StatType.BuildingsDestroyed) > 0)
        {
            message.AppendLine("Buildings destroyed: " + _gameStatsCounter.GetStats(GameStatsCounter.StatType.BuildingsDestroyed));
        }
        if (_gameStatsCounter.GetStats(GameStatsCounter.StatType.VechiclesDestroyed) > 0)
        {
            message.AppendLine("Vechicles destroyed: " + _gameStatsCounter.GetStats(GameStatsCounter.StatType.VechiclesDestroyed));
        }
        if (_gameStatsCounter.GetStats(GameStatsCounter.StatType.MoneyGain) > 0)
        {
            message.AppendLine("Money received: " + _gameStatsCounter.GetStats(GameStatsCounter.StatType.MoneyGain));
        }
        // When buildings, vehicles and money are all zero, a fallback line is shown instead of an
        // empty message.
        if (message.Length == 0)
        {
            message.Append("You are peacemaker!");
        }
        MessageText.text = message.ToString();
        NextButtonText.text = "Next";
        // Listeners are replaced, not added, so repeated Show calls do not stack ShowSecond
        // handlers.
        NextButton.onClick.RemoveAllListeners();
        NextButton.onClick.AddListener(ShowSecond);
        gameObject.SetActive(true);
    }

    void ShowSecond()
    {
        MessageText.text = "You have no choice";
        NextButtonText.text = "Restart";
        NextButton.onClick.RemoveAllListeners();
        // The second click restarts the level and hides the window, which also resumes time.
        NextButton.onClick.AddListener(() => { GameController.instance.StartLevel(); Hide(); });
    }

    static public void Hide()
    {
        Time.timeScale = 1f;
        instance.gameObject.SetActive(false);
    }
}
