using UnityEngine;


public class SettingPanel : MonoBehaviour
{

    public static SettingPanel _Instance;

    public GameObject SoundOn;

    // Use this for initialization
    void Start()
    {
        // Holds this component so other scripts can reach the panel through the static field.
        _Instance = gameObject.GetComponent<SettingPanel>();
    }

    #region Method


    public void Back()
    {
        DialogLoader._Instance.LoadQuiteGameDialog();
    }

    public void LaddyVoice()
    {
        
    }

    public void Info()
    {
        if (SoundManager._Instance)
        {
            SoundManager._Instance.buttonTapMusic();
        }

        DialogLoader._Instance.LoadHelpDialog();
    }

    public void SoundOption()
    {
        DialogLoader._Instance.LoadSoundOptionDialog();
    }

    /// <summary>
    /// Sound and voice are always switched together. The visible state of SoundOn decides which way
    /// the toggle goes; the sources' volumes change at once, and the stored 0/1 values are what
    /// SoundManager reads on its next startup.
    /// </summary>
    public void SoundOnOff()
    {

        if (SoundOn.activeSelf)
        {
            SoundOn.SetActive(false);
            PlayerPrefs.SetInt("sound", 0);
            SoundManager._Instance.isSound = false;
            SoundManager._Instance.soundAudioSource.volume = 0;
            PlayerPrefs.SetInt("voice", 0);
            SoundManager._Instance.isVoice = false;
            SoundManager._Instance.voiceAudioSource.volume = 0;
        }
        else
        {
            SoundOn.SetActive(true);
            PlayerPrefs.SetInt("sound", 1);
            SoundManager._Instance.isSound = true;
            SoundManager._Instance.soundAudioSource.volume = 1;
            PlayerPrefs.SetInt("voice", 1);
            SoundManager._Instance.isVoice = true;
            SoundManager._Instance.voiceAudioSource.volume = 1;
        }
    }

    #endregion
}
