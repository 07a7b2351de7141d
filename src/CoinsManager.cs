/*
 * Keeps the player's golden and silver chip counts in static fields and forwards chip changes to
 * PlayerIO_PlayerInfo. setChips is the one method here that writes both cached counts; it also
 * saves them to PlayerPrefs and refreshes the upcoming-party list. The add and minus methods pass
 * the change on without updating the cached counts, and each does nothing until
 * LoadingScript.player is set. GetClaimAmount computes a claim's payout from the ticket pool.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

using TMPro;
using PlayerIOClient;

public class CoinsManager : MonoBehaviour {

	public static CoinsManager _Instance;
	public static int GoldenCoins;
	public static int SilverCoins;


	// Use this for initialization
	void Start () {
		// The first instance survives scene loads; any later copy destroys its own GameObject, so
		// _Instance keeps pointing at the first.
		if(_Instance)
		{
			Destroy(gameObject);
		}
		else
		{
			_Instance=this;
			DontDestroyOnLoad(gameObject);
		}
	}

	[Obsolete]
	public static void loadInitialChip()
	{
		if(LoadingScript.player == null)
		{
			return;
		}

		// Sets the remote score to 10000; on success the player's details are sent and the
		// fetching dialog is closed, while an error is only logged.
		LoadingScript.player.OneScore.Set(10000,delegate(OneScoreValue score) {

            SetPlayerDetails();
			DialogLoader._Instance.CloseFetchingDataDialog();

			},delegate(PlayerIOError error) {

				Debug.Log(" Error Initial :"+error.Message);

		});

		// Runs right after the request is sent, without waiting for its callback, so the local
		// counts become 1000 golden and 10000 silver whatever the outcome.
		setChips(1000,10000);

	}

    private static void SetPlayerDetails(){
        string name = CreatePartyOption._Instance.GetPlayerName();
        string email = string.Empty;
        string facebookURl = string.Empty;
        // An email is sent only for Facebook logins; the URL argument is always passed empty.
        if(PlayerPrefs.GetString("LoggedIn") == "FB"){
            email = ProfileManager.currentUser.facebook_email;
        }
        PlayerIO_PlayerInfo._Instance.SetInitialPlayerChips(1000,10000,name,email,facebookURl);
    }

	public static void MinusGoldenChips(int coins)
	{
		if(LoadingScript.player == null)
		{
			return;
		}

		if(PlayerIO_PlayerInfo._Instance != null)
		{
			PlayerIO_PlayerInfo._Instance.SetPlayerMinusCoins(coins, "Golden");
		}
	}

	public static void AddGoldenChips(int coins)
	{
		if(LoadingScript.player == null)
		{
			return;
		}

		// A zero amount is raised to 1 before it is sent.
		if (coins == 0)
			coins = 1;

		if(PlayerIO_PlayerInfo._Instance != null)
		{
			PlayerIO_PlayerInfo._Instance.SetPlayerAddCoins(coins, "Golden");
		}
		// The label shows the cached count plus the added amount; GoldenCoins itself is not
		// changed here and keeps its old value until setChips runs.
		if(CoinStore._Instance != null && CoinStore._Instance.TotalGoldenCoin != null)
			CoinStore._Instance.TotalGoldenCoin.text = (GoldenCoins + coins).ToString();

	}

	public static void AddSilverChips(int coins)
	{
		if(LoadingScript.player == null)
		{
			return;
		}

		if (coins == 0)
			coins = 1;

		if(PlayerIO_PlayerInfo._Instance != null)
		{
			PlayerIO_PlayerInfo._Instance.SetPlayerAddCoins(coins, "Silver");
		}
		if(CoinStore._Instance != null && CoinStore._Instance.TotalSilverCoin != null)
			CoinStore._Instance.TotalSilverCoin.text = (SilverCoins + coins).ToString();
	}

	public static void MinusSilverChips(int coins)
	{
		if(LoadingScript.player == null)
		{
			return;
		}
			
		if(PlayerIO_PlayerInfo._Instance != null)
		{
			PlayerIO_PlayerInfo._Instance.SetPlayerMinusCoins(coins, "Silver");
		}
	}
	[Obsolete]
	public static void LoadBalance()
	{
		if(LoadingScript.player == null)
		{
			return;
		}

		string[] keys = new string[]{ LoadingScript.player.ConnectUserId };

        LoadingScript.player.OneScore.Load(keys, delegate (OneScoreValue[] scores) {

			// A stored score of 0 starts the initial grant, 1 keeps golden and sets silver to 0,
			// and any other score is taken as the silver count.
			if(scores[0].Score == 0)
			{
				loadInitialChip();

			}
			else if(scores[0].Score == 1)
			{
				PlayerIO_PlayerInfo._Instance.GetPlayerChips();
				setChips(GoldenCoins,0);
			}	
		else	
			{
				setChips(GoldenCoins, (scores[0].Score));	
				PlayerIO_PlayerInfo._Instance.GetPlayerChips();
			}


			

			} ,delegate(PlayerIOError error) {

				Debug.Log("load Error :" + error.Message);

		});
	

	}

	public static int GetGoldenChips()
	{
		
		
		return GoldenCoins;
	}
	public static int GetSilverChips()
	{
		return SilverCoins;
	}
	/// <summary>
	/// The payout is a percentage of the pool TicketCost × TotalTickets, minus a 20% commission,
	/// with integer division truncating at each step. For example, cost 100 and 10 tickets make
	/// 1000; FullHouse takes 30%, which is 300, the commission is 60, and the result is 240.
	/// Private and public parties use the same percentages, an unknown claim name returns 0, and
	/// CreatePartyOption._Instance must exist.
	/// </summary>
	public static int GetClaimAmount(int TicketCost, int TotalTickets, string ClaimName)
	{
		int claimShare=0;
		if(CreatePartyOption._Instance.isPrivateParty==true)
		{
			if(ClaimName == "EarlyFive")
			{
				claimShare =  TicketCost * TotalTickets * 10 / 100;
			}

			else if(ClaimName == "FourCorner")
			{
				claimShare =  TicketCost * TotalTickets * 12 / 100;
			}

			else if(ClaimName == "TopLine" || ClaimName == "MiddleLine" || ClaimName == "BottomLine")
			{
				claimShare = TicketCost * TotalTickets * 16 / 100;
			}
			else if(ClaimName == "FullHouse")
			{
				claimShare =  TicketCost * TotalTickets * 30 / 100;
			}
		}
		else
		{
			if(ClaimName == "EarlyFive")
			{
				claimShare =  TicketCost * TotalTickets * 10 / 100;
			}

			else if(ClaimName == "FourCorner")
			{
				claimShare =  TicketCost * TotalTickets * 12 / 100;
			}

			else if(ClaimName == "TopLine" || ClaimName == "MiddleLine" || ClaimName == "BottomLine")
			{
				claimShare = TicketCost * TotalTickets * 16 / 100;
			}
			else if(ClaimName == "FullHouse")
			{
				claimShare =  TicketCost * TotalTickets * 30 / 100;
			}
		}
		int AdminCommission=claimShare*20/100;
	
		return (claimShare-AdminCommission);
	}

	public static void setChips(int goldenChips, int silverChips)
	{
		GoldenCoins = goldenChips;
		SilverCoins = silverChips;
		PlayerPrefs.SetInt("SilverChips",SilverCoins);
		PlayerPrefs.SetInt("GoldenChips",GoldenCoins);
		// Each call refreshes an AllUpcomingPartiesList found in the scene, if there is one, so
		// its tickets follow the new counts.
		SetLiveEventTicket ();
	}

	private static void SetLiveEventTicket()
	{
		if(FindObjectOfType<AllUpcomingPartiesList>() != null)
		{
			FindObjectOfType<AllUpcomingPartiesList>().SetTicketBasedOnCoins (false);
		}
	}
		
}
