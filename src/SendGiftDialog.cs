/*
 * Lists the player's friends as gift rows and preselects every friend's id into the shared
 * FBAppRequest.SendGiftList; coin gifts are sent to that list on request. SetProgresBar, called
 * from outside, shows progress as that list's size against the friend count. OnDisable clears the
 * list, so the next opening starts fresh.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SendGiftDialog : MonoBehaviour
{
    public static SendGiftDialog _Instance;

    public GameObject Content;
    public GameObject InviteFriendsPanel;
    public GameObject SendGiftButton;

    public Image FillImage;

    void OnEnable()
    {
        // Set on every enable, so outside callers reach the most recently opened dialog.
        _Instance = this;

        GenerateFriendsPanel();
    }

    void OnDisable()
    {
        FBAppRequest.SendGiftList.Clear();
    }

    private void GenerateFriendsPanel()
    {
        int count = 0;

        if (ProfileManager.FriendsList.Count > 0)
        {
            // Set only when there is at least one friend; with none, no rows are created.
            transform.Find("Dialog/OutOfGiftSend").transform.GetComponentInChildren<TextMeshProUGUI>().text = "0 out of " + ProfileManager.FriendsList.Count + " gifts sent.";

            foreach (Facebook_UserData user in ProfileManager.FriendsList)
            {
                GameObject friendRow = Instantiate(Resources.Load("Dialogs/SendGiftFriendsPanel")) as GameObject;
                friendRow.transform.SetParent(Content.transform, false);
                friendRow.name = user.facebook_user_id;

                // Every friend is selected; Distinct after each add keeps repeated ids out of the
                // list.
                FBAppRequest.SendGiftList.Add(user.facebook_user_id);
                FBAppRequest.SendGiftList = FBAppRequest.SendGiftList.Distinct().ToList();

                if (user.UserImage != null)
                {
                    friendRow.transform.Find("ProfilePicture").GetComponent<Image>().sprite = user.UserImage;
                }

                friendRow.transform.Find("Name").GetComponent<TextMeshProUGUI>().text = string.Empty + user.facebook_name;

                // count starts at 0, so the 2nd, 4th and later even-numbered rows are tinted.
                if (count % 2 != 0)
                {
                    friendRow.GetComponent<Image>().color = new Color(1, 0.86f, 0.69f);
                }

                count++;
            }
        }
    }

    public void Close()
    {
        Destroy(gameObject);
    }

    public void SendGift()
    {
        //Buuton Tap Sound
        if (SoundManager._Instance)
        {
            SoundManager._Instance.buttonTapMusic();
        }

        // Sends only when at least one id is in the list.
        if (FBAppRequest.SendGiftList.Count > 0)
        {
            FBAppRequest._Instance.SendGift(GIFT_TYPE.coins, ACTION_TYPE.accept_send, FBAppRequest.SendGiftList, null);
        }
    }

    public void SetProgresBar()
    {
        // Fraction of friends in the list; for example, 3 of 4 gives 0.75 and "3 out of 4 gifts
        // sent." When the counts match, the invite panel replaces the send button.
        FillImage.fillAmount = (float)FBAppRequest.SendGiftList.Count / (float)ProfileManager.FriendsList.Count;


        transform.Find("Dialog/OutOfGiftSend").transform.GetComponentInChildren<TextMeshProUGUI>().text
            = string.Empty + FBAppRequest.SendGiftList.Count + " out of " + ProfileManager.FriendsList.Count + " gifts sent.";

        if (ProfileManager.FriendsList.Count == FBAppRequest.SendGiftList.Count)
        {
            InviteFriendsPanel.SetActive(true);
            SendGiftButton.SetActive(false);
        }
    }

    public void InviteFriends()
    {
        FBConnection._Instance.Invite();
    }
}
