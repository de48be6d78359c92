/*
 * Applies and stores graphics options (resolution, texture limit, LOD bias, shadow resolution and
 * shadow distance), each chosen as an index into a per-option list of values. The first static
 * call creates the single window and fills each field's Recomended index from
 * SystemInfo.graphicsMemorySize. QualityInit then builds the resolution ladder from the first
 * screen size seen and applies every stored or recommended index. Show binds each slider to its
 * stored index, so moving a slider applies the value at once and saves it under "Quality_" plus
 * the type name. Hide and Show are static and rely on the shared instance; Back hides the window
 * and invokes the callback passed to Show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class QualityWindow : MonoBehaviour
{
    /// <summary>
    /// Set in the inspector. Each entry's Type picks which engine setting SetSetting writes, and
    /// its Rate list holds the values that a slider index maps to.
    /// </summary>
    public QualityField[] QualitySettings;

    private static QualityWindow instance;

    /// <summary>
    /// Captured once by QualityInit; a zero vector means the size has not been read yet.
    /// </summary>
    private static Vector2 ScreenSize;
    /// <summary>
    /// Resolution widths in ascending order by index. The Resolution case of SetSetting reads from
    /// this array, not from the field's Rate list.
    /// </summary>
    private static float[] ScreenRates;

    /// <summary>
    /// Вызывается при закрытии меню
    /// </summary>
    private Action _onClose;

    #region UnityEvents
    private void Awake()
    {
        instance = this;
    }
    #endregion

    #region Функции
    /// <summary>
    /// Finds or creates the window, applies all settings and leaves the window hidden. It must run
    /// before any Resolution SetSetting, because that case indexes ScreenRates, which only
    /// InitResolution fills.
    /// </summary>
    public static void QualityInit(bool solbetia)
    {
        CheckInstance();
        // The size is read only once, so later calls keep building widths from the first size seen
        // rather than from a resolution this class has already lowered with Screen.SetResolution.
        if (ScreenSize == default(Vector2))
        {
            ScreenSize.x = Screen.width;
            ScreenSize.y = Screen.height;
        }
        instance.Init(solbetia);
        Hide();
    }

    public void Init(bool solbetia)
    {
        // Для Resolution сразу генерируем Rate исходя из размера экрана
        InitResolution();
        
        // With solbetia set, each stored or recommended index is adjusted before it is applied: for
        // Resolution, 0 becomes 1 and values above 3 become 3; texture and LOD indices below 2
        // become 2; negative shadow indices become 0. The adjusted index is applied but not saved,
        // so the stored preference is left unchanged.
        if (solbetia)
        {
            for (int i = 0; i < QualitySettings.Length; i++)
            {
                int setting = PlayerPrefs.GetInt("Quality_" + QualitySettings[i].Type, QualitySettings[i].Recomended);
                // Fallback for any type that the switch below does not list.
                int rate = 3;
                switch (QualitySettings[i].Type)
                {
                    case QualityField.QualityType.Resolution:
                        {
                            if (setting >= 3)
                            {
                                rate = 3;
                            }
                            else if (setting == 2)
                            {
                                rate = 2;
                            }
                            else if (setting <= 1)
                            {
                                rate = 1;
                            }
                        }
                        break;
                    case QualityField.QualityType.TextureQuality:
                        {
                            rate = setting <= 2 ? 2 : setting;
                        }
                        break;
                    case QualityField.QualityType.QualityDistance:
                        {
                            rate = setting <= 2 ? 2 : setting;
                        }
                        break;
                    case QualityField.QualityType.ShadowDistance:
                        {
                            rate = setting <= 0 ? 0 : setting;
                        }
                        break;
                    case QualityField.QualityType.ShadowResolution:
                        {
                            rate = setting <= 0 ? 0 : setting;
                        }
                        break;
                }
                SetSetting(QualitySettings[i].Type, rate);
            }
        }
        else
        {
            for (int i = 0; i < QualitySettings.Length; i++)
            {
                SetSetting(QualitySettings[i].Type, PlayerPrefs.GetInt("Quality_" + QualitySettings[i].Type, QualitySettings[i].Recomended));
            }
        }
    }

    /// <summary>
    /// Splits the captured screen width into Rate.Count evenly spaced widths, with the largest
    /// equal to the full width. Example: a width of 1920 with four options gives a step of 0.25 and
    /// widths 480, 960, 1440 and 1920 at indices 0 to 3.
    /// </summary>
    private void InitResolution()
    {
        for (int i = 0; i < QualitySettings.Length; i++)
        {
            if (QualitySettings[i].Type == QualityField.QualityType.Resolution)
            {
                int count = QualitySettings[i].Rate.Count;
                ScreenRates = new float[count];
                float k = 1.0f / count;
                // If the even step would put the smallest width under 480, the step shrinks so
                // that index 0 lands exactly on 480. Example: a width of 1280 with four options
                // first gives 320, so k becomes (1 - 0.375) / 3 ≈ 0.208 and the widths are about
                // 480, 747, 1013 and 1280.
                if (ScreenSize.x * k < 480)
                {
                    k = (1 - 480 / ScreenSize.x) / (count - 1);
                }
                for (int j = 0; j < count; j++)
                {
                    // Filling from the end keeps index 0 as the smallest width and the last index
                    // as the full width.
                    ScreenRates[count - j - 1] = ScreenSize.x * (1 - k * j);
                }
                // The field's Rate list is replaced so that its Count matches ScreenRates for the
                // clamp in SetSetting.
                QualitySettings[i].Rate = ScreenRates.ToList();
                break;
            }
        }
    }

    /// <summary>
    /// Picks a recommended index for each option from graphics memory in megabytes. With
    /// FirstLevelLoad.Crash set, the thresholds are stricter and the results are also written over
    /// the stored preferences; otherwise they only act as defaults where nothing is stored.
    /// Example: 512 MB with the flag set gives Resolution 1, TextureQuality 3, and 2 for LOD and
    /// both shadow options; without the flag every option gets 3.
    /// </summary>
    private void CheckReckomended()
    {
        int gpuMemory = SystemInfo.graphicsMemorySize;
        for (int i = 0; i < QualitySettings.Length; i++)
        {
            switch (QualitySettings[i].Type)
            {
                case QualityField.QualityType.Resolution:
                    {
                        if (FirstLevelLoad.Crash)
                        {
                            if (gpuMemory <= 256)
                            {
                                QualitySettings[i].Recomended = 0;
                            }
                            else if (gpuMemory <= 512)
                            {
                                QualitySettings[i].Recomended = 1;
                            }
                            else if (gpuMemory <= 1024)
                            {
                                QualitySettings[i].Recomended = 2;
                            }
                            else
                            {
                                QualitySettings[i].Recomended = 3;
                            }
                        }
                        else
                        {
                            if (gpuMemory <= 128)
                            {
                                QualitySettings[i].Recomended = 2;
                            }
                            else
                            {
                                QualitySettings[i].Recomended = 3;
                            }
                        }
                    }
                    break;
                case QualityField.QualityType.TextureQuality:
                    {
                        if (FirstLevelLoad.Crash)
                        {
                            if (gpuMemory <= 128)
                            {
                                QualitySettings[i].Recomended = 0;
                            }
                            else if (gpuMemory <= 256)
                            {
                                QualitySettings[i].Recomended = 2;
                            }
                            else
                            {
                                QualitySettings[i].Recomended = 3;
                            }
                        }
                        else
                        {
                            if (gpuMemory <= 128)
                            {
                                QualitySettings[i].Recomended = 2;
                            }
                            else
                            {
                                QualitySettings[i].Recomended = 3;
                            }
                        }
                    }
                    break;
                case QualityField.QualityType.QualityDistance:
                    {
                        if (FirstLevelLoad.Crash)
                        {
                            if (gpuMemory <= 128)
                            {
                                QualitySettings[i].Recomended = 0;
                            }
                            else if (gpuMemory <= 256)
                            {
                                QualitySettings[i].Recomended = 1;
                            }
                            else if (gpuMemory <= 1024)
                            {
                                QualitySettings[i].Recomended = 2;
                            }
                            else
                            {
                                QualitySettings[i].Recomended = 3;
                            }
                        }
                        else
                        {
                            if (gpuMemory <= 128)
                            {
                                QualitySettings[i].Recomended = 1;
                            }
                            else if (gpuMemory <= 256)
                            {
                                QualitySettings[i].Recomended = 2;
                            }
                            else
                            {
                                QualitySettings[i].Recomended = 3;
                            }
                        }
                    }
                    break;
                case QualityField.QualityType.ShadowDistance:
                    {
                        if (FirstLevelLoad.Crash)
                        {
                            if (gpuMemory <= 128)
                            {
                                QualitySettings[i].Recomended = 0;
                            }
                            else if (gpuMemory <= 256)
                            {
                                QualitySettings[i].Recomended = 1;
                            }
                            else if (gpuMemory <= 1024)
                            {
                                QualitySettings[i].Recomended = 2;
                            }
                            else
                            {
                                QualitySettings[i].Recomended = 3;
                            }
                        }
                        else
                        {
                            if (gpuMemory <= 128)
                            {
                                QualitySettings[i].Recomended = 1;
                            }
                            else if (gpuMemory <= 256)
                            {
                                QualitySettings[i].Recomended = 2;
                            }
                            else
                            {
                                QualitySettings[i].Recomended = 3;
                            }
                        }
                    }
                    break;
                case QualityField.QualityType.ShadowResolution:
                    {
                        if (FirstLevelLoad.Crash)
                        {
                            if (gpuMemory <= 128)
                            {
                                QualitySettings[i].Recomended = 0;
                            }
                            else if (gpuMemory <= 256)
                            {
                                QualitySettings[i].Recomended = 1;
                            }
                            else if (gpuMemory <= 1024)
                            {
                                QualitySettings[i].Recomended = 2;
                            }
                            else
                            {
                                QualitySettings[i].Recomended = 3;
                            }
                        }
                        else
                        {
                            if (gpuMemory <= 128)
                            {
                                QualitySettings[i].Recomended = 1;
                            }
                            else if (gpuMemory <= 256)
                            {
                                QualitySettings[i].Recomended = 2;
                            }
                            else
                            {
                                QualitySettings[i].Recomended = 3;
                            }
                        }
                    }
                    break;
            }
            if (FirstLevelLoad.Crash)
            {
                PlayerPrefs.SetInt("Quality_" + QualitySettings[i].Type, QualitySettings[i].Recomended);
            }
        }
        // The flag is cleared after the loop, so stored preferences are overwritten on this one
        // pass only.
        FirstLevelLoad.Crash = false;
    }

    private static void CheckInstance()
    {
        if (instance == null)
        {
            GenerateWindow();
            // Recommendations are computed only when the instance is first obtained here, so
            // Recomended is filled before any PlayerPrefs read that falls back to it.
            instance.CheckReckomended();
        }
    }

    /// <summary>
    /// Генерирует клона
    /// </summary>
    private static void GenerateWindow()
    {
        // Reuses a window that is already in the scene; otherwise the prefab is loaded and
        // instantiated.
        instance = FindObjectOfType<QualityWindow>();
        if (instance == null)
        {
            instance = Instantiate(Resources.Load("Prefab/Solbetia/QualityWindow") as GameObject).GetComponent<QualityWindow>();
        }
    }

    private void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// Скрывает меню
    /// </summary>
    public static void Hide()
    {
        // Needs an existing instance; QualityInit and SetSettingStatic run CheckInstance before
        // calling this.
        instance.gameObject.SetActive(false);
    }

    /// <summary>
    /// Открывает меню
    /// </summary>
    public static void Show(Action onClose = null)
    {
        CheckInstance();
        instance._onClose = onClose;
        instance.gameObject.SetActive(true);
        instance.ShowQualitySettings();
        Amplitude.Instance.logEvent("Quality Window Show");
    }

    /// <summary>
    /// Показывает текущие значения полей
    /// </summary>
    private void ShowQualitySettings()
    {
        for (int i = 0; i < QualitySettings.Length; i++)
        {
            // Clearing runtime listeners keeps repeated Show calls from stacking handlers. Setting
            // the value before the new listener is added keeps this load from reapplying and
            // resaving the setting.
            QualitySettings[i].Scroll.onValueChanged.RemoveAllListeners();
            QualitySettings[i].Scroll.value = PlayerPrefs.GetInt("Quality_" + QualitySettings[i].Type.ToString(), QualitySettings[i].Recomended);
            // A per-iteration copy is needed because the for-loop variable i is shared by all the
            // lambdas and would equal QualitySettings.Length by the time they run.
            int fieldIndex = i;
            QualitySettings[i].Scroll.onValueChanged.AddListener(val =>
            {
                // The slider value is truncated to an index, applied at once and stored under the
                // same key that Init reads.
                SetSetting(QualitySettings[fieldIndex].Type, (int)val);
                PlayerPrefs.SetInt("Quality_" + QualitySettings[fieldIndex].Type.ToString(), (int)val);
            });
            QualitySettings[i].ScrollName.text = Localizator.s(QualitySettings[i].Type.ToString());
            // For Resolution, a second listener runs after the first and locks the slider for one
            // second after each change, which spaces out the Screen.SetResolution calls.
            if (QualitySettings[i].Type == QualityField.QualityType.Resolution)
            {
                QualitySettings[fieldIndex].Scroll.interactable = true;
                QualitySettings[i].Scroll.onValueChanged.AddListener(val =>
                {
                    QualitySettings[fieldIndex].Scroll.interactable = false;
                    DOVirtual.DelayedCall(1, () => QualitySettings[fieldIndex].Scroll.interactable = true);
                });
            }
        }
    }

    /// <summary>
    /// Falls back to 0 when nothing is stored, unlike Init and ShowQualitySettings, which fall back
    /// to the recommended index.
    /// </summary>
    public int GetSetting(QualityField.QualityType type)
    {
        return PlayerPrefs.GetInt("Quality_" + type, 0);
    }

    /// <summary>
    /// Установить вариант из поля
    /// </summary>
    /// <param name="type">Тип настройки</param>
    /// <param name="index">Вариант из поля</param>
    public void SetSetting(QualityField.QualityType type, int index)
    {
        // Unknown types are ignored, and out-of-range indices are clamped to the field's Rate
        // list; for example, index 7 with four values becomes 3.
        QualityField field = QualitySettings.FirstOrDefault(x => x.Type == type);
        if (field == null) return;
        if (index < 0) index = 0; else if (index >= field.Rate.Count) index = field.Rate.Count - 1;
        switch (type)
        {
            case QualityField.QualityType.Resolution:
                // The height is scaled by the current aspect ratio; for example, width 960 on a
                // 1920×1080 screen gives height 540. The mode is always fullscreen.
                Screen.SetResolution((int)(ScreenRates[index]),
                        (int)(ScreenRates[index] * Screen.height / Screen.width), true);
                break;
            case QualityField.QualityType.QualityDistance:
                UnityEngine.QualitySettings.lodBias = field.Rate[index];
                break;
            case QualityField.QualityType.ShadowResolution:
                // Values here are cast to Unity's ShadowResolution enum, so they need to be whole
                // numbers that match its members.
                UnityEngine.QualitySettings.shadowResolution = (ShadowResolution)(int)field.Rate[index];
                break;
            case QualityField.QualityType.ShadowDistance:
                UnityEngine.QualitySettings.shadowDistance = field.Rate[index];
                break;
            case QualityField.QualityType.TextureQuality:
                // masterTextureLimit is the number of mipmap levels to skip, so a higher value
                // means lower texture detail.
                UnityEngine.QualitySettings.masterTextureLimit = (int)field.Rate[index];
                break;
        }
    }

    /// <summary>
    /// Works without an open window: it creates and hides the window if needed, then applies and
    /// saves the index.
    /// </summary>
    public static void SetSettingStatic(QualityField.QualityType type, int index)
    {
        if (instance == null)
        {
            CheckInstance();
            Hide();
        }
        instance.SetSetting(type, index);
        PlayerPrefs.SetInt("Quality_" + type, index);
    }

    /// <summary>
    /// The index in use for a type, read as Init reads it: the stored one, else the recommendation.
    /// </summary>
    public static int GetSettingStatic(QualityField.QualityType type)
    {
        if (instance == null)
        {
            CheckInstance();
            Hide();
        }
        return PlayerPrefs.GetInt("Quality_" + type, instance.QualitySettings.First(f => f.Type == type).Recomended);
    }

    /// <summary>
    /// Hides first, then runs the callback given to the most recent Show call.
    /// </summary>
    public void Back()
    {
        Hide();
        if (_onClose != null) _onClose();
    }
    #endregion

    #region Классы, Енумы и Структуры
    /// <summary>
    /// Serializable so that each option's label, slider, values and recommendation can be set in
    /// the inspector.
    /// </summary>
    [Serializable]
    public class QualityField
    {
        public QualityType Type;
        public Text ScrollName;
        public Slider Scroll;
        public List<float> Rate;
        /// <summary>
        /// Index into Rate that is used when no preference is stored; CheckReckomended overwrites
        /// it.
        /// </summary>
        public int Recomended;

        public enum QualityType
        {
            Resolution = 0,
            TextureQuality = 1,
            QualityDistance = 2,
            ShadowResolution = 3,
            ShadowDistance = 4
        }

        public void Load()
        {
            
        }
    }
    #endregion
}
