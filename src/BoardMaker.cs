using System.Collections;
using UnityEngine;

// Game scene: builds the player's ticket boards under the board list.
public class BoardMaker : MonoBehaviour
{
    public static BoardMaker _Instance;
    public Transform BoardList; // content of the boards' scroll view

    void Start()
    {
        _Instance = this;
        StartCoroutine(CreateBoard());
    }

    // One board per step, named "TicketBoard1".."TicketBoard4" (CardNumberSelected reads the number after the prefix).
    public IEnumerator CreateBoard()
    {
        for (int i = 1; i <= CreatePartyOption._Instance.myTotalTicket; i++)
        {
            GameObject board = Instantiate(Resources.Load("Prefab/TicketBoard"), BoardList) as GameObject;
            board.name = "TicketBoard" + i;
            board.transform.localScale = Vector3.one;
            yield return null;
        }
    }
}
