/*
 * Creates UI dialogs and panels at runtime: each Load method loads a prefab by its path under a
 * Resources folder, instantiates it and parents it under the scene object named MainCanvas. A few
 * Close methods destroy an instance found by its "(Clone)" name. Start keeps one instance alive
 * across scene loads and publishes it through the static _Instance, which callers use to reach the
 * Load methods. Most Load methods then reset local scale and, where they take arguments, fill
 * named child text or image components, so prefabs must contain the exact child paths looked up
 * here.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;

public class DialogLoader : MonoBehaviour
{
    /// <summary>
    /// Set by the first DialogLoader to run Start and null until then, so a caller that reads it
    /// earlier gets null.
    /// </summary>
    public static DialogLoader _Instance = null;

    /// <summary>
    /// Static flags, so their values are shared by every instance and survive scene loads whichever
    /// DialogLoader object is kept.
    /// </summary>
    public static bool GameStarted = true;
    public static bool NeedFbLogin = false;

    void Start()
    {
        // UnityEngine.Object converts to false once destroyed, so only a live earlier instance
        // counts. A scene that holds its own DialogLoader and is loaded again brings a second
        // copy, and that copy destroys itself here, leaving the first in place.
        if (_Instance)
        {
            Destroy(gameObject);
            return;
        }
        _Instance = this;

        // Keeps the surviving instance across scene loads so _Instance stays valid; a duplicate
        // returns before reaching this call.
        DontDestroyOnLoad(gameObject);
    }
   
    public void LoadHelpDialog()
    {
        // The as-cast yields null when the loaded object is not a GameObject, and the check below
        // then skips all setup.
        GameObject HelpDialog = Instantiate(Resources.Load("Dialogs/HelpDialog")) as GameObject;

        if (HelpDialog != null)
        {
            // Passing false to SetParent keeps the prefab's local position, rotation and scale
            // relative to MainCanvas instead of preserving world placement. GameObject.Find
            // returns only active objects, so without an active MainCanvas this line throws a
            // NullReferenceException.
            HelpDialog.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
            // Forces scale 1 after reparenting, so the dialog appears at its authored size
            // whatever scale its root was saved with.
            HelpDialog.transform.localScale = Vector3.one;
        }
    }

    public void LoadPlayGuestDialog()
    {
        GameObject PlayGuestDialog = Instantiate(Resources.Load("Dialogs/PlayContinueDialog")) as GameObject;

        if (PlayGuestDialog != null)
        {
            PlayGuestDialog.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
            PlayGuestDialog.transform.localScale = Vector3.one;
        }
    }

    public void LoadLanguageDialog()
    {
        GameObject LanguageDialog = Instantiate(Resources.Load("Dialogs/SelectLanguage")) as GameObject;

        if (LanguageDialog != null)
        {
            LanguageDialog.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
            LanguageDialog.transform.localScale = Vector3.one;
        }
    }

    public void LoadSettingDialog()
    {
        GameObject SettingDialog = Instantiate(Resources.Load("Dialogs/SettingDialog")) as GameObject;

        if (SettingDialog != null)
        {
            SettingDialog.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
            SettingDialog.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Each child path must exist under the instance, or Find returns null and the chained
    /// GetComponent call throws. Balances use int.ToString, so 1500 shows as "1500" with no
    /// grouping.
    /// </summary>
    public void LoadPlayerInfoDialog(Sprite playerImage,string playerName,int silverCOin,int goldenCoin)
    {
        GameObject PlayerInfoDialog = Instantiate(Resources.Load("Dialogs/PlayerInfoDialog")) as GameObject;

        if (PlayerInfoDialog != null)
        {
            PlayerInfoDialog.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
            PlayerInfoDialog.transform.localScale = Vector3.one;
            PlayerInfoDialog.transform.Find("Dialog/ProfilePicture").GetComponent<Image>().sprite = playerImage;
            PlayerInfoDialog.transform.Find("Dialog/PlayerName").GetComponent<TextMeshProUGUI>().text = playerName;
            PlayerInfoDialog.transform.Find("Dialog/SilverCoin/Balance").GetComponent<TextMeshProUGUI>().text = silverCOin.ToString();
            PlayerInfoDialog.transform.Find("Dialog/GoldenCoin/Balance").GetComponent<TextMeshProUGUI>().text = goldenCoin.ToString();
        }
    }

    public void LoadResultDialog()
    {
        // Opens only while the scene at build index 3 is active and no copy exists yet. Unity
        // names an instance after its prefab plus "(Clone)", so repeated calls add at most one
        // result dialog.
        if(SceneManager.GetActiveScene().buildIndex == 3 && GameObject.Find("ResultDialog(Clone)") == null)
        {
            GameObject ResultDialog = Instantiate(Resources.Load("Dialogs/ResultDialog")) as GameObject;

            if (ResultDialog != null)
            {
                ResultDialog.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
                ResultDialog.transform.localScale = Vector3.one;
            }
        }
        
    }

    public void LoadLoadingScreen()
    {
        GameObject LoadingDialog = Instantiate(Resources.Load("Dialogs/LoadingPanel")) as GameObject;

        if (LoadingDialog != null)
        {
            LoadingDialog.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
            LoadingDialog.transform.localScale = Vector3.one;
        }
    }
    /// <summary>
    /// Destroys a single LoadingPanel instance found by its clone name, so two LoadLoadingScreen
    /// calls need two closes. Destroy takes effect at the end of the frame, so a second call in the
    /// same frame can find the same panel again.
    /// </summary>
    public void CloseLoadingScreen()
    {
        if (GameObject.Find("LoadingPanel(Clone)") != null)
        {
            Destroy(GameObject.Find("LoadingPanel(Clone)"));
        }
    }

    public void LoadQuiteGameDialog()
    {
        GameObject QuitGameDialog = Instantiate(Resources.Load("Dialogs/QuitGame")) as GameObject;

        if (QuitGameDialog != null)
        {
            QuitGameDialog.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
            QuitGameDialog.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Uses the QuitZensavik prefab instead of QuitGame; the steps match LoadQuiteGameDialog.
    /// </summary>
    public void LoadQuitZensavikDialog()
    {
        GameObject QuitGameDialog = Instantiate(Resources.Load("Dialogs/QuitZensavik")) as GameObject;

        if (QuitGameDialog != null)
        {
            QuitGameDialog.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
            QuitGameDialog.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// There is no existing-instance check here, so each call stacks another store dialog over any
    /// already open.
    /// </summary>
    public void LoadSilverCoinStoreDialog()
    {
        GameObject SilverCoinStoreDialog = Instantiate(Resources.Load("Dialogs/SilverCoinStoreDialog")) as GameObject;

        if (SilverCoinStoreDialog != null)
        {
            SilverCoinStoreDialog.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
            SilverCoinStoreDialog.transform.localScale = Vector3.one;
        }
    }

    public void LoadGoldenCoinStoreDialog()
    {
        GameObject GoldenCoinStoreDialog = Instantiate(Resources.Load("Dialogs/GoldenCoinStoreDialog")) as GameObject;

        if (GoldenCoinStoreDialog != null)
        {
            GoldenCoinStoreDialog.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
            GoldenCoinStoreDialog.transform.localScale = Vector3.one;
        }
    }

    public void LoadDailyRewardDialog()
    {
        GameObject DailyRewardDialog = Instantiate(Resources.Load("Dialogs/DailyRewardDialog")) as GameObject;

        if (DailyRewardDialog != null)
        {
            DailyRewardDialog.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
            DailyRewardDialog.transform.localScale = Vector3.one;
        }
    }

    public void LoadSoundOptionDialog()
    {
        GameObject SoundOptionDialog = Instantiate(Resources.Load("Dialogs/SoundOptionDialog")) as GameObject;

        if (SoundOptionDialog != null)
        {
            SoundOptionDialog.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
            SoundOptionDialog.transform.localScale = Vector3.one;
        }
    }

    public void LoadSendGiftDialog()
    {
        GameObject SendGiftDialog = Instantiate(Resources.Load("Dialogs/SendGiftDialog")) as GameObject;

        if (SendGiftDialog != null)
        {
            SendGiftDialog.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
            SendGiftDialog.transform.localScale = Vector3.one;
        }
    }

    public void LoadFBLoginDialog()
    {
        GameObject FBLoginDialog = Instantiate(Resources.Load("Dialogs/FBLoginDialog")) as GameObject;

        if (FBLoginDialog != null)
        {
            FBLoginDialog.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
            FBLoginDialog.transform.localScale = Vector3.one;
        }
    }

    public void LoadFBMessageDialog()
    {
        GameObject FBMessageDialog = Instantiate(Resources.Load("Dialogs/FBMessageDialog")) as GameObject;

        if (FBMessageDialog != null)
        {
            FBMessageDialog.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
            FBMessageDialog.transform.localScale = Vector3.one;
        }
    }

    public void LoadAddChipsDialog()
    {
        GameObject AddChipsDialog = Instantiate(Resources.Load("Dialogs/AddChipsDialog")) as GameObject;

        if (AddChipsDialog != null)
        {
            AddChipsDialog.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
            AddChipsDialog.transform.localScale = Vector3.one;
        }
    }

    public void LoadCreatePartyDialog()
    {
        GameObject CreatePartyDialog = Instantiate(Resources.Load("Dialogs/CreatePartyDialog")) as GameObject;

        if (CreatePartyDialog != null)
        {
            CreatePartyDialog.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
            CreatePartyDialog.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// true activates the component's InviteDialog child and false, the default, activates
    /// ShareDialog; the other keeps its state from the prefab.
    /// </summary>
    public void LoadInviteFriendsDialog(bool showInviteDlg = false)
    {
        GameObject InviteFriendsDialog = Instantiate(Resources.Load("Dialogs/InviteFriendsDialog")) as GameObject;

        if (InviteFriendsDialog != null)
        {
            InviteFriendsDialog.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
            InviteFriendsDialog.transform.localScale = Vector3.one;
            if(showInviteDlg)
            {
                // global:: names the InviteFriendsDialog component type rather than the local
                // GameObject variable that shares its name.
                InviteFriendsDialog.GetComponent<global::InviteFriendsDialog>().InviteDialog.SetActive(true);
            }
            else
            {
                InviteFriendsDialog.GetComponent<global::InviteFriendsDialog>().ShareDialog.SetActive(true);
            }
        }
    }

    public void LoadinvitationDialog()
    {
        GameObject FacebookInvitationDialog = Instantiate(Resources.Load("Dialogs/InvitationDialog")) as GameObject;

        if (FacebookInvitationDialog != null)
        {
            FacebookInvitationDialog.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
            FacebookInvitationDialog.transform.localScale = Vector3.one;
        }
    }

    public void LoadJoinPartyDialog()
    {
        GameObject JoinPartiesDialog = Instantiate(Resources.Load("Dialogs/JoinPartiesDialog")) as GameObject;

        if (JoinPartiesDialog != null)
        {
            JoinPartiesDialog.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
            JoinPartiesDialog.transform.localScale = Vector3.one;
        }
    }

    public void LoadPlayerPartyDialog()
    {
        GameObject PlayerPartyDialog = Instantiate(Resources.Load("Dialogs/PlayerPartyInfo")) as GameObject;

        if (PlayerPartyDialog != null)
        {
            PlayerPartyDialog.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
            PlayerPartyDialog.transform.localScale = Vector3.one;
            // CreatePartyOption._Instance must be set before this call. Substring(10) drops the
            // first ten characters: "0123456789Friday" shows "Party Name:Friday", a ten-character
            // name gives an empty name, and a shorter one throws ArgumentOutOfRangeException.
            PlayerPartyDialog.transform.Find("Dialog/PartyName").GetComponent<TextMeshProUGUI>().text = "Party Name:" + CreatePartyOption._Instance.partyname.Substring(10);
            // For example, id 42 and password abc give "Share - PlayerId : 42 / Password : abc".
            PlayerPartyDialog.transform.Find("Dialog/PartyIdPassword").GetComponent<TextMeshProUGUI>().text = "Share - PlayerId : " + CreatePartyOption._Instance.PartyId + " / Password : " + CreatePartyOption._Instance.Password;
            
        }
    }

    public void LoadPartyInfoDialog()
    {
        GameObject ZensavikPartyInfoDialog = Instantiate(Resources.Load("Dialogs/ZensavikPartyDialog")) as GameObject;

        if (ZensavikPartyInfoDialog != null)
        {
            ZensavikPartyInfoDialog.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
            ZensavikPartyInfoDialog.transform.localScale = Vector3.one;
        }
    }

    public void LoadFriendsPartyDialog()
    {
        GameObject FriendsPartyDialog = Instantiate(Resources.Load("Dialogs/FriendsPartiesDialog")) as GameObject;

        if (FriendsPartyDialog != null)
        {
            FriendsPartyDialog.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
            FriendsPartyDialog.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// The text is set on the new instance before it first renders, so the prefab's placeholder
    /// text is never shown.
    /// </summary>
    public void LoadInformationDialog(string message)
    {
        GameObject InformationDialog = Instantiate(Resources.Load("Dialogs/InformationDialog")) as GameObject;

        if (InformationDialog != null)
        {
            InformationDialog.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
            InformationDialog.transform.localScale = Vector3.one;
            InformationDialog.transform.Find("Dialog/Message").GetComponent<TextMeshProUGUI>().text = message;
        }
    }

    public void LoadAboutGameDialog()
    {
        GameObject AboutGameDialog = Instantiate(Resources.Load("Dialogs/AboutGameDialog")) as GameObject;

        if (AboutGameDialog != null)
        {
            AboutGameDialog.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
            AboutGameDialog.transform.localScale = Vector3.one;
        }
    }

    public void LoadHelpAndSupportDialog()
    {
        GameObject HelpAndSupport = Instantiate(Resources.Load("Dialogs/HelpAndSupport")) as GameObject;

        if (HelpAndSupport != null)
        {
            HelpAndSupport.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
            HelpAndSupport.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// CloseFetchingDataDialog finds this instance by its "(Clone)" name. The message goes to
    /// Panel/Message, a different child path from the Dialog/Message used by the information
    /// dialogs.
    /// </summary>
    public void LoadFetchingDataDialog(string message)
    {
        GameObject FetchingDataDialog = Instantiate(Resources.Load("Dialogs/FetchingDataDialog")) as GameObject;

        if (FetchingDataDialog != null)
        {
            FetchingDataDialog.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
            FetchingDataDialog.transform.Find("Panel/Message").GetComponent<TextMeshProUGUI>().text = message;
            FetchingDataDialog.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Like CloseLoadingScreen, removes only one instance per call.
    /// </summary>
    public void CloseFetchingDataDialog()
    {
        if (GameObject.Find("FetchingDataDialog(Clone)") != null)
        {
            Destroy(GameObject.Find("FetchingDataDialog(Clone)"));
        }
    }

    /// <summary>
    /// Prefabs under Dialogs/LiveZensavik are loaded the same way; only the resource path differs.
    /// </summary>
    public void LoadUpComingPartiesDialog()
    {
        GameObject UpComingPartiesDialog = Instantiate(Resources.Load("Dialogs/LiveZensavik/AutoEventsDialog")) as GameObject;

        if (UpComingPartiesDialog != null)
        {
            UpComingPartiesDialog.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
            UpComingPartiesDialog.transform.localScale = Vector3.one;
        }
    }

    public void LoadLiveEventsDialog()
    {
        GameObject LiveEventsDialog = Instantiate(Resources.Load("Dialogs/LiveZensavik/LiveEventsDialog")) as GameObject;

        if (LiveEventsDialog != null)
        {
            LiveEventsDialog.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
            LiveEventsDialog.transform.localScale = Vector3.one;
        }
    }

    public void LoadMyPartiesDialog()
    {
        GameObject MyPartiesDialog = Instantiate(Resources.Load("Dialogs/LiveZensavik/MyPartiesDialog")) as GameObject;

        if (MyPartiesDialog != null)
        {
            MyPartiesDialog.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
            MyPartiesDialog.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Returns the instance so the caller can configure or close it. The result is null when the
    /// cast fails.
    /// </summary>
    public GameObject LoadGamePreStartDialog()
    {
        GameObject GamePreStart = Instantiate(Resources.Load("Dialogs/GamePreStartDialog")) as GameObject;

        if (GamePreStart != null)
        {
            GamePreStart.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
            GamePreStart.transform.localScale = Vector3.one;
        }
        return GamePreStart;
    }
    public void LoadLowInternetDialog()
    {
        GameObject LowInternetDialog = Instantiate(Resources.Load("Dialogs/LowInternetDialog")) as GameObject;

        if (LowInternetDialog != null)
        {
            LowInternetDialog.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
            LowInternetDialog.transform.localScale = Vector3.one;
        }
    }
    /// <summary>
    /// Writes message into Dialog/Description of the MyPartiesEventDialog prefab, not
    /// Dialog/Message.
    /// </summary>
    public void BuyEventDialog(string message)
    {
        GameObject BuyDialog = Instantiate(Resources.Load("Dialogs/LiveZensavik/MyPartiesEventDialog")) as GameObject;

        if (BuyDialog != null)
        {
            BuyDialog.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
            BuyDialog.transform.Find("Dialog/Description").GetComponent<TextMeshProUGUI>().text = message;
            BuyDialog.transform.localScale = Vector3.one;
        }
    }

    public void LoadEventInformation(string message)
    {
        GameObject InformationDialog = Instantiate(Resources.Load("Dialogs/EventInformation")) as GameObject;

        if (InformationDialog != null)
        {
            InformationDialog.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
            InformationDialog.transform.Find("Dialog/Message").GetComponent<TextMeshProUGUI>().text = message;
            InformationDialog.transform.localScale = Vector3.one;
        }
    }

    public void LoadRateUsDialog()
    {
        GameObject RateUsDialog = Instantiate(Resources.Load("Dialogs/RateUs")) as GameObject;

        if (RateUsDialog != null)
        {
            RateUsDialog.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
            RateUsDialog.transform.localScale = Vector3.one;
        }
    }
    public void LoadForceUpdateDialog()
    {
        GameObject ForceUpdateDialog = Instantiate(Resources.Load("Dialogs/ForceUpdateDialog")) as GameObject;

        if (ForceUpdateDialog != null)
        {
            ForceUpdateDialog.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
            ForceUpdateDialog.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Parented like the dialogs but given zero local scale, so it draws nothing until something
    /// changes its scale; the panel is returned for that purpose. The picture is set only when the
    /// prefab has Panel/ProfilePicture and profilePic is non-null; otherwise the prefab's image
    /// stays.
    /// </summary>
    public GameObject LoadSpalshClaimPanel(string ClaimName, string PlayerName, Sprite profilePic = null)
    {
        // Loaded from the Prefab folder rather than Dialogs, as is the ticket selection panel
        // below.
        GameObject ClaimSplashPanel = Instantiate(Resources.Load("Prefab/ClaimSplashPanel")) as GameObject;

        if (ClaimSplashPanel != null)
        {
            ClaimSplashPanel.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
            ClaimSplashPanel.transform.localScale = Vector3.zero;
            ClaimSplashPanel.transform.Find("Panel/Claim").GetComponent<TextMeshProUGUI>().text = ClaimName;
            ClaimSplashPanel.transform.Find("Panel/PlayerName").GetComponent<TextMeshProUGUI>().text = PlayerName;
            if (ClaimSplashPanel.transform.Find("Panel/ProfilePicture") != null && profilePic != null)
            {
                ClaimSplashPanel.transform.Find("Panel/ProfilePicture").GetComponent<Image>().sprite = profilePic;
            }
        }
        return ClaimSplashPanel;
    }

    public void LoadTicketSelectionPanel()
    {
        GameObject TicketSelectionPanel = Instantiate(Resources.Load("Prefab/TicketSelectionPanel")) as GameObject;

        if (TicketSelectionPanel != null)
        {
            TicketSelectionPanel.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
            TicketSelectionPanel.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Matches the instance from LoadTicketSelectionPanel by its clone name and removes one per
    /// call.
    /// </summary>
    public void CloseTicketSelectionPanel()
    {
        if (GameObject.Find("TicketSelectionPanel(Clone)") != null)
        {
            Destroy(GameObject.Find("TicketSelectionPanel(Clone)"));
        }
    }
    /// <summary>
    /// Parents and scales the popup first, then passes all five arguments unchanged to
    /// LiveEventPopup.SetEventData. The prefab needs a LiveEventPopup component, or GetComponent
    /// returns null and the call throws.
    /// </summary>
    public void LoadLiveEventPopup(bool isRegisterd,string EventName,DateTime EventTime, string EventType,DateTime currentTime)
    {
        GameObject LiveEventDialog = Instantiate(Resources.Load("Dialogs/LiveEventPopup")) as GameObject;

        if (LiveEventDialog != null)
        {
            LiveEventDialog.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
            LiveEventDialog.transform.localScale = Vector3.one;
            LiveEventDialog.GetComponent<LiveEventPopup>().SetEventData(isRegisterd, EventName, EventTime, EventType,currentTime);
        }
    }

    /// <summary>
    /// The resource loaded is ReferAndEarnDialog, though the method name differs.
    /// </summary>
    public void LoadInviteAndEarnDialog()
    {
        GameObject ReferAndEarnDialog = Instantiate(Resources.Load("Dialogs/ReferAndEarnDialog")) as GameObject;

        if (ReferAndEarnDialog != null)
        {
            ReferAndEarnDialog.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
            ReferAndEarnDialog.transform.localScale = Vector3.one;
        }
    }
}
