/*
 * Toggles a ticket's claim panel open or closed when its claim button is tapped, swaps the board
 * sprite between its normal and full variant, and then repositions the ticket list.
 * ShowTicketClaim flips the panelClosed flag and, on opening, starts setTicketPosition. That
 * coroutine reads how many tickets sit under the shared content parent and, through IsTicketOpen,
 * which other tickets already have their claim panel open, and from these picks a scrollbar value.
 * With two boards, scrolling is switched on only while a panel is open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ChangePanelSize : MonoBehaviour {

	/// <summary>
	/// Parent of this board, set in Start; its children are the tickets, in order, which
	/// setTicketPosition counts and IsTicketOpen indexes.
	/// </summary>
	GameObject content;
	public GameObject ClaimPanel;

	public Sprite Green_Board;
	public Sprite Blue_Board;
	public Sprite Green_Board_Full;
	public Sprite Blue_Board_Full;
	/// <summary>
	/// True while the claim panel is hidden; each ShowTicketClaim call flips it, so calls alternate
	/// between opening and closing.
	/// </summary>
	bool panelClosed = true;

	// Use this for initialization
	void Start () {

		content = gameObject.transform.parent.gameObject;
	}

	public void ShowTicketClaim()
	{
		if(SoundManager._Instance)
		{
			SoundManager._Instance.buttonTapMusic();
		}
		if (panelClosed) {
			ClaimPanel.SetActive (true);
			// The colour is kept by checking the current sprite's name: a name starting with Green
			// takes the green sprites, and any other name takes the blue ones.
			if (gameObject.GetComponent<Image> ().sprite.name.StartsWith ("Green")) {
				gameObject.GetComponent<Image> ().sprite = Green_Board_Full;
			}
			else {
				gameObject.GetComponent<Image>().sprite = Blue_Board_Full;
			}
			panelClosed = false;
			// With exactly two boards, scrolling and the scroll buttons are enabled while a panel
			// is open and disabled again when it closes.
			if(CardNumberSelected.boardCount == 2)
			{
				ScrollManager.AllowingScroll = true;
				ScrollManager._Instance.SetScrollButtonsActive(true);
			}
			// The tapped button is taken from the EventSystem's current selection, so this relies
			// on the claim button still being selected; its label later decides the scroll target.
			StartCoroutine (setTicketPosition (content.transform.childCount,EventSystem.current.currentSelectedGameObject));
		} else {
			ClaimPanel.SetActive (false);
			if (gameObject.GetComponent<Image> ().sprite.name.StartsWith ("Green")) {
				gameObject.GetComponent<Image> ().sprite = Green_Board;
			} else {
				gameObject.GetComponent<Image> ().sprite = Blue_Board;
			}
			panelClosed = true;
			if(CardNumberSelected.boardCount == 2)
			{
				ScrollManager.AllowingScroll = false;
				ScrollManager._Instance.SetScrollButtonsActive(false);
			}
		}

	}

	IEnumerator setTicketPosition(int ticketCount,GameObject btn) {
		// The coroutine belongs to this MonoBehaviour, so nothing below runs if this object is
		// disabled or destroyed during the wait.
		yield return new WaitForSeconds (.1f);
		// Looked up by name under GameManager's boards object; if no child is named Scrollbar
		// Vertical, the .gameObject access throws.
		GameObject ScrollBar = GameManager._Instance.BoardsObject.transform.Find("Scrollbar Vertical").gameObject;
		// A lone ticket is not scrolled; the content is moved to a fixed local y of 235 instead.
		if(ticketCount == 1)	{
			content.transform.localPosition = new Vector3(content.transform.localPosition.x, 235f,0);
		}
		else if(ticketCount == 2) {
			// Ticket 1 sets value 1 and the last ticket sets 0, the two ends of the scrollbar; a
			// label that matches no case leaves the scrollbar unchanged.
			if (btn.GetComponentInChildren<TextMeshProUGUI> ().text == "Ticket 1 Claim") {
				ScrollBar.GetComponent<Scrollbar> ().value = 1;
			} else if (btn.GetComponentInChildren<TextMeshProUGUI> ().text == "Ticket 2 Claim") {
				ScrollBar.GetComponent<Scrollbar> ().value = 0;
			}

		}
		else if(ticketCount == 3) {
			if (btn.GetComponentInChildren<TextMeshProUGUI> ().text == "Ticket 1 Claim") {
				ScrollBar.GetComponent<Scrollbar> ().value = 1;
			} else if (btn.GetComponentInChildren<TextMeshProUGUI> ().text == "Ticket 2 Claim") {
				// The middle ticket's value depends on which neighbours are also open: tickets 1
				// and 3 open gives 0.5, only 1 gives 0.33, neither gives 0.5, and only 3 gives
				// 0.66.
				if(IsTicketOpen(1) && IsTicketOpen(3)) {
					ScrollBar.GetComponent<Scrollbar> ().value = 0.50f;
				} else if(IsTicketOpen(1)) {
					ScrollBar.GetComponent<Scrollbar> ().value = 0.33f;
				} else if(!IsTicketOpen(1) && !IsTicketOpen(3)) {
					ScrollBar.GetComponent<Scrollbar> ().value = 0.5f;
				} else {
					ScrollBar.GetComponent<Scrollbar> ().value = 0.66f;
				}
			} else if (btn.GetComponentInChildren<TextMeshProUGUI> ().text == "Ticket 3 Claim") {
				ScrollBar.GetComponent<Scrollbar> ().value = 0;
			}
		}
		else if(ticketCount == 4) {
			if (btn.GetComponentInChildren<TextMeshProUGUI> ().text == "Ticket 1 Claim") {
				ScrollBar.GetComponent<Scrollbar> ().value = 1;
			} else if (btn.GetComponentInChildren<TextMeshProUGUI> ().text == "Ticket 2 Claim") {
				// Conditions are tested top to bottom and the first match wins; for example, 1, 3
				// and 4 all open or all closed gives 0.67, while 1 closed with 3 and 4 open gives
				// 0.8.
				if((IsTicketOpen(1) && IsTicketOpen(3) && IsTicketOpen(4)) || (!IsTicketOpen(1) && !IsTicketOpen(3) && !IsTicketOpen(4))) {
					ScrollBar.GetComponent<Scrollbar> ().value = 0.67f;
				}
				else if(!IsTicketOpen(1) && IsTicketOpen(3) && IsTicketOpen(4)) {
					ScrollBar.GetComponent<Scrollbar> ().value = 0.8f;
				}
				else if((!IsTicketOpen(1) && IsTicketOpen(3)) || (!IsTicketOpen(1) && !IsTicketOpen(3) && IsTicketOpen(4))) {
					ScrollBar.GetComponent<Scrollbar> ().value = 0.75f;
				}
				else if((IsTicketOpen(1) && IsTicketOpen(4)) || (IsTicketOpen(1) && IsTicketOpen(3))) {
					ScrollBar.GetComponent<Scrollbar> ().value = 0.60f;
				}
				else if(IsTicketOpen(1) && IsTicketOpen(3)) {
					ScrollBar.GetComponent<Scrollbar> ().value = .33f;
				}
				else if(IsTicketOpen(1)) {
					ScrollBar.GetComponent<Scrollbar> ().value = 0.50f;
				}
			} else if (btn.GetComponentInChildren<TextMeshProUGUI> ().text == "Ticket 3 Claim") {
				// The same first-match order applies for ticket 3: 1, 2 and 4 all open or all
				// closed gives 0.33, 2 and 4 open with 1 closed gives 0.40, and only 1 open falls
				// through to 0.25.
				if((IsTicketOpen(1) && IsTicketOpen(2) && IsTicketOpen(4)) || (!IsTicketOpen(1) && !IsTicketOpen(2) && !IsTicketOpen(4))) {
					ScrollBar.GetComponent<Scrollbar> ().value = 0.33f;
				}
				else if(IsTicketOpen(2) && IsTicketOpen(4)) {
					ScrollBar.GetComponent<Scrollbar> ().value = 0.40f;
				}
				else if(!IsTicketOpen(1) && !IsTicketOpen(2) && IsTicketOpen(4)) {
					ScrollBar.GetComponent<Scrollbar> ().value = 0.50f;
				}
				else if(!IsTicketOpen(1) && IsTicketOpen(3) && IsTicketOpen(4)) {
					ScrollBar.GetComponent<Scrollbar> ().value = 0.80f;
				}
				else if(IsTicketOpen(1) && IsTicketOpen(2)) {
					ScrollBar.GetComponent<Scrollbar> ().value = 0.20f;
				}
				else if(IsTicketOpen(1) && IsTicketOpen(4)) {
					ScrollBar.GetComponent<Scrollbar> ().value = 0.40f;
				}
				else if(IsTicketOpen(1) || IsTicketOpen(2)) {
					ScrollBar.GetComponent<Scrollbar> ().value = 0.25f;
				}
				else if((!IsTicketOpen(1) && IsTicketOpen(3)) || (!IsTicketOpen(1) && !IsTicketOpen(3) && IsTicketOpen(4))) {
					ScrollBar.GetComponent<Scrollbar> ().value = 0.75f;
				}
				else if((IsTicketOpen(1) && IsTicketOpen(4)) || (IsTicketOpen(1) && IsTicketOpen(3))) {
					ScrollBar.GetComponent<Scrollbar> ().value = 0.60f;
				}
			} else if (btn.GetComponentInChildren<TextMeshProUGUI> ().text == "Ticket 4 Claim") {
				ScrollBar.GetComponent<Scrollbar> ().value = 0;
			}
		}
	}

	/// <summary>
	/// Looks up the ticket by its 1-based position under content and reports whether its ClaimPanel
	/// child is active; a position past the child count, or a ticket without a ClaimPanel child,
	/// throws.
	/// </summary>
	bool IsTicketOpen(int ticketNo) {
		GameObject go = content.transform.GetChild (ticketNo - 1).gameObject;
		if (go.transform.Find ("ClaimPanel").gameObject.activeSelf) {
			return true;
		}
		return false;
	}
}
