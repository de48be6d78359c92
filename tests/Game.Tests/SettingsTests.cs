/*
 * Drives the hub's settings, quality and sound controls, the mission chooser and the purchase
 * store. It checks what each of them saves to PlayerPrefs and what each applies to the engine.
 * Every test enters the hub fresh through HubTests.EnterHub. It then acts either through
 * Program.Press with a handler name or by calling component methods directly. Finally it reads
 * back prefs, static flags, engine quality settings and audio volumes.
 */
using System;
using System.IO;
using System.Linq;
using Dordevel.Purchasing;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>Jobs 14 (the mission choice), 15 (settings and quality), 21 (the sound button) and 34 (purchases).</summary>
public class SettingsTests
{
    /// <summary>
    /// The hub's menu music is found by its object name rather than by its component type.
    /// </summary>
    static AudioSource MenuMusic()
    {
        return EngineHost.Objects.First(o => o.name == "MusicSource").GetComponent<AudioSource>();
    }

    [Fact]
    public void SettingsSaveSoundMusicAndQualityAndTheLanguageReloadsTheHub()
    {
        HubTests.EnterHub();
        Program.Press("SolbetiaController.Settings", new string[0]);
        var settings = TestGame.Find<SettingsWindow>();
        Assert.True(settings.gameObject.activeSelf);
        // Each toggle turns its channel off from the starting state. The default of 1 in each read
        // means a 0 can only come from a key that was actually written.
        settings.Sound();
        settings.Music();
        Assert.Equal(0, PlayerPrefs.GetFloat("soundLevel", 1));
        Assert.Equal(0, PlayerPrefs.GetFloat("musicLevel", 1));
        Assert.Equal(0, MenuMusic().volume);
        Assert.Equal("sound_off", settings.MusicIcon.sprite.name);

        // each slider applied at once and saved; Back returns to the settings
        settings.ShowQuality();
        var quality = TestGame.Find<QualityWindow>();
        Assert.True(quality.gameObject.activeSelf);
        Assert.False(settings.gameObject.activeSelf);
        // Setting a slider value applies it and saves it in one step, with no confirm call: index
        // 0 of QualityDistance gives a lodBias of 0.3, and index 1 of ShadowDistance gives a
        // shadow distance of 20.
        quality.QualitySettings.First(f => f.Type == QualityWindow.QualityField.QualityType.QualityDistance).Scroll.value = 0;
        quality.QualitySettings.First(f => f.Type == QualityWindow.QualityField.QualityType.ShadowDistance).Scroll.value = 1;
        Assert.Equal(0.3f, QualitySettings.lodBias);
        Assert.Equal(20f, QualitySettings.shadowDistance);
        Assert.Equal(0, PlayerPrefs.GetInt("Quality_QualityDistance", -1));
        Assert.Equal(1, PlayerPrefs.GetInt("Quality_ShadowDistance", -1));
        quality.Back();
        Assert.False(quality.gameObject.activeSelf);
        Assert.True(settings.gameObject.activeSelf);

        // the language: switched, then the hub reloaded, its quality applied (the hub keeps LOD at 2 and up)
        var hub = TestGame.Find<SolbetiaController>();
        // The language toggle lands on Russian from the starting language, and the 8 seconds of
        // frames cover the reload of the hub that follows.
        settings.Lang();
        Assert.Equal(SystemLanguage.Russian, Localizator.GetLanguage());
        EngineHost.RunSeconds(8);
        // A different controller instance shows that the scene was rebuilt. After the reload,
        // lodBias reads 1 although 0.3 was saved, the saved shadow distance of 20 still holds, and
        // the muted music stays at 0.
        Assert.NotSame(hub, TestGame.Find<SolbetiaController>());
        Assert.Equal(1f, QualitySettings.lodBias);
        Assert.Equal(20f, QualitySettings.shadowDistance);
        Assert.Equal(0, MenuMusic().volume);
        // Show opens a new settings window, and its language icon must match the language that was
        // switched to.
        SettingsWindow.Show();
        Assert.Equal("lang_ru", TestGame.Find<SettingsWindow>().LangIcon.sprite.name);
    }

    [Fact]
    public void SoundButtonTurnsSoundMusicAndTheMainMusicOffAndOn()
    {
        HubTests.EnterHub();
        AudioSource music = TestGame.Find<MainMusic>().GetComponent<AudioSource>();
        float volume = music.volume;
        Assert.True(volume > 0);
        // One press of the sound button clears both the sound flag and the music flag and silences
        // the main music, all together.
        Program.Press("SoundItem.Push", new string[0]);
        Assert.False(StaticData.Sound);
        Assert.False(StaticData.Music);
        Assert.Equal(0, music.volume);
        EngineHost.Quit();
        // The Music key is read after Quit, so the check covers what has been written by the time
        // the game shuts down.
        Assert.Equal(0, PlayerPrefs.GetInt("Music", 1));
        // A second push sets both flags again and brings the main music back to the volume
        // recorded before the first push.
        TestGame.Find<SoundItem>().Push();
        Assert.True(StaticData.Sound && StaticData.Music);
        Assert.Equal(volume, music.volume);
    }

    [Fact]
    public void MissionChoiceSetsTheMissionAndStartsItsLevel()
    {
        HubTests.EnterHub();
        var missions = TestGame.Find<MissionChooseWindow>();
        missions.ShowDuel();
        // Opening the duel list makes mission 8 the current mission.
        Assert.Equal(8, StaticData.CurrentMission);
        missions.Next();

        // the chosen mission is remembered for the next opening
        missions.ShowCampaign();
        // Picking the first campaign mission sets mission 0 and saves it under LastMission.
        HubPanelsTests.TapMission("Training Ground");
        Assert.Equal(0, StaticData.CurrentMission);
        Assert.Equal(0, PlayerPrefs.GetInt("LastMission"));
        missions.Next();
        // Switching to duels and back must restore the saved campaign mission 0 rather than keep
        // the duel's 8.
        missions.ShowDuel();
        missions.ShowCampaign();
        Assert.Equal(0, StaticData.CurrentMission);
        Program.Click("FightButton");
        TestGame.WaitForScene("TutorPolygon");
    }

    [Fact]
    public void StoreKnowsEveryPackAndRestoresOnlyOnApple()
    {
        HubTests.EnterHub();
        // The store-specific id that the purchasing controller registered under each pack's title
        // must equal that pack's Google Play id.
        Assert.All(Purchases.list, p => Assert.Equal(p.gplay_id, UnityPurchasing.Controller.products.WithID(p.title).definition.storeSpecificId));
        var log = new StringWriter();
        TextWriter error = Console.Error;
        // Restore writes its messages to standard error, so that stream is captured here. The
        // finally block puts back both the platform and the error writer even if a press throws.
        Console.SetError(log);
        try
        {
            Program.Press("Purchaser.RestorePurchases", new string[0]);
            // The same press runs once on the default Android platform and once as iPhone. The
            // captured log must then hold both the unsupported message and the RestorePurchases
            // continuing line.
            Application.platform = RuntimePlatform.IPhonePlayer;
            Program.Press("Purchaser.RestorePurchases", new string[0]);
        }
        finally
        {
            Application.platform = RuntimePlatform.Android;
            Console.SetError(error);
        }
        Assert.Contains("Not supported on this platform", log.ToString());
        Assert.Contains("RestorePurchases continuing: False", log.ToString());
    }
}
