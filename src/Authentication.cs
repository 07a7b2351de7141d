/*
 * Signs the player in to PlayerIO with the device's unique identifier as username, or with a
 * Facebook access token. Authenticate shows a wait dialog and tries to log in. If the server
 * answers UnknownUser, it calls CreateUser, which sends the same username and password with a
 * register flag. On success each path stores the client in LoadingScript.player, writes the player
 * name and login kind to PlayerPrefs, loads chips, and switches scene. Device-id failures close
 * the wait dialog and show a message, while Facebook failures are only logged.
 */
using DG.Tweening;
using HedgehogTeam.EasyTouch;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.SocialPlatforms;
using PlayerIOClient;
public class Authentication : MonoBehaviour
{
    /// <summary>
    /// Only the trimmed text of this field is saved as PlayerName after a device-id login; it is
    /// never sent to the server.
    /// </summary>
    public InputField sign_UserName;


    #region CreateUser
    /// <summary>
    /// Reached from Authenticate's error handler when the user is unknown. The wait dialog opened
    /// there stays up until this call fails or the scene changes.
    /// </summary>
    public void CreateUser()
    {
        string username = string.Empty;
        // Every branch takes SystemInfo.deviceUniqueIdentifier, so the username is the same on
        // every platform.
        if (Application.platform == RuntimePlatform.Android)
        {
            username = SystemInfo.deviceUniqueIdentifier;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            username = SystemInfo.deviceUniqueIdentifier;
        }
        else
        {
            username = SystemInfo.deviceUniqueIdentifier;
        }

        string gameId = "YOUR_PLAYERIO_GAME_ID";
        string connectionId = "public";
        Dictionary<string, string> playerInfo = new Dictionary<string, string>();
        // The register entry asks PlayerIO to create the account. The other fields match
        // Authenticate, so later logins send the same username.
        playerInfo.Add("register", "true");
        playerInfo.Add("username", username);
        playerInfo.Add("password", "YOUR_PLAYER_PASSWORD");
        PlayerIO.Authenticate(gameId, connectionId, playerInfo, null, delegate (Client client)
        {
            LoadingScript.player = client;
            PlayerPrefs.SetString("PlayerName", sign_UserName.text.Trim());
            PlayerPrefs.SetString("LoggedIn", "Yahoo");
            PlayerPrefs.SetString("Username", username);
            // A new account gets initial chips, where a returning login calls LoadBalance instead.
            CoinsManager.loadInitialChip();
            SceneManager.LoadScene("Main");
            // SceneManager.LoadScene finishes on the next frame, so this bonus fetch starts before
            // the scene actually switches.
            PlayerIO_PlayerInfo._Instance.FetchPlayerBonus();
        }, delegate (PlayerIOError error)
        {
            Debug.Log(error.Message);
            // A registration error starting with InvalidRegistrationData is logged as an account
            // that already exists; any failure closes the wait dialog so the player can try again.
            if (error.Message.StartsWith("InvalidRegistrationData"))
            {
                Debug.Log("user exist");
            }
            DialogLoader._Instance.CloseFetchingDataDialog();
            DialogLoader._Instance.LoadInformationDialog("Login failed.");
        });
    }
    #endregion

    #region Login (for connect persistent Player)
    /// <summary>
    /// The entry point for device-id login. It plays a tap sound if a SoundManager exists, then
    /// opens the wait dialog that every outcome below either closes or leaves to CreateUser.
    /// </summary>
    public void Authenticate()
    {
        if (SoundManager._Instance)
        {
            SoundManager._Instance.buttonTapMusic();
        }
        DialogLoader._Instance.LoadFetchingDataDialog("Please Wait");
        string username = string.Empty;
        if (Application.platform == RuntimePlatform.Android)
        {
            username = SystemInfo.deviceUniqueIdentifier;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            username = SystemInfo.deviceUniqueIdentifier;
        }
        else
        {
            username = SystemInfo.deviceUniqueIdentifier;
        }

        string gameId = "YOUR_PLAYERIO_GAME_ID";
        string connectionId = "public";
        Dictionary<string, string> playerInfo = new Dictionary<string, string>();
        playerInfo.Add("username", username);
        playerInfo.Add("password", "YOUR_PLAYER_PASSWORD");
        PlayerIO.Authenticate(gameId, connectionId, playerInfo, null, delegate (Client client)
        {
            LoadingScript.player = client;
            CoinsManager.LoadBalance();
            PlayerPrefs.SetString("PlayerName", sign_UserName.text.Trim());
            PlayerPrefs.SetString("LoggedIn", "Yahoo");
            PlayerPrefs.SetString("Username", username);
            SceneManager.LoadScene("Main");
            PlayerIO_PlayerInfo._Instance.FetchPlayerBonus();
        }, delegate (PlayerIOError error)
        {
            Debug.Log(error.Message);
            // Error kinds are told apart by the message prefix; any other error closes the wait
            // dialog and says the login failed.
            if (error.Message.StartsWith("UnknownUser"))
            {
                // The wait dialog is left open here because CreateUser closes it on failure.
                CreateUser();
            }
            else if (error.Message.StartsWith("NetworkIssue"))
            {
                DialogLoader._Instance.CloseFetchingDataDialog();
                DialogLoader._Instance.LoadInformationDialog("No internet connection.");
            }
            else
            {
                DialogLoader._Instance.CloseFetchingDataDialog();
                DialogLoader._Instance.LoadInformationDialog("Login failed.");
            }
        });
    }
    #endregion

    #region Login by fb (for connect persistent Player)
    /// <summary>
    /// A static method, so it reads the name from ProfileManager.currentUser rather than
    /// sign_UserName. It uses the publicfb connection and loads the scene with build index 2. It
    /// opens no dialog, and on failure it only logs.
    /// </summary>
    public static void AuthenticateWithFB(string AccessToken)
    {
        string gameId = "YOUR_PLAYERIO_GAME_ID";
        string connectionId = "publicfb";
        Dictionary<string, string> playerInfo = new Dictionary<string, string>();
        playerInfo.Add("accessToken", AccessToken);
        PlayerIO.Authenticate(gameId, connectionId, playerInfo, null, delegate (Client client)
        {
            LoadingScript.player = client;
            CoinsManager.LoadBalance();
            PlayerPrefs.SetString("PlayerName", ProfileManager.currentUser.facebook_name);
            PlayerPrefs.SetString("LoggedIn", "FB");
            SceneManager.LoadScene(2);
        }, delegate (PlayerIOError error)
        {
            Debug.Log(error.Message);
        });
    }
    #endregion
}
