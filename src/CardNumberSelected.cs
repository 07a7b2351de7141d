/*
 * Drives the claim panel of one ticket board in a number-calling game. After start-up it fills in
 * prize texts, claim amounts and remaining-claim counters from static values held by
 * CreatePartyOption and Serversidecoding. While Serversidecoding.UpdateClaimStatus is set, it
 * greys out each claim button once the server marks that claim and none remain. Each claim button
 * calls a dummy*Claim handler, which reads the selected UI object and passes it to the matching
 * *ClaimAsync method. Those methods count this board's cells that match numbers in BallSelected,
 * then decrement the shared claim count and send the claim through Serversidecoding, or route a
 * failed check to ClaimNotCompleted. A failed claim shows the delete panel, whose button removes
 * this board via DeleteClaim and renumbers the remaining sibling boards with checkNumberOfBoard.
 */
using PlayerIOClient;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CardNumberSelected : MonoBehaviour
{

    /// <summary>
    /// Set in Start. With several boards in a scene each Start overwrites it, so it refers to
    /// whichever board started last.
    /// </summary>
    public static CardNumberSelected _Instance;
    public GameObject DeleteBoardPanel;
    public Button DeleteBtn;
    public TextMeshProUGUI DeleteBoardText;

    public TextMeshProUGUI EarlyFiveAmount;
    public TextMeshProUGUI FourCornersAmount;
    public TextMeshProUGUI TopLineAmount;
    public TextMeshProUGUI MiddleLineAmount;
    public TextMeshProUGUI BottomLineAmount;
    public TextMeshProUGUI FullHouseAmount;

    public GameObject EarlyFiveCounter;
    public GameObject FourCornersCounter;
    public GameObject TopLineCounter;
    public GameObject MiddleLineCounter;
    public GameObject BottomLineCounter;
    public GameObject FullHouseCounter;


    public GameObject EarlyFiveBtn;
    public GameObject FourCornersBtn;
    public GameObject TopLineBtn;
    public GameObject MiddleLineBtn;
    public GameObject BottomLineBtn;
    public GameObject FullHouseBtn;

    public GameObject EarlyFivePrize;
    public GameObject TopLinePrize;
    public GameObject MiddleLinePrize;
    public GameObject BottomLinePrize;
    public GameObject FourCornersPrize;
    public GameObject FullHousePrize;


    public GameObject EarlyFiveLoading;
    public GameObject TopLineLoading;
    public GameObject MiddleLineLoading;
    public GameObject BottomLineLoading;
    public GameObject FourCornersLoading;
    public GameObject FullHouseLoading;

    /// <summary>
    /// Static, so it is shared by every board. Start seeds it with the player's total ticket count,
    /// and DeleteClaim replaces it with the number of boards still active.
    /// </summary>
    public static int boardCount;
    /// <summary>
    /// Called numbers. The claim checks compare each entry's ToString() with a ticket cell's text,
    /// so a number listed twice is counted twice.
    /// </summary>
    public List<int> BallSelected = new List<int>();
    /// <summary>
    /// Holds this board's cell lists (TopNumber, MiddleLine, BottomLine, FourCorner, Boardobj),
    /// whose cell GameObjects are matched by the text they show.
    /// </summary>
    TicketNumberGenerator ticketNumberGen;
    /// <summary>
    /// Scratch list that FourCornerClaimAsync rebuilds on each call for a real player.
    /// </summary>
    List<GameObject> fourCorner = new List<GameObject>();
    public Sprite DisableClaim;
    GameObject obj;
    int siblingCount;
    /// <summary>
    /// Matched-cell count for Early Five. EarlyFiveClaimAsync compares it with 5 instead of
    /// recounting cells as the other claim methods do.
    /// </summary>
    public int counts;
    /// <summary>
    /// Written by checkNumberOfBoard with the latest count of active sibling boards.
    /// </summary>
    public int countBoard;
    string PlayerName;

    private int coins;

    private void OnEnable()
    {
        // OnEnable runs before the first Start, so the generator on this same GameObject is found
        // before any claim check reads its cell lists.
        ticketNumberGen = GetComponent<TicketNumberGenerator>();
    }

    void Start()
    {
        _Instance = this;
        // Seeded from the ticket total; DeleteClaim later overwrites it with the active-board
        // count.
        boardCount = CreatePartyOption._Instance.myTotalTicket;
        // The coroutine waits before reading party and server state, while InvokeRepeating polls
        // for prize texts once a second starting immediately.
        StartCoroutine(SetClaimChips());
        InvokeRepeating("SetClaimPrize", 0, 1f);
        PlayerName = CreatePartyOption._Instance.GetPlayerName();
    }

    void SetClaimPrize()
    {
        // Polls until both the Early Five and Full House prize strings are non-empty. Only then
        // are all six labels copied and the repeating call cancelled, so the labels are written
        // once.
        if (!string.IsNullOrEmpty(CreatePartyOption.EarlyFiveClaimPrize) && !string.IsNullOrEmpty(CreatePartyOption.FullHouseClaimPrize))
        {
            // Each label is the first TextMeshProUGUI found on the prize object or its children.
            EarlyFivePrize.GetComponentInChildren<TextMeshProUGUI>().text = CreatePartyOption.EarlyFiveClaimPrize;
            TopLinePrize.GetComponentInChildren<TextMeshProUGUI>().text = CreatePartyOption.TopLineClaimPrize;
            MiddleLinePrize.GetComponentInChildren<TextMeshProUGUI>().text = CreatePartyOption.MiddleLineClaimPrize;
            BottomLinePrize.GetComponentInChildren<TextMeshProUGUI>().text = CreatePartyOption.BottomLineClaimPrize;
            FourCornersPrize.GetComponentInChildren<TextMeshProUGUI>().text = CreatePartyOption.FourCornersClaimPrize;
            FullHousePrize.GetComponentInChildren<TextMeshProUGUI>().text = CreatePartyOption.FullHouseClaimPrize;
            CancelInvoke("SetClaimPrize");

        }
    }

    IEnumerator SetClaimChips()
    {
        // Gives party and server data three seconds to arrive, then reads it once; nothing here
        // retries if it is still missing.
        yield return new WaitForSeconds(3f);

        // Non-live games show computed coin amounts. Live games instead activate the prize objects
        // whose texts SetClaimPrize fills.
        if (!CreatePartyOption._Instance.LivePlayer)
        {
            // Sums the server's ticket count and the dummy players' tickets; this is passed to
            // CoinsManager as the player total.
            int total_players = Serversidecoding._Instance.ticket + CreateDummyPlayer._Instance.dummyTicket;
            // Integer division drops the remainder: a TicketCost of 100 over 3 tickets gives 33
            // per ticket. A myTotalTicket of 0 throws DivideByZeroException.
            int ticketCost = CreatePartyOption.TicketCost / CreatePartyOption._Instance.myTotalTicket;
            // Each amount is stored in a CreatePartyOption static first, and its label is then set
            // from that static.
            CreatePartyOption.EarlyFiveClaimAmount = CoinsManager.GetClaimAmount(ticketCost, total_players, "EarlyFive");
            CreatePartyOption.FourCornersClaimAmount = CoinsManager.GetClaimAmount(ticketCost, total_players, "FourCorner");
            CreatePartyOption.TopLineClaimAmount = CoinsManager.GetClaimAmount(ticketCost, total_players, "TopLine");
            CreatePartyOption.MiddleLineClaimAmount = CoinsManager.GetClaimAmount(ticketCost, total_players, "MiddleLine");
            CreatePartyOption.BottomLineClaimAmount = CoinsManager.GetClaimAmount(ticketCost, total_players, "BottomLine");
            CreatePartyOption.FullHouseClaimAmount = CoinsManager.GetClaimAmount(ticketCost, total_players, "FullHouse");

            EarlyFiveAmount.text = CreatePartyOption.EarlyFiveClaimAmount.ToString();
            FourCornersAmount.text = CreatePartyOption.FourCornersClaimAmount.ToString();
            TopLineAmount.text = CreatePartyOption.TopLineClaimAmount.ToString();
            MiddleLineAmount.text = CreatePartyOption.MiddleLineClaimAmount.ToString();
            BottomLineAmount.text = CreatePartyOption.BottomLineClaimAmount.ToString();
            FullHouseAmount.text = CreatePartyOption.FullHouseClaimAmount.ToString();
        }

        else
        {
            // Prize objects are only activated here. Their texts come from SetClaimPrize, which
            // may fill them before or after this point.
            EarlyFivePrize.SetActive(true);
            TopLinePrize.SetActive(true);
            MiddleLinePrize.SetActive(true);
            BottomLinePrize.SetActive(true);
            FourCornersPrize.SetActive(true);
            FullHousePrize.SetActive(true);
        }

        // Counters appear only when the server's claim value is positive; otherwise they keep
        // their state from the scene.
        if (Serversidecoding._Instance.claim > 0)
        {
            EarlyFiveCounter.SetActive(true);
            FourCornersCounter.SetActive(true);
            TopLineCounter.SetActive(true);
            MiddleLineCounter.SetActive(true);
            BottomLineCounter.SetActive(true);
            FullHouseCounter.SetActive(true);

            // Each counter shows the remaining count for its claim from CreatePartyOption, which
            // the claim methods decrement.
            EarlyFiveCounter.GetComponentInChildren<TextMeshProUGUI>().text = CreatePartyOption.EarlyFiveClaimCount.ToString();
            FourCornersCounter.GetComponentInChildren<TextMeshProUGUI>().text = CreatePartyOption.FourCornersClaimCount.ToString();
            TopLineCounter.GetComponentInChildren<TextMeshProUGUI>().text = CreatePartyOption.TopLineClaimCount.ToString();
            MiddleLineCounter.GetComponentInChildren<TextMeshProUGUI>().text = CreatePartyOption.MiddleLineClaimCount.ToString();
            BottomLineCounter.GetComponentInChildren<TextMeshProUGUI>().text = CreatePartyOption.BottomLineClaimCount.ToString();
            FullHouseCounter.GetComponentInChildren<TextMeshProUGUI>().text = CreatePartyOption.FullHouseClaimCount.ToString();
        }
        StopCoroutine(SetClaimChips());
    }

    private void Update()
    {
        // Runs every frame while the server flag is set, and checks each of the six claims
        // independently in the same way. A count below 0 with the flag set matches neither branch,
        // so nothing changes for that claim.
        if (Serversidecoding.UpdateClaimStatus)
        {
            // If the server has marked this claim and no count is left, the counter shows 0, the
            // Button component is disabled and the DisableClaim sprite is applied. If count
            // remains, the counter is only refreshed.
            if (Serversidecoding._Instance.Early && CreatePartyOption.EarlyFiveClaimCount == 0)
            {
                EarlyFiveCounter.GetComponentInChildren<TextMeshProUGUI>().text = CreatePartyOption.EarlyFiveClaimCount.ToString();
                // Only the Button component is disabled, so the button stays visible with the
                // swapped sprite.
                EarlyFiveBtn.GetComponent<Button>().enabled = false;
                EarlyFiveBtn.GetComponent<Image>().sprite = DisableClaim;
                EarlyFiveLoading.SetActive(false);
            }
            else if (CreatePartyOption.EarlyFiveClaimCount > 0)
            {
                EarlyFiveCounter.GetComponentInChildren<TextMeshProUGUI>().text = CreatePartyOption.EarlyFiveClaimCount.ToString();
                // Called on every frame the flag is set while this claim still has count
                // remaining, not just once.
                DummyPlayerClaims._Instance.SetClaimButton(true);
                EarlyFiveLoading.SetActive(false);
            }

            if (Serversidecoding._Instance.Top && CreatePartyOption.TopLineClaimCount == 0)
            {
                TopLineCounter.GetComponentInChildren<TextMeshProUGUI>().text = CreatePartyOption.TopLineClaimCount.ToString();
                TopLineBtn.GetComponent<Button>().enabled = false;
                TopLineBtn.GetComponent<Image>().sprite = DisableClaim;
                TopLineLoading.SetActive(false);
            }
            else if (CreatePartyOption.TopLineClaimCount > 0)
            {
                TopLineCounter.GetComponentInChildren<TextMeshProUGUI>().text = CreatePartyOption.TopLineClaimCount.ToString();
                DummyPlayerClaims._Instance.SetClaimButton(true);
                TopLineLoading.SetActive(false);
            }

            if (Serversidecoding._Instance.Middle && CreatePartyOption.MiddleLineClaimCount == 0)
            {
                MiddleLineCounter.GetComponentInChildren<TextMeshProUGUI>().text = CreatePartyOption.MiddleLineClaimCount.ToString();
                MiddleLineBtn.GetComponent<Button>().enabled = false;
                MiddleLineBtn.GetComponent<Image>().sprite = DisableClaim;
                MiddleLineLoading.SetActive(false);
            }
            else if (CreatePartyOption.MiddleLineClaimCount > 0)
            {
                MiddleLineCounter.GetComponentInChildren<TextMeshProUGUI>().text = CreatePartyOption.MiddleLineClaimCount.ToString();
                DummyPlayerClaims._Instance.SetClaimButton(true);
                MiddleLineLoading.SetActive(false);
            }

            if (Serversidecoding._Instance.Bottom && CreatePartyOption.BottomLineClaimCount == 0)
            {
                BottomLineCounter.GetComponentInChildren<TextMeshProUGUI>().text = CreatePartyOption.BottomLineClaimCount.ToString();
                BottomLineBtn.GetComponent<Button>().enabled = false;
                BottomLineBtn.GetComponent<Image>().sprite = DisableClaim;
                BottomLineLoading.SetActive(false);
            }
            else if (CreatePartyOption.BottomLineClaimCount > 0)
            {
                BottomLineCounter.GetComponentInChildren<TextMeshProUGUI>().text = CreatePartyOption.BottomLineClaimCount.ToString();
                DummyPlayerClaims._Instance.SetClaimButton(true);
                BottomLineLoading.SetActive(false);
            }

            if (Serversidecoding._Instance.Four && CreatePartyOption.FourCornersClaimCount == 0)
            {
                FourCornersCounter.GetComponentInChildren<TextMeshProUGUI>().text = CreatePartyOption.FourCornersClaimCount.ToString();
                FourCornersBtn.GetComponent<Button>().enabled = false;
                FourCornersBtn.GetComponent<Image>().sprite = DisableClaim;
                FourCornersLoading.SetActive(false);
            }
            else if (CreatePartyOption.FourCornersClaimCount > 0)
            {
                FourCornersCounter.GetComponentInChildren<TextMeshProUGUI>().text = CreatePartyOption.FourCornersClaimCount.ToString();
                DummyPlayerClaims._Instance.SetClaimButton(true);
                FourCornersLoading.SetActive(false);
            }

            if (Serversidecoding._Instance.Full && CreatePartyOption.FullHouseClaimCount == 0)
            {
                FullHouseCounter.GetComponentInChildren<TextMeshProUGUI>().text = CreatePartyOption.FullHouseClaimCount.ToString();
                FullHouseBtn.GetComponent<Button>().enabled = false;
                FullHouseBtn.GetComponent<Image>().sprite = DisableClaim;
                FullHouseLoading.SetActive(false);
            }
            else if (CreatePartyOption.FullHouseClaimCount > 0)
            {
                FullHouseCounter.GetComponentInChildren<TextMeshProUGUI>().text = CreatePartyOption.FullHouseClaimCount.ToString();
                DummyPlayerClaims._Instance.SetClaimButton(true);
                FullHouseLoading.SetActive(false);
            }
        }
    }

    public void dummyEarlyFiveClaim(int cnt)
    {
        // The clicked button is read from the EventSystem at click time. The async method needs it
        // for the ClaimAmount text, the button lock and the failure name.
        GameObject SelectedObject = EventSystem.current.currentSelectedGameObject;
        // Discarding the Task means an exception thrown inside the claim method is stored on that
        // Task and is not rethrown here.
        _ = EarlyFiveClaimAsync(cnt, null, SelectedObject);
    }

    /// <summary>
    /// Contains no await, so it runs to completion before returning. It passes when counts is
    /// exactly 5 or when cnt is 6, and the cnt path skips the match check. dummyPlayerName decides
    /// whether the local player or the named dummy player is sent as claimant.
    /// </summary>
    public async Task EarlyFiveClaimAsync(int cnt = 5, string dummyPlayerName = null, GameObject SelectedObject = null)
    {
            if (counts == 5 || cnt == 6)
            {
                // The button is locked and the spinner shown only for a real match. A cnt-only
                // pass with a SelectedObject sends the claim without locking the button.
                if (SelectedObject != null && counts == 5)
                {
                    SelectedObject.GetComponent<Button>().enabled = false;
                    EarlyFiveLoading.SetActive(true);
                }

                // If offline after a real match, the button is unlocked and a dialog is shown. If
                // offline on the cnt-only path, nothing happens and the claim count is left
                // untouched.
                if (LoadingScript.checkInternetConnection())
                {
                    // Decremented before sending, and the decremented value is what the server
                    // receives: a count of 3 sends 2.
                    CreatePartyOption.EarlyFiveClaimCount -= 1;
                    if (dummyPlayerName == null)
                    {
                        // Coins come from the clicked button's ClaimAmount child text. int.Parse
                        // throws FormatException if that text is not a plain integer, and a null
                        // SelectedObject throws here.
                        int coins = int.Parse(SelectedObject.transform.Find("ClaimAmount").GetComponent<TextMeshProUGUI>().text);
                        Serversidecoding._Instance.SendEarlyFiveClaim(true, LoadingScript.player.ConnectUserId, CreatePartyOption.EarlyFiveClaimCount, coins, PlayerName);
                    }
                    else
                    {
                        // A dummy claimant is sent with its name as both id and display name, and
                        // with 0 coins.
                        Serversidecoding._Instance.SendEarlyFiveClaim(true, dummyPlayerName, CreatePartyOption.EarlyFiveClaimCount, 0, dummyPlayerName);
                    }
                }
                else if (counts == 5)
                {
                    if (SelectedObject != null)
                    {
                        SelectedObject.GetComponent<Button>().enabled = true;
                        EarlyFiveLoading.SetActive(false);
                    }
                    DialogLoader._Instance.LoadInformationDialog("No internet connection.");
                }
            }
            else
            {
                // Reached when the check fails. SelectedObject.name throws if SelectedObject is
                // null, so callers that pass no object must pass the check.
                ClaimNotCompleted(SelectedObject.name);
            }

    }

    public void dummyTopLineClaim(int cnt)
    {
        GameObject SelectedObject = EventSystem.current.currentSelectedGameObject;
        _ = TopLineClaimAsync(cnt, null, SelectedObject);
    }

    /// <summary>
    /// Counts matches between TopNumber cells and called numbers; exactly 5 or a cnt of 10 passes.
    /// For a dummyPlayerName the count stays 0, so only cnt can pass.
    /// </summary>
    public async Task TopLineClaimAsync(int cnt = 5, string dummyPlayerName = null, GameObject SelectedObject = null)
    {
            int count = 0;
            if (dummyPlayerName == null)
            {
                for (int i = 0; i < BallSelected.Count; i++)
                {

                    // Compares every called number with every top-row cell. Five distinct called
                    // numbers on the row give count 5.
                    for (int j = 0; j < ticketNumberGen.TopNumber.Count; j++)
                    {
                        if (ticketNumberGen.TopNumber[j].GetComponentInChildren<TextMeshProUGUI>().text == BallSelected[i].ToString())
                        {
                            count++;
                        }
                    }
                }
            }

            // Exact equality: a count above 5, for example from a number repeated in BallSelected,
            // fails the check.
            if (count == 5 || cnt == 10)
            {
                if (SelectedObject != null && count == 5)
                {
                    SelectedObject.GetComponent<Button>().enabled = false;
                    TopLineLoading.SetActive(true);
                }

                if (LoadingScript.checkInternetConnection())
                {
                    // Same decrement-then-send order as Early Five, and the decrement also happens
                    // for a dummy claim.
                    CreatePartyOption.TopLineClaimCount -= 1;
                    if (dummyPlayerName == null)
                    {
                        int coins = int.Parse(SelectedObject.transform.Find("ClaimAmount").GetComponent<TextMeshProUGUI>().text);
                        Serversidecoding._Instance.SendTopLineClaim(true, LoadingScript.player.ConnectUserId, CreatePartyOption.TopLineClaimCount, coins, PlayerName);
                    }
                    else
                    {
                        Serversidecoding._Instance.SendTopLineClaim(true, dummyPlayerName, CreatePartyOption.TopLineClaimCount, 0, dummyPlayerName);
                    }
                }
                else if (count == 5)
                {
                    if (SelectedObject != null)
                    {
                        SelectedObject.GetComponent<Button>().enabled = true;
                        TopLineLoading.SetActive(false);
                    }
                    DialogLoader._Instance.LoadInformationDialog("No internet connection.");
                }
            }
            else
            {
                ClaimNotCompleted(SelectedObject.name);
            }
    }

    public void dummyMiddleLineClaim(int cnt)
    {
        GameObject SelectedObject = EventSystem.current.currentSelectedGameObject;
        _ = MiddleLineClaimAsync(cnt, null, SelectedObject);
    }

    /// <summary>
    /// Same pattern over ticketNumberGen.MiddleLine, passing on exactly 5 matches or a cnt of 12.
    /// </summary>
    public async Task MiddleLineClaimAsync(int cnt = 5, string dummyPlayerName = null, GameObject SelectedObject = null)
    {
            int count = 0;

            if (dummyPlayerName == null)
            {
                for (int i = 0; i < BallSelected.Count; i++)
                {

                    for (int j = 0; j < ticketNumberGen.MiddleLine.Count; j++)
                    {
                        if (ticketNumberGen.MiddleLine[j].GetComponentInChildren<TextMeshProUGUI>().text == BallSelected[i].ToString())
                        {
                            count++;
                        }
                    }
                }
            }

            if (count == 5 || cnt == 12)
            {
                if (SelectedObject != null && count == 5)
                {
                    SelectedObject.GetComponent<Button>().enabled = false;
                    MiddleLineLoading.SetActive(true);
                }

                if (LoadingScript.checkInternetConnection())
                {
                    CreatePartyOption.MiddleLineClaimCount -= 1;

                    if (dummyPlayerName == null)
                    {
                        int coins = int.Parse(SelectedObject.transform.Find("ClaimAmount").GetComponent<TextMeshProUGUI>().text);
                        Serversidecoding._Instance.SendMiddleLineClaim(true, LoadingScript.player.ConnectUserId, CreatePartyOption.MiddleLineClaimCount, coins, PlayerName);
                    }
                    else
                    {

                        Serversidecoding._Instance.SendMiddleLineClaim(true, dummyPlayerName, CreatePartyOption.MiddleLineClaimCount, 0, dummyPlayerName);
                    }

                }
                else if (count == 5)
                {
                    if (SelectedObject != null)
                    {
                        SelectedObject.GetComponent<Button>().enabled = true;
                        MiddleLineLoading.SetActive(false);
                    }
                    DialogLoader._Instance.LoadInformationDialog("No internet connection.");
                }
            }
            else
            {
                ClaimNotCompleted(SelectedObject.name);
            }
    }

    public void dummyBottomLineClaim(int cnt)
    {
        GameObject SelectedObject = EventSystem.current.currentSelectedGameObject;
        _ = BottomLineClaimAsync(cnt, null, SelectedObject);
    }

    /// <summary>
    /// Same pattern over ticketNumberGen.BottomLine, passing on exactly 5 matches or a cnt of 13.
    /// </summary>
    public async Task BottomLineClaimAsync(int cnt = 5, string dummyPlayerName = null, GameObject SelectedObject = null)
    {
            int count = 0;

            if (dummyPlayerName == null)
            {
                for (int i = 0; i < BallSelected.Count; i++)
                {

                    for (int j = 0; j < ticketNumberGen.BottomLine.Count; j++)
                    {
                        if (ticketNumberGen.BottomLine[j].GetComponentInChildren<TextMeshProUGUI>().text == BallSelected[i].ToString())
                        {
                            count++;
                        }
                    }
                }
            }
            if (count == 5 || cnt == 13)
            {
                if (SelectedObject != null && count == 5)
                {
                    SelectedObject.GetComponent<Button>().enabled = false;
                    BottomLineLoading.SetActive(true);
                }

                if (LoadingScript.checkInternetConnection())
                {
                    CreatePartyOption.BottomLineClaimCount -= 1;
                    if (dummyPlayerName == null)
                    {
                        int coins = int.Parse(SelectedObject.transform.Find("ClaimAmount").GetComponent<TextMeshProUGUI>().text);
                    Serversidecoding._Instance.SendBottomLineClaim(true, LoadingScript.player.ConnectUserId, CreatePartyOption.BottomLineClaimCount, coins, PlayerName);
                    }

                    else
                    {

                        Serversidecoding._Instance.SendBottomLineClaim(true, dummyPlayerName, CreatePartyOption.BottomLineClaimCount, 0, dummyPlayerName);
                    }

                }
                else if (count == 5)
                {
                    if (SelectedObject != null)
                    {
                        SelectedObject.GetComponent<Button>().enabled = true;
                        BottomLineLoading.SetActive(false);
                    }
                    DialogLoader._Instance.LoadInformationDialog("No internet connetction.");
                }
            }
            else
            {
                ClaimNotCompleted(SelectedObject.name);
            }
    }

    public void dummyFourCornerClaim(int cnt)
    {
        GameObject SelectedObject = EventSystem.current.currentSelectedGameObject;
        _ = FourCornerClaimAsync(cnt, null, SelectedObject);
    }

    /// <summary>
    /// Checks that every corner cell on this board has been called, and also passes on a cnt of 11.
    /// Corners are the Boardobj entries that also appear, by object reference, in
    /// ticketNumberGen.FourCorner.
    /// </summary>
    public async Task FourCornerClaimAsync(int cnt = 5, string dummyPlayerName = null, GameObject SelectedObject = null)
    {
            int cornerCount = 0;            
            int calledCornerCount = 0;
            if (dummyPlayerName == null)
            {
                // Cleared first because the list is a field reused across calls; otherwise corners
                // from earlier calls would be counted again.
                fourCorner.Clear();
                for (int i = 0; i < ticketNumberGen.Boardobj.Count; i++)
                {
                    for (int j = 0; j < ticketNumberGen.FourCorner.Count; j++)
                    {
                        if (ticketNumberGen.FourCorner[j] == ticketNumberGen.Boardobj[i])
                        {
                            fourCorner.Add(ticketNumberGen.Boardobj[i]);
                            cornerCount+=1;
                        }
                    }
                }

                // Counts corner cells whose text matches a called number. With 4 corners found and
                // all 4 called, 4 == 4 passes.
                for (int j = 0; j < BallSelected.Count; j++)
                {
                    for (int i = 0; i < fourCorner.Count; i++)
                    {
                        if (fourCorner[i].GetComponentInChildren<TextMeshProUGUI>().text == BallSelected[j].ToString())
                        {
                            calledCornerCount++;
                        }
                    }

                }
            }

            // The check uses equality, not a fixed 4. If no corners are found, or for a
            // dummyPlayerName where both loops are skipped, both counts are 0 and the check passes
            // whatever cnt is.
            if (cornerCount == calledCornerCount || cnt == 11)
            {
                if (SelectedObject != null && cornerCount == calledCornerCount)
                {
                    SelectedObject.GetComponent<Button>().enabled = false;
                    FourCornersLoading.SetActive(true);
                }

                if (LoadingScript.checkInternetConnection())
                {
                    CreatePartyOption.FourCornersClaimCount -= 1;
                    if (dummyPlayerName == null)
                    {
                        int coins = int.Parse(SelectedObject.transform.Find("ClaimAmount").GetComponent<TextMeshProUGUI>().text);
                        Serversidecoding._Instance.SendFourCornerClaim(true, LoadingScript.player.ConnectUserId, CreatePartyOption.FourCornersClaimCount, coins, PlayerName);
                    }
                    else
                    {
                        Serversidecoding._Instance.SendFourCornerClaim(true, dummyPlayerName, CreatePartyOption.FourCornersClaimCount, 0, dummyPlayerName);
                    }

                }
                else if (cornerCount == calledCornerCount)
                {
                    if (SelectedObject != null)
                    {
                        SelectedObject.GetComponent<Button>().enabled = true;
                        FourCornersLoading.SetActive(false);
                    }
                    DialogLoader._Instance.LoadInformationDialog("No internet connetction.");
                }
            }
            else
            {
                ClaimNotCompleted(SelectedObject.name);
            }
    }

    public void dummyFullHouseClaim(int cnt)
    {

        GameObject SelectedObject = EventSystem.current.currentSelectedGameObject;
        _ = FullHouseClaimAsync(cnt, null, SelectedObject);
    }

    /// <summary>
    /// Full House looks at every Boardobj cell and passes on exactly 15 matches or a cnt of 85.
    /// Here cnt defaults to 15 rather than 5.
    /// </summary>
    public async Task FullHouseClaimAsync(int cnt = 15, string dummyPlayerName = null, GameObject SelectedObject = null)
    {
            int count = 0;

            if (dummyPlayerName == null)
            {
                for (int i = 0; i < BallSelected.Count; i++)
                {
                    for (int j = 0; j < ticketNumberGen.Boardobj.Count; j++)
                    {
                        if (ticketNumberGen.Boardobj[j].GetComponentInChildren<TextMeshProUGUI>().text == BallSelected[i].ToString())
                        {
                            count++;
                        }
                    }
                }
            }
            if (count == 15 || cnt == 85)
            {
                if (SelectedObject != null && count == 15)
                {
                    SelectedObject.GetComponent<Button>().enabled = false;
                    FullHouseLoading.SetActive(true);
                }

                if (LoadingScript.checkInternetConnection())
                {
                    // For every passing claim, the Full House count drops by one before
                    // SendFullHouseClaim, as in the other claims.
                    CreatePartyOption.FullHouseClaimCount -= 1;
                    if (dummyPlayerName == null)
                    {
                        int coins = int.Parse(SelectedObject.transform.Find("ClaimAmount").GetComponent<TextMeshProUGUI>().text);
                        Serversidecoding._Instance.SendFullHouseClaim(true, LoadingScript.player.ConnectUserId, CreatePartyOption.FullHouseClaimCount, coins, PlayerName);
                    }
                    else
                    {

                        Serversidecoding._Instance.SendFullHouseClaim(true, dummyPlayerName, CreatePartyOption.FullHouseClaimCount, 0, dummyPlayerName);
                    }
                }
                else if (count == 15)
                {
                    if (SelectedObject != null)
                    {
                        SelectedObject.GetComponent<Button>().enabled = true;
                        FullHouseLoading.SetActive(false);
                    }
                    DialogLoader._Instance.LoadInformationDialog("No internet connetction.");
                }
            }
            else
            {
                ClaimNotCompleted(SelectedObject.name);
            }

    }

    /// <summary>
    /// Adjusts the server's claim value and sends it. A positive value drops by one. At 0 it is
    /// reloaded as GetRemainingClaimCount minus one, so 4 remaining gives 3; if none remain it
    /// becomes 1.
    /// </summary>
    void ManageClaimCounter()
    {
        if (Serversidecoding._Instance.claim > 0)
        {
            Serversidecoding._Instance.claim -= 1;
        }
        else
        {
            int totalClaim = Serversidecoding._Instance.GetRemainingClaimCount();

            if (totalClaim > 0)
            {
                totalClaim -= 1;
                Serversidecoding._Instance.claim = totalClaim;
            }
            else
            {
                Serversidecoding._Instance.claim = 1;
            }
        }
        // Sent whichever branch ran, so the server receives the new value every time.
        Serversidecoding._Instance.SendTotalClaim(Serversidecoding._Instance.claim);
    }

    /// <summary>
    /// Plays the bogie voice clip, cutting off any clip still playing, then shows the invalid-claim
    /// panel. The two branches are complements, so one of them always runs. Only players who
    /// neither created nor joined a party get the delete button, wired to DeleteClaim(1).
    /// </summary>
    void SetDeletedTicketMessage(string ClaimName)
    {
        SoundManager._Instance.voiceAudioSource.Stop();
        SoundManager._Instance.voiceAudioSource.PlayOneShot(SoundManager._Instance.bogie);

        if (!CreatePartyOption._Instance.PartyCreator && !CreatePartyOption._Instance.PartyJoiner)
        {
            DeleteBoardPanel.SetActive(true);
            DeleteBtn.gameObject.SetActive(true);
            DeleteBoardText.text = $"{ClaimName} invalid.";
            // One delete a press, however many claims failed before.
            DeleteBtn.onClick.RemoveAllListeners();
            DeleteBtn.onClick.AddListener(() => DeleteClaim(1));
            // Invoking the Ticket button's onClick runs its listeners as if it had been clicked.
            transform.Find("NumbersPanel/Ticket").GetComponent<Button>().onClick.Invoke();
        }
        else if(CreatePartyOption._Instance.PartyCreator || CreatePartyOption._Instance.PartyJoiner)
        {
            DeleteBoardPanel.SetActive(true);
            DeleteBoardText.text = $"{ClaimName} invalid.";
            transform.Find("NumbersPanel/Ticket").GetComponent<Button>().onClick.Invoke();
        }
    }

    /// <summary>
    /// Acts only when the player holds 2, 3 or 4 tickets; any other total leaves the board in
    /// place.
    /// </summary>
    public void DeleteClaim(int boardCount)
    {
        int ticket = 0;

        if (CreatePartyOption._Instance.myTotalTicket == 2 || CreatePartyOption._Instance.myTotalTicket == 3 || CreatePartyOption._Instance.myTotalTicket == 4)
        {
            // Deactivated before counting because Destroy is deferred to the end of the frame.
            // checkNumberOfBoard tests activeSelf, so this board is skipped in the renumbering
            // while the rest of this method still runs.
            gameObject.SetActive(false);
            Destroy(gameObject);
            if (Serversidecoding._Instance.ticket > 0)
            {
                ticket = Serversidecoding._Instance.ticket - 1;
            }
            else
            {
                ticket = 0;
            }
            Serversidecoding._Instance.SendPlayerDisconnected(false);
            // Relabels the remaining active boards and stores their count in the shared static.
            CardNumberSelected.boardCount = checkNumberOfBoard(false);
            // Scrolling stays on with three or more boards left; for example, 4 tickets minus one
            // deleted gives 3.
            if (CardNumberSelected.boardCount >= 3)
            {
                ScrollManager.AllowingScroll = true;
                ScrollManager._Instance.SetScrollButtonsActive(true);
            }
            else
            {
                ScrollManager.AllowingScroll = false;
                ScrollManager._Instance.SetScrollButtonsActive(false);
            }
            // childCount still includes this board until Destroy completes, so a count of 2 means
            // one other board is left, which is then centred through the pivot.
            if (transform.parent.childCount == 2)
            {
                transform.parent.GetComponent<RectTransform>().pivot = Vector2.one * 0.5f;
            }
        }
    }

    /// <summary>
    /// Counts the active children of this board's parent, this board included when active. With
    /// countOnly false it also relabels each active board in sibling order: children active,
    /// inactive, active become Ticket 1 Claim and Ticket 2 Claim, and 2 is returned. A board
    /// without a NumbersPanel/Ticket child throws during relabelling.
    /// </summary>
    public int checkNumberOfBoard(bool countOnly)
    {
        countBoard = 0;
        siblingCount = gameObject.transform.parent.childCount;
        for (int i = 0; i < siblingCount; i++)
        {
            if (gameObject.transform.parent.GetChild(i).gameObject.activeSelf)
            {
                countBoard++;
                if (!countOnly)
                {
                    GameObject ticketBoard = gameObject.transform.parent.gameObject.transform.GetChild(i).gameObject;
                    ticketBoard.transform.Find("NumbersPanel/Ticket").GetComponentInChildren<TextMeshProUGUI>().text = "Ticket " + countBoard + " Claim";
                }
            }
        }
        return countBoard;
    }

    /// <summary>
    /// Handles a failed claim check for this board. It plays the bogie clip, shows the panel naming
    /// the failed claim, and offers deletion only while another active board exists.
    /// </summary>
    void ClaimNotCompleted(string failedClaimName)
    {
        SoundManager._Instance.voiceAudioSource.Stop();
        SoundManager._Instance.voiceAudioSource.PlayOneShot(SoundManager._Instance.bogie);

        // countOnly is true, so labels are left alone here; DeleteClaim relabels after a deletion.
        int activeBoardCount = checkNumberOfBoard(true);
        if (activeBoardCount > 1)
        {

            DeleteBoardPanel.SetActive(true);
            DeleteBtn.gameObject.SetActive(true);
            // One delete a press, however many claims failed before.
            DeleteBtn.onClick.RemoveAllListeners();
            DeleteBtn.onClick.AddListener(() => DeleteClaim(activeBoardCount));
            DeleteBoardText.text = $"{failedClaimName} invalid.";
        }
        else
        {
            DeleteBoardPanel.SetActive(true);
            DeleteBoardText.text = $"{failedClaimName} invalid.";
            // With a single active board the delete button is hidden, so the last board cannot be
            // deleted from this panel.
            DeleteBtn.gameObject.SetActive(false);
        }

        transform.Find("NumbersPanel/Ticket").GetComponent<Button>().onClick.Invoke();
        // Takes the characters after the first 11 of the board's name. A suffix of 1 to 4 clears
        // that ticket's saved numbers in GiveOldTicketData and PlayerPrefs, and any other suffix
        // clears nothing. A name shorter than 11 characters throws ArgumentOutOfRangeException.
        if (gameObject.name.Substring(11) == "1")
        {
            GiveOldTicketData.ticket_1.Clear();
            // Stores the string "0" under the ticket's key rather than deleting the key.
            PlayerPrefs.SetString("Ticket1Number", "0");
            GiveOldTicketData.Ticket1Number = "0";
        }
        else if (gameObject.name.Substring(11) == "2")
        {
            GiveOldTicketData.ticket_2.Clear();
            PlayerPrefs.SetString("Ticket2Number", "0");
            GiveOldTicketData.Ticket2Number = "0";
        }
        else if (gameObject.name.Substring(11) == "3")
        {
            GiveOldTicketData.ticket_3.Clear();
            PlayerPrefs.SetString("Ticket3Number", "0");
            GiveOldTicketData.Ticket3Number = "0";
        }
        else if (gameObject.name.Substring(11) == "4")
        {
            GiveOldTicketData.ticket_4.Clear();
            PlayerPrefs.SetString("Ticket4Number", "0");
            GiveOldTicketData.Ticket4Number = "0";
        }
    }
}
