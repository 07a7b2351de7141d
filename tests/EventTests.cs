/*
 * Tests gift requests and scheduled events by driving the menu with taps and simulated time. Each
 * test signs in through SignIn, whose seed callback puts requests or "AdminParties" records in
 * place before the menu opens. It then taps paths such as "r1/Accept&Send", moves time with
 * host.Wait, and checks the shown text, stored BigDB records, room messages and sent requests.
 * PutEvent places each event relative to now, so its startsIn decides which event is soonest and
 * when it goes live. Mail and SMS checks poll through Until because those arrive on other threads.
 */
using System;
using System.Linq;
using System.Threading;
using Facebook.Unity;
using PlayerIOClient;
using Xunit;

public class EventTests : Play
{
    /// <summary>
    /// The Id "100" lines up with the "fb100" UserId that PutEvent writes for the seeded ticket
    /// holder and full house winner, and that the live test expects in the JoiningPlayer message.
    /// </summary>
    readonly FB.User me = new FB.User { Id = "100", Name = "Alice A", Email = "alice@example.com" };
    readonly FB.User bob = new FB.User { Id = "200", Name = "Bob B" }, carl = new FB.User { Id = "300", Name = "Carl C" },
        dan = new FB.User { Id = "400", Name = "Dan D" };

    // Facebook sign-in as Alice with three friends; seed runs on the fresh backend before the menu opens.
    void SignIn(Action seed = null)
    {
        // xUnit builds a new test-class instance for each test, so the friend list starts empty
        // and is filled once per test; a second SignIn call in one test would add the three
        // friends again.
        me.Friends.AddRange(new[] { bob, carl, dan });
        SignInFacebook(me, seed);
    }

    // An "AdminParties" record as EventsData documents it; the full house prize is Alice's.
    static void PutEvent(string name, int startsIn, int cost, string category = "Manual", int myTickets = 0, string status = "Upcoming")
    {
        // Each call builds a new prize object, so setting UserId on the "Car" prize marks only the
        // full house as won.
        Func<string, DatabaseObject> prize = c => new DatabaseObject().Set("Cost", c);
        DatabaseArray players = new DatabaseArray();
        // The list stays empty unless tickets are asked for; TicketCost is the total, e.g. cost 10
        // with myTickets 2 stores 20.
        if (myTickets > 0)
            players.Add(new DatabaseObject().Set("UserId", "fb100").Set("PlayerName", "Alice A").Set("TicketId", "TK7")
                .Set("TotalTicket", myTickets).Set("TicketCost", cost * myTickets));
        // The start is server Unix seconds now plus startsIn, so 30 starts in half a minute and
        // -60 (the live test) started a minute ago.
        BigDB.Put("AdminParties", name, new DatabaseObject().Set("PartyName", name).Set("TicketCost", cost)
            .Set("DateTime", GetServerTime.DateTimeToUnixTimestamp(DateTime.UtcNow) + startsIn)
            .Set("Category", category).Set("Status", status).Set("JoiningPlayer", players)
            .Set("EarlyFive", prize("Watch")).Set("TopLine", prize("Bag")).Set("MiddleLine", prize("Pen"))
            .Set("BottomLine", prize("Cap")).Set("FourCorner", prize("Mug")).Set("FullHouse", prize("Car").Set("UserId", "fb100")));
    }

    // Mail and SMS arrive on other threads, in real time.
    void Until(Func<bool> done)
    {
        // At most 100 rounds, each moving simulated time by 0.1 s and sleeping 50 ms for the other
        // threads, so about 5 s real and 10 s simulated; on timeout it just returns and the
        // asserts after it decide.
        for (int i = 0; i < 100 && !done(); i++) { host.Wait(0.1f); Thread.Sleep(50); }
    }

    /// <summary>
    /// A path counts as enabled unless its shown text contains "[disabled]".
    /// </summary>
    bool Enabled(string path) => !host.Show(path).Contains("[disabled]");

    [Fact]
    public void GiftMessagesAreListedAcceptedSentBackAndCancelled()
    {
        SignIn(() =>
        {
            me.AppRequests.Add(new FB.Request { Id = "r1", From = bob, Message = "A gift from Bob", Data = "accept_send" });
            me.AppRequests.Add(new FB.Request { Id = "r2", From = carl, Message = "A gift from Carl", Data = "accept" });
            me.AppRequests.Add(new FB.Request { Id = "r3", From = dan, Message = "A gift from Dan", Data = "accept_send" });
            me.AppRequests.Add(new FB.Request { Id = "r4", From = dan, Message = "Dan again", Data = "accept" });
        });
        // The counter reads 3 for four requests because r4 is a second gift from the same sender
        // as r3.
        Assert.Equal("3", Text("FBMessages/MessageCounter/Text"));
        // One gift a sender: Dan's second is taken at once, with its chips dialog.
        Assert.DoesNotContain(me.AppRequests, r => r.Id == "r4");
        host.Tap("AddChipsDialog(Clone)/Back");
        host.Tap("FBMessages");
        Assert.Equal("Bob B", Text("r1/Name"));
        Assert.Equal("Accept & Send", Text("r1/Accept&Send/Text"));
        Assert.Equal("Accept", Text("r2/Accept&Send/Text"));

        // A plain "accept" row vanishes and opens the chips dialog, which must be closed before
        // the next tap.
        host.Tap("r2/Accept&Send");
        host.Wait(1);
        Assert.Null(host.Find("r2"));
        Assert.NotNull(host.Find("AddChipsDialog(Clone)"));
        host.Tap("AddChipsDialog(Clone)/Back");

        // "Accept & Send" also sends an "accept" request back to the sender.
        host.Tap("r1/Accept&Send");
        host.Wait(1);
        Assert.Contains(bob.AppRequests, r => r.From == me && r.Data == "accept");
        Assert.NotNull(host.Find("AddChipsDialog(Clone)"));
        host.Tap("AddChipsDialog(Clone)/Back");

        // Cancel drops the request with no chips dialog; once the last one is gone the empty-list
        // notice shows and the counter drops to 0.
        host.Tap("r3/Cancel");
        host.Wait(1);
        Assert.Null(host.Find("r3"));
        Assert.Null(host.Find("AddChipsDialog(Clone)"));
        Assert.Empty(me.AppRequests);
        Assert.NotNull(host.Find("FBMessageDialog(Clone)/NoMessage"));
        Assert.Equal("0", Text("FBMessages/MessageCounter/Text"));
    }

    [Fact]
    public void GiftsGoToSomeOrAllFriendsWithTheProgressShown()
    {
        SignIn();
        host.Tap("SendGiftBtn");
        Assert.Equal("0 out of 3 gifts sent.", Text("OutOfGiftSend/Text"));
        // Unticking one friend also clears SelectAll, so only 200 and 400 are sent.
        host.Tap("300/Toggle");
        Assert.Equal(new[] { true, true, false, false }, new[] { "200/Toggle", "400/Toggle", "300/Toggle", "SelectAll" }.Select(On));
        host.Tap("Dialog/SendGift");
        host.Wait(1);
        Assert.Equal(new[] { "200", "400" }, FB.SentRequests.Last().To);
        Assert.Equal("accept_send", bob.AppRequests.Single().Data);
        Assert.Empty(carl.AppRequests);
        // Progress counts friends already sent to out of all three.
        Assert.Equal("2 out of 3 gifts sent.", Text("OutOfGiftSend/Text"));
        Assert.Null(host.Find("InviteFriendsPanel"));

        host.Tap("SelectAll");
        host.Tap("Dialog/SendGift");
        host.Wait(1);
        Assert.Single(carl.AppRequests);
        Assert.Equal("3 out of 3 gifts sent.", Text("OutOfGiftSend/Text"));
        // When all three are sent, the invite panel appears and the send button is gone.
        Assert.NotNull(host.Find("InviteFriendsPanel"));
        Assert.Null(host.Find("Dialog/SendGift"));
    }

    [Fact]
    public void EventCheckCountsDownToTheSoonestEventAndPlaysItOnceLive()
    {
        // The popup picks the soonest event, 30 s away rather than 7200 s; one seeded ticket makes
        // its button read "Registered".
        SignIn(() => { PutEvent("Later Show", 7200, 10); PutEvent("Quiz Night", 30, 10, myTickets: 1); });
        Assert.Equal("Live Win", Text("LiveEventPopup(Clone)/Title"));
        Assert.Equal("Quiz Night", Text("LiveEventPopup(Clone)/EventName"));
        Assert.StartsWith("00:00:", Text("LiveEventPopup(Clone)/EventTime"));
        Assert.Equal("Registered", Text("LiveEventPopup(Clone)/Register/Text"));
        // Waiting 31 s crosses the 30 s start, so the countdown turns into "Is Live" and the
        // button into "Play".
        host.Wait(31);
        Assert.Equal("Is Live", Text("LiveEventPopup(Clone)/EventTime"));
        Assert.Equal("Play", Text("LiveEventPopup(Clone)/Register/Text"));

        host.Tap("LiveEventPopup(Clone)/Register");
        host.Wait(1);
        Assert.Null(host.Find("LiveEventPopup(Clone)"));
        Assert.Equal("Quiz Night", Connection.Last.Room.Id);
        Assert.Contains(host.Sent(), m => m.ToString() == "ManualEventName(\"Quiz Night\")");
    }

    [Fact]
    public void UpcomingEventsOfferTicketsByBalanceShowPrizesAndRegister()
    {
        // Gold Rush is the sooner event at one hour, so the popup names it.
        SignIn(() => { PutEvent("Gold Rush", 3600, 250, "WinPrizes"); PutEvent("Silver Cup", 7200, 334, "WinPrizes"); });
        Assert.Equal("Gold Rush", Text("LiveEventPopup(Clone)/EventName"));
        host.Tap("LiveEventPopup(Clone)/Register");
        host.Wait(1);
        Assert.NotNull(host.Find("AutoEventsDialog(Clone)"));
        // 1000 golden chips: four tickets at 250 exactly, not three at 334.
        Assert.True(Enabled("Gold Rush/Ticket4"));
        Assert.True(Enabled("Silver Cup/Ticket2"));
        Assert.False(Enabled("Silver Cup/Ticket3"));

        host.Tap("Gold Rush/ViewPrize");
        host.Wait(1);
        Assert.Equal("Car", Text("ViewPricePanel(Clone)/panel/FullHouse/Cost"));
        host.Tap("ViewPricePanel(Clone)/panel/Cancel");

        host.Tap("Gold Rush/Ticket2");
        host.Wait(1);
        Assert.StartsWith("You are registered for Gold Rush with 2 ticket(s).", Text("MyPartiesEventDialog(Clone)/Dialog/Description"));
        Assert.Equal("Registered", Text("Gold Rush/Status"));
        Assert.False(Enabled("Gold Rush/Ticket1"));
        // After two tickets at 250, 500 chips remain: one Silver Cup ticket at 334 fits, two (668)
        // do not.
        Assert.True(Enabled("Silver Cup/Ticket1"));
        Assert.False(Enabled("Silver Cup/Ticket2"));
        DatabaseObject mine = BigDB.Get("AdminParties", "Gold Rush").GetArray("JoiningPlayer").GetObject(0);
        Assert.Equal("fb100", mine.GetString("UserId"));
        Assert.Equal(2, mine.GetInt("TotalTicket"));

        // Both messages must arrive; the mail quotes 500 chips, which is 2 × 250.
        Until(() => host.Mail.Received.Count > 0 && host.Sms.Received.Count > 0);
        Assert.Equal("Event Registration : Gold Rush", host.Mail.Received[0].Subject);
        Assert.Contains("alice@example.com", host.Mail.Received[0].To);
        Assert.Contains("2 ticket(s) for 500 chips", host.Mail.Received[0].Body);
        Assert.Equal("Gold Rush", host.Sms.Received[0].EventName);
        Assert.Equal("Alice A", host.Sms.Received[0].PlayerName);
    }

    [Fact]
    public void LiveGameHasTheEventsPrizesKeepsTicketsOnRejoinAndMailsThePrize()
    {
        // A start 60 s in the past with status "Live" opens the live game straight away, with two
        // seeded tickets.
        SignIn(() => PutEvent("Diwali", -60, 10, myTickets: 2, status: "Live"));
        host.Tap("Direct_EventPanel");
        host.Wait(1);
        Assert.Equal("Diwali", Connection.Last.Room.Id);
        // The second sent message carries the player's id, ticket count and name.
        Assert.Equal("JoiningPlayer(\"fb100\", 2, \"Alice A\")", host.Sent()[1].ToString());
        host.Room("GameStart");
        host.Wait(4);
        Assert.Equal("Watch", Text("TicketBoard1/ClaimPrizes/EarlyFive/Text"));
        Assert.Equal("Car", Text("TicketBoard2/ClaimPrizes/FullHouse/Text"));
        // Both boards' numbers are kept so they can be compared after the pause and rejoin.
        string tickets = host.Show("TicketBoard1/NumbersPanel") + host.Show("TicketBoard2/NumbersPanel");

        // The admin pauses the event; the player plays it again from the menu and gets the same tickets.
        host.Room("PauseGame");
        host.Wait(3);
        host.Tap("Direct_EventPanel");
        host.Wait(1);
        host.Room("GameStart");
        host.Wait(4);
        Assert.Equal(tickets, host.Show("TicketBoard1/NumbersPanel") + host.Show("TicketBoard2/NumbersPanel"));

        host.Room("AllJoiningPlayer", "fb100", "Alice A");
        host.Room("AllJoiningPlayer", "fb300", "Carl C");
        host.Room("EarlyFive", true, "fb300", 0, false, 0, "Carl C");
        host.Room("FullHouse", true, "fb100", 0, false, 0, "Alice A");
        host.Wait(10);
        // Only the signed-in player's own claim counts here: one of the two claims shown.
        Assert.Equal("1", Text("ResultDialog(Clone)/Dialog/PlayerClaimCount"));
        // The quoted values on Claim and PlayerName lines give the claim order: winner, then
        // prize.
        Assert.Equal("Carl C EarlyFive Alice A FullHouse", string.Join(" ", host.Show("ChipsPanel/Content").Split('\n')
            .Where(l => l.Contains("Claim \"") || l.Contains("PlayerName \"")).Select(l => l.Split('"')[1])));
        Until(() => host.Mail.Received.Count > 0);
        Assert.Equal("Your Win Prize : Diwali", host.Mail.Received[0].Subject);
        // The prize mail names the full house prize and ticket TK7, both taken from PutEvent.
        Assert.Contains("Full house: Car", host.Mail.Received[0].Body);
        Assert.Contains("ticket TK7", host.Mail.Received[0].Body);
    }
}
