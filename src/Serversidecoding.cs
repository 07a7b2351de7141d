/*
 * Connects the player to a multiplayer room and turns the server's messages into game state, claim
 * payouts and UI updates for a ticket game with drawn numbers and six claims. CreateRoom leads to
 * PullRoomList and OnRoomList, which either create a room or join the first one listed. Each
 * successful join attaches handlemessage and handleDisconnect to the shared static connection and
 * sends the opening messages for that room type. handlemessage only queues each message, and
 * FixedUpdate later drains the queue through one switch that updates fields, static dictionaries
 * and other singletons. An unexpected disconnect rejoins the stored room name through
 * ReconnectRoomAsync, while self_left marks disconnects the code starts itself so that they are
 * not retried.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PlayerIOClient;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Linq;
using System.Text;
using System;
using System.Threading.Tasks;
using DG.Tweening;

/// <summary>
/// Kept as a single object that survives scene loads, so the connection, the queued messages and
/// the claim state carry over between the Main and Game scenes.
/// </summary>
public class Serversidecoding : MonoBehaviour
{

    /// <summary>
    /// Assigned by the first instance whose Start runs; any later instance sees it already set and
    /// destroys its own GameObject.
    /// </summary>
    public static Serversidecoding _Instance = null;
    /// <summary>
    /// Shared by every send helper and replaced on each join, create or reconnect. Most helpers
    /// call Send on it without a null check, so a join must have succeeded before they are used.
    /// </summary>
    public static Connection pioconnection = null;
    /// <summary>
    /// Holds the last value from a "Timer" message and starts at 30. The "groupdisallowedjoin" case
    /// acts only while this is 0.
    /// </summary>
    public int timer = 30;
    public string PlayerName;
    public int drawnNumber;
    public int TotalCurrentPlayer;
    /// <summary>
    /// Filled by handlemessage and emptied at the end of every FixedUpdate, so each message is
    /// handled once, in arrival order.
    /// </summary>
    private List<Message> msgList = new List<Message>();
    /// <summary>
    /// Maps player id to ticket count for players in Normal and Live rooms. JoiningPlayer adds an
    /// entry only for a new id, and PlayerLeft removes it.
    /// </summary>
    public Dictionary<string, int> joiningPlayer = new Dictionary<string, int>();
    /// <summary>
    /// DummyPlayers and DummyPlayerTicket are parallel lists, with one entry each appended per
    /// "DummyPlayer" message; nothing in this class clears them.
    /// </summary>
    public List<int> DummyPlayers = new List<int>();
    public List<int> DummyPlayerTicket = new List<int>();
    /// <summary>
    /// Holds the claim total from the last "TotalClaim" message, clamped to 0 at the bottom. Start
    /// sets it to 6, the value that makes SetClaimCount reset every per-claim count to one.
    /// </summary>
    public int claim;
    public int ticket = 1;
    /// <summary>
    /// Maps party player id to ticket count and is kept in step with partyplayer by the PartyTicket
    /// and PlayerLeft cases.
    /// </summary>
    public Dictionary<string, int> partyticket = new Dictionary<string, int>(); 
    public List<string> partyplayer = new List<string>();
    public int ticketPrice;
    public string partyName;
    public List<string> joiningParty = new List<string>();
    /// <summary>
    /// Seconds elapsed out of a 30-second countdown, derived from timer in the "Timer" case and
    /// used for the loading progress bar.
    /// </summary>
    public int CounterForProgress;
    /// <summary>
    /// Keyed by player id, not by name. It adds up the coins each claimer wins across claims and is
    /// recreated empty in Start.
    /// </summary>
    public static Dictionary<string, int> ClaimerNameAndPrice;
    /// <summary>
    /// Maps a claim name such as "TopLine" to the first player id that took it. It is filled only
    /// for live players, and later claimers of the same claim are ignored.
    /// </summary>
    public static Dictionary<string, string> EventClaimsInfo;
    /// <summary>
    /// True for two seconds after each claim message, set and cleared by GiveTimeForClaimUpdate.
    /// </summary>
    public static bool UpdateClaimStatus;  
    public string ManualEventName;
    /// <summary>
    /// Early through Four record whether each claim has been taken, read from the first boolean of
    /// its claim message. GetRemainingClaimCount counts the false ones, and "PauseGame" clears them
    /// all.
    /// </summary>
    public bool Early;
    public bool Top;
    public bool Middle;
    public bool Bottom;
    public bool Full;
    public bool Four;
    /// <summary>
    /// Holds the finish flag of the claim message being handled. When it is true, the claim
    /// animation and the ClaimerNameAndPrice update are skipped, and each claim case sets it back
    /// to false before finishing.
    /// </summary>
    private bool finish;
    public bool gameover;
    public bool PartyStart;
    public List<int> PreNumbers = new List<int>();
    /// <summary>
    /// Player ids of the most recent claimer of each claim. SetPlayerResultData reads these when it
    /// pays out.
    /// </summary>
    public string EarlyPlayer, TopPlayer, MiddlePlayer, BottomPlayer, FourPlayer, FullPlayer;
    public string EarlyPlayerName, TopPlayerName, MiddlePlayerName, BottomPlayerName, FourPlayerName, FullPlayerName;
    /// <summary>
    /// Lets the first "TotalClaim" a live player receives reset all claim counts to one whatever
    /// its value, after which it is false and only a value of 6 does that.
    /// </summary>
    public bool LiveClaim;
    public bool GameStarted;
    /// <summary>
    /// Static start flag set by "GameStart" and by "StartParty" for party members.
    /// SetPlayerResultData pays nothing while it is false.
    /// </summary>
    public static bool IsGameStarted;
    /// <summary>
    /// True while a rejoin is owed because the device was offline. Clearing it stops the scheduled
    /// RetryReconnectRoom from starting another join.
    /// </summary>
    public static bool ReconnectPending;
    /// <summary>
    /// Set just before every Disconnect the code starts itself, so that handleDisconnect resets it
    /// instead of reconnecting.
    /// </summary>
    public bool self_left;
    /// <summary>
    /// Derived from the ticket price in CreateRoom.
    /// </summary>
    public int level;
    RoomInfo rooms;
    string roomid;
    private void Start()
    {
        // Destroy is deferred to the end of the frame, so a duplicate still runs the rest of this
        // method and resets the static claim state before it disappears.
        self_left = false;
        if (_Instance)
            Destroy(gameObject);
        else
        {

            _Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        ClaimerNameAndPrice = new Dictionary<string, int>();
        EventClaimsInfo = new Dictionary<string, string>();
        LiveClaim = true;
        UpdateClaimStatus = false;
        IsGameStarted = false;
        claim = 6;
    }

    #region Create Room

    // Sets the level from the ticket price and then either joins or creates a room
    public void CreateRoom(int ticket)
    {
        // Maps the ticket price to a level. For example, 5000 gives level 3, and any price not
        // listed, such as 2000, gives level 0.
        switch (ticket)
        {
            case 1000:
                level = 1;
                break;
            case 3000:
                level = 2;
                break;
            case 5000:
                level = 3;
                break;
            case 10000:
                level = 4;
                break;
            case 20000:
                level = 5;
                break;
            default:
                level = 0;
                break;
        }

        // When the connection check fails, nothing else happens here: no room is listed and no
        // dialog is closed.
        if (LoadingScript.checkInternetConnection())
        {
            // Only single room so either we have to join the existing room if playing in it
            // Or we have to create a new room and join
            PullRoomList();
        }
    }

    // Pulls the list of rooms from the game logic. If
    // - If no rooms found then creates a new room
    // - else Joins the room
    void PullRoomList()
    {
        // Lists rooms of type "Normal" with no search criteria, at most 20 results and offset 0. A
        // failure is only logged, so the player is neither placed in a room nor sent back to a
        // panel.
        LoadingScript.player.Multiplayer.ListRooms("Normal", null, 20, 0, OnRoomList,
            delegate (PlayerIOError error)
            {
                Debug.Log("Error list Room: " + error.ToString());
            });
    }

    // Successfully list rooms hence goes into this method
    void OnRoomList(RoomInfo[] rooms)
    {
        // No room found then create a room
      
        int roomIndex = 0;
        // An empty list leads to creating a room. Otherwise the first room returned is always
        // joined, whatever its player count.
        if (rooms.Length == 0)
        {
            // For the "Normal" type, CreateNewRoomAsync ignores this id and builds its own room
            // name, so the value passed here does not name the room.
            CreateNewRoomAsync("Zensavik", "Normal");
        }
        // Rooms available join the room
        else
        {
            JoinRoomAsync(rooms[roomIndex].Id, "Normal");
        }
    }

    #endregion

    /// <summary>
    /// Closes the loading and fetching dialogs. In the scene with build index 2 it reopens ticket
    /// selection, but only for a player who is not a party joiner, a live player or a party
    /// creator.
    /// </summary>
    void ClosePanelForRoomJoiningError()
    {
        DialogLoader._Instance.CloseLoadingScreen();
        DialogLoader._Instance.CloseFetchingDataDialog();
        if (SceneManager.GetActiveScene().buildIndex == 2)
        {
            if (!CreatePartyOption._Instance.PartyJoiner && !CreatePartyOption._Instance.LivePlayer && !CreatePartyOption._Instance.PartyCreator)
                DialogLoader._Instance.LoadTicketSelectionPanel();
        }
    }

    #region JoinRoom
    public async Task JoinRoomAsync(string roomId, string roomType)
    {
        // Makes sure the connection is open
        if (LoadingScript.checkInternetConnection())
        {
            // Sends the device identifier as join data. The method returns before the join
            // finishes, and all further work happens in the success and error callbacks.
            LoadingScript.player.Multiplayer.JoinRoom(
                roomId, new Dictionary<string, string> { { "DeviceId", SystemInfo.deviceUniqueIdentifier } },
                delegate (Connection connection)
                {
                    // The handlers are attached before anything is sent, so replies to the
                    // messages below are queued.
                    pioconnection = connection;
                    pioconnection.OnMessage += handlemessage;
                    pioconnection.OnDisconnect += handleDisconnect;

                    // PlayerName is cached here because ReconnectRoom sends it again later without
                    // asking CreatePartyOption.
                    PlayerName = CreatePartyOption._Instance.GetPlayerName();
                    // The joined room id is stored as the party name because ReconnectRoomAsync
                    // rejoins by that value.
                    CreatePartyOption._Instance.partyname = roomId;
                    // Normal rooms send JoiningPlayer followed by PlayerDisconnected(false). Live
                    // rooms first send the event name and clear old results, and Party rooms send
                    // JoiningParty plus the local party info instead.
                    if (roomType == "Normal")
                    {
                        SendJoiningPlayer(LoadingScript.player.ConnectUserId, CreatePartyOption._Instance.myTotalTicket, PlayerName);
                        SendPlayerDisconnected(false);
                    }
                    else if (roomType == "Live")
                    {
                        // The "Win Live" category sends "AutoEventName", and every other category
                        // sends "ManualEventName", both with the room id.
                        if (CreatePartyOption._Instance.EventCategory == "Win Live")
                        {
                            SendWinLiveEventName(roomId);
                        }
                        else
                        {
                            SendLiveWinEventName(roomId);
                        }
                        // Drops result rows left from an earlier game before this one reports any.
                        if (PlayerResultData.PlayerDataList != null)
                        {
                            PlayerResultData.PlayerDataList.Clear();
                        }
                        SendJoiningPlayer(LoadingScript.player.ConnectUserId, CreatePartyOption._Instance.myTotalTicket, PlayerName);
                        SendPlayerDisconnected(false);
                    }
                    else if (roomType == "Party")
                    {
                        if (PlayerResultData.PlayerDataList != null)
                        {
                            PlayerResultData.PlayerDataList.Clear();
                        }
                        // Party players announce themselves with "JoiningParty" rather than
                        // "JoiningPlayer" and are recorded with the role "PartyJoiner".
                        SendJoinParty(LoadingScript.player.ConnectUserId, PlayerName);
                        string ProfilePictureString = PlayerPrefs.GetString("ProfilePicture");
                        string myPlayerID = LoadingScript.player.ConnectUserId;
                        string PartyId = CreatePartyOption._Instance.PartyId.ToString();
                        string Password = CreatePartyOption._Instance.Password;
                        int ticketPrice = CreatePartyOption._Instance.TicketValue;
                        PlayerIO_PlayerInfo._Instance.SetPartyPlayerInfo(PlayerName, roomId, ProfilePictureString, myPlayerID, PartyId, Password, "PartyJoiner", ticketPrice, false);
                    }

                },
                delegate (PlayerIOError error)
                {
                    // After the error is shown, ClosePanelForRoomJoiningError may reopen the
                    // ticket selection that was just closed, which happens only for Normal-room
                    // players.
                    Debug.Log("Error Joining Room: " + error.ToString());
                    DialogLoader._Instance.CloseTicketSelectionPanel();
                    DialogLoader._Instance.LoadInformationDialog(error.Message.ToString());
                    ClosePanelForRoomJoiningError();
                }
            );
        }
        else
            ClosePanelForRoomJoiningError();
    }
    #endregion

    #region CreateNewRoom
    // Creates a new room and joins it provided when new room name
    public async Task CreateNewRoomAsync(string roomId, string roomType)
    {
        // Makes sure the connection is open
        if (LoadingScript.checkInternetConnection())
        {
            // The name is read before the room request so that every branch and its callbacks send
            // the same value.
            PlayerName = CreatePartyOption._Instance.GetPlayerName();

            // Party and Live rooms use the caller's id with a maxPlayers room data value of
            // "5000". Every other type gets a generated unique name with "50". In both cases the
            // room is created visible and joined in the same call.
            if (roomType == "Party" || roomType == "Live")
            {
                LoadingScript.player.Multiplayer.CreateJoinRoom(roomId, roomType, true, new Dictionary<string, string> { { "maxPlayers", "5000" }, { "currentPlayers", "0" } }, new Dictionary<string, string> { { "DeviceId", SystemInfo.deviceUniqueIdentifier } }, delegate (Connection connection)
                {
                    pioconnection = connection;
                    pioconnection.OnMessage += handlemessage;
                    pioconnection.OnDisconnect += handleDisconnect;
                    CreatePartyOption._Instance.partyname = roomId;
                    if (roomType == "Party")
                    {
                        // Order on creation: the party name and ticket price first, then the party
                        // id and password, then the creator's own JoiningParty, with the role
                        // recorded as "PartyCreator".
                        SendpartyNameTicketPrice(roomId, CreatePartyOption._Instance.TicketValue);
                        SendpartyIdPassword(CreatePartyOption._Instance.PartyId, CreatePartyOption._Instance.Password);
                        SendJoinParty(LoadingScript.player.ConnectUserId, PlayerName);
                        string ProfilePictureString = PlayerPrefs.GetString("ProfilePicture");
                        string myPlayerID = LoadingScript.player.ConnectUserId;
                        string PartyId = CreatePartyOption._Instance.PartyId.ToString();
                        string Password = CreatePartyOption._Instance.Password;
                        int ticketPrice = CreatePartyOption._Instance.TicketValue;
                        PlayerIO_PlayerInfo._Instance.SetPartyPlayerInfo(PlayerName, roomId, ProfilePictureString, myPlayerID, PartyId, Password, "PartyCreator", ticketPrice, false);

                    }
                    else if (roomType == "Live")
                    {
                        if (CreatePartyOption._Instance.EventCategory == "Win Live")
                        {
                            SendWinLiveEventName(roomId);
                        }
                        else
                        {
                            SendLiveWinEventName(roomId);
                        }
                        SendJoiningPlayer(LoadingScript.player.ConnectUserId, CreatePartyOption._Instance.myTotalTicket, PlayerName);
                        SendPlayerDisconnected(false);
                    }

                }, delegate (PlayerIOError error)
                {
                    Debug.Log("Error create Room: " + error.ToString());
                    DialogLoader._Instance.LoadInformationDialog(error.Message.ToString());
                    ClosePanelForRoomJoiningError();
                    return;
                });
            }
            else
            {
                // The name is the prefix followed by the Unix timestamp digits and a random value
                // from 0 to 999 with no separator, because Random.Range excludes its int upper
                // bound.
                string room_name = "Zensavik" + GetServerTime.DateTimeToUnixTimestamp(DateTime.UtcNow) + UnityEngine.Random.Range(0, 1000);
                LoadingScript.player.Multiplayer.CreateJoinRoom(room_name, roomType, true, new Dictionary<string, string> { { "maxPlayers", "50" }, { "currentPlayers", "0" } }, new Dictionary<string, string> { { "DeviceId", SystemInfo.deviceUniqueIdentifier } }, delegate (Connection connection)
                {
                    pioconnection = connection;
                    pioconnection.OnMessage += handlemessage;
                    pioconnection.OnDisconnect += handleDisconnect;
                    // The generated name is stored so that a later reconnect can find this room.
                    CreatePartyOption._Instance.partyname = room_name;
                    SendJoiningPlayer(LoadingScript.player.ConnectUserId, CreatePartyOption._Instance.myTotalTicket, PlayerName);
                    SendPlayerDisconnected(false);

                }, delegate (PlayerIOError error)
                {
                    Debug.Log("Error Joining Room: " + error.ToString());
                    DialogLoader._Instance.LoadInformationDialog(error.Message.ToString());
                    ClosePanelForRoomJoiningError();
                    return;
                });
            }
        }
        else
            ClosePanelForRoomJoiningError();

        // This runs right after the create request is issued, before its callbacks fire, and also
        // when the device is offline.
        if (PlayerResultData.PlayerDataList != null)
        {
            PlayerResultData.PlayerDataList.Clear();
        }
    }
    #endregion

    /// <summary>
    /// Only queues the message. Processing happens in FixedUpdate, where the game objects and other
    /// singletons are touched.
    /// </summary>
    void handlemessage(object sender, Message m)
    {
        msgList.Add(m);
    }

    void handleDisconnect(object sender, string m)
    {
        // On an unexpected drop, both handlers are removed from the dead connection before
        // rejoining; ReconnectRoom attaches them again to the new one. A disconnect started by the
        // code only resets the flag.
        if (!self_left)
        {
            pioconnection.OnDisconnect -= handleDisconnect;
            pioconnection.OnMessage -= handlemessage;
            ReconnectRoomAsync();
        }
        else
        {
            self_left = false;
        }
    }
    //Set Winning Live Event NAme
    public void SendWinLiveEventName(string eventName)
    {
        // Sends the room id under "AutoEventName"; JoinRoomAsync and CreateNewRoomAsync call this
        // for the "Win Live" category.
        pioconnection.Send("AutoEventName", eventName);
    }

    //Set Live Winning Event Name
    public void SendLiveWinEventName(string eventName)
    {
        pioconnection.Send("ManualEventName", eventName);
    }

    public void SendJoiningPlayer(string PlayerId, int ticket, string playerName)
    {
        // Outgoing layout: player id, ticket count, name. The incoming "JoiningPlayer" case reads
        // the id at index 0 and the ticket count at index 1.
        pioconnection.Send("JoiningPlayer", PlayerId, ticket, playerName);
    }

    public void SendJoiningPlayerIdAndName(string PlayerId, string PlayerName)
    {
        pioconnection.Send("AllJoiningPlayer", PlayerId, PlayerName);
    }

    public void SendTotalClaim(int claim)
    {
        pioconnection.Send("TotalClaim", claim);
    }

    /// <summary>
    /// The null check lets this be called before any room has been joined; in that case it only
    /// logs.
    /// </summary>
    public void SendPlayerDisconnected(bool disconnect)
    {
        if (pioconnection != null)
            pioconnection.Send("PlayerDisconnected", disconnect);
        else
            Debug.Log("pioconnection null");
    }

    /// <summary>
    /// Outgoing claim layout: claimed flag, player id, remaining claims, coins won, name. The
    /// incoming claim cases read a different layout, with a finish flag at index 3, coins at 4 and
    /// the name at 5.
    /// </summary>
    public void SendEarlyFiveClaim(bool check, string PlayerId, int remainClaim, int WonCoins, string PlayerName)
    {
        pioconnection.Send("EarlyFive", check, PlayerId, remainClaim, WonCoins, PlayerName);
    }

    public void SendTopLineClaim(bool check, string PlayerId, int remainClaim, int WonCoins, string PlayerName)
    {
        pioconnection.Send("TopLine", check, PlayerId, remainClaim, WonCoins, PlayerName);
    }

    public void SendMiddleLineClaim(bool check, string PlayerId, int remainClaim, int WonCoins, string PlayerName)
    {
        pioconnection.Send("MiddleLine", check, PlayerId, remainClaim, WonCoins, PlayerName);
    }

    public void SendBottomLineClaim(bool check, string PlayerId, int remainClaim, int WonCoins, string PlayerName)
    {
        pioconnection.Send("BottomLine", check, PlayerId, remainClaim, WonCoins, PlayerName);
    }

    public void SendFourCornerClaim(bool check, string PlayerId, int remainClaim, int WonCoins, string PlayerName)
    {
        pioconnection.Send("FourCorner", check, PlayerId, remainClaim, WonCoins, PlayerName);
    }

    public void SendFullHouseClaim(bool check, string PlayerId, int remainClaim, int WonCoins, string PlayerName)
    {
        pioconnection.Send("FullHouse", check, PlayerId, remainClaim, WonCoins, PlayerName);
    }

    void SendReconnectRoom(string playerId, int ticket, string playername)
    {
        // Sent first on every successful rejoin, with the cached ticket count and name.
        pioconnection.Send("ReconnectRoom", playerId, ticket, playername);
    }

    IEnumerator WaitForClosingDialog()
    {
        // Waits 2.5 seconds before opening the result dialog.
        yield return new WaitForSeconds(2.5f);
        DialogLoader._Instance.LoadResultDialog();
    }

    #region ReconnectRoom
    public async Task ReconnectRoomAsync()
    {
        if (LoadingScript.checkInternetConnection())
        {
            // A rejoin is attempted only when the old connection reports that it is no longer
            // connected; otherwise the call just logs.
            if (!pioconnection.Connected && pioconnection != null)
            {
                // Cleared before joining so that a retry already scheduled by Invoke does nothing.
                ReconnectPending = false;
                LoadingScript.player.Multiplayer.JoinRoom(CreatePartyOption._Instance.partyname, new Dictionary<string, string> { { "DeviceId", SystemInfo.deviceUniqueIdentifier } }, ReconnectRoom, delegate (PlayerIOError error)
                {
                    // Only Normal-room players react to the error. An "UnknownRoom" message drops
                    // any live connection as a deliberate leave, resets CreatePartyOption and
                    // returns to Main, while other errors for them are ignored. Party and live
                    // players only get a log line.
                    if (!CreatePartyOption._Instance.PartyJoiner && !CreatePartyOption._Instance.PartyCreator && !CreatePartyOption._Instance.LivePlayer)
                    {
                        if (error.Message.StartsWith("UnknownRoom"))
                        {
                            if (pioconnection != null)
                            {
                                if (pioconnection.Connected)
                                {
                                    self_left = true;
                                    pioconnection.Disconnect();
                                }
                            }
                            if (CreatePartyOption._Instance != null)
                                CreatePartyOption._Instance.ResetAllVariables();
                            SceneManager.LoadScene("Main");
                        }
                    }
                    else
                    {
                        Debug.Log(" re connect Error Joining Room: " + error.ToString());
                    }
                }
                );

            }
            else
            {
                Debug.Log("ReconnectRoom else ");
            }
        }
        else
        {
            // Offline: the rejoin is owed; try again in a second, unless the connection check has rejoined by then.
            ReconnectPending = true;
            Invoke(nameof(RetryReconnectRoom), 1f);
        }
    }

    /// <summary>
    /// Starts the rejoin only if it is still owed. While the device stays offline,
    /// ReconnectRoomAsync sets the flag again and schedules itself, so attempts repeat about once a
    /// second.
    /// </summary>
    void RetryReconnectRoom()
    {
        if (ReconnectPending)
            ReconnectRoomAsync();
    }
    #endregion
    /// <summary>
    /// Success callback of the rejoin: it swaps in the new connection, tells the server with the
    /// cached name and tickets, restores the party role, attaches the handlers again and zeroes
    /// each result row's coins while keeping the rows.
    /// </summary>
    void ReconnectRoom(Connection connection)
    {
        pioconnection = connection;
        SendReconnectRoom(LoadingScript.player.ConnectUserId, CreatePartyOption._Instance.myTotalTicket, PlayerName);
        string PartyName = CreatePartyOption._Instance.partyname;
        string ProfilePictureString = PlayerPrefs.GetString("ProfilePicture");
        string myPlayerID = LoadingScript.player.ConnectUserId;
        string PartyId = CreatePartyOption._Instance.PartyId.ToString();
        string Password = CreatePartyOption._Instance.Password;
        int ticketPrice = CreatePartyOption._Instance.TicketValue;

        // Only party creators and joiners have their party info restored; Normal and Live players
        // skip this.
        if (CreatePartyOption._Instance.PartyCreator)
        {
            PlayerIO_PlayerInfo._Instance.SetPartyPlayerInfo(PlayerName, PartyName, ProfilePictureString, myPlayerID, PartyId, Password, "PartyCreator", ticketPrice, false);
        }
        else if (CreatePartyOption._Instance.PartyJoiner)
        {

            PlayerIO_PlayerInfo._Instance.SetPartyPlayerInfo(PlayerName, PartyName, ProfilePictureString, myPlayerID, PartyId, Password, "PartyJoiner", ticketPrice, false);
        }

        pioconnection.OnMessage += handlemessage;
        pioconnection.OnDisconnect += handleDisconnect;

        // Resetting claim values for new party results 
        if (PlayerResultData.PlayerDataList != null)
        {
            // Coin fields are zeroed rather than the list cleared, so players stay listed with 0
            // coins until new claims arrive.
            if (PlayerResultData.PlayerDataList.Count > 0)
            {
                foreach (var data in PlayerResultData.PlayerDataList)
                {
                    data.PlayerWinCoins = 0;
                    data.EarlyFiveCoins = 0;
                    data.TopLineCoins = 0;
                    data.MiddleLineCoins = 0;
                    data.BottomLineCoins = 0;
                    data.FourCornersCoins = 0;
                    data.FullHouseCoins = 0;
                }
            }
        }
    }

    /// <summary>
    /// Runs once per physics step. Message types not matched by any case are dropped when the list
    /// is cleared at the end.
    /// </summary>
    void FixedUpdate()
    {
        foreach (Message m in msgList)
        {

            switch (m.Type)
            {
                //When the Player leave we remove it from the joining Room User list.
                case "PlayerLeft":
                    // Party members remove the leaver from joiningParty, partyplayer and
                    // partyticket and redraw the party dialog in Main; everyone else removes them
                    // from joiningPlayer. Both paths remove the leaver's avatar if the avatar
                    // manager exists.
                    string sender = m.GetString(0);
                    if (CreatePartyOption._Instance.PartyCreator || CreatePartyOption._Instance.PartyJoiner)
                    {
                        if (joiningParty.Contains(sender))
                        {
                            joiningParty.Remove(sender);
                        }

                        if (partyplayer.Contains(sender))
                        {
                            partyplayer.Remove(sender);
                            if (partyticket.ContainsKey(sender))
                                partyticket.Remove(sender);
                        }

                        if (SceneManager.GetActiveScene().name == "Main")
                        {
                            DialogLoader._Instance.LoadPlayerPartyDialog();
                        }

                        if (CreateDummyPlayer._Instance != null)
                            CreateDummyPlayer._Instance.DestroyLeftPlayer(sender);
                    }
                    else
                    {
                        if (joiningPlayer.ContainsKey(sender))
                        {
                            joiningPlayer.Remove(sender);
                        }
                        if (CreateDummyPlayer._Instance != null)
                            CreateDummyPlayer._Instance.DestroyLeftPlayer(sender);
                    }
                    break;
                case "GameStart":
                    MainCanvas._Instance.GameStarted();
                    IsGameStarted = true;
                    break;

                // Both draw message types are handled alike. The number is always stored, but no
                // ball is shown once CreatePartyOption marks the game over.
                case "NumberGenerate":
                    drawnNumber = m.GetInt(0);
                    if (GameManager._Instance != null)
                    {
                        if (!CreatePartyOption.IsGameOver)
                            GameManager._Instance.GenerateNumberBall(drawnNumber);

                    }
                    break;
                case "ManualNumberGenerate":
                    drawnNumber = m.GetInt(0);
                    if (GameManager._Instance != null)
                    {
                        if (!CreatePartyOption.IsGameOver)
                            GameManager._Instance.GenerateNumberBall(drawnNumber);

                    }
                    break;

                case "CurrentPlayer":
                    TotalCurrentPlayer = m.GetInt(0);
                    break;
                // A repeated id is ignored, so the ticket count from its first message stays. The
                // friends panel is refreshed only once at least two players are present.
                case "JoiningPlayer":
                    string key = m.GetString(0);
                    int ticket = m.GetInt(1);
                    if (!joiningPlayer.ContainsKey(key))
                    {
                        joiningPlayer.Add(key, ticket);
                        if (CreateDummyPlayer._Instance != null)
                        {
                            if (joiningPlayer.Count > 1)
                                CreateDummyPlayer._Instance.RefreshFriendsPanel(key, joiningPlayer, null);
                        }
                    }
                    break;
                // Records id to name globally. For players other than live players it also adds a
                // zeroed result row, unless a row with that id already exists.
                case "AllJoiningPlayer":
                    string Playerid = m.GetString(0);
                    if (!CreatePartyOption.AllJoiningPlayerIdAndName.ContainsKey(Playerid))
                    {
                        CreatePartyOption.AllJoiningPlayerIdAndName.Add(m.GetString(0), m.GetString(1));
                        if (!CreatePartyOption._Instance.LivePlayer)
                        {
                            if (!PlayerResultData.PlayerDataList.Exists(x => x.PlayerId == m.GetString(0)))
                            {
                                ResultData data = new ResultData();
                                data.PlayerId = m.GetString(0);
                                data.PlayerName = m.GetString(1);
                                data.PlayerWinCoins = 0;
                                data.EarlyFiveCoins = 0;
                                data.TopLineCoins = 0;
                                data.MiddleLineCoins = 0;
                                data.BottomLineCoins = 0;
                                data.FourCornersCoins = 0;
                                data.FullHouseCoins = 0;
                                PlayerResultData.PlayerDataList.Add(data);
                            }
                        }
                    }
                    break;
                case "ManualGameStarted":
                    GameStarted = m.GetBoolean(0);
                    MainCanvas._Instance.GameStarted();
                    break;
                // Each message appends one id and one ticket count to the parallel dummy lists.
                case "DummyPlayer":
                    DummyPlayers.Add(m.GetInt(0));
                    DummyPlayerTicket.Add(m.GetInt(1));
                    break;
                // Every claim message has the same layout: 0 claimed flag, 1 player id, 2
                // remaining count for this claim, 3 finish flag, 4 coins won, 5 player name. The
                // first argument of SetClaimAnimation picks the claim child and the voice clip: 0
                // Early Five, 1 Bottom Line, 2 Middle Line, 3 Four Corners, 4 Top Line, 5 Full
                // House.
                case "EarlyFive":
                    Early = m.GetBoolean(0);
                    EarlyPlayer = m.GetString(1);
                    CreatePartyOption.EarlyFiveClaimCount = m.GetInt(2);
                    finish = m.GetBoolean(3);
                    EarlyPlayerName = m.GetString(5);

                    // When finish is set, there is no animation and the coins are not added to
                    // ClaimerNameAndPrice, but the dummy totals and the result data below are
                    // still updated.
                    if (!finish)
                    {
                        StartCoroutine(SetClaimAnimation(0, EarlyPlayerName, "Early Five", EarlyPlayer));
                        SetClaimerNameAndCoins(m.GetString(1), m.GetInt(4));
                    }
                    // Dummy totals use the locally computed claim amount from SetClaimAmount,
                    // whereas SetPlayerResultData below uses the coins sent in the message.
                    SetPlayersClaimInfo(EarlyPlayer, CreatePartyOption.EarlyFiveClaimAmount);
                    StartCoroutine(GiveTimeForClaimUpdate());
                    if (CreatePartyOption._Instance.LivePlayer)
                    {
                        AddPlayerClaimAndNameInDict("EarlyFive", EarlyPlayer);
                    }
                    SetPlayerResultData(EarlyPlayer, EarlyPlayerName, m.GetInt(4), "EarlyFive");
                    finish = false;
                    break;
                case "TopLine":
                    Top = m.GetBoolean(0);
                    TopPlayer = m.GetString(1);
                    CreatePartyOption.TopLineClaimCount = m.GetInt(2);
                    finish = m.GetBoolean(3);
                    TopPlayerName = m.GetString(5);
                    if (!finish)
                    {
                        StartCoroutine(SetClaimAnimation(4, TopPlayerName, "Top Line", TopPlayer));
                        SetClaimerNameAndCoins(m.GetString(1), m.GetInt(4));
                    }
                    SetPlayersClaimInfo(TopPlayer, CreatePartyOption.TopLineClaimAmount);
                    StartCoroutine(GiveTimeForClaimUpdate());
                    if (CreatePartyOption._Instance.LivePlayer)
                    {
                        AddPlayerClaimAndNameInDict("TopLine", TopPlayer);
                    }
                    SetPlayerResultData(TopPlayer, TopPlayerName, m.GetInt(4), "TopLine");
                    finish = false;
                    break;
                case "MiddleLine":
                    Middle = m.GetBoolean(0);
                    MiddlePlayer = m.GetString(1);
                    CreatePartyOption.MiddleLineClaimCount = m.GetInt(2);
                    finish = m.GetBoolean(3);
                    MiddlePlayerName = m.GetString(5);
                    if (!finish)
                    {
                        StartCoroutine(SetClaimAnimation(2, MiddlePlayerName, "Middle Line", MiddlePlayer));
                        SetClaimerNameAndCoins(m.GetString(1), m.GetInt(4));
                    }
                    SetPlayersClaimInfo(MiddlePlayer, CreatePartyOption.MiddleLineClaimAmount);
                    StartCoroutine(GiveTimeForClaimUpdate());
                    if (CreatePartyOption._Instance.LivePlayer)
                    {
                        AddPlayerClaimAndNameInDict("MiddleLine", MiddlePlayer);
                    }
                    SetPlayerResultData(MiddlePlayer, MiddlePlayerName, m.GetInt(4), "MiddleLine");
                    finish = false;
                    break;
                case "BottomLine":
                    Bottom = m.GetBoolean(0);
                    BottomPlayer = m.GetString(1);
                    CreatePartyOption.BottomLineClaimCount = m.GetInt(2);
                    finish = m.GetBoolean(3);
                    BottomPlayerName = m.GetString(5);
                    if (!finish)
                    {
                        StartCoroutine(SetClaimAnimation(1, BottomPlayerName, "Bottom Line", BottomPlayer));
                        SetClaimerNameAndCoins(m.GetString(1), m.GetInt(4));
                    }
                    SetPlayersClaimInfo(BottomPlayer, CreatePartyOption.BottomLineClaimAmount);
                    StartCoroutine(GiveTimeForClaimUpdate());
                    if (CreatePartyOption._Instance.LivePlayer)
                    {
                        AddPlayerClaimAndNameInDict("BottomLine", BottomPlayer);
                    }
                    SetPlayerResultData(BottomPlayer, BottomPlayerName, m.GetInt(4), "BottomLine");
                    finish = false;
                    break;
                case "FourCorner":
                    Four = m.GetBoolean(0);
                    FourPlayer = m.GetString(1);
                    CreatePartyOption.FourCornersClaimCount = m.GetInt(2);
                    finish = m.GetBoolean(3);
                    FourPlayerName = m.GetString(5);
                    if (!finish)
                    {
                        StartCoroutine(SetClaimAnimation(3, FourPlayerName, "Four Corners", FourPlayer));
                        SetClaimerNameAndCoins(m.GetString(1), m.GetInt(4));
                    }
                    SetPlayersClaimInfo(FourPlayer, CreatePartyOption.FourCornersClaimAmount);

                    StartCoroutine(GiveTimeForClaimUpdate());
                    if (CreatePartyOption._Instance.LivePlayer)
                    {
                        AddPlayerClaimAndNameInDict("FourCorner", FourPlayer);
                    }
                    SetPlayerResultData(FourPlayer, FourPlayerName, m.GetInt(4), "FourCorner");
                    finish = false;
                    break;
                case "FullHouse":
                    Full = m.GetBoolean(0);
                    FullPlayer = m.GetString(1);
                    CreatePartyOption.FullHouseClaimCount = m.GetInt(2);
                    finish = m.GetBoolean(3);
                    FullPlayerName = m.GetString(5);
                    if (!finish)
                    {
                        StartCoroutine(SetClaimAnimation(5, FullPlayerName, "Full House", FullPlayer));
                        SetClaimerNameAndCoins(m.GetString(1), m.GetInt(4));
                    }
                    // Full House also ends the round: party members flag restartGame and ask the
                    // server to stop the timer, and ReadyForNextParty resets a joiner who is in
                    // Main.
                    if (CreatePartyOption._Instance.LivePlayer)
                    {
                        AddPlayerClaimAndNameInDict("FullHouse", FullPlayer);
                    }
                    SetPlayersClaimInfo(FullPlayer, CreatePartyOption.FullHouseClaimAmount);

                    StartCoroutine(GiveTimeForClaimUpdate());
                    if (CreatePartyOption._Instance.PartyCreator || CreatePartyOption._Instance.PartyJoiner)
                    {
                        CreatePartyOption._Instance.restartGame = true;
                        Serversidecoding._Instance.SendTimerStop(true);
                    }
                    SetPlayerResultData(FullPlayer, FullPlayerName, m.GetInt(4), "FullHouse");
                    finish = false;
                    ReadyForNextParty();
                    break;
                case "TotalClaim":
                    // A negative total is stored as 0; for example, -1 becomes 0. A total of 6
                    // then triggers the reset to one in SetClaimCount.
                    if (m.GetInt(0) >= 0)
                        claim = m.GetInt(0);
                    else
                        claim = 0;
                    SetClaimCount(claim);
                    break;
                // A new ticket total recomputes the claim amounts, which SetClaimAmount does only
                // for live players.
                case "TotalTicket":
                    this.ticket = m.GetInt(0);
                    SetClaimAmount();
                    break;
                // The result panel opens after 5 seconds. Players outside a party also leave the
                // room deliberately, while party members stay connected for the next round.
                case "restartGame":
                    StartCoroutine(ShowResultPanelAfterNumberGenerationOver());
                    if (!CreatePartyOption._Instance.PartyCreator && !CreatePartyOption._Instance.PartyJoiner)
                    {
                        self_left = true;
                        pioconnection.Disconnect();
                    }
                    ReadyForNextParty();
                    break;
                case "groupdisallowedjoin":
                    // Acts only once timer is 0. It warns the user, drops the connection as a
                    // deliberate leave and returns to Main two seconds later.
                    if (LoadingScript.player != null && _Instance.timer == 0)
                    {
                        DialogLoader._Instance.LoadInformationDialog("You are already connected via another device!.");
                        if (pioconnection != null)
                            if (pioconnection.Connected)
                            {
                                self_left = true;
                                pioconnection.Disconnect();
                                StartCoroutine(WaitForCloseConnection());
                            }
                    }
                    break;
                // For example, timer 12 gives CounterForProgress 18 and a bar filled to 0.6. Timer
                // 0 fills the bar and then resets the counter to 0. Nothing changes while no
                // loading panel is on screen.
                case "Timer":
                    timer = m.GetInt(0);
                    if (GameObject.Find("LoadingPanel(Clone)") != null)
                    {
                        GameObject loadingPanel = GameObject.Find("LoadingPanel(Clone)");
                        loadingPanel.transform.Find("Panel/Timer").GetComponentInChildren<TextMeshProUGUI>().text = timer.ToString();
                        CounterForProgress = 30 - timer;
                        loadingPanel.transform.Find("Panel/Progressbar/FillImage").GetComponent<Image>().fillAmount = (CounterForProgress) / 30f;
                        if (CounterForProgress >= 30)
                            CounterForProgress = 0;
                    }
                    break;

                // A repeated id is removed and added again, so its ticket count is replaced and it
                // moves to the end of partyplayer. For example, "p1" holding 2 followed by a
                // message ("p1", 5) leaves "p1" last with 5.
                case "PartyTicket":
                    if (CreatePartyOption._Instance.PartyCreator || CreatePartyOption._Instance.PartyJoiner)
                    {
                        string PlayerId = m.GetString(0);
                        int totalticket = m.GetInt(1);

                        if (partyplayer.Contains(PlayerId))
                        {
                            partyplayer.Remove(PlayerId);
                            if (partyticket.ContainsKey(PlayerId))
                                partyticket.Remove(PlayerId);
                        }

                        if (!partyplayer.Contains(PlayerId))
                            partyplayer.Add(PlayerId);

                        if (!partyticket.ContainsKey(PlayerId))
                            partyticket.Add(PlayerId, totalticket);

                        if (SceneManager.GetActiveScene().name == "Main")
                        {
                            DialogCanvas._Instance.FetchingDataDialog.SetActive(true);
                            ShowPlayerPartyDialog();
                        }
                    }
                    break;
                case "IdPassword":
                    CreatePartyOption._Instance.PartyId = m.GetInt(0);
                    CreatePartyOption._Instance.Password = m.GetString(1);
                    break;
                case "StartParty":
                    // Only a player allowed to join who holds at least one ticket takes the start,
                    // and only party creators and joiners actually start the game here.
                    if (CreatePartyOption.AllowToJoinParty && CreatePartyOption._Instance.myTotalTicket > 0)
                    {
                        PartyStart = m.GetBoolean(0);
                        if (CreatePartyOption._Instance.PartyCreator || CreatePartyOption._Instance.PartyJoiner)
                        {
                            MainCanvas._Instance.GameStarted();
                            IsGameStarted = true;
                        }
                    }
                    break;
                case "JoiningParty":
                    string playerid = m.GetString(0);
                    // Duplicates are ignored, and the friends panel is refreshed only from the
                    // second party member on.
                    if (!joiningParty.Contains(playerid))
                    {
                        joiningParty.Add(playerid);
                        if (CreateDummyPlayer._Instance != null)
                        {
                            if (joiningParty.Count > 1)
                                CreateDummyPlayer._Instance.RefreshFriendsPanel(playerid, null, joiningParty);
                        }
                    }
                    break;
                case "PauseGame":
                    // SceneManager.LoadScene finishes on the next frame, so the resets below still
                    // run before Main is active. The flag asks Main to show the party dialog
                    // again.
                    CreatePartyOption.ShowPlayerPartyDialog = true;
                    SceneManager.LoadScene("Main");
                    TicketNumberGenerator.TotalBoardNo.Clear();
                    TicketNumberGenerator.Tic = 0;
                    TicketNumberGenerator.pattrn.Clear();
                    Early = false;
                    Top = false;
                    Middle = false;
                    Bottom = false;
                    Full = false;
                    Four = false;
                    break;
                case "PreNumbers":
                    string preNumberToString = m.GetString(0);
                    // Holds the numbers already drawn as comma-separated text. For example,
                    // "4,17,33" becomes [4, 17, 33]. An empty string leaves PreNumbers unchanged.
                    if (!String.IsNullOrEmpty(preNumberToString))
                    {
                        PreNumbers = m.GetString(0).Split(',').Select(x => int.Parse(x)).ToList();
                        StartCoroutine(SetPreNumberOnBoard());
                    }
                    break;
            }
        }
        msgList.Clear();
    }

    /// <summary>
    /// Only a party joiner who is already in Main has their round variables reset.
    /// </summary>
    void ReadyForNextParty()
    {
        if (SceneManager.GetActiveScene().name == "Main")
        {
            if (CreatePartyOption._Instance.PartyJoiner)
            {
                CreatePartyOption._Instance.ResetVariable();
            }
        }
    }

    /// <summary>
    /// Credits silver chips only when the claimer is the local user and that user is not a live
    /// player; for anyone else it does nothing.
    /// </summary>
    void SetClaimData(string PlayerId, int WonCoins, string claimName)
    {
        if (PlayerId == LoadingScript.player.ConnectUserId)
        {
            if (!CreatePartyOption._Instance.LivePlayer)
            {
                CoinsManager.AddSilverChips(WonCoins);
            }
        }
    }

    void AddPlayerClaimAndNameInDict(string ClaimName, string PlayerId)
    {
        // Keeps the first claimer of each claim name, so a second message for "TopLine" does not
        // overwrite it.
        if (!EventClaimsInfo.ContainsKey(ClaimName))
        {
            EventClaimsInfo.Add(ClaimName, PlayerId);

        }
    }

    /// <summary>
    /// Adds up the coins per id. For example, a stored 100 followed by a 50-coin claim becomes 150,
    /// and a new id starts at its first win.
    /// </summary>
    void SetClaimerNameAndCoins(string PlayerId, int WonCoins)
    {
        if (ClaimerNameAndPrice.ContainsKey(PlayerId))
        {
            int tempAmount = ClaimerNameAndPrice[PlayerId];
            tempAmount += WonCoins;
            ClaimerNameAndPrice[PlayerId] = tempAmount;
        }
        else
        {
            ClaimerNameAndPrice.Add(PlayerId, WonCoins);
        }

    }
    /// <summary>
    /// Works only for players other than live players and only when the result list already has
    /// rows. A player with no result row who is not a dummy gets a new zeroed row, and the coins in
    /// this message are not recorded.
    /// </summary>
    void SetPlayerResultData(string PlayerId, string PlayerName, int PlayerWinCoins, string ClaimName)
    {
        if (!CreatePartyOption._Instance.LivePlayer)
        {
            if ((PlayerResultData.PlayerDataList != null) && (PlayerResultData.PlayerDataList.Count > 0))
            {
                if (!PlayerResultData.PlayerDataList.Exists(x => x.PlayerId == PlayerId) && !CreateDummyPlayer._Instance.DummyPlayerInfo.ContainsKey(PlayerId))
                {
                    ResultData data = new ResultData();
                    data.PlayerId = PlayerId;
                    data.PlayerName = PlayerName;
                    PlayerResultData.PlayerDataList.Add(data);
                }
                else
                {
                    // Nothing is paid before the game has started. The callers pass EarlyPlayer
                    // and the other claimer fields as PlayerId, so the id checked and the id paid
                    // are the same.
                    if (IsGameStarted)
                    {
                        int tempAmount = 0;
                        if (PlayerResultData.PlayerDataList.Exists(x => x.PlayerId == PlayerId))
                        {
                            ResultData data = PlayerResultData.PlayerDataList.Find(x => x.PlayerId == PlayerId);
                            switch (ClaimName)
                            {
                                case "EarlyFive":
                                    // Chips are credited only while the stored amount is still 0
                                    // or less, so a repeated message for the same claim and player
                                    // records the coins again without paying twice.
                                    if (data.EarlyFiveCoins <= 0)
                                    {
                                        SetClaimData(EarlyPlayer, PlayerWinCoins, "EarlyFive");
                                    }
                                    data.EarlyFiveCoins = PlayerWinCoins;
                                    break;
                                case "TopLine":
                                    if (data.TopLineCoins <= 0)
                                    {
                                        SetClaimData(TopPlayer, PlayerWinCoins, "TopLine");
                                    }
                                    data.TopLineCoins = PlayerWinCoins;
                                    break;
                                case "MiddleLine":
                                    if (data.MiddleLineCoins <= 0)
                                    {
                                        SetClaimData(MiddlePlayer, PlayerWinCoins, "MiddleLine");
                                    }
                                    data.MiddleLineCoins = PlayerWinCoins;
                                    break;
                                case "BottomLine":
                                    if (data.BottomLineCoins <= 0)
                                    {
                                        SetClaimData(BottomPlayer, PlayerWinCoins, "BottomLine");
                                    }
                                    data.BottomLineCoins = PlayerWinCoins;
                                    break;
                                case "FourCorner":
                                    if (data.FourCornersCoins <= 0)
                                    {
                                        SetClaimData(FourPlayer, PlayerWinCoins, "FourCorner");
                                    }
                                    data.FourCornersCoins = PlayerWinCoins;
                                    break;
                                case "FullHouse":
                                    if (data.FullHouseCoins <= 0)
                                    {
                                        SetClaimData(FullPlayer, PlayerWinCoins, "FullHouse");
                                    }
                                    data.FullHouseCoins = PlayerWinCoins;
                                    break;
                            }
                        }
                        else if (CreateDummyPlayer._Instance.DummyPlayerInfo.ContainsKey(PlayerId))
                        {
                            tempAmount = CreateDummyPlayer._Instance.DummyPlayerInfo[PlayerId];
                            tempAmount += PlayerWinCoins;
                            CreateDummyPlayer._Instance.DummyPlayerInfo[PlayerId] = tempAmount;
                        }
                    }
                }
            }
        }
    }

    IEnumerator WaitForCloseConnection()
    {
        // Gives the warning dialog two seconds on screen before returning to Main.
        yield return new WaitForSeconds(2);
        SceneManager.LoadScene("Main");
    }

    /// <summary>
    /// Live players only. The cost per ticket uses integer division, so a TicketCost of 3000 over 3
    /// tickets gives 1000, and 1000 over 3 gives 333. Each claim amount then comes from that cost
    /// and the live ticket total.
    /// </summary>
    void SetClaimAmount()
    {
        if (CreatePartyOption._Instance.LivePlayer)
        {
            int LiveTotalTicket = CreatePartyOption._Instance.LiveTotal_Ticket;
            int ticketCost = (CreatePartyOption.TicketCost / CreatePartyOption._Instance.myTotalTicket);

            CreatePartyOption.EarlyFiveClaimAmount = CoinsManager.GetClaimAmount(ticketCost, LiveTotalTicket, "EarlyFive");
            CreatePartyOption.FourCornersClaimAmount = CoinsManager.GetClaimAmount(ticketCost, LiveTotalTicket, "FourCorner");
            CreatePartyOption.TopLineClaimAmount = CoinsManager.GetClaimAmount(ticketCost, LiveTotalTicket, "TopLine");
            CreatePartyOption.MiddleLineClaimAmount = CoinsManager.GetClaimAmount(ticketCost, LiveTotalTicket, "MiddleLine");
            CreatePartyOption.BottomLineClaimAmount = CoinsManager.GetClaimAmount(ticketCost, LiveTotalTicket, "BottomLine");
            CreatePartyOption.FullHouseClaimAmount = CoinsManager.GetClaimAmount(ticketCost, LiveTotalTicket, "FullHouse");
        }
    }

    /// <summary>
    /// If two claims arrive within two seconds, the earlier coroutine clears the flag first, while
    /// the later one is still waiting.
    /// </summary>
    IEnumerator GiveTimeForClaimUpdate()
    {
        UpdateClaimStatus = true;
        yield return new WaitForSeconds(2);
        UpdateClaimStatus = false;
        StopCoroutine(GiveTimeForClaimUpdate());
    }

    /// <summary>
    /// The parameter shadows the field of the same name. A live player's first call resets all
    /// counts to one whatever the value; after that, and for every other player, only a value of 6
    /// resets them.
    /// </summary>
    void SetClaimCount(int claim)
    {
        if (LiveClaim && CreatePartyOption._Instance.LivePlayer)
        {
            SetClaimCountsToOne();
            LiveClaim = false;
        }
        else
        {
            if (claim == 6)
            {
                SetClaimCountsToOne();
            }
        }
    }

    void SetClaimCountsToOne()
    {
        CreatePartyOption.EarlyFiveClaimCount = 1;
        CreatePartyOption.FourCornersClaimCount = 1;
        CreatePartyOption.TopLineClaimCount = 1;
        CreatePartyOption.MiddleLineClaimCount = 1;
        CreatePartyOption.BottomLineClaimCount = 1;
        CreatePartyOption.FullHouseClaimCount = 1;
    }
    /// <summary>
    /// Timeline: show the claim badge and move it up, wait 1.5 s, move it to the friend panel, wait
    /// 1 s, shrink it while the splash panel opens, reset the badge after 0.5 s and shrink the
    /// splash after 2 s more. Full House then marks the game over and opens the results one second
    /// later.
    /// </summary>
    IEnumerator SetClaimAnimation(int ClaimNo, string PlayerName, string ClaimName, string PlayerId)
    {
        if (GameManager._Instance != null && GameManager._Instance.ClaimList != null)
        {
            GameObject claimList = GameManager._Instance.ClaimList;
            GameObject claim = claimList.transform.GetChild(ClaimNo).gameObject;
            SoundManager._Instance.voiceAudioSource.Stop();
            SoundManager._Instance.soundAudioSource.PlayOneShot(SoundManager._Instance.claimWin);
            claim.SetActive(true);
            Vector3 claimPos = claim.transform.position;
            // Height divided by width. For example, 1080/1920 = 0.5625 gives a 1.1-unit rise,
            // while 1536/2048 = 0.75 gives 1 unit.
            float currentAspect = (float)Screen.height / (float)Screen.width;
            if (currentAspect >= 0.75f)
            {
                StartCoroutine(LerpObject(claim.transform.position, new Vector3(claimPos.x, claimPos.y + 1f, claimPos.z), 0.5f, claim));
            }
            else
            {
                StartCoroutine(LerpObject(claim.transform.position, new Vector3(claimPos.x, claimPos.y + 1.1f, claimPos.z), 0.5f, claim));
            }
            if (SoundManager._Instance.isVoice)
            {
                SoundManager._Instance.voiceAudioSource.Stop();
                // The claim number also indexes the SuccessClaim voice clips, so that array's
                // order must match the claim child order.
                SoundManager._Instance.voiceAudioSource.PlayOneShot(SoundManager._Instance.SuccessClaim[ClaimNo]);
            }
            yield return new WaitForSeconds(1.5f);

            StartCoroutine(LerpObject(claim.transform.position, GameManager._Instance.FriendPanel.transform.position, 0.5f, claim));

            yield return new WaitForSeconds(1);

            claim.transform.DOScale(new Vector3(0, 0, 0), 0.5f);
            if (SoundManager._Instance != null)
            {
                SoundManager._Instance.voiceAudioSource.PlayOneShot(SoundManager._Instance.ClapSound);
            }

            GameObject claimSplashPanel = null;
            if (GameManager._Instance.FriendPanel != null)
            {
                if (GameManager._Instance.FriendPanel.transform.Find("Scroll View/Viewport/Content") != null)
                {
                    GameObject friendPanel = GameManager._Instance.FriendPanel;
                    // The claimer's avatar is found as a child named by the player id. Without
                    // one, the splash shows no picture, and once the game is over no splash is
                    // created.
                    if (friendPanel.transform.Find("Scroll View/Viewport/Content/" + PlayerId) != null && !CreatePartyOption.IsGameOver)
                        claimSplashPanel = DialogLoader._Instance.LoadSpalshClaimPanel(ClaimName, PlayerName, friendPanel.transform.Find("Scroll View/Viewport/Content/" + PlayerId).GetComponent<Image>().sprite);
                    else if (!CreatePartyOption.IsGameOver)
                        claimSplashPanel = DialogLoader._Instance.LoadSpalshClaimPanel(ClaimName, PlayerName, null);

                    if (claimSplashPanel != null)
                        claimSplashPanel.transform.DOScale(Vector3.one, 0.4f);
                }
            }

            yield return new WaitForSeconds(0.5f);
            // Restores the badge's scale, position and hidden state so the next claim of the same
            // type starts from the same place.
            claimList.transform.GetChild(ClaimNo).transform.localScale = Vector3.one;
            claimList.transform.GetChild(ClaimNo).transform.localPosition = Vector3.zero;
            claimList.transform.GetChild(ClaimNo).gameObject.SetActive(false);

            yield return new WaitForSeconds(2);
            if (claimSplashPanel != null)
                claimSplashPanel.transform.DOScale(new Vector3(0, 0, 0), 0.4f).OnComplete(() => { Destroy(claimSplashPanel); });
        }
        else
            Debug.Log("NULL ClaimList or ClaimSplashPanel : ");

        // Runs even when the claim list was missing, so a Full House still ends the game without
        // the animation.
        if (ClaimNo == 5)
        {
            CreatePartyOption.IsGameOver = true;
            if (SoundManager._Instance.isVoice)
            {
                SoundManager._Instance.voiceAudioSource.Stop();
            }
            SoundManager._Instance.voiceAudioSource.PlayOneShot(SoundManager._Instance.GameOver);
            yield return new WaitForSeconds(1);
            DialogLoader._Instance.LoadResultDialog();
        }

        if (gameover)
        {
            if (SoundManager._Instance.isVoice)
                SoundManager._Instance.voiceAudioSource.PlayOneShot(SoundManager._Instance.YouWon);
        }
    }

    /// <summary>
    /// The rate is 1 / time; for example, 0.5 s gives 2 per second, so i reaches 1 after about half
    /// a second of frames. Vector3.Lerp clamps i to [0, 1], and the loop stops early once the exact
    /// target position is reached.
    /// </summary>
    IEnumerator LerpObject(Vector3 from, Vector3 to, float time, GameObject claim)
    {
        var i = 0.0f;
        var rate = 1.0 / time;
        while (i < 1.0)
        {
            i += Time.deltaTime * (float)rate;
            if (claim != null)
            {
                claim.transform.position = Vector3.Lerp(from, to, i);
                if (claim.transform.position == to)
                    break;
            }
            yield return null;
        }
    }

    IEnumerator lerpTimer()
    {
        // At a rate of 3 the loop lasts about a third of a second. For example, at 60 frames per
        // second that is roughly 20 frames, taking 0.0025 off the fill each frame, or about 0.05
        // in all.
        float rate = 3;
        float val = 0;
        while (val < 1.0f)
        {
            val += Time.deltaTime * rate;
            if (GameObject.Find("LoadingPanel(Clone)") && GameObject.Find("LoadingPanel(Clone)").transform.Find("Timer"))
                GameObject.Find("LoadingPanel(Clone)").transform.Find("Timer").GetComponent<Image>().fillAmount -= 0.0025f;
            yield return null;
        }
    }

    public void SendpartyIdPassword(int partyid, string password)
    {
        pioconnection.Send("IdPassword", partyid, password);
    }

    public void SendpartyNameTicketPrice(string partyname, int ticketprice)
    {
        pioconnection.Send("PartyNameTicketPrice", partyname, ticketprice);
    }

    /// <summary>
    /// Unlike most send helpers, this one checks for a missing connection and only logs in that
    /// case.
    /// </summary>
    public void SendPartyTicket(string playerId, int ticket)
    {
        if (pioconnection != null)
            pioconnection.Send("PartyTicket", playerId, ticket);
        else
            Debug.Log("pioconnection null : " + pioconnection);
    }

    public void SendStartParty(bool start, bool stopTimer)
    {
        pioconnection.Send("StartParty", start, stopTimer);
    }

    public void SendJoinParty(string playerId, string playerName)
    {
        pioconnection.Send("JoiningParty", playerId, playerName);
    }

    public void SendTimerStop(bool stop)
    {
        pioconnection.Send("TimerStop", true);
    }

    public void SendPauseGame(bool Pause)
    {
        pioconnection.Send("PauseGame", true);
    }

    public void SendLeftUsingHomeButton()
    {
        pioconnection.Send("LeftUsingHomeButton", LoadingScript.player.ConnectUserId);
    }

    IEnumerator ShowResultPanelAfterNumberGenerationOver()
    {
        // The five-second delay lets the last drawn numbers show before the result dialog opens;
        // party members are then flagged for a restart.
        yield return new WaitForSeconds(5);
        DialogLoader._Instance.LoadResultDialog();
        if (CreatePartyOption._Instance.PartyCreator || CreatePartyOption._Instance.PartyJoiner)
        {
            CreatePartyOption._Instance.restartGame = true;
        }
    }

    /// <summary>
    /// Polls every 0.2 s until the Game scene is active. It then shows the latest balls, marks
    /// every earlier number on the board and clears the list so the same numbers are not replayed.
    /// </summary>
    IEnumerator SetPreNumberOnBoard()
    {
        while (SceneManager.GetActiveScene().name != "Game")
        {
            yield return new WaitForSeconds(0.2f);
        }
        SetNumberBallAgain(PreNumbers);
        for (int i = 0; i < PreNumbers.Count; i++)
        {
            if (GameManager._Instance != null)
            {
                if (GameManager._Instance.randomBallNumber != null)
                {
                    // Each number is added to the game's drawn list only once, so a repeat in
                    // PreNumbers does not create a duplicate entry.
                    if (!GameManager._Instance.randomBallNumber.Contains(PreNumbers[i]))
                    {
                        GameManager._Instance.randomBallNumber.Add(PreNumbers[i]);
                    }
                }
            }
            GameManager._Instance.NumbersBoardSelected(PreNumbers[i]);
        }
        PreNumbers.Clear();
    }
    /// <summary>
    /// Writes the last five numbers or fewer into the ball display, newest first. For example, [3,
    /// 9, 14, 22, 31, 40, 55] takes [14, 22, 31, 40, 55], so child 0 shows 55 and child 4 shows 14;
    /// [8, 12] puts 12 in child 0 and 8 in child 1.
    /// </summary>
    public void SetNumberBallAgain(List<int> Numbers)
    {
        int numbersToGet;
        if (Numbers.Count >= 5)
            numbersToGet = 5;
        else
            numbersToGet = Numbers.Count;
        List<int> tempNumbers = Numbers.ToList().GetRange(Numbers.Count - numbersToGet, numbersToGet);
        // Distinct keeps the first occurrence of each number in order, so a repeated number takes
        // one slot and the display shows fewer balls.
        tempNumbers = tempNumbers.Distinct().ToList();
        if (tempNumbers.Count > 0)
        {
            int count = 0;
            for (int j = tempNumbers.Count - 1; j >= 0; j--)
            {
                if (GameManager._Instance != null)
                {
                    if (GameManager._Instance.NumberGenerator != null)
                    {
                        if (GameManager._Instance.NumberGenerator.transform.childCount > 0)
                        {
                            // count moves to the next child only after a label has been written,
                            // so a child with no content would be targeted again by the next
                            // number.
                            if (GameManager._Instance.NumberGenerator.transform.GetChild(count).childCount > 0)
                            {
                                GameManager._Instance.NumberGenerator.transform.GetChild(count).GetChild(0).GetChild(1).GetComponent<TextMeshProUGUI>().text = tempNumbers[j].ToString();
                                count++;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Waits 0.2 s so that newly loaded dialogs exist. It then destroys every object tagged
    /// "Dialog" except the last one in the returned array.
    /// </summary>
    public IEnumerator DestroyDuplicatePlayerPartyDlg()
    {
        yield return new WaitForSeconds(0.2f);
        GameObject[] dialog = GameObject.FindGameObjectsWithTag("Dialog");
        if (dialog.Length > 0)
        {
            for (int i = 0; i < dialog.Length - 1; i++)
            {
                Destroy(dialog[i]);
            }
        }
    }

    /// <summary>
    /// With at least one ticket it swaps ticket selection for the party dialog and removes
    /// duplicates of it. Otherwise it hides the fetching dialog that the PartyTicket case had
    /// shown.
    /// </summary>
    public void ShowPlayerPartyDialog()
    {
        if (CreatePartyOption._Instance.myTotalTicket >= 1)
        {
            DialogLoader._Instance.CloseTicketSelectionPanel();
            DialogLoader._Instance.LoadPlayerPartyDialog();
            StartCoroutine(DestroyDuplicatePlayerPartyDlg());
        }
        else
        {
            DialogCanvas._Instance.FetchingDataDialog.SetActive(false);
        }
    }

    // Stores the error details in the ErrorLog table of the database
    public void SaveErrorLog(StringBuilder ErrorMessage, string errorType)
    {
        // Uses the server time when it is available and the local time otherwise. Each call adds a
        // new property named by the error type and timestamp to the single "Logs" object in the
        // "ErrorLog" table, then saves that object.
        string datetime = GetServerTime.GotServerTime() ? string.Empty + GetServerTime.ServerDateTime : string.Empty + DateTime.Now;
        LoadingScript.player.BigDB.Load("ErrorLog", "Logs", delegate (DatabaseObject result)
        {
            if (result != null)
            {
                result.Set(errorType + " Reason : " + datetime, ErrorMessage.ToString());
                result.Save();
            }
            else
            {
                Debug.Log("Result is NULL");
            }
        });
    }

    void SetPlayersClaimInfo(string playerId, int claimAmount)
    {
        // Ids starting with "simple" or "fb" are skipped. Any other id found in DummyPlayerInfo
        // has the amount added, so a total of 200 with a 50 claim becomes 250.
        if (!playerId.StartsWith("simple") && !playerId.StartsWith("fb") )
        {
            if (CreateDummyPlayer._Instance != null)
            {
                if (CreateDummyPlayer._Instance.DummyPlayerInfo.ContainsKey(playerId))
                {
                    int Amount = CreateDummyPlayer._Instance.DummyPlayerInfo[playerId];
                    CreateDummyPlayer._Instance.DummyPlayerInfo[playerId] =
                        Amount + claimAmount;
                }
            }
        }
    }
    /// <summary>
    /// Counts the claims still open; for example, with Early Five and Top Line taken it returns 4.
    /// When all six are taken it returns 1 rather than 0.
    /// </summary>
    public int GetRemainingClaimCount()
    {
        int NoOfClaims = 0;
        if (!Early)
            NoOfClaims = NoOfClaims + 1;       
        if (!Top)
            NoOfClaims = NoOfClaims + 1;       
        if (!Middle)
            NoOfClaims = NoOfClaims + 1;
        if (!Bottom)
            NoOfClaims = NoOfClaims + 1;
        if (!Four)
            NoOfClaims = NoOfClaims + 1;
        if (!Full)
            NoOfClaims = NoOfClaims + 1;
        if (NoOfClaims > 0)
            return NoOfClaims;
        return 1;
    }
}
