/*
 * Builds one ticket on a grid of 9 columns by 3 rows, whose cells are found under
 * "NumbersPanel/Column1" to "Column9". Start picks a cell pattern from a text resource and draws
 * one number for each patterned cell, in that column's range. It then writes the numbers into the
 * cells and sorts the cells into top, middle and bottom line and four-corner claim lists. Static
 * fields shared by every instance (Tic, pattrn, TotalBoardNo) keep ticket indices, patterns and
 * numbers apart across tickets. For a live player, each ticket's pattern and cell numbers go to
 * GiveOldTicketData, so reopening the same party can restore them and re-mark numbers already
 * called.
 */
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System;

/// <summary>
/// Expects to sit on a ticket object that also carries CardNumberSelected and has the NumbersPanel
/// hierarchy, since every method looks cells up by path and child index.
/// </summary>
public class TicketNumberGenerator : MonoBehaviour
{
    /// <summary>
    /// Scratch value shared by LoadPattern and GenerateCard; it holds only the latest draw.
    /// </summary>
    int drawnNumber;
    /// <summary>
    /// Pattern numbers already used by any ticket; static and never cleared here, so each later
    /// ticket avoids the earlier tickets' patterns.
    /// </summary>
    public static List<int> pattrn = new List<int>();
    /// <summary>
    /// Counts Start calls across all instances. Methods read it at call time as the 1-based ticket
    /// index, and only the values 1 to 4 map to a stored ticket slot.
    /// </summary>
    public static int Tic = 0;

    /// <summary>
    /// Each instance owns its own generator, so draws on different tickets are independent
    /// sequences.
    /// </summary>
    private System.Random random = new System.Random();

    /// <summary>
    /// Per-column numbers, kept sorted ascending by GenerateCard and handed out in order by
    /// AddNumberToBoard.
    /// </summary>
    public List<int> number1 = new List<int>();
    public List<int> number2 = new List<int>();
    public List<int> number3 = new List<int>();
    public List<int> number4 = new List<int>();
    public List<int> number5 = new List<int>();
    public List<int> number6 = new List<int>();
    public List<int> number7 = new List<int>();
    public List<int> number8 = new List<int>();
    public List<int> number9 = new List<int>();

    /// <summary>
    /// Claim groups filled by TicketClaimGenerated from Boardobj and from the placed cell text.
    /// </summary>
    public List<GameObject> TopNumber = new List<GameObject>();
    public List<GameObject> MiddleLine = new List<GameObject>();
    public List<GameObject> BottomLine = new List<GameObject>();
    public List<GameObject> FourCorner = new List<GameObject>();

    /// <summary>
    /// Read cursors into number1 to number9; each one advances once per cell filled in that column
    /// and is never reset.
    /// </summary>
    int number1Index = 0, number2Index = 0, number3Index = 0, number4Index = 0, number5Index = 0, number6Index = 0, number7Index = 0, number8Index = 0, number9Index = 0;

    /// <summary>
    /// Cells marked by the pattern, in row-major order: row 0 from left to right, then row 1, then
    /// row 2.
    /// </summary>
    public List<GameObject> Boardobj = new List<GameObject>();
    /// <summary>
    /// Every number drawn on any ticket. Because it is static, no number repeats across tickets,
    /// not just within one.
    /// </summary>
    public static List<int> TotalBoardNo = new List<int>();
    // Start is called before the first frame update
    void Start()
    {
        // Must run first: every later step, including storage slot choice and the label, reads the
        // incremented value.
        Tic++;
        // Restoring needs all three: old-ticket generation allowed, a live player, and a party
        // name equal to the stored event name. Otherwise a fresh, recorded pattern is always
        // drawn.
        if (CreatePartyOption.AllowOldTicketGeneration && CreatePartyOption._Instance.LivePlayer && CreatePartyOption._Instance.partyname == GiveOldTicketData.EventName)
        {
            if (Tic == 1)
            {
                // Stored cells exist for this slot, so the stored pattern is reused to rebuild the
                // same layout.
                if (GiveOldTicketData.ticket_1.Count > 0)
                    LoadOldPattern(GiveOldTicketData.Ticket1Pattern);
                else
                {
                    // With no stored cells, a stored ticket number of "0" draws a new pattern
                    // without recording it. Any other value draws and records one.
                    if (GiveOldTicketData.Ticket1Number == "0")
                        LoadPattern(false);
                    else
                        LoadPattern(true);
                }
            }
            else if (Tic == 2)
            {
                if (GiveOldTicketData.ticket_2.Count > 0)
                    LoadOldPattern(GiveOldTicketData.Ticket2Pattern);
                else
                {
                    if (GiveOldTicketData.Ticket2Number == "0")
                        LoadPattern(false);
                    else
                        LoadPattern(true);
                }
            }
            else if (Tic == 3)
            {
                if (GiveOldTicketData.ticket_3.Count > 0)
                    LoadOldPattern(GiveOldTicketData.Ticket3Pattern);
                else
                {
                    if (GiveOldTicketData.Ticket3Number == "0")
                        LoadPattern(false);
                    else
                        LoadPattern(true);
                }
            }
            else if (Tic == 4)
            {
                if (GiveOldTicketData.ticket_4.Count > 0)
                    LoadOldPattern(GiveOldTicketData.Ticket4Pattern);
                else
                {
                    if (GiveOldTicketData.Ticket4Number == "0")
                        LoadPattern(false);
                    else
                        LoadPattern(true);
                }
            }
        }
        else
            LoadPattern(true);

        // Labels the ticket before numbers are placed; the label does not depend on them.
        printTicket();

        // Runs on both paths, so the column lists and TotalBoardNo always get fresh draws, even
        // when the cell text is later restored.
        PatternNumberGenerate();
        if (CreatePartyOption.AllowOldTicketGeneration && CreatePartyOption._Instance.LivePlayer && CreatePartyOption._Instance.partyname == GiveOldTicketData.EventName)
        {
            // Restores stored cell text, or falls back to fresh placement when the slot has
            // nothing stored.
            setPlayerOldNumber();
        }
        else
            AddNumberToBoard(true);

        // Must come last, because the four-corner search reads the text that the placement steps
        // wrote.
        TicketClaimGenerated();
    }

    /// <summary>
    /// Records one cell name and number pair in the stored dictionary for the current ticket slot.
    /// It does nothing for players who are not live or when Tic is outside 1 to 4.
    /// </summary>
    void addTicNUM(string card_key, string value_number)
    {
        if (CreatePartyOption._Instance.LivePlayer)
        {
            if (Tic == 1)
            {
                // Dictionary.Add throws when the key already exists, so the slot must be empty
                // first; LoadPattern clears it before a recorded pattern is drawn.
                GiveOldTicketData.ticket_1.Add(card_key, value_number);
            }
            else if (Tic == 2)
            {
                GiveOldTicketData.ticket_2.Add(card_key, value_number);
            }
            else if (Tic == 3)
            {
                GiveOldTicketData.ticket_3.Add(card_key, value_number);
            }
            else if (Tic == 4)
            {
                GiveOldTicketData.ticket_4.Add(card_key, value_number);
            }
        }
    }

    /// <summary>
    /// Restores the current ticket's stored cell numbers and re-marks any number already in
    /// selectedNumberList. When nothing is stored, it places fresh numbers instead.
    /// </summary>
    private void setPlayerOldNumber()
    {
        // Starts empty, so on the fallback paths the restore loop below matches no cell and
        // changes nothing.
        Dictionary<string, string> storedCells = new Dictionary<string, string>();
        if (Tic == 1)
        {
            if (GiveOldTicketData.ticket_1.Count > 0)
                storedCells = GiveOldTicketData.ticket_1;
            else
            {
                // A "0" ticket number places numbers without recording them and then opens the
                // delete prompt for this ticket.
                if (GiveOldTicketData.Ticket1Number == "0")
                {
                    AddNumberToBoard(false);
                    DeleteOldTicket(true);
                }
                else
                    AddNumberToBoard(true);
            }
        }
        else if (Tic == 2)
        {
            if (GiveOldTicketData.ticket_2.Count > 0)
                storedCells = GiveOldTicketData.ticket_2;
            else
            {
                if (GiveOldTicketData.Ticket2Number == "0")
                {
                    AddNumberToBoard(false);
                    DeleteOldTicket(true);
                }
                else
                    AddNumberToBoard(true);
            }
        }
        else if (Tic == 3)
        {
            if (GiveOldTicketData.ticket_3.Count > 0)
                storedCells = GiveOldTicketData.ticket_3;
            else
            {
                if (GiveOldTicketData.Ticket3Number == "0")
                {
                    AddNumberToBoard(false);
                    DeleteOldTicket(true);
                }
                else
                    AddNumberToBoard(true);
            }
        }
        else if (Tic == 4)
        {
            if (GiveOldTicketData.ticket_4.Count > 0)
                storedCells = GiveOldTicketData.ticket_4;
            else
            {
                if (GiveOldTicketData.Ticket4Number == "0")
                {
                    AddNumberToBoard(false);
                    DeleteOldTicket(true);
                }
                else
                    AddNumberToBoard(true);
            }
        }

        // Visits every cell, 9 columns by 3 rows; only cells whose object name is a stored key are
        // touched.
        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                // The key is the cell object's name, the same key addTicNUM stored, so cell names
                // must stay unique and unchanged between sessions.
                string str_key = this.gameObject.transform.Find("NumbersPanel/Column" + (i + 1)).gameObject.transform.GetChild(j).gameObject.name;

                if (storedCells.ContainsKey(str_key))
                {
                    this.gameObject.transform.Find("NumbersPanel/Column" + (i + 1)).gameObject.transform.GetChild(j).gameObject.GetComponentInChildren<TextMeshProUGUI>().text = storedCells[str_key];
                    // int.Parse throws FormatException when the stored value is not an integer
                    // string.
                    if (GiveOldTicketData.selectedNumberList.Contains(int.Parse(storedCells[str_key])))
                    {
                        // Child 1 holds the number text and child 0 the mark image. A called
                        // number turns the text red, shrinks it, shows the mark and punches its
                        // scale.
                        this.gameObject.transform.Find("NumbersPanel/Column" + (i + 1)).gameObject.transform.GetChild(j).GetChild(1).GetComponent<TextMeshProUGUI>().color = new Color(0.99f, 0.24f, 0.24f);
                        this.gameObject.transform.Find("NumbersPanel/Column" + (i + 1)).gameObject.transform.GetChild(j).GetChild(1).transform.DOScale(Vector3.one * 0.75f, .1f);
                        this.gameObject.transform.Find("NumbersPanel/Column" + (i + 1)).gameObject.transform.GetChild(j).GetChild(0).GetComponent<Image>().enabled = true;
                        this.gameObject.transform.Find("NumbersPanel/Column" + (i + 1)).gameObject.transform.GetChild(j).GetChild(0).transform.DOScale(Vector3.one * 0.95f, 0.1f);
                        this.gameObject.transform.Find("NumbersPanel/Column" + (i + 1)).gameObject.transform.GetChild(j).GetChild(0).transform.DOPunchScale(Vector3.one * 0.1f, 0.4f, 6, 1);
                        // The restored number is added to the card's selected list. The count
                        // stops rising once it reaches 5, however many numbers match.
                        this.gameObject.GetComponent<CardNumberSelected>().BallSelected.Add(int.Parse(storedCells[str_key]));
                        if (this.gameObject.GetComponent<CardNumberSelected>().counts < 5)
                            this.gameObject.GetComponent<CardNumberSelected>().counts++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Draws a pattern from 1 to 10 that no ticket has used yet, optionally records it for the
    /// current slot, then collects the pattern's marked cells into Boardobj.
    /// </summary>
    private void LoadPattern(bool addInTicketPattern)
    {

        // Next excludes its upper bound, so 11 gives patterns 1 through 10.
        drawnNumber = random.Next(1, 11);


        // Once all ten patterns are in pattrn, this loop can never exit, so at most ten tickets
        // per run can draw a pattern.
        while (pattrn.Contains(drawnNumber))
            drawnNumber = random.Next(1, 11);
        pattrn.Add(drawnNumber);
        int j = 0;

        //Save no of Pattern to give old ticket!
        if (CreatePartyOption._Instance.LivePlayer && addInTicketPattern)
        {
            if (Tic == 1)
            {
                // Clearing here lets addTicNUM add this ticket's new cells without duplicate-key
                // errors from an earlier layout.
                GiveOldTicketData.ticket_1.Clear();
                // The pattern number is appended with a trailing comma, so the running record
                // reads, for example, "3,7," after two tickets.
                GiveOldTicketData.TicketsPattern.Append(drawnNumber + ",");
                GiveOldTicketData.Ticket1Pattern = drawnNumber;
            }
            else if (Tic == 2)
            {
                GiveOldTicketData.ticket_2.Clear();
                GiveOldTicketData.TicketsPattern.Append(drawnNumber + ",");
                GiveOldTicketData.Ticket2Pattern = drawnNumber;
            }
            else if (Tic == 3)
            {
                GiveOldTicketData.ticket_3.Clear();
                GiveOldTicketData.TicketsPattern.Append(drawnNumber + ",");
                GiveOldTicketData.Ticket3Pattern = drawnNumber;
            }
            else if (Tic == 4)
            {
                GiveOldTicketData.ticket_4.Clear();
                GiveOldTicketData.TicketsPattern.Append(drawnNumber + ",");
                GiveOldTicketData.Ticket4Pattern = drawnNumber;
            }
        }

        // Resources.Load returns null when the asset is missing, and the next line would then
        // throw, so Pattern1 to Pattern10 must exist under Resources/Patterns.
        TextAsset patternAsset = Resources.Load("Patterns/Pattern" + drawnNumber) as TextAsset;

        // Each line of the file is one grid row, and each character position is one column. A '\r'
        // left by CRLF endings is ignored because only '*' counts.
        string[] patternRows = patternAsset.text.Split('\n');

        foreach (var item in patternRows)
        {
            for (int count = 0; count < item.Length; count++)
            {
                if (item[count] == '*')
                {
                    // For example, row j = 0 reading "*..*" adds the top cells of Column1 and
                    // Column4. A star past the ninth character, or on a fourth line, points at a
                    // cell that does not exist.
                    Boardobj.Add(this.gameObject.transform.Find("NumbersPanel/Column" + (count + 1)).gameObject.transform.GetChild(j).gameObject);
                }
            }
            // The row index moves on even for lines with no star, so blank lines still count as
            // rows.
            j++;
        }
    }

    private void LoadOldPattern(int patternNo)
    {
        // A stored pattern of 0 or less means none was saved, so a new pattern is drawn and
        // recorded instead.
        if (patternNo > 0)
        {
            // Recorded as drawn, so a fresh ticket cannot get the same pattern.
            pattrn.Add(patternNo);
            int j = 0;
            // Same parsing as LoadPattern; duplicates against pattrn are not checked, since the
            // stored pattern is reused as it is.
            TextAsset patternAsset = Resources.Load("Patterns/Pattern" + patternNo) as TextAsset;

            string[] patternRows = patternAsset.text.Split('\n');

            foreach (var item in patternRows)
            {
                for (int count = 0; count < item.Length; count++)
                {
                    if (item[count] == '*')
                    {
                        Boardobj.Add(this.gameObject.transform.Find("NumbersPanel/Column" + (count + 1)).gameObject.transform.GetChild(j).gameObject);
                    }
                }
                j++;
            }
        }
        else
            LoadPattern(true);
    }

    private void printTicket()
    {
        // Only tickets within the player's ticket count get the "Ticket N Claim" label.
        if (Tic <= CreatePartyOption._Instance.myTotalTicket)
        {


            this.gameObject.transform.Find("NumbersPanel/Ticket").GetComponentInChildren<TextMeshProUGUI>().text = "Ticket " + Tic + " Claim";

        }
    }

    /// <summary>
    /// Calls GenerateCard once for each pattern cell, visiting the grid column by column. Example:
    /// a pattern with cells in rows 0 and 2 of Column2 adds two numbers from 10 to 19 to number2.
    /// </summary>
    private void PatternNumberGenerate()
    {
        for (int i = 0; i < 9; i++) //Max 9
        {
            for (int j = 0; j < 3; j++) //Max 3
            {

                for (int count = 0; count < Boardobj.Count; count++)
                {
                    // A cell listed twice in Boardobj would draw two numbers for its column.
                    if (this.gameObject.transform.Find("NumbersPanel/Column" + (i + 1)).gameObject.transform.GetChild(j).gameObject == Boardobj[count])
                        GenerateCard(i);

                }
            }
        }
    }

    /// <summary>
    /// Writes each column's sorted numbers into that column's pattern cells from top to bottom, so
    /// numbers rise down a column. When asked, it also records each cell for the current slot and
    /// saves the slot.
    /// </summary>
    private void AddNumberToBoard(bool addNewNumberInDict)
    {
        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                for (int count = 0; count < Boardobj.Count; count++)
                {

                    if (this.gameObject.transform.Find("NumbersPanel/Column" + (i + 1)).gameObject.transform.GetChild(j).gameObject == Boardobj[count])
                    {

                        if (i == 0)
                        {
                            // Example: number2 = [12, 17] with cells in rows 0 and 2 puts 12 on
                            // top and 17 at the bottom. The count guard leaves a cell blank rather
                            // than read past the list.
                            if (number1Index < number1.Count)
                            {
                                if (addNewNumberInDict)
                                    addTicNUM(this.gameObject.transform.Find("NumbersPanel/Column" + (i + 1)).gameObject.transform.GetChild(j).gameObject.name, number1[number1Index].ToString());

                                this.gameObject.transform.Find("NumbersPanel/Column" + (i + 1)).gameObject.transform.GetChild(j).gameObject.GetComponentInChildren<TextMeshProUGUI>().text = number1[number1Index].ToString();
                                number1Index++;
                            }

                        }
                        else if (i == 1)
                        {
                            if (number2Index < number2.Count)
                            {
                                if (addNewNumberInDict)
                                    addTicNUM(this.gameObject.transform.Find("NumbersPanel/Column" + (i + 1)).gameObject.transform.GetChild(j).gameObject.name, number2[number2Index].ToString());

                                this.gameObject.transform.Find("NumbersPanel/Column" + (i + 1)).gameObject.transform.GetChild(j).gameObject.GetComponentInChildren<TextMeshProUGUI>().text = number2[number2Index].ToString();
                                number2Index++;
                            }

                        }
                        else if (i == 2)
                        {
                            if (number3Index < number3.Count)
                            {
                                if (addNewNumberInDict)
                                    addTicNUM(this.gameObject.transform.Find("NumbersPanel/Column" + (i + 1)).gameObject.transform.GetChild(j).gameObject.name, number3[number3Index].ToString());

                                this.gameObject.transform.Find("NumbersPanel/Column" + (i + 1)).gameObject.transform.GetChild(j).gameObject.GetComponentInChildren<TextMeshProUGUI>().text = number3[number3Index].ToString();
                                number3Index++;
                            }
                        }
                        else if (i == 3)
                        {
                            if (number4Index < number4.Count)
                            {
                                if (addNewNumberInDict)
                                    addTicNUM(this.gameObject.transform.Find("NumbersPanel/Column" + (i + 1)).gameObject.transform.GetChild(j).gameObject.name, number4[number4Index].ToString());

                                this.gameObject.transform.Find("NumbersPanel/Column" + (i + 1)).gameObject.transform.GetChild(j).gameObject.GetComponentInChildren<TextMeshProUGUI>().text = number4[number4Index].ToString();
                                number4Index++;
                            }
                        }
                        else if (i == 4)
                        {
                            if (number5Index < number5.Count)
                            {
                                if (addNewNumberInDict)
                                    addTicNUM(this.gameObject.transform.Find("NumbersPanel/Column" + (i + 1)).gameObject.transform.GetChild(j).gameObject.name, number5[number5Index].ToString());

                                this.gameObject.transform.Find("NumbersPanel/Column" + (i + 1)).gameObject.transform.GetChild(j).gameObject.GetComponentInChildren<TextMeshProUGUI>().text = number5[number5Index].ToString();
                                number5Index++;
                            }
                        }
                        else if (i == 5)
                        {
                            if (number6Index < number6.Count)
                            {
                                if (addNewNumberInDict)
                                    addTicNUM(this.gameObject.transform.Find("NumbersPanel/Column" + (i + 1)).gameObject.transform.GetChild(j).gameObject.name, number6[number6Index].ToString());

                                this.gameObject.transform.Find("NumbersPanel/Column" + (i + 1)).gameObject.transform.GetChild(j).gameObject.GetComponentInChildren<TextMeshProUGUI>().text = number6[number6Index].ToString();
                                number6Index++;
                            }
                        }
                        else if (i == 6)
                        {
                            if (number7Index < number7.Count)
                            {
                                if (addNewNumberInDict)
                                    addTicNUM(this.gameObject.transform.Find("NumbersPanel/Column" + (i + 1)).gameObject.transform.GetChild(j).gameObject.name, number7[number7Index].ToString());

                                this.gameObject.transform.Find("NumbersPanel/Column" + (i + 1)).gameObject.transform.GetChild(j).gameObject.GetComponentInChildren<TextMeshProUGUI>().text = number7[number7Index].ToString();
                                number7Index++;
                            }
                        }
                        else if (i == 7)
                        {
                            if (number8Index < number8.Count)
                            {
                                if (addNewNumberInDict)
                                    addTicNUM(this.gameObject.transform.Find("NumbersPanel/Column" + (i + 1)).gameObject.transform.GetChild(j).gameObject.name, number8[number8Index].ToString());

                                this.gameObject.transform.Find("NumbersPanel/Column" + (i + 1)).gameObject.transform.GetChild(j).gameObject.GetComponentInChildren<TextMeshProUGUI>().text = number8[number8Index].ToString();
                                number8Index++;
                            }
                        }
                        else if (i == 8)
                        {
                            if (number9Index < number9.Count)
                            {
                                if (addNewNumberInDict)
                                    addTicNUM(this.gameObject.transform.Find("NumbersPanel/Column" + (i + 1)).gameObject.transform.GetChild(j).gameObject.name, number9[number9Index].ToString());

                                this.gameObject.transform.Find("NumbersPanel/Column" + (i + 1)).gameObject.transform.GetChild(j).gameObject.GetComponentInChildren<TextMeshProUGUI>().text = number9[number9Index].ToString();
                                number9Index++;
                            }
                        }
                    }
                }
            }
        }

        // The event name is set on every call, including unrecorded ones, so a later restore check
        // compares against this party.
        GiveOldTicketData.SetEventName(CreatePartyOption._Instance.partyname);
        // The filled dictionary and ticket index go to DictionaryToString only when the cells were
        // recorded for a live player.
        if (CreatePartyOption._Instance.LivePlayer && addNewNumberInDict)
        {
            if (Tic == 1)
            {
                GiveOldTicketData.DictionaryToString(GiveOldTicketData.ticket_1, Tic);
            }
            else if (Tic == 2)
            {
                GiveOldTicketData.DictionaryToString(GiveOldTicketData.ticket_2, Tic);
            }
            else if (Tic == 3)
            {
                GiveOldTicketData.DictionaryToString(GiveOldTicketData.ticket_3, Tic);
            }
            else if (Tic == 4)
            {
                GiveOldTicketData.DictionaryToString(GiveOldTicketData.ticket_4, Tic);
            }
        }
    }

    /// <summary>
    /// Adds one unique random number to the column's list and re-sorts it. The upper bound of Next is
    /// exclusive, so the ranges are 1-9, 10-19 ... 70-79, and 80-90 for the last column. A range
    /// whose numbers are all in TotalBoardNo would keep the loop drawing forever.
    /// </summary>
    public void GenerateCard(int column)
    {
        if (column == 0)
        {
            drawnNumber = random.Next(1, 10);

            while (TotalBoardNo.Contains(drawnNumber))
            {
                drawnNumber = random.Next(1, 10);
            }
            // The number is registered globally before it joins the column, which keeps every
            // later draw on any ticket away from it.
            TotalBoardNo.Add(drawnNumber);
            number1.Add(drawnNumber);
            number1.Sort();
        }
        else if (column == 1)
        {
            drawnNumber = random.Next(10, 20);

            while (TotalBoardNo.Contains(drawnNumber))
            {
                drawnNumber = random.Next(10, 20);
            }
            TotalBoardNo.Add(drawnNumber);
            number2.Add(drawnNumber);
            number2.Sort();
        }
        else if (column == 2)
        {
            drawnNumber = random.Next(20, 30);

            while (TotalBoardNo.Contains(drawnNumber))
            {
                drawnNumber = random.Next(20, 30);
            }
            TotalBoardNo.Add(drawnNumber);
            number3.Add(drawnNumber);
            number3.Sort();
        }
        else if (column == 3)
        {
            drawnNumber = random.Next(30, 40);

            while (TotalBoardNo.Contains(drawnNumber))
            {
                drawnNumber = random.Next(30, 40);
            }
            TotalBoardNo.Add(drawnNumber);
            number4.Add(drawnNumber);
            number4.Sort();
        }
        else if (column == 4)
        {
            drawnNumber = random.Next(40, 50);



            while (TotalBoardNo.Contains(drawnNumber))
            {
                drawnNumber = random.Next(40, 50);
            }
            TotalBoardNo.Add(drawnNumber);
            number5.Add(drawnNumber);
            number5.Sort();
        }
        else if (column == 5)
        {
            drawnNumber = random.Next(50, 60);

            while (TotalBoardNo.Contains(drawnNumber))
            {
                drawnNumber = random.Next(50, 60);
            }
            TotalBoardNo.Add(drawnNumber);
            number6.Add(drawnNumber);
            number6.Sort();
        }
        else if (column == 6)
        {
            drawnNumber = random.Next(60, 70);

            while (TotalBoardNo.Contains(drawnNumber))
            {
                drawnNumber = random.Next(60, 70);
            }
            // Here the column list is appended before TotalBoardNo, unlike the earlier branches;
            // the result is the same.
            number7.Add(drawnNumber);
            TotalBoardNo.Add(drawnNumber);
            number7.Sort();
        }
        else if (column == 7)
        {
            drawnNumber = random.Next(70, 80);
            while (TotalBoardNo.Contains(drawnNumber))
            {
                drawnNumber = random.Next(70, 80);
            }
            number8.Add(drawnNumber);
            TotalBoardNo.Add(drawnNumber);
            number8.Sort();
        }
        else if (column == 8)
        {
            drawnNumber = random.Next(80, 91);
            while (TotalBoardNo.Contains(drawnNumber))
            {
                drawnNumber = random.Next(80, 91);
            }
            number9.Add(drawnNumber);
            TotalBoardNo.Add(drawnNumber);
            number9.Sort();
        }
        else { }
    }

    //to generate the cliam option in ticket
    private void TicketClaimGenerated()
    {
        // Takes the first fifteen Boardobj cells as three rows of five: indices 0 to 4 form the
        // top line, 5 to 9 the middle and 10 to 14 the bottom. Each pattern row therefore needs
        // exactly five stars, and fewer than fifteen cells throws.
        int cellIndex = 0;

        // add to the tOP_NUMBER,Middle_Line,Bottom_Line,Four_Corner
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 5; j++)
            {
                // This loop always runs exactly once, with rowCount equal to i.
                for (int rowCount = i; rowCount <= i; rowCount++)
                {
                    if (i == 0)
                    {
                        TopNumber.Add(Boardobj[cellIndex]);
                        cellIndex++;
                    }
                    if (i == 1)
                    {
                        MiddleLine.Add(Boardobj[cellIndex]);
                        cellIndex++;
                    }

                    if (i == 2)
                    {
                        BottomLine.Add(Boardobj[cellIndex]);
                        cellIndex++;
                    }
                }
            }
        }

        // to find the Four corners

        //to find the first col-0
        for (int i = 1; i <= 9; i++)
        {
            // Corners are found from placed text, not from Boardobj. The first filled top cell
            // from the left is added first, followed by the bottom-left, top-right and
            // bottom-right cells in that order.
            GameObject Column = transform.Find("NumbersPanel/Column" + i).gameObject;

            // A cell counts as filled when its "Number" child has non-empty text. A row with no
            // filled cell adds no corner, which leaves FourCorner with fewer than four entries.
            if (!string.IsNullOrEmpty(Column.transform.GetChild(0).transform.Find("Number").GetComponent<TextMeshProUGUI>().text))
            {
                FourCorner.Add(Column.transform.GetChild(0).gameObject);
                break;
            }
        }

        //to find the end col each card-0 then add
        for (int i = 1; i <= 9; i++)
        {
            GameObject Column = transform.Find("NumbersPanel/Column" + i).gameObject;
            // The left-to-right search again, this time on the bottom row, child index 2.
            if (!string.IsNullOrEmpty(Column.transform.GetChild(2).transform.Find("Number").GetComponent<TextMeshProUGUI>().text))
            {
                FourCorner.Add(Column.transform.GetChild(2).gameObject);
                break;
            }
        }

        // to find the last card-2 0
        for (int i = 9; i >= 1; i--)
        {
            GameObject Column = transform.Find("NumbersPanel/Column" + i).gameObject;
            // Searching from Column9 downward finds the rightmost filled cell in the top row.
            if (!string.IsNullOrEmpty(Column.transform.GetChild(0).transform.Find("Number").GetComponent<TextMeshProUGUI>().text))
            {
                FourCorner.Add(Column.transform.GetChild(0).gameObject);
                break;
            }
        }


        //to find the last col and card-2
        for (int i = 9; i >= 1; i--)
        {
            GameObject Column = transform.Find("NumbersPanel/Column" + i).gameObject;
            // The rightmost filled bottom cell completes the set as the fourth corner.
            if (!string.IsNullOrEmpty(Column.transform.GetChild(2).transform.Find("Number").GetComponent<TextMeshProUGUI>().text))
            {
                FourCorner.Add(Column.transform.GetChild(2).gameObject);
                break;
            }
        }
        //we get the four corner games




    }

    /// <summary>
    /// Shows the delete panel for a live player and wires its button to DeleteClaim, passing the
    /// number of tickets under the same parent.
    /// </summary>
    private void DeleteOldTicket(bool showPanel)
    {
        if (CreatePartyOption._Instance.LivePlayer && showPanel)
        {
            this.gameObject.GetComponent<CardNumberSelected>().DeleteBoardPanel.SetActive(true);
            // AddListener adds a new handler on every call, so repeated calls make one click run
            // DeleteClaim once per call.
            this.gameObject.GetComponent<CardNumberSelected>().DeleteBtn.onClick.AddListener(() =>
            {
                this.gameObject.GetComponent<CardNumberSelected>().DeleteClaim(transform.parent.childCount);

            });

            // Only for 2 to 4 total tickets is the message set. For one ticket, the panel opens
            // without a message or an automatic click.
            if (CreatePartyOption._Instance.myTotalTicket == 2 || CreatePartyOption._Instance.myTotalTicket == 3 || CreatePartyOption._Instance.myTotalTicket == 4)
            {
                if (GiveOldTicketData.ticket_1.Count == 0 && GiveOldTicketData.ticket_2.Count == 0 && GiveOldTicketData.ticket_3.Count == 0 && GiveOldTicketData.ticket_4.Count == 0)
                {
                    // No slot has stored cells, so the message is shown and the player must press
                    // the button.
                    this.gameObject.GetComponent<CardNumberSelected>().DeleteBoardText.text = "This ticket already deleted.";
                }
                else
                {
                    this.gameObject.GetComponent<CardNumberSelected>().DeleteBoardText.text = "This ticket already deleted.";
                    // Some slot still has stored cells, so the click fires at once and runs
                    // DeleteClaim through the listener just added.
                    this.gameObject.GetComponent<CardNumberSelected>().DeleteBtn.onClick.Invoke();
                }
            }
        }
    }
}
