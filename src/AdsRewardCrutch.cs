/*
 * Holds back the outcome of a reward ad until the app has focus, then runs the success or fail
 * callback once and destroys itself. A caller creates it, then reports the result through
 * SetAdsRewardShowed. If the app is unfocused at that moment, OnApplicationFocus runs the callback
 * when focus returns.
 */
using UnityEngine;
using System;

public class AdsRewardCrutch : MonoBehaviour {
	
	protected Action successCallBack;
	protected Action failCallBack;
	
	bool IsAdsRewardShowed;
	
	public static AdsRewardCrutch CreateAdsRewardCrutch(Action successCallBack, Action failCallBack = null)
	{
		GameObject go = new GameObject("AdsRewardCrutch");
		AdsRewardCrutch script = go.AddComponent<AdsRewardCrutch>();
		// Kept across scene loads, so a result that arrives after a scene change still reaches the
		// callbacks.
		DontDestroyOnLoad(go);
		
		script.successCallBack = successCallBack;
		script.failCallBack = failCallBack;
		
		return script;
	}
	
	public void SetAdsRewardShowed(bool result)
	{
		IsAdsRewardShowed = result;
		if (Application.isFocused)
			Action();
	}
	
	void OnApplicationFocus(bool focus)
	{
		// If focus returns before SetAdsRewardShowed is called, the flag is still false and the
		// fail path runs.
		if (focus)
			Action();
	}
	
	
	void Action()
	{
		Debug.Log("AdsRewardCrutch.Acton");
		// With no callback for the outcome, nothing is called, but the object is still destroyed.
		if (IsAdsRewardShowed && (successCallBack != null))
		{
			Debug.Log("AdsRewardCrutch.Action success");
			successCallBack();
		}
		else if (!IsAdsRewardShowed && (failCallBack != null))
		{
			Debug.Log("AdsRewardCrutch.Action fail");
			failCallBack();
		}
		
		if (gameObject != null)
			Destroy(gameObject);
	}

}
