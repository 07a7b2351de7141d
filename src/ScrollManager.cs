/*
 * Shows or hides the up and down arrows for the Scrollbar on this GameObject and jumps it to
 * either end. Start decides, from the player's ticket count, a static flag that ScrollBoard reads
 * later along with the board count.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollManager : MonoBehaviour {

    public static ScrollManager _Instance;
    public GameObject ScrollUp;
    public GameObject ScrollDown;
    public static bool AllowingScroll;

	// Use this for initialization
	void Start () {
        _Instance = this;
        // With 2 tickets the flag is false and both arrows start hidden; with 3 or more they keep
        // their scene state.
        if (CreatePartyOption._Instance.myTotalTicket >= 3) 
            AllowingScroll = true;
        else
        {
            AllowingScroll = false;
            ScrollUp.SetActive(false);
            ScrollDown.SetActive(false);
        }
    }

    public void ScrollBoard()
    {
        // Either three boards or an allowing ticket count enables the arrows.
        if (CardNumberSelected.boardCount >= 3 || AllowingScroll)
        {
            // At value 0 only the up arrow shows, at 1 only the down arrow, and anywhere between
            // both, matching the ends set by the two button handlers.
            if (gameObject.GetComponent<Scrollbar>().value <= 0.0f)
            {
                ScrollUp.SetActive(true);
                ScrollDown.SetActive(false);
            }
            else if (gameObject.GetComponent<Scrollbar>().value >= 1.0f)
            {
                ScrollDown.SetActive(true);
                ScrollUp.SetActive(false);
            }
            else
            {
                ScrollUp.SetActive(true);
                ScrollDown.SetActive(true);
            }
        }
        else if(!AllowingScroll)
        {
            // Reached only with fewer than three boards and scrolling not allowed, so both arrows
            // hide.
            ScrollUp.SetActive(false);
            ScrollDown.SetActive(false);
        }
    }

    public void ScrollUpButton()
    {
        gameObject.GetComponent<Scrollbar>().value = 1f;
    }
    public void ScrollDownButton()
    {
        gameObject.GetComponent<Scrollbar>().value = 0f;
    }
    

    public void SetScrollButtonsActive(bool active)
    {
        ScrollDown.SetActive(active);
        ScrollUp.SetActive(active);
    }

}
