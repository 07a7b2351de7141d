/*
 * Shows the Facebook app requests held by FBAppRequest as invitation panels, each with Join and
 * Decline buttons. GetFBInvitations builds the panels on enable, and Update keeps NoParty visible
 * while the request list is empty. Each panel is named with its request id, which Decline reads
 * back to delete the request. A request message holds the party name, then "Ticket Cost:" and the
 * cost. JoinParty splits that text, joins through CreatePartyOption.JoiningRoom and deletes the
 * request.
 */
using Facebook.Unity;
using PlayerIOClient;
using System;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;


public class InvitationDialog : MonoBehaviour
{
    /// <summary>
    /// Found on enable. If it is absent, no panels are built and NoParty is shown.
    /// </summary>
    private FBAppRequest fbAppRequest;
    public GameObject Content, NoParty;
    /// <summary>
    /// Shared by all panels; each Join listener sets it to its own request's message right before
    /// calling JoinParty.
    /// </summary>
    private string party;
    private void OnEnable()
    {
        fbAppRequest = FindObjectOfType<FBAppRequest>();       
        GetFBInvitations();
    }
    public void Close()
    {
        Destroy(this.gameObject);
    }
    private void Update()
    {
        if(NoParty!=null)
        {
            if(fbAppRequest != null)
            {
                if (fbAppRequest.InvitationRequests != null)
                {
                    if (fbAppRequest.InvitationRequests.Count <= 0)
                    {
                        NoParty.SetActive(true);
                    }
                }
            }
        }
    }
    /// <summary>
    /// The clicked button's parent is the panel, whose name is the request id set in
    /// GetFBInvitations. The panel's blur image is passed along for the deletion and then shown.
    /// </summary>
    public void CancelInvitation(GameObject blurImage)
    {
        GameObject buttonRef = EventSystem.current.currentSelectedGameObject; ;
        string requestId_cancel = buttonRef.transform.parent.name;
        fbAppRequest.DeleteInviteRequest(requestId_cancel, blurImage);
        blurImage.SetActive(true);
    }

    private void GetFBInvitations()
    {
        int count = 0;
        if (fbAppRequest != null && fbAppRequest.InvitationRequests != null && fbAppRequest.InvitationRequests.Count > 0)
        {
            foreach (AppRequest request in fbAppRequest.InvitationRequests)
            {
                
                // Requests with a null actionType are only logged; they get no panel and do not
                // advance the tint count.
                if (request.actionType!=null)
                {
                    NoParty.SetActive(false);
                    GameObject messagePanel = Instantiate(Resources.Load("Dialogs/InvitationPanel")) as GameObject;
                    messagePanel.transform.SetParent(Content.transform, false);
                    messagePanel.name = "" + request.requestId;

                    // The sender may not be among the loaded friends.
                    if (ProfileManager.FriendsList.Find(x => x.facebook_user_id == request.fromId)?.UserImage != null)
                    {
                        messagePanel.transform.Find("ProfilePicture").GetComponent<Image>().sprite = ProfileManager.FriendsList.Find(x => x.facebook_user_id == request.fromId).UserImage;
                    }
                    messagePanel.transform.Find("Name").GetComponent<TextMeshProUGUI>().text = request.fromName;
                    // The first ten characters of the message are dropped for display only;
                    // JoinParty parses the full message.
                    messagePanel.transform.Find("Message").GetComponent<TextMeshProUGUI>().text = request.message.Substring(10);

                    messagePanel.transform.Find("Join").GetComponent<Button>().onClick.AddListener(delegate ()
                    {
                        party = request.message;
                        // The cost argument is 0 because the cost is parsed from the message in
                        // JoinParty.
                        JoinParty(request.fromName, 0, request.requestId);
                    });
                    messagePanel.transform.Find("Decline").GetComponent<Button>().onClick.AddListener(delegate ()
                    {
                        CancelInvitation(messagePanel.transform.Find("BlurImage").gameObject);
                    });
                    // After the loop this holds the last listed request's message, until a Join
                    // click overwrites it.
                    party = request.message;
                    if (count % 2 != 0)
                    {
                        messagePanel.GetComponent<Image>().color = new Color(1f, 0.86f, 0.69f);
                    }
                    count++;
                }
                else
                {
                    Debug.Log("action type null");
                }
            }
        }
        else if (NoParty != null)
        {
            NoParty.SetActive(true);
        }
    }
    public void JoinParty(string senderName, int ticketPrice, string RequestId)
    {
        // For a message "X Ticket Cost: 50", parts are "X " and " 50"; the name trims to "X" and
        // Int32.Parse accepts the surrounding spaces, giving 50.
        string[] parts = Regex.Split(party , "Ticket Cost:");
        string partyName = parts[0].Trim();
        int ticketCost =Int32.Parse(parts[1]);

        CreatePartyOption._Instance.JoiningRoom(ticketCost, partyName, "Home");
        // No blur image is passed because the dialog is destroyed right after.
        fbAppRequest.DeleteInviteRequest(RequestId, null);
        Destroy(this.gameObject);
    }
}
