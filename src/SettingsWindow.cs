/*
 * Runs a settings window that toggles sound, music and language and opens quality settings. The
 * static Show finds the window in the scene or loads its prefab from Resources, sets each icon
 * from the current values and logs an analytics event. Each button handler on the instance changes
 * one setting and refreshes its icon.
 */
using UnityEngine;
using UnityEngine.UI;
using Dordevel;

public class SettingsWindow : MonoBehaviour
{
    private static SettingsWindow instance;

    public Sprite SoundOn;
    public Sprite SoundOff;
    public Sprite LangRu;
    public Sprite LangEng;
    public Image SoundIcon;
    public Image MusicIcon;
    public Image LangIcon;
    public GameObject TestObject;

    public Texture2D NotyficationIcon;

    void Awake()
    {
        instance = this;
        TestObject.SetActive(false);
    }

    static void CheckInstance()
    {
        if (instance == null)
        {
            GenerateWindow();
        }
    }

    static void GenerateWindow()
    {
        instance = FindObjectOfType<SettingsWindow>();
        if (instance == null)
        {
            instance = Instantiate(Resources.Load("Prefab/Solbetia/SettingsWindow") as GameObject).GetComponent<SettingsWindow>();
        }

    }

    void OnDestroy()
    {
        instance = null;
    }

    static public void Hide()
    {
        instance.gameObject.SetActive(false);
    }

    static public void Show()
    {
        CheckInstance();

        // Any level above 0 counts as on.
        instance.SoundIcon.sprite = SoundManager.GetSoundLevel() > 0 ? instance.SoundOn : instance.SoundOff;
        instance.MusicIcon.sprite = SoundManager.GetMusicLevel() > 0 ? instance.SoundOn : instance.SoundOff;
        // The Russian icon appears only for Russian; every other language uses the English icon.
        instance.LangIcon.sprite = Localizator.GetLanguage() ==  SystemLanguage.Russian ? instance.LangRu : instance.LangEng;

        instance.gameObject.SetActive(true);
        Amplitude.Instance.logEvent("Settings Window Show");
    }

    public void Back()
    {
        Hide();
    }

    public void Sound()
    {
        // Toggles between 0 and 1: any level above 0 becomes 0, and 0 becomes 1.
        SoundManager.SetSoundLevel(SoundManager.GetSoundLevel() > 0 ? 0 : 1);
        SoundIcon.sprite = SoundManager.GetSoundLevel() > 0 ? SoundOn : SoundOff;
    }

    public void Music()
    {
        SoundManager.SetMusicLevel(SoundManager.GetMusicLevel() > 0 ? 0 : 1);
        MusicIcon.sprite = SoundManager.GetMusicLevel() > 0 ? SoundOn : SoundOff;
    }

    public void Lang()
    {
        // English switches to Russian; any other language, Russian included, switches to English.
        Localizator.SwitchLanguage(Localizator.GetLanguage() == SystemLanguage.English ? SystemLanguage.Russian : SystemLanguage.English);
        LangIcon.sprite = Localizator.GetLanguage() == SystemLanguage.Russian ? LangRu : LangEng;
        // Settings are saved before the scene reload starts.
        StaticData.Save();
        StaticData.CurrentScene = "Solbetia";
        StaticController.LoadLevel.LoadScene();
    }

    public void MoreGames()
    {
        Application.OpenURL("market://search?q=pub:CyteTix");
    }

    public void ShowQuality()
    {
        // Passes Show as the callback QualityWindow uses to return here, then hides this window.
        QualityWindow.Show(Show);
        Hide();
    }

    public void ActiveteCheat()
    {
    }

    public void AddMoney()
    {
    }

    public void AddPremium()
    {
    }

    public void TimeForward()
    {
    }

    public void TimeForwardMin()
    {
    }

    public void AddMedals()
    {
    }

    public void ResetAndQuit()
    {
    }

    public void AddLevel()
    {
    }

    public void Notification20sec()
    {
    }

    public void NotificationCase20sec()
    {
    }


    public void Case20sec()
    {
    }
}
