/*
 * Animates experience gained since the last recorded point and applies level-ups. The static
 * _initialized and _lastExp outlive this object. The first Init only turns stored experience into
 * levels and records the remainder. Later Init calls take the difference and, if it is positive,
 * run ShowCounter. ShowCounter builds a star-and-fill tween through InitStars. If the gain reaches
 * the next level, it completes that level, shows LevelUpWindow and re-enters with the leftover
 * gain. Otherwise it fills the bar and hides. Hide refreshes the duel locks and runs OnHide once.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class ExperienceWindow : MonoBehaviour
{
	/// <summary>
	/// Static fields keep their values when the window is destroyed. _lastExp holds the stored
	/// experience at the last recorded point.
	/// </summary>
	private static bool _initialized;
	private static float _lastExp;
	public Action OnHide;

	public Text ExpCount;

	public Image LevelStar;
	public Image LevelFill;
	public Text LevelText;
	public Text HeadText;
	public LevelUpWindow LevelUpWindow;
  public DuelButtonsLocker DuelButtonsLocker;

	public Transform[] Stars;
  public Image ExpbarLight;
  public ParticleSystem StarParticles;

  float _expToLevel;
  private bool _active = true;
  public bool isActive { get { return _active; } }

  /// <summary>
  /// Holds the gain still to animate. It shrinks by each completed level's remaining requirement.
  /// </summary>
  SFloat _deltaExp;
  Sequence _currentSequence;
  Sequence _starWaveSequence;
	bool _isLevelUpped;
  Color _expBarFillBaseColor;

  public void Init()
  {
    _expBarFillBaseColor = LevelFill.color;
    _expToLevel = Constants.ExpToLevel(StaticData.PlayerLevel.Value + 1);
    _isLevelUpped = false;
    if (_initialized)
		{
			LevelText.text = StaticData.PlayerLevel.ToString();
      // The bar starts at the old fill, and the difference is animated from there.
      _deltaExp = new SFloat(PlayerInfo.Get(PlayerInfo.Param.Experience) - _lastExp);
			LevelFill.fillAmount = _lastExp / _expToLevel;

			if (_deltaExp.Value > 0f)
			{

				ExpCount.text = _deltaExp.Value.ToString("F0");
				gameObject.SetActive(true);
				ShowCounter();
			}
			else
				Hide();
		}
		else
		{
      // While the check passes, the loop removes one level's requirement, raises the level and
      // recomputes the requirement for the next level.
      while (PlayerInfo.Check(PlayerInfo.Param.Experience, _expToLevel))
			{
				PlayerInfo.Add(PlayerInfo.Param.Experience, -_expToLevel);
				StaticData.PlayerLevel.Value++;
        _expToLevel = Constants.ExpToLevel(StaticData.PlayerLevel.Value + 1);
        PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.LevelGained, 1);

			}
      LevelText.text=StaticData.PlayerLevel.ToString();
			_lastExp = PlayerInfo.Get(PlayerInfo.Param.Experience);
			LevelFill.fillAmount = _lastExp / _expToLevel;
			_initialized = true;
			Hide();
		}
    StaticData.Save();
	}

  public void ShowCounter()
  {
    if (_currentSequence != null)
      _currentSequence.Kill(true);
    HeadText.text = Localizator.s("levelinfo").ToUpper() + " " + StaticData.PlayerLevel.Value;
    if (_deltaExp.Value < 1)
      Hide();
    // Example: requirement 100, _lastExp 70, gain 50. Since 50 >= 30, the level path runs. On
    // completion the gain becomes 20, _lastExp and stored experience become 0, and the
    // LevelUpWindow callback re-enters ShowCounter. That call takes the else branch with
    // _isLevelUpped set, fills to 20 over the new requirement and adds the 20 back to stored
    // experience.
    if (_deltaExp.Value >= (_expToLevel - _lastExp))
    {
      float expLeftToLevel = _expToLevel - _lastExp;
      InitStars(1f);
      _currentSequence.OnComplete(() =>
       {
         StaticData.PlayerLevel.Value++;
         PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.LevelGained, 1);
         StartStarWaveSequence(StaticData.PlayerLevel.Value);
         PlayerInfo.Set(PlayerInfo.Param.Experience, 0f);
         _isLevelUpped = true;
         _deltaExp.Value -= expLeftToLevel;
         _lastExp = 0;
         _expToLevel = Constants.ExpToLevel(StaticData.PlayerLevel.Value + 1);
         LevelFill.fillAmount = 0f;
         LevelText.text = StaticData.PlayerLevel.Value.ToString();
         Amplitude.Instance.logEvent("Level Up", new Dictionary<string, object>{
           {"Level", StaticData.PlayerLevel.Value}
         });
        LevelUpWindow.ShowLevelUp(() => ShowCounter());
        ExpbarLight.color = new Color(1, 1, 1, 0);
        LevelFill.color = _expBarFillBaseColor;
        StarParticles.gameObject.SetActive(false);
       });
      _currentSequence.Play();
    }
    else
    {
      if (_deltaExp.Value > 0)
      {
        // Without a level-up, stored experience already includes the gain. After a level-up,
        // stored experience was reset to 0, so the leftover gain is used as the target instead.
        InitStars((_isLevelUpped ? _deltaExp.Value : PlayerInfo.Get(PlayerInfo.Param.Experience)) / _expToLevel);
        _currentSequence.OnComplete(() =>
        {
          Hide();
          if (_isLevelUpped)
            PlayerInfo.Add(PlayerInfo.Param.Experience, _deltaExp.Value);
          _deltaExp.Value = 0f;
          _lastExp = PlayerInfo.Get(PlayerInfo.Param.Experience);
          LevelFill.fillAmount = _lastExp / _expToLevel;
          LevelText.text = StaticData.PlayerLevel.Value.ToString();
          // The rate prompt appears only above level 2 and only after a non-level-up fill.
          if(StaticData.PlayerLevel.Value>2)
            RateUsWindow.ShowStatic();
          ExpbarLight.color = new Color(1, 1, 1, 0);
          LevelFill.color = _expBarFillBaseColor;
          StarParticles.gameObject.SetActive(false);
        });
        _currentSequence.Play();
      }
      else
        Hide();
    }
    StaticData.Save();
  }

  private void StartStarWaveSequence(int level)
  {
    if (_starWaveSequence != null)
      _starWaveSequence.Kill(true);
    _starWaveSequence = DOTween.Sequence();
    _starWaveSequence.Append(LevelStar.transform.DOScale(2f, 0.4f));
    // The label switches to the new level after the 0.4s scale-up plus a 0.1s delay.
    _starWaveSequence.Append(DOVirtual.DelayedCall(0.1f, () => LevelText.text = level.ToString()));
    _starWaveSequence.AppendInterval(0.1f);
    _starWaveSequence.Append(LevelStar.transform.DOScale(1f, 0.4f));
    _starWaveSequence.AppendInterval(0.2f);
    _starWaveSequence.OnComplete(() => { LevelText.text = level.ToString(); });
    // SetUpdate(true) runs the sequence on unscaled time, so it plays regardless of
    // Time.timeScale.
    _starWaveSequence.SetUpdate(true);
    _starWaveSequence.Play();
  }

  /// <summary>
  /// Kill(true) fires the pending OnComplete, so its experience and level bookkeeping still
  /// applies.
  /// </summary>
  public void StopShow()
 {
   if (_currentSequence != null)
     _currentSequence.Kill(true);
 }

  private void Hide()
  {
    gameObject.SetActive(false);
    _active=false;
    DuelButtonsLocker.Refresh();
    StarParticles.gameObject.SetActive(false);
    if (OnHide != null)
    {
      OnHide();
      // OnHide is cleared after it runs, so each assigned callback fires at most once.
      OnHide = null;
    }
  }

  void InitStars(float fillValue)
	{
		// InitStars replaces _currentSequence, and its callers attach OnComplete and Play it. The
		// sequence waits 0.2s, flies all stars in parallel, brightens the bar for 0.5s while
		// filling to fillValue, then fades it back for 0.5s.
		_currentSequence = DOTween.Sequence();
		_currentSequence.AppendInterval(0.2f);
		for (int i = 0; i < Stars.Length; i++)
		{
			Stars[i].localPosition = Vector3.zero;
			Stars[i].localScale = Vector3.zero;
			Stars[i].gameObject.SetActive(true);
			Sequence seq = DOTween.Sequence();
			var index = i;
			var v = new Vector3(Random.Range(-200f, 200f), Random.Range(-200f, 200f), 0f);
			// The outward leg's time t grows with the offset's length. The inward leg takes 1 - t,
			// so each star's flight lasts one second.
			var t = v.magnitude * 0.00176678f;
			var scale = Random.Range(0.65f, 1.2f);
			seq.Append(Stars[index].DOLocalMove(v, t, false));
			seq.Join(Stars[index].DOScale(scale*1.1f, t));
			seq.Append(Stars[index].DOMove(LevelFill.transform.position, 1f - t, false).SetEase(Ease.InOutQuad));
			seq.Join(Stars[index].DOScale(0f, 1f-t).SetEase(Ease.InOutQuad));
			seq.OnComplete(() => { Stars[index].gameObject.SetActive(false); });
			if (i == 0)
				_currentSequence.Append(seq);
			else
				_currentSequence.Join(seq);
		}
    StarParticles.gameObject.SetActive(true);
    var color = Color.white;
    var transparent = Color.white;
    // The bar light starts and ends fully transparent white.
    transparent.a = 0;
    ExpbarLight.color=transparent;
    _currentSequence.Append(ExpbarLight.DOColor(color, 0.5f));
    _currentSequence.Join(LevelFill.DOColor(Color.white, 0.5f));
    _currentSequence.Join(LevelFill.DOFillAmount(fillValue, 0.5f));
    _currentSequence.Append(ExpbarLight.DOColor(transparent, 0.5f));
    _currentSequence.Join(LevelFill.DOColor(_expBarFillBaseColor, 0.5f));

	}
}
