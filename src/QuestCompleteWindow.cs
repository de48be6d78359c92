/*
 * Shows a quest reward, either coins or a chest, and delivers it when the window closes. ShowMoney
 * or ShowCase records which kind it is and its value, then Show scales the window up from zero.
 * Hide reads that record. For a chest, it scales the window down and hands the chest to
 * CaseOpenWindow. For money, it credits the player at once and plays up to ten coin-flight
 * animations toward the silver or gold indicator before the window closes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class QuestCompleteWindow : MonoBehaviour
{
    public CaseOpenWindow CaseOpenWindow;
    public Transform WindowTransform;
    public Text TitleText;

    public GameObject Money;
    public Text RewardCount;
    public Image PriceIcon;

    public Image Case;

    public Sprite Silver;
    public Sprite Gold;

    public Transform SilverIndicator;
    public Transform GoldIndicator;

    private Sequence _showSequence;
    /// <summary>
    /// Set by ShowMoney and ShowCase and read by Hide to choose the closing path. _rewardValue
    /// holds the amount for money and the chest index for a case.
    /// </summary>
    private bool isCase;
    private int _rewardValue;
    private Price _rewardMoney;
    private bool _hiding;

    public void ShowMoney(string title, Price reward)
    {
        Money.SetActive(true);
        Case.gameObject.SetActive(false);
        isCase = false;
        // Any non-premium currency uses the silver sprite and later flies to SilverIndicator.
        PriceIcon.sprite = reward.Type != PlayerInfo.Param.PremiumMoney ? Silver : Gold;
        RewardCount.text = reward.Value.ToString("F0");
        _rewardValue = (int)reward.Value;
        _rewardMoney = reward;
        Show(title);
    }

    public void ShowCase(string title, int caseID)
    {
        Money.SetActive(false);
        Case.gameObject.SetActive(true);
        Case.sprite = ChestList.Chests[caseID].Icon;
        isCase = true;
        _rewardValue = caseID;
        Show(title);
    }

    private void Show(string title)
    {
        TitleText.text = title;
        _hiding = false;

        if (_showSequence != null) _showSequence.Kill(false);
        _showSequence = DOTween.Sequence();
        // The scale is reset before appending, so the window always grows from nothing, even when
        // reopened halfway through a close.
        WindowTransform.localScale = Vector3.zero;
        _showSequence.Append(WindowTransform.DOScale(1, 0.3f));

        gameObject.SetActive(true);
        _showSequence.Play();
    }

    public void Hide()
    {
        // A second close while the window shrinks would deliver the reward again.
        if (_hiding) return;
        _hiding = true;
        if (_showSequence != null) _showSequence.Kill(false);
        _showSequence = DOTween.Sequence();

        if (isCase)
        {
            _showSequence.Append(WindowTransform.DOScale(0, 0.3f));
            _showSequence.OnComplete(() =>
            {
                CaseOpenWindow.Show(ChestList.Chests[_rewardValue], null);
                gameObject.SetActive(false);
            });
        }
        else
        {
            // The coin animation lasts a tenth of a second per unit, up to one second. For
            // example, a reward of 4 gives 0.4 s and four flights; a reward of 250 gives 1 s and
            // ten flights.
            float animTime = _rewardValue <= 10 ? _rewardValue / 10f : 1;
            _showSequence.AppendInterval(animTime);
            Sequence animSequence = DOTween.Sequence();
            // Each loop waits 0.01 s, launches one flying icon and then pauses 0.1 s, so ten loops
            // take about 1.1 s.
            animSequence.Append(DOVirtual.DelayedCall(0.01f, () => MoneyMoveToAnimation.MoveToStatic(_rewardMoney.Type, PriceIcon.transform.position, _rewardMoney.Type != PlayerInfo.Param.PremiumMoney ? SilverIndicator.position : GoldIndicator.position, null)));
            animSequence.AppendInterval(0.1f);
            animSequence.SetLoops(_rewardValue <= 10 ? _rewardValue : 10);
            animSequence.SetUpdate(true);
            // The player is credited as soon as Hide starts, not when the animation ends.
            PlayerInfo.Add(_rewardMoney);
            // The window starts shrinking after the interval and takes the longer of animTime and
            // 0.3 s; for example, a reward of 2 gives a 0.2 s wait and then a 0.3 s shrink.
            _showSequence.Append(WindowTransform.DOScale(0, animTime > 0.3f ? animTime : 0.3f));
            _showSequence.OnComplete(() =>
            {
                // Stops any coin loops that are still running once the window has shrunk.
                animSequence.Kill(false);
                gameObject.SetActive(false);
            });
            animSequence.Play();
        }

        _showSequence.Play();
    }
}
