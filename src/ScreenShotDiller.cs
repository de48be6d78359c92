/*
 * Takes screenshots without chosen UI objects: a click hides them, the next Update captures the
 * screen, and the Update after that shows them again. Files are numbered screen_0.png,
 * screen_1.png, and so on.
 */
using UnityEngine;

public class ScreenShotDiller : MonoBehaviour 
{
    public GameObject[] OffOnScreenshot;

    public int ScreenShotNum = 0;

    private bool _makeScreen = false;
    private bool _srceenComplete = false;

	public void OnBackClick () 
    {
        _makeScreen = true;
        foreach (var item in OffOnScreenshot)
        {
            item.SetActive(false);
        }
	}

    void Update()
    {
        // CaptureScreenshot writes at the end of the frame, so the objects stay hidden through
        // this frame and come back only in the next Update.
        if (_makeScreen)
        {
            Application.CaptureScreenshot("screen_" + ScreenShotNum + ".png");
            ScreenShotNum++;
            _makeScreen = false;
            _srceenComplete = true;
        }
        else if (_srceenComplete)
        {
            foreach (var item in OffOnScreenshot)
            {
                item.SetActive(true);
            }
            _srceenComplete = false;
        }
    }
}
