/*
 * Drives a sound settings panel with a master slider and one slider each for effects and voice,
 * where a value of 0 means on and 1 means off. Start mirrors SoundManager's isSound and isVoice
 * flags onto the sliders. The per-channel handlers write the flag, the AudioSource volume and a
 * PlayerPrefs key, then re-derive the master slider from both flags, while setImage swaps
 * background and handle sprites.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SoundOption : MonoBehaviour
{
    public GameObject SoundEffectObject, VoiceEffectObject;
    public Slider DisableAllSlider, SoundEffectSlider, VoiceEffectSlider;

    //references for the sprites required
    public Sprite enableHandle, enableBackground;
    public Sprite dissableHandle, dissableBackground;


    void Start()
    {
        if (SoundManager._Instance.isVoice == false && SoundManager._Instance.isSound == false)
        {
            // Assigning Slider.value raises onValueChanged when the value changes, so handlers
            // wired to these sliders can run during Start.
            DisableAllSlider.value = 1f;
            setImage(DisableAllSlider, false);
            setImage(SoundEffectSlider, false);
            setImage(VoiceEffectSlider, false);

        }
        else if (SoundManager._Instance.isVoice && SoundManager._Instance.isSound)
        {
            DisableAllSlider.value = 0f;
            setImage(DisableAllSlider, true);
            setImage(SoundEffectSlider, true);
            setImage(VoiceEffectSlider, true);

        }
        else
        {
            // With mixed flags the master slider is left untouched and no sprites are swapped;
            // only the two per-channel values are set.
            if (SoundManager._Instance.isVoice)
            {
                VoiceEffectSlider.value = 0;
            }
            else
            {
                VoiceEffectSlider.value = 1;
            }

            if (SoundManager._Instance.isSound)
            {
                SoundEffectSlider.value = 0;
            }
            else
            {
                SoundEffectSlider.value = 1;
            }
        }

    }

    /// <summary>
    /// The indices assume the usual slider hierarchy: child 0 holds the background Image and the
    /// first child of child 2 holds the handle Image.
    /// </summary>
    private void setImage(Slider slider,bool enable)
    {
        if (enable)
        {
            slider.gameObject.transform.GetChild(0).GetComponent<Image>().sprite = enableBackground;
            slider.gameObject.transform.GetChild(2).GetChild(0).GetComponent<Image>().sprite = enableHandle;

        }
        else
        {
            slider.gameObject.transform.GetChild(0).GetComponent<Image>().sprite = dissableBackground;
            slider.gameObject.transform.GetChild(2).GetChild(0).GetComponent<Image>().sprite = dissableHandle;
        }

    }
    public void Close()
    {
        Destroy(this.gameObject);
    }

    public void DisableAllSliderOnOff()
    {
        if (SoundManager._Instance)
            SoundManager._Instance.buttonTapMusic();

        // This handler never sets isSound or isVoice itself; they change only if the new
        // per-channel values reach the two handlers below, and the SoundOff check reads whatever
        // that left.
        if (DisableAllSlider.value == 0)
        {
            SoundEffectSlider.value = 0;
            VoiceEffectSlider.value = 0;
            setImage(DisableAllSlider, true);
            setImage(SoundEffectSlider, true);
            setImage(VoiceEffectSlider, true);

        }
        else
        {
            SoundEffectSlider.value = 1;
            VoiceEffectSlider.value = 1;
            setImage(DisableAllSlider, false);
            setImage(SoundEffectSlider, false);
            setImage(VoiceEffectSlider, false);
        }

        // GameObject.Find returns only active objects; SoundOff's first child is shown while
        // either channel is on and hidden when both are off.
        if (GameObject.Find("SoundOff"))
        {
            if (!SoundManager._Instance.isSound && !SoundManager._Instance.isVoice)
            {
                GameObject.Find("SoundOff").transform.GetChild(0).gameObject.SetActive(false);
            }
            else
            {
                GameObject.Find("SoundOff").transform.GetChild(0).gameObject.SetActive(true);
            }
        }
    }

    public void SoundEffectSliderOnOff()
    {
        if (SoundManager._Instance)
            SoundManager._Instance.buttonTapMusic();

        // Value 0 sets the flag, the volume and the stored "sound" value to on together; 1 turns
        // all three off.
        if (SoundEffectSlider.value == 0)
        {
            PlayerPrefs.SetInt("sound", 1);
            SoundManager._Instance.isSound = true;
            SoundManager._Instance.soundAudioSource.volume = 1;
            setImage(SoundEffectSlider, true);
        }
        else
        {
            PlayerPrefs.SetInt("sound", 0);
            SoundManager._Instance.isSound = false;
            SoundManager._Instance.soundAudioSource.volume = 0;
            setImage(SoundEffectSlider, false);
        }

        // Example: voice already off, effects slider moved to 1, isSound becomes false, so both
        // are off and master goes to 1 with disabled sprites; a mix leaves master as it was.
        if (SoundManager._Instance.isVoice == false && SoundManager._Instance.isSound == false)
        {
            DisableAllSlider.value = 1f;
            setImage(DisableAllSlider, false);
        }
        else if (SoundManager._Instance.isVoice && SoundManager._Instance.isSound)
        {
            DisableAllSlider.value = 0;
            setImage(DisableAllSlider, true);
        }
    }

    public void VoiceEffectSliderOnOff()
    {
        if (SoundManager._Instance)
            SoundManager._Instance.buttonTapMusic();

        if (VoiceEffectSlider.value == 0)
        {
            PlayerPrefs.SetInt("voice", 1);
            SoundManager._Instance.isVoice = true;
            SoundManager._Instance.voiceAudioSource.volume = 1;
            setImage(VoiceEffectSlider, true);
        }
        else
        {
            PlayerPrefs.SetInt("voice", 0);
            SoundManager._Instance.isVoice = false;
            SoundManager._Instance.voiceAudioSource.volume = 0;
            setImage(VoiceEffectSlider, false);
        }

        if (SoundManager._Instance.isVoice == false && SoundManager._Instance.isSound == false)
        {
            DisableAllSlider.value = 1f;
            setImage(DisableAllSlider, false);
        }
        else if (SoundManager._Instance.isVoice && SoundManager._Instance.isSound)
        {
            DisableAllSlider.value = 0;
            setImage(DisableAllSlider, true);
        }
    }

}
