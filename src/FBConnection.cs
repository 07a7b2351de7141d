using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;

// Kept across scenes: initialises the Facebook SDK, logs in and tracks the four fetches after login.
public class FBConnection : MonoBehaviour
{
    public static FBConnection _Instance;

    // Set by ProfileManager and FBAppRequest when their part of the login data has arrived.
    public static bool isProfilePictureFetched;
    public static bool isFBUserProfileFetched;
    public static bool isFBFriendsFetched;
    public static bool isFBAppRequestFetched;

    void Awake()
    {
        if (_Instance)
        {
            Destroy(gameObject);
            return;
        }
        _Instance = this;
        DontDestroyOnLoad(gameObject);
        if (!FB.IsInitialized)
            FB.Init(OnInitComplete);
        else
            FB.ActivateApp();
    }

    void OnInitComplete()
    {
        if (FB.IsInitialized)
            FB.ActivateApp();
        else
            Debug.Log("Failed to initialize the Facebook SDK");
    }

    public void LoginWithReadPermission()
    {
        DialogLoader._Instance.LoadFetchingDataDialog("Please Wait");
        FB.LogInWithReadPermissions(new List<string> { "public_profile", "email", "user_friends" }, AuthCallback);
    }

    void AuthCallback(ILoginResult result)
    {
        if (result.Error == null && !result.Cancelled && FB.IsLoggedIn && AccessToken.CurrentAccessToken != null)
        {
            // Outside PlayOption the main menu is already past its first login, so ask it to fetch the profile again.
            if (SceneManager.GetActiveScene().name != "PlayOption")
                DialogLoader.NeedFbLogin = true;
            Authentication.AuthenticateWithFB(AccessToken.CurrentAccessToken.TokenString);
        }
        else
        {
            DialogLoader._Instance.CloseFetchingDataDialog();
            DialogLoader._Instance.LoadInformationDialog(result.Cancelled ? "Facebook login cancelled." : "Facebook login failed.");
        }
    }

    // Closes the "Fetching data" dialog once profile, picture, friends and app requests are all in.
    public IEnumerator CheckFBLoginComplete()
    {
        if (isProfilePictureFetched && isFBUserProfileFetched && isFBFriendsFetched && isFBAppRequestFetched)
        {
            isProfilePictureFetched = isFBUserProfileFetched = isFBFriendsFetched = isFBAppRequestFetched = false;
            DialogLoader._Instance.CloseFetchingDataDialog();
        }
        yield break;
    }

    public void Invite()
    {
        FB.AppRequest(message: "Come and play Tambola with me!", title: "Invite friends to play", callback: delegate (IAppRequestResult result)
        {
            if (result.Error != null)
                Debug.Log("Invite error: " + result.Error);
        });
    }
}
