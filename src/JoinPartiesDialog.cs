/*
 * Joins a party from a typed id and password. Join checks that both fields are non-blank, shows a
 * wait dialog and checks connectivity. FetchIdPassword then loads up to 250 PartyCreator rows and
 * scans them for an exact match. A match on a party that has not started stores the id and
 * password in CreatePartyOption and calls JoiningRoom with the party's name and ticket cost; any
 * other outcome shows an error. Cancel slides the join panel back and, if a server connection is
 * open, disconnects and clears player and party lists.
 */
using UnityEngine;
using PlayerIOClient;
using UnityEngine.UI;
using System;
using System.Threading.Tasks;

public class JoinPartiesDialog : MonoBehaviour
{
    /// <summary>
    /// Trimming is used only for the blank check; FetchIdPassword compares the raw text, so " 123"
    /// does not match "123".
    /// </summary>
    public InputField partyId, PartyPassword;
    string partyName;
    int TicketCost;

    public void Cancel()
    {
		StartCoroutine(MainCanvas._Instance.moveJoinpanel(true));
		if (Serversidecoding.pioconnection!=null && Serversidecoding.pioconnection.Connected)
        {
            Serversidecoding.pioconnection.Disconnect();
            Serversidecoding._Instance.self_left = true;
            PlayerResultData.PlayerDataList.Clear();
            Serversidecoding._Instance.joiningParty.Clear();
            CreatePartyOption.AllJoiningPlayerIdAndName.Clear();
        }
        Destroy(this.gameObject);
    }
    public void Join()
    {
        _ = JoinAsync();
    }
    /// <summary>
    /// Nothing is awaited, so this runs synchronously on the calling frame.
    /// </summary>
    public async Task JoinAsync()
    {
        
            if (SoundManager._Instance)
            {
                SoundManager._Instance.buttonTapMusic();
            }
            if (!(string.IsNullOrEmpty(partyId.text.Trim()) || string.IsNullOrEmpty(PartyPassword.text.Trim())))
            {
                DialogLoader._Instance.LoadFetchingDataDialog("Please Wait");
                if (LoadingScript.checkInternetConnection())
                {
                    FetchIdPassword();
                }
                else
                {
                    DialogLoader._Instance.CloseFetchingDataDialog();
                    DialogLoader._Instance.LoadInformationDialog("No internet connetction.");
                }
                
            }
            else
            {
                DialogLoader._Instance.LoadInformationDialog("Invalid Id OR Password.");
            }
        
       
    }
    public void FetchIdPassword()
    {
        bool isAuthorized = false;
        // The result arrives in this delegate, which is the only place partyName and TicketCost
        // are written and read.
        LoadingScript.player.BigDB.LoadRange("PartyPlayer", "ByPartyOwner", new object[] { "PartyCreator" }, null, null, 250, delegate (DatabaseObject[] result)
        {
            if (result.Length > 0)
            {
                DialogLoader._Instance.CloseFetchingDataDialog();
                foreach (var record in result)
                {
                    // Rows missing any of the five fields are logged and skipped.
                    if (record != null && record.Contains("Id") && record.Contains("Password") && record.Contains("IsPartyStarted") && record.Contains("PartyName") && record.Contains("TicketCost"))
                    {
                        if (partyId.text == record.GetString("Id") && PartyPassword.text == record.GetString("Password"))
                        {
                            // A party that has started is not joined.
                            if (!record.GetBool("IsPartyStarted"))
                            {
                                isAuthorized = true;
                                // The id is stored as a string and parsed, so "123" becomes 123.
                                CreatePartyOption._Instance.PartyId = int.Parse(record.GetString("Id"));
                                CreatePartyOption._Instance.Password = record.GetString("Password");
                                partyName = record.GetString("PartyName");
                                TicketCost = record.GetInt("TicketCost");
                            }
                            // The scan stops at the first id and password match; if that party has
                            // started, isAuthorized stays false and the invalid message appears.
                            break;
                        }
                    }
                    else
                    {
                        Debug.Log("ERROR obj is NULL");
                    }
                    
                }
                if(isAuthorized)
                {
                    CreatePartyOption._Instance.JoiningRoom(TicketCost, partyName, "EnterCode");
                }
                else
                {
                    // In this case the dialog stays open so the player can retry.
                    DialogLoader._Instance.LoadInformationDialog("Invalid Id OR Password.");
                }
            }
            else
            {
                // An empty result means no party exists at all. The wait dialog is closed, party
                // selection is shown again and this dialog is destroyed.
                DialogLoader._Instance.LoadInformationDialog("Party not created on this id.\nPlease create new party \nOR Join other party.");
                DialogLoader._Instance.CloseFetchingDataDialog();
                StartCoroutine(MainCanvas._Instance.movepartySelection(true));
                Destroy(this.gameObject);
            }
        });
    }
}
