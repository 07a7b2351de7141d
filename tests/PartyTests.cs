/*
 * Tests the party feature through the test host: creating a paid party, joining by id and
 * password, joining friends' parties or received Facebook invitations, and the lobby that starts
 * rounds. SeedParty writes a PartyPlayer record in BigDB keyed by user id and registers a matching
 * Party room, so the join paths find a party. The assertions read those records, room connections,
 * recorded shares and Facebook requests, and the messages sent, which Sent joins into one text.
 */
using System.Linq;
using Facebook.Unity;
using PlayerIOClient;
using Xunit;

public class PartyTests : Play
{
    /// <summary>
    /// A room id is a digit prefix followed by the party name; the UI shows only the name part.
    /// </summary>
    const string BobsRoom = "1797000000Bob's Party";
    FB.User bob = new FB.User { Id = "2002", Name = "Bob Stone" };
    FB.User carl = new FB.User { Id = "3003", Name = "Carl Ray" };
    FB.User dan = new FB.User { Id = "4004", Name = "Dan Roy" };

    /// <summary>
    /// Every seeded party shares id 12345, password abcd and ticket cost 1000, so lookups can only
    /// tell them apart by owner, started flag and the friend relation.
    /// </summary>
    static void SeedParty(string userId, string name, string owner = "PartyCreator", bool started = false, string room = BobsRoom)
    {
        BigDB.Put("PartyPlayer", userId, new DatabaseObject().Set("UserId", userId).Set("PlayerName", name).Set("PartyOwner", owner)
            .Set("PartyName", room).Set("TicketCost", 1000).Set("Id", "12345").Set("Password", "abcd").Set("IsPartyStarted", started)
            .Set("PlayerImage", "Picture2").Set("DateTimeCreated", 5));
        Multiplayer.AddRoom(room, "Party");
    }

    void SignInFacebook(params FB.Request[] invitations)
    {
        // The signed-in Facebook user has three friends, and the invitations are added as that
        // user's app requests.
        FB.User me = new FB.User { Id = "1001", Name = "Alice Lee", Friends = { bob, carl, dan } };
        me.AppRequests.AddRange(invitations);
        SignInFacebook(me, wait: 5);
    }

    /// <summary>
    /// Opens the party panel and then each named button, waiting a second after every tap so each
    /// dialog is up before the next tap.
    /// </summary>
    void OpenPartyPanel(params string[] buttons)
    {
        host.Tap("PartyBtn");
        host.Wait(1);
        foreach (string button in buttons)
        {
            host.Tap(button);
            host.Wait(1);
        }
    }

    /// <summary>
    /// Creates a party with the dialog's default settings and waits for the share dialog.
    /// </summary>
    void CreateParty()
    {
        OpenPartyPanel("CreatePartyBtn");
        host.Tap("CreatePartyDialog(Clone)/Proceed");
        host.Wait(2);
    }

    void JoinByCode(string id, string password)
    {
        host.Type("PartyId", id);
        host.Type("PartyPassword", password);
        host.Tap("JoinPartiesDialog(Clone)/Dialog/Join");
        host.Wait(1);
    }

    // The newest information dialog's message; the dialog is closed.
    string Info()
    {
        string message = Text("InformationDialog(Clone)/Dialog/Message");
        host.Tap("InformationDialog(Clone)/Dialog/Back");
        return message;
    }

    /// <summary>
    /// Joining all sent messages by newlines lets tests check both content and order with Contains
    /// and EndsWith.
    /// </summary>
    string Sent() => string.Join("\n", host.Sent());

    /// <summary>
    /// A successful join shows the party name as the table title and the seeded 1000 as ticket
    /// price, connects to the seeded room, sends JoiningParty and marks the joiner's own record as
    /// PartyJoiner.
    /// </summary>
    void AssertJoinedBobsParty(string userId, string name)
    {
        Assert.Equal("Bob's Party", Text("TicketSelectionPanel(Clone)/Panel/PlayingLevel"));
        Assert.Equal("1000", Text("Panel/Ticket1/TicketPrice"));
        Assert.Equal(BobsRoom, Connection.Last.Room.Id);
        Assert.Contains($"JoiningParty(\"{userId}\", \"{name}\")", Sent());
        Assert.Equal("PartyJoiner", BigDB.Get("PartyPlayer", userId).GetString("PartyOwner"));
    }

    // Back from a joined party's ticket selection leaves the room for good and shows the menu.
    void AssertBackLeavesBobsParty()
    {
        // Backing out opens no new connection, empties the room, makes no reconnect attempt and
        // returns the middle panel to x = 0.
        Connection party = Connection.Last;
        host.Tap("TicketSelectionPanel(Clone)/Panel/Back");
        host.Wait(5);
        Assert.Same(party, Connection.Last);
        Assert.Empty(Multiplayer.Rooms[BobsRoom].Connections);
        Assert.DoesNotContain("ReconnectRoom", Sent());
        Assert.Equal(0f, host.Find("MainCanvas/MiddlePanel").transform.localPosition.x);
    }

    [Fact]
    public void CreatingAPartyChargesGoldenChipsAndSharesItsIdAndPassword()
    {
        SignInGuest("Alice");
        // Without silver for a ticket the store opens and nothing is charged.
        CoinsManager.setChips(1000, 500);
        // With 500 silver the 1000 ticket cost can't be met, so the silver store opens and no room
        // is created or golden chips charged.
        CreateParty();
        Assert.NotNull(host.Find("SilverCoinStoreDialog(Clone)"));
        Assert.Null(Connection.Last);
        Assert.Equal(1000, Chips().GetInt("PlayerGoldChips"));
        host.Tap("SilverCoinStoreDialog(Clone)/Close");
        CoinsManager.setChips(1000, 10000);

        OpenPartyPanel("CreatePartyBtn");
        Assert.Equal("Alice's Party", Text("CreatePartyDialog(Clone)/PartyName"));
        Assert.Equal("1000", Text("CreatePartyDialog(Clone)/ChipsValue"));
        host.Tap("CreatePartyDialog(Clone)/Proceed");
        host.Wait(2);

        string id = Text("ShareDialog/PlayerId"), password = Text("ShareDialog/Password");
        // The id is five digits not starting with 0, and the password is four lowercase letters.
        Assert.Matches(@"^[1-9]\d{4}$", id);
        Assert.Matches("^[a-z]{4}$", password);
        Assert.Null(host.Find("CreatePartyDialog(Clone)"));
        // Creation charges the 1000 golden chips, leaving 0.
        Assert.Equal(0, Chips().GetInt("PlayerGoldChips"));
        DatabaseObject party = BigDB.Get("PartyPlayer", Guest);
        Assert.Equal(("PartyCreator", id, password, 1000), (party.GetString("PartyOwner"), party.GetString("Id"), party.GetString("Password"), party.GetInt("TicketCost")));
        Assert.EndsWith("Alice's Party", Connection.Last.Room.Id);
        Assert.Equal("Party", Connection.Last.Room.RoomType);
        // The id is sent unquoted and the password quoted.
        Assert.Contains($"IdPassword({id}, \"{password}\")", Sent());

        host.Tap("ShareDialog/ShareWithOther");
        Assert.Equal($"ID : {id} Password : {password}", AndroidSocialGate.Shared.Last().Message);
    }

    [Fact]
    public void PartyTiersDoubleEveryTenthOfTheSliderAndNeedEnoughGoldenChips()
    {
        SignInGuest();
        // Adding 299000 to the 1000 golden from sign-in gives 300000 to test against.
        CoinsManager.AddGoldenChips(299000);
        host.Wait(1);
        OpenPartyPanel("CreatePartyBtn");
        // Each tenth of the slider doubles the price from 1000, capped at 512000. For example,
        // 0.0999 gives 1000, 0.4 gives 16 x 1000 = 16000, and 0.9 and 1.0 both give 512000.
        var tiers = new (float slider, string chips)[] { (0.0999f, "1000"), (0.1f, "2000"), (0.2999f, "4000"), (0.3f, "8000"),
            (0.4f, "16000"), (0.5f, "32000"), (0.6f, "64000"), (0.7f, "128000"), (0.8999f, "256000"), (0.9f, "512000"), (1f, "512000") };
        foreach (var tier in tiers)
        {
            host.Slide("TicketPrice", tier.slider);
            Assert.Equal(tier.chips, Text("CreatePartyDialog(Clone)/ChipsValue"));
            // 256000 is affordable, while 512000 shows the error and disables Proceed.
            bool affordable = int.Parse(tier.chips) <= 300000;
            Assert.Equal(affordable, host.Find("CreatePartyDialog(Clone)/ErrorMessage") == null);
            Assert.Equal(affordable, !host.Show("CreatePartyDialog(Clone)/Proceed").Contains("[disabled]"));
        }
    }

    [Fact]
    public void JoiningByIdAndPasswordEntersTheCreatorsRoom()
    {
        SignInGuest("Alice");
        SeedParty("simpleBob", "Bob");
        OpenPartyPanel("JoinPartyBtn", "EnterCodeBtn");
        JoinByCode("12345", "abcd");
        AssertJoinedBobsParty(Guest, "Alice");
        // Joining by code also stores the party id on the joiner's record.
        Assert.Equal("12345", BigDB.Get("PartyPlayer", Guest).GetString("Id"));
        host.Tap("TicketSelectionPanel(Clone)/Panel/Back");
        host.Wait(5);
        Assert.Null(host.Find("TicketSelectionPanel(Clone)"));
        // Unlike the friend and invitation joins, backing out here leaves the connection open.
        Assert.True(Connection.Last.Connected);
    }

    [Fact]
    public void JoiningByCodeSaysWhenFieldsAreEmptyNoPartyExistsOrThePairIsWrong()
    {
        SignInGuest();
        OpenPartyPanel("JoinPartyBtn", "EnterCodeBtn");
        // An empty form and a password of one space both get the invalid message.
        host.Tap("JoinPartiesDialog(Clone)/Dialog/Join");
        Assert.Equal("Invalid Id OR Password.", Info());
        JoinByCode("12345", " ");
        Assert.Equal("Invalid Id OR Password.", Info());

        JoinByCode("12345", "abcd");
        // A well-formed pair with no party record gives a separate message and closes the join
        // dialog.
        Assert.Equal("Party not created on this id.\nPlease create new party \nOR Join other party.", Info());
        Assert.Null(host.Find("JoinPartiesDialog(Clone)"));

        SeedParty("simpleCarl", "Carl", started: true);
        host.Tap("JoinPartyBtn");
        host.Wait(1);
        host.Tap("EnterCodeBtn");
        host.Wait(1);
        JoinByCode("12345", "abcd");
        // A started party, a wrong password and a wrong id all give the invalid message, and no
        // connection is ever opened.
        Assert.Equal("Invalid Id OR Password.", Info());
        SeedParty("simpleBob", "Bob");
        JoinByCode("12345", "abce");
        Assert.Equal("Invalid Id OR Password.", Info());
        JoinByCode("12346", "abcd");
        Assert.Equal("Invalid Id OR Password.", Info());
        Assert.Null(Connection.Last);
    }

    [Fact]
    public void OpenPartiesOfFacebookFriendsAreListedAndJoined()
    {
        SignInFacebook();
        // Only the first seed qualifies. The second is started, the third belongs to a non-friend
        // and the fourth is a joiner record, not a party.
        SeedParty("fb2002", "Bob Stone");
        SeedParty("fb3003", "Carl Ray", started: true, room: "1797000000Carl's Party");
        SeedParty("fb9009", "Stranger", room: "1797000000Stranger's Party");
        SeedParty("fb7007", "Friend's guest", owner: "PartyJoiner");
        OpenPartyPanel("JoinPartyBtn", "FriendsPartyBtn");

        // Rows are named by Facebook id, while the stored user ids carry an "fb" prefix.
        Assert.Equal(new[] { "2002" }, host.Find("JoinPartyDialog/Content").transform.Cast<UnityEngine.Transform>().Select(row => row.name));
        Assert.Equal("Bob Stone", Text("2002/Name"));
        Assert.Equal("Ticket Cost : 1000", Text("2002/TicketCost"));
        host.Tap("2002/Join");
        host.Wait(1);
        Assert.Null(host.Find("FriendsPartiesDialog(Clone)"));
        AssertJoinedBobsParty("fb1001", "Alice Lee");
        AssertBackLeavesBobsParty();
    }

    [Fact]
    public void InvitingFacebookFriendsSendsThemThePartyAndItsTicketCost()
    {
        SignInFacebook();
        CreateParty();
        host.Tap("ShareDialog/ShareWithFacebook");
        Assert.Equal("Bob Stone", Text("InviteDialog/Content/2002/Name"));
        Assert.Equal("Carl Ray", Text("InviteDialog/Content/3003/Name"));
        string[] toggles = { "2002/Toggle", "3003/Toggle", "4004/Toggle", "InviteDialog/SelectAll" };
        host.Tap("InviteDialog/SelectAll");
        Assert.All(toggles, t => Assert.True(On(t), t));
        host.Tap("3003/Toggle");
        // Untoggling one friend also turns SelectAll off.
        Assert.Equal(new[] { true, false, true, false }, toggles.Select(On));
        host.Tap("InviteDialog/Invite");
        host.Wait(1);

        // A single request goes to the two still-selected friends, carrying "invite" as data and
        // the room id plus ticket cost as message.
        FB.SentRequest sent = Assert.Single(FB.SentRequests);
        Assert.Equal(new[] { "2002", "4004" }, sent.To);
        Assert.Equal(("invite", Connection.Last.Room.Id + "\n Ticket Cost:1000"), (sent.Data, sent.Message));
        Assert.Single(bob.AppRequests);
        Assert.Empty(carl.AppRequests);
        Assert.Null(host.Find("InviteFriendsDialog(Clone)"));
        // Sending invites closes the invite dialog and moves on to ticket selection.
        Assert.NotNull(host.Find("TicketSelectionPanel(Clone)"));
    }

    [Fact]
    public void ReceivedInvitationsAreListedAndJoinedOrDeclined()
    {
        FB.User stranger = new FB.User { Id = "9009", Name = "Eve Far" };
        SignInFacebook(new FB.Request { Id = "r0", From = stranger, Message = "1797000000Eve's Party\n Ticket Cost:1000", Data = "invite" },
            new FB.Request { Id = "r1", From = bob, Message = BobsRoom + "\n Ticket Cost:1000", Data = "invite" },
            new FB.Request { Id = "r2", From = carl, Message = "1797000000Carl's Party\n Ticket Cost:2000", Data = "invite" });
        SeedParty("fb2002", "Bob Stone");
        // The counter shows all three invitations, including one from a non-friend.
        Assert.Equal("3", Text("FBInvitations/MessageCounter/Counter"));
        host.Tap("FBInvitations");
        Assert.Equal("Eve Far", Text("r0/Name"));
        Assert.Equal("Bob Stone", Text("r1/Name"));
        // The message is shown without the room id's digit prefix.
        Assert.Equal("Carl's Party\n Ticket Cost:2000", Text("r2/Message"));

        // Declining removes the row, lowers the counter and deletes the request.
        host.Tap("r2/Decline");
        host.Wait(1);
        Assert.Null(host.Find("r2"));
        Assert.Equal("2", Text("FBInvitations/MessageCounter/Counter"));
        Assert.Equal(new[] { "r0", "r1" }, FB.TestUser.AppRequests.Select(r => r.Id));

        // Joining from an invitation closes the dialog, deletes that request and joins the seeded
        // room.
        host.Tap("r1/Join");
        host.Wait(1);
        Assert.Null(host.Find("InvitationDialog(Clone)"));
        Assert.Equal(new[] { "r0" }, FB.TestUser.AppRequests.Select(r => r.Id));
        AssertJoinedBobsParty("fb1001", "Alice Lee");
        AssertBackLeavesBobsParty();
    }

    [Fact]
    public void PartyLobbyShowsTicketStatesStartsAndPlaysANewRoundAfterResults()
    {
        SignInGuest("Alice");
        // This seed is a joiner record, so the signed-in user creates the only party and the
        // seeded player shows up only through room messages.
        SeedParty("simpleBob", "Bob", owner: "PartyJoiner");
        CreateParty();
        string id = Text("ShareDialog/PlayerId"), password = Text("ShareDialog/Password");
        host.Tap("ShareDialog/Skip");
        host.Tap("Panel/Ticket2");
        host.Wait(2);
        // Buying two tickets in a party sends PartyTicket with the player id and count.
        Assert.Contains($"PartyTicket(\"{Guest}\", 2)", Sent());
        host.Room("JoiningParty", Guest, "Alice");
        host.Room("JoiningParty", "simpleBob", "Bob");
        host.Room("PartyTicket", Guest, 2);
        host.Wait(1);
        Assert.Equal("Party Name:Alice's Party", Text("PlayerPartyInfo(Clone)/Dialog/PartyName"));
        Assert.Equal($"Share - PlayerId : {id} / Password : {password}", Text("Dialog/PartyIdPassword"));
        Assert.Equal("Ready to Play With 2 Tickets", Text($"Content/{Guest}/Message"));
        Assert.Equal("Ticket Not Purchased", Text("Content/simpleBob/Message"));
        Assert.Equal("1 of 2 Player are ready to play", Text("Dialog/WaitingPlayer"));
        // Start stays hidden while any player has no ticket.
        Assert.Null(host.Find("PlayerPartyInfo(Clone)/Dialog/Start"));

        host.Room("PartyTicket", "simpleBob", 1);
        host.Wait(1);
        // Once every player has tickets, the lobby appears exactly once in the canvas dump.
        Assert.Single(host.Show("MainCanvas").Split('\n'), line => line.Contains("PlayerPartyInfo(Clone)"));
        Assert.Equal("Ready to Play With 1 Tickets", Text("Content/simpleBob/Message"));
        Assert.Equal("2 of 2 Player are ready to play", Text("Dialog/WaitingPlayer"));
        host.Tap("PlayerPartyInfo(Clone)/Dialog/Share");
        Assert.Equal($"ID : {id} Password : {password}", AndroidSocialGate.Shared.Last().Message);
        host.Tap("PlayerPartyInfo(Clone)/Dialog/Setting");
        Assert.NotNull(host.Find("SoundOptionDialog(Clone)"));
        host.Tap("PlayerPartyInfo(Clone)/Dialog/Pause");
        Assert.Contains("PauseGame(true)", Sent());

        host.Tap("PlayerPartyInfo(Clone)/Dialog/Start");
        // The first start sends StartParty(true, false), and the room's StartParty reply opens the
        // pre-start dialog.
        Assert.Contains("StartParty(true, false)", Sent());
        host.Room("StartParty", true);
        host.Wait(2);
        Assert.NotNull(host.Find("GamePreStartDialog(Clone)"));
        // restartGame brings up the result dialog within six seconds, offering a new party round.
        host.Room("restartGame");
        host.Wait(6);
        Assert.Equal("Start party again", Text("ResultDialog(Clone)/Dialog/NextroundStart"));

        host.Tap("Dialog/NextroundStart");
        host.Wait(2);
        host.Tap("PlayerPartyInfo(Clone)/Dialog/Start");
        // A start after a result sends StartParty(true, true) followed by
        // PlayerDisconnected(false) as the last messages.
        Assert.EndsWith("StartParty(true, true)\nPlayerDisconnected(false)", Sent());
    }

    [Fact]
    public void ACreatorAloneInTheLobbyWaitsForPlayersAndCannotStart()
    {
        SignInGuest("Alice");
        CreateParty();
        host.Tap("ShareDialog/Skip");
        host.Tap("Panel/Ticket1");
        host.Wait(2);
        host.Room("JoiningParty", Guest, "Alice");
        host.Room("PartyTicket", Guest, 1);
        host.Wait(1);
        Assert.Equal("Ready to Play With 1 Tickets", Text($"Content/{Guest}/Message"));
        // A creator alone sees the invited-friends list instead of a Start button.
        Assert.NotNull(host.Find("Dialog/InvitedFriends"));
        Assert.Null(host.Find("PlayerPartyInfo(Clone)/Dialog/Start"));
    }

    [Fact]
    public void BackFromThePartyShareDialogLeavesThePartyForGood()
    {
        SignInGuest("Alice");
        // The extra 1000 golden pays for the second party created in the loop.
        CoinsManager.AddGoldenChips(1000);
        SeedParty("simpleBob", "Bob");
        // Both the Back button and escape on the share dialog are checked; each must close it,
        // open no new connection and disconnect the party room.
        foreach (System.Action back in new System.Action[] { () => host.Tap("InviteFriendsDialog(Clone)/Back"), () => host.Key("escape") })
        {
            CreateParty();
            Connection party = Connection.Last;
            back();
            host.Wait(2);
            Assert.Null(host.Find("InviteFriendsDialog(Clone)"));
            Assert.Same(party, Connection.Last);
            Assert.False(party.Connected);
        }

        OpenPartyPanel("JoinPartyBtn", "EnterCodeBtn");
        JoinByCode("12345", "abcd");
        host.Tap("Panel/Ticket1");
        host.Wait(2);
        host.Room("JoiningParty", "simpleBob", "Bob");
        host.Room("JoiningParty", Guest, "Alice");
        host.Room("PartyTicket", "simpleBob", 1);
        host.Room("PartyTicket", Guest, 1);
        host.Wait(1);
        Assert.Equal("2 of 2 Player are ready to play", Text("Dialog/WaitingPlayer"));
        // All players being ready does not show Start to someone who joined by code rather than
        // created the party.
        Assert.Null(host.Find("PlayerPartyInfo(Clone)/Dialog/Start"));
    }
}
