/*
 * Builds the end-of-game result screen and sets the shared party state around it. On enable it
 * uses the party role, silver coins and remaining party size to choose what message or action to
 * offer next. Start then finds the current player's result entry and fills the claim or chip
 * summary. It then builds either a claim-by-claim list for live games or a ranked coin list for
 * other games. For live games, SetClaimsChips loads the party record through a callback; when this
 * player won any claim, it hands mail text to a background thread running SendEmailOfWinPrize.
 * Static lists and dictionaries on other classes are read, extended and reset here, so the order
 * of Start's steps matters.
 */
using PlayerIOClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// This class shows perfromance of each player and there earn coins.
/// </summary>
public class ResultDialog : MonoBehaviour
{
    /// <summary>
    /// Looked up in OnEnable and held here; nothing else in this class reads it.
    /// </summary>
    BoardMaker boardMaker;

    /// <summary>
    /// Hidden in OnEnable for party games, where BackButton is shown instead; both must be assigned
    /// for either to change.
    /// </summary>
    public GameObject NextRoundBtn;
    public GameObject WatchVideoBtn;

    //This object child transform all the contents of scroll view
    public GameObject Content;

    //This object containts the main panel PlayerChips_Panel
    public GameObject ChipsPanel;

    //This object containts the main panel ClaimsAndPrizes_Panel
    public GameObject ClaimsPanel;
    /// <summary>
    /// Per-claim breakdown for live games: its children (paths like "EarlyFive/Chipswon") are
    /// filled from the party record, and Details swaps it with ChipsPanel.
    /// </summary>
    public GameObject ClaimDetails;
    /// <summary>
    /// NoDataText and LoadingPanel are switched together, and only when LoadingPanel is assigned;
    /// the claim list also requires NoDataText to be assigned.
    /// </summary>
    public GameObject NoDataText;
    public GameObject LoadingPanel;

    public GameObject BackButton;
    /// <summary>
    /// Party status line; in some cases a Button is added to it at run time so tapping the text
    /// calls Home.
    /// </summary>
    public TextMeshProUGUI NextroundStart;

    /// <summary>
    /// Number of claims the player won: first taken from the local result data, then overwritten in
    /// live games by the server count when that count is above zero.
    /// </summary>
    public TextMeshProUGUI PlayerClaimCount;
    public TextMeshProUGUI PlayerChipsCount;
    //Result of the particular player

    public TextMeshProUGUI ChipsWon;
    /// <summary>
    /// Per-claim chip amounts for the non-live summary, filled from data in SetClaimsChips.
    /// </summary>
    public TextMeshProUGUI EarlyFiveChips;
    public TextMeshProUGUI FourCornersChips;
    public TextMeshProUGUI TopLineChips;
    public TextMeshProUGUI MiddleLineChips;
    public TextMeshProUGUI BottomLineChips;
    public TextMeshProUGUI FullHoursChips;

    /// <summary>
    /// Current player's entry in PlayerResultData.PlayerDataList, matched by ConnectUserId; stays
    /// null when no entry exists, and then the per-player summaries are skipped.
    /// </summary>
    private ResultData data;
    private string PlayerName;
    /// <summary>
    /// Sum of the six claim amounts; only computed for non-live games.
    /// </summary>
    private int totalWinChips = 0;

    /// <summary>
    /// Mail body built in the party-record callback and read by the background thread; emptied
    /// after sending, so each built body is mailed at most once.
    /// </summary>
    string mailContent = string.Empty;

    /// <summary>
    /// Created in Start and started only from the party-record callback, and only when mail text
    /// exists.
    /// </summary>
    Thread sendMail;

    void OnEnable()
    {
        // Stops any voice line still playing when the results appear.
        if (SoundManager._Instance.isVoice)
        {
            SoundManager._Instance.voiceAudioSource.Stop();
        }

        // Closes a leftover information dialog and hides the connection panel that goes with it,
        // so neither covers the results.
        if (GameObject.Find("InformationDialog(Clone)") != null)
        {
            Destroy(GameObject.Find("InformationDialog(Clone)"));

            if (GameManager._Instance != null)
            {
                GameManager._Instance.WifiConnectionPanel.SetActive(false);
            }
        }

        PlayerName = CreatePartyOption._Instance.GetPlayerName();

        if (PlayerIO_PlayerInfo._Instance != null)
        {
            // Refreshes the player's chip count when the player-info component exists.
            PlayerIO_PlayerInfo._Instance.SetPlayerChips();
        }

        // Cleared again in OnDestroy, so it is true only while this dialog exists.
        CreatePartyOption.IsGameOver = true;

        boardMaker = FindObjectOfType<BoardMaker>();

        if (CreatePartyOption._Instance != null)
        {
            // Party play (creator or joiner) replaces the next-round button with a back button and
            // decides the status line; solo play only sets self_left.
            if (CreatePartyOption._Instance.PartyCreator || CreatePartyOption._Instance.PartyJoiner)
            {
                if (NextRoundBtn != null && BackButton != null)
                {
                    NextRoundBtn.SetActive(false);
                    BackButton.SetActive(true);
                }

                // With enough coins for another ticket and more than one party player left, the
                // creator gets a tappable "Start party again" and joiners are told to wait. If the
                // player is alone, the creator is prompted to invite and a joiner leaves the party
                // and returns to Main.
                if (CoinsManager.SilverCoins >= CreatePartyOption.TicketCost)
                {
                    if (Serversidecoding._Instance.partyplayer.Count > 1)
                    {
                        NextroundStart.gameObject.SetActive(true);

                        if (CreatePartyOption._Instance.PartyCreator)
                        {
                            NextroundStart.text = "Start party again";
                            // Adding a Button at run time makes the text itself tappable; its
                            // click goes to Home, which keeps the party flags and reopens the
                            // party dialog.
                            NextroundStart.gameObject.AddComponent<Button>();
                            NextroundStart.GetComponent<Button>().onClick.AddListener(Home);
                        }
                        else
                        {
                            NextroundStart.text = "Please wait for admin to start party";
                        }
                    }
                    else
                    {
                        if (CreatePartyOption._Instance.PartyCreator)
                        {
                            NextroundStart.gameObject.SetActive(true);
                            NextroundStart.text = "Invite Friends";
                            CreatePartyOption._Instance.ResetVariable();
                        }
                        else if (CreatePartyOption._Instance.PartyJoiner)
                        {
                            // The joiner's party flags are cleared before the scene load, and
                            // ShowCreateOwnPartyDialog asks the Main scene to offer a party of
                            // their own instead.
                            CreatePartyOption.ShowCreateOwnPartyDialog = true;
                            CreatePartyOption._Instance.PartyCreator = false;
                            CreatePartyOption._Instance.PartyJoiner = false;
                            SceneManager.LoadScene("Main");
                        }
                    }
                }
                else if (CoinsManager.SilverCoins < CreatePartyOption.TicketCost)
                {
                    if (CreatePartyOption._Instance.PartyJoiner)
                    {
                        CreatePartyOption._Instance.ResetAllVariables();
                        NextroundStart.text = "You don't have enough coins.";
                        NextroundStart.gameObject.AddComponent<Button>();
                        NextroundStart.GetComponent<Button>().onClick.AddListener(Home);
                        NextroundStart.gameObject.SetActive(true);
                    }
                    else
                    {
                        NextroundStart.gameObject.SetActive(true);
                    }

                    NextroundStart.text = "You don't have enough coins.";
                }
            }
            else
            {
                // Outside party play this flag is set here and again in Start just before the
                // connection is dropped.
                Serversidecoding._Instance.self_left = true;
            }
        }
    }

    /// <summary>
    /// Restores the shared state changed while the results were shown: turns the game-over flag
    /// off, destroys the friend panel list, and raises restartGame when a party role is still set
    /// after ResetVariable.
    /// </summary>
    void OnDestroy()
    {
        CreatePartyOption._Instance.ResetVariable();
        Serversidecoding._Instance.claim = 6;
        CreateDummyPlayer._Instance.DestroyFriendsPanelList();

        CreatePartyOption.IsGameOver = false;

        if (CreatePartyOption._Instance.PartyCreator || CreatePartyOption._Instance.PartyJoiner)
        {
            CreatePartyOption._Instance.restartGame = true;
        }
    }

    void Start()
    {
        // Reset on each start so totals from an earlier showing never carry over.
        totalWinChips = 0;

        //check that player Resultdata for particular player already created or not
        //if player result data is not created then we cannot show the data of the player

        if (PlayerResultData.PlayerDataList != null)
        {
            // Exists and Find match on the same ConnectUserId; without a match, data stays null.
            if (PlayerResultData.PlayerDataList.Exists(x => x.PlayerId == LoadingScript.player.ConnectUserId))
            {
                data = PlayerResultData.PlayerDataList.Find(x => x.PlayerId == LoadingScript.player.ConnectUserId);
            }
        }

        // Must follow the lookup above, because SetClaimsChips reads data for the claim count and
        // the non-live totals.
        SetClaimsChips();


        // Live games list each player's claim from EventClaimsInfo and then clear PreNumbers;
        // other games list ranked coin totals.
        if (CreatePartyOption._Instance.LivePlayer)
        {
            GenerateClaimPanel();

            Serversidecoding._Instance.PreNumbers.Clear();
        }
        else
        {
            GeneratePlayersCoinPanel();
        }

        // Assigned after SetClaimsChips has only started the callback-based load; the callback
        // starts this thread, and only once mail text has been built.
        sendMail = new Thread(SendEmailOfWinPrize);

        //this is for rate us dialog function call
        int rateUsRoll = 1;

        // Random.Range with int arguments excludes the upper bound. A player who holds a claim in
        // EventClaimsInfo rolls 1 or 2 (one chance in two), and anyone else rolls 1 to 4 (one in
        // four). Only a roll of 1, with AllowRateUs stored as 1, shows the rate-us dialog.
        if (Serversidecoding.EventClaimsInfo.ContainsValue(LoadingScript.player.ConnectUserId))
        {
            rateUsRoll = UnityEngine.Random.Range(1, 3);
        }
        else
        {
            rateUsRoll = UnityEngine.Random.Range(1, 5);
        }

        if (rateUsRoll == 1)
        {
            if (PlayerPrefs.GetInt("AllowRateUs") == 1)
            {
                DialogLoader._Instance.LoadRateUsDialog();
            }
        }

        //this is for eraning dialog
        DialogLoader._Instance.LoadInviteAndEarnDialog();

        // Outside party play the connection is dropped once results are shown, with self_left set
        // just before Disconnect; party games skip this and keep the connection.
        if (Serversidecoding.pioconnection != null)
        {
            if (!CreatePartyOption._Instance.PartyCreator && !CreatePartyOption._Instance.PartyJoiner)
            {
                if (Serversidecoding.pioconnection.Connected)
                {
                    Serversidecoding._Instance.self_left = true;

                    Serversidecoding.pioconnection.Disconnect();
                }
            }
        }

        // Asks for a full-screen ad to be fetched when the ad component exists.
        if (ADMediationSDK._Instance != null)
        {
            ADMediationSDK._Instance.FetchFullScreenAd();
        }
    }

    //Home button
    public void NextRound()
    {
        //Buuton Tap Sound
        if (SoundManager._Instance)
        {
            SoundManager._Instance.buttonTapMusic();
        }

        // Clears all party state before returning to Main, unlike Home, which keeps it for party
        // players.
        CreatePartyOption._Instance.ResetAllVariables();
        SceneManager.LoadScene("Main");
    }

    public void Pause()
    {
        // Resets round variables first, then tells the server to pause the game.
        CreatePartyOption._Instance.ResetVariable();

        Serversidecoding._Instance.SendPauseGame(true);
    }

    public void Home()
    {
        // Party players keep their party state and get the party dialog on return; other players
        // have all state reset first.
        if (CreatePartyOption._Instance.PartyCreator || CreatePartyOption._Instance.PartyJoiner)
        {
            SceneManager.LoadScene("Main");
            // Set right after LoadScene; the new scene loads on a later frame, so it still sees
            // this flag.
            CreatePartyOption.ShowPlayerPartyDialog = true;
        }
        else
        {
            CreatePartyOption._Instance.ResetAllVariables();
            SceneManager.LoadScene("Main");
        }
    }

    //in case of free to play we are generating coin of dummy player and display it with player coin
    private void GeneratePlayersCoinPanel()
    {
        // Each dummy player becomes a result entry whose id and name are both the dictionary key
        // and whose total is the stored value; these entries are added to the shared list before
        // ranking.
        if (CreateDummyPlayer._Instance.DummyPlayerInfo.Count > 0)
        {
            foreach (KeyValuePair<string, int> pair in CreateDummyPlayer._Instance.DummyPlayerInfo)
            {
                ResultData tempResultData = new ResultData();

                tempResultData.PlayerId = pair.Key;
                tempResultData.PlayerName = pair.Key;
                tempResultData.PlayerWinCoins = pair.Value;

                PlayerResultData.PlayerDataList.Add(tempResultData);
            }
        }

        DisplayPlayerInfo();
    }

    //display result of all players
    private void DisplayPlayerInfo()
    {
        // Counts rows as they are created, so ranks start at 1 and follow the sorted order.
        int rank = 0;

        foreach (ResultData resultData in PlayerResultData.PlayerDataList)
        {
            // Real players (ids starting with "simple" or "fb") get their total recomputed from
            // the six claim amounts; for example, EarlyFive 10 and TopLine 20 give 30. Dummy
            // entries keep the value taken from DummyPlayerInfo.
            if (resultData.PlayerId.StartsWith("simple") || resultData.PlayerId.StartsWith("fb"))
            {
                resultData.PlayerWinCoins =
                    resultData.EarlyFiveCoins
                    + resultData.TopLineCoins
                    + resultData.MiddleLineCoins
                    + resultData.BottomLineCoins
                    + resultData.FourCornersCoins
                    + resultData.FullHouseCoins;
            }
        }
        // Sorts the highest total first; OrderByDescending is stable, so tied players keep their
        // list order.
        PlayerResultData.PlayerDataList = PlayerResultData.PlayerDataList.OrderByDescending(x => x.PlayerWinCoins).ToList();

        string PlayerName = CreatePartyOption._Instance.GetPlayerName();

        if (PlayerResultData.PlayerDataList.Count > 0)
        {
            foreach (ResultData resultData in PlayerResultData.PlayerDataList)
            {
                rank++;

                // Loads the row prefab from Resources for each entry and parents it without
                // keeping world position, so the scroll content lays it out; the prefab must have
                // children named Rank, PlayerName, Coins and CurrentPlayer.
                GameObject playerInfoPrefab = Instantiate(Resources.Load("Prefab/Result_PlayerCoins")) as GameObject;

                playerInfoPrefab.transform.SetParent(Content.transform, false);

                // Each row is named after its player id.
                playerInfoPrefab.name = resultData.PlayerId;

                //for rank of the player
                playerInfoPrefab.transform.Find("Rank").GetComponent<TextMeshProUGUI>().text = rank.ToString();

                //for player name 
                playerInfoPrefab.transform.Find("PlayerName").GetComponent<TextMeshProUGUI>().text = resultData.PlayerName;

                //player's total coins
                playerInfoPrefab.transform.Find("Coins").GetComponent<TextMeshProUGUI>().text = resultData.PlayerWinCoins.ToString();

                // The current player's row is white with its marker image on; other even-ranked
                // rows are tinted, and odd ones keep the prefab color.
                if (resultData.PlayerId == LoadingScript.player.ConnectUserId)
                {
                    playerInfoPrefab.GetComponent<Image>().color = Color.white;
                    playerInfoPrefab.transform.Find("CurrentPlayer").GetComponent<Image>().enabled = true;
                }
                else if (rank % 2 == 0)
                {
                    playerInfoPrefab.GetComponent<Image>().color = Color.white;

                    playerInfoPrefab.GetComponent<Image>().color = new Color(1, 0.86f, 0.69f);
                }
            }

            if (LoadingPanel != null)
            {
                NoDataText.SetActive(false);
                LoadingPanel.SetActive(false);
            }

            // After display, party games keep the entries for the next round with every amount
            // zeroed, while other games empty the shared list.
            if (CreatePartyOption._Instance.PartyCreator || CreatePartyOption._Instance.PartyJoiner)
            {
                foreach (ResultData resultData in PlayerResultData.PlayerDataList)
                {
                    resultData.PlayerWinCoins = 0;
                    resultData.EarlyFiveCoins = 0;
                    resultData.TopLineCoins = 0;
                    resultData.MiddleLineCoins = 0;
                    resultData.BottomLineCoins = 0;
                    resultData.FourCornersCoins = 0;
                    resultData.FullHouseCoins = 0;
                }
            }
            else
            {
                PlayerResultData.PlayerDataList.Clear();
            }
        }
        else
        {
            // With no entries at all, the no-data text replaces the loading panel.
            if (LoadingPanel != null)
            {
                NoDataText.SetActive(true);
                LoadingPanel.SetActive(false);
            }
        }
    }

    private void SetClaimsChips()
    {
        //Chips won in claim 1, claim 2, claim 3, claim 4, claim 5, claim 6
        if (data != null)
        {
            // Counts how many of the six claims paid this player anything; for example, EarlyFive
            // 10 and FullHouse 50 with the rest 0 give 2.
            int claimCount = 0;
            if (data.EarlyFiveCoins > 0)
            {
                claimCount++;
            }

            if (data.TopLineCoins > 0)
            {
                claimCount++;
            }

            if (data.MiddleLineCoins > 0)
            {
                claimCount++;
            }

            if (data.BottomLineCoins > 0)
            {
                claimCount++;
            }

            if (data.FourCornersCoins > 0)
            {
                claimCount++;
            }

            if (data.FullHouseCoins > 0)
            {
                claimCount++;
            }

            PlayerClaimCount.text = claimCount.ToString();
        }

        // Live games take claim winners from the server record; other games sum the local amounts.
        if (CreatePartyOption._Instance.LivePlayer)
        {
            int claimCounter = 0;

            // "-" stays for every claim this player did not win; these six values and TicketId go
            // into the mail body.
            string earlyFive = "-";
            string topLine = "-";
            string middleLine = "-";
            string bottomLine = "-";
            string fourCorner = "-";
            string fullHouse = "-";
            string TicketId = string.Empty;

            // Loads the party's record by name from AdminParties; everything in the delegate runs
            // when the load answers, after this method has returned.
            LoadingScript.player.BigDB.Load("AdminParties", CreatePartyOption._Instance.partyname, delegate (DatabaseObject result)
            {
                if (result != null)
                {
                    string tempPartyName = result.GetString("PartyName");

                    // Fields are read only when the stored party name matches the current one;
                    // otherwise claimCounter stays 0 and nothing is shown or mailed.
                    if (tempPartyName == CreatePartyOption._Instance.partyname)
                    {
                        // For each claim that has a Cost, the cost is shown in its ClaimDetails
                        // row whoever won it, but it is counted and kept for the mail only when
                        // its UserId is this player. The record key "FourCorner" feeds the row
                        // named "FourCorners".
                        if (result.GetObject("EarlyFive").Contains("Cost"))
                        {
                            ClaimDetails.transform.Find("EarlyFive/Chipswon").GetComponent<TextMeshProUGUI>().text = result.GetObject("EarlyFive").GetString("Cost");

                            if (result.GetObject("EarlyFive").GetString("UserId") == LoadingScript.player.ConnectUserId)
                            {
                                earlyFive = result.GetObject("EarlyFive").GetString("Cost");
                                claimCounter++;
                            }
                        }

                        if (result.GetObject("FourCorner").Contains("Cost"))
                        {
                            ClaimDetails.transform.Find("FourCorners/Chipswon").GetComponent<TextMeshProUGUI>().text = result.GetObject("FourCorner").GetString("Cost");

                            if (result.GetObject("FourCorner").GetString("UserId") == LoadingScript.player.ConnectUserId)
                            {
                                fourCorner = result.GetObject("FourCorner").GetString("Cost");
                                claimCounter++;
                            }
                        }

                        if (result.GetObject("TopLine").Contains("Cost"))
                        {
                            ClaimDetails.transform.Find("TopLine/Chipswon").GetComponent<TextMeshProUGUI>().text = result.GetObject("TopLine").GetString("Cost");

                            if (result.GetObject("TopLine").GetString("UserId") == LoadingScript.player.ConnectUserId)
                            {
                                topLine = result.GetObject("TopLine").GetString("Cost");
                                claimCounter++;
                            }
                        }

                        if (result.GetObject("MiddleLine").Contains("Cost"))
                        {
                            ClaimDetails.transform.Find("MiddleLine/Chipswon").GetComponent<TextMeshProUGUI>().text = result.GetObject("MiddleLine").GetString("Cost");

                            if (result.GetObject("MiddleLine").GetString("UserId") == LoadingScript.player.ConnectUserId)
                            {
                                middleLine = result.GetObject("MiddleLine").GetString("Cost");
                                claimCounter++;
                            }
                        }

                        if (result.GetObject("BottomLine").Contains("Cost"))
                        {
                            ClaimDetails.transform.Find("BottomLine/Chipswon").GetComponent<TextMeshProUGUI>().text = result.GetObject("BottomLine").GetString("Cost");

                            if (result.GetObject("BottomLine").GetString("UserId") == LoadingScript.player.ConnectUserId)
                            {
                                bottomLine = result.GetObject("BottomLine").GetString("Cost");
                                claimCounter++;
                            }
                        }

                        if (result.GetObject("FullHouse").Contains("Cost"))
                        {
                            ClaimDetails.transform.Find("FullHouse/Chipswon").GetComponent<TextMeshProUGUI>().text = result.GetObject("FullHouse").GetString("Cost");

                            if (result.GetObject("FullHouse").GetString("UserId") == LoadingScript.player.ConnectUserId)
                            {
                                fullHouse = result.GetObject("FullHouse").GetString("Cost");
                                claimCounter++;
                            }
                        }

                        // Takes this player's ticket id from the joining players; the first match
                        // wins, and TicketId stays empty if there is none.
                        DatabaseArray AdminpartyJoiningPlayer = result.GetArray("JoiningPlayer");

                        for (int i = 0; i < AdminpartyJoiningPlayer.Count; i++)
                        {
                            if (AdminpartyJoiningPlayer.GetObject(i).GetString("UserId") == LoadingScript.player.ConnectUserId)
                            {
                                TicketId = AdminpartyJoiningPlayer.GetObject(i).GetString("TicketId");
                                break;
                            }
                        }
                    }

                    // Only a player with at least one won claim gets the server count shown and a
                    // win mail; sending runs on the background thread, so the callback does not
                    // block on it.
                    if (claimCounter > 0 && PlayerClaimCount != null)
                    {
                        PlayerClaimCount.text = claimCounter.ToString();

                        mailContent = PlayerIO_PlayerInfo._Instance.createWinPrizeBody(earlyFive, topLine, middleLine
                           , bottomLine, fourCorner, fullHouse, TicketId);

                        if (!String.IsNullOrEmpty(mailContent))
                        {
                            sendMail.Start();
                        }
                    }
                }
            });
        }
        else
        {
            if (data != null)
            {
                // For example, EarlyFive 10, TopLine 20, FullHouse 50 and the rest 0 give 80,
                // shown both as the chip count and as chips won.
                totalWinChips = data.EarlyFiveCoins
                   + data.FourCornersCoins
                   + data.TopLineCoins
                   + data.MiddleLineCoins
                   + data.BottomLineCoins
                   + data.FullHouseCoins;

                PlayerChipsCount.text = totalWinChips.ToString();

                ChipsWon.text = totalWinChips.ToString();

                EarlyFiveChips.text = data.EarlyFiveCoins.ToString();

                FourCornersChips.text = data.FourCornersCoins.ToString();

                TopLineChips.text = data.TopLineCoins.ToString();

                MiddleLineChips.text = data.MiddleLineCoins.ToString();

                BottomLineChips.text = data.BottomLineCoins.ToString();

                FullHoursChips.text = data.FullHouseCoins.ToString();
            }
        }
    }

    public void SendEmailOfWinPrize()
    {
        // Runs on the sendMail thread: mails the logged-in user's stored email with the party name
        // in the subject, then empties mailContent.
        if (!String.IsNullOrEmpty(mailContent.Trim()))
        {
            PlayerIO_PlayerInfo._Instance.SendEventMail(ProfileManager.currentUser.facebook_email,
                         "Your Win Prize : " + CreatePartyOption._Instance.partyname, mailContent);
            mailContent = string.Empty;
        }
    }

    public void Details()
    {
        // Swaps between the chips panel and the claim view (ClaimDetails for live games,
        // ClaimsPanel otherwise); pressing twice returns to the chips panel.
        if (CreatePartyOption._Instance.LivePlayer)
        {
            if (ClaimDetails.activeSelf)
            {
                ClaimDetails.SetActive(false);
                ChipsPanel.SetActive(true);
            }
            else
            {
                ClaimDetails.SetActive(true);
                ChipsPanel.SetActive(false);
            }
        }
        else
        {
            if (ClaimsPanel.activeSelf)
            {
                ClaimsPanel.SetActive(false);
                ChipsPanel.SetActive(true);
            }
            else
            {
                ClaimsPanel.SetActive(true);
                ChipsPanel.SetActive(false);
            }
        }
    }

    public void GenerateClaimPanel()
    {
        // EventClaimsInfo maps a claim name to its winner's user id. Each joining player (id to
        // name) with no claim is added under "NoClaim1", "NoClaim2" and so on, with the name as
        // value, so every player gets a row. For example, with two players where one holds
        // "TopLine", the other is added as "NoClaim1".
        int noClaimCount = 0;

        foreach (KeyValuePair<string, string> item in CreatePartyOption.AllJoiningPlayerIdAndName)
        {
            if (!Serversidecoding.EventClaimsInfo.ContainsValue(item.Key))
            {
                noClaimCount++;

                string noClaimKey = "NoClaim" + noClaimCount;

                // A key already present is left unchanged, so Add never meets a duplicate key.
                if (!Serversidecoding.EventClaimsInfo.ContainsKey(noClaimKey))
                {
                    Serversidecoding.EventClaimsInfo.Add(noClaimKey, item.Value);
                }
            }
        }

        int rank = 0;

        foreach (KeyValuePair<string, string> pair in Serversidecoding.EventClaimsInfo)
        {
            // If the prefab cannot be loaded, the row is skipped with a log message and the rank
            // does not advance.
            GameObject claimInfoPrefab = Instantiate(Resources.Load("Prefab/Result_PlayerClaim")) as GameObject;

            if (claimInfoPrefab != null)
            {
                claimInfoPrefab.transform.SetParent(Content.transform, false);

                // Values that look like user ids ("simple" or "fb" prefix) are shown as the
                // player's name when known and as "Player1" otherwise; other values, such as the
                // names stored for NoClaim rows, are shown unchanged.
                if (pair.Value.StartsWith("simple") || pair.Value.StartsWith("fb"))
                {
                    if (CreatePartyOption.AllJoiningPlayerIdAndName.ContainsKey(pair.Value))
                    {
                        claimInfoPrefab.transform.Find("PlayerName").GetComponent<TextMeshProUGUI>().text
                                  = CreatePartyOption.AllJoiningPlayerIdAndName[pair.Value];
                    }
                    else
                    {
                        claimInfoPrefab.transform.Find("PlayerName").GetComponent<TextMeshProUGUI>().text = "Player1";
                    }
                }
                else
                {
                    claimInfoPrefab.transform.Find("PlayerName").GetComponent<TextMeshProUGUI>().text = pair.Value;
                }

                // Rank follows the dictionary's enumeration order, not any score.
                rank++;
                SetPanelColor(claimInfoPrefab, rank);
                claimInfoPrefab.transform.Find("Rank").GetComponent<TextMeshProUGUI>().text = rank.ToString();

                // NoClaim rows show "No Claim" instead of the internal key; claimed rows show the
                // claim-name key.
                if (pair.Key.StartsWith("NoClaim"))
                {
                    claimInfoPrefab.transform.Find("Claim").GetComponent<TextMeshProUGUI>().text = "No Claim";
                }
                else
                {
                    claimInfoPrefab.transform.Find("Claim").GetComponent<TextMeshProUGUI>().text = pair.Key;
                }
            }
            else
            {
                Debug.Log("Panel is NULL");
            }
        }

        if (NoDataText != null && LoadingPanel != null)
        {
            NoDataText.SetActive(false);
            LoadingPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Tints even ranks; odd ranks keep the prefab's color.
    /// </summary>
    private void SetPanelColor(GameObject panel, int rank)
    {
        if (rank % 2 == 0)
        {
            panel.GetComponent<Image>().color = new Color(1, 0.86f, 0.69f);
        }
    }
}
