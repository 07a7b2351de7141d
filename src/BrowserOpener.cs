/*
 * Opens the tutorial and privacy-policy pages in an in-app browser, both with the same bar and
 * text colours and a fixed page title, and clears that browser's cache on request.
 */
using UnityEngine;
public class BrowserOpener : MonoBehaviour
{
	/// <summary>
	/// Unity serializes public fields, so URLs set in the Inspector replace these defaults.
	/// </summary>
	public string GameTutorial= "http://game-site.example/game-tutorial";
	public string PrivacyPolicy= "http://game-site.example/privacy-policy";
    public void ShowGameTutorial()
	{
		InAppBrowser.DisplayOptions options = new InAppBrowser.DisplayOptions();
		options.barBackgroundColor = "#CE6035FF";
		options.textColor = "#FFFFFFFF";
		// With the URL not used as the title, the pageTitle set next is what the bar shows.
		options.displayURLAsPageTitle = false;
		options.pageTitle = "Game Tutorial";
		InAppBrowser.OpenURL(GameTutorial,options);
	}
	public void ShowPrivacyPolicy()
	{
		InAppBrowser.DisplayOptions options = new InAppBrowser.DisplayOptions();
		options.barBackgroundColor = "#CE6035FF";
		options.textColor = "#FFFFFFFF";
		options.displayURLAsPageTitle = false;
		options.pageTitle = "Privacy Policy";
		InAppBrowser.OpenURL(PrivacyPolicy,options);
	}
	public void OnClearCacheClicked()
	{
		InAppBrowser.ClearCache();
	}
}
