/*
 * Offers to finish a locked chest's timer at once for gold, at the chest slot's own rate: 1
 * PremiumMoney for every 10 minutes left, rounded up. Buy pays and moves the slot's ready time to
 * now through CaseSlot.BoostTime; short of gold, a popup leads to the money tab of the shop.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CaseBoostWindow : MonoBehaviour
{
    public Transform Window;
    public Image Icon;
    public Text Name;
    public Text PriceText;

    private CaseSlot _slot;
    private int _slotID;
    private Sequence _showSequence;
    private CanvasGroup _canvasGroup;

    public void Init()
    {
        _canvasGroup = GetComponent<CanvasGroup>();
        if (_canvasGroup == null)
        {
            _canvasGroup = gameObject.AddComponent<CanvasGroup>();
        }
        _canvasGroup.alpha = 0;
        Window.localScale = Vector3.zero;
        gameObject.SetActive(false);
    }

    public void Show(CaseSlot slot, int slotID)
    {
        _slot = slot;
        _slotID = slotID;
        Chest chest = ChestList.Chests[StaticData.CurrentChests[slotID]];
        Name.text = Localizator.s(chest.Name);
        Icon.sprite = chest.Icon;
        PriceText.text = Price(StaticData.CurrentChestsReadyTime[slotID] - SynchronizedTime.Time).ToString();

        gameObject.SetActive(true);
        if (_showSequence != null)
        {
            _showSequence.Kill();
        }
        _showSequence = DOTween.Sequence();
        _showSequence.Append(_canvasGroup.DOFade(1f, 0.3f));
        _showSequence.Join(Window.DOScale(1, 0.3f));
        _showSequence.SetUpdate(true);
        _showSequence.Play();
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
        _showSequence.OnComplete(() => { gameObject.SetActive(false); });
        _showSequence.SetUpdate(true);
        _showSequence.Play();
    }

    public void Buy()
    {
        if (Boost(_slot, _slotID))
        {
            Hide();
            return;
        }
        PopupWindow.Show(Localizator.s("no_gold_message"), Localizator.s("no_gold_message_buy"), Localizator.s("yes").ToUpper(), Localizator.s("no").ToUpper(), 2,
            () =>
            {
                Hide();
                LeftButtonPanel.ShowShopStatic(ShopWindow.ShopType.Money);
                PopupWindow.HideStatic();
            });
    }

    /// <summary>
    /// Gold to open a chest with this much time left: 1 for every 10 minutes, rounded up.
    /// </summary>
    public static int Price(TimeSpan timeLeft)
    {
        if (timeLeft.Ticks <= 0)
        {
            return 0;
        }
        return (int)Math.Ceiling(timeLeft.TotalMinutes / 10);
    }

    /// <summary>
    /// Pays the price of the saved chest in slotID and makes it ready now; false when gold is short.
    /// </summary>
    public static bool Boost(CaseSlot slot, int slotID)
    {
        TimeSpan timeLeft = StaticData.CurrentChestsReadyTime[slotID] - SynchronizedTime.Time;
        if (!PlayerInfo.Check(PlayerInfo.Param.PremiumMoney, Price(timeLeft)))
        {
            return false;
        }
        PlayerInfo.Add(PlayerInfo.Param.PremiumMoney, -Price(timeLeft));
        slot.BoostTime(-Math.Max(timeLeft.TotalSeconds, 0));
        return true;
    }
}
