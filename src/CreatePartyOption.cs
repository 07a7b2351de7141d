/*
 * Holds the state of the party being created or joined: flags on the surviving singleton, plus
 * static claim counts, amounts and prize strings that other classes read. Start resets the statics
 * and keeps the first instance across scenes. CreatePartyRoom and JoiningRoom check the player's
 * silver chips against the ticket cost. They then either ask Serversidecoding to create or join
 * the room, or open the silver coin store. ResetAllVariables tears down a party, including the
 * server connection, while ResetVariable clears only ticket and claim state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CreatePartyOption : MonoBehaviour
{
    BoardMaker boardMaker;
    public bool isPrivateParty;
    public bool LivePlayer;
    public static CreatePartyOption _Instance;
    public bool PartyCreator;
    public bool PartyJoiner;
    public static int TicketCost;
    public int TicketValue;
    public int myTotalTicket;
    public int PartyId;
    public int LiveTotal_Ticket;
    public string Password;
    public string partyname;
    public string EventCategory;
    public bool restartGame;
    public static int EarlyFiveClaimCount;
    public static int FourCornersClaimCount;
    public static int TopLineClaimCount;
    public static int MiddleLineClaimCount;
    public static int BottomLineClaimCount;
    public static int FullHouseClaimCount;

    public static int EarlyFiveClaimAmount;
    public static int FourCornersClaimAmount;
    public static int TopLineClaimAmount;
    public static int MiddleLineClaimAmount;
    public static int BottomLineClaimAmount;
    public static int FullHouseClaimAmount;

    public static string EarlyFiveClaimPrize;
    public static string TopLineClaimPrize;
    public static string MiddleLineClaimPrize;
    public static string BottomLineClaimPrize;
    public static string FourCornersClaimPrize;
    public static string FullHouseClaimPrize;

    public static bool ShowPlayerPartyDialog;
    public static bool ShowCreateOwnPartyDialog;
    public static bool IsGameOver;
    public static bool AllowOldTicketGeneration;
    public static bool isRegisteredOneSignal;

    public static string BackReason;

    public static bool AllowToJoinParty;
    public static DateTime currentDateTime;

    /// <summary>
    /// Created in Start; ResetAllVariables clears it only when Serversidecoding._Instance exists.
    /// </summary>
    public static Dictionary<string, string> AllJoiningPlayerIdAndName;

    // Start is called before the first frame update
    void Start()
    {
        // These static resets run before the singleton check, so a duplicate instance started
        // later also resets them before destroying its own GameObject.
        ShowPlayerPartyDialog = false;
        ShowCreateOwnPartyDialog = false;
        AllowOldTicketGeneration = false;
        isRegisteredOneSignal = false;
        AllowToJoinParty = true;

        IsGameOver = false;
        TicketCost = 0;
        EarlyFiveClaimCount = 1;
        FourCornersClaimCount = 1;
        TopLineClaimCount = 1;
        MiddleLineClaimCount = 1;
        BottomLineClaimCount = 1;
        FullHouseClaimCount = 1;
        EarlyFiveClaimAmount = 0; ;
        FourCornersClaimAmount = 0; ;
        TopLineClaimAmount = 0; ;
        MiddleLineClaimAmount = 0; ;
        BottomLineClaimAmount = 0; ;
        FullHouseClaimAmount = 0; ;
        EarlyFiveClaimPrize = string.Empty;
        TopLineClaimPrize = string.Empty;
        MiddleLineClaimPrize = string.Empty;
        BottomLineClaimPrize = string.Empty;
        FourCornersClaimPrize = string.Empty;
        FullHouseClaimPrize = string.Empty;
        BackReason = "Home";
        myTotalTicket = 1;
        AllJoiningPlayerIdAndName = new Dictionary<string, string>();
        // Turns off multi-touch for the whole app, not just for this object.
        Input.multiTouchEnabled = false;

        if (_Instance)
        {
            Destroy(gameObject);
        }
        else
        {
            _Instance = this;
            DontDestroyOnLoad(gameObject);
           
        }
    }

  

    public void ResetAllVariables()
    {
        // Stops the coroutines of a BoardMaker found in the scene before the ticket and server
        // state below is cleared.
        boardMaker = FindObjectOfType<BoardMaker>();
        if (boardMaker != null)
            boardMaker.StopAllCoroutines();
        if (_Instance != null)
        {
            _Instance.PartyCreator = false;
            _Instance.PartyJoiner = false;
            _Instance.LivePlayer = false;
            _Instance.partyname = string.Empty;
        }
        if (CreateDummyPlayer._Instance != null)
        {
            CreateDummyPlayer._Instance.DummyCount = 0;
            CreateDummyPlayer._Instance.dummyTicket = 0;
        }
        TicketNumberGenerator.TotalBoardNo.Clear();
        TicketNumberGenerator.Tic = 0;
        TicketNumberGenerator.pattrn.Clear();

        // The connection is closed and the party, player and ticket collections are emptied only
        // when Serversidecoding._Instance exists; the claim amounts and prizes below are reset
        // either way.
        if (Serversidecoding._Instance != null)
        {

            Serversidecoding.pioconnection.Disconnect();
            Serversidecoding._Instance.joiningPlayer.Clear();
            Serversidecoding._Instance.joiningParty.Clear();
            Serversidecoding._Instance.DummyPlayers.Clear();
            Serversidecoding._Instance.partyplayer.Clear();
            Serversidecoding._Instance.partyticket.Clear();
            AllJoiningPlayerIdAndName.Clear();
            Serversidecoding.ClaimerNameAndPrice.Clear();


            Serversidecoding._Instance.Early = false;
            Serversidecoding._Instance.Top = false;
            Serversidecoding._Instance.Middle = false;
            Serversidecoding._Instance.Bottom = false;
            Serversidecoding._Instance.Full = false;
            Serversidecoding._Instance.Four = false;
            Serversidecoding._Instance.GameStarted = false;
        }

        EarlyFiveClaimAmount = 0; ;
        FourCornersClaimAmount = 0; ;
        TopLineClaimAmount = 0; ;
        MiddleLineClaimAmount = 0; ;
        BottomLineClaimAmount = 0; ;
        FullHouseClaimAmount = 0; ;
        EarlyFiveClaimPrize = string.Empty;
        TopLineClaimPrize = string.Empty;
        MiddleLineClaimPrize = string.Empty;
        BottomLineClaimPrize = string.Empty;
        FourCornersClaimPrize = string.Empty;
        FullHouseClaimPrize = string.Empty;
    }

    /// <summary>
    /// A lighter reset that leaves the connection and party roles alone and clears ticket data,
    /// claim flags and old tickets; unlike ResetAllVariables, it requires
    /// Serversidecoding._Instance to exist.
    /// </summary>
    public void ResetVariable()
    {

        TicketNumberGenerator.TotalBoardNo.Clear();
        TicketNumberGenerator.Tic = 0;
        TicketNumberGenerator.pattrn.Clear();
        Serversidecoding._Instance.Early = false;
        Serversidecoding._Instance.Top = false;
        Serversidecoding._Instance.Middle = false;
        Serversidecoding._Instance.Bottom = false;
        Serversidecoding._Instance.Full = false;
        Serversidecoding._Instance.Four = false;
        AllowOldTicketGeneration= false;
        GiveOldTicketData.ClearOldTicketsDictionary();
    }

    public void JoiningRoom(int ticketcost, string partyname, string backReason)
    {
        // PartyJoiner is set before the chip check, so it stays true even when the player is sent
        // to the store instead.
        _Instance.PartyJoiner = true;
        // A cost equal to the silver balance is allowed; for example, cost 50 with 50 silver chips
        // joins.
        if (ticketcost <= CoinsManager.GetSilverChips())
        {
            DialogLoader._Instance.LoadTicketSelectionPanel();
            BackReason = backReason;
            _Instance.TicketValue = ticketcost;
            _Instance.partyname = partyname + "";
            Serversidecoding._Instance.JoinRoomAsync(partyname, "Party");

        }
        else
        {
            DialogLoader._Instance.LoadSilverCoinStoreDialog();
            MainCanvas._Instance.moveMiddlePanel(true);
        }

    }

    // True when the room is created; false sends the player to the silver coin store.
    public bool CreatePartyRoom(int ticketcost, string partyname)
    {
        // The room id is the current UTC Unix timestamp followed by the party name, so the same
        // name created at different times gives different ids; this id, not the plain name, is
        // stored in partyname.
        string room = (GetServerTime.DateTimeToUnixTimestamp(System.DateTime.UtcNow)) + partyname + "";
        if (CoinsManager.GetSilverChips() >= ticketcost)
        {
            _Instance.PartyCreator = true;

            _Instance.TicketValue = ticketcost;

            _Instance.partyname = room;

            DialogLoader._Instance.LoadInviteFriendsDialog(false);
            Serversidecoding._Instance.CreateNewRoomAsync(room, "Party");
            MainCanvas._Instance.PartySelectionPanel.SetActive(false);
            return true;
        }
        else
        {
            DialogLoader._Instance.LoadSilverCoinStoreDialog();
            MainCanvas._Instance.moveMiddlePanel(true);
        }
        return false;
    }

    /// <summary>
    /// The name source follows the stored login kind: Yahoo reads the saved PlayerName, FB reads
    /// the Facebook profile name, and any other value, including a missing key, gives player1.
    /// </summary>
    public string GetPlayerName()
    {
        string playerName = "player1";
        if (PlayerPrefs.GetString("LoggedIn") == "Yahoo")
        {
            playerName = PlayerName();
        }
        else if (PlayerPrefs.GetString("LoggedIn") == "FB")
        {
            playerName = ProfileManager.currentUser.facebook_name;
        }

        return playerName;
    }



    public string PlayerName()
    {
        // A missing or empty saved name falls back to player1.
        if (!string.IsNullOrEmpty(PlayerPrefs.GetString("PlayerName")))
        {
            return PlayerPrefs.GetString("PlayerName");

        }

        return "player1";
    }


}
