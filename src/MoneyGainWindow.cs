/*
 * Shows a gained amount counting down to zero. When a counter is given, coin or experience icons
 * also fly toward it while it counts up by the same amount. ShowStatic first calls the
 * parameterised Show, which builds the count-down sequence paused. The parameterless Show then
 * fades the window in and starts that sequence when the fade completes. Skip lets the player jump
 * ahead: the first press finishes the fade and starts counting, and the second finishes the count
 * at once. When the count-down completes, it stops the icon loop, hides the window and calls
 * onComplete.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System;

public class MoneyGainWindow : MonoBehaviour
{
    public Text HeadText;
    public Image IconExp;
    public Image IconSilver;
    public Image IconGold;
    public Text CountText;

    /// <summary>
    /// The count-down sequence: built paused, then started by the fade-in callback or by Skip.
    /// </summary>
    Sequence _showSequence;

    static MoneyGainWindow _instantiate;
    /// <summary>
    /// The fade tween, kept apart from _showSequence so fade and count can be stopped separately.
    /// </summary>
    private Tween _showTween;
    public bool isActive { get; private set; }
    public Action OnShow;
    public Action OnHide;
    private CanvasGroup _canvasGroup;
    /// <summary>
    /// Counts Skip presses since ShowStatic reset it; presses after the second do nothing.
    /// </summary>
    int _showState = 0;

    void Awake()
    {
        _instantiate = this;
        if (_canvasGroup == null)
            _canvasGroup = gameObject.AddComponent<CanvasGroup>();
        Hide();
    }

    public static void ShowStatic(PlayerInfo.Param paramType, int count, Action onComplete = null, string title = "", SolbetiaUpperIndicator additionCounter = null, int additionCounterStartValue = 0)
    {
        if (_instantiate == null)
        {
            GenerateWindow();
        }
        // Reset so the next Skip starts from the fade stage.
        _instantiate._showState = 0;
        _instantiate.Show(paramType, count, onComplete, title, additionCounter, additionCounterStartValue);
        _instantiate.Show();
    }

    public void Show(PlayerInfo.Param paramType, int count, Action onComplete = null, string title = "", SolbetiaUpperIndicator additionCounter = null, int additionCounterStartValue = 0)
    {
        if (_showSequence != null)
        {
            // Kill(true) completes the previous count-down, so its OnComplete still hides the
            // window and runs its callback before new content is set.
            _showSequence.Kill(true);
        }
        // Any other parameter type leaves the icons as they were.
        switch (paramType)
        {
            case PlayerInfo.Param.Money:
                IconExp.gameObject.SetActive(false);
                IconSilver.gameObject.SetActive(true);
                IconGold.gameObject.SetActive(false);
                break;
            case PlayerInfo.Param.PremiumMoney:
                IconExp.gameObject.SetActive(false);
                IconSilver.gameObject.SetActive(false);
                IconGold.gameObject.SetActive(true);
                break;

            case PlayerInfo.Param.Experience:
                IconExp.gameObject.SetActive(true);
                IconSilver.gameObject.SetActive(false);
                IconGold.gameObject.SetActive(false);
                break;
        }
        if (string.IsNullOrEmpty(title))
            HeadText.text = Localizator.s("YouGain");
        else
            HeadText.text = title;

        if (additionCounter != null)
        {
            // Stops the counter and sets its starting value so the count-up begins from a known
            // number.
            additionCounter.Stop();
            additionCounter.CurrentValue = additionCounterStartValue;
        }

        gameObject.SetActive(true);
        CountText.text = count.ToString();

        // Counts of 10 or less take count/4 seconds, and anything above takes 2.5 seconds. For
        // example, 8 takes 2 seconds and 40 takes 2.5.
        float showTime = count <= 10 ? (count / 4f) : 2.5f;
        Sequence animSequenceSilver = DOTween.Sequence();
        // Sends one flying icon per loop, about 0.26 seconds apart (a 0.01 second delay plus a
        // 0.25 second gap), repeated count times but at most 10.
        if (additionCounter != null)
            animSequenceSilver.Append(DOVirtual.DelayedCall(0.01f, () => MoneyMoveToAnimation.MoveToStatic(paramType, CountText.transform.position, additionCounter.transform.position), true)).AppendInterval(0.25f).SetLoops(count <= 10 ? count : 10).SetUpdate(true);

        _showSequence = DOTween.Sequence();
        // maxCount keeps the starting amount so the setter can work out how much has already
        // moved.
        int maxCount = count;
        if (additionCounter != null)
        {
            // The setter shows x and sets the counter to start + (maxCount - x). For example, with
            // count 10 and start 100, x at 4 shows 4 and the counter reads 106.
            _showSequence.Append(DOTween.To(() => count, (int x) => { CountText.text = x.ToString(); additionCounter.CurrentValue = additionCounterStartValue + (maxCount - x); }, 0, showTime));
        }
        else
        {
            _showSequence.Append(DOTween.To(() => count, (int x) => { CountText.text = x.ToString(); }, 0, showTime));
        }
        // Holds at zero for half a second before the window hides.
        _showSequence.AppendInterval(0.5f);
        _showSequence.SetUpdate(true);
        if (onComplete != null) _showSequence.OnComplete(() => 
        {
            animSequenceSilver.Kill();
            Hide(); 
            onComplete();
        });
        else _showSequence.OnComplete(() => 
        {
            animSequenceSilver.Kill();
            Hide(); 
        });

        // Paused so counting waits for the fade-in or a Skip.
        _showSequence.Pause();
    }

    private static void GenerateWindow()
    {
        _instantiate = FindObjectOfType<MoneyGainWindow>();
        if (_instantiate == null)
        {
            GameObject go = Instantiate(Resources.Load("Prefab/MoneyGainWindow")) as GameObject;

            _instantiate = go.GetComponentInChildren<MoneyGainWindow>(true);
        }
        if (_instantiate._canvasGroup == null)
        {
            _instantiate._canvasGroup = _instantiate.gameObject.AddComponent<CanvasGroup>();
        }
        _instantiate._canvasGroup.alpha = 0;
    }

    public void Show()
    {
        gameObject.SetActive(true);
        if (_showTween != null)
        {
            _showTween.Kill(false);
        }
        _showTween = _canvasGroup.DOFade(1f, 0.3f).SetUpdate(true).OnComplete(() => 
        { 
            if (OnShow != null) OnShow();
            // The IsPlaying check stops the sequence being restarted if Skip already started it.
            if (_showSequence != null && !_showSequence.IsPlaying())
                _showSequence.Play();  
        });
        isActive = true;
    }

    public void Skip()
    {
        switch (_showState)
        {
            case 0:
                if (_showTween != null)
                {
                    // Kill(true) completes the fade, which also runs its OnComplete; alpha is then
                    // forced to 1.
                    _showTween.Kill(true);
                }
                _canvasGroup.alpha = 1;
                if (_showSequence != null)
                    _showSequence.Play();
                break;
            case 1:
                if (_showSequence != null)
                {
                    // The second press completes the count-down at once, which hides the window
                    // and calls onComplete.
                    _showSequence.Kill(true);
                }
                break;
        }

        _showState++;
    }

    public void Hide()
    {
        if (_showTween != null)
        {
            _showTween.Kill(false);
        }
        // Also called when the count-down completes, with OnHide running before deactivation.
        _showTween = _canvasGroup.DOFade(0f, 0.3f).SetUpdate(true).OnComplete(() => 
        { 
            if (OnHide != null) OnHide();
            gameObject.SetActive(false);
        });
        isActive = false;
    }

    void OnDestroy()
    {
        _instantiate = null;
    }
}
