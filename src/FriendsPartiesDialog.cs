/*
 * When enabled, this dialog lists open parties created by the player's Facebook friends, or shows
 * LoginDialog if there is no Facebook session. FetchFriendsParties loads up to 250 PartyPlayer
 * rows from the ByPartyOwner index with key "PartyCreator". It keeps rows whose "fb"-prefixed
 * UserId belongs to a loaded friend other than the current user and whose party has not started,
 * and builds one panel per match under Content. Each panel's Join button carries that party's name
 * and ticket cost into JoinFriendsParty, which starts the join through CreatePartyOption and
 * destroys the dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PlayerIOClient;
using TMPro;
using Facebook.Unity;
using UnityEngine.UI;

public class FriendsPartiesDialog : MonoBehaviour
{
	public GameObject Content, JoinPartyDialog, LoadingPanel,LoginDialog;

	void OnEnable()
	{
		if(FB.IsLoggedIn)
		{
			FetchFriendsParties();
		}
		else
		{
			LoginDialog.SetActive(true);
		}
	}
	public void Close()
	{
		// Destroy takes effect at the end of the frame, so the panel move below still runs.
		Destroy(this.gameObject);
		MainCanvas._Instance.moveMiddlePanel(true);
	}
	public void FetchFriendsParties()
	{
		int countPanel = 0;
		// The delegate runs later, when the query returns, so LoadingPanel is null-checked before
		// use.
		LoadingScript.player.BigDB.LoadRange("PartyPlayer", "ByPartyOwner", new object[] { "PartyCreator" }, null, null, 250, delegate (DatabaseObject[] result)
		{
			if(LoadingPanel!=null)
			{
				LoadingPanel.SetActive(false);
			}
			if (result.Length > 0)
			{
				foreach (var record in result)
				{
					string FbFriendsId = record.GetString("UserId");
					string TicketCost = record.GetInt("TicketCost").ToString();
					string PartyName = record.GetString("PartyName");
					string partyOwner = record.GetString("PartyOwner");
					bool Isstarted = record.GetBool("IsPartyStarted");
					// UserId values are prefixed with "fb" for Facebook accounts, so "fb12345"
					// maps to friend id "12345"; the owner check repeats the index key on each
					// row.
					if(FB.IsLoggedIn && FbFriendsId.StartsWith("fb") && partyOwner== "PartyCreator" && !Isstarted)
					{
						if(ProfileManager.FriendsList.Exists(x => x.facebook_user_id == FbFriendsId.Substring(2)))
						{
							string UserId = FbFriendsId.Remove(0, 2);
							if(UserId!=ProfileManager.currentUser.facebook_user_id)
							{
								GameObject FriendsPartyContent = Instantiate(Resources.Load("Dialogs/FriendsPartyPanel")) as GameObject;
								FriendsPartyContent.transform.SetParent(Content.transform, false);
								FriendsPartyContent.name = UserId;
								// Name and picture are set only when the friend entry has a name;
								// otherwise the panel keeps the prefab's defaults.
								if (ProfileManager.FriendsList.Find(x => x.facebook_user_id == UserId).facebook_name != null)
								{
									FriendsPartyContent.transform.Find("ProfilePicture").GetComponent<Image>().sprite = ProfileManager.FriendsList.Find(x => x.facebook_user_id == UserId).UserImage;
									FriendsPartyContent.transform.Find("Name").GetComponent<TextMeshProUGUI>().text = ProfileManager.FriendsList.Find(x => x.facebook_user_id == UserId).facebook_name;
								}
								FriendsPartyContent.transform.Find("TicketCost").GetComponent<TextMeshProUGUI>().text ="Ticket Cost : "+TicketCost;
								AssignJoinPartyButton(FriendsPartyContent.transform.Find("Join").GetComponent<Button>(), PartyName, int.Parse(TicketCost));
								// Rows alternate in tint: the second, fourth and later panels get
								// a light orange, based only on panels actually built.
								if (countPanel % 2 != 0)
								{
									FriendsPartyContent.GetComponent<Image>().color = new Color(1f, 0.86f, 0.69f);
								}
								countPanel++;
							}
						}
					}
				}
				if(countPanel>0)
				{
					JoinPartyDialog.SetActive(true);
				}
			}
			// Runs for every result, including an empty one, so JoinPartyDialog is hidden whenever
			// no panel exists under Content.
			if(Content.transform.childCount<1)
			{
				JoinPartyDialog.SetActive(false);
			}
		});
	}

	/// <summary>
	/// Each listener keeps the name and cost passed for its own panel.
	/// </summary>
	void AssignJoinPartyButton(Button joinButton, string partyName, int TicketCost)
	{
		joinButton.onClick.AddListener(()=>JoinFriendsParty(partyName, TicketCost));
	}

	public void JoinFriendsParty(string partyName, int TicketCost)
	{
		// "Home" is passed as the join source here, while the code-entry dialog passes
		// "EnterCode".
		CreatePartyOption._Instance.JoiningRoom(TicketCost, partyName, "Home");
		StartCoroutine(MainCanvas._Instance.moveJoinpanel(false));
		MainCanvas._Instance.JoiningPanel.SetActive(false);
		Destroy(this.gameObject);
	}
	public void CreateParty()
	{
		Destroy(this.gameObject);
		MainCanvas._Instance.JoiningPanel.SetActive(false);
		DialogLoader._Instance.LoadCreatePartyDialog();
	}
	public void LoginWithFacebook()
	{
		FBConnection._Instance.LoginWithReadPermission();
	}
}
