/*
 * Runs the in-game flow through the test host: guest sign-in, ticket purchase, room messages and
 * reading the ticket boards back from their UI cells. The helpers build on each other. BuyTickets
 * signs in and taps a ticket count, StartGame then delivers GameStart and waits for dealing, and
 * Grid turns a board's cell labels into a 3x9 number grid. The tests check prices per balance
 * level, dealt layouts, marking of called numbers, the claim messages sent to the room and the
 * silver balance that Silver reads from storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HedgehogTeam.EasyTouch;
using PlayerIOClient;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameTests : Play
{

    /// <summary>
    /// Signs in as a guest and taps the play button, then the button named "Ticket" plus count, so
    /// count must match an existing ticket button (1 to 4 here).
    /// </summary>
    void BuyTickets(int count, string openRoom = null)
    {
        SignInGuest();
        // The open room has to exist before the ticket tap, because that tap is what connects;
        // BuyingJoinsAnOpenRoom relies on this order.
        if (openRoom != null) Multiplayer.AddRoom(openRoom, "Normal");
        host.Tap("PlayBtn");
        host.Tap("Ticket" + count);
    }

    /// <summary>
    /// Waiting 4 seconds of host time after GameStart lets the boards be dealt before any test
    /// reads them.
    /// </summary>
    void StartGame(int tickets)
    {
        BuyTickets(tickets);
        host.Room("GameStart");
        host.Wait(4);
    }

    static TextMeshProUGUI Label(GameObject cell) => cell.transform.Find("Number").GetComponent<TextMeshProUGUI>();

    /// <summary>
    /// Returns null once a board is gone, which ClaimsAreSentPlayedCreditedAndFullHouseEndsTheGame
    /// uses to detect a deleted ticket.
    /// </summary>
    GameObject Board(int n) => host.Find("Content/TicketBoard" + n);

    // The ticket's numbers by row and column (0 for a blank cell).
    int[,] Grid(int board)
    {
        int[,] grid = new int[3, 9];
        // Each ColumnN object holds its three row cells as children in order, so child r is row r
        // of column c.
        for (int c = 0; c < 9; c++)
            for (int r = 0; r < 3; r++)
            {
                string text = Label(Board(board).transform.Find("NumbersPanel/Column" + (c + 1)).GetChild(r).gameObject).text;
                // A blank label becomes 0; any other non-numeric text would make int.Parse throw.
                grid[r, c] = text == "" ? 0 : int.Parse(text);
            }
        return grid;
    }

    /// <summary>
    /// The path is always rooted at TicketBoard1, so taps through it reach first-board cells only.
    /// </summary>
    string CellPath(GameObject cell) => "TicketBoard1/NumbersPanel/" + cell.transform.parent.name + "/" + cell.name;

    int Number(GameObject cell) => int.Parse(Label(cell).text);

    /// <summary>
    /// A cell counts as marked when its SelectionImg image is enabled, not by any stored list.
    /// </summary>
    bool Marked(GameObject cell) => cell.transform.Find("SelectionImg").GetComponent<Image>().enabled;

    static int Silver() => Chips().GetInt("PlayerSilverChips");

    [Fact]
    public void BuyingTicketsCreatesARoomAndShowsItsTimer()
    {
        SignInGuest();
        // Golden 1000 and silver 2000 put the player at level 1, where a ticket costs 1000. Two
        // tickets cost exactly the balance and show a price, three show "Add money", and four get
        // the disabled sprite.
        CoinsManager.setChips(1000, 2000);
        host.Tap("PlayBtn");
        Assert.Equal("Playing at level 1 table", Text("TicketSelectionPanel(Clone)/Panel/PlayingLevel"));
        Assert.Equal("2000", Text("Ticket2/TicketPrice"));
        Assert.Null(host.Find("Ticket2/AddMoneyText"));
        Assert.Equal("Add money", Text("Ticket3/AddMoneyText"));
        Assert.Equal("TicketDisabled", host.Find("Ticket4").GetComponent<Image>().sprite.name);
        host.Tap("Ticket3");
        // An unaffordable ticket opens no connection at all.
        Assert.Null(Connection.Last);

        host.Tap("Ticket2");
        host.Wait(1);
        Assert.Null(host.Find("TicketSelectionPanel(Clone)"));
        Assert.StartsWith("Zensavik", Connection.Last.Room.Id);
        // The first message on the new room carries device id, ticket count and player name.
        Assert.Equal("JoiningPlayer(\"simpledevice-1\", 2, \"Alice\")", host.Sent()[0].ToString());
        host.Room("Timer", 20);
        Assert.Equal("20", Text("LoadingPanel(Clone)/Panel/Timer/Text"));
    }

    [Fact]
    public void BuyingJoinsAnOpenRoom()
    {
        BuyTickets(1, "Zensavik7");
        host.Wait(1);
        Assert.Equal("Zensavik7", Connection.Last.Room.Id);
        Assert.NotNull(host.Find("LoadingPanel(Clone)"));
    }

    [Fact]
    public void TicketPricesFollowTheBalanceLevelAtItsBounds()
    {
        SignInGuest();
        // Each case is (silver balance, level, price per ticket), taken on both sides of every
        // bound. For example, 10000 is still level 1, while 10001 is level 2 at 3000 a ticket.
        var cases = new[] { (0, 1, 1000), (10000, 1, 1000), (10001, 2, 3000), (30000, 2, 3000), (30001, 3, 5000),
            (60000, 3, 5000), (60001, 4, 10000), (100000, 4, 10000), (100001, 5, 20000) };
        foreach (var (balance, level, price) in cases)
        {
            CoinsManager.setChips(1000, balance);
            host.Tap("PlayBtn");
            Assert.Equal("Playing at level " + level + " table", Text("TicketSelectionPanel(Clone)/Panel/PlayingLevel"));
            for (int t = 1; t <= 4; t++)
                Assert.Equal((price * t).ToString(), Text("Ticket" + t + "/TicketPrice"));
            // "Add money" shows on Ticket4 exactly when four tickets cost more than the balance.
            // For example, balance 0 against 4 x 1000 shows it, while 10000 against 4000 does not.
            Assert.Equal(balance < price * 4, host.Find("Ticket4/AddMoneyText") != null);
            // Backing out and waiting closes the panel, so the next case's play tap opens a fresh
            // one.
            host.Tap("TicketSelectionPanel(Clone)/Panel/Back");
            host.Wait(1);
        }
    }

    [Fact]
    public void GameStartDealsChargedTicketsAndShowsCalledNumbers()
    {
        StartGame(2);
        Assert.NotNull(host.Find("GamePreStartDialog(Clone)"));
        for (int b = 1; b <= 2; b++)
            Assert.Equal(15, Grid(b).Cast<int>().Count(n => n > 0));
        // Sign-in leaves 10000 silver, which is level 1, so two tickets at 1000 each leave 8000.
        Assert.Equal(8000, Silver());

        // The called number is taken from board 1 itself, so it is sure to be on a ticket.
        int called = Grid(1).Cast<int>().First(n => n > 0);
        host.Room("NumberGenerate", called);
        host.Wait(1);
        // One call moves the ball into the first position, closes the pre-start dialog, blackens
        // the number on the board, moves the highlight onto it and plays the voice clip named
        // after it.
        Assert.Equal(called.ToString(), Text("NumberPos1/NumberBall" + called + "/Number"));
        Assert.Null(host.Find("GamePreStartDialog(Clone)"));
        Assert.True(host.Find("NumberBoard/" + called).GetComponent<TextMeshProUGUI>().color == Color.black);
        Assert.Equal(host.Find("NumberBoard/" + called).transform.position, host.Find("NumberBoard/SelectedImage").transform.position);
        Assert.Equal(called.ToString(), SoundManager._Instance.voiceAudioSource.lastClipPlayed.name);
    }

    [Fact]
    public void FourTicketsTakeUndrawnPatternsColumnRangesAndNoRepeats()
    {
        BuyTickets(4);
        // Marking patterns 1 to 6 as drawn forces the four tickets onto patterns 7 to 10.
        TicketNumberGenerator.pattrn.AddRange(Enumerable.Range(1, 6));
        host.Room("GameStart");
        host.Wait(4);
        List<int> all = new List<int>();
        List<string> layouts = new List<string>();
        for (int b = 1; b <= 4; b++)
        {
            int[,] grid = Grid(b);
            for (int r = 0; r < 3; r++)
                Assert.Equal(5, Enumerable.Range(0, 9).Count(c => grid[r, c] > 0));
            for (int c = 0; c < 9; c++)
            {
                int[] column = Enumerable.Range(0, 3).Select(r => grid[r, c]).Where(n => n > 0).ToArray();
                Assert.Equal(column.OrderBy(n => n), column);
                // Column 0 holds 1 to 9, column c holds c*10 to c*10+9 and the last column 80 to
                // 90. For example, c = 3 allows 30 to 39.
                Assert.All(column, n => Assert.InRange(n, c == 0 ? 1 : c * 10, c == 8 ? 90 : c * 10 + 9));
            }
            all.AddRange(grid.Cast<int>().Where(n => n > 0));
            // Each ticket is rendered as three rows of '*' for a number and '-' for a blank,
            // joined by newlines, to match the pattern text files.
            layouts.Add(string.Join("\n", Enumerable.Range(0, 3).Select(r => string.Concat(Enumerable.Range(0, 9).Select(c => grid[r, c] > 0 ? '*' : '-')))));
        }
        // Four tickets of 15 numbers give 60 distinct values only if no number repeats across
        // tickets.
        Assert.Equal(60, all.Distinct().Count());
        // Carriage returns are stripped and the text trimmed so the files compare with the built
        // layouts, and both lists are sorted so pattern assignment order does not matter.
        IEnumerable<string> undrawn = Enumerable.Range(7, 4).Select(p => Resources.Load<TextAsset>("Patterns/Pattern" + p).text.Replace("\r", "").Trim());
        Assert.Equal(undrawn.OrderBy(l => l), layouts.OrderBy(l => l));
    }

    [Fact]
    public void OnlyTappedCalledNumbersCountAndADragIsNoTap()
    {
        StartGame(1);
        TicketNumberGenerator ticket = Board(1).GetComponent<TicketNumberGenerator>();
        CardNumberSelected card = Board(1).GetComponent<CardNumberSelected>();
        GameObject first = ticket.TopNumber[0];
        // Only the first top-row number is called; the rest of the row stays uncalled.
        host.Room("NumberGenerate", Number(first));

        // A touch with a drag between start and release must not count as a tap, so the cell stays
        // unmarked.
        EasyTouch.RaiseTouchStart(first);
        EasyTouch.RaiseDrag(first);
        EasyTouch.RaiseTouchUp(first);
        host.Wait(0.5f);
        Assert.False(Marked(first));

        // Every tapped cell shows as marked, but only the called number enters BallSelected.
        foreach (GameObject cell in ticket.TopNumber) host.Tap(CellPath(cell));
        Assert.All(ticket.TopNumber, cell => Assert.True(Marked(cell)));
        Assert.Equal(new[] { Number(first) }, card.BallSelected);
        // After two more taps on the called cell the counter is back at 1.
        host.Tap(CellPath(first));
        host.Tap(CellPath(first));
        Assert.Equal(1, card.counts);

        // The ticket tap opens the claim panel; a top-line claim with one called number shows the
        // invalid message and sends nothing.
        host.Tap("TicketBoard1/NumbersPanel/Ticket");
        host.Tap("TicketBoard1/ClaimPanel/TopLine");
        Assert.Equal("TopLine invalid.", Text("TicketBoard1/DeletePanel/Message"));
        Assert.DoesNotContain(host.Sent(), m => m.Type == "TopLine");
    }

    [Fact]
    public void ClaimsAreSentPlayedCreditedAndFullHouseEndsTheGame()
    {
        StartGame(2);
        // Registers the signed-in guest in the room under the name used in the claim message.
        host.Room("AllJoiningPlayer", Guest, "Alice");
        List<GameObject> top = Board(1).GetComponent<TicketNumberGenerator>().TopNumber;
        // Calling then tapping each top-row number in turn completes the top line of board 1.
        foreach (GameObject cell in top)
        {
            host.Room("NumberGenerate", Number(cell));
            host.Tap(CellPath(cell));
        }
        host.Tap("TicketBoard1/NumbersPanel/Ticket");
        int coins = int.Parse(Text("TicketBoard1/ClaimPanel/TopLine/ClaimAmount"));
        Assert.True(coins > 0);
        host.Tap("TicketBoard1/ClaimPanel/TopLine");
        // The claim is sent as TopLine(valid flag, player id, 0, displayed amount, name).
        Assert.Equal("TopLine(true, \"" + Guest + "\", 0, " + coins + ", \"Alice\")", host.Sent().Last().ToString());

        // Only the room's echo of the claim adds it to the claim list. After a second the amount
        // is added to the 8000 left after buying, the counter shows 0 and the button is disabled.
        host.Room("TopLine", true, Guest, 0, false, coins, "Alice");
        Assert.NotNull(host.Find("ClaimList/TopLine"));
        host.Wait(1);
        Assert.Equal(8000 + coins, Silver());
        Assert.Equal("0", Text("TicketBoard1/ClaimCounters/TopLine/Text"));
        Assert.False(host.Find("TicketBoard1/ClaimPanel/TopLine").GetComponent<Button>().enabled);

        host.Tap("TicketBoard2/NumbersPanel/Ticket");
        // Claiming the bottom line first and then the middle line on board 2 gives the middle-line
        // invalid message.
        host.Tap("TicketBoard2/ClaimPanel/BottomLine");
        host.Tap("TicketBoard2/NumbersPanel/Ticket");
        host.Tap("TicketBoard2/ClaimPanel/MiddleLine");
        Assert.Equal("MiddleLine invalid.", Text("TicketBoard2/DeletePanel/Message"));
        // PlayerDisconnected messages are counted first, so the check after deletion is relative
        // to earlier sends.
        int left = host.Sent().Count(m => m.Type == "PlayerDisconnected");
        host.Tap("TicketBoard2/DeletePanel/Delete");
        host.Wait(0.5f);
        Assert.Null(Board(2));
        Assert.Equal(left + 1, host.Sent().Count(m => m.Type == "PlayerDisconnected"));

        // Another player's FullHouse is listed at once, but the result dialog only appears after a
        // delay of more than zero and at most 7 seconds.
        host.Room("FullHouse", true, "simpleBob", 0, false, 900, "Bob");
        Assert.NotNull(host.Find("ClaimList/FullHouse"));
        Assert.Null(host.Find("ResultDialog(Clone)"));
        host.Wait(7);
        Assert.NotNull(host.Find("ResultDialog(Clone)"));
    }

    [Fact]
    public async System.Threading.Tasks.Task EachClaimIsValidOnlyWhenItsNumbersAreAllSelected()
    {
        StartGame(2);
        TicketNumberGenerator ticket = Board(2).GetComponent<TicketNumberGenerator>();
        CardNumberSelected card = Board(2).GetComponent<CardNumberSelected>();
        // Each row gives the claim name used in the message text, the message type sent, the cells
        // that must be selected, the claim call and its button. FourCorners sends "FourCorner",
        // and EarlyFive has no cell list, so its selection is empty.
        var claims = new (string name, string sent, List<GameObject> cells, Func<GameObject, System.Threading.Tasks.Task> claim, GameObject button)[]
        {
            ("TopLine", "TopLine", ticket.TopNumber, b => card.TopLineClaimAsync(5, null, b), card.TopLineBtn),
            ("MiddleLine", "MiddleLine", ticket.MiddleLine, b => card.MiddleLineClaimAsync(5, null, b), card.MiddleLineBtn),
            ("BottomLine", "BottomLine", ticket.BottomLine, b => card.BottomLineClaimAsync(5, null, b), card.BottomLineBtn),
            ("FourCorners", "FourCorner", ticket.FourCorner, b => card.FourCornerClaimAsync(5, null, b), card.FourCornersBtn),
            ("FullHouse", "FullHouse", ticket.Boardobj, b => card.FullHouseClaimAsync(15, null, b), card.FullHouseBtn),
            ("EarlyFive", "EarlyFive", null, b => card.EarlyFiveClaimAsync(5, null, b), card.EarlyFiveBtn),
        };
        Assert.Equal(4, ticket.FourCorner.Distinct().Count());
        foreach (var (name, sent, cells, claim, button) in claims)
        {
            // Every claim runs twice, first one cell short (missing = 1) and then complete
            // (missing = 0).
            for (int missing = 1; missing >= 0; missing--)
            {
                card.DeleteBoardText.text = "";
                card.counts = 5 - missing;
                // For example, TopLine with missing = 1 sets counts to 4 and selects the top row
                // minus its first cell. That must show "TopLine invalid." and send nothing, while
                // missing = 0 sends exactly one TopLine message.
                card.BallSelected = cells == null ? new List<int>() : cells.Skip(missing).Select(Number).ToList();
                // The send count is taken before the call, so only this claim's messages are
                // counted.
                int before = host.Sent().Count;
                await claim(button);
                host.Wait(0.2f);
                Assert.Equal(missing == 1 ? name + " invalid." : "", card.DeleteBoardText.text);
                Assert.Equal(missing == 1 ? 0 : 1, host.Sent().Skip(before).Count(m => m.Type == sent));
            }
        }
    }
}
