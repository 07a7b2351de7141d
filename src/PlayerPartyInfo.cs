/*
 * Builds the party lobby screen, which lists party members and pending friend invitations, and
 * provides the handlers for the invite, ticket, share, quit, start and pause buttons. Start builds
 * the panel first and then applies coin, restart and banner-ad state. Member rows come from an
 * asynchronous database query, and its callback also sets the start button and status text. That
 * text can therefore change after Start has returned. Party membership, tickets and
 * start/disconnect messages go through Serversidecoding._Instance; role flags, ticket counts and
 * restart state are read from CreatePartyOption.
 */
using System.Collections.Generic;
using PlayerIOClient;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;
using Facebook.Unity;

public class PlayerPartyInfo : MonoBehaviour
{
    private FBAppRequest fbAppRequest;
    public GameObject Content;
    public GameObject StartButton;    
    public TextMeshProUGUI InvitedFriends;
    public TextMeshProUGUI WaitingPlayer;
    public GameObject TicketsCounter;

    public Button FBInviteBtn;

    /// <summary>
    /// Counters filled by the database callback: rows built, and rows whose player is ready with
    /// tickets. The start button is enabled only when they are equal. Only Start calls the builder,
    /// so each count covers one build.
    /// </summary>
    private int totalTicketSelect = 0;
    private int totaljoiningplayer;
    
    // Start is called before the first frame update
    public void Start()
    {
        CreatePartyOption.AllowToJoinParty = true;
        
        // The panel is built before the coin check, so member rows appear even for a player who
        // can't afford a ticket. The callback's final coin check writes the same warning text
        // again.
        GeneratePlayerPartyPanel();
        if (CreatePartyOption._Instance.myTotalTicket > 0)
        {
            TicketsCounter.SetActive(true);
            TicketsCounter.GetComponentInChildren<TextMeshProUGUI>().text = CreatePartyOption._Instance.myTotalTicket.ToString();
        }

        if (!FB.IsLoggedIn && FBInviteBtn != null)
        {
            FBInviteBtn.interactable = false;
        }

        if (CreatePartyOption._Instance.restartGame)
        {
           
            // On a restart, a joiner in a party of more than one player sends a disconnected
            // message with false before the lobby continues.
            if (CreatePartyOption._Instance.PartyJoiner)
            {
                if (Serversidecoding._Instance.partyplayer.Count > 1)
                {
                    Serversidecoding._Instance.SendPlayerDisconnected(false);
                }
            }
        }

        if (ADMediationSDK._Instance != null)
        {
            ADMediationSDK._Instance.HideBannerAd();
        }

        // Without enough coins, the creator keeps the lobby but cannot press start. A joiner is
        // instead blocked from joining, and the game-started flag is cleared. Returning here skips
        // the status message below.
        if (!CheckCoinsStatus())
        {
            if (CreatePartyOption._Instance.PartyCreator)
            {
                WaitingPlayer.text = "You don't have enough coins";
                if (CreatePartyOption._Instance.PartyCreator && StartButton != null)
                {
                    StartButton.GetComponent<Button>().interactable = false;
                }
            }
            else
            {
                WaitingPlayer.text = "You don't have enough coins";
                CreatePartyOption.AllowToJoinParty = false;
                Serversidecoding.IsGameStarted = false;
            }
            return;
        }

        // The flag is cleared after use, so the "start again" or "wait for admin" message is shown
        // only once per time it is set.
        if (CreatePartyOption.ShowPlayerPartyDialog && Serversidecoding._Instance.joiningParty.Count > 1)
        {
            if (CreatePartyOption._Instance.PartyCreator)
            {
                WaitingPlayer.text = "Start party again...";
            }
            else if(CreatePartyOption._Instance.PartyJoiner)
            {
                WaitingPlayer.text = "Please wait for admin to start a party...";
            }
            CreatePartyOption.ShowPlayerPartyDialog = false;
        }

    }

    /// <summary>
    /// //Checking player coins
    /// </summary>
    /// <returns></returns>
    private bool CheckCoinsStatus()
    {
        // Equal counts pass: with a ticket cost of 100 and exactly 100 silver chips, this returns
        // true.
        if (CoinsManager.GetSilverChips() < CreatePartyOption.TicketCost)
        {
            return false; 
        }
        else
        {
            return true; 
        }
    }
    /// <summary>
    /// Member rows are built asynchronously in the callback; invite rows below run before that
    /// callback, and the start-button logic runs in it once the rows are counted.
    /// </summary>
    private void GeneratePlayerPartyPanel()
    {
        // With no party members, only the invite rows further down are built. In that case the
        // callback never runs, so the start button and status text stay as Start left them.
        if (Serversidecoding._Instance.joiningParty.Count > 0)
        {
           
            int count = 0;
            bool IsContainPartyCreator = false;
            if (InvitedFriends != null)
            {
                InvitedFriends.gameObject.SetActive(false);
            }

            // Loads up to 750 PartyPlayer records through the DateTimeCreated index with no range
            // bounds. Records for users outside joiningParty are skipped.
            LoadingScript.player.BigDB.LoadRange("PartyPlayer", "DateTimeCreated", null,null,null, 750, delegate (DatabaseObject[] result)
            {
                foreach (DatabaseObject playerRecord in result)
                {
                    string userId = playerRecord.GetString("UserId");
                    string partyOwner = playerRecord.GetString("PartyOwner");
                    string playerName = playerRecord.GetString("PlayerName");
                    string playerImage = playerRecord.GetString("PlayerImage");
                    
                    if (Serversidecoding._Instance.joiningParty.Contains(userId))
                    {
                        
                        if (Content != null)
                        {
                           
                            GameObject playerPartyPanel = Instantiate(Resources.Load("Dialogs/PlayerPartyPanel")) as GameObject;
                            if (playerPartyPanel != null)
                            {
                                playerPartyPanel.transform.SetParent(Content.transform, false);
                                playerPartyPanel.transform.Find("Message").GetComponent<TextMeshProUGUI>().text = "Ticket Not Purchased";
                                totaljoiningplayer++;
                                // Each row is named after its user id, and the Facebook branch
                                // below reads the id back from that name.
                                playerPartyPanel.name = userId;


                                if (partyOwner == "PartyJoiner")
                                {
                                    playerPartyPanel.transform.Find("CurrentPlayer").gameObject.SetActive(false);
                                    playerPartyPanel.GetComponent<Image>().color = new Color(1, 0.86f, 0.69f);
                                }
                                else if (partyOwner == "PartyCreator")
                                {
                                    IsContainPartyCreator = true;
                                    // The creator's row is moved to the top whatever order the
                                    // records arrive in. IsContainPartyCreator records that a
                                    // creator was found, for the admin check at the end.
                                    playerPartyPanel.transform.SetSiblingIndex(0);
                                }
                                playerPartyPanel.transform.Find("Name").GetComponent<TextMeshProUGUI>().text = playerName;

                                if (playerPartyPanel.name.StartsWith("fb"))
                                {
                                  
                                    // Ids prefixed with "fb" carry a Facebook id after the prefix.
                                    // For example, "fb12345" gives "12345", which is compared with
                                    // the signed-in user's id.
                                    if (playerPartyPanel.name.Substring(2) == ProfileManager.currentUser.facebook_user_id)
                                    {
                                        if (MainCanvas._Instance != null)
                                        {

                                            MainCanvas._Instance.SetProfilePicture(playerPartyPanel.transform.Find("ProfilePicture").GetComponent<Image>(), playerPartyPanel.transform.Find("Name").GetComponent<TextMeshProUGUI>());
                                        }
                                    }
                                    else
                                    {
                                        if ((FB.IsLoggedIn && ProfileManager.FriendsList != null && ProfileManager.FriendsList.Count > 0)
                                            && ProfileManager.FriendsList.Exists(x => x.facebook_user_id == playerPartyPanel.name.Substring(2)))
                                        {
                                          
                                            // A friend already in FriendsList reuses its cached
                                            // image when a name is present. Other Facebook users
                                            // get their picture loaded asynchronously.
                                            if (ProfileManager.FriendsList.Find(x => x.facebook_user_id == playerPartyPanel.name.Substring(2)).facebook_name != null)
                                            {
                                               
                                                playerPartyPanel.transform.Find("ProfilePicture").GetComponent<Image>().sprite = ProfileManager.FriendsList.Find(x => x.facebook_user_id == playerPartyPanel.name.Substring(2)).UserImage;
                                            }
                                        }
                                        else
                                        {
                                            {
                                                ProfileManager.LoadImgFromId(playerPartyPanel.name.Substring(2), (pictureSprite) => 
                                                {
                                                    // The download can finish after the row has been
                                                    // destroyed, so the row and its picture child are
                                                    // checked again before the sprite is assigned.
                                                    if (pictureSprite != null && playerPartyPanel !=null &&playerPartyPanel.transform.Find("ProfilePicture") != null)
                                                    {
                                                        playerPartyPanel.transform.Find("ProfilePicture").GetComponent<Image>().sprite = pictureSprite;
                                                    }
                                                    else
                                                    {
                                                        Debug.Log("pictureTexture null...");
                                                    }
                                                });
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // For non-Facebook players, the picture is matched by sprite
                                    // name against the stored PlayerImage. On any sprite that
                                    // doesn't match, the local player whose saved picture is a
                                    // device picture has it loaded from storage instead, and the
                                    // loop stops.
                                    foreach (Sprite sprite in MainCanvas._Instance.ProfilePictures)
                                    {
                                        if (sprite.name == playerImage)
                                        {
                                            playerPartyPanel.transform.Find("ProfilePicture").GetComponent<Image>().sprite = sprite;
                                            break;
                                        }
                                        else if (PlayerPrefs.GetString("ProfilePicture").StartsWith("DevicePic"))
                                        {
                                            if (userId == LoadingScript.player.ConnectUserId)
                                            {
                                                StartCoroutine(MainCanvas._Instance.LoadImage(PlayerPrefs.GetString("ProfilePicture"), playerPartyPanel.transform.Find("ProfilePicture").GetComponent<Image>()));
                                                break;
                                            }
                                        }
                                    }
                                }
                                
                                Dictionary<string, int> allPlayerTicket = Serversidecoding._Instance.partyticket;
                                if (allPlayerTicket.ContainsKey(userId))
                                {
                                    if (allPlayerTicket[userId] > 0)
                                    {
                                        // count includes every member holding tickets, including a
                                        // local player who lacks coins. totalTicketSelect leaves
                                        // that player out, so they block the start button. For
                                        // example, with 3 rows, all holding tickets, and the local
                                        // player short of coins, totalTicketSelect is 2 against 3
                                        // rows.
                                        count++;

                                        if (userId == LoadingScript.player.ConnectUserId && !CheckCoinsStatus())
                                        {
                                            playerPartyPanel.transform.Find("Message").GetComponent<TextMeshProUGUI>().text = "Buy coins to play with " + allPlayerTicket[userId] + " Tickets";            
                                        }
                                        else
                                        {
                                            // The "ready" text uses count, so it can be rewritten
                                            // several times during the loop. The last ready member
                                            // processed sets what is finally shown.
                                            WaitingPlayer.text = count +" of " + Serversidecoding._Instance.joiningParty.Count+" Player are ready to play";
                                            playerPartyPanel.transform.Find("Message").GetComponent<TextMeshProUGUI>().text = "Ready to Play With " + allPlayerTicket[userId] + " Tickets";
                                            totalTicketSelect++;
                                        }
                                    }
                                    else
                                    {
                                        playerPartyPanel.transform.Find("Message").GetComponent<TextMeshProUGUI>().text = "Ticket Not Purchased";
                                    }
                                }
                            }
                        }
                    }
                }

                // Compared once every row is built and counted.
                if (CreatePartyOption._Instance.myTotalTicket != 0 && CreatePartyOption._Instance.PartyCreator && totalTicketSelect == totaljoiningplayer)
                {
                    // Only the creator can see the start button, and only when every built row is
                    // ready and myTotalTicket is not zero. If the rows aren't all ready, the
                    // button keeps its current state.
                    StartButton.SetActive(true);
                }
                else if (CreatePartyOption._Instance.myTotalTicket != 0 && CreatePartyOption._Instance.PartyJoiner && totalTicketSelect == totaljoiningplayer)
                {
                    StartButton.SetActive(false);
                }

                // A creator alone in the party always gets the waiting text and a hidden start
                // button. The invited-friends label is shown only if no invites are pending.
                if (Serversidecoding._Instance.joiningParty.Count == 1 && CreatePartyOption._Instance.PartyCreator)
                {

                    if (FBAppRequest.InviteFriendsList.Count == 0)
                    {
                        InvitedFriends.gameObject.SetActive(true);
                        WaitingPlayer.text = " Waiting the Player";
                    }
                    WaitingPlayer.text = " Waiting the Player";
                    StartButton.SetActive(false);
                }

                if (DialogCanvas._Instance.FetchingDataDialog != null)
                {
                    DialogCanvas._Instance.FetchingDataDialog.SetActive(false);
                }

                // Set after the solo-creator text, so a missing creator row takes precedence over
                // it.
                if(!IsContainPartyCreator)
                {
                    WaitingPlayer.text = "Admin not available"; 
                }

                // Runs last so that the coin warning overrides every other status text.
                if(!CheckCoinsStatus())
                {
                    WaitingPlayer.text = "You don't have enough coins";
                }
            });
        }

        // Invite rows are built synchronously, before the database callback returns. They appear
        // only while the party has fewer than two members.
        if (FBAppRequest.InviteFriendsList.Count > 0 && Serversidecoding._Instance.joiningParty.Count < 2)
        {
            InvitedFriends.gameObject.SetActive(false);
            for (int i = 0; i < FBAppRequest.InviteFriendsList.Count; i++)
            {
                GameObject playerPartyPanel_join = Instantiate(Resources.Load("Dialogs/PlayerPartyPanel")) as GameObject;
                playerPartyPanel_join.transform.SetParent(Content.transform, false);
              
                if (!CreatePartyOption._Instance.PartyJoiner)
                {
                    playerPartyPanel_join.transform.Find("Message").GetComponent<TextMeshProUGUI>().text = "Waiting for reply";                    
                }
               
                if (FB.IsLoggedIn)
                {
                    
                    // Invite rows get a name, and their name and picture looked up, only when
                    // signed in to Facebook. Otherwise they keep the prefab's defaults.
                    playerPartyPanel_join.name = FBAppRequest.InviteFriendsList[i];
                    if (playerPartyPanel_join.name == ProfileManager.currentUser.facebook_user_id)
                    {
                        playerPartyPanel_join.transform.Find("Name").GetComponent<TextMeshProUGUI>().text = ProfileManager.currentUser.facebook_name;
                    }
                    else
                    {
                        // Find returns null for an invitee missing from FriendsList, and reading
                        // facebook_name then throws. Invite ids are expected to be in the friends
                        // list.
                        if (ProfileManager.FriendsList.Find(x => x.facebook_user_id == playerPartyPanel_join.name).facebook_name != null)
                        {
                            playerPartyPanel_join.transform.Find("Name").GetComponent<TextMeshProUGUI>().text = ProfileManager.FriendsList.Find(x => x.facebook_user_id == playerPartyPanel_join.name).facebook_name;
                            playerPartyPanel_join.transform.Find("ProfilePicture").GetComponent<Image>().sprite = ProfileManager.FriendsList.Find(x => x.facebook_user_id == playerPartyPanel_join.name).UserImage;
                        }


                        // Invitees other than the local user lose the current-player marker and
                        // get the same tint as joiner rows.
                        playerPartyPanel_join.transform.Find("CurrentPlayer").gameObject.SetActive(false);
                        playerPartyPanel_join.GetComponent<Image>().color = new Color(1f, 0.86f, 0.69f);
                    }
                }
            }
        }
        else if(FBAppRequest.InviteFriendsList.Count < 0)
        {
            InvitedFriends.gameObject.SetActive(true);
            WaitingPlayer.text =" Waiting the Player";
        }

    }

    public void PlayerPartyInvite()
    {
        if (SoundManager._Instance)
            SoundManager._Instance.buttonTapMusic();

        DialogLoader._Instance.LoadInviteFriendsDialog(true);
    }

    public void TicketSelection()
    {
        if (SoundManager._Instance)
            SoundManager._Instance.buttonTapMusic();

        DialogLoader._Instance.LoadTicketSelectionPanel();
        // BackReason is set after the ticket panel is loaded, to record that the lobby opened it.
        CreatePartyOption.BackReason = "PlayerParty";
    }

    public void Quit()
    {
        if (SoundManager._Instance)
            SoundManager._Instance.buttonTapMusic();

        DialogLoader._Instance.LoadQuiteGameDialog();
    }

    /// <summary>
    ///Start Game
    /// </summary>
    public void StartBtn()
    {
        
        if(CreatePartyOption._Instance.restartGame)
        {
            // A restart sends the start request with its second flag set, then the disconnected
            // message. A first start sends only the start request.
            Serversidecoding._Instance.SendStartParty(true,true);
            Serversidecoding._Instance.SendPlayerDisconnected(false);
        }
        else
        {
            Serversidecoding._Instance.SendStartParty(true,false);
        }

        // The waiting dialog opens after the request is sent. The callback hides
        // FetchingDataDialog when the panel is rebuilt.
        DialogLoader._Instance.LoadFetchingDataDialog("Please Wait");
    }

    public void Share()
    {
        if (SoundManager._Instance)
            SoundManager._Instance.buttonTapMusic();

        // Shares the party id and password as plain text through the Android share sheet.
        AndroidSocialGate.StartShareIntent("Share", "ID : " + CreatePartyOption._Instance.PartyId + " Password : " + CreatePartyOption._Instance.Password, string.Empty);
    }

    public void Setting()
    {
        if (SoundManager._Instance)
            SoundManager._Instance.buttonTapMusic();

        DialogLoader._Instance.LoadSoundOptionDialog();
    }

    public void Pause()
    {
        // Stops any StartGameAgain call still scheduled with Invoke on this component before the
        // pause request is sent.
        CancelInvoke("StartGameAgain");
        Serversidecoding._Instance.SendPauseGame(true);
    }
}
