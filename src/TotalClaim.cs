/*
 * Shows the claim, player and ticket totals on three label objects and reads the values from
 * Serversidecoding. Start fills the labels once and then schedules UpdatePlayerCount every second.
 * The player count source depends on the mode: the joiningParty list in a party,
 * AllJoiningPlayerIdAndName for a live player, and otherwise joiningPlayer plus the dummy player
 * count.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class TotalClaim : MonoBehaviour
{
    public GameObject claim;
    public GameObject PlayerCount;
    public GameObject TotalTicket;
    public Image PowerTimer;
    
    public static float PowerFillAmount = 0;
    public static int countForPower;
    private void Start()
    {
        if (Serversidecoding._Instance.claim >= 0)
        {
            claim.GetComponentInChildren<TextMeshProUGUI>().text = Serversidecoding._Instance.claim.ToString()+ "\nClaim";
        }
        if (Serversidecoding._Instance.ticket > 0)
        {
            TotalTicket.GetComponentInChildren<TextMeshProUGUI>().text = Serversidecoding._Instance.ticket.ToString()+ "\nTicket";
        }
        else
        {
            // A ticket value of zero or less shows 1 here. Later refreshes leave this label
            // unchanged while the value stays non-positive.
            TotalTicket.GetComponentInChildren<TextMeshProUGUI>().text = 1 + "\nTicket";
        }
        // The first call runs immediately, after which it repeats every second.
        InvokeRepeating("UpdatePlayerCount", 0f, 1f); // Update the player count every 1 second
    }
    void UpdatePlayerCount()
    {
        if (Serversidecoding._Instance.claim >= 0)
        {
            claim.GetComponentInChildren<TextMeshProUGUI>().text = Serversidecoding._Instance.claim + "\nClaim";
        }
        if (CreatePartyOption._Instance.PartyCreator || CreatePartyOption._Instance.PartyJoiner)
        {
            PlayerCount.GetComponentInChildren<TextMeshProUGUI>().text = Serversidecoding._Instance.joiningParty.Count+ "\nPlayer";
        }
        else if (CreatePartyOption._Instance.LivePlayer)
        {
            PlayerCount.GetComponentInChildren<TextMeshProUGUI>().text = CreatePartyOption.AllJoiningPlayerIdAndName.Count.ToString()+"\nPlayer";
        }
        else
        {
            // The two counts are added as integers before the string is appended, so 3 joined
            // players and 5 dummies show "8\nPlayer".
            PlayerCount.GetComponentInChildren<TextMeshProUGUI>().text = Serversidecoding._Instance.joiningPlayer.Count + CreateDummyPlayer._Instance.DummyCount+ "\nPlayer";
        }
        if (Serversidecoding._Instance.ticket > 0)
        {
            // The per-second refresh adds dummyTicket to the total, which Start does not.
            TotalTicket.GetComponentInChildren<TextMeshProUGUI>().text = (Serversidecoding._Instance.ticket+ CreateDummyPlayer._Instance.dummyTicket) + "\nTicket";
        }     
    }
}
