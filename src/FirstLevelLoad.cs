/*
 * Startup scene script: it initialises static data, raises the crash flags when a stored launch
 * marker is found still set to 1, and shows the play button after one second.
 */
using UnityEngine;

public class FirstLevelLoad : MonoBehaviour {
	public static bool Crash;
	public static bool ShowCrashPopup;

	public GameObject PlayButton;
	private void Awake() {
		StaticData.Init();

		// The first launch writes the marker as 1.
		if (!PlayerPrefs.HasKey("FirstLaunchGraphic_fail")) {
			PlayerPrefs.SetInt("FirstLaunchGraphic_fail", 1);
		}
		else {
			if (PlayerPrefs.GetInt("FirstLaunchGraphic_fail") == 1) {
				Crash = true;
				ShowCrashPopup = true;
			}
		}
		PlayButton.SetActive(false);
		Invoke("ShowPlayButton", 1f);
	}

	private void ShowPlayButton() {
		PlayButton.SetActive(true);
	}

	public void Play() {
		StaticController.LoadLevel.LoadScene();
	}
}
