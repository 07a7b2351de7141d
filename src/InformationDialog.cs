/*
 * This information popup offers back, update and invite actions. On the Loading scene, an
 * instantiated copy checks connectivity every five seconds after a one-second delay and reloads
 * Loading once the connection succeeds. OnDestroy cancels that polling.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Threading.Tasks;

public class InformationDialog : MonoBehaviour
{
	void Start()
	{
		// Unity appends "(Clone)" to instantiated objects, so only a prefab-created copy polls.
		if(SceneManager.GetActiveScene().name=="Loading" && gameObject.name== "InformationDialog(Clone)")
		{
			InvokeRepeating("CheckWifiConnection", 1f, 5f);
		}
	}
	void OnDestroy()
	{
		CancelInvoke("CheckWifiConnection");
	}
	void CheckWifiConnection()
	{
		_ = CheckWifiConnectionAsync();
	}
	/// <summary>
	/// Nothing is awaited, so this runs synchronously within the repeating call.
	/// </summary>
	async Task CheckWifiConnectionAsync()
	{
		
			if (LoadingScript.checkInternetConnection())
			{
				SceneManager.LoadScene("Loading");
			}
		
	}
	public void Back()
	{
		Destroy(this.gameObject);
		// After Destroy the rest of Back still runs this frame; off the Loading scene it closes an
		// auto or live events dialog only when no AllUpcomingPartiesList is present.
		if(SceneManager.GetActiveScene().name=="Loading")
		{
			SceneManager.LoadScene("Loading");
		}
		else if (GameObject.Find("AutoEventsDialog(Clone)") != null && FindObjectOfType<AllUpcomingPartiesList>() == null)
        {
			Destroy(GameObject.Find("AutoEventsDialog(Clone)"));
		}
		else if (GameObject.Find("LiveEventsDialog(Clone)") != null && FindObjectOfType<AllUpcomingPartiesList>()==null)
		{
			Destroy(GameObject.Find("LiveEventsDialog(Clone)"));
		}
	}
	public void UpdateApp()
	{
		// Opens the store page for the running platform; on any other platform nothing happens.
		if(Application.platform==RuntimePlatform.Android)
		{
			Application.OpenURL("https://play.google.com/store/apps/details?id=com.zensavik");
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			Application.OpenURL("https://itunes.apple.com/us/app/zensavik/id1359110989");
		}
	}
	public void InviteAndEarn()
	{
		if (FindObjectOfType<BranchIO>() != null)
		{
			FindObjectOfType<BranchIO>().ShareLink();
		}
		Destroy(this.gameObject);
	}
}
