/*
 * Keeps the options menu's music and SFX controls in sync with FMOD parameters and PlayerPrefs
 * flags. OnEnable loads the current FMOD volumes into the sliders and the stored mute flags into
 * the block overlays and toggle sprites. Slider changes then write back to FMOD and to the fill
 * images. UpdateOption shows the mute toggle only for the focused slider and lets the Y button
 * flip that channel's mute, storing the new flag.
 */
using FMODUnity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AudioOption : MonoBehaviour
{
    [SerializeField] Slider sfxVolumeSlider;
    [SerializeField] Image fillSFXVolume;
    [SerializeField] Image blockSFX;
    [SerializeField] Image toggleSFX;
    [SerializeField] Slider musicVolumeSlider;
    [SerializeField] Image fillMusicVolume;
    [SerializeField] Image blockMusic;
    [SerializeField] Image toggleMusic;
    [SerializeField] Sprite activateSprite;
    [SerializeField] Sprite stopSprite;
    [SerializeField] protected MenuInputManager input;


    private void OnEnable()
    {
        input = FindAnyObjectByType<MenuInputManager>();

        sfxVolumeSlider.onValueChanged.AddListener(OnSFXVolumeChanged);
        musicVolumeSlider.onValueChanged.AddListener(OnMusicVolumeChanged);

        RuntimeManager.StudioSystem.getParameterByName("Music Volume", out float volume);
        // The slider holds half the FMOD value, so a parameter of 10 gives a slider value of 5.
        // The listeners are added first, so this assignment also runs OnMusicVolumeChanged, which
        // refreshes the fill image.
        musicVolumeSlider.value = volume / 10 * 5;
        RuntimeManager.StudioSystem.getParameterByName("SFX Volume", out volume);
        sfxVolumeSlider.value = volume / 10 * 5;


        // MusicEnable is 2 when music is muted (block shown, activate sprite) and 1 or 0 when it
        // plays. GetInt returns 0 for a missing key, so a fresh install counts as unmuted.
        int musicStatut = PlayerPrefs.GetInt("MusicEnable");
        if (musicStatut == 2) //true
        {
            blockMusic.gameObject.SetActive(true);
            toggleMusic.sprite = activateSprite;
        }
        else if (musicStatut == 1 || musicStatut == 0) //false
        {
            blockMusic.gameObject.SetActive(false);
            toggleMusic.sprite = stopSprite;
        }

        int sfxStatut = PlayerPrefs.GetInt("SFXEnable");
        if (sfxStatut == 2) //true
        {
            blockSFX.gameObject.SetActive(true);
            toggleSFX.sprite = activateSprite;
        }
        else if (sfxStatut == 1 || sfxStatut == 0) //false
        {
            blockSFX.gameObject.SetActive(false);
            toggleSFX.sprite = stopSprite;
        }
    }


    public void UpdateOption()
    {
        // The early returns mean the last two lines hide both toggles only when neither slider is
        // focused.
        if (EventSystem.current.currentSelectedGameObject == sfxVolumeSlider.gameObject)
        {
            if (input.ButtonYDown())
                ToggleSFX();
            toggleMusic.gameObject.SetActive(false);
            toggleSFX.gameObject.SetActive(true);
            return;
        }
        else if (EventSystem.current.currentSelectedGameObject == musicVolumeSlider.gameObject)
        {
            if (input.ButtonYDown())
                ToggleMusic();
            toggleMusic.gameObject.SetActive(true);
            toggleSFX.gameObject.SetActive(false);
            return;
        }

        toggleMusic.gameObject.SetActive(false);
        toggleSFX.gameObject.SetActive(false);
    }

    [ContextMenu("ToggleMenu")]
    public void ToggleMusic()
    {
        // Flips between 2 (muted) and 1 or 0 (unmuted), updating PlayerPrefs, the sound manager,
        // the overlay and the sprite together so that OnEnable restores the same view later. Any
        // other stored value changes nothing.
        int musicStatut = PlayerPrefs.GetInt("MusicEnable");


        if (musicStatut == 2) //true -> false
        {
            PlayerPrefs.SetInt("MusicEnable", 1);
            blockMusic.gameObject.SetActive(false);
            SingletonMB<SoundManagerDralaLio>.Instance.MuteMusic(false);
            toggleMusic.sprite = stopSprite;
        }
        else if (musicStatut == 1 || musicStatut == 0) //false->true
        {
            PlayerPrefs.SetInt("MusicEnable", 2);
            
            blockMusic.gameObject.SetActive(true);
            SingletonMB<SoundManagerDralaLio>.Instance.MuteMusic(true);

            toggleMusic.sprite = activateSprite;
        }
    }

    public void ToggleSFX()
    {
        // Uses the same scheme as ToggleMusic, but mutes soundPlayer directly and raises an
        // EnableSFX or DisableSFX event for other listeners.
        int sfxStatut = PlayerPrefs.GetInt("SFXEnable");
        if (sfxStatut == 2) //true -> false
        {
            blockSFX.gameObject.SetActive(false);

            PlayerPrefs.SetInt("SFXEnable", 1);
            SingletonMB<SoundManagerDralaLio>.Instance.soundPlayer.mute = false;
            toggleSFX.sprite = stopSprite;
            
            DralaLioEvent.Trigger(DralaLioEventTypes.EnableSFX);
        }
        else if (sfxStatut == 1 || sfxStatut == 0) //false->true
        {
            blockSFX.gameObject.SetActive(true);
            PlayerPrefs.SetInt("SFXEnable", 2);
            SingletonMB<SoundManagerDralaLio>.Instance.soundPlayer.mute = true;
            toggleSFX.sprite = activateSprite;
            
            DralaLioEvent.Trigger(DralaLioEventTypes.DisableSFX);
        }
    }


    private void OnSFXVolumeChanged(float volume)
    {
        // Mettre à jour la bande du slider SFX
        RuntimeManager.StudioSystem.setParameterByName("SFX Volume", volume / 5 * 10);
        // The slider value is doubled for FMOD and divided by 5 for the fill, so a slider at 2.5
        // sets the parameter to 5 and fills half the bar.
        fillSFXVolume.fillAmount = volume / 5;
    }

    private void OnMusicVolumeChanged(float volume)
    {
        // Mettre à jour la bande du slider Music
        RuntimeManager.StudioSystem.setParameterByName("Music Volume", volume / 5 * 10);
        // Uses the same scaling as SFX: a slider at 5 sends 10 to FMOD and fills the whole bar.
        fillMusicVolume.fillAmount = volume / 5;
    }
}
