/*
 * Flies a coin or experience icon from one point to another, shrinking it to nothing on the way.
 * Each MoveTo takes an image from _imageIterator, gives it the sprite for the item type and places
 * it at the start point. It then runs a half-second move-and-shrink sequence on unscaled time,
 * which deactivates the image at the end. The static entry point finds or loads the single
 * instance first.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MoneyMoveToAnimation : MonoBehaviour 
{
    public List<Image> Images;

    public Sprite SilverCoin;
    public Sprite GoldCoin;
    public Sprite Exp;

    int _current;
    ListIterator<Image> _imageIterator;

    static MoneyMoveToAnimation _instantiate;

    void Awake()
    {
        _instantiate = this;
        // Awake must run before MoveTo, because MoveTo takes its image from this iterator.
        _imageIterator = new ListIterator<Image>(Images);
    }

    public static void MoveToStatic(PlayerInfo.Param itemType, Vector3 from, Vector3 to, Action onComplete = null)
    {
        if (_instantiate == null)
        {
            GenerateWindow();
        }
        _instantiate.MoveTo(itemType, from, to, onComplete);
    }

    public void MoveTo(PlayerInfo.Param itemType, Vector3 from, Vector3 to, Action onComplete = null)
    {
        // The image is taken before the type check, so an unsupported type returns without moving
        // it or calling onComplete.
        Image target = _imageIterator.next;

        switch (itemType)
        {
            case PlayerInfo.Param.Money:
                target.sprite = SilverCoin;
                break;
            case PlayerInfo.Param.PremiumMoney:
                target.sprite = GoldCoin;
                break;
            case PlayerInfo.Param.Experience:
                target.sprite = Exp;
                break;
            default:
                return;

        }

        target.transform.position= from;
        // Restores full size, since the previous flight ended at scale zero.
        target.transform.localScale = Vector3.one;
        target.gameObject.SetActive(true);

        Sequence sequence = DOTween.Sequence();

        sequence.Append(target.transform.DOMove(to, 0.5f));
        // Join runs the shrink alongside the move, both over 0.5 seconds.
        sequence.Join(target.transform.DOScale(0, 0.5f));
        sequence.SetUpdate(true);
        if (onComplete != null) sequence.OnComplete(() => 
        { 
            // The image is deactivated before the caller's callback runs.
            target.gameObject.SetActive(false); 
            onComplete();
        });
        else sequence.OnComplete(() => { target.gameObject.SetActive(false); });

        sequence.Play();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    private static void GenerateWindow()
    {
        _instantiate = FindObjectOfType<MoneyMoveToAnimation>();
        if (_instantiate == null)
        {
            GameObject go = Instantiate(Resources.Load("Prefab/MoneyMoveToAnimation")) as GameObject;

            _instantiate = go.GetComponentInChildren<MoneyMoveToAnimation>(true);
            // The pooled images start hidden. Activating the object lets Awake run, which builds
            // the iterator before MoveTo uses it.
            for (int i = 0; i < _instantiate.Images.Count; i++)
                _instantiate.Images[i].gameObject.SetActive(false);
            _instantiate.gameObject.SetActive(true);
        }  
    }

    void OnDestroy()
    {
        _instantiate = null;
    }
}
