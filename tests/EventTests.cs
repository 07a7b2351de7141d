using System;
using System.Linq;
using System.Threading;
using Facebook.Unity;
using PlayerIOClient;
using UnityEngine.UI;
using Xunit;

public class EventTests : Play
{
    readonly FB.User me = new FB.User { Id = "100", Name = "Alice A", Email = "alice@example.com" };
    readonly FB.User bob = new FB.User { Id = "200", Name = "Bob B" }, carl = new FB.User { Id = "300", Name = "Carl C" },
        dan = new FB.User { Id = "400", Name = "Dan D" };

    // Facebook sign-in as Alice with three friends; seed runs on the fresh backend before the menu opens.
    void SignIn(Action seed = null)
    {
        host.Start();
        me.Friends.AddRange(new[] { bob, carl, dan });
        FB.TestUser = me;
        seed?.Invoke();
        host.Tap("FacebookButton");
        host.Wait(3);
    }

    // An "AdminParties" record as EventsData documents it; the full house prize is Alice's.
    static void PutEvent(string name, int startsIn, int cost, string category = "Manual", int myTickets = 0, string status = "Upcoming")
    {
        Func<string, DatabaseObject> prize = cost => new DatabaseObject().Set("Cost", cost);
        DatabaseArray players = new DatabaseArray();
        if (myTickets > 0)
            players.Add(new DatabaseObject().Set("UserId", "fb100").Set("PlayerName", "Alice A").Set("TicketId", "TK7")
                .Set("TotalTicket", myTickets).Set("TicketCost", cost * myTickets));
        BigDB.Put("AdminParties", name, new DatabaseObject().Set("PartyName", name).Set("TicketCost", cost)
            .Set("DateTime", GetServerTime.DateTimeToUnixTimestamp(DateTime.UtcNow) + startsIn)
            .Set("Category", category).Set("Status", status).Set("JoiningPlayer", players)
            .Set("EarlyFive", prize("Watch")).Set("TopLine", prize("Bag")).Set("MiddleLine", prize("Pen"))
            .Set("BottomLine", prize("Cap")).Set("FourCorner", prize("Mug")).Set("FullHouse", prize("Car").Set("UserId", "fb100")));
    }

    // Mail and SMS arrive on other threads, in real time.
    void Until(Func<bool> done)
    {
        for (int i = 0; i < 100 && !done(); i++) { host.Wait(0.1f); Thread.Sleep(50); }
    }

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
        Assert.Equal("3", Text("FBMessages/MessageCounter/Text"));
        // One gift a sender: Dan's second is taken at once, with its chips dialog.
        Assert.DoesNotContain(me.AppRequests, r => r.Id == "r4");
        host.Tap("AddChipsDialog(Clone)/Back");
        host.Tap("FBMessages");
        Assert.Equal("Bob B", Text("r1/Name"));
        Assert.Equal("Accept & Send", Text("r1/Accept&Send/Text"));
        Assert.Equal("Accept", Text("r2/Accept&Send/Text"));

        host.Tap("r2/Accept&Send");
        host.Wait(1);
        Assert.Null(host.Find("r2"));
        Assert.NotNull(host.Find("AddChipsDialog(Clone)"));
        host.Tap("AddChipsDialog(Clone)/Back");

        host.Tap("r1/Accept&Send");
        host.Wait(1);
        Assert.Contains(bob.AppRequests, r => r.From == me && r.Data == "accept");
        Assert.NotNull(host.Find("AddChipsDialog(Clone)"));
        host.Tap("AddChipsDialog(Clone)/Back");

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
        host.Tap("SelectAll");
        host.Tap("200/Toggle");
        host.Tap("400/Toggle");
        host.Tap("Dialog/SendGift");
        host.Wait(1);
        Assert.Equal(new[] { "200", "400" }, FB.SentRequests.Last().To);
        Assert.Equal("accept_send", bob.AppRequests.Single().Data);
        Assert.Empty(carl.AppRequests);
        Assert.Equal("2 out of 3 gifts sent.", Text("OutOfGiftSend/Text"));
        Assert.Null(host.Find("InviteFriendsPanel"));

        host.Tap("SelectAll");
        host.Tap("Dialog/SendGift");
        host.Wait(1);
        Assert.Single(carl.AppRequests);
        Assert.Equal("3 out of 3 gifts sent.", Text("OutOfGiftSend/Text"));
        Assert.NotNull(host.Find("InviteFriendsPanel"));
        Assert.Null(host.Find("Dialog/SendGift"));
    }
}
