using System;
using System.Collections.Generic;
using System.Globalization;
using PlayerIOClient;
using UnityEngine;
using UnityEngine.SceneManagement;

// Kept across scenes: the live events of BigDB table "AdminParties", one record per event keyed by its party name:
//   PartyName (string, index "ByPartyName"), DateTime (int, start in Unix seconds UTC), TicketCost (int, golden chips a ticket),
//   Category ("WinPrizes" = auto event, played as "Win Live"; anything else = manual event, "Live Win"),
//   Status ("Upcoming", "Live" or "Finished"; a finished event is not listed),
//   EarlyFive, TopLine, MiddleLine, BottomLine, FourCorner, FullHouse (objects: Cost string, BrandLogo and Picture bytes,
//   UserId of the winner), JoiningPlayer (array of objects: UserId, PlayerName, TicketId, TotalTicket, TicketCost).
public class EventsData : MonoBehaviour
{
    public static EventsData _Instance;
    public List<LiveEventsData> eventsList = new List<LiveEventsData>();
    public List<MyEventsData> myEventsList = new List<MyEventsData>();
    Dictionary<string, int> eventTickets = new Dictionary<string, int>(); // all players' tickets per event

    void Awake()
    {
        if (_Instance)
        {
            Destroy(gameObject);
            return;
        }
        _Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    // Reads all events into both lists, then calls done with the network time (device time if the time server fails).
    public void LoadEvents(Action<DateTime> done)
    {
        if (LoadingScript.player == null)
            return;
        LoadingScript.player.BigDB.LoadRange("AdminParties", "ByPartyName", null, null, null, 1000, delegate (DatabaseObject[] result)
        {
            eventsList.Clear();
            myEventsList.Clear();
            eventTickets.Clear();
            foreach (DatabaseObject record in result)
            {
                if (record.GetString("Status") == "Finished")
                    continue;
                LiveEventsData ev = new LiveEventsData();
                ev.event_name = record.GetString("PartyName");
                ev.ticket_cost = record.GetInt("TicketCost").ToString();
                ev.date_time = record.GetInt("DateTime").ToString();
                ev.datetime_string = GetServerTime.UnixTimeStampToDateTime(record.GetInt("DateTime")).ToString("dd MMM yyyy HH:mm", CultureInfo.InvariantCulture);
                ev.event_category = record.GetString("Category");
                ev.event_status = record.GetString("Status");
                ev.IsAutoEvent = ev.event_category == "WinPrizes";
                ev.total_tickets = "0";
                int tickets = 0;
                DatabaseArray players = record.GetArray("JoiningPlayer");
                for (int i = 0; players != null && i < players.Count; i++)
                {
                    DatabaseObject p = players.GetObject(i);
                    if (p == null) continue;
                    tickets += p.GetInt("TotalTicket");
                    if (p.GetString("UserId") == LoadingScript.player.ConnectUserId)
                    {
                        ev.registered = true;
                        ev.ticket_id = p.GetString("TicketId");
                        ev.total_tickets = p.GetInt("TotalTicket").ToString();
                    }
                }
                eventTickets[ev.event_name] = tickets;
                eventsList.Add(ev);
                if (ev.registered)
                    AddMyEvent(ev);
            }
            eventsList.Sort((a, b) => int.Parse(a.date_time).CompareTo(int.Parse(b.date_time)));
            done(GetServerTime.GotServerTime() ? GetServerTime.ServerDateTime : DateTime.UtcNow);
        }, delegate (PlayerIOError error)
        {
            Debug.Log("Events load error: " + error.Message);
        });
    }

    public void AddMyEvent(LiveEventsData ev)
    {
        MyEventsData mine = new MyEventsData();
        mine.event_name = ev.event_name;
        mine.event_category = ev.event_category;
        mine.date_time = ev.date_time;
        mine.ticket_id = ev.ticket_id;
        mine.ticket_cost = ev.ticket_cost;
        mine.total_ticket = ev.total_tickets;
        mine.event_status = ev.event_status;
        myEventsList.Add(mine);
    }

    // Shows the soonest event's popup on the main menu.
    public void CheckAutoEvents()
    {
        LoadEvents(delegate (DateTime now)
        {
            if (eventsList.Count == 0 || SceneManager.GetActiveScene().buildIndex != 2)
                return;
            LiveEventsData ev = eventsList[0];
            DialogLoader._Instance.LoadLiveEventPopup(ev.registered, ev.event_name, GetServerTime.UnixTimeStampToDateTime(int.Parse(ev.date_time)), ev.event_category, now);
        });
    }

    // For the soonest event: play it when registered and live, say when it starts when registered, else offer the events.
    public void Set_lastest_event()
    {
        LoadEvents(delegate (DateTime now)
        {
            if (eventsList.Count == 0)
            {
                DialogLoader._Instance.LoadUpComingPartiesDialog();
                return;
            }
            LiveEventsData ev = eventsList[0];
            DateTime start = GetServerTime.UnixTimeStampToDateTime(int.Parse(ev.date_time));
            if (!ev.registered)
            {
                if (ev.IsAutoEvent)
                    DialogLoader._Instance.LoadUpComingPartiesDialog();
                else
                    DialogLoader._Instance.LoadLiveEventsDialog();
            }
            else if (ev.event_status == "Live" || start <= now)
            {
                CreatePartyOption option = CreatePartyOption._Instance;
                option.LivePlayer = true;
                option.isPrivateParty = false;
                option.PartyCreator = false;
                option.PartyJoiner = false;
                option.partyname = ev.event_name;
                option.EventCategory = ev.IsAutoEvent ? "Win Live" : "Live Win";
                option.myTotalTicket = int.Parse(ev.total_tickets);
                CreatePartyOption.TicketCost = int.Parse(ev.ticket_cost) * option.myTotalTicket;
                option.LiveTotal_Ticket = eventTickets[ev.event_name];
                CreatePartyOption.AllowOldTicketGeneration = true;
                DialogLoader._Instance.LoadLoadingScreen();
                _ = Serversidecoding._Instance.CreateNewRoomAsync(ev.event_name, "Live");
            }
            else
            {
                DialogLoader._Instance.LoadEventInformation("You are registered for " + ev.event_name + ".\nIt starts on " + ev.datetime_string + " (UTC).");
            }
        });
    }
}
