/*
 * Offers to pay gold instead of a missing price, shows the gold cost and charges it on
 * confirmation. The static Show overloads find or create the single instance. ShowWindow then
 * stores the price and both callbacks for Buy to use later. The gold cost is the price value times
 * Constants.MONEY_EXCHANGE_KOEF, truncated to an int, with a result of 0 raised to 1. Show and
 * Hide fade a CanvasGroup on unscaled time and share one tween.
 */
using UnityEngine;
using DG.Tweening;
using System;
using UnityEngine.UI;

public class MoneyExchangeWindow : MonoBehaviour
{
    static MoneyExchangeWindow instance;
    public Text HeadText;
    public Text Message;
    public Button ConfirmButton;
    public Text ConfirmButtonText;
    public Text PriceText, PriceQuest;
    public Image PriceIcon;
    private Tween _showTween;
    public bool isActive { get; private set; }
    public Action OnShow;
    public Action OnHide;
    private CanvasGroup _canvasGroup;
    private Price _price;
    /// <summary>
    /// Set by ShowWindow and called by Buy, so each new Show replaces the callbacks of the one
    /// before.
    /// </summary>
    Action _onBuy, _onNotEnoughGold;
    private static void GenerateWindow()
    {
        instance = FindObjectOfType<MoneyExchangeWindow>();
        if (instance == null)
        {
            GameObject go = Instantiate(Resources.Load("Prefab/MoneyExchangeWindow")) as GameObject;

            // This window looks up the component on the prefab root only, not on its children.
            instance = go.GetComponent<MoneyExchangeWindow>();
        }

        // Init hides the window at once, so the fade that follows starts from zero.
        instance.Init();
    }

    public static void HideStatic()
    {
        if (instance != null)
        {
            instance.Hide();
        }
    }

    public void Init()
    {
        _canvasGroup = GetComponent<CanvasGroup>();
        if (_canvasGroup == null)
        {
            _canvasGroup = gameObject.AddComponent<CanvasGroup>();
        }
        isActive = false;
        _canvasGroup.alpha = 0;
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
        if (_showTween != null)
        {
            _showTween.Kill(false);
        }
        // OnShow fires only after the fade-in completes, not when Show is called.
        _showTween = _canvasGroup.DOFade(1f, 0.3f).SetUpdate(true).OnComplete(() => { if (OnShow != null) OnShow(); });
        isActive = true;
    }

    public void Hide()
    {
        if (_showTween != null)
        {
            _showTween.Kill(false);
        }
        _showTween = _canvasGroup.DOFade(0f, 0.3f).SetUpdate(true).OnComplete(() =>
        {
            // OnHide runs before the object deactivates, and only if this fade is not killed by a
            // later Show.
            if (OnHide != null) OnHide();
            gameObject.SetActive(false);
        });

        isActive = false;
    }

    public static void Show(string title, string message, Price price, Action onBuy, Action onNotEnoughGold = null)
    {
        if (instance == null)
        {
            GenerateWindow();
        }
        instance.ShowWindow(title, message, price, onBuy, onNotEnoughGold);
    }

    public static void Show(Price price, Action onBuy, Action onNotEnoughGold = null)
    {
        if (instance == null)
        {
            GenerateWindow();
        }
        // This overload fills the title and message from fixed localization keys.
        instance.ShowWindow(Localizator.s("no_money_message"), Localizator.s("BuyFor"), price, onBuy, onNotEnoughGold);
    }

    private void ShowWindow(string title, string message, Price price, Action onBuy, Action onNotEnoughGold) 
    {
        _price = price;
        _onBuy = onBuy;
        _onNotEnoughGold = onNotEnoughGold;
        HeadText.text = title;
        Message.text = message;
        // Truncation drops the fraction. With a coefficient of 0.01, a price of 250 costs 2 gold,
        // and a price of 50 gives 0, which the next line raises to 1.
        int goldPrice = (int)(_price.Value * Constants.MONEY_EXCHANGE_KOEF);
        if (goldPrice < 1) goldPrice++;
        PriceText.text = goldPrice.ToString();
        Show();
    }

    public void Buy()
    {
        // Recomputed with the same formula as ShowWindow, so the amount charged matches the amount
        // shown.
        int goldPrice = (int)(_price.Value * Constants.MONEY_EXCHANGE_KOEF);
        if (goldPrice < 1) goldPrice++;
        if (PlayerInfo.Check(PlayerInfo.Param.PremiumMoney, goldPrice))
        {
            // Gold is deducted before _onBuy runs, and only when the check passes.
            PlayerInfo.Add(PlayerInfo.Param.PremiumMoney, -goldPrice);
            if (_onBuy != null) _onBuy();
            Hide();
        }
        else
        {
            // Without a caller callback a generic no-gold popup appears; the window hides in
            // either case.
            if(_onNotEnoughGold != null) _onNotEnoughGold();
            else PopupWindow.Show(Localizator.s("no_gold"), Localizator.s("no_gold_message"), 1, null, null);
            Hide();
        }
    }

    void OnDestroy()
    {
        instance = null;
    }
}
