using System.Collections.Generic;
using UnityEngine;

// On each player row of Prefab/FriendPanel: the called numbers that are on that player's ticket.
public class PlayerInfo : MonoBehaviour
{
    public List<int> TicketNumbers = new List<int>(); // a computer opponent's ticket
    public List<int> MatchedNumbers = new List<int>();

    public void CheckNumberForClaim(int number)
    {
        if (TicketNumbers.Count == 0 && gameObject.tag == "DummyPlayer")
            DrawTicket();
        if (TicketNumbers.Contains(number) && !MatchedNumbers.Contains(number))
            MatchedNumbers.Add(number);
    }

    // 15 numbers as a real ticket has them: a pattern's '*' cells, each column from its range (1-9, 10-19 .. 80-90).
    void DrawTicket()
    {
        TextAsset pattern = Resources.Load("Patterns/Pattern" + Random.Range(1, 11)) as TextAsset;
        string[] rows = pattern.text.Split('\n');
        for (int c = 0; c < 9; c++)
        {
            int low = c == 0 ? 1 : c * 10, high = c == 8 ? 90 : c * 10 + 9;
            int cells = 0;
            for (int r = 0; r < rows.Length && r < 3; r++)
                if (c < rows[r].Length && rows[r][c] == '*') cells++;
            List<int> column = new List<int>();
            while (column.Count < cells)
            {
                int n = Random.Range(low, high + 1);
                if (!column.Contains(n)) column.Add(n);
            }
            TicketNumbers.AddRange(column);
        }
    }
}
