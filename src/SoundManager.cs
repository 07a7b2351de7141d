/*
 * Keeps a single audio manager alive across scene loads and restores the sound and voice on/off
 * settings from the PlayerPrefs keys "sound" and "voice". Each setting is mirrored three ways: a
 * bool flag, the volume of its own AudioSource (1 or 0), and the stored 0/1 value. Awake also
 * loads the number clips for language 0, sorted by number.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SoundManager : MonoBehaviour
{

    public static SoundManager _Instance;

    public AudioClip[] TicketPlay;
    public AudioClip[] SuccessClaim;
    public AudioClip[] GenerateNumber;
    public AudioClip[] PowerUps;

    public AudioClip YouWon;
    public AudioClip welComeSound;
    public AudioClip ticketClick;
    public AudioClip Startgame;
    public AudioClip playAgain;
    public AudioClip GameOver;
    public AudioClip claimWin;
    public AudioClip buttonTap;
    public AudioClip bogie;
    public AudioClip ClapSound;
    public AudioClip EventStartUpAlert;

    public AudioSource voiceAudioSource;
    public AudioSource soundAudioSource;

    public bool isVoice;

    public bool isSound;
    public bool isWelcomeSound;


    void Awake()
    {
             
        // A later copy destroys its own GameObject, so _Instance keeps pointing at the first copy,
        // which survives scene loads.
        if (_Instance)
        {
            Destroy(this.gameObject);
        }
        else
        {
            DontDestroyOnLoad(this.gameObject);
            _Instance = this;
            isWelcomeSound = true;
        }


        // On first run there is no stored key, so sound defaults to on and 1 is written.
        if (!PlayerPrefs.HasKey("sound"))
        {
            PlayerPrefs.SetInt("sound", 1);
            soundAudioSource.volume = 1;
            isSound = true;
        }
        else
        {
            if (PlayerPrefs.GetInt("sound") == 1)
            {
                isSound = true;
                soundAudioSource.volume = 1;
            }
            else
            {
                isSound = false;
                soundAudioSource.volume = 0;
            }
        }

        // Voice follows the same rule as sound, but it is kept under its own key and AudioSource.
        if (!PlayerPrefs.HasKey("voice"))
        {
            PlayerPrefs.SetInt("voice", 1);
            voiceAudioSource.volume = 1;
            isVoice = true;
        }
        else
        {
            if (PlayerPrefs.GetInt("voice") == 1)
            {
                isVoice = true;
                voiceAudioSource.volume = 1;
            }
            else
            {
                isVoice = false;
                voiceAudioSource.volume = 0;
            }
        }

        LoadNumberSound(0);
    }

    /// <summary>
    /// Language 0 loads the Hindi folder and any other value loads the English one; the 90-slot
    /// array made first is replaced by whatever LoadAll returns.
    /// </summary>
    public void LoadNumberSound(int language)
    {
        GenerateNumber = new AudioClip[90];
      
        if(language==0)
        {
            GenerateNumber = Resources.LoadAll<AudioClip>("Sounds/Hindi/");
        }
        else
        {
            GenerateNumber = Resources.LoadAll<AudioClip>("Sounds/English/");
        }

        // Clips are sorted by their names read as integers, so "10" follows "9" rather than "1" as
        // plain string order would; a name that is not an integer makes int.Parse throw.
        System.Array.Sort<AudioClip>(GenerateNumber, delegate (AudioClip x, AudioClip y)
        {
            if (int.Parse(x.name) < int.Parse(y.name))
            {
                return -1;
            }
            if (int.Parse(x.name) > int.Parse(y.name))
            {
                return 1;
            }
            return 0;
        });
    }

    public void buttonTapMusic()
    {
        soundAudioSource.PlayOneShot(buttonTap);
    }

}
