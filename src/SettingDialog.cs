/*
 * Keeps the notification switch in PlayerPrefs and cancels scheduled local notifications to match
 * it. It also logs out of Facebook and local state, and opens other dialogs or web pages; each
 * button that opens another dialog destroys this one.
 */
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using UnityEngine.SceneManagement;
using TMPro;

public class SettingDialog : MonoBehaviour {

	//Slider for on off for notification
	public Slider notificatinSlider;

	// Use this for initialization
	void Start () 
	{
		//checking the value of sliders
		//notification
		if (PlayerPrefs.GetString("notificationonoff") == "1") {
			// A stored "1" turns the slider on and cancels the notification saved under
			// NotificationId; any other stored value, including none, turns it off and cancels all
			// local notifications on Android or iOS.
			notificatinSlider.value=1;

			if(Application.platform == RuntimePlatform.Android)
			{
				SA_Singleton<AndroidNotificationManager>.Instance.CancelLocalNotification (PlayerPrefs.GetInt("NotificationId"),true);
			}
			else if(Application.platform == RuntimePlatform.IPhonePlayer)
			{
				ISN_Singleton<IOSNotificationController>.Instance.CancelLocalNotificationById(PlayerPrefs.GetInt("NotificationId"));
			}
		} else {
			notificatinSlider.value = 0;

			if(Application.platform == RuntimePlatform.Android)
			{
				SA_Singleton<AndroidNotificationManager>.Instance.CancelAllLocalNotifications ();
			}
			else if(Application.platform == RuntimePlatform.IPhonePlayer)
			{
				ISN_Singleton<IOSNotificationController>.Instance.CancelAllLocalNotifications();
			}
		}
	}

	//close button calls this function
	public void Close()
	{
		Destroy (this.gameObject);            
	}

	//when notification on off button clicked this function is called
	public void notificatioOnOff()
	{
		// Makes the same choice as Start, but saves the slider's new value first so the next
		// opening restores it.
		if (notificatinSlider.value == 1) {
			PlayerPrefs.SetString("notificationonoff","1");
			if(Application.platform == RuntimePlatform.Android)
			{
				SA_Singleton<AndroidNotificationManager>.Instance.CancelLocalNotification (PlayerPrefs.GetInt("NotificationId"),true);
			}
			else if(Application.platform == RuntimePlatform.IPhonePlayer)
			{
				ISN_Singleton<IOSNotificationController>.Instance.CancelLocalNotificationById(PlayerPrefs.GetInt("NotificationId"));
			}
		} else {
			PlayerPrefs.SetString("notificationonoff","0");

			if(Application.platform == RuntimePlatform.Android)
			{
				SA_Singleton<AndroidNotificationManager>.Instance.CancelAllLocalNotifications ();
			}
			else if(Application.platform == RuntimePlatform.IPhonePlayer)
			{
				ISN_Singleton<IOSNotificationController>.Instance.CancelAllLocalNotifications();
			}
		}
	}

	public void OnLogout()
	{
		// Clears the cached email, any Facebook session, the logged-in flag, the profile picture
		// choice and the shown name before loading PlayOption.
		ProfileManager.currentUser.facebook_email = null;
        
        //Buuton Tap Sound
        if (SoundManager._Instance)
        {
            SoundManager._Instance.buttonTapMusic();
        }

		if (FB.IsLoggedIn) {
			FB.LogOut();
		}

		PlayerPrefs.SetString("LoggedIn", string.Empty);
		PlayerPrefs.SetString("ProfilePicture","Picture1");

		MainCanvas._Instance.playerName.GetComponent<TextMeshProUGUI> ().text = string.Empty;

		SceneManager.LoadScene ("PlayOption");
		// These static flags are set after LoadScene; the scene itself loads on a later frame.
		PlayOption.check = true;

        DialogLoader.GameStarted = true;

        CreatePartyOption.isRegisteredOneSignal = false;

		Destroy (this.gameObject);
	}

	public void soundOption()
	{
		DialogLoader._Instance.LoadSoundOptionDialog();
		Destroy (this.gameObject);
	}

	public void languageOption()
	{

		DialogLoader._Instance.LoadLanguageDialog();
		Destroy (this.gameObject);
	}

	public void aboutGame()
	{
		// Destroy takes effect at the end of the frame, so destroying before loading the next
		// dialog behaves like the other buttons' order.
		Destroy (this.gameObject);
		DialogLoader._Instance.LoadAboutGameDialog();
	}

	public void Help_Support()
	{

		DialogLoader._Instance.LoadHelpAndSupportDialog();
		Destroy (this.gameObject);
	}

	public void privacyAndLegal()
	{
		// The privacy, tutorial and how-to-play buttons open external pages and leave this dialog
		// open.
		Application.OpenURL("http://partygame.example/privacy-policy/");
	}

	public void GameTutorial()
	{
		Application.OpenURL ("http://partygame.example/game-tutorial/");
	}

	public void HowToPlay()
	{

		Application.OpenURL ("https://youtu.be/ZTkQ8F3yFwE");
	}
}
