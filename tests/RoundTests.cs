/*
 * Plays whole rounds on the host by delivering room messages the way a server would, then checks
 * the screen, the messages the client sent back and the backend records. Most tests use Lobby to
 * sign in a guest, buy tickets and announce the guest to the room, then Begin to start play, and
 * Call to feed drawn numbers one message at a time. Row reads the result dialog and Sent reads
 * outgoing traffic. A few tests skip the lobby and call game statics directly after starting the
 * host.
 */
using System.Collections.Generic;
using System.Linq;
using PlayerIOClient;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RoundTests : Play
{
    /// <summary>
    /// Scene paths are joined from these prefixes plus a player key, so each must end with a slash.
    /// </summary>
    const string Rows = "FriendsListPanel/Scroll View/Viewport/Content/";
    const string Pictures = "FriendPanel/Scroll View/Viewport/Content/";
    /// <summary>
    /// The "(Clone)" suffix comes from Unity naming an instantiated prefab, so the dialog is only
    /// found once it has been spawned.
    /// </summary>
    const string Result = "ResultDialog(Clone)/Dialog/";

    // Public room: signed in, tickets bought; the room's lobby messages are delivered before Begin.
    void Lobby(int tickets = 1)
    {
        // SignInGuest already starts the host, so Lobby must not be combined with another
        // host.Start.
        SignInGuest();
        host.Tap("PlayBtn");
        host.Tap("Ticket" + tickets);
        // Announcing the guest with the same ticket count it bought keeps the room's totals in
        // line with the tapped ticket button.
        host.Room("JoiningPlayer", Guest, tickets);
    }

    void Begin()
    {
        host.Room("GameStart");
        // Five seconds of game time let the start sequence build the boards and friend rows before
        // any assertion reads them.
        host.Wait(5);
    }

    void Call(params int[] numbers)
    {
        // Numbers arrive in the given order, one NumberGenerate message each, so thresholds such
        // as the sixth call are counted per message.
        foreach (int n in numbers) host.Room("NumberGenerate", n);
    }

    /// <summary>
    /// Renders each matching outgoing message as a string such as EarlyFive(true, "Rohan", 0, 0,
    /// "Rohan"), so a whole call can be compared in one assertion.
    /// </summary>
    IEnumerable<string> Sent(string type) => host.Sent().Where(m => m.Type == type).Select(m => m.ToString());

    // A result row by rank: "name coins".
    string Row(int rank)
    {
        // Rank is 1-based, and the children of the chips panel are read in order, so rank 1 is the
        // first child.
        Transform row = host.Find(Result + "ChipsPanel/Content").transform.GetChild(rank - 1);
        return Label(row, "PlayerName") + " " + Label(row, "Coins");
    }

    static string Label(Transform t, string child) => t.Find(child).GetComponent<TextMeshProUGUI>().text;

    [Fact]
    public void ComputerOpponentsHaveRowsClaimAtThresholdsAndEarnCoins()
    {
        // The guest's single ticket plus the opponent's three give the "4 Ticket" total checked
        // below.
        Lobby();
        host.Room("DummyPlayer", 2, 3);
        Begin();
        Assert.Equal("Rohan", Text(Rows + "Rohan/Name"));
        Assert.Equal("Ticket:3", Text(Rows + "Rohan/Tickets"));
        Assert.Equal("Rohan", Text(Pictures + "Rohan/Name"));
        Assert.Equal("4\nTicket", Text("TotalClaim/TotalTicket"));

        // Five numbers are not enough for the opponent; the sixth call triggers its EarlyFive and
        // the tenth its TopLine.
        Call(1, 2, 3, 4, 5);
        Assert.Empty(Sent("EarlyFive"));
        Call(6);
        Assert.Equal(new[] { "EarlyFive(true, \"Rohan\", 0, 0, \"Rohan\")" }, Sent("EarlyFive"));
        Call(7, 8, 9);
        Assert.Empty(Sent("TopLine"));
        Call(10);
        Assert.Equal(new[] { "TopLine(true, \"Rohan\", 0, 0, \"Rohan\")" }, Sent("TopLine"));

        // The claim is confirmed back through the room, which shows the splash, and a FullHouse
        // then ends the round so the result dialog appears.
        host.Room("EarlyFive", true, "Rohan", 0, false, 0, "Rohan");
        host.Wait(3.5f);
        Assert.Equal("Early Five", Text("ClaimSplashPanel(Clone)/Panel/Claim"));
        Assert.Equal("Rohan", Text("ClaimSplashPanel(Clone)/Panel/PlayerName"));
        host.Room("FullHouse", true, "simplebob", 0, false, 1200, "Bob");
        host.Wait(7);
        // Early five for 4 tickets of 1000: 10% of the pot less 20% commission.
        Assert.Equal("Rohan 320", Row(1));
    }

    [Fact]
    public void ResultRanksPlayersByCoinsWithOwnClaimsThenGoesHomeForANextRound()
    {
        Lobby();
        host.Room("AllJoiningPlayer", Guest, "Alice");
        host.Room("AllJoiningPlayer", "simplebob", "Bob");
        host.Room("AllJoiningPlayer", "simplecat", "Cat");
        Begin();
        host.Room("EarlyFive", true, Guest, 0, false, 320, "Alice");
        host.Room("FullHouse", true, "simplebob", 0, false, 1200, "Bob");
        host.Wait(7);

        // Rows are ordered by coins: 1200, then 320, then 0.
        Assert.Equal("Bob 1200", Row(1));
        Assert.Equal("Alice 320", Row(2));
        Assert.Equal("Cat 0", Row(3));
        // Only the signed-in player's row has its CurrentPlayer marker enabled.
        Assert.True(host.Find(Result + "ChipsPanel/Content/" + Guest + "/CurrentPlayer").GetComponent<Image>().enabled);
        Assert.Equal("1", Text(Result + "PlayerClaimCount"));
        Assert.Equal("320", Text(Result + "PlayerChipsCount"));
        host.Tap(Result + "Details");
        Assert.Equal("320", Text(Result + "ClaimsPanel/EarlyFive"));
        Assert.Equal("0", Text(Result + "ClaimsPanel/FullHouse"));
        // The guest's 10000 start less a 1000 ticket is 9000, plus the 320 prize gives 9320, and
        // the room connection has been closed by the time the result shows.
        Assert.Equal(9320, Chips().GetInt("PlayerSilverChips"));
        Assert.False(Connection.Last.Connected);

        // NextRound returns to the menu, whose balance reads the saved 9320, and another round can
        // be started from there.
        host.Tap(Result + "NextRound");
        host.Wait(3);
        Assert.Equal("9320", Text("SilverChips"));
        host.Tap("PlayBtn");
        Assert.NotNull(host.Find("TicketSelectionPanel(Clone)/Panel/Ticket1"));
    }

    [Fact]
    public void GamePanelsShowAndHide()
    {
        Lobby(4);
        host.Room("DummyPlayer", 0, 2);
        host.Room("TotalTicket", 4);
        Begin();
        host.Wait(1);
        // The expected counts come from the four bought tickets and the DummyPlayer and
        // TotalTicket messages delivered before Begin.
        Assert.Equal("6\nClaim", Text("TotalClaim/Claim"));
        Assert.Equal("2\nPlayer", Text("TotalClaim/PlayerCount"));
        Assert.Equal("6\nTicket", Text("TotalClaim/TotalTicket"));

        Transform board = host.Find("NumberBoard").transform;
        host.Tap("ShowBoardBtn");
        host.Wait(1);
        // Showing and hiding the board slides it between two fixed x positions, and hiding also
        // removes the hide button.
        Assert.Equal(590f, board.localPosition.x);
        host.Tap("HideBoardBtn");
        host.Wait(1);
        Assert.Equal(720f, board.localPosition.x);
        Assert.Null(host.Find("HideBoardBtn"));

        host.Tap("FriendsBtn");
        Assert.True(host.Find("FriendsListPanel").GetComponent<Animation>().isPlaying);
        host.Tap("FriendsListPanel/CloseBtn");
        Assert.Null(host.Find("FriendsListPanel/CloseBtn"));

        Assert.NotNull(host.Find("ScrollUp"));
        host.Tap("TicketBoard2/NumbersPanel/Ticket");
        host.Wait(0.5f);
        Assert.NotNull(host.Find("TicketBoard2/ClaimPanel/EarlyFive"));
        // Opening ticket 2's claim panel also moves the scrollbar to 0.67.
        Assert.Equal(0.67f, host.Find("Scrollbar Vertical").GetComponent<Scrollbar>().value);
        host.Tap("ScrollUp");
        Assert.Null(host.Find("ScrollUp"));
        Assert.NotNull(host.Find("ScrollDown"));
        host.Tap("TicketBoard2/NumbersPanel/Ticket");
        Assert.Null(host.Find("TicketBoard2/ClaimPanel"));

        Call(7);
        // A drawn ball drains its fill over time: about half after 3 seconds, empty after 7, when
        // its NumberBall component turns off.
        Image ball = host.Find("NumberPos1/NumberBall7").GetComponent<Image>();
        host.Wait(3);
        Assert.InRange(ball.fillAmount, 0.4f, 0.6f);
        host.Wait(4);
        Assert.True(ball.fillAmount <= 0.01f && !ball.GetComponent<NumberBall>().enabled);

        host.Tap("SettingBtn");
        host.Tap("SettingPanel/SoundOff");
        // SoundOff is a toggle that sets both the sound and the voice source together, to 0 and
        // then back to 1.
        Assert.Equal((0f, 0f), (SoundManager._Instance.soundAudioSource.volume, SoundManager._Instance.voiceAudioSource.volume));
        host.Tap("SettingPanel/SoundOff");
        Assert.Equal((1f, 1f), (SoundManager._Instance.soundAudioSource.volume, SoundManager._Instance.voiceAudioSource.volume));
        host.Tap("SettingPanel/QuitBtn");
        Assert.Equal("Do you want to quit the game?", Text("QuitGame(Clone)/Dialog/Message"));
        host.Tap("QuitGame(Clone)/Dialog/Back");
        Assert.Null(host.Find("QuitGame(Clone)"));
        host.Tap("SettingBtn");
        Assert.Null(host.Find("SettingPanel"));
        // The escape key opens the same quit dialog as the settings panel's quit button.
        host.Key("escape");
        Assert.NotNull(host.Find("QuitGame(Clone)"));
    }

    [Fact]
    public void PauseSavesSelectedNumbersAndQuitSavesChipsAndLeaves()
    {
        Lobby();
        Begin();
        // Some ticket cells are blank, so the first cell with a printed number is picked and that
        // number is drawn before the cell is tapped.
        GameObject cell = host.Find("TicketBoard1/NumbersPanel").GetComponentsInChildren<NumberSelection>()
            .First(c => c.transform.Find("Number").GetComponent<TextMeshProUGUI>().text != "").gameObject;
        int number = int.Parse(cell.transform.Find("Number").GetComponent<TextMeshProUGUI>().text);
        Call(number);
        host.Tap("TicketBoard1/NumbersPanel/" + cell.transform.parent.name + "/" + cell.name);

        host.Pause(true);
        // Pausing writes the selected numbers as a comma-terminated list, here the one tapped
        // number followed by a comma.
        Assert.Equal(number + ",", PlayerPrefs.GetString("SelectedNumber"));
        host.Quit();
        Assert.Contains("LeftUsingHomeButton(\"" + Guest + "\")", Sent("LeftUsingHomeButton"));
        Assert.Contains("PlayerDisconnected(true)", Sent("PlayerDisconnected"));
        // Quitting sends both leave messages and keeps the balance at 9000, the 10000 start less
        // the one ticket.
        Assert.Equal(9000, Chips().GetInt("PlayerSilverChips"));
    }

    [Fact]
    public void RoomMessagesChangePlayersCountersAndBoard()
    {
        Lobby();
        host.Room("JoiningPlayer", "simplebob", 2);
        host.Room("DummyPlayer", 2, 3);
        Begin();
        Assert.Equal("3\nPlayer", Text("TotalClaim/PlayerCount"));

        host.Room("PlayerLeft", "simplebob");
        host.Room("PlayerLeft", "Rohan");
        // TotalClaim and TotalTicket carry signed changes, so -2 brings the claim counter to 0.
        host.Room("TotalClaim", -2);
        host.Room("TotalTicket", 5);
        host.Wait(1);
        Assert.Null(host.Find(Rows + "simplebob"));
        Assert.Null(host.Find(Pictures + "Rohan"));
        Assert.Equal("0\nClaim", Text("TotalClaim/Claim"));
        Assert.Equal("8\nTicket", Text("TotalClaim/TotalTicket"));

        host.Room("EarlyFive", true, "simplebob", 0, false, 300, "Bob");
        // A claim message alone leaves EarlyFiveClaimCount unchanged; the next TotalClaim message
        // updates it.
        Assert.Equal(0, CreatePartyOption.EarlyFiveClaimCount);
        host.Room("TotalClaim", 6);
        Assert.Equal(1, CreatePartyOption.EarlyFiveClaimCount);

        host.Room("PreNumbers", "4,9,33");
        host.Wait(1);
        Assert.Equal(new List<int> { 4, 9, 33 }, GameManager._Instance.randomBallNumber);
        // After PreNumbers the last number, 33, is coloured black and the earlier 9 yellow.
        Assert.Equal(Color.black, host.Find("NumberBoard/33").GetComponent<TextMeshProUGUI>().color);
        Assert.Equal(Color.yellow, host.Find("NumberBoard/9").GetComponent<TextMeshProUGUI>().color);

        Connection room = Connection.Last;
        host.Room("restartGame");
        Assert.False(room.Connected);
        host.Wait(4);
        // restartGame closes the room without opening a new connection; the result dialog appears
        // between 4 and 6 seconds later.
        Assert.Same(room, Connection.Last);
        Assert.Null(host.Find("ResultDialog(Clone)"));
        host.Wait(2);
        Assert.NotNull(host.Find("ResultDialog(Clone)"));
    }

    [Fact]
    public void ComputerOpponentsSkipTakenClaimsAndWaitFor85NumbersForFullHouse()
    {
        Lobby();
        host.Room("DummyPlayer", 2, 3);
        Begin();
        // With EarlyFive already taken by another player the opponent skips it, and FullHouse
        // needs the 85th number.
        host.Room("EarlyFive", true, "simplebob", 0, false, 300, "Bob");
        Call(Enumerable.Range(1, 84).ToArray());
        Assert.Empty(Sent("EarlyFive"));
        Assert.Empty(Sent("FullHouse"));
        Call(85);
        Assert.Equal(new[] { "FullHouse(true, \"Rohan\", 0, 0, \"Rohan\")" }, Sent("FullHouse"));
    }

    [Fact]
    public void NoComputerOpponentsWhenTenPlayersAreOnline()
    {
        Lobby();
        // Ten players reported online before DummyPlayer means no opponent is added and the guest
        // is counted alone.
        host.Room("CurrentPlayer", 10);
        host.Room("DummyPlayer", 2, 3);
        Begin();
        Assert.Null(host.Find(Rows + "Rohan"));
        Assert.Equal("1\nPlayer", Text("TotalClaim/PlayerCount"));
    }

    [Theory]
    [InlineData("EarlyFive", 1000, 5, 400)]
    [InlineData("FourCorner", 1000, 5, 480)]
    [InlineData("MiddleLine", 1000, 5, 640)]
    [InlineData("FullHouse", 1000, 5, 1200)]
    [InlineData("Bingo", 1000, 5, 0)]
    public void PrizeIsTheClaimsShareOfThePotLessCommission(string claim, int cost, int tickets, int prize)
    {
        // Only the host is started; the prize is computed directly, and it must not change for a
        // private party.
        host.Start();
        Assert.Equal(prize, CoinsManager.GetClaimAmount(cost, tickets, claim));
        CreatePartyOption._Instance.isPrivateParty = true;
        Assert.Equal(prize, CoinsManager.GetClaimAmount(cost, tickets, claim));
    }

    [Fact]
    public void OldTicketDataIsSavedAndRestoredAtStartAndCleared()
    {
        host.Start();
        // Ticket data is saved for ticket 2 only, together with a pattern list, selected numbers
        // and an event name.
        GiveOldTicketData.DictionaryToString(new Dictionary<string, string> { { "C1R1", "5" }, { "C2R3", "17" } }, 2);
        GiveOldTicketData.TicketsPattern.Append("3,7,");
        GiveOldTicketData.SetTicketPattern("3,7,");
        GiveOldTicketData.SetSelectedNo("5,17,");
        GiveOldTicketData.SetEventName("Diwali");

        // Adding a fresh GiveOldTicketData component loads the saved data back into its statics,
        // as it would after a restart; the pattern list "3,7," gives ticket 2 the value 7.
        new GameObject("Restarted").AddComponent<GiveOldTicketData>();
        Assert.Equal("17", GiveOldTicketData.ticket_2["C2R3"]);
        Assert.Empty(GiveOldTicketData.ticket_1);
        Assert.Equal(7, GiveOldTicketData.Ticket2Pattern);
        Assert.Equal(new List<int> { 5, 17 }, GiveOldTicketData.selectedNumberList);
        Assert.Equal("Diwali", GiveOldTicketData.EventName);

        // After clearing, a new component finds nothing to load, so both collections are empty and
        // the pattern is 0.
        GiveOldTicketData.ClearOldTicketsDictionary();
        new GameObject("RestartedAgain").AddComponent<GiveOldTicketData>();
        Assert.Empty(GiveOldTicketData.ticket_2);
        Assert.Empty(GiveOldTicketData.selectedNumberList);
        Assert.Equal(0, GiveOldTicketData.Ticket1Pattern);
    }
}
