/*
 * Switches sound with one button: both StaticData.Sound and StaticData.Music are flipped together,
 * the volumes are refreshed, and the icon shows the sound flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundItem : MonoBehaviour
{
    public Sprite SoundOn;
    public Sprite SoundOff;

    Image _image;

    public void Start()
    {
        _image = GetComponent<Image>();
        _image.sprite = !StaticData.Sound ? SoundOff : SoundOn;
        MainMusic.RefreshVolume();
    }

    public void Push()
    {
        StaticData.Sound = !StaticData.Sound;
        // Both flags are flipped, not set from each other, so if they ever differ, they keep
        // differing.
        StaticData.Music = !StaticData.Music;
        MainMusic.RefreshVolume();
        
        _image.sprite = !StaticData.Sound ? SoundOff : SoundOn;
    }
}
