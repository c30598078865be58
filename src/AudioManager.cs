/*
 * A singleton plays spoken eyes-open and eyes-closed prompts through one AudioSource. It picks the
 * French clip when I2 Localization's current language is exactly "French" and the English clip for
 * every other language.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public AudioSource VoiceAudioSource;
    public AudioClip FR_EyesOpenAudioClip;
    public AudioClip FR_EyesCloseAudioClip;
    public AudioClip EN_EyesOpenAudioClip;
    public AudioClip EN_EyesCloseAudioClip;

    public static AudioManager instance;

    void Awake()
    {
        // A second instance destroys only this component, not its GameObject, so the first
        // instance stays the one used.
        if (instance == null)
            instance = this;
        else
            Destroy(this);
    }


    /// <summary>
    /// PlayOneShot lets a new prompt overlap one already playing on the same source.
    /// </summary>
    public void PlayOpenEyes()
    {
        if (I2.Loc.LocalizationManager.CurrentLanguage == "French")
            VoiceAudioSource.PlayOneShot(FR_EyesOpenAudioClip);
        else
            VoiceAudioSource.PlayOneShot(EN_EyesOpenAudioClip);
    }

    public void PlayCloseEyes()
    {
        if (I2.Loc.LocalizationManager.CurrentLanguage == "French")
            VoiceAudioSource.PlayOneShot(FR_EyesCloseAudioClip);
        else
            VoiceAudioSource.PlayOneShot(EN_EyesCloseAudioClip);
    }
}
