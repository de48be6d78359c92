/*
 * Shows one popup describing one of four items: gold, silver, a free chest or a battle chest. Each
 * static entry point finds or creates the single instance in _instantiate and then calls the
 * matching instance method. That method resets every optional part through DisableAll, fills the
 * texts from Localizator, turns on only the parts its item needs, and calls Show. Show and Hide
 * share one DOTween sequence, so each call kills whatever animation is still running. Both
 * animations run on unscaled time, so they play while the game is paused.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class InfoWindow : MonoBehaviour
{
    /// <summary>
    /// Set by Awake or GenerateWindow and cleared in OnDestroy; every static Show method depends on
    /// it.
    /// </summary>
    static InfoWindow _instantiate;
    public Transform Window;
    public Image GoldIcon;
    public Image SilverIcon;
    public Image FreeChestIcon;
    public Image BattleChestIcon;

    public Text Name;
    public Text Description;
    public GameObject Money;
    public GameObject FreeChest;
    public GameObject BattleChest;

    public GameObject SilverMoney;
    public GameObject GoldMoney;
    public Text MedalHave;

    /// <summary>
    /// Becomes true as soon as Show starts and false as soon as Hide starts, not when the fade
    /// ends.
    /// </summary>
    public bool isActive { get; private set; }

    /// <summary>
    /// Holds the one running show or hide sequence, so a new call can kill it before building its
    /// own.
    /// </summary>
    Sequence _showSequence;
    CanvasGroup _canvasGroup;

    void Awake()
    {
        _instantiate = this;
        // The null check stops a second CanvasGroup being added when GenerateWindow attached one
        // before this object first became active.
        if (_canvasGroup == null)
            _canvasGroup = gameObject.AddComponent<CanvasGroup>();
        // Starts the window hidden: alpha and scale tween to zero, and the object deactivates when
        // the tween completes.
        Hide();
    }

    public static void ShowGoldStatic()
    {
        if (_instantiate == null)
        {
            GenerateWindow();
        }
        _instantiate.ShowGold();
    }

    public void ShowGold()
    {
        // Clears parts left on by a previous item so they don't show through under this one.
        DisableAll();
        GoldIcon.gameObject.SetActive(true);
        Name.text = Localizator.s("GoldMoney");
        Description.text = Localizator.s("PremiumMoney");
        // DisableAll hides the description, and only the two money variants turn it back on.
        Description.gameObject.SetActive(true);
        Money.SetActive(true);
        GoldMoney.SetActive(true);
        Show();
    }

    public static void ShowSilverStatic()
    {
        if (_instantiate == null)
        {
            GenerateWindow();
        }
        _instantiate.ShowSilver();
    }

    public void ShowSilver()
    {
        DisableAll();
        SilverIcon.gameObject.SetActive(true);
        Name.text = Localizator.s("SilverMoney");
        Description.text = Localizator.s("IngameMoney");
        Description.gameObject.SetActive(true);
        Money.SetActive(true);
        SilverMoney.SetActive(true);
        Show();
    }

    public static void ShowFreeChestStatic()
    {
        if (_instantiate == null)
        {
            GenerateWindow();
        }
        _instantiate.ShowFreeChest();
    }

    public void ShowFreeChest()
    {
        DisableAll();
        FreeChestIcon.gameObject.SetActive(true);
        Name.text = Localizator.s("FreeCase");
        FreeChest.SetActive(true);
        Show();
    }

    public static void ShowBattleChestStatic()
    {
        if (_instantiate == null)
        {
            GenerateWindow();
        }
        _instantiate.ShowBattleChest();
    }

    public void ShowBattleChest()
    {
        DisableAll();
        BattleChestIcon.gameObject.SetActive(true);
        Name.text = Localizator.s("BattleCase");
        BattleChest.SetActive(true);
        // Builds the localized "youhave" text, a space, the medal count, a slash and the required
        // total. For example, 3 medals against a requirement of 5 ends in "3/5".
        MedalHave.text = Localizator.s("youhave") + " " + PlayerInfo.Get(PlayerInfo.Param.MissionCompleteMedal) + "/" + Constants.BATTLE_CASE_MEDALS;
        Show();
    }

    /// <summary>
    /// Name, Window and MedalHave are left untouched here, so each item method must set Name
    /// itself.
    /// </summary>
    void DisableAll()
    {
        GoldIcon.gameObject.SetActive(false);
        SilverIcon.gameObject.SetActive(false);
        FreeChestIcon.gameObject.SetActive(false);
        BattleChestIcon.gameObject.SetActive(false);
        Description.gameObject.SetActive(false);
        Money.SetActive(false);
        BattleChest.SetActive(false);
        FreeChest.SetActive(false);
        GoldMoney.SetActive(false);
        SilverMoney.SetActive(false);
    }

    private static void GenerateWindow()
    {
        // Reuses a window already in the scene before loading the prefab;
        // GetComponentInChildren(true) also finds the component on an inactive child.
        _instantiate = FindObjectOfType<InfoWindow>();
        if (_instantiate == null)
        {
            GameObject go = Instantiate(Resources.Load("Prefab/InfoWindow")) as GameObject;

            _instantiate = go.GetComponentInChildren<InfoWindow>(true);
        }
        // Awake has not run yet if the loaded object is inactive, so the CanvasGroup may still be
        // missing at this point.
        if (_instantiate._canvasGroup == null)
        {
            _instantiate._canvasGroup = _instantiate.gameObject.AddComponent<CanvasGroup>();
        }
        // Zero alpha and zero scale make the first Show animate in from fully hidden.
        _instantiate._canvasGroup.alpha = 0;
        _instantiate.Window.localScale = Vector3.zero;
    }

    public void Show()
    {
        // Activation comes first; on a first activation Awake runs here, and the Hide it starts is
        // killed just below.
        gameObject.SetActive(true);
        if (_showSequence != null)
        {
            _showSequence.Kill();
        }
        _showSequence = DOTween.Sequence();
        // Join starts the scale at the same moment as the appended fade, so both run together over
        // 0.3 seconds.
        _showSequence.Append(_canvasGroup.DOFade(1f, 0.3f));
        _showSequence.Join(Window.DOScale(1, 0.3f));
        // Unscaled time lets the popup animate even when Time.timeScale is zero.
        _showSequence.SetUpdate(true);
        _showSequence.Play();
        isActive = true;
    }

    public void Hide()
    {
        if (_showSequence != null)
        {
            _showSequence.Kill();
        }
        _showSequence = DOTween.Sequence();
        _showSequence.Append(_canvasGroup.DOFade(0f, 0.3f));
        _showSequence.Join(Window.DOScale(0, 0.3f));
        // Deactivation waits for the fade-out. If Show kills this sequence first, the callback
        // never runs and the object stays active.
        _showSequence.OnComplete(() => { gameObject.SetActive(false); });
        _showSequence.SetUpdate(true);
        _showSequence.Play();

        isActive = false;
    }

    void OnDestroy()
    {
        // Clearing the reference makes the next static call find or load a window instead of using
        // a destroyed one.
        _instantiate = null;
    }
}
