using System.Collections;
using Facebook.Unity;
using PlayerIOClient;
using UnityEngine;
using UnityEngine.SceneManagement;

// The Loading scene's script: checks the connection and sends the player to sign-in or the main menu.
public class LoadingScript : MonoBehaviour
{
    public static Client player;

    public static bool checkInternetConnection()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    void Start()
    {
        StartCoroutine(Begin());
    }

    IEnumerator Begin()
    {
        // DialogLoader sets _Instance in its own Start.
        while (DialogLoader._Instance == null)
            yield return null;

        if (!checkInternetConnection())
        {
            // InformationDialog reloads this scene every 5 s once the connection is back.
            DialogLoader._Instance.LoadInformationDialog("No internet connection.");
            yield break;
        }

        string loggedIn = PlayerPrefs.GetString("LoggedIn");
        if (loggedIn == "Yahoo")
        {
            // MainCanvas signs the guest in again.
            SceneManager.LoadScene("Main");
        }
        else if (loggedIn == "FB")
        {
            // FBConnection initialises the SDK; a stored session gives a token to sign in with.
            while (FBConnection._Instance == null || !FB.IsInitialized)
                yield return null;
            if (FB.IsLoggedIn && AccessToken.CurrentAccessToken != null)
                Authentication.AuthenticateWithFB(AccessToken.CurrentAccessToken.TokenString);
            else
                SceneManager.LoadScene("PlayOption");
        }
        else
        {
            SceneManager.LoadScene("PlayOption");
        }
    }
}
