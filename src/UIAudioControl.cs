/*
 * Drives three volume channels (music, sound effects and voice) from up and down buttons, each
 * stored in PlayerPrefs and applied to MasterAudio buses. Awake applies the stored values. Each Up
 * or Down call reads the current level from one bus and steps it by 0.1 within 0 to 1. The
 * matching Update method then sets the buses, the mute cross, the label and the stored value,
 * before a feedback sound plays.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using TMPro;

public class UIAudioControl : MonoBehaviour
{
    public Image musicCross;
    public Image sfxCross;
    public Image voxCross;

    public TextMeshProUGUI musicLabel;
    public TextMeshProUGUI sfxLabel;
    public TextMeshProUGUI voxLabel;

    public void Awake()
    {
        Init();
    }

    /// <summary>
    /// PlayerPrefs.SetFloat only changes the in-memory values; saving here writes them out when the
    /// panel is disabled.
    /// </summary>
    void OnDisable()
    {
        PlayerPrefs.Save();
    }

    public void Init()
    {
        // A channel with no stored value starts at full volume.
        float volume = PlayerPrefs.GetFloat("MusicVolume", 1.0f);
        UpdateMusicVolume(volume);

        volume = PlayerPrefs.GetFloat("SfxVolume", 1.0f);
        UpdateSfxVolume(volume);

        volume = PlayerPrefs.GetFloat("VoxVolume", 1.0f);
        UpdateVoxVolume(volume);
    }

    #region music
    private void UpdateMusicVolume(float volume)
    {
        MasterAudio.SetBusVolumeByName("MusicBus", volume);
        SceneToolbox.SetActive(musicCross.gameObject, volume <= 0.0f);
        // The label shows tenths rounded, so 0.7 reads 7; rounding hides float drift from repeated
        // 0.1 steps.
        musicLabel.text = string.Empty + Mathf.RoundToInt(volume * 10);
        PlayerPrefs.SetFloat("MusicVolume", volume);
    }

    public void MusicDown()
    {
        GroupBus bus = MasterAudio.GrabBusByName("MusicBus");

        // The new level starts from the bus's current volume, not from PlayerPrefs.
        bus.volume = Mathf.Max(0.0f, bus.volume - 0.1f);

        UpdateMusicVolume(bus.volume);

        MasterAudio.PlaySoundAndForget("music_volume_changed");
    }

    public void MusicUp()
    {
        GroupBus bus = MasterAudio.GrabBusByName("MusicBus");

        bus.volume = Mathf.Min(1.0f, bus.volume + 0.1f);

        UpdateMusicVolume(bus.volume);

        MasterAudio.PlaySoundAndForget("music_volume_changed");
    }
    #endregion

    #region sfx
    private void UpdateSfxVolume(float volume)
    {
        MasterAudio.SetBusVolumeByName("SFXBus", volume);
        // The effects setting also drives the ambient bus; SfxDown and SfxUp read only SFXBus.
        MasterAudio.SetBusVolumeByName("AmbientBus", volume);
        SceneToolbox.SetActive(sfxCross.gameObject, volume <= 0.0f);
        sfxLabel.text = string.Empty + Mathf.RoundToInt(volume * 10);
        PlayerPrefs.SetFloat("SfxVolume", volume);
    }

    public void SfxDown()
    {
        GroupBus bus = MasterAudio.GrabBusByName("SFXBus");

        bus.volume = Mathf.Max(0.0f, bus.volume - 0.1f);

        UpdateSfxVolume(bus.volume);

        MasterAudio.PlaySoundAndForget("sfx_volume_changed");
    }

    public void SfxUp()
    {
        GroupBus bus = MasterAudio.GrabBusByName("SFXBus");

        bus.volume = Mathf.Min(1.0f, bus.volume + 0.1f);

        UpdateSfxVolume(bus.volume);

        MasterAudio.PlaySoundAndForget("sfx_volume_changed");
    }
    #endregion

    #region vox
    private void UpdateVoxVolume(float volume)
    {
        MasterAudio.SetBusVolumeByName("VocalBus", volume);
        // Both vocal buses share the voice setting; the step is read from VocalBus alone.
        MasterAudio.SetBusVolumeByName("KittyVocalBus", volume);
        SceneToolbox.SetActive(voxCross.gameObject, volume <= 0.0f);
        voxLabel.text = string.Empty + Mathf.RoundToInt(volume * 10);
        PlayerPrefs.SetFloat("VoxVolume", volume);
    }

    public void VoxDown()
    {
        GroupBus bus = MasterAudio.GrabBusByName("VocalBus");

        bus.volume = Mathf.Max(0.0f, bus.volume - 0.1f);

        UpdateVoxVolume(bus.volume);

        MasterAudio.PlaySoundAndForget("vox_volume_changed");
    }

    public void VoxUp()
    {
        GroupBus bus = MasterAudio.GrabBusByName("VocalBus");

        bus.volume = Mathf.Min(1.0f, bus.volume + 0.1f);

        UpdateVoxVolume(bus.volume);

        MasterAudio.PlaySoundAndForget("vox_volume_changed");
    }
    #endregion
}
