/*
 * Loads the logged-in player's Facebook profile, profile picture and friends list into static
 * fields that other code reads. Login triggers three Graph API calls through the LoggedIn event.
 * Each successful callback sets its own FBConnection flag and starts CheckFBLoginComplete, so the
 * check runs once per completed fetch. An error in a fetch loads the PlayOption scene instead.
 * Friend pictures arrive later through a static coroutine, so a friend's UserImage can still be
 * empty when the friends flag is set.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook.Unity;
using System;
using System.Collections;
using UnityEngine.SceneManagement;

public class ProfileManager : MonoBehaviour
{
    /// <summary>
    /// This class controls the profile of the player taken from the his facebook acc
    /// </summary>
    #region
    public static ProfileManager _Instance;
    #endregion
    #region
    /// <summary>
    /// The current user
    /// </summary>
    public static Facebook_UserData currentUser;
    /// <summary>
    /// Rebuilt on each successful friends fetch; it holds at most 100 friends because only one page
    /// is requested.
    /// </summary>
    public static List<Facebook_UserData> FriendsList;
    #endregion





    #region
    /// <summary>
    /// All three fetches start from the same login event; unsubscribing in OnDisable keeps them
    /// from running on a disabled component.
    /// </summary>
    void OnEnable()
    {
        MainCanvas.LoggedIn += GetProfilePicture;
        MainCanvas.LoggedIn += FetchFBProfile;
        MainCanvas.LoggedIn += getFBFriends;

    }
    void OnDisable()
    {
        MainCanvas.LoggedIn -= GetProfilePicture;
        MainCanvas.LoggedIn -= FetchFBProfile;
        MainCanvas.LoggedIn -= getFBFriends;
    }

    #endregion

    // UNITY Important methods
    #region
    void Awake()
    {
        _Instance = this;
        // Replaced with an empty object on each Awake, so profile data from an earlier instance is
        // discarded.
        currentUser = new Facebook_UserData();
    }
    #endregion

    /// <summary>
    /// To get the Profile Picture from the facebook
    /// </summary>
    public void GetProfilePicture()
    {
        FB.API("me/picture?type=square&height=100&width=100", HttpMethod.GET, FbGetPicture);
    }
    void FbGetPicture(IGraphResult result)
    {
        // The sprite rect assumes the 100 by 100 size requested above. With neither a texture nor
        // an error nothing happens, and the picture flag stays unset.
        if (result.Texture != null)
        {
            currentUser.UserImage = Sprite.Create(result.Texture, new Rect(0, 0, 100, 100), new Vector2(0f, 0f));
            FBConnection.isProfilePictureFetched = true;

            if (MainCanvas._Instance != null)
            {
                MainCanvas._Instance.ProfilePicture.sprite = currentUser.UserImage;    
            }

            StartCoroutine(FBConnection._Instance.CheckFBLoginComplete());
        }
        else
        {
            if (result.Error != null)
            {
                SceneManager.LoadScene("PlayOption");
            }

        }
    }
    #region FetchFbProfile
    public void FetchFBProfile()
    {
        // Only email is named beyond the name fields; id is returned by the Graph API by default
        // and is read in the callback.
        FB.API("/me?fields=name,first_name,last_name,email", HttpMethod.GET, FetchProfileCallback, new Dictionary<string,string>());
    }
    void FetchProfileCallback(IGraphResult result)
    {
        if (result.Error == null)
        {

            // Requests the picture again, so on login it is fetched both here and by the LoggedIn
            // handler.
            GetProfilePicture();

            Dictionary<string, object> dict = (Dictionary<string, object>)result.ResultDictionary;

            // name, first_name, last_name and id are read by indexer, so a missing key throws
            // KeyNotFoundException; email alone is optional and is stored in PlayerPrefs under
            // emailid.
            currentUser.facebook_name = dict["name"].ToString();
            currentUser.facebook_first_name = dict["first_name"].ToString();
            currentUser.facebook_last_name = dict["last_name"].ToString();
            currentUser.facebook_user_id = dict["id"].ToString();

            if (dict.ContainsKey("email"))
            {
                PlayerPrefs.SetString("emailid", dict["email"].ToString());
            }

            FBConnection.isFBUserProfileFetched = true;


            if (MainCanvas._Instance != null)
            {
                MainCanvas._Instance.playerName.text = currentUser.facebook_name;    
            }

            StartCoroutine(FBConnection._Instance.CheckFBLoginComplete());
        }
        else
        {
            if (result.Error != null)
            {
                SceneManager.LoadScene("PlayOption");
            }
        }
    }
    #endregion
    #region GetFBFriends

    public void getFBFriends()
    {
        // Do something if logged in
        if (FB.IsLoggedIn)
        {
            // limit=100 caps the single page that retrieveFriendsData reads.
            FB.API("me/friends?fields=id,name,first_name&limit=100", HttpMethod.GET, retrieveFriendsData);
        }
    }

    void retrieveFriendsData(IGraphResult result)
    {
        // Check for FB SDK Error
        if (result.Error != null)
        {
            SceneManager.LoadScene("PlayOption");

        }
        else
        {
            // Process Result
            if (result.ResultDictionary.ContainsKey("data"))
            {

                List<object> friendsData = (List<object>)result.ResultDictionary["data"];

                FriendsList = new List<Facebook_UserData>();



                foreach (object friendInstance in friendsData)
                {
                    Facebook_UserData frnd = new Facebook_UserData();

                    Dictionary<string, object> friendObject = (Dictionary<string, object>)friendInstance;

                    if (friendObject.ContainsKey("name"))
                    {
                        frnd.facebook_name = friendObject["name"].ToString();
                    }

                    if (friendObject.ContainsKey("first_name"))
                    {
                        frnd.facebook_first_name = friendObject["first_name"].ToString();
                    }

                    if (friendObject.ContainsKey("id"))
                    {
                        frnd.facebook_user_id = friendObject["id"].ToString();

                        // The download runs in the background; the friend is added to the list
                        // immediately and UserImage is filled in once the picture arrives.
                        LoadImgFromId(frnd.facebook_user_id, (Sprite pictureSprite) =>
                        {
                            if (pictureSprite != null)
                            {
                                frnd.UserImage = pictureSprite;
                            }
                            else
                            {
                                Debug.Log("pictureTexture null...");
                            }

                        });
                    }

                    FriendsList.Add(frnd);
                }

                FBConnection.isFBFriendsFetched = true;

                StartCoroutine(FBConnection._Instance.CheckFBLoginComplete());
            }
        }
    }

    /// <summary>
    /// Runs the download on Coroutiner so that a static caller needs no MonoBehaviour of its own.
    /// </summary>
    public static void LoadImgFromId(string id, Action<Sprite> callback)
    {
        Coroutiner.StartCoroutine(LoadImgEnumerator(id, callback));
    }

    public static IEnumerator LoadImgEnumerator(string Id, Action<Sprite> callback)
    {
        // The 74 by 74 size matches the rect used for the sprite below.
        string url = "https://graph.facebook.com/" + Id + "/picture?width=74&height=74";

        using WWW www = new WWW(url);

        yield return www;

        // On error the callback is never called, so a failed picture produces no completion notice
        // for the caller.
        if (www.error != null)
        {
            Debug.LogError("LoadImgEnumerator Error: " + www.error + " Id: " + Id);
            yield break;
        }
        else
        {
            Sprite sprite = Sprite.Create(www.texture, new Rect(0, 0, 74, 74), new Vector2(0, 0));
            sprite.name = Id;

            callback(sprite);
        }
    }



    #endregion


}
