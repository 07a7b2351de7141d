/*
 * After a party is created, this dialog shares its id and password. It switches between three
 * panels, LoginDialog, ShareDialog and InviteDialog, and Back steps back through them. With a
 * Facebook session, Start lists each loaded friend under Content and empties the static
 * InviteFriendsList. InviteFriends passes that list to FBAppRequest.SendInvitation with the party
 * name and ticket value. If the creator holds no tickets, skipping or inviting opens ticket
 * selection. ShareWithOther sends the id and password as plain text through the Android share
 * intent.
 */
using TMPro;
using UnityEngine;
using PlayerIOClient;
using Facebook.Unity;
using UnityEngine.UI;

public class InviteFriendsDialog : MonoBehaviour
{
    private FBAppRequest fbAppRequest;
    /// <summary>
    /// Set in Start and not cleared when the dialog is destroyed.
    /// </summary>
    public static InviteFriendsDialog _Instance;
    public GameObject LoginDialog, ShareDialog, InviteDialog, Content;
    public TextMeshProUGUI PlayerId, Password;
    public Button FbInviteBtn;
    void Start()
    {
        _Instance = this;
        fbAppRequest = FindObjectOfType<FBAppRequest>();

        if (FB.IsLoggedIn)
        {
            GeneratePanel();
        }

        // Emptied so each opening of the dialog starts with no friends selected.
        if (FBAppRequest.InviteFriendsList != null)
        {
            FBAppRequest.InviteFriendsList.Clear();
        }
        // Both labels come from the party held by CreatePartyOption, so that party must exist
        // before this dialog starts.
        PlayerId.text = CreatePartyOption._Instance.PartyId.ToString();
        Password.text = CreatePartyOption._Instance.Password;
        if (!FB.IsLoggedIn && FbInviteBtn!=null)
        {
            FbInviteBtn.interactable = false;
        }
    }
    public void Back()
    {
        // Leaving from the share panel exits the party flow. It returns to party selection, sets
        // self_left before disconnecting any open connection, and resets the creator and joiner
        // flags.
        if (ShareDialog.activeSelf)
        {
            Destroy(this.gameObject);
            if (MainCanvas._Instance)
            {
                StartCoroutine(MainCanvas._Instance.movepartySelection(true));
            }
            if (Serversidecoding.pioconnection != null && Serversidecoding.pioconnection.Connected)
            {
                Serversidecoding._Instance.self_left = true;
                Serversidecoding.pioconnection.Disconnect();
            }
            CreatePartyOption._Instance.PartyCreator = false;
            CreatePartyOption._Instance.PartyJoiner = false;
        }
        else if (LoginDialog.activeSelf)
        {
            LoginDialog.SetActive(false);
            ShareDialog.SetActive(true);          
        }
        else if(GameObject.Find("PlayerPartyInfo(Clone)")!=null)
        {
            // When a PlayerPartyInfo dialog is open, Back only closes this dialog.
            Destroy(this.gameObject);
        }
        else if (InviteDialog.activeSelf)
		{
            // From the invite panel, Back returns to sharing only when the creator has no tickets;
            // otherwise it does nothing.
            if (CreatePartyOption._Instance.myTotalTicket < 1)
            {
                ShareDialog.SetActive(true);
                InviteDialog.SetActive(false);
            }
        }

    }

    private void GeneratePanel()
    {
        int count = 0;
        if (ProfileManager.FriendsList.Count > 0)
        {
            foreach (Facebook_UserData friend in ProfileManager.FriendsList)
            {
                GameObject FriendsContent = Instantiate(Resources.Load("Dialogs/InviteFriendsPanel")) as GameObject;
                FriendsContent.transform.SetParent(Content.transform, false);
                FriendsContent.name = friend.facebook_user_id;
                if (friend.UserImage != null)
                {
                    FriendsContent.transform.Find("ProfilePicture").GetComponent<Image>().sprite = friend.UserImage;
                }
                // Concatenating with "" turns a null name into empty text.
                FriendsContent.transform.Find("Name").GetComponent<TextMeshProUGUI>().text =""+friend.facebook_name;
                if (count % 2 != 0)
                {
                    FriendsContent.GetComponent<Image>().color = new Color(1f, 0.86f, 0.69f);
                }
                count++;
            }
        }
    }
    public void LoginDialogInvite()
    {      
        LoginDialog.SetActive(false);
        ShareDialog.SetActive(true);
    }
    public void ShareWithFacebook()
    {
        ShareDialog.SetActive(false);
        if (FB.IsLoggedIn)
        {
            InviteDialog.SetActive(true);      
        }      
    }
    public void ShareWithOther()
    {
        AndroidSocialGate.StartShareIntent("Share", "ID : "+CreatePartyOption._Instance.PartyId+" Password : "+CreatePartyOption._Instance.Password, "");
    }
    public void SkipShare()
    {
        // Zero or negative tickets open ticket selection and leave this dialog in place;
        // BackReason is set in both branches.
        if (CreatePartyOption._Instance.myTotalTicket <= 0)
        {
            DialogLoader._Instance.LoadTicketSelectionPanel();
        }
        else
        {
            Destroy(this.gameObject);
        }
        CreatePartyOption.BackReason = "ShareDialog";
    }

    public void LoginWithFacebook()
    {
        if (SoundManager._Instance)
        {
            SoundManager._Instance.buttonTapMusic();
        }
        // Party state is cleared before PlayOption is reloaded with NeedFbLogin set, so the login
        // happens in a fresh scene.
        Serversidecoding._Instance.joiningParty.Clear();
        CreatePartyOption.AllJoiningPlayerIdAndName.Clear();
        Serversidecoding.ClaimerNameAndPrice.Clear();
        DialogLoader.NeedFbLogin = true;
        UnityEngine.SceneManagement.SceneManager.LoadScene("PlayOption");
    }

    public void InviteFriends()
    {
        if (FB.IsLoggedIn)
        {
            // With nobody selected, the dialog returns to the share panel and refreshes the id and
            // password text.
            if(FBAppRequest.InviteFriendsList.Count>0)
            {
                fbAppRequest.SendInvitation(CreatePartyOption._Instance.partyname, CreatePartyOption._Instance.TicketValue, FBAppRequest.InviteFriendsList);
                Destroy(this.gameObject);
                if (CreatePartyOption._Instance.myTotalTicket <= 0)
                {
                    DialogLoader._Instance.LoadTicketSelectionPanel();
                }
            }
            else
            {
                InviteDialog.SetActive(false);
                ShareDialog.SetActive(true);
                PlayerId.text =""+ CreatePartyOption._Instance.PartyId;
                Password.text = CreatePartyOption._Instance.Password;
            }
        }
        else
        {
            Destroy(this.gameObject);
            DialogLoader._Instance.LoadFBLoginDialog();
        }
    }
}
