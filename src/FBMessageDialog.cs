/*
 * Lists the pending app requests held by an FBAppRequest object in the scene, one panel per
 * request under Content, and wires each panel's buttons back to that object. Each panel is named
 * with its request id, which CancelMessage reads from the clicked button's parent. accept_send
 * requests get a button that sends coins back to the sender; other requests get an accept that
 * deletes the request and its panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using TMPro;

public class FBMessageDialog : MonoBehaviour
{

    FBAppRequest fbAppRequest;

    public GameObject FriendsNotifPanel;
    public GameObject Content;
    public GameObject NoMessage;

    ACTION_TYPE action;

    private void OnEnable()
    {
        // Looked up on every enable; with no FBAppRequest in the scene it stays null and
        // GetFBMessage shows only the empty state.
        fbAppRequest = FindObjectOfType<FBAppRequest>();
        GetFBMessage();
    }

    // cancel message
    public void CancelMessage()
    {
        // Takes the clicked Cancel button from the EventSystem selection; its parent is the panel
        // named with the request id.
        GameObject pressedButton = EventSystem.current.currentSelectedGameObject;
        string requestId = pressedButton.transform.parent.name;
        fbAppRequest.DeleteRequest(requestId, false); // delete FB Message request
        Destroy(pressedButton.transform.parent.gameObject); // destroy message panel
    }

    public void Close()
    {
        Destroy(this.gameObject);
    }

    private void Update()
    {
        // Only ever turns NoMessage on: once accepts or cancels empty the request list, the empty
        // state appears.
        if (NoMessage!=null && fbAppRequest!=null && fbAppRequest.requests != null && fbAppRequest.requests.Count <= 0)
        {
            NoMessage.SetActive(true);
        }
    }



    private void GetFBMessage()
    {
        if (fbAppRequest == null || fbAppRequest.requests == null)
        {
            NoMessage.SetActive(true);
            return;
        }

        if (fbAppRequest.requests.Count > 0)
        {
            NoMessage.SetActive(false);
            foreach (AppRequest request in fbAppRequest.requests)
            {
                // Created per request, so each button's closure captures its own ids instead of
                // lists shared across the loop.
                List<string> friendsToSend = new List<string>();
                List<string> requestId = new List<string>();

                if (request.actionType != null)
                {
                    // take prefab
                    GameObject FBMessagePanel = Instantiate(Resources.Load("Dialogs/FBMessagePanel")) as GameObject;

                    requestId.Add(request.requestId);
                    FBMessagePanel.transform.SetParent(Content.transform, false);
                    FBMessagePanel.name = string.Empty + request.requestId;

                    // Compares the string action type against the enum member's name, so the
                    // request must carry exactly "accept_send".
                    if (request.actionType == ACTION_TYPE.accept_send.ToString())
                    {
                        friendsToSend.Add(request.fromId);
                        friendsToSend = friendsToSend.Distinct().ToList();


                        // implement accept and send
                        AssignAcceptSendButton(
                            FBMessagePanel.transform.Find("Accept&Send").GetComponent<Button>(),
                            friendsToSend, requestId
                            );

                        FBMessagePanel.transform.Find("Accept&Send/Text").GetComponent<TextMeshProUGUI>().text = "Accept & Send";
                    }
                    else
                    {
                        // accept only
                        AssignAcceptButton(
                            FBMessagePanel.transform.Find("Accept&Send").GetComponent<Button>(),
                            request.requestId
                            );

                        FBMessagePanel.transform.Find("Accept&Send/Text").GetComponent<TextMeshProUGUI>().text = "Accept";
                        // Default text, replaced below when the request has a non-empty message.
                        FBMessagePanel.transform.Find("Message").GetComponent<TextMeshProUGUI>().text = "Here's a gift just for you!";
                    }


                    // find friend from freindslist
                    if (ProfileManager.FriendsList.Exists(x => x.facebook_user_id == request.fromId)
                        && ProfileManager.FriendsList.Find(x => x.facebook_user_id == request.fromId).UserImage != null)
                    {
                        FBMessagePanel.transform.Find("ProfilePicture").GetComponent<Image>().sprite =
                               ProfileManager.FriendsList.Find(x => x.facebook_user_id == request.fromId).UserImage;
                    }

                    FBMessagePanel.transform.Find("Name").GetComponent<TextMeshProUGUI>().text = request.fromName;
                    if (!string.IsNullOrEmpty(request.message))
                        FBMessagePanel.transform.Find("Message").GetComponent<TextMeshProUGUI>().text = request.message;


                    // Cancel Button
                    FBMessagePanel.transform.Find("Cancel").GetComponent<Button>().onClick.AddListener(() =>
                    {
                        CancelMessage();
                    });
                }
                else
                {
                    Debug.Log("action type null");
                }

            }
        }
        else
        {
            NoMessage.SetActive(true);
        }

    }

    #region OnPlus

    // for accept send      
    private void AssignAcceptSendButton(Button AcceptSend, List<string> friendsToSend, List<string> requestId)
    {
        // Sends a coins gift back with action accept, passing the answered request's id; the panel
        // itself stays in place.
        AcceptSend.onClick.AddListener(() =>
        {
            fbAppRequest.SendGift(GIFT_TYPE.coins, ACTION_TYPE.accept, friendsToSend, requestId);
        });

    }
    // for accept only
    private void AssignAcceptButton(Button Accept, string requestId)
    {
        Accept.onClick.AddListener(() =>
        {
            AcceptRequest(Accept, requestId);

        });
    }
    private void AcceptRequest(Button Accept, string requestId)
    {
        // Passes true as second argument where Cancel passes false, then removes the panel, which
        // is the button's parent.
        fbAppRequest.DeleteRequest(requestId, true);

        Destroy(Accept.transform.parent.gameObject);
    }
    #endregion
}
