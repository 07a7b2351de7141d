/*
 * Picks the language, stored in PlayerPrefs under "Language": 0 turns on the hindi toggle, any
 * other value turns on english, and a missing key is saved as 0. SetLanguage saves the toggle
 * state and closes the dialog; the static instance keeps one copy open.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LanguageSelectManager : MonoBehaviour
{
    public static LanguageSelectManager instance;
    public Toggle hindi, english;

    private void OnEnable()
	{
		if (PlayerPrefs.HasKey("Language"))
		{
			if (PlayerPrefs.GetInt("Language") == 0)
			{
				hindi.isOn = true;
			}
			else
			{
				english.isOn = true;
			}
		}
		else
		{
			PlayerPrefs.SetInt("Language", 0);
			hindi.isOn = true;
		}
	}
	void Start()
    {
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			// A second copy destroys itself, and CloseDialog clears instance so a later dialog can
			// register.
			Destroy(this.gameObject);
		}
	}

    public void SetLanguage()
	{
		if(hindi.isOn)
		{
			PlayerPrefs.SetInt("Language",0);
		}
		else
		{
			PlayerPrefs.SetInt("Language", 1);
		}
		CloseDialog();
	}

	public void CloseDialog()
	{
		Destroy(this.gameObject);
		instance = null;
	}
}
