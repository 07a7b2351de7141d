/*
 * Keeps the player's last ticket state in static fields mirrored to PlayerPrefs: selected numbers,
 * up to four tickets, their patterns and the event name. Awake resets every static field, then
 * loads each key or creates it empty. While loading, it parses comma-separated numbers and
 * patterns and turns each ticket's JSON text into a string dictionary. The Set methods write
 * PlayerPrefs and the matching string field together, and DictionaryToString serializes a ticket
 * dictionary through them. ClearOldTicketsDictionary blanks all of this along with the player
 * fields on Serversidecoding._Instance. Because the state is static, any instance's Awake
 * overwrites it.
 */
using System.Collections.Generic;

using UnityEngine;

using System.Text;
using System.Linq;

using Facebook.MiniJSON;

public class GiveOldTicketData : MonoBehaviour
{

    /// <summary>
    /// Raw comma-separated text stored under SelectedNumber. selectedNumberList holds the parsed
    /// ints.
    /// </summary>
    public static string SelectedNumberList;

    /// <summary>
    /// JSON text of each ticket. ticket_1 to ticket_4 hold the parsed dictionaries.
    /// </summary>
    public static string Ticket1Number;
    public static string Ticket2Number;
    public static string Ticket3Number;
    public static string Ticket4Number;

    public static string TicketPattern;
    public static string EventName;

    public static List<int> selectedNumberList;
    public static Dictionary<string, string> ticket_1, ticket_2, ticket_3, ticket_4;

    public static int Ticket1Pattern, Ticket2Pattern, Ticket3Pattern, Ticket4Pattern;

    /// <summary>
    /// SelectedNoList is rebuilt in Awake from the stored numbers. TicketsPattern is only ever
    /// created empty in this code, and SetTicketPattern checks it before saving.
    /// </summary>
    public static StringBuilder TicketsPattern;
    public static StringBuilder SelectedNoList;

    void Awake()
    {

        TicketsPattern = new StringBuilder();
        SelectedNoList = new StringBuilder();
        SelectedNumberList = string.Empty;

        Ticket1Number = string.Empty;
        Ticket2Number = string.Empty;
        Ticket3Number = string.Empty;
        Ticket4Number = string.Empty;

        TicketPattern = string.Empty;
        EventName = string.Empty;

        Ticket1Pattern = 0;
        Ticket2Pattern = 0;
        Ticket3Pattern = 0;
        Ticket4Pattern = 0;

        ticket_1 = new Dictionary<string, string>();
        ticket_2 = new Dictionary<string, string>();
        ticket_3 = new Dictionary<string, string>();
        ticket_4 = new Dictionary<string, string>();

        selectedNumberList = new List<int>();

        // A missing key is created as an empty string, so after the first run every key exists and
        // later loads take the else branch.
        if (!PlayerPrefs.HasKey("SelectedNumber"))
        {
            PlayerPrefs.SetString("SelectedNumber", string.Empty);
            SelectedNumberList = string.Empty;

        }
        else
        {
            SelectedNumberList = PlayerPrefs.GetString("SelectedNumber");

            // Example: "5,12," splits to "5", "12" and "". The empty piece is skipped, giving [5,
            // 12] and rebuilding SelectedNoList as "5,12,". An empty stored string yields nothing,
            // and a piece that is not an integer makes int.Parse throw.
            string[] selectedNoString = SelectedNumberList.Split(',');

            if (selectedNoString.Length > 0)
            {

                foreach (string selectedno in selectedNoString)
                {
                    if (!string.IsNullOrEmpty(selectedno))
                    {
                        selectedNumberList.Add(int.Parse(selectedno));
                        SelectedNoList.Append(selectedno + ",");
                    }

                }
            }
        }

        if (!PlayerPrefs.HasKey("Ticket1Number"))
        {
            PlayerPrefs.SetString("Ticket1Number", string.Empty);
            Ticket1Number = string.Empty;

        }
        else
        {
            // Ticket1Number must be set before StringToDictionary(1) runs, because that method
            // reads the static field rather than a parameter.
            Ticket1Number = PlayerPrefs.GetString("Ticket1Number");

            ticket_1 = StringToDictionary(1);

        }

        if (!PlayerPrefs.HasKey("Ticket2Number"))
        {
            PlayerPrefs.SetString("Ticket2Number", string.Empty);
            Ticket2Number = string.Empty;

        }
        else
        {
            Ticket2Number = PlayerPrefs.GetString("Ticket2Number");
            ticket_2 = StringToDictionary(2);

        }

        if (!PlayerPrefs.HasKey("Ticket3Number"))
        {
            PlayerPrefs.SetString("Ticket3Number", string.Empty);
            Ticket3Number = string.Empty;

        }
        else
        {
            Ticket3Number = PlayerPrefs.GetString("Ticket3Number");
            ticket_3 = StringToDictionary(3);

        }

        if (!PlayerPrefs.HasKey("Ticket4Number"))
        {
            PlayerPrefs.SetString("Ticket4Number", string.Empty);
            Ticket4Number = string.Empty;

        }
        else
        {
            Ticket4Number = PlayerPrefs.GetString("Ticket4Number");
            ticket_4 = StringToDictionary(4);
        }

        if (!PlayerPrefs.HasKey("TicketPattern"))
        {
            PlayerPrefs.SetString("TicketPattern", string.Empty);
            TicketPattern = string.Empty;
        }
        else
        {
            TicketPattern = PlayerPrefs.GetString("TicketPattern");

            string[] TicketPatternString = TicketPattern.Split(',');

            if (TicketPatternString.Length > 0)
            {

                // PatternCount counts only non-empty pieces, so "3,,7" gives Ticket1Pattern 3 and
                // Ticket2Pattern 7. Pieces after the fourth are ignored.
                int PatternCount = 0;

                foreach (string patternNo in TicketPatternString)
                {
                    if (!string.IsNullOrEmpty(patternNo))
                    {
                        PatternCount++;

                        if (PatternCount == 1)
                        {
                            Ticket1Pattern = int.Parse(patternNo);
                        }
                        else if (PatternCount == 2)
                        {
                            Ticket2Pattern = int.Parse(patternNo);
                        }
                        else if (PatternCount == 3)
                        {
                            Ticket3Pattern = int.Parse(patternNo);
                        }
                        else if (PatternCount == 4)
                        {
                            Ticket4Pattern = int.Parse(patternNo);
                        }

                    }

                }
            }
        }

        if (!PlayerPrefs.HasKey("EventName"))
        {
            PlayerPrefs.SetString("EventName", string.Empty);
            EventName = string.Empty;
        }
        else
        {
            EventName = PlayerPrefs.GetString("EventName");
        }

    }

    public static void SetSelectedNo(string SelectedNo)
    {

        // Only the string is updated here. selectedNumberList and SelectedNoList are rebuilt from
        // it only in Awake.
        PlayerPrefs.SetString("SelectedNumber", SelectedNo);
        SelectedNumberList = SelectedNo;

    }


    public static void SetTicket1Number(string Ticket1No)
    {

        PlayerPrefs.SetString("Ticket1Number", Ticket1No);
        Ticket1Number = Ticket1No;
    }

    public static void SetTicket2Number(string Ticket2No)
    {

        PlayerPrefs.SetString("Ticket2Number", Ticket2No);
        Ticket2Number = Ticket2No;
    }

    public static void SetTicket3Number(string Ticket3No)
    {

        PlayerPrefs.SetString("Ticket3Number", Ticket3No);
        Ticket3Number = Ticket3No;
    }

    public static void SetTicket4Number(string Ticket4No)
    {

        PlayerPrefs.SetString("Ticket4Number", Ticket4No);
        Ticket4Number = Ticket4No;
    }

    public static void SetTicketPattern(string ticketPattern)
    {
        // Saves only when the shared TicketsPattern builder holds text; otherwise PlayerPrefs and
        // TicketPattern stay unchanged. The ticketPattern argument itself is not checked.
        if (!string.IsNullOrEmpty(TicketsPattern.ToString()))
        {
            PlayerPrefs.SetString("TicketPattern", ticketPattern);
            TicketPattern = ticketPattern;
        }
    }

    public static void SetEventName(string eventName)
    {

        PlayerPrefs.SetString("EventName", eventName);
        EventName = eventName;
    }

    /// <summary>
    /// Serializes a ticket dictionary to JSON and stores it through the matching SetTicketNumber
    /// method. A ticketNo outside 1 to 4 does nothing, and ticket_1 to ticket_4 are not updated
    /// here.
    /// </summary>
    public static void DictionaryToString(Dictionary<string, string> dictValue, int ticketNo)
    {

        if (ticketNo == 1)
        {
            SetTicket1Number(Json.Serialize(dictValue));
        }
        else if (ticketNo == 2)
        {
            SetTicket2Number(Json.Serialize(dictValue));
        }
        else if (ticketNo == 3)
        {
            SetTicket3Number(Json.Serialize(dictValue));
        }
        else if (ticketNo == 4)
        {
            SetTicket4Number(Json.Serialize(dictValue));
        }
    }

    //Returns ticket co-ordinates, converting ticket co-ordinates from string to dictionary
    public static Dictionary<string, string> StringToDictionary(int ticketNo)
    {

        // Returned empty when ticketNo is outside 1 to 4 or when the stored text is empty or "0".
        Dictionary<string, string> tempDictionary = new Dictionary<string, string>();

        if (ticketNo == 1 && !string.IsNullOrEmpty(Ticket1Number) && Ticket1Number != "0")
        {

            Dictionary<string, object> rowValue = Json.Deserialize(Ticket1Number) as Dictionary<string, object>;

            // MiniJSON yields object values, and ToString turns each into a string, so a number 7
            // becomes "7".
            tempDictionary = rowValue.ToDictionary(x => x.Key, x => x.Value.ToString());

        }
        else if (ticketNo == 2 && !string.IsNullOrEmpty(Ticket2Number) && Ticket2Number != "0")
        {

            Dictionary<string, object> rowValue = Json.Deserialize(Ticket2Number) as Dictionary<string, object>;

            tempDictionary = rowValue.ToDictionary(x => x.Key, x => x.Value.ToString());

        }
        else if (ticketNo == 3 && !string.IsNullOrEmpty(Ticket3Number) && Ticket3Number != "0")
        {

            Dictionary<string, object> rowValue = Json.Deserialize(Ticket3Number) as Dictionary<string, object>;

            tempDictionary = rowValue.ToDictionary(x => x.Key, x => x.Value.ToString());

        }
        else if (ticketNo == 4 && !string.IsNullOrEmpty(Ticket4Number) && Ticket4Number != "0")
        {

            Dictionary<string, object> rowValue = Json.Deserialize(Ticket4Number) as Dictionary<string, object>;

            tempDictionary = rowValue.ToDictionary(x => x.Key, x => x.Value.ToString());

        }
        return tempDictionary;
    }

    /// <summary>
    /// Logs the raw JSON text of the four tickets, not the parsed dictionaries.
    /// </summary>
    public void DisplayTicketData()
    {

        Debug.Log("Ticket1Number : " + Ticket1Number);
        Debug.Log("Ticket2Number : " + Ticket2Number);
        Debug.Log("Ticket3Number : " + Ticket3Number);
        Debug.Log("Ticket4Number : " + Ticket4Number);
    }


    public static void ClearOldTicketsDictionary()
    {
        // Keys are set to empty rather than deleted, so the next Awake finds them and loads empty
        // values.
        PlayerPrefs.SetString("SelectedNumber", string.Empty);
        PlayerPrefs.SetString("Ticket1Number", string.Empty);
        PlayerPrefs.SetString("Ticket2Number", string.Empty);
        PlayerPrefs.SetString("Ticket3Number", string.Empty);
        PlayerPrefs.SetString("Ticket4Number", string.Empty);

        PlayerPrefs.SetString("TicketPattern", string.Empty);
        PlayerPrefs.SetString("EventName", string.Empty);

        SelectedNumberList = string.Empty;
        Ticket1Number = string.Empty;
        Ticket2Number = string.Empty;
        Ticket3Number = string.Empty;
        Ticket4Number = string.Empty;
        TicketPattern = string.Empty;
        EventName = string.Empty;

        // New builders replace the old ones, while the dictionaries and the list are cleared in
        // place. Code holding references to those collections therefore sees them empty.
        TicketsPattern = new StringBuilder();
        SelectedNoList = new StringBuilder();

        ticket_1.Clear();
        ticket_2.Clear();
        ticket_3.Clear();
        ticket_4.Clear();

        Ticket1Pattern = 0;
        Ticket2Pattern = 0;
        Ticket3Pattern = 0;
        Ticket4Pattern = 0;

        selectedNumberList.Clear();

        // Also blanks the player and player-name fields on Serversidecoding._Instance, so that
        // instance must exist when this runs.
        Serversidecoding._Instance.EarlyPlayer = string.Empty;
        Serversidecoding._Instance.FourPlayer = string.Empty;
        Serversidecoding._Instance.TopPlayer = string.Empty;
        Serversidecoding._Instance.MiddlePlayer = string.Empty;
        Serversidecoding._Instance.BottomPlayer = string.Empty;
        Serversidecoding._Instance.FullPlayer = string.Empty;

        Serversidecoding._Instance.EarlyPlayerName = string.Empty;
        Serversidecoding._Instance.FourPlayerName = string.Empty;
        Serversidecoding._Instance.TopPlayerName = string.Empty;
        Serversidecoding._Instance.MiddlePlayerName = string.Empty;
        Serversidecoding._Instance.BottomPlayerName = string.Empty;
        Serversidecoding._Instance.FullPlayerName = string.Empty;

    }

}
