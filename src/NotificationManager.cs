/*
 * Keeps a single persistent instance. It clears pending notifications when the app comes back, and
 * schedules a chests-ready notification when the app loses focus, pauses or quits. Scheduling is
 * gated on a saved tutorial value.
 */
using UnityEngine;

public class NotificationManager : MonoBehaviour
{
    static NotificationManager _instance;

    System.Action OnNotify;

    public Texture2D Icon;

    void Awake()
    {
        // The first instance stays across scenes. Later ones destroy themselves before Init, so
        // the startup cancel runs only once.
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        Init();
    }

    public static NotificationManager GetInstance()
    {
        return _instance;
    }

    public void Init()
    {
        NotificationsMethod.CancelNotifications();
    }

    void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
            NotificationsMethod.CancelNotifications();
        else
        {
            int tutorStat = PlayerPrefs.GetInt("SolbetiaTutorial", 0);
            // Returns unless the stored value is exactly 1 or at least 6. For example, 0, 2 or 5
            // send nothing, while 1 or 7 schedule the notification.
            if (tutorStat != 1 && tutorStat < 6)
                return;
            NotificationsMethod.SendNotificationChestsReady(Icon);
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Resuming clears notifications, just as regaining focus does.
        if (!pauseStatus)
            NotificationsMethod.CancelNotifications();
        else
        {
            int tutorStat = PlayerPrefs.GetInt("SolbetiaTutorial", 0);
            if (tutorStat != 1 && tutorStat < 6)
                return;
            NotificationsMethod.SendNotificationChestsReady(Icon);
        }
    }

    void OnApplicationQuit()
    {
        int tutorStat = PlayerPrefs.GetInt("SolbetiaTutorial", 0);
        if (tutorStat != 1 && tutorStat < 6)
            return;
        NotificationsMethod.SendNotificationChestsReady(Icon);
    }
}
