/*
 * Lists one row per event of the dialog's kind and sells 1 to 4 tickets per event for golden
 * chips. Start loads the events through EventsData and then builds the rows. SetTicketBasedOnCoins
 * refreshes each row's status and enables each ticket button by the player's chips. A purchase
 * adds the player to the event's BigDB record. Only after that save succeeds does it take the
 * chips, mark the event registered, refresh the rows and send the mail and SMS on a background
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using PlayerIOClient;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// On the list of the upcoming-events (auto) and live-events (manual) dialogs: one row per event of its kind.
public class AllUpcomingPartiesList : MonoBehaviour
{
    public bool AutoEvents = true; // true: "WinPrizes" events, false: the manual live events
    /// <summary>
    /// Keyed by the event object, so a refresh updates each event's own row; a rebuild destroys the
    /// old row objects before the keys are cleared.
    /// </summary>
    Dictionary<LiveEventsData, GameObject> rows = new Dictionary<LiveEventsData, GameObject>();

    /// <summary>
    /// Without the events singleton or a logged-in player the list is left empty.
    /// </summary>
    void Start()
    {
        if (EventsData._Instance == null || LoadingScript.player == null)
            return;
        if (!LoadingScript.checkInternetConnection())
        {
            DialogLoader._Instance.LoadInformationDialog("No internet connection.");
            return;
        }
        DialogLoader._Instance.LoadFetchingDataDialog("Please Wait");
        EventsData._Instance.LoadEvents(delegate (DateTime now)
        {
            DialogLoader._Instance.CloseFetchingDataDialog();
            // The dialog may be gone by the time the events arrive. A destroyed Unity object
            // compares equal to null, so no rows are built on it.
            if (this != null)
                SetTicketBasedOnCoins(true);
        });
    }

    // Enables the ticket buttons the golden chips can pay; with rebuild, first makes the rows from EventsData.
    public void SetTicketBasedOnCoins(bool rebuild)
    {
        if (EventsData._Instance == null)
            return;
        if (rebuild)
        {
            foreach (GameObject old in rows.Values)
                Destroy(old);
            rows.Clear();
            foreach (LiveEventsData ev in EventsData._Instance.eventsList)
                if (ev.IsAutoEvent == AutoEvents)
                    rows[ev] = AddRow(ev);
            if (rows.Count == 0)
            {
                // Without the list, InformationDialog's Back closes the empty events dialog too.
                DialogLoader._Instance.LoadInformationDialog("No events right now.");
                Destroy(this);
                return;
            }
        }
        foreach (KeyValuePair<LiveEventsData, GameObject> pair in rows)
        {
            LiveEventsData ev = pair.Key;
            Transform row = pair.Value.transform;
            row.Find("Status").GetComponent<TextMeshProUGUI>().text = ev.registered ? "Registered" : string.Empty;
            // Button n buys n tickets and needs n times the ticket cost. With a cost of 50 and 120
            // chips, Ticket1 (50) and Ticket2 (100) are on, and Ticket3 (150) and Ticket4 (200)
            // are off. A registered event has all four off.
            for (int n = 1; n <= 4; n++)
                row.Find("Ticket" + n).GetComponent<Button>().interactable = !ev.registered && CoinsManager.GetGoldenChips() >= n * int.Parse(ev.ticket_cost);
        }
    }

    GameObject AddRow(LiveEventsData ev)
    {
        GameObject row = Instantiate(Resources.Load("Dialogs/LiveZensavik/EventPanel"), transform) as GameObject;
        row.name = ev.event_name;
        row.transform.localScale = Vector3.one;
        row.transform.Find("EventName").GetComponent<TextMeshProUGUI>().text = ev.event_name;
        row.transform.Find("EventTime").GetComponent<TextMeshProUGUI>().text = ev.datetime_string;
        row.transform.Find("TicketCost").GetComponent<TextMeshProUGUI>().text = ev.ticket_cost;
        row.transform.Find("ViewPrize").GetComponent<Button>().onClick.AddListener(() => ShowPrizes(ev.event_name));
        for (int n = 1; n <= 4; n++)
        {
            // Each listener needs its own copy, because all iterations share the loop variable n.
            // Capturing n would make every button buy 5 tickets.
            int tickets = n;
            row.transform.Find("Ticket" + n).GetComponent<Button>().onClick.AddListener(() => BuyTickets(ev, tickets));
        }
        return row;
    }

    void ShowPrizes(string eventName)
    {
        // ViewPricePanel reads the name in its Start and closes this wait dialog when the prizes are in.
        DialogLoader._Instance.LoadFetchingDataDialog("Please Wait");
        GameObject panel = Instantiate(Resources.Load("Dialogs/LiveZensavik/ViewPricePanel")) as GameObject;
        panel.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
        panel.transform.localScale = Vector3.one;
        panel.transform.Find("panel/EventName").GetComponent<TextMeshProUGUI>().text = eventName;
    }

    // Charges the golden chips and registers the player with a ticket id in the event's JoiningPlayer.
    void BuyTickets(LiveEventsData ev, int tickets)
    {
        // int.Parse holds because EventsData fills ticket_cost from an int field.
        int cost = tickets * int.Parse(ev.ticket_cost);
        if (ev.registered)
            return;
        if (CoinsManager.GetGoldenChips() < cost)
        {
            DialogLoader._Instance.LoadGoldenCoinStoreDialog();
            return;
        }
        if (!LoadingScript.checkInternetConnection())
        {
            DialogLoader._Instance.LoadInformationDialog("No internet connection.");
            return;
        }
        DialogLoader._Instance.LoadFetchingDataDialog("Please Wait");
        string userId = LoadingScript.player.ConnectUserId;
        string playerName = CreatePartyOption._Instance.GetPlayerName();
        // The record is loaded again by event name instead of using the listed data. A null record
        // means the event was removed after the list was loaded.
        LoadingScript.player.BigDB.Load("AdminParties", ev.event_name, delegate (DatabaseObject record)
        {
            DialogLoader._Instance.CloseFetchingDataDialog();
            if (record == null)
            {
                DialogLoader._Instance.LoadInformationDialog("This event is not available any more.");
                return;
            }
            DatabaseArray players = record.GetArray("JoiningPlayer");
            if (players == null)
            {
                players = new DatabaseArray();
                record.Set("JoiningPlayer", players);
            }
            // The id is "TK", then the current Unix time in seconds, then the player's place in
            // the list; with two players already joined, the suffix is 3.
            string ticketId = "TK" + GetServerTime.DateTimeToUnixTimestamp(DateTime.UtcNow) + (players.Count + 1);
            players.Add(new DatabaseObject().Set("UserId", userId).Set("PlayerName", playerName).Set("TicketId", ticketId)
                .Set("TotalTicket", tickets).Set("TicketCost", cost));
            // The chips are taken and the event is marked only in the success callback, so a
            // failed save costs nothing and shows the error instead.
            record.Save(true, delegate
            {
                CoinsManager.MinusGoldenChips(cost);
                ev.registered = true;
                ev.ticket_id = ticketId;
                ev.total_tickets = tickets.ToString();
                EventsData._Instance.AddMyEvent(ev);
                if (this != null)
                    SetTicketBasedOnCoins(false);
                DialogLoader._Instance.BuyEventDialog("You are registered for " + ev.event_name + " with " + tickets + " ticket(s).\nTicket Id: " + ticketId);
                SendRegistration(ev.event_name, playerName, tickets, cost);
            }, delegate (PlayerIOError error)
            {
                DialogLoader._Instance.LoadInformationDialog(error.Message);
            });
        });
    }

    // Registration mail and SMS registration, off the main thread as the network calls block.
    void SendRegistration(string eventName, string playerName, int tickets, int cost)
    {
        // Profile, prefs and device id are read here on the main thread, since Unity's APIs are
        // not meant for the worker thread; the mail body is built here for the same reason.
        string email = ProfileManager.currentUser != null ? ProfileManager.currentUser.facebook_email : null;
        string mobile = PlayerPrefs.GetString("mobileno");
        string deviceId = SystemInfo.deviceUniqueIdentifier;
        PlayerIO_PlayerInfo mailer = PlayerIO_PlayerInfo._Instance;
        string body = mailer.createEventRegBody(eventName, playerName, tickets.ToString(), cost.ToString());
        new Thread(delegate ()
        {
            if (!string.IsNullOrEmpty(email))
                mailer.SendEventMail(email, "Event Registration : " + eventName, body);
            new ZensavikApi().RegisterPlayerDataForSMS(deviceId, playerName, email, mobile, eventName);
        }).Start();
    }
}
