/*
 * Shows one PlayerInfo value, chosen by Key, as a counter whose background grows with the text.
 * Start subscribes to OnParamChanged and shows the current value. Each change of that key counts
 * up or down from the shown value, and OnDestroy unsubscribes and stops the count.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SolbetiaUpperIndicator : MonoBehaviour
{
	public Text Text;
	public RectTransform Field;
	public PlayerInfo.Param Key;
	public float Offset;

	private Tween _counterTween;
	
	private float _currentValue;
	public float CurrentValue
	{ 
		get { return _currentValue; }
		set
		{
			_currentValue = value;
			Set(_currentValue);
		}
	}

	void Start()
	{
		PlayerInfo.OnParamChanged.AddListener(Refresh);

		CurrentValue = PlayerInfo.Get(Key);
	}

	void OnDestroy()
	{
		PlayerInfo.OnParamChanged.RemoveListener(Refresh);
		Stop();
	}

	private void Refresh(PlayerInfo.Param key, float value)
	{
		if ( key == Key )
		{
			Stop();

			var startValue = CurrentValue;

			// Duration is the change divided by 10, capped at 1 s. For example, a change of 5
			// takes 0.5 s, and a change of 40 takes 1 s.
			var time = Mathf.Abs(value - startValue) / 10f;
			time = time > 1 ? 1 : time;
			
			// Counts from the value shown when the change arrived; a running count is stopped
			// first.
			_counterTween = DOTween.To(() => startValue, x => CurrentValue = x, value, time);
		}
	}

	public void Set(float value)
	{
		Text.text = value.ToString("F0");
		RefreshSize();
	}

	[ContextMenu("Refresh Field Size")]
	private void RefreshSize()
	{
		// Width is the text's preferred width plus Offset, and the height is kept.
		Field.sizeDelta = new Vector2(Text.preferredWidth + Offset, Field.sizeDelta.y);
	}

	public void Stop()
	{
		if ( _counterTween != null )
		{
			_counterTween.Kill();
		}
	}
	
	public void Stop(float value)
	{
		Stop();
		Set(value);
	}

	public void ShowInfo()
	{
		// Only Money and PremiumMoney open an info window; other keys do nothing.
		switch (Key)
		{
			case PlayerInfo.Param.Money:
				InfoWindow.ShowSilverStatic();
				break;
			case PlayerInfo.Param.PremiumMoney:
				InfoWindow.ShowGoldStatic();
				break;
		}
	}
}
