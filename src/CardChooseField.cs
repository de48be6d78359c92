/*
 * Drives one equipment slot of the card equip screen: it shows an empty, level-locked or
 * ad-unlockable state, or the icon, level and name of a placed card, and it plays DOTween scale
 * and shake effects on that icon. One Sequence field holds the current effect, and each effect or
 * clear kills it before starting anew. A click on an ad-unlockable slot plays a rewarded video,
 * and the reward reopens the slot through the shared CardEquipWindow. Pointer enter and exit are
 * passed to that same window. Init must run before any pointer event.
 */
using Dordevel;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine.EventSystems;

public class CardChooseField : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    public enum FieldState
    {
        Empty = 0,
        Card = 1,
        Lock = 2,
        Adunlock = 3,
    }

    public GameObject Empty;
    public GameObject Lock;
    public GameObject Adunlock;
    public GameObject Back;

    public Text LockLevel;

    public Image CardIcon;
    public Image UpIcon;
    public Text CardLevel;
    public Text CardName;

    [HideInInspector]
    public CardChooseObject CardObject;
    [HideInInspector]
    public FieldState State;

    /// <summary>
    /// Static, so every slot shares the window passed to the most recent Init call.
    /// </summary>
    private static CardEquipWindow _cardEquipWindow;

    /// <summary>
    /// Holds the running wave or shake so the next effect or CardGet can kill it first.
    /// </summary>
    private Sequence _waveSequence;

    public void Init(CardEquipWindow cardEquipWindow)
    {
        _cardEquipWindow = cardEquipWindow;
    }

    /// <summary>
    /// value is only read in the Lock state, where it is shown as the level text. The Card state
    /// has no case here, so Show(FieldState.Card) changes State but no visuals.
    /// </summary>
    public void Show(FieldState state, int value = 0)
    {
        State = state;

        switch (State)
        {
            case FieldState.Empty:
                Lock.SetActive(false);
                Adunlock.SetActive(false);
                LockLevel.gameObject.SetActive(false);
                Empty.SetActive(true);
                // An empty slot also stops any icon effect, hides the icon and shows the Back
                // object.
                CardGet();
                break;
            case FieldState.Lock:
                Lock.SetActive(true);
                Adunlock.SetActive(false);
                LockLevel.gameObject.SetActive(true);
                Empty.SetActive(false);

                LockLevel.text = value.ToString();
                break;
            case FieldState.Adunlock:
                // While the tutorial runs, an ad slot looks like a plain lock, which matches
                // OnPointerClick ignoring such clicks.
                if (SolbetiaTutorial.isActive)
                {
                    Lock.SetActive(true);
                    Adunlock.SetActive(false);
                }
                else
                {
                    Lock.SetActive(false);
                    Adunlock.SetActive(true);
                }
                LockLevel.gameObject.SetActive(false);
                Empty.SetActive(false);
                break;
        }
    }

    public void CardPut(Card card)
    {
        CardIcon.sprite = card.Icon;
        CardLevel.text = StaticData.CardsCollection[card.ID].Level.ToString();
        CardName.text = card.Name.s();
        Back.SetActive(false);

        // Resets any scale left behind by a wave that was killed without completing.
        CardIcon.transform.localScale = Vector3.one;

        CardIcon.gameObject.SetActive(true);

        // The upgrade marker needs a non-skin card below CARD_MAX_LEVEL that owns enough copies.
        // The threshold comes from index Level - 1, so a level 2 card is checked against
        // CARD_LEVEL_COUNT[1].
        UpIcon.gameObject.SetActive(
            card.Type != Card.CardType.Skin && 
            StaticData.CardsCollection[card.ID].Level != Constants.CARD_MAX_LEVEL &&
            StaticData.CardsCollection[card.ID].Count >= Constants.CARD_LEVEL_COUNT[StaticData.CardsCollection[card.ID].Level - 1]);

    }

    public void WaveIcon()
    {
        if (_waveSequence != null)
        {
            // Kill(true) completes the old tween first, so its OnComplete reset still runs.
            _waveSequence.Kill(true);
        }


        _waveSequence = DOTween.Sequence();

        _waveSequence.Append(CardIcon.transform.DOScale(1.2f, 0.4f));
        _waveSequence.Append(CardIcon.transform.DOScale(1f, 0.25f));

        // Sets the scale back to exactly 1 when the sequence ends.
        _waveSequence.OnComplete(() => { CardIcon.transform.localScale = Vector3.one; });
    }

    public void ShakeIcon()
    {
        if (_waveSequence != null)
        {
            _waveSequence.Kill(true);
        }


        _waveSequence = DOTween.Sequence();

        // Ten alternating rotations that shrink in angle and duration. At i = 0, dx = 1.1 gives
        // +11 degrees over 0.107 s. At i = 9, dx = 0.2 gives -2 degrees over 0.044 s. Even steps
        // turn one way and odd steps the other.
        for (int i = 0; i < 10; i++)
        {
            var dx = 1 - 0.1f*(i - 1);
            var dt = 1 - 0.07f * (i - 1);
            _waveSequence.Append(CardIcon.transform.DOLocalRotate(new Vector3(0, 0,10*dx) * (i % 2 == 0 ? 1 : -1), 0.1f*dt));
        }
        

        _waveSequence.OnComplete(() => { CardIcon.transform.localEulerAngles = Vector3.zero; });
    }

    private void Wave()
    {
        if (_waveSequence != null)
        {
            // Kill(false) stops the tween where it is without running a completion callback.
            _waveSequence.Kill(false);
        }


        _waveSequence = DOTween.Sequence();
        
        _waveSequence.Append(CardIcon.transform.DOScale(1.2f, 0.4f));
        _waveSequence.Append(CardIcon.transform.DOScale(1f, 0.25f));
    }

    public void CardGet()
    {
        if (_waveSequence != null)
        {
            _waveSequence.Kill(false);
        }

        CardIcon.gameObject.SetActive(false);
        Back.SetActive(true);
    }

    /// <summary>
    /// Only Adunlock slots react to a click, and not during the tutorial or while a rewarded video
    /// is already on screen.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (State == FieldState.Adunlock)
        {
            if (SolbetiaTutorial.isActive)
                return;
            
            if (DordevelLocator.getPlugin().IsRewardedVideoShowing)
                return;

            if (DordevelLocator.getPlugin().IsRewardedVideoLoaded)
            {
                DordevelLocator.getPlugin().ShowRewardedVideoAd((val) =>
                {
                    try
                    {
                        // The reward callback's value goes to AdsRewardCrutch, which is given the
                        // action that unblocks the ad slot in the window and turns this slot
                        // Empty.
                        AdsRewardCrutch rewardCrutch = AdsRewardCrutch.CreateAdsRewardCrutch(() =>
                        {
                            _cardEquipWindow.UnblockAdSlot();

                            Show(FieldState.Empty);
                        });
                        rewardCrutch.SetAdsRewardShowed(val);
                    }
                    catch (System.Exception e)
                    {
                        // Exceptions in the reward handler are logged, not rethrown into the ad
                        // callback.
                        Debug.LogError(e);
                    }
                });
            }
            else
            {
                PopupWindow.Show("video_ad".s(), "video_ad_not_ready".s());
            }

        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        _cardEquipWindow.MouseOnSlot(this, true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _cardEquipWindow.MouseOnSlot(this, false);
    }
}
