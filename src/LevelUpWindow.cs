/*
 * Popup that lists four tank stats scaled by player level, in two modes. ShowLevelUp shows stars,
 * glow and a Next button, with each stat's previous value plus a green per-level increment.
 * ShowInfo shows a Close button and puts the current level in the heading. Both modes go through
 * Show, which scales Window up from zero over 0.2 s and fills BonusFields in a fixed order; Hide
 * scales it back and then deactivates the object. OnShow and OnHide are one-shot callbacks that
 * are cleared once invoked. A new tween kills the previous one, and an interrupted tween does not
 * run its completion callback.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LevelUpWindow : MonoBehaviour
{
    public Action OnShow;
    public Action OnHide;

    public Transform Window;
    public Image Stars;
    public Image Glow;
    public Text StarsLevel;

    public Text HeadText;

    public Button NextButton;
    public Button CloseButton;
    public LevelUpBonusField[] BonusFields;

    private Tween _showTween;
    /// <summary>
    /// Stat values at level 1; each further level adds 1% of the base value.
    /// </summary>
    private static readonly Dictionary<Bonus.BonusType, float> _BaseValues = new Dictionary<Bonus.BonusType, float>
    {
        {Bonus.BonusType.Tank_Health, 100f},
        {Bonus.BonusType.Tank_AutotargetDistance, 300f},
        {Bonus.BonusType.Tank_Speed, 30f},
        {Bonus.BonusType.Tank_Acceleration, 10f},
    };

    public void ShowLevelUp(Action onHide)
    {
        Stars.gameObject.SetActive(true);
        Glow.gameObject.SetActive(true);
        CloseButton.gameObject.SetActive(false);
        NextButton.gameObject.SetActive(true);
        // OnHide is called once the window has finished scaling out.
        OnHide = onHide;

        StarsLevel.text = StaticData.PlayerLevel.Value.ToString();
        HeadText.text = Localizator.s("levelup").ToUpper();
        Show(true);
    }

    public void ShowInfo()
    {
        Stars.gameObject.SetActive(false);
        Glow.gameObject.SetActive(false);
        CloseButton.gameObject.SetActive(true);
        NextButton.gameObject.SetActive(false);

        HeadText.text = Localizator.s("levelinfo").ToUpper() + " " + StaticData.PlayerLevel.Value;
        Show(false);
    }

    private void Show(bool levelup)
    {
        if(_showTween != null)
            _showTween.Kill();
        
        Window.localScale = Vector3.zero;
        gameObject.SetActive(true);
        
        _showTween = Window.DOScale(1f, 0.2f).OnComplete(() =>
        {
            if ( OnShow != null )
            {
                OnShow.Invoke();
            }
            OnShow = null;
        });

        // BonusFields needs at least four entries, filled in this order.
        SetBonus(Bonus.BonusType.Tank_Health, BonusFields[0], levelup);
        SetBonus(Bonus.BonusType.Tank_AutotargetDistance, BonusFields[1], levelup);
        SetBonus(Bonus.BonusType.Tank_Speed, BonusFields[2], levelup);
        SetBonus(Bonus.BonusType.Tank_Acceleration, BonusFields[3], levelup);
    }

    public void Hide()
    {
        if(_showTween != null)
            _showTween.Kill();

        _showTween = Window.DOScale(0f, 0.2f).OnComplete(() =>
        {
            gameObject.SetActive(false);
            if ( OnHide != null )
            {
                OnHide.Invoke();
            }
            OnHide = null;
        });
    }

    private void SetBonus(Bonus.BonusType bonusType, LevelUpBonusField field, bool levelUp)
    {
        var iconData = BonusIconsList.GetIcon(bonusType);
        if (iconData == null)
            Debug.LogError("NoParamIcon: " + bonusType);
        else if (iconData.Value == null)
            Debug.LogError("NoParamIcon.Sprite: " + bonusType);
        
        field.Icon.sprite = iconData.Value;
        field.Name.text = Localizator.s(iconData.Name);

        var text = String.Empty;
        // Value = base × (1 + (level − k) / 100), with k = 1 for info and k = 2 for level-up.
        // Example: Tank_Health at level 5 gives 104.0 for info; for level-up it gives 103.0
        // followed by a green +1.0.
        text += (_BaseValues[bonusType] * (1f + (StaticData.PlayerLevel.Value - (levelUp ? 2f : 1f)) / 100f)).ToString("F1");

        if ( levelUp )
        {
            text += "<color=green> +";
            text += " " + (_BaseValues[bonusType] * 1f / 100f).ToString("F1") + "</color>";
        }
        
        field.Count.text = text;
    }
}
