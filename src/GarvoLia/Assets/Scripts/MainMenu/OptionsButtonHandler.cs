/*
 * Options panel that copies the stored music and sound levels into its sliders on opening and
 * writes slider changes into the global profile and the mixer's MusicVol and SfxVol parameters. It
 * also switches language by index. Close saves the global profile, hides the panel and raises
 * OptionsClosed.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>The options panel: music and sound volume and language, kept in the global profile; Close saves them.</summary>
public class OptionsButtonHandler : MonoBehaviour
{
    public AudioMixer mixer;
    public Slider musicVolume;
    public Slider soundVolume;
    public string[] languages = { "en" };

    public GenericEvent OptionsClosed = new GenericEvent();

    void OnEnable()
    {
        var global = GameProfileManager.Instance.globalProfile;
        if (musicVolume != null)
        {
            // Values are stored in decibels and passed straight to the mixer, so slider ranges are
            // in decibels too.
            musicVolume.value = global.musicVolumeDb;
        }
        if (soundVolume != null)
        {
            soundVolume.value = global.soundVolumeDb;
        }
    }

    public void SetMusicVolume(float db)
    {
        GameProfileManager.Instance.globalProfile.musicVolumeDb = db;
        if (mixer != null)
        {
            mixer.SetFloat("MusicVol", db);
        }
    }

    public void SetSoundVolume(float db)
    {
        GameProfileManager.Instance.globalProfile.soundVolumeDb = db;
        if (mixer != null)
        {
            mixer.SetFloat("SfxVol", db);
        }
    }

    public void SetLanguage(int index)
    {
        // The index is clamped to the list, e.g. index 5 with one language picks index 0.
        string code = languages[Mathf.Clamp(index, 0, languages.Length - 1)];
        GameProfileManager.Instance.globalProfile.LanguageCode = code;
        LocalizationDictionary.I.ChangeLanguage(code);
    }

    public void Close()
    {
        GameProfileManager.Instance.SaveGlobal();
        gameObject.SetActive(false);
        OptionsClosed.Invoke();
    }
}
