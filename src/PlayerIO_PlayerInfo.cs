/*
 * Keeps the signed-in player's records in PlayerIO BigDB in step with the game: party entry data,
 * the PlayerChips record of gold and silver chips, and an admin gift record shared by all players;
 * it also fills HTML mail templates and sends them. Every database method works on
 * LoadingScript.player's BigDB and keys the player's own records by ConnectUserId, so that client
 * must be connected first. Most writes are saved with a version lock, and when the server reports
 * a stale version the whole public method runs again, reloading the record before reapplying the
 * change. Chip counts move both ways between the PlayerChips record and CoinsManager, and changed
 * counts are copied to the MainCanvas and CoinStore labels when those exist.
 */
using System;
using System.Net;
using System.Net.Mail;
using UnityEngine;
using PlayerIOClient;
using UnityEngine.SceneManagement;

public class PlayerIO_PlayerInfo : MonoBehaviour
{
    /// <summary>
    /// Holds the first instance to run Start; later copies destroy their GameObject, so one
    /// instance survives scene loads.
    /// </summary>
    public static PlayerIO_PlayerInfo _Instance;
    /// <summary>
    /// Host and port are read by SendEventMail on each send; being public and static, they can be
    /// changed before a send.
    /// </summary>
    public static string MailHost = "smtp.gamemail.example"; // mail server settings
    public static int MailPort = 587;

    /// <summary>
    /// Keeps one persistent instance: the first to start is marked to survive scene loads, and any
    /// later one removes its whole GameObject. Unity's object truth test treats a destroyed
    /// instance as absent, so a new one can take over.
    /// </summary>
    void Start()
    {
        if (_Instance)
        {
            Destroy(this.gameObject);
        }
        else
        {
            DontDestroyOnLoad(this.gameObject);
            _Instance = this;
        }
    }

    /// <summary>
    /// Writes the player's party entry into the PartyPlayer record keyed by ConnectUserId, creating
    /// it if missing; every field is overwritten, so a second call replaces the earlier entry
    /// rather than adding another.
    /// </summary>
    public void SetPartyPlayerInfo(string playerName, string partyName, string playerImage, string userId, string id, string password, string partyOwner, int ticketCost,  bool isPartyStarted)
    {
        LoadingScript.player.BigDB.LoadOrCreate("PartyPlayer", LoadingScript.player.ConnectUserId, delegate (DatabaseObject result)
        {
            result.Set("PlayerName", playerName);
            result.Set("PartyName", partyName);
            result.Set("PlayerImage", playerImage);
            result.Set("UserId", userId);
            result.Set("TicketCost", ticketCost);
            result.Set("Id", id);
            result.Set("Password", password);
            result.Set("PartyOwner", partyOwner);
            result.Set("IsPartyStarted", isPartyStarted);
            // Creation time is stored as a Unix timestamp of UTC now, as converted by
            // GetServerTime.
            result.Set("DateTimeCreated", GetServerTime.DateTimeToUnixTimestamp(DateTime.UtcNow));

            // The true flag saves with optimistic locking: the save fails with StaleVersion if the
            // record changed on the server since it was loaded. Other errors reach this callback
            // and cause no action.
            result.Save(true, null, delegate (PlayerIOError error)
            {
                if (error.ErrorCode == ErrorCode.StaleVersion)
                {
                    // Rerunning the whole method loads the record again, so the values are written
                    // over the newer version.
                    this.SetPartyPlayerInfo(playerName, partyName, playerImage, userId, id, password, partyOwner, ticketCost, isPartyStarted);
                }
            });
        });
    }

    /// <summary>
    /// Sets up or overwrites the PlayerChips record with the given counts and contact details; the
    /// picture always starts as Picture1.
    /// </summary>
    public void SetInitialPlayerChips(int playerGoldChips, int playerSilverChips, string PlayerName, string Email, string Mobile)
    {
        LoadingScript.player.BigDB.LoadOrCreate("PlayerChips", LoadingScript.player.ConnectUserId, delegate (DatabaseObject result)
        {
            result.Set("PlayerId", LoadingScript.player.ConnectUserId);
            result.Set("PlayerName", PlayerName);
            result.Set("PlayerImage", "Picture1");
            result.Set("Email", Email);
            result.Set("Mobile", Mobile);
            result.Set("PlayerGoldChips", playerGoldChips);
            result.Set("PlayerSilverChips", playerSilverChips);
            // NoDate marks a player who has not yet received a broadcast gift; FetchPlayerBonus
            // replaces it with the gift's date when granting one.
            result.Set("DateTime", "NoDate");

            result.Save(true, null, delegate (PlayerIOError error)
            {
                if (error.ErrorCode == ErrorCode.StaleVersion)
                {
                    this.SetInitialPlayerChips(playerGoldChips, playerSilverChips, PlayerName, Email, Mobile);
                }
            });
        });
    }

    /// <summary>
    /// Changes only the name and picture of an existing PlayerChips record; a missing client, user
    /// id or record makes the call do nothing.
    /// </summary>
    public void UpdatePlayerImage(string PlayerImage, string PlayerName)
    {
        if (LoadingScript.player == null)
        {
            return;
        }
        if (String.IsNullOrEmpty(LoadingScript.player.ConnectUserId))
        {
            return;
        }
        LoadingScript.player.BigDB.Load("PlayerChips", LoadingScript.player.ConnectUserId, delegate (DatabaseObject result)
        {
            if (result != null)
            {
                // Null or empty arguments keep the stored value, so a call can change just one of
                // the two fields.
                if (!String.IsNullOrEmpty(PlayerName))
                {
                    result.Set("PlayerName", PlayerName);
                }
                if (!String.IsNullOrEmpty(PlayerImage))
                {
                    result.Set("PlayerImage", PlayerImage);
                }
                result.Save(true, null, delegate (PlayerIOError error)
                {
                    if (error.ErrorCode == ErrorCode.StaleVersion)
                    {
                        this.UpdatePlayerImage(PlayerImage, PlayerName);
                    }
                });
            }
        });
    }

    /// <summary>
    /// Loads the player's chips into CoinsManager, creating an empty record on first use, then
    /// updates the chip labels and closes the fetching dialog. On a load error only a log line is
    /// written.
    /// </summary>
    public void GetPlayerChips()
    {
        LoadingScript.player.BigDB.LoadOrCreate("PlayerChips", LoadingScript.player.ConnectUserId, delegate (DatabaseObject result)
        {
            // A freshly created record has neither field, so CoinsManager's starting amounts are
            // used; both fields must exist for the stored values to be read.
            if(result.Contains("PlayerGoldChips") && result.Contains("PlayerSilverChips"))
            {
                CoinsManager.setChips(result.GetInt("PlayerGoldChips"), result.GetInt("PlayerSilverChips"));
            }
            else
            {
                CoinsManager.loadInitialChip();
            }
            
            if(MainCanvas._Instance != null && MainCanvas._Instance.GoldenChips != null && MainCanvas._Instance.SilverChips != null)
            {
                MainCanvas._Instance.GoldenChips.text = String.Empty + CoinsManager.GoldenCoins;
                MainCanvas._Instance.SilverChips.text = String.Empty + CoinsManager.SilverCoins;
            }
            
            // DialogLoader._Instance is used without a null check, so it must exist by the time
            // the load returns.
            DialogLoader._Instance.CloseFetchingDataDialog();
        }, delegate (PlayerIOError error)
        {
            Debug.Log("LoadOrCreate Error : " + error.Message);
        });
    }

    /// <summary>
    /// Copies the current CoinsManager counts back to the PlayerChips record and saves it.
    /// </summary>
    public void SetPlayerChips()
    {
        if (LoadingScript.player != null)
        {
            LoadingScript.player.BigDB.Load("PlayerChips", LoadingScript.player.ConnectUserId, delegate (DatabaseObject result)
            {
                // Only fields already in the record are written; this method never adds chip
                // fields to a record that lacks them.
                if (result.Contains("PlayerGoldChips"))
                {
                    // Clamp at zero: a local count of -5 is saved as 0, while 40 is saved as 40.
                    // CoinsManager keeps its own value either way.
                    if (CoinsManager.GoldenCoins <= 0)
                    {
                        result.Set("PlayerGoldChips", 0);
                    }
                    else
                    {
                        result.Set("PlayerGoldChips", CoinsManager.GoldenCoins);
                    }
                }
                if (result.Contains("PlayerSilverChips"))
                {
                    if (CoinsManager.SilverCoins <= 0)
                    {
                        result.Set("PlayerSilverChips", 0);
                    }
                    else
                    {
                        result.Set("PlayerSilverChips", CoinsManager.SilverCoins);
                    }
                }
                result.Save(true, null, delegate (PlayerIOError error)
                {
                    if (error.ErrorCode == ErrorCode.StaleVersion)
                    {
                        this.SetPlayerChips();
                    }
                });
            });
        }
    }

    /// <summary>
    /// Adds coins to one chip type starting from the stored server value, not the local one, then
    /// mirrors the result into CoinsManager with the other type left as CoinsManager has it.
    /// Example: 100 gold stored, SetPlayerAddCoins(50, "Golden") stores and shows 150.
    /// </summary>
    public void SetPlayerAddCoins(int coins, string coinType)
    {
        if (LoadingScript.player != null)
        {
            LoadingScript.player.BigDB.Load("PlayerChips", LoadingScript.player.ConnectUserId, delegate (DatabaseObject result)
            {
                // Only the exact strings Golden and Silver change anything; any other value still
                // saves the unchanged record and refreshes the labels.
                if (coinType == "Golden")
                {
                    if (result.Contains("PlayerGoldChips"))
                    {
                        int GoldenChips = result.GetInt("PlayerGoldChips");
                        GoldenChips += coins;
                        CoinsManager.setChips(GoldenChips, CoinsManager.SilverCoins);
                        result.Set("PlayerGoldChips", GoldenChips);
                    }
                }
                else if (coinType == "Silver")
                {
                    if (result.Contains("PlayerSilverChips"))
                    {
                        int SilverChips = result.GetInt("PlayerSilverChips");
                        SilverChips += coins;
                        CoinsManager.setChips(CoinsManager.GoldenCoins, SilverChips);
                        result.Set("PlayerSilverChips", SilverChips);
                    }
                }
                // On a stale version the method reruns and re-reads the stored count, so the
                // addition is applied to the newer value.
                result.Save(true, null, delegate (PlayerIOError error)
                {
                    if (error.ErrorCode == ErrorCode.StaleVersion)
                    {
                        this.SetPlayerAddCoins(coins, coinType);
                    }
                });
                // Labels are refreshed as soon as the save is sent, without waiting for its
                // result.
                if (MainCanvas._Instance != null && MainCanvas._Instance.GoldenChips != null && MainCanvas._Instance.SilverChips != null)
                {
                    MainCanvas._Instance.GoldenChips.text = String.Empty + CoinsManager.GoldenCoins.ToString();
                    MainCanvas._Instance.SilverChips.text = String.Empty + CoinsManager.SilverCoins.ToString();
                }
                if(CoinStore._Instance != null && CoinStore._Instance.TotalGoldenCoin != null && CoinStore._Instance.TotalSilverCoin != null)
                {
                    CoinStore._Instance.TotalGoldenCoin.text = CoinsManager.GoldenCoins.ToString();
                    CoinStore._Instance.TotalSilverCoin.text = CoinsManager.SilverCoins.ToString();
                }
            });
        }
    }

    /// <summary>
    /// Subtracts coins from one chip type, again starting from the stored server value, and never
    /// lets the result drop below zero.
    /// </summary>
    public void SetPlayerMinusCoins(int coins, string coinType)
    {
        if (LoadingScript.player != null)
        {
            LoadingScript.player.BigDB.Load("PlayerChips", LoadingScript.player.ConnectUserId, delegate (DatabaseObject result)
            {
                if (coinType == "Golden")
                {
                    if (result.Contains("PlayerGoldChips"))
                    {
                        Int32 GoldenChips = result.GetInt("PlayerGoldChips");
                        // Example: 30 stored gold minus 50 leaves 0, not -20; 30 minus 20 leaves
                        // 10.
                        if (GoldenChips < coins)
                        {
                            CoinsManager.setChips(0, CoinsManager.SilverCoins);
                            result.Set("PlayerGoldChips", 0);
                        }
                        else
                        {
                            GoldenChips -= coins;
                            CoinsManager.setChips(GoldenChips, CoinsManager.SilverCoins);
                            result.Set("PlayerGoldChips", GoldenChips);
                        }
                    }
                }
                else if (coinType == "Silver")
                {
                    if (result.Contains("PlayerSilverChips"))
                    {
                        Int32 SilverChips = result.GetInt("PlayerSilverChips");
                        if (SilverChips < coins)
                        {
                            CoinsManager.setChips(CoinsManager.GoldenCoins, 0);
                            result.Set("PlayerSilverChips", 0);
                        }
                        else
                        {
                            SilverChips -= coins;
                            CoinsManager.setChips(CoinsManager.GoldenCoins, SilverChips);
                            result.Set("PlayerSilverChips", SilverChips);
                        }
                    }
                }

                result.Save(true, null, delegate (PlayerIOError error)
                {
                    if (error.ErrorCode == ErrorCode.StaleVersion)
                    {
                        this.SetPlayerMinusCoins(coins, coinType);
                    }
                });
                // Each label is checked on its own, so one missing label does not stop the other
                // from updating.
                if (MainCanvas._Instance != null && MainCanvas._Instance.GoldenChips != null )
                {
                    MainCanvas._Instance.GoldenChips.text = String.Empty + CoinsManager.GoldenCoins.ToString();
                }
                if (MainCanvas._Instance != null && MainCanvas._Instance.SilverChips != null)
                {
                    MainCanvas._Instance.SilverChips.text = String.Empty + CoinsManager.SilverCoins.ToString();
                }
            });
        }
    }

    /// <summary>
    /// Unity calls this when the application quits; it pushes CoinsManager's counts to the server
    /// through SetPlayerChips.
    /// </summary>
    public void OnApplicationQuit()
    {
        SetPlayerChips();
    }

    //Bonus gift methods
    public void FetchPlayerBonus()
    {
        // Handles admin gifts from the shared SendGiftTable record keyed Gift in two ways:
        // per-player gifts in its PlayersGift array, matched by the mobile number stored in
        // PlayerPrefs, and a broadcast gift whose SilverCoins and GoldenCoins go to every player
        // once per DateTime value. Nothing runs until GetServerTime has a server time.
        LoadingScript.player.BigDB.Load("SendGiftTable", "Gift", delegate (DatabaseObject result)
        {
            if (result != null)
            {
                String dateTime = result.GetString("DateTime");
                Int32 SilverCoins = result.GetInt("SilverCoins");
                Int32 GoldenCoins = result.GetInt("GoldenCoins");
                DatabaseArray Logs = result.GetArray("PlayersGift");

                // Server time, not the device clock, is used to age gifts.
                if (GetServerTime.GotServerTime())
                {
                    DateTime _CurrentTime = GetServerTime.ServerDateTime;

                    // The record is shared by all players: each removal is saved with a version lock,
                    // and a record changed in between is loaded again.
                    Callback<PlayerIOError> reloadWhenStale = delegate (PlayerIOError error)
                    {
                        if (error.ErrorCode == ErrorCode.StaleVersion)
                        {
                            this.FetchPlayerBonus();
                        }
                    };

                    //remove gift from array if gift is send before 24 hrs
                    if (Logs.Count > 0)
                    {
                        // A removal moves the next entry into slot i, so i steps back to read it.
                        for (Int32 i = 0; i < Logs.Count; i++)
                        {
                            // Entries missing either field are left in the array and only logged.
                            if (Logs.Contains(i) && Logs.GetObject(i).Contains("MobileNumber") && Logs.GetObject(i).Contains("SendGiftDateTime"))
                            {
                                var _MobileNumber = Logs.GetObject(i).GetString("MobileNumber");
                                var _SendGiftDateTime = Logs.GetObject(i).GetString("SendGiftDateTime");
                                DateTime _SendGiftDate = Convert.ToDateTime(_SendGiftDateTime);
                                // Convert.ToDateTime parses with the current culture. Example: a
                                // gift sent 25 hours before the server time gives 25 and is
                                // dropped; one sent 3 hours before gives 3 and can still be
                                // claimed.
                                Double _TimeDifference = (_CurrentTime - _SendGiftDate).TotalHours;

                                // Expired entries are removed whoever they were sent to, so a gift
                                // not claimed within 24 hours is lost.
                                if (_TimeDifference >= 24)
                                {
                                    Logs.RemoveAt(i--);
                                    result.Save(true, null, reloadWhenStale);
                                }
                                else if (_MobileNumber == PlayerPrefs.GetString("mobileno"))
                                {
                                    Int32 _SilverCoins = Logs.GetObject(i).GetInt("SilverCoins");
                                    Int32 _GoldenCoins = Logs.GetObject(i).GetInt("GoldenCoins");
                                    Logs.RemoveAt(i--);
                                    // The gift is given once its removal is saved.
                                    result.Save(true, delegate { GivePlayerBonus(_SilverCoins, _GoldenCoins); }, reloadWhenStale);
                                }
                            }
                            else
                            {
                                Debug.Log("not contain field...");
                            }
                        }
                    }

                    // NoDate in the shared record means no broadcast gift is active, so only the
                    // fetching dialog is closed.
                    if (dateTime == "NoDate")
                    {
                        DialogLoader._Instance.CloseFetchingDataDialog();
                    }
                    else
                    {
                        // Compares the broadcast gift's date with the one last stored in the
                        // player's PlayerChips record to grant each broadcast once.
                        LoadingScript.player.BigDB.Load("PlayerChips", LoadingScript.player.ConnectUserId, delegate (DatabaseObject playerRecord)
                        {
                            if (playerRecord != null)
                            {
                                // NoDate, a different date, or a missing field all lead to the
                                // same step: store the gift's date and grant the coins. A later
                                // fetch with the same date grants nothing.
                                if (playerRecord.Contains("DateTime"))
                                {
                                    String lastGiftDateTime = playerRecord.GetString("DateTime");
                                    if (lastGiftDateTime == "NoDate")
                                    {
                                        playerRecord.Set("DateTime", dateTime);
                                        // This save has no version lock and no callbacks, and the
                                        // coins are granted without waiting for it.
                                        playerRecord.Save();
                                        GivePlayerBonus(SilverCoins, GoldenCoins);
                                    }
                                    else if (lastGiftDateTime != dateTime)
                                    {
                                        playerRecord.Set("DateTime", dateTime);
                                        playerRecord.Save();
                                        GivePlayerBonus(SilverCoins, GoldenCoins);
                                    }
                                }
                                else
                                {
                                    playerRecord.Set("DateTime", dateTime);
                                    playerRecord.Save();
                                    GivePlayerBonus(SilverCoins, GoldenCoins);
                                }
                            }
                        });
                    }
                }
                else
                {
                    Debug.Log("===> Server time not fetched");
                }
            }
        });
    }
    /// <summary>
    /// Grants a gift to CoinsManager and tells the player in one dialog. Amounts of zero or less
    /// are skipped, so 0 silver and 10 golden only mentions and adds the golden coins; if neither
    /// is positive nothing happens.
    /// </summary>
    void GivePlayerBonus(int Gift_SilverCoins, int Gift_GoldenCoins)
    {
        if (Gift_SilverCoins > 0 && Gift_GoldenCoins > 0)
        {
            DialogLoader._Instance.LoadInformationDialog("Congrats! \nYou got " + Gift_SilverCoins + " silver coins &\n" + Gift_GoldenCoins + " golden coins from admin.");
            CoinsManager.AddSilverChips(Gift_SilverCoins);
            CoinsManager.AddGoldenChips(Gift_GoldenCoins);
        }
        else if (Gift_SilverCoins > 0)
        {
            DialogLoader._Instance.LoadInformationDialog("Congrats! \nYou got " + Gift_SilverCoins + " silver coins from admin.");
            CoinsManager.AddSilverChips(Gift_SilverCoins);
        }
        else if (Gift_GoldenCoins > 0)
        {
            DialogLoader._Instance.LoadInformationDialog("Congrats! \nYou got " + Gift_GoldenCoins + " golden coins from admin.");
            CoinsManager.AddGoldenChips(Gift_GoldenCoins);
        }
    }



    /////////////////// Mail methods ////////////////////
    public string createEventRegBody(string EventName, string PlayerName, string TotalTicket, string TotalCost)
    {
        // The Event_Registration resource must exist, or ToString on the null result throws. Every
        // occurrence of each placeholder is replaced by the argument text as given.
        string body = Resources.Load("Event_Registration").ToString();
        body = body.Replace("{event_name}", EventName);
        body = body.Replace("{player_name}", PlayerName);
        body = body.Replace("{total_ticket}", TotalTicket);
        body = body.Replace("{total_cost}", TotalCost);

        return body;
    }
    public string createWinPrizeBody(string EarlyFivePrize, string TopLinePrize, string MiddleLinePrize, string BottomLinePrize, string FourCornerPrize, string FullHousePrize, string TicketId)
    {
        // Same pattern for the Win_Prize template; the early-five placeholder is spelled
        // earlfive_prize, so the template must use that spelling.
        string body = Resources.Load("Win_Prize").ToString();
        body = body.Replace("{earlfive_prize}", EarlyFivePrize);
        body = body.Replace("{topline_prize}", TopLinePrize);
        body = body.Replace("{middleline_prize}", MiddleLinePrize);
        body = body.Replace("{bottomline_prize}", BottomLinePrize);
        body = body.Replace("{fourcorner_prize}", FourCornerPrize);
        body = body.Replace("{fullhouse_prize}", FullHousePrize);
        body = body.Replace("{ticket_id}", TicketId);

        return body;
    }

    /// <summary>
    /// Sends one HTML mail synchronously over SSL to the host and port in MailHost and MailPort, so
    /// the calling frame waits until the send finishes or fails. Any exception, including a
    /// malformed toID, is caught and logged, so callers receive no error.
    /// </summary>
    public void SendEventMail(string toID, string subject, string mailContent)
    {
        try
        {
            string from = "info@gamemail.example";

            using MailMessage message = new MailMessage();
            message.From = new MailAddress(from);
            message.To.Add(toID);
            message.Subject = subject;
            message.IsBodyHtml = true;
            message.Body = mailContent;
            using SmtpClient smtp = new SmtpClient();
            smtp.DeliveryMethod = SmtpDeliveryMethod.Network;
            smtp.Host = MailHost;
            smtp.Port = MailPort;
            smtp.Credentials = new NetworkCredential(from, "SMTP_PASSWORD");
            smtp.EnableSsl = true;
            smtp.Send(message);
        }
        catch (Exception ex)
        {
            Debug.Log("ERROR : " + ex.Message);
        }
    }
}
