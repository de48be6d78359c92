/*
 * Turns a release of the Escape key into both a static OnBackClick event and an OnBackClick
 * message to this object's components.
 */
using UnityEngine;

public class BackTracker : MonoBehaviour
{
    public static event System.Action OnBackClick;

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (OnBackClick != null)
                OnBackClick();
            SendMessage("OnBackClick");
        }
    }
}
