/*
 * A floating popup that shows a message and reward amounts over a world position, drifting upward
 * and fading out over about two seconds. Init builds a lookup from reward type to field, caches
 * the RectTransform and the show and hide colours, and hides the popup. Show then runs the text,
 * value and icon fades together and turns the popup off when they finish. FixedUpdate projects the
 * rising world position to the screen again on every physics step and scales the popup by its
 * distance from the player's machine.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TargetMessageReward : MonoBehaviour 
{
    public Text
        HeadText;

    public TargetMessageRewardField[] 
        RewardFields;

    /// <summary>
    /// This field is static and shared by all instances, so the most recent Init call sets it for
    /// every popup.
    /// </summary>
    private static FightUI
        _fightUi;

    private Sequence
        _showSequence;

    private Dictionary<PlayerInfo.Param, TargetMessageRewardField>
        _rewardFieldsDictionary;

    private Vector3
        _targetPosition;

    private RectTransform
        _myTransform;

    private Color
        _showColor,
        _hideColor;

    private bool 
        _initialized;

    public void Init(FightUI fightUi)
    {
        _fightUi = fightUi;

        _rewardFieldsDictionary = new Dictionary<PlayerInfo.Param, TargetMessageRewardField>();
        for (int i = 0; i < RewardFields.Length; i++)
        {
            // Dictionary.Add throws an exception if two RewardFields have the same Param.
            _rewardFieldsDictionary.Add(RewardFields[i].Param, RewardFields[i]);
        }

        _myTransform = GetComponent<RectTransform>();
        Hide();
        _showColor = HeadText.color;
        _hideColor = HeadText.color;
        // The hide colour has the same RGB as the text with alpha set to 0, so the fades change
        // only transparency.
        _hideColor.a = 0;
        _initialized = true;
    }

    /// <summary>
    /// reward must not be null, and each reward type must appear in RewardFields; otherwise the
    /// dictionary lookup throws an exception.
    /// </summary>
    public void Show(string message, Price[] reward, Vector3 position)
    {
        if (_showSequence != null)
            _showSequence.Kill();

        _showSequence = DOTween.Sequence();

        _targetPosition = position;
        RefreshPosition();
        HeadText.text = message;
        HeadText.color = _hideColor;
        // Moves _targetPosition from position.y up to position.y + 0.5 world units over 2 s.
        // Because it always adds to the captured base value, the offset does not build up over
        // time.
        _showSequence.Append(DOTween.To(() => 0, x => _targetPosition.y = position.y + x, 0.5f, 2f));
        // The text takes 0.1 s to fade in, stays for 1.2 s and takes 0.7 s to fade out, which is 2
        // s in total and matches the rise.
        _showSequence.Join(
            DOTween.Sequence()
            .Append(HeadText.DOColor(_showColor, 0.1f))
            .AppendInterval(1.2f)
            .Append(HeadText.DOColor(_hideColor , 0.7f))
            );
        // Every field is hidden first, so only the types in this reward are shown.
        for (int i = 0; i < RewardFields.Length; i++)
        {
            RewardFields[i].Object.SetActive(false);
        }
        for (int i = 0; i < reward.Length; i++)
        {
            TargetMessageRewardField field = _rewardFieldsDictionary[reward[i].Type];
            field.Text.text = reward[i].Value.ToString("F0");
            field.Text.color = _hideColor;
            field.Icon.color = _hideColor;
            field.Object.SetActive(true);

			_showSequence.Join(
				DOTween.Sequence()
					.Append(field.Text.DOColor(_showColor, 0.1f))
					.AppendInterval(1.2f)
					.Append(field.Text.DOColor(_hideColor, 0.7f))
			);
			_showSequence.Join(
				DOTween.Sequence()
					.Append(field.Icon.DOColor(Color.white, 0.1f))
					.AppendInterval(1.2f)
					.Append(field.Icon.DOColor(_hideColor, 0.7f))
			);
		}
        gameObject.SetActive(true);
        // OnComplete runs after the longest joined part, about 2 s, and then turns the popup off.
        _showSequence.OnComplete(() => 
            {
                gameObject.SetActive(false);
            });
        _showSequence.Play();
    }

    public void Hide()
    {
        if (_showSequence != null)
            _showSequence.Kill();
        gameObject.SetActive(false);
    }

    private void RefreshPosition()
    {
        float distance = (WorldController.PlayerMachine.center - _targetPosition).magnitude;
        _myTransform.anchoredPosition = _fightUi.GetScreenPosition(_targetPosition);
        // For example, at a distance of 500 the scale is 1 - 0.3 × 0.5 = 0.85, and any distance of
        // 1000 or more is clamped to 0.7.
        float scale = 1 - 0.3f * (distance / 1000);// Value between 0.7 and 1
        if (scale < 0.7f)
        {
            scale = 0.7f;
        }
        else if (scale > 1)
        {
            scale = 1;
        }
        _myTransform.localScale = new Vector3(scale, scale, scale);
    }

    private void FixedUpdate()
    {
        // Does nothing until Init has set the transform and the FightUI.
        if (!_initialized)
        {
            return;            
        }
        RefreshPosition();
    }
}

[Serializable]
public class TargetMessageRewardField
{
    public GameObject
        Object;

    public PlayerInfo.Param 
        Param;

    public Image
        Icon;

    public Text 
        Text;
}
