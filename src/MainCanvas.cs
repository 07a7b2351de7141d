/*
 * Runs the game's home screen. On enable it re-runs login for the stored login type. On start it
 * fills in the player name, picture and chip counts, opens any queued dialogs, and begins polling
 * connectivity, events and Facebook app requests. Button handlers open dialogs through
 * DialogLoader and slide the middle, party-selection, joining and live panels in and out with
 * DOTween, while the Escape key steps back through whichever dialog or panel is on top. Ticket
 * buttons read the price from their own label, check silver chips, and then either report the
 * ticket count over the party connection or create a room. Party and connection state is held in
 * static and singleton fields of CreatePartyOption and Serversidecoding, and several methods here
 * reset it.
 */
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using PlayerIOClient;
using TMPro;
using UnityEngine.UI;
using System;
using System.Threading.Tasks;
using DG.Tweening;

public class MainCanvas : MonoBehaviour
{
    /// <summary>
    /// Set in StartAsync, not in Awake, so it stays null, or keeps a previous instance, until this
    /// object's Start has run.
    /// </summary>
    public static MainCanvas _Instance;
    /// <summary>
    /// Found once in StartAsync with FindObjectOfType. CheckFBMessage reads its request lists for
    /// the badge counters, and the repeating GetFBAppRequest asks it to refresh them.
    /// </summary>
    FBAppRequest fbAppRequest;
    public GameObject middlePanel;
    public GameObject Direct_EventPanel, LiveZensavikMiddlePanel;
    public GameObject LiveZensavikPanel, changeProfPicPanel, PartySelectionPanel;
    public GameObject parent_PartySelection, parent_Joinparty;
    public GameObject JoiningPanel, ChangeProfilePanel;
    public TextMeshProUGUI playerName;
    public GameObject OptionPanel, FBMessages, FBInvitations, WifiConnectionPanel, MessageCloud;
    public TextMeshProUGUI GoldenChips, SilverChips;
    public Image ProfilePicture;
    /// <summary>
    /// Built-in avatar sprites. SetProfilePicture picks the one whose name equals the stored
    /// ProfilePicture value, and LoadImage falls back to element 0.
    /// </summary>
    public Sprite[] ProfilePictures;
    public List<GameObject> Sprt;
    public bool isFirst;

    public delegate void FBConnect();
    /// <summary>
    /// Raised from OnEnable when a Facebook login has to be re-established. If no handler is
    /// subscribed, nothing is raised and the fetching dialog is not shown either.
    /// </summary>
    public static event FBConnect LoggedIn;

    /// <summary>
    /// Captured on the main thread in StartAsync and read later by RegisterUser on its background
    /// thread.
    /// </summary>
    private string OneSignalId, deviceId;
    /// <summary>
    /// Built in StartAsync and started from LoadGoogleAds two seconds later. A Thread object can be
    /// started only once, so each Start creates a fresh one.
    /// </summary>
    System.Threading.Thread registerOneSignalUser;
    private static Callback<PlayerIOError> errorCallback;
   

    private void OnEnable()
    {
        // Because && binds tighter than ||, this reads as (GameStarted and stored login is "FB")
        // or NeedFbLogin. A pending NeedFbLogin therefore takes the Facebook path whatever login
        // type is stored.
        if (DialogLoader.GameStarted && PlayerPrefs.GetString("LoggedIn") == "FB" || DialogLoader.NeedFbLogin)
        {
            if (LoggedIn != null)
            {
                LoggedIn();

                // Cleared only after the handlers have run, so a forced login is requested once
                // per need.
                if (DialogLoader.NeedFbLogin)
                {
                    DialogLoader.NeedFbLogin = false;
                }
                DialogLoader._Instance.LoadFetchingDataDialog("Fetching data");

            }
        }
        else if (DialogLoader.GameStarted && PlayerPrefs.GetString("LoggedIn") == "Yahoo")
        {
            // The "Yahoo" login type authenticates through PlayerIO directly. The fetching dialog
            // is opened first so it covers the wait until a callback fires.
            DialogLoader._Instance.LoadFetchingDataDialog("Fetching data");
            // Switched on before YahooAuthentication calls PlayerIO.Authenticate, so the login
            // request itself already uses it.
            PlayerIO.UseSecureApiRequests = true;
            YahooAuthentication();
        }

        // Stops any voice clip still playing from the previous scene each time the home screen
        // becomes active.
        if (SoundManager._Instance.isVoice)
        {
            SoundManager._Instance.voiceAudioSource.Stop();
        }

        // Each return to this screen clears the game-over flag, marks the next game as public and
        // records "Home" as the back-navigation target.
        CreatePartyOption.IsGameOver = false;
       
        CreatePartyOption._Instance.isPrivateParty = false;
        CreatePartyOption.BackReason = "Home";
    }

    private void Start()
    {
        // The task is discarded, so an exception thrown inside StartAsync is stored in that task
        // and never reported by Start.
        _ = StartAsync();
    }

    async Task StartAsync()
    {
        Debug.Log("StartAsync can be called");

        _Instance = this;

        // Marks that no game is running while the home screen is up.
        Serversidecoding.IsGameStarted = false;
        registerOneSignalUser = new System.Threading.Thread(RegisterUser);
        
        // The welcome clip plays only once, because the flag is cleared right after playing it.
        if (SoundManager._Instance.isWelcomeSound)
        {
            SoundManager._Instance.voiceAudioSource.PlayOneShot(SoundManager._Instance.welComeSound);
            SoundManager._Instance.isWelcomeSound = false;
        }

        OneSignalId = OneSignalScript.userId;
        deviceId = SystemInfo.deviceUniqueIdentifier;
        ProfileManager.currentUser.facebook_email = PlayerPrefs.GetString("emailid");
        // Placed off to the right at x 900, then slid to x 0 over 0.7 s by moveMiddlePanel(true);
        // this produces the entry animation.
        middlePanel.transform.localPosition = new Vector3(900, 0, 0);
        moveMiddlePanel(true);
        changeProfPicPanel.SetActive(false);
        fbAppRequest = FindObjectOfType<FBAppRequest>();
        // For the "Yahoo" login the name is set only once LoadingScript.player exists, which is
        // why YahooAuthentication calls this again after logging in.
        SetProfilePicture(ProfilePicture, playerName);
        GoldenChips.text = CoinsManager.GetGoldenChips().ToString();
        SilverChips.text = CoinsManager.GetSilverChips().ToString();

        // When the player is neither creating nor joining a party, any leftover room connection is
        // dropped and the ticket count reset to 0. This keeps a finished solo game's state out of
        // the next choice.
        if (CreatePartyOption._Instance != null && !CreatePartyOption._Instance.PartyCreator && !CreatePartyOption._Instance.PartyJoiner)
        {
            if (Serversidecoding.pioconnection != null)
            {
                Serversidecoding.pioconnection.Disconnect();
            }
            CreatePartyOption._Instance.myTotalTicket = 0;
        }

        // The daily reward and Facebook counters need the network. If the device is offline at
        // start both are skipped for this visit, and the app-request polling is then never
        // scheduled.
        if (LoadingScript.checkInternetConnection())
        {
            GetDailyReward();
            CheckFBMessage();
        }

        // These flags let the previous scene ask for a dialog on arrival. Each is cleared before
        // its dialog opens, so the dialog shows once.
        if (CreatePartyOption.ShowPlayerPartyDialog)
        {
            CreatePartyOption.ShowPlayerPartyDialog = false;
            DialogLoader._Instance.LoadPlayerPartyDialog();
            // The fetching-data overlay is also turned on with the player party dialog, but only
            // when DialogCanvas and its overlay exist.
            if (DialogCanvas._Instance != null && DialogCanvas._Instance.FetchingDataDialog != null)
            {
                DialogCanvas._Instance.FetchingDataDialog.SetActive(true);
            }
        }
        if (CreatePartyOption.ShowCreateOwnPartyDialog)
        {
            CreatePartyOption.ShowCreateOwnPartyDialog = false;
            DialogLoader._Instance.LoadCreatePartyDialog();
        }

        // Polled by method name every 5 s, starting after 2 s. OnDisable cancels it by the same
        // string, so renaming the method breaks both calls without an error.
        InvokeRepeating("CheckWifiConnectionAsync", 2f, 5f);

        // LoadGoogleAds also starts the OneSignal registration thread, so registration waits on
        // this 2 s timer too.
        Invoke("LoadGoogleAds", 2f);

        StartCoroutine(checkEventList_Invoke());

        // Frees assets left unreferenced by the previous scene.
        Resources.UnloadUnusedAssets();

        // The language dialog opens only while no "Language" key has been saved.
        if (!PlayerPrefs.HasKey("Language"))
        {
            DialogLoader._Instance.LoadLanguageDialog();
        }
    }

  

    /// <summary>
    /// Polls once a second until a PlayerIO client exists, because the event check and the steps
    /// below need a logged-in player. If login never succeeds, this coroutine keeps waiting for as
    /// long as the object is active.
    /// </summary>
    IEnumerator checkEventList_Invoke()
    {
        while (LoadingScript.player == null)
        {
            yield return new WaitForSeconds(1f);
        }

        // Runs after a further second. CancelInvoke in OnDisable can still stop it before then.
        Invoke("CheckEventList", 1f);

        // GameStarted marks the first home screen after the loading scene. Clearing it here limits
        // the invite, login and picture steps to one run.
        if (DialogLoader.GameStarted)
        {
            DialogLoader.GameStarted = false;
            DialogLoader._Instance.LoadInviteAndEarnDialog();
            if (!FB.IsLoggedIn)
            {
                DialogLoader._Instance.LoadFBLoginDialog();
            }
            if (PlayerPrefs.GetString("LoggedIn") == "Yahoo")
            {
                PlayerIO_PlayerInfo._Instance.UpdatePlayerImage(PlayerPrefs.GetString("ProfilePicture"), PlayerPrefs.GetString("PlayerName"));
            }
        }
        // Branch receives the device identifier as the user identity before any reward lookup
        // happens.
        Branch.setIdentity(SystemInfo.deviceUniqueIdentifier);

        // The reward lookup runs only when a BranchIO component is present in the loaded scenes.
        if (FindObjectOfType<BranchIO>() != null)
        {
            FindObjectOfType<BranchIO>().GetMyReward();
        }

        yield return null;
    }

    /// <summary>
    /// Called by name through Invoke from StartAsync. The banner is shown only if the mediation
    /// singleton exists, but the registration thread starts in every case.
    /// </summary>
    void LoadGoogleAds()
    {
        if (ADMediationSDK._Instance != null)
        {
            ADMediationSDK._Instance.ShowBannerAd();
        }
        registerOneSignalUser.Start();
    }

    /// <summary>
    /// Runs on the background thread. It does nothing once CreatePartyOption.isRegisteredOneSignal
    /// is set, or when the OneSignal id captured at start was empty.
    /// </summary>
    void RegisterUser()
    {
        if (!CreatePartyOption.isRegisteredOneSignal)
        {
            if (!string.IsNullOrEmpty(OneSignalId))
            {
                // Without a PlayerIO user id the device registers as "Guest" and the flag stays
                // false. A later visit to this screen then registers again, this time with the
                // real id if the player has logged in by then.
                string playerId = "Guest";
                if (LoadingScript.player != null && !string.IsNullOrEmpty(LoadingScript.player.ConnectUserId))
                {
                    playerId = LoadingScript.player.ConnectUserId;
                    CreatePartyOption.isRegisteredOneSignal = true;
                }
                OneSignalScript.Instance.RegisterUser(OneSignalId, playerId, deviceId);
            }
        }
    }
    /// <summary>
    /// Used only for Facebook logins. It writes the current app-request and invitation counts into
    /// the two badge labels, each guarded by a lookup of its child path, then starts polling for
    /// new requests.
    /// </summary>
    void CheckFBMessage()
    {
        if (FB.IsLoggedIn)
        {
            // If the "MessageCounter/Text" path or its TextMeshPro component is missing, the badge
            // keeps whatever text it had.
            if (FBMessages != null && FBMessages.transform.Find("MessageCounter/Text") != null && FBMessages.transform.Find("MessageCounter/Text").GetComponent<TextMeshProUGUI>() != null)
            {
                if (fbAppRequest != null && fbAppRequest.requests != null)
                {
                    FBMessages.transform.Find("MessageCounter/Text").GetComponent<TextMeshProUGUI>().text = fbAppRequest.requests.Count.ToString();
                }
            }
            // The invitations badge uses the child path "MessageCounter/Counter" instead.
            if (FBInvitations != null && FBInvitations.transform.Find("MessageCounter/Counter") != null && FBInvitations.transform.Find("MessageCounter/Counter").GetComponent<TextMeshProUGUI>() != null)
            {
                if (fbAppRequest != null && fbAppRequest.InvitationRequests != null)
                {
                    FBInvitations.transform.Find("MessageCounter/Counter").GetComponent<TextMeshProUGUI>().text = fbAppRequest.InvitationRequests.Count.ToString();
                }
            }
            // Refreshes app requests every 5 s, starting after 1 s. OnDisable cancels it by name.
            InvokeRepeating("GetFBAppRequest", 1f, 5f);
        }
    }

    /// <summary>
    /// Clears the static invite list and cancels the three name-based invokes, so none of them
    /// keeps firing while the canvas is inactive.
    /// </summary>
    private void OnDisable()
    {
        if (FBAppRequest.InviteFriendsList != null)
        {
            FBAppRequest.InviteFriendsList.Clear();
        }

        CancelInvoke("GetFBAppRequest");
        CancelInvoke("CheckEventList");
        CancelInvoke("CheckWifiConnectionAsync");
    }


    /// <summary>
    /// Acts only when the connection state and the panel disagree. If offline with the panel
    /// hidden, it shows the not-connected view; if online with the panel shown, it starts the
    /// connected animation. When the state already matches the panel, nothing happens.
    /// </summary>
    async Task CheckWifiConnectionAsync()
    {
        if (LoadingScript.checkInternetConnection())
        {
            if (WifiConnectionPanel.activeSelf)
            {
                DeActiveWifiPanel();
            }
        }
        else
        {
            if (!WifiConnectionPanel.activeSelf)
            {
                // Set once per connection drop, at the moment the panel appears.
                Serversidecoding.ReconnectPending = true;
                WifiConnectionPanel.SetActive(true);
                WifiConnectionPanel.transform.Find("WifiIcon").gameObject.SetActive(false);
                WifiConnectionPanel.transform.Find("NotWifiIcon").gameObject.SetActive(true);
                WifiConnectionPanel.transform.Find("Message").GetComponent<TextMeshProUGUI>().text = "Not Connected";
                // Retry is enabled only in the offline view; DeActiveWifiPanelIEnum disables it
                // again.
                WifiConnectionPanel.transform.Find("RetryBtn").GetComponent<Button>().interactable = true;
            }
        }
    }

    public void DeActiveWifiPanel()
    {
        StartCoroutine(DeActiveWifiPanelIEnum());
    }

    /// <summary>
    /// Shows the connected view for 1 s, then hides the panel. If build index 2 has a fetching
    /// dialog open, the data load was interrupted: the player is told, and after the wait is sent
    /// back to the Loading scene. The PlayerIO client is cleared and GameStarted is set, so login
    /// and the startup dialogs run again.
    /// </summary>
    IEnumerator DeActiveWifiPanelIEnum()
    {
        bool backToLoading = false;
        if (SceneManager.GetActiveScene().buildIndex == 2 && GameObject.Find("FetchingDataDialog(Clone)") != null)
        {
            DialogLoader._Instance.LoadInformationDialog("No internet connection.");
            backToLoading = true;
            WifiConnectionPanel.SetActive(false);

        }
        WifiConnectionPanel.transform.Find("WifiIcon").gameObject.SetActive(true);
        WifiConnectionPanel.transform.Find("NotWifiIcon").gameObject.SetActive(false);
        WifiConnectionPanel.transform.Find("Message").GetComponent<TextMeshProUGUI>().text = "Connected";
        WifiConnectionPanel.transform.Find("RetryBtn").GetComponent<Button>().interactable = false;
        yield return new WaitForSeconds(1f);
        WifiConnectionPanel.SetActive(false);
        // An open loading panel takes precedence: it is closed, and the scene reload is skipped
        // even when backToLoading is true.
        if (SceneManager.GetActiveScene().buildIndex == 2 && GameObject.Find("LoadingPanel(Clone)") != null)
        {
            DialogLoader._Instance.CloseLoadingScreen();
        }
        else if (backToLoading)
        {
            Resources.UnloadUnusedAssets();
            // Clearing the client makes the next checkEventList_Invoke wait again and lets
            // YahooAuthentication log in afresh.
            LoadingScript.player = null;
            DialogLoader.GameStarted = true;
            SceneManager.LoadScene("Loading");
        }
    }

    /// <summary>
    /// Shares the invite link through BranchIO when that component exists; otherwise the button
    /// does nothing.
    /// </summary>
    public void InviteAndEarn()
    {
        if (FindObjectOfType<BranchIO>() != null)
        {
            FindObjectOfType<BranchIO>().ShareLink();
        }
    }

    public void Reconnect()
    {
        _ = ReConnectAsync();
    }

    /// <summary>
    /// Retry button handler. It acts only when the check now reports a connection, and then runs
    /// the same connected animation as the poll. If still offline, the panel stays as it is.
    /// </summary>
    public async Task ReConnectAsync()
    {
        if (LoadingScript.checkInternetConnection())
        {
            if (WifiConnectionPanel.activeSelf)
            {
                DeActiveWifiPanel();
            }
        }
    }

    /// <summary>
    /// Called by name through Invoke from checkEventList_Invoke. The auto-event check is skipped
    /// while offline.
    /// </summary>
    public void CheckEventList()
    {
        _ = CheckEventAsync();
    }

    async Task CheckEventAsync()
    {
        if (LoadingScript.checkInternetConnection())
        {
            EventsData._Instance.CheckAutoEvents();
        }
    }

    public void ShowDirectLatestEvent()
    {
        _ = ShowDirectLatestEventAsync();
    }

    /// <summary>
    /// Closes the fetching overlay before EventsData shows the latest event. When offline, an
    /// information dialog opens instead and the overlay is left as it was.
    /// </summary>
    public async Task ShowDirectLatestEventAsync()
    {
        if (LoadingScript.checkInternetConnection())
        {
            DialogLoader._Instance.CloseFetchingDataDialog();
            EventsData._Instance.Set_lastest_event();
        }
        else
        {
            DialogLoader._Instance.LoadInformationDialog("No internet connection.");
        }
    }

    /// <summary>
    /// Slides the panel to x 0 over 0.7 s to show it, or to x 1000 over 0.5 s to hide it. The
    /// banner is shown again in either direction when no party is being created or joined.
    /// CreatePartyOption._Instance is dereferenced here, so it must exist whenever the mediation
    /// singleton does.
    /// </summary>
    public void moveMiddlePanel(bool show)
    {
        if ((ADMediationSDK._Instance != null) && (!CreatePartyOption._Instance.PartyCreator && !CreatePartyOption._Instance.PartyJoiner))
        {
            ADMediationSDK._Instance.ShowBannerAd();
        }
        if (show == true)
        {
            middlePanel.transform.DOLocalMoveX(0, 0.7f);
        }
        else
        {
            middlePanel.transform.DOLocalMoveX(1000, 0.5f);
        }

    }

    /// <summary>
    /// Showing activates the panel before the slide. Hiding waits the 0.5 s tween length before
    /// deactivating, so the slide stays visible. It has to be run with StartCoroutine; calling it
    /// directly does nothing.
    /// </summary>
    public IEnumerator moveLivePanel(bool show)
    {
        if (show == true)
        {
            LiveZensavikPanel.SetActive(true);
            LiveZensavikMiddlePanel.transform.DOLocalMoveX(0, 0.7f);
        }
        else
        {
            LiveZensavikMiddlePanel.transform.DOLocalMoveX(1000, 0.5f);
            yield return new WaitForSeconds(0.5f);
            LiveZensavikPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Escape steps back one level, and does nothing while a fetching dialog is open. If a
    /// "Dialog"-tagged object exists, its clone name decides the step. If none exists, the panels
    /// are checked in order (party selection, live, profile, joining), and the quit dialog opens as
    /// the last resort.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (GameObject.Find("FetchingDataDialog(Clone)") == null)
            {
                // FindGameObjectWithTag returns a single object. With several tagged dialogs open,
                // Unity's search decides which one is handled.
                var dialog = GameObject.FindGameObjectWithTag("Dialog");
                if (dialog != null)
                {
                    // In the invite dialog, Escape from the invite or login view returns to the
                    // share view and refills the party id and password. From the share view it
                    // first closes any ticket panel; otherwise it closes the dialog and backs out
                    // of creating or joining.
                    if (dialog.name == "InviteFriendsDialog(Clone)")
                    {
                        if (InviteFriendsDialog._Instance.InviteDialog.activeSelf || InviteFriendsDialog._Instance.LoginDialog.activeSelf)
                        {
                            InviteFriendsDialog._Instance.ShareDialog.SetActive(true);
                            InviteFriendsDialog._Instance.InviteDialog.SetActive(false);
                            InviteFriendsDialog._Instance.LoginDialog.SetActive(false);
                            InviteFriendsDialog._Instance.PlayerId.text = CreatePartyOption._Instance.PartyId.ToString();
                            InviteFriendsDialog._Instance.Password.text = CreatePartyOption._Instance.Password;
                        }
                        else if (InviteFriendsDialog._Instance.ShareDialog.activeSelf)
                        {
                            if (GameObject.Find("TicketSelectionPanel(Clone)") != null)
                            {
                                Destroy(GameObject.Find("TicketSelectionPanel(Clone)"));
                            }
                            else
                            {
                                Destroy(dialog);
                                // A creator backing out goes back to party selection, leaves the
                                // room if connected, and loses the creator role. A joiner goes
                                // back to the joining panel.
                                if (CreatePartyOption._Instance.PartyCreator)
                                {
                                    StartCoroutine(movepartySelection(true));
                                    if (Serversidecoding.pioconnection.Connected)
                                    {
                                        Serversidecoding._Instance.self_left = true;
                                        Serversidecoding.pioconnection.Disconnect();
                                    }
                                    CreatePartyOption._Instance.PartyCreator = false;
                                }
                                else if (CreatePartyOption._Instance.PartyJoiner)
                                {
                                    StartCoroutine(moveJoinpanel(true));
                                }
                            }
                        }
                    }

                    else if (dialog.name == "PlayerPartyInfo(Clone)")
                    {
                        // Any existing quit dialog is removed first, so only one stays open.
                        if (GameObject.Find("QuitGame(Clone)") != null)
                        {
                            Destroy(GameObject.Find("QuitGame(Clone)"));
                        }
                        DialogLoader._Instance.LoadQuiteGameDialog();
                    }
                    else if (dialog.name == "FriendsPartiesDialog(Clone)" || dialog.name == "JoinPartiesDialog(Clone)")
                    {
                        // For the join dialog, an open ticket panel is closed first and the dialog
                        // itself stays. Otherwise either dialog returns to the joining panel. Any
                        // information dialog is removed in both cases.
                        if (dialog.name == "JoinPartiesDialog(Clone)" && GameObject.Find("TicketSelectionPanel(Clone)") != null)
                        {
                            Destroy(GameObject.Find("TicketSelectionPanel(Clone)"));
                        }
                        else
                        {
                            StartCoroutine(moveJoinpanel(true));
                            StartCoroutine(movepartySelection(false));
                            Destroy(dialog);
                        }
                        if (GameObject.Find("InformationDialog(Clone)") != null)
                        {
                            Destroy(GameObject.Find("InformationDialog(Clone)"));
                        }
                    }
                    else
                    {
                        Destroy(dialog);
                    }
                    // Destroy takes effect only at the end of the frame, so dialog.name is still
                    // readable here even after the else branch above destroyed it.
                    if (dialog.name == "UpcomimgPartiesDialog(Clone)" || dialog.name == "MyPartiesDialog(Clone)" || dialog.name == "LiveEventsDialog(Clone)")
                    {
                        DialogLoader._Instance.CloseFetchingDataDialog();

                        Destroy(dialog);
                    }
                    // The language dialog also gets its manager's close routine, in addition to
                    // the Destroy above.
                    if( dialog.name == "SelectLanguage(Clone)" && (LanguageSelectManager.instance != null))
                    {
                        LanguageSelectManager.instance.CloseDialog();
                    }
                }
                else
                {
                    // Party selection closes only when the joining panel is not open over it. When
                    // both are open, the joining branch below returns to party selection instead.
                    if (PartySelectionPanel.activeSelf && !JoiningPanel.activeSelf)
                    {
                        StartCoroutine(movepartySelection(false));
                    }
                    else if (LiveZensavikPanel.activeSelf)
                    {
                        StartCoroutine(moveLivePanel(false));
                    }
                    else if (ChangeProfilePanel.activeSelf)
                    {
                        ChangeProfilePanel.SetActive(false);
                    }
                    else if (JoiningPanel.activeSelf)
                    {
                        StartCoroutine(moveJoinpanel(false));
                        StartCoroutine(movepartySelection(true));
                    }
                    else
                    {
                        DialogLoader._Instance.LoadQuitZensavikDialog();
                    }
                }

                // When no dialog was found, an off-centre middle panel is slid back. This also
                // runs after one of the panels above was closed.
                if (dialog == null)
                {
                    if (middlePanel.transform.localPosition.x != 0)
                    {
                        moveMiddlePanel(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Requests a rewarded video only when the mediation singleton exists.
    /// </summary>
    public void WatchVideo()
    {
        if (ADMediationSDK._Instance != null)
        {
            ADMediationSDK._Instance.RequestRewardedVideo();
        }
    }

    /// <summary>
    /// Called by name every 5 s through CheckFBMessage's InvokeRepeating.
    /// </summary>
    public void GetFBAppRequest()
    {
        fbAppRequest.GetFBAppRequests();
    }

    /// <summary>
    /// PlayerPrefs.GetInt returns 0 for a missing key, so a first run shows the reward and stores
    /// the server time. After that the reward shows once GeTotalHours reports 24 or more, and
    /// storing the time again restarts the wait. For example, stored at hour 0: nothing happens at
    /// hour 23, and the dialog shows at hour 25.
    /// </summary>
    void GetDailyReward()
    {
        if (PlayerPrefs.GetInt("StoredServerTime") == 0)
        {
            DialogLoader._Instance.LoadDailyRewardDialog();
            GetRealServerTime.SetCurrentServerTimeInPrefs();
        }
        else
        {
            if (GetRealServerTime.GeTotalHours() >= 24)
            {
                DialogLoader._Instance.LoadDailyRewardDialog();
                GetRealServerTime.SetCurrentServerTimeInPrefs();
            }
        }
    }

    /// <summary>
    /// Sets up a public game: clears the private, old-ticket and live flags, slides the middle
    /// panel away, and opens ticket selection.
    /// </summary>
    public void Play()
    {
        if (SoundManager._Instance)
        {
            SoundManager._Instance.buttonTapMusic();
        }
        CreatePartyOption._Instance.isPrivateParty = false;
        CreatePartyOption.AllowOldTicketGeneration = false;
        CreatePartyOption._Instance.LivePlayer = false;
        moveMiddlePanel(false);
        DialogLoader._Instance.LoadTicketSelectionPanel();
    }

    /// <summary>
    /// Applies the same resets as Play, but marks the game private and opens the party selection
    /// panel instead of tickets.
    /// </summary>
    public void Party()
    {
        if (SoundManager._Instance)
        {
            SoundManager._Instance.buttonTapMusic();
        }
        CreatePartyOption._Instance.isPrivateParty = true;
        CreatePartyOption.AllowOldTicketGeneration = false;
        CreatePartyOption._Instance.LivePlayer = false;
        moveMiddlePanel(false);
        StartCoroutine(movepartySelection(true));
    }

    /// <summary>
    /// Only the private flag is reset here; AllowOldTicketGeneration and LivePlayer keep their
    /// earlier values.
    /// </summary>
    public void LiveZensavik()
    {
        if (SoundManager._Instance)
        {
            SoundManager._Instance.buttonTapMusic();
        }
        CreatePartyOption._Instance.isPrivateParty = false;
        StartCoroutine(moveLivePanel(true));
    }

    /// <summary>
    /// WinPrizes, LiveEvents and MyPartiyPanel each destroy one tagged dialog before opening their
    /// own, so a second tagged dialog, if any, stays open.
    /// </summary>
    public void WinPrizes()
    {
        GameObject dialog = GameObject.FindGameObjectWithTag("Dialog");
        if (dialog != null)
        {
            Destroy(dialog);
        }
        DialogLoader._Instance.LoadUpComingPartiesDialog();
    }

    public void LiveEvents()
    {
        GameObject dialog = GameObject.FindGameObjectWithTag("Dialog");
        if (dialog != null)
        {
            Destroy(dialog);
        }
        DialogLoader._Instance.LoadLiveEventsDialog();
    }

    public void MyPartiyPanel()
    {
        GameObject dialog = GameObject.FindGameObjectWithTag("Dialog");
        if (dialog != null)
        {
            Destroy(dialog);
        }
        DialogLoader._Instance.LoadMyPartiesDialog();
    }

    /// <summary>
    /// Loads the Game scene directly, skipping the ticket and room steps.
    /// </summary>
    public void GameStarted()
    {
        SceneManager.LoadScene("Game");
    }

    public void BackFromLiveZensavik()
    {
        moveMiddlePanel(true);
        LiveZensavikPanel.SetActive(false);
    }

    public void BackFromCreateParty()
    {
        moveMiddlePanel(true);
        StartCoroutine(movepartySelection(false));
    }

    public void BackFromPartyOption()
    {
        StartCoroutine(movepartySelection(true));
        StartCoroutine(moveJoinpanel(false));
    }

    /// <summary>
    /// Performs a full party reset: disconnects, empties the Serversidecoding lists and the
    /// joining-player and claimer collections, clears the creator and joiner roles and all six
    /// prize flags, then closes the picture panel. Serversidecoding._Instance is used without a
    /// check, so it must exist.
    /// </summary>
    public void Back()
    {
        moveMiddlePanel(true);
        if (Serversidecoding.pioconnection != null)
        {
            Serversidecoding.pioconnection.Disconnect();
        }
        Serversidecoding._Instance.joiningPlayer.Clear();
        Serversidecoding._Instance.joiningParty.Clear();
        Serversidecoding._Instance.DummyPlayers.Clear();
        Serversidecoding._Instance.partyplayer.Clear();
        Serversidecoding._Instance.partyticket.Clear();
        CreatePartyOption.AllJoiningPlayerIdAndName.Clear();
        Serversidecoding.ClaimerNameAndPrice.Clear();
        CreatePartyOption._Instance.PartyCreator = false;
        CreatePartyOption._Instance.PartyJoiner = false;
        Serversidecoding._Instance.Early = false;
        Serversidecoding._Instance.Top = false;
        Serversidecoding._Instance.Middle = false;
        Serversidecoding._Instance.Bottom = false;
        Serversidecoding._Instance.Full = false;
        Serversidecoding._Instance.Four = false;
        changeProfPicPanel.SetActive(false);
    }

    /// <summary>
    /// Party path of the ticket buttons. After 1 s it sends this player's ticket count over the
    /// party connection, reports the player as not disconnected, and closes the "Please Wait."
    /// overlay. LoadingScript.player must be set by then, because its ConnectUserId is read.
    /// </summary>
    IEnumerator CheckConnection()
    {
        yield return new WaitForSeconds(1f);
        Serversidecoding._Instance.SendPartyTicket(LoadingScript.player.ConnectUserId, CreatePartyOption._Instance.myTotalTicket);
        if (!CreatePartyOption._Instance.PartyCreator && !CreatePartyOption._Instance.PartyJoiner)
        {
            moveMiddlePanel(true);
        }
        Serversidecoding._Instance.SendPlayerDisconnected(false);
        StopCoroutine(CheckConnection());
        DialogLoader._Instance.CloseFetchingDataDialog();
    }

    public void checkConnection()
    {
        StartCoroutine(CheckConnection());
    }

    /// <summary>
    /// The price is parsed from the button's TicketPrice label; int.Parse throws FormatException on
    /// non-numeric text, so labels must hold plain integers. Silver chips are compared with the
    /// full label price, not the per-ticket price.
    /// </summary>
    public void Ticket1(GameObject ticketButton)
    {
        int PartyTicketCost = (int.Parse(ticketButton.transform.Find("TicketPrice").GetComponent<TextMeshProUGUI>().text));
        if (CoinsManager.GetSilverChips() >= PartyTicketCost)
        {
            CreatePartyOption.TicketCost = PartyTicketCost;
            CreatePartyOption._Instance.myTotalTicket = 1;
            // Inside a party, the ticket count is reported through CheckConnection instead of
            // creating a room.
            if (CreatePartyOption._Instance.PartyCreator || CreatePartyOption._Instance.PartyJoiner)
            {
                DialogLoader._Instance.LoadFetchingDataDialog("Please Wait.");
                checkConnection();
            }
            else

            {
                // TicketPlay is indexed by ticket count minus one, so it needs at least four clips
                // for Ticket4.
                if (SoundManager._Instance.isVoice)
                {
                    SoundManager._Instance.voiceAudioSource.PlayOneShot(SoundManager._Instance.TicketPlay[0]);
                }
                DialogLoader._Instance.CloseTicketSelectionPanel();
                moveMiddlePanel(true);
                DialogLoader._Instance.LoadLoadingScreen();
                // CreateRoom receives the price per ticket: a 30-chip label with myTotalTicket 1
                // passes 30.
                Serversidecoding._Instance.CreateRoom(PartyTicketCost / (CreatePartyOption._Instance.myTotalTicket));
            }
        }
        else
        {
            DialogLoader._Instance.LoadSilverCoinStoreDialog();
        }
    }

    /// <summary>
    /// Same flow as Ticket1 but with two tickets. The four ticket methods differ only in the count
    /// and the voice clip index.
    /// </summary>
    public void Ticket2(GameObject ticketButton)
    {
        int PartyTicketCost = (int.Parse(ticketButton.transform.Find("TicketPrice").GetComponent<TextMeshProUGUI>().text));
        if (CoinsManager.GetSilverChips() >= PartyTicketCost)
        {
            CreatePartyOption.TicketCost = PartyTicketCost;
            CreatePartyOption._Instance.myTotalTicket = 2;
            if (CreatePartyOption._Instance.PartyCreator || CreatePartyOption._Instance.PartyJoiner)
            {
                DialogLoader._Instance.LoadFetchingDataDialog("Please Wait.");
                checkConnection();
            }
            else
            {
                if (SoundManager._Instance.isVoice)
                {
                    SoundManager._Instance.voiceAudioSource.PlayOneShot(SoundManager._Instance.TicketPlay[1]);
                }
                DialogLoader._Instance.CloseTicketSelectionPanel();
                moveMiddlePanel(true);
                DialogLoader._Instance.LoadLoadingScreen();
                // This is integer division: a 50-chip label with 2 tickets passes 25, and a
                // 51-chip label also passes 25 because the remainder is dropped.
                Serversidecoding._Instance.CreateRoom(PartyTicketCost / (CreatePartyOption._Instance.myTotalTicket));
            }
        }
        else
        {
            DialogLoader._Instance.LoadSilverCoinStoreDialog();
        }
    }

    public void Ticket3(GameObject ticketButton)
    {
        int PartyTicketCost = (int.Parse(ticketButton.transform.Find("TicketPrice").GetComponent<TextMeshProUGUI>().text));
        if (CoinsManager.GetSilverChips() >= PartyTicketCost)
        {
            CreatePartyOption.TicketCost = PartyTicketCost;
            CreatePartyOption._Instance.myTotalTicket = 3;
            if (CreatePartyOption._Instance.PartyCreator || CreatePartyOption._Instance.PartyJoiner)
            {
                DialogLoader._Instance.LoadFetchingDataDialog("Please Wait.");
                checkConnection();
            }
            else
            {
                if (SoundManager._Instance.isVoice)
                {
                    SoundManager._Instance.voiceAudioSource.PlayOneShot(SoundManager._Instance.TicketPlay[2]);
                }
                DialogLoader._Instance.CloseTicketSelectionPanel();
                moveMiddlePanel(true);
                DialogLoader._Instance.LoadLoadingScreen();
                // A 90-chip label with 3 tickets passes 30 per ticket.
                Serversidecoding._Instance.CreateRoom(PartyTicketCost / CreatePartyOption._Instance.myTotalTicket);
            }
        }
        else
        {
            DialogLoader._Instance.LoadSilverCoinStoreDialog();
        }
    }

    public void Ticket4(GameObject ticketButton)
    {
        int PartyTicketCost = (int.Parse(ticketButton.transform.Find("TicketPrice").GetComponent<TextMeshProUGUI>().text));
        if (CoinsManager.GetSilverChips() >= PartyTicketCost)
        {
            CreatePartyOption.TicketCost = PartyTicketCost;
            CreatePartyOption._Instance.myTotalTicket = 4;
            if (CreatePartyOption._Instance.PartyCreator || CreatePartyOption._Instance.PartyJoiner)
            {
                DialogLoader._Instance.LoadFetchingDataDialog("Please Wait.");
                checkConnection();
            }
            else
            {
                if (SoundManager._Instance.isVoice)
                {
                    SoundManager._Instance.voiceAudioSource.PlayOneShot(SoundManager._Instance.TicketPlay[3]);
                }
                DialogLoader._Instance.CloseTicketSelectionPanel();
                moveMiddlePanel(true);
                DialogLoader._Instance.LoadLoadingScreen();
                // A 100-chip label with 4 tickets passes 25 per ticket.
                Serversidecoding._Instance.CreateRoom(PartyTicketCost / CreatePartyOption._Instance.myTotalTicket);
            }
        }
        else
        {
            DialogLoader._Instance.LoadSilverCoinStoreDialog();
        }
    }

    public void CreateParty()
    {
        SoundManager._Instance.buttonTapMusic();
        DialogLoader._Instance.LoadCreatePartyDialog();
    }

    /// <summary>
    /// Swaps party selection out and the joining panel in; both tweens run together over 0.5 s.
    /// </summary>
    public void JoinParty()
    {
        SoundManager._Instance.buttonTapMusic();
        StartCoroutine(movepartySelection(false));
        StartCoroutine(moveJoinpanel(true));
    }

    /// <summary>
    /// For the "Yahoo" login, the stored ProfilePicture name is matched against the built-in
    /// sprites. For Facebook, the name and, once loaded, the image come from ProfileManager. Any
    /// other login type leaves both untouched.
    /// </summary>
    public void SetProfilePicture(Image ProfilePicture, TextMeshProUGUI playerName)
    {
        if (PlayerPrefs.GetString("LoggedIn") == "Yahoo")
        {
            // Each pass first checks for a matching built-in sprite. If the first sprite does not
            // match and the name starts with "DevicePic", the picture is loaded from disk instead
            // and the loop ends. With no match and no such prefix, the current sprite stays.
            foreach (Sprite element in ProfilePictures)
            {
                if (element.name == PlayerPrefs.GetString("ProfilePicture"))
                {
                    ProfilePicture.sprite = element;
                    break;
                }
                else if (PlayerPrefs.GetString("ProfilePicture").StartsWith("DevicePic"))
                {
                    StartCoroutine(LoadImage(PlayerPrefs.GetString("ProfilePicture"), ProfilePicture));
                    break;
                }
            }
            if (LoadingScript.player != null)
            {
                playerName.text = CreatePartyOption._Instance.PlayerName();
            }
        }
        else if (PlayerPrefs.GetString("LoggedIn") == "FB")
        {
            playerName.text = ProfileManager.currentUser.facebook_name;
            if (ProfileManager.currentUser.UserImage != null)
            {
                ProfilePicture.sprite = ProfileManager.currentUser.UserImage;
            }
        }
    }

    public void OnVoice()
    {
        SoundManager._Instance.buttonTapMusic();
    }

    public void OnRate()
    {
        SoundManager._Instance.buttonTapMusic();
    }

    public void OnSetting()
    {
        SoundManager._Instance.buttonTapMusic();
        DialogLoader._Instance.LoadSettingDialog();
    }

    /// <summary>
    /// Facebook logins show the Facebook image and name. Other logins use the sprite currently in
    /// the header, which LoadImage may have loaded from disk.
    /// </summary>
    public void PlayerInfo()
    {
        if (PlayerPrefs.GetString("LoggedIn") == "FB")
        {
            DialogLoader._Instance.LoadPlayerInfoDialog(ProfileManager.currentUser.UserImage, ProfileManager.currentUser.facebook_name, CoinsManager.GetSilverChips(), CoinsManager.GetGoldenChips());
        }
        else
        {
            DialogLoader._Instance.LoadPlayerInfoDialog(ProfilePicture.sprite, CreatePartyOption._Instance.PlayerName(), CoinsManager.GetSilverChips(), CoinsManager.GetGoldenChips());
        }
    }

    public void SilverCoinStore()
    {
        DialogLoader._Instance.LoadSilverCoinStoreDialog();
    }

    public void GoldenCoinStore()
    {
        DialogLoader._Instance.LoadGoldenCoinStoreDialog();
    }

    /// <summary>
    /// Gifts, like messages below, need Facebook; without a session the login dialog opens instead.
    /// </summary>
    public void SendGift()
    {
        SoundManager._Instance.buttonTapMusic();
        if (FB.IsLoggedIn)
        {
            DialogLoader._Instance.LoadSendGiftDialog();
        }
        else
        {
            DialogLoader._Instance.LoadFBLoginDialog();
        }
    }

    public void FBMessageDialog()
    {
        if (FB.IsLoggedIn)
        {
            DialogLoader._Instance.LoadFBMessageDialog();
        }
        else
        {
            DialogLoader._Instance.LoadFBLoginDialog();
        }
    }

    /// <summary>
    /// Slides party selection away and opens the friends' parties dialog. Escape in that dialog
    /// brings back the joining panel.
    /// </summary>
    public void FriendsParty()
    {
        SoundManager._Instance.buttonTapMusic();
        StartCoroutine(movepartySelection(false));
        DialogLoader._Instance.LoadFriendsPartyDialog();
    }

    /// <summary>
    /// Opens the join-by-code dialog while party selection slides away.
    /// </summary>
    public void EnterCode()
    {
        SoundManager._Instance.buttonTapMusic();
        StartCoroutine(movepartySelection(false));
        DialogLoader._Instance.LoadJoinPartyDialog();
    }

    public void FBInvitationMessage()
    {
        SoundManager._Instance.buttonTapMusic();
        DialogLoader._Instance.LoadinvitationDialog();
    }

    /// <summary>
    /// Shows or hides the invitations badge to match the argument; both branches do the same thing.
    /// </summary>
    public void ActiveFBInvitationButton(bool active)
    {
        if (active)
        {
            FBInvitations.SetActive(active);
        }
        else
        {
            FBInvitations.SetActive(active);

        }

    }

    public void ZensavikPatyInfo()
    {
        DialogLoader._Instance.LoadPartyInfoDialog();
    }

    /// <summary>
    /// Works like moveLivePanel but takes 0.5 s in both directions and hides to x 900. It too must
    /// be run with StartCoroutine.
    /// </summary>
    public IEnumerator movepartySelection(bool show)
    {
        if (show)
        {
            PartySelectionPanel.SetActive(true);
            parent_PartySelection.transform.DOLocalMoveX(0, 0.5f);
        }
        else
        {
            parent_PartySelection.transform.DOLocalMoveX(900, 0.5f);
            yield return new WaitForSeconds(0.5f);
            PartySelectionPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Same pattern for the joining panel. Callers usually start it alongside movepartySelection,
    /// so one panel slides in as the other slides out.
    /// </summary>
    public IEnumerator moveJoinpanel(bool show)
    {
        if (show)
        {
            JoiningPanel.SetActive(true);
            parent_Joinparty.transform.DOLocalMoveX(0, 0.5f);
        }
        else
        {
            parent_Joinparty.transform.DOLocalMoveX(900, 0.5f);
            yield return new WaitForSeconds(0.5f);
            JoiningPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Loads a JPEG saved under Application.persistentDataPath, named imageName plus ".jpg",
    /// through the legacy WWW class. It turns the texture into a sprite that covers the whole
    /// image, with its pivot at the bottom-left and 1 pixel per unit.
    /// </summary>
    public IEnumerator LoadImage(string imageName, Image ProfilePic)
    {
        string url = "file:///" + Application.persistentDataPath + "/" + imageName + ".jpg";
        if (System.IO.Path.GetExtension(url) == ".jpg") // only try to load image if it has the proper extension type
        {
            WWW www = new WWW(url);
            yield return www;
            Texture2D texture = www.texture;
            if (texture == null)
                Debug.LogError("Failed to load texture url:" + url);

            float width = texture.width;
            float height = texture.height;

            Rect rec = new Rect(0, 0, width, height);
            ProfilePic.sprite = Sprite.Create(texture, rec, new Vector2(0, 0), 1);
        }
        else
        {
            ProfilePic.sprite = ProfilePictures[0];
        }
    }

    /// <summary>
    /// Logs in through PlayerIO only when no client exists yet; the two delegates are the success
    /// and error callbacks. On success the client is stored, the header is refreshed, the coin
    /// balance is loaded and bonus data is fetched. On error the stored login type is cleared, so
    /// the next OnEnable does not take this branch again.
    /// </summary>
    private void YahooAuthentication()
    {
        if (LoadingScript.player == null)
        {
            string gameId = "YOUR_PLAYERIO_GAME_ID"; // Replace with your own GameID (from Dev.PlayerIO.com)
            string connectionId = "public"; // Replace with your own ConnectionID (from Dev.PlayerIO.com)
            Dictionary<string, string> authenticationArguments = new Dictionary<string, string>();
            authenticationArguments.Add("username", PlayerPrefs.GetString("Username"));
            authenticationArguments.Add("password", "YOUR_PLAYER_PASSWORD");
            PlayerIO.Authenticate(gameId, connectionId, authenticationArguments, null, delegate (Client client)
            {
                LoadingScript.player = client;
                SetProfilePicture(ProfilePicture, playerName);

                CoinsManager.LoadBalance();
                // Invite and Earn
                PlayerIO_PlayerInfo._Instance.FetchPlayerBonus();
            }, delegate (PlayerIOError error)
            {
                PlayerPrefs.SetString("LoggedIn", string.Empty);
                Debug.Log(error.Message);
            });
            // Cleared as soon as the request is sent, before either callback has run.
            PlayOption.check = false;
        }
    }

    /// <summary>
    /// BuyTickets and DonateUs each open an external web page in the browser.
    /// </summary>
    public void BuyTickets()
    {
        Application.OpenURL("http://game-site.example/buy-printable-tickets/");
    }

    public void DonateUs()
    {
        Application.OpenURL("http://game-site.example/donate/");
    }
}
