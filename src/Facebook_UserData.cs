using UnityEngine;

// A Facebook user: the player (ProfileManager.currentUser) or one of the friends.
public class Facebook_UserData
{
    public string facebook_name;
    public string facebook_first_name;
    public string facebook_last_name;
    public string facebook_user_id;
    public string facebook_email;
    public Sprite UserImage;
}
