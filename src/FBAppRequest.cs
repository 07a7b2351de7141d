/*
 * Fetches the signed-in player's pending Facebook app requests and sorts them into gift requests
 * and invitations. It also sends and deletes such requests through the Facebook SDK. On login the
 * LoggedIn event calls GetFBAppRequests, whose Graph API callback rebuilds the two lists, deletes
 * extra gifts from a sender already listed, updates the on-screen counters and reports completion
 * to FBConnection. SendGift and SendInvitation open the SDK request dialog with a data tag that
 * the retrieval step later reads back to route each request. DeleteRequest and DeleteInviteRequest
 * remove a request on the server first, and only then from the lists, the scene and the counters.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook.Unity;
using TMPro;
using UnityEngine.SceneManagement;

public class FBAppRequest : MonoBehaviour
{
    #region
    /// <summary>
    /// Assigned in Start, so it is not set to this component until Start has run.
    /// </summary>
    public static FBAppRequest _Instance;
    /// <summary>
    /// Gift requests tagged accept or accept_send, holding at most one per sender id; replaced by a
    /// new list on every successful fetch whose response contains a data array.
    /// </summary>
    public List<AppRequest> requests;
    /// <summary>
    /// Requests whose data tag is anything other than accept or accept_send, such as the invite tag
    /// written by SendInvitation; replaced together with requests.
    /// </summary>
    public List<AppRequest> InvitationRequests;
    #endregion
    #region
    public static List<string> SendGiftList;
    public static List<string> InviteFriendsList;
    #endregion
    #region
    private static FacebookDelegate<IAppRequestResult> appRequestCallback;
    private static FacebookDelegate<IAppRequestResult> inviteRequestCallback;
    private static FacebookDelegate<IAppRequestResult> SendGiftReqCallback;
    #endregion
    #region Other Methods
    /// <summary>
    /// Fetches requests as soon as the player logs in; the matching removal in OnDisable keeps a
    /// disabled component from handling the event and avoids a second subscription when it is
    /// enabled again.
    /// </summary>
    void OnEnable()
    {
        MainCanvas.LoggedIn += GetFBAppRequests;
    }
    void OnDisable()
    {
        MainCanvas.LoggedIn -= GetFBAppRequests;
    }
    #endregion
    #region UNITY Event Functions
    void Start()
    {
        _Instance = this;
        SendGiftList = new List<string>();
        InviteFriendsList = new List<string>();
    }
    /// <summary>
    /// Starts an asynchronous Graph API GET asking for exactly the fields RetrieveAppRequests
    /// parses; when not logged in it does nothing, so the lists and the fetched flag stay as they
    /// were.
    /// </summary>
    public void GetFBAppRequests()
    {
        // Do something if logged in
        if (FB.IsLoggedIn)
        {
            FB.API("me/apprequests?fields=from,message,id,to,action_type,data,object", HttpMethod.GET, RetrieveAppRequests);
        }
    }
    /// <summary>
    /// Turns the Graph response, a tree of dictionaries and lists, into AppRequest objects. Each
    /// optional field is copied only when its key is present, so absent fields stay null. On an SDK
    /// error it only logs, leaving the lists untouched and the fetched flag unset.
    /// </summary>
    void RetrieveAppRequests(IGraphResult result)
    {
        // Check for FB SDK Error
        if (result.Error != null)
        {
            Debug.Log("AppRequest retrieval Error: " + result.Error);
        }
        else
        {
            // Process Result
            if (result.ResultDictionary.ContainsKey("data"))
            {
                List<object> requestsData = (List<object>)result.ResultDictionary["data"];

                // Both lists are rebuilt from scratch, so requests removed on the server since the
                // last fetch drop out locally.
                requests = new List<AppRequest>();
                InvitationRequests = new List<AppRequest>();
                foreach (object requestInstance in requestsData)
                {
                    Dictionary<string, object> requestObject = (Dictionary<string, object>)requestInstance;

                    AppRequest newRequest = new AppRequest();
                    if (requestObject.ContainsKey("from"))
                    {
                        if (((Dictionary<string, object>)requestObject["from"]).ContainsKey("name"))
                        {
                            newRequest.fromName = ((Dictionary<string, object>)requestObject["from"])["name"].ToString();
                        }
                        if (((Dictionary<string, object>)requestObject["from"]).ContainsKey("id"))
                        {
                            newRequest.fromId = ((Dictionary<string, object>)requestObject["from"])["id"].ToString();
                        }
                    }

                    if (requestObject.ContainsKey("message"))
                    {
                        newRequest.message = requestObject["message"].ToString();
                    }

                    if (requestObject.ContainsKey("id"))
                    {
                        newRequest.requestId = requestObject["id"].ToString();
                    }



                    if (requestObject.ContainsKey("to"))
                    {
                        if (((Dictionary<string, object>)requestObject["to"]).ContainsKey("name"))
                        {
                            newRequest.toName = ((Dictionary<string, object>)requestObject["to"])["name"].ToString();
                        }
                        if (((Dictionary<string, object>)requestObject["to"]).ContainsKey("id"))
                        {
                            newRequest.toId = ((Dictionary<string, object>)requestObject["to"])["id"].ToString();
                        }
                    }

                    if (requestObject.ContainsKey("data"))
                    {
                        // The data tag sets the action. For example, "invite" gives invite,
                        // "accept" gives accept, and any other tag, such as "gift", gives
                        // accept_send.
                        newRequest.Data = requestObject["data"].ToString();

                        if (newRequest.Data == "invite")
                        {
                            newRequest.action = ACTION_TYPE.invite;
                        }
                        else if (newRequest.Data == "accept")
                        {
                            newRequest.action = ACTION_TYPE.accept;
                        }
                        else
                        {
                            newRequest.action = ACTION_TYPE.accept_send;
                        }
                        // actionType keeps the raw tag, and the routing below reads this string
                        // rather than action, so a tag such as "gift" is routed to
                        // InvitationRequests.
                        newRequest.actionType = requestObject["data"].ToString();
                    }

                    if (requestObject.ContainsKey("object"))
                    {
                        if (((Dictionary<string, object>)requestObject["object"]).ContainsKey("title"))
                        {
                            newRequest.objectTitle = ((Dictionary<string, object>)requestObject["object"])["title"].ToString();

                            // A title other than gems, coins or powers leaves gift at its default
                            // value 0, which is gems.
                            switch (newRequest.objectTitle)
                            {

                                case "gems":
                                    newRequest.gift = GIFT_TYPE.gems;
                                    break;
                                case "coins":
                                    newRequest.gift = GIFT_TYPE.coins;
                                    break;
                                case "powers":
                                    newRequest.gift = GIFT_TYPE.powers;
                                    break;

                            }
                        }
                        if (((Dictionary<string, object>)requestObject["object"]).ContainsKey("id"))
                        {
                            newRequest.objectId = ((Dictionary<string, object>)requestObject["object"])["id"].ToString();
                        }
                    }


                    // A request without a data key has a null actionType and is kept in neither
                    // list.
                    if (newRequest.actionType != null)
                    {
                        if(newRequest.actionType == "accept" || newRequest.actionType == "accept_send")
                        {

                            // Keeps only the first request from each sender. For example, with two
                            // accept requests from sender 42, the first is added and the second is
                            // deleted on the server with the reward flag set, which also triggers
                            // the LoadAddChipsDialog call.
                            if (requests.Exists(x => x.fromId==newRequest.fromId))
                            {
                                DeleteRequest(newRequest.requestId, true);
                            }
                            else
                            {
                                requests.Add(newRequest);
                            }
                        }
                        else
                        {
                            InvitationRequests.Add(newRequest);
                        }

                    }

                    // Runs inside the loop, so the counters show running totals and reach the
                    // final counts after the last request.
                    if (MainCanvas._Instance != null)
                    {
                        MainCanvas._Instance.FBMessages.transform.Find("MessageCounter/Text").GetComponent<TextMeshProUGUI>().text = requests.Count.ToString();
                        MainCanvas._Instance.FBInvitations.transform.Find("MessageCounter/Counter").GetComponent<TextMeshProUGUI>().text = InvitationRequests.Count.ToString();
                    }
                }
            }


            // Passes true only when at least one invitation is listed.
            if (MainCanvas._Instance != null)
            {
                if(InvitationRequests.Count > 0)
                    MainCanvas._Instance.ActiveFBInvitationButton(true);
                else
                    MainCanvas._Instance.ActiveFBInvitationButton(false);

            }



            // The flag is set before the coroutine starts, so CheckFBLoginComplete sees this fetch
            // as done.
            FBConnection.isFBAppRequestFetched = true;
            StartCoroutine(FBConnection._Instance.CheckFBLoginComplete());
        }

    }
    /// <summary>
    /// Opens the SDK request dialog to send a gift. With recipients, it sets the data tag that
    /// RetrieveAppRequests reads back. Once the dialog succeeds without cancellation, each id in
    /// requestId is deleted with the reward flag and the SendGiftDialog progress bar is advanced.
    /// With to null, the dialog targets app_users, sends no tag, and its success is ignored.
    /// </summary>
    public void SendGift(GIFT_TYPE gift, ACTION_TYPE actionType, List<string> to = null,List<string> requestId = null)
    {
        string messageText = string.Empty;
        string buttonText = string.Empty;
        string data = string.Empty;


        // Only accept and accept_send set a tag; invite leaves data empty.
        switch (actionType)
        {
            case ACTION_TYPE.accept:
                data = "accept";
                break;
            case ACTION_TYPE.accept_send:
                data = "accept_send";
                break;
        }


        // The message is the same for every gift type; only the dialog title names the gift.
        switch (gift)
        {
            case GIFT_TYPE.gems:
                messageText = "Here's a gift just for you! Could you help me by sending me one back?";
                buttonText = "Send gems to your friends";
                break;
            case GIFT_TYPE.coins:
                messageText = "Here's a gift just for you! Could you help me by sending me one back?";
                buttonText = "Send coins to your friends";
                break;
            case GIFT_TYPE.powers:
                messageText = "Here's a gift just for you! Could you help me by sending me one back?";
                buttonText = "Send powers to your friends";
                break;

        }
        if (to != null)
        {
            FB.AppRequest(message: messageText,
           data: data,
           to: to,
           title: buttonText,
           callback: delegate(IAppRequestResult result)
           {
               if (result.Error == null)
               {
                   // The requests being answered are deleted only when the send went through, so
                   // cancelling the dialog leaves them pending.
                   if (requestId != null && !result.Cancelled)
                   {
                       foreach(string reqId in requestId)
                       {
                           DeleteRequest(reqId, true);
                       }
                   }
                   if(!result.Cancelled && SendGiftDialog._Instance != null)
                       SendGiftDialog._Instance.SetProgresBar();

               }
               else
               {
                   Debug.Log("==== Send Gift Error: " + result.Error);
               }
           });
        }
        else
        {
            FB.AppRequest(message: messageText,
            to: new List<string>() { "app_users" },
            title: buttonText,
            callback: delegate (IAppRequestResult result)
            {

                if (result.Error == null)
                {
                }
                else
                {
                    Debug.Log("==== Send Gift Error111 : " + result.Error);
                }
            });
        }
    }



    /// <summary>
    /// Deletes one request on the server and removes it locally only after the server confirms.
    /// addCoins requests the chips dialog on success. The lookup uses FindObjectOfType, so it acts
    /// on whichever FBAppRequest the scene returns, not necessarily this instance.
    /// </summary>
    public void DeleteRequest(string Id, bool addCoins)
    {

 
        FB.API(Id, HttpMethod.DELETE, result =>
        {
            if (result.Error == null)
            {
                if (addCoins)
                {
                    addCoins = false;
                    DialogLoader._Instance.LoadAddChipsDialog();
                }

                FBAppRequest fBAppRequest = FindObjectOfType<FBAppRequest>();

                if (fBAppRequest != null)
                {
                    // Only requests is searched; a match is removed from both lists, while an id
                    // present only among invitations is left alone here.
                    AppRequest foundRequest = fBAppRequest.requests.Find(x => x.requestId == Id);

                    if (foundRequest != null)
                    {
                        fBAppRequest.requests.Remove(foundRequest);
                        fBAppRequest.InvitationRequests.Remove(foundRequest);
                        // Any active GameObject named after the request id is destroyed along with
                        // the list entry.
                        if (GameObject.Find(Id) != null)
                            Destroy(GameObject.Find(Id));    
                    }

                    // Counters are refreshed even when no local match was found.
                    if (MainCanvas._Instance != null)
                    {
                        MainCanvas._Instance.FBMessages.transform.Find("MessageCounter/Text").GetComponent<TextMeshProUGUI>().text = fBAppRequest.requests.Count.ToString();
                        MainCanvas._Instance.FBInvitations.transform.Find("MessageCounter/Counter").GetComponent<TextMeshProUGUI>().text = fBAppRequest.InvitationRequests.Count.ToString();

                    }

                }
            }
            else
            {
                // On failure the request stays in the lists and no chips dialog is shown.
                Debug.Log("Error Deleting request Id: " + Id);
            }
        });
    }
    #endregion
    #region SENDINVITATION
    /// <summary>
    /// Sends a party invitation tagged invite, which RetrieveAppRequests routes to
    /// InvitationRequests for the recipient. For example, party "Friday" at price 500 gives the
    /// message "Friday\n Ticket Cost:500". With to null, it targets app_users without the tag.
    /// </summary>
    public void SendInvitation(string PartyName, int ticketPrice,List<string> to)
    {
        string messageText = PartyName+"\n Ticket Cost:"+ticketPrice;
        string buttonText = "Invite friends to join your party.";
        string data = "invite";
        if(to != null)
        {
            FB.AppRequest(message: messageText,
              data: data,
              to: to,
              title: buttonText,
              callback: delegate (IAppRequestResult result)
              {
                  if (result.Error == null)
                  {
                      if (!result.Cancelled && SendGiftDialog._Instance != null)
                          SendGiftDialog._Instance.SetProgresBar();
                  }
                  else
                  {
                      Debug.Log("==== Send Gift Error111: " + result.Error);
                  }
              });
        }
        else {
            FB.AppRequest(message: messageText,
           to: new List<string>() { "app_users" },
           title: buttonText,
           callback: delegate (IAppRequestResult result)
           {
               if (result.Error == null)
               {
               }
               else
               {
                   Debug.Log("==== Send Gift Error222 : " + result.Error);
               }
           });
        }
        
    }
    /// <summary>
    /// Works like DeleteRequest for invitations, without the reward: only InvitationRequests is
    /// searched and only its counter is refreshed. blurImage is hidden only when the server delete
    /// fails and is left as it is on success.
    /// </summary>
    public void DeleteInviteRequest(string Id, GameObject blurImage = null)
    {
        FB.API(Id, HttpMethod.DELETE, result =>
        {

            if (result.Error == null)
            {

                FBAppRequest fBAppRequest = FindObjectOfType<FBAppRequest>();

                if (fBAppRequest != null)
                {
                    AppRequest foundRequest = fBAppRequest.InvitationRequests.Find(x => x.requestId == Id);

                    if (foundRequest != null)
                    {
                        fBAppRequest.InvitationRequests.Remove(foundRequest);
                        if (GameObject.Find(Id) != null)
                            Destroy(GameObject.Find(Id));                       

                    }

                    if (MainCanvas._Instance != null)
                    {
                        MainCanvas._Instance.FBInvitations.transform.Find("MessageCounter/Counter").GetComponent<TextMeshProUGUI>().text = fBAppRequest.InvitationRequests.Count.ToString();
                    }

                }


            }
            else
            {
                if (blurImage != null)
                    blurImage.SetActive(false);

                Debug.Log("Error Deleting request Id: " + Id);
            }
        });


    }
    #endregion

}
/// <summary>
/// Value 0, accept, is what an AppRequest holds when its data tag is absent.
/// </summary>
public enum ACTION_TYPE
{
    accept=0,
    accept_send=1,
    invite=2,
}
/// <summary>
/// gems is 0, so it is the gift recorded for a request whose object title is missing or
/// unrecognised.
/// </summary>
public enum GIFT_TYPE
{
    gems = 0,
    coins=1,
    powers=2,
}
/// <summary>
/// One parsed app request; its string fields hold Graph values as text and stay null when the
/// response omits them.
/// </summary>
public class AppRequest
{
    public string fromName;
    public string fromId;
    public string message;
    public string requestId;
    public string toId;
    public string toName;
    public string Data;
    public string actionType;
    public string objectTitle;
    public string objectId;
    public string Picture;
    public ACTION_TYPE action;
    public GIFT_TYPE gift;

}
