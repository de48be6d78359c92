/*
 * Plays a one-shot effect that shows a card's rarity frame, icon and translated name, moves it
 * from one point to another, and shrinks it to zero over half a second before hiding it. A single
 * static instance serves all calls. MoveToStatic finds one in the scene or loads it from a prefab,
 * and MoveTo rebuilds the tween each time.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CardMoveToAnimation : MonoBehaviour
{
    public Image CardField;
    public Image CardIcon;
    public Text CardName;

    private Sequence _showSequence;

    /// <summary>
    /// Set in Awake, filled by GenerateWindow when empty, and cleared in OnDestroy so the next call
    /// looks again.
    /// </summary>
    private static CardMoveToAnimation _instantiate;

    void Awake()
    {
        _instantiate = this;
        Hide();
    }

    public static void MoveToStatic(Card card, Vector3 from, Vector3 to, Action onComplete = null)
    {
        if(_instantiate == null)
        {
            GenerateWindow();
        }

        _instantiate.MoveTo(card, from, to, onComplete);
    }

    public void MoveTo(Card card, Vector3 from, Vector3 to, Action onComplete = null)
    {
        // Completing the old sequence runs its Hide and callback now, before the SetActive(true)
        // below re-shows the object.
        if (_showSequence != null) _showSequence.Kill(true);

        CardField.sprite = CardList.CardFields[card.RareType];
        CardIcon.sprite = card.Icon;
        CardName.text = Localizator.s(card.Name);

        transform.position = from;
        // Needed because every finished run leaves the scale at zero.
        transform.localScale = Vector3.one;
        gameObject.SetActive(true);
        _showSequence = DOTween.Sequence();
        _showSequence.Append(transform.DOMove(to, 0.5f));
        _showSequence.Join(transform.DOScale(0f, 0.5f));
        // call Update even if the game is paused
        _showSequence.SetUpdate(true);

        if (onComplete != null)
        {
            _showSequence.OnComplete(() => 
            {
                Hide();
                onComplete();
            });
        }
        else
        {
            _showSequence.OnComplete(Hide);
        }

        _showSequence.Play();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    static void GenerateWindow()
    {
        _instantiate = FindObjectOfType<CardMoveToAnimation>();

        if (_instantiate == null)
        {
            // Reached only when FindObjectOfType found no active instance.
            GameObject obj = Instantiate(Resources.Load("Prefab/CardMoveToAnimation") as GameObject);
            _instantiate = obj.GetComponentInChildren<CardMoveToAnimation>(true);
        }
    }

    void OnDestroy()
    {
        _instantiate = null;
    }
}
