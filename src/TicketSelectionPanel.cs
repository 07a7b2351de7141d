/*
 * Fills four ticket price labels and a table label when the panel starts. It then greys out and
 * disables every ticket button whose price is more than the player's silver chips, and shows that
 * ticket's add-money hint. Outside a party, prices come from a tier table keyed on the chip
 * balance. For a party creator or joiner, prices are one to four times the party's TicketValue.
 * OnDisable puts the original sprites and clickable buttons back. The button handlers pass the
 * chosen ticket to MainCanvas, open the coin store, or close the panel and, when returning home,
 * drop the server connection.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class TicketSelectionPanel : MonoBehaviour
{
    public GameObject Ticket1;
    public GameObject Ticket2;
    public GameObject Ticket3;
    public GameObject Ticket4;

    public TextMeshProUGUI Ticket1Cost;
    public TextMeshProUGUI Ticket2Cost;
    public TextMeshProUGUI Ticket3Cost;
    public TextMeshProUGUI Ticket4Cost;

    public TextMeshProUGUI PlayingLevel;

    public Sprite DisableImg;

    public GameObject AddMoneyText1, AddMoneyText2, AddMoneyText3, AddMoneyText4;

    /// <summary>
    /// Read by index 0 to 3 in OnDisable, so it needs at least four entries; entry i restores
    /// Ticket(i+1).
    /// </summary>
    public Sprite[] TicketsOriginalImg;

    private void Start()
    {
        if (Ticket1 != null && Ticket2 != null && Ticket3 != null && Ticket4 != null)
        {
            // This balance only picks the tier; the affordability checks below read
            // CoinsManager.GetSilverChips again.
            int TotalCoins = CoinsManager.GetSilverChips();
            if (!CreatePartyOption._Instance.PartyCreator && !CreatePartyOption._Instance.PartyJoiner)
            {
                if (Ticket1Cost != null && Ticket2Cost != null && Ticket3Cost != null && Ticket4Cost != null && PlayingLevel != null)
                {
                    // Tiers are upper-inclusive: 25000 chips falls in (10000, 30000], which gives
                    // level 2 with prices 3000/6000/9000/12000. A negative balance matches no
                    // branch, so the labels keep whatever text they already had.
                    if (TotalCoins >= 0 && TotalCoins <= 10000)
                    {
                        Ticket1Cost.text = "1000";
                        Ticket2Cost.text = "2000";
                        Ticket3Cost.text = "3000";
                        Ticket4Cost.text = "4000";
                        PlayingLevel.text = "Playing at level 1 table";
                    }
                    else if (TotalCoins > 10000 && TotalCoins <= 30000)
                    {
                        Ticket1Cost.text = "3000";
                        Ticket2Cost.text = "6000";
                        Ticket3Cost.text = "9000";
                        Ticket4Cost.text = "12000";
                        PlayingLevel.text = "Playing at level 2 table";
                    }
                    else if (TotalCoins > 30000 && TotalCoins <= 60000)
                    {
                        Ticket1Cost.text = "5000";
                        Ticket2Cost.text = "10000";
                        Ticket3Cost.text = "15000";
                        Ticket4Cost.text = "20000";
                        PlayingLevel.text = "Playing at level 3 table";
                    }
                    else if (TotalCoins > 60000 && TotalCoins <= 100000)
                    {
                        Ticket1Cost.text = "10000";
                        Ticket2Cost.text = "20000";
                        Ticket3Cost.text = "30000";
                        Ticket4Cost.text = "40000";
                        PlayingLevel.text = "Playing at level 4 table";
                    }
                    else if (TotalCoins > 100000)
                    {
                        Ticket1Cost.text = "20000";
                        Ticket2Cost.text = "40000";
                        Ticket3Cost.text = "60000";
                        Ticket4Cost.text = "80000";
                        PlayingLevel.text = "Playing at level 5 table";
                    }
                }
                else
                {
                    Debug.Log("ticketcost obj or playinglevel is NULL");
                }
            }
            else
            {
                // With a TicketValue of 500, the four labels read 500, 1000, 1500 and 2000.
                Ticket1Cost.text = "" + CreatePartyOption._Instance.TicketValue;
                Ticket2Cost.text = "" + (CreatePartyOption._Instance.TicketValue * 2);
                Ticket3Cost.text = "" + (CreatePartyOption._Instance.TicketValue * 3);
                Ticket4Cost.text = "" + (CreatePartyOption._Instance.TicketValue * 4);
                // Shows partyname without its first ten characters; a name shorter than ten
                // characters makes Substring throw.
                PlayingLevel.text = CreatePartyOption._Instance.partyname.Substring(10);
            }
            // Prices are parsed back from the label text, so the checks below work the same for
            // the tier branch and the party branch.
            int T1Cost=int.Parse(Ticket1Cost.text);
            int T2Cost = int.Parse(Ticket2Cost.text);
            int T3Cost = int.Parse(Ticket3Cost.text);
            int T4Cost = int.Parse(Ticket4Cost.text);
            if (AddMoneyText1 != null && AddMoneyText2 != null && AddMoneyText3 != null && AddMoneyText4 != null && DisableImg != null)
            {
                // The comparison is strict, so a balance equal to the price keeps that ticket
                // usable. For example, 2000 chips at level 1 leaves tickets 1 and 2 enabled and
                // disables 3 and 4.
                if (CoinsManager.GetSilverChips() < T1Cost)
                {
                    // The Image is taken from the same GameObject as the Button. Disabling only
                    // the Button component blocks clicks while the ticket stays visible with
                    // DisableImg.
                    Ticket1.GetComponent<Button>().GetComponent<Image>().sprite = DisableImg;
                    Ticket1.GetComponent<Button>().enabled = false;
                    AddMoneyText1.SetActive(true);
                }
                if (CoinsManager.GetSilverChips() < T2Cost)
                {
                    Ticket2.GetComponent<Button>().GetComponent<Image>().sprite = DisableImg;
                    Ticket2.GetComponent<Button>().enabled = false;
                    AddMoneyText2.SetActive(true);
                }
                if (CoinsManager.GetSilverChips() < T3Cost)
                {
                    Ticket3.GetComponent<Button>().GetComponent<Image>().sprite = DisableImg;
                    Ticket3.GetComponent<Button>().enabled = false;
                    AddMoneyText3.SetActive(true);
                }
                if (CoinsManager.GetSilverChips() < T4Cost)
                {
                    Ticket4.GetComponent<Button>().GetComponent<Image>().sprite = DisableImg;
                    Ticket4.GetComponent<Button>().enabled = false;
                    AddMoneyText4.SetActive(true);
                }
            }
            else
            {
                Debug.Log("Add Money or DisableImg is NULL");
            }
        }
        else
        {
            Debug.Log("ticket object is NULL");
        }
    }
    /// <summary>
    /// Only the ticket objects are null-checked here, so the AddMoneyText fields and
    /// TicketsOriginalImg must also be assigned. Every ticket is restored whether or not Start
    /// disabled it.
    /// </summary>
    private void OnDisable()
    {
        if (Ticket1 != null && Ticket2 != null && Ticket3 != null && Ticket4 != null)
        {
            Ticket1.GetComponent<Button>().GetComponent<Image>().sprite = TicketsOriginalImg[0];
            Ticket1.GetComponent<Button>().enabled = true;
            AddMoneyText1.SetActive(false);

            Ticket2.GetComponent<Button>().GetComponent<Image>().sprite = TicketsOriginalImg[1];
            Ticket2.GetComponent<Button>().enabled = true;
            AddMoneyText2.SetActive(false);

            Ticket3.GetComponent<Button>().GetComponent<Image>().sprite = TicketsOriginalImg[2];
            Ticket3.GetComponent<Button>().enabled = true;
            AddMoneyText3.SetActive(false);

            Ticket4.GetComponent<Button>().GetComponent<Image>().sprite = TicketsOriginalImg[3];
            Ticket4.GetComponent<Button>().enabled = true;
            AddMoneyText4.SetActive(false);
        }
        else
        {
            Debug.Log("ticket object is NULL");
        }
    }
    /// <summary>
    /// Deactivating the panel first runs OnDisable, so the buttons are restored before the store
    /// dialog opens.
    /// </summary>
    public void AddMoney()
    {
        gameObject.SetActive(false);
        DialogLoader._Instance.LoadSilverCoinStoreDialog();
        MainCanvas._Instance.moveMiddlePanel(true);
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so the rest of this method still runs. The
    /// disconnect happens only when BackReason is "Home" and an open connection exists. self_left
    /// is set before Disconnect is called, and both party flags are cleared afterwards.
    /// </summary>
    public void Back()
    {
        Destroy(gameObject);
        if(CreatePartyOption.BackReason=="Home")
        {
            MainCanvas._Instance.moveMiddlePanel(true);
          if(Serversidecoding.pioconnection!=null){
            if (Serversidecoding.pioconnection.Connected)
            {
                Serversidecoding._Instance.self_left = true;
                Serversidecoding.pioconnection.Disconnect();
                CreatePartyOption._Instance.PartyCreator = false;
                CreatePartyOption._Instance.PartyJoiner = false;
            }
          }
        }
    }

    /// <summary>
    /// Each TickeN handler passes the object the EventSystem reports as selected, normally the
    /// button just clicked, to the matching MainCanvas method.
    /// </summary>
    public void Ticke1()
    {
        MainCanvas._Instance.Ticket1(UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject);
    }

    public void Ticke2()
    {
        MainCanvas._Instance.Ticket2(UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject);
    }

    public void Ticke3()
    {
        MainCanvas._Instance.Ticket3(UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject);
    }

    public void Ticke4()
    {
        MainCanvas._Instance.Ticket4(UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject);
    }
}
