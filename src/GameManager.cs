/*
 * Runs the game screen while numbers are called. Each number passed to GenerateNumberBall becomes
 * a ball that slides through slots NumberPos1 to NumberPos6, is marked on the number board and is
 * voiced. In games that are neither party nor live, the number is also checked against dummy
 * players' claims. OnEnable prepares the screen and starts a 5-second connectivity poll that
 * OnDisable stops, and Start then sets the shared _Instance and resets the per-game ball state.
 * The poll and ReConnectAsync share the static Serversidecoding.ReconnectPending flag, so a
 * dropped room is rejoined after the link returns.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, not when the object is created, so code that reads it before this object
    /// has started gets whatever it held before.
    /// </summary>
    public static GameManager _Instance;
    public GameObject FriendPanel, HideBoardBtn,ScrollerObject, NumberGenerator, NumberBoard, BoardsObject, ScrollBoard, NumberBall, ClaimList;
    public GameObject SettingPanel, FriendsListPanel,PreStartDialog,WifiConnectionPanel;
    /// <summary>
    /// Ball background sprites, used in turn by SetRandomNumberBallImage; it indexes 0 to 3, so the
    /// array needs at least four entries.
    /// </summary>
    public Sprite[] NumberBallImages;
    /// <summary>
    /// The board text shown in black for the latest number; NumbersBoardSelected turns it yellow
    /// when the next number arrives.
    /// </summary>
    private TextMeshProUGUI PrevTextOfNumberBoard;
    /// <summary>
    /// Next index into NumberBallImages, cycling 0, 1, 2, 3, 0.
    /// </summary>
    private int NumberBallCount;
    /// <summary>
    /// GameStarted stays false until the first ShiftNumberBall call, and that call only flips it,
    /// so nothing is shifted for the very first ball.
    /// </summary>
    private bool GameStarted,gamePause;
    /// <summary>
    /// Height divided by width, set in OnEnable by SetObjectBasedOnScreenSize and read again by
    /// ShowBoard.
    /// </summary>
    private float screenAspectRatio;
    /// <summary>
    /// Every number already shown this game; GenerateNumberBall uses it to drop repeats.
    /// </summary>
    public List<int> randomBallNumber;

    private void OnEnable()
    {
        // Scaling runs first so screenAspectRatio is ready before ShowBoard can read it.
        SetObjectBasedOnScreenSize();
        PreStartDialog = null;
        
        // Only non-live games deduct the ticket cost here, in silver chips, and it happens each
        // time this object is enabled.
        if (!CreatePartyOption._Instance.LivePlayer)
        {
            CoinsManager.MinusSilverChips(CreatePartyOption.TicketCost);
        }
      
        // The pre-start dialog is destroyed when the first ball arrives, or when live prizes finish
        // loading.
        PreStartDialog = DialogLoader._Instance.LoadGamePreStartDialog();

        // Polls connectivity from 1 second after enabling, then every 5 seconds, until OnDisable
        // cancels it by the same method name.
        InvokeRepeating("CheckWifiConnectionAsync", 1, 5);

        // For live players this starts an asynchronous database load, and its callback may arrive
        // after the lines below have run.
        SetLiveEventPrize();
        // Cleared so that NumbersBoardSelected keeps running the dummy players' claim checks.
        CreatePartyOption.IsGameOver = false;
        if (ADMediationSDK._Instance != null)
        {
            ADMediationSDK._Instance.HideBannerAd();
        }
        // The number voice clips are picked by the language index saved in PlayerPrefs, which is 0
        // when none was saved.
        SoundManager._Instance.LoadNumberSound(PlayerPrefs.GetInt("Language"));
    }
    private void OnDisable()
    {
        // Stops the poll so it doesn't keep running against a disabled screen.
        CancelInvoke("CheckWifiConnectionAsync");
    }
   
    /// <summary>
    /// This runs every 5 seconds, starting 1 second after OnEnable. Serversidecoding.ReconnectPending is
    /// set to true when the connection drops and means a reconnect is still owed. It is cleared
    /// only after ReconnectRoomAsync has been awaited, so the room is rejoined once for each time
    /// the connection is lost.
    /// </summary>
    private async Task CheckWifiConnectionAsync()
    {
        if (LoadingScript.checkInternetConnection())
        {
            // Acts only on a change from offline to online: the panel is visible only after an
            // outage was seen, so a steady online state does nothing.
            if (WifiConnectionPanel.activeSelf)
            {
                DeActiveWifiPanel();

                if (Serversidecoding.ReconnectPending)
                {
                    // If ReconnectRoomAsync throws, the next line is skipped and ReconnectPending
                    // stays true.
                    await Serversidecoding._Instance.ReconnectRoomAsync();
                    Serversidecoding.ReconnectPending = false;
                }
            }
            
        }
        else
        {
            // The activeSelf check makes this block run once per outage; later polls that are
            // still offline leave the panel as it is.
            if (!WifiConnectionPanel.activeSelf)
            {
                Serversidecoding.ReconnectPending = true;
                WifiConnectionPanel.SetActive(true);
                // Switches the panel to its offline look and makes the retry button clickable.
                WifiConnectionPanel.transform.Find("WifiIcon").gameObject.SetActive(false);
                WifiConnectionPanel.transform.Find("NotWifiIcon").gameObject.SetActive(true);
                WifiConnectionPanel.transform.Find("Message").GetComponent<TextMeshProUGUI>().text = "Not Connected";
                WifiConnectionPanel.transform.Find("RetryBtn").GetComponent<Button>().interactable = true;
            }
         
        }
    }
    public void DeActiveWifiPanel()
    {
        // Runs as a coroutine so the "Connected" state can stay visible for one second before the
        // panel hides.
        StartCoroutine(DeActiveWifiPanelIEnum());
    }
    private IEnumerator DeActiveWifiPanelIEnum()
    {
        WifiConnectionPanel.transform.Find("WifiIcon").gameObject.SetActive(true);
        WifiConnectionPanel.transform.Find("NotWifiIcon").gameObject.SetActive(false);
        WifiConnectionPanel.transform.Find("Message").GetComponent<TextMeshProUGUI>().text = "Connected";
        WifiConnectionPanel.transform.Find("RetryBtn").GetComponent<Button>().interactable = false;
        yield return new WaitForSeconds(1f);
        // The panel stays active during that second, so CheckWifiConnectionAsync or ReConnectAsync
        // can still find it shown in that window.
        WifiConnectionPanel.SetActive(false);
    }
    /// <summary>
    /// Follows the same reconnect path as the poll, but on demand; it does nothing while offline or
    /// while the panel is hidden.
    /// </summary>
    public async Task ReConnectAsync()
    {
        if (LoadingScript.checkInternetConnection() && WifiConnectionPanel.activeSelf)
        {
            DeActiveWifiPanel();
         
            if (Serversidecoding.ReconnectPending)
            {
                await Serversidecoding._Instance.ReconnectRoomAsync();
                Serversidecoding.ReconnectPending = false;
            }
        }
    }
    
    void SetObjectBasedOnScreenSize()
    {
        // Example: 1080 by 1920 gives 0.5625 and keeps full scale; 1200 by 1920 gives 0.625 and
        // scales to 0.95; 1536 by 2048 gives 0.75 and scales to 0.92. A ratio such as 0.655 passes
        // neither of the first two tests and also keeps full scale.
        screenAspectRatio = ((float)Screen.height / (float)Screen.width);
        if (screenAspectRatio >= 0.62f && screenAspectRatio <= 0.65f)
        {
            NumberBoard.transform.localScale = Vector3.one * 0.95f;
            BoardsObject.transform.localScale = Vector3.one * 0.95f;
        }
        else if ( screenAspectRatio >= 0.66f)
        {
            NumberBoard.transform.localScale = Vector3.one * 0.92f;
            BoardsObject.transform.localScale = Vector3.one * 0.92f;
        }
        else
        {
            NumberBoard.transform.localScale = Vector3.one;
            BoardsObject.transform.localScale = Vector3.one;
        }
    }

    void Start()
    {
        _Instance = this;
        GameStarted = false;
        // Fresh number list and sprite index for each game, so duplicates and ball images start
        // over here.
        randomBallNumber = new List<int>();
        NumberBallCount = 0;
        // StartGame waits 2 seconds before applying the stored ticket pattern.
        StartCoroutine(StartGame());
        
        if (SoundManager._Instance.isVoice)
        {
            SoundManager._Instance.voiceAudioSource.PlayOneShot(SoundManager._Instance.Startgame);
        }
        // Hides the friends list content until ShowFriendsPanel opens it.
        FriendsListPanel.transform.GetChild(0).gameObject.SetActive(false);
        if (EventsData._Instance != null)

        {
            // Clears both event lists held by EventsData when that object exists.
            EventsData._Instance.eventsList.Clear();
            EventsData._Instance.myEventsList.Clear();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The back key is ignored while a FetchingDataDialog clone exists or the connection panel
        // is shown, so neither can be dismissed this way.
        if (Input.GetKeyDown(KeyCode.Escape)&& GameObject.Find("FetchingDataDialog(Clone)")==null && !WifiConnectionPanel.activeSelf)
        {
            // Only the first object tagged "Dialog" is checked. A result dialog returns to Main, a
            // party info dialog or no dialog opens the quit dialog, and any other tagged dialog
            // swallows the key.
            GameObject dialogBox = GameObject.FindGameObjectWithTag("Dialog");
            if (dialogBox != null)
            {
                if (dialogBox.name == "ResultDialog(Clone)")
                {
                    if (CreatePartyOption._Instance.PartyCreator || CreatePartyOption._Instance.PartyJoiner)
                    {
                        // SceneManager.LoadScene completes on the next frame, so the flag set on
                        // the following line is in place before Main loads.
                        SceneManager.LoadScene("Main");
                        CreatePartyOption.ShowPlayerPartyDialog = true;
                    }
                    else
                    {
                        // Players outside a party reset the party settings before leaving, while
                        // party members keep them and set ShowPlayerPartyDialog instead.
                        CreatePartyOption._Instance.ResetAllVariables();
                        SceneManager.LoadScene("Main");
                    }
                    
                }
                else if (dialogBox.name == "PlayerPartyInfo(Clone)")
                {
                    DialogLoader._Instance.LoadQuiteGameDialog();
                }

            }
            else
            {
                DialogLoader._Instance.LoadQuiteGameDialog();
            }
        }

    }
    IEnumerator StartGame()
    {
        // Both branches wait 2 seconds and store the same pattern string, so live and non-live
        // games start alike.
        if (!CreatePartyOption._Instance.LivePlayer)
        {
            yield return new WaitForSeconds(2f);
            GiveOldTicketData.SetTicketPattern(GiveOldTicketData.TicketsPattern.ToString());
            
        }
        else
        {
            yield return new WaitForSeconds(2f);
            GiveOldTicketData.SetTicketPattern(GiveOldTicketData.TicketsPattern.ToString());
        }
        StopCoroutine(StartGame());


    }
    /// <summary>
    /// Clears the static ticket state and the six claim flags on Serversidecoding, and stops
    /// BoardMaker's coroutines; FindObjectOfType needs a BoardMaker in the scene.
    /// </summary>
    void ResetVariable()
    {
        FindObjectOfType<BoardMaker>().StopAllCoroutines();
        TicketNumberGenerator.TotalBoardNo.Clear();
        TicketNumberGenerator.Tic = 0;
        TicketNumberGenerator.pattrn.Clear();
        Serversidecoding._Instance.Early = false;
        Serversidecoding._Instance.Top = false;
        Serversidecoding._Instance.Middle = false;
        Serversidecoding._Instance.Bottom = false;
        Serversidecoding._Instance.Full = false;
        Serversidecoding._Instance.Four = false;
    }
    public void ShowBoard()
    {
        HideBoardBtn.SetActive(true);
        ScrollerObject.transform.DOLocalMoveX(-175f, 0.5f);
        // NumberBoard's target X depends on the ratio: 565 for 0.62 to 0.65, 540 for 0.66 to 0.70,
        // 520 above 0.70, and 590 otherwise, which includes in-between ratios such as 0.655.
        if (screenAspectRatio >= 0.62f && screenAspectRatio <= 0.65f)
        {
            NumberBoard.transform.DOLocalMoveX(565f, 0.5f);
        }
        else if (screenAspectRatio >= 0.66f && screenAspectRatio <= 0.7f)
        {
            NumberBoard.transform.DOLocalMoveX(540f, 0.5f);
        }
        else if (screenAspectRatio > 0.7f)
        {
            NumberBoard.transform.DOLocalMoveX(520f, 0.5f);
        }
        else
        {
            NumberBoard.transform.DOLocalMoveX(590f, 0.5f);
        }
        // All three tweens run together over 0.5 seconds; HideBoard moves them back.
        ScrollBoard.transform.DOLocalMoveX(-170f, 0.5f);


    }
    public void HideBoard()
    {
        HideBoardBtn.SetActive(false);
        ScrollerObject.transform.DOLocalMoveX(0f, 0.5f);
        // 720 is the hidden X for the number board, and ScrollerObject and ScrollBoard return to
        // 0, undoing ShowBoard.
        NumberBoard.transform.DOLocalMoveX(720f, 0.5f);
        ScrollBoard.transform.DOLocalMoveX(0, 0.5f);
    }
    public void ShowFriendsPanel()
    {
        Animation anim = FriendsListPanel.GetComponent<Animation>();
        // Speed 1 plays the clip forward, which opens the panel.
        anim["FriendsListPanelAnim"].speed = 1;
        anim.Play("FriendsListPanelAnim");
        FriendsListPanel.transform.GetChild(0).gameObject.SetActive(true);
    }
    public void CloseFriendsPanel()
    {
        Animation anim = FriendsListPanel.GetComponent<Animation>();
        // Reverses the same clip: speed -1 with time set to the clip's length plays it from its
        // end back to its start.
        anim["FriendsListPanelAnim"].speed = -1;
        anim["FriendsListPanelAnim"].time = anim["FriendsListPanelAnim"].length;
        anim.Play("FriendsListPanelAnim");
        FriendsListPanel.transform.GetChild(0).gameObject.SetActive(false);
    }

    public void GenerateNumberBall(int Number)
    {
        // A number already in randomBallNumber is ignored, so calling this twice with 42 adds only
        // one ball.
        if (randomBallNumber.Contains(Number))
        {
            return;
        }
        else
        {
            // Shifting runs before the new ball is parented to NumberPos1, so the older ball there
            // starts moving to NumberPos2 while the new one takes its place.
            ShiftNumberBall();
            GameObject TempNumberBall = Instantiate(NumberBall);
            // worldPositionStays false keeps the prefab's local layout inside the slot.
            TempNumberBall.transform.SetParent(NumberGenerator.transform.Find("NumberPos1").transform, false);
            randomBallNumber.Add(Number);
            // For 42 the label reads "42" and the object is named "NumberBall42".
            TempNumberBall.transform.GetComponentInChildren<TextMeshProUGUI>().text = string.Empty + Number.ToString();
            TempNumberBall.name = "NumberBall" + Number;
            NumbersBoardSelected(Number);
            SetRandomNumberBallImage(TempNumberBall.transform.Find("BallImage").GetComponent<Image>());
            // The voice is skipped while the sound-effect source is playing; otherwise any voice
            // still playing is cut off for the new one.
            if (SoundManager._Instance.isVoice && !SoundManager._Instance.soundAudioSource.isPlaying)
            {
                SoundManager._Instance.voiceAudioSource.Stop();
                // The clip index is Number - 1, so numbers must start at 1 and not exceed the
                // number of clips.
                SoundManager._Instance.voiceAudioSource.PlayOneShot(SoundManager._Instance.GenerateNumber[Number - 1]);
            }

            // The first ball to arrive removes the pre-start dialog; later calls find the field
            // null.
            if (PreStartDialog != null)
            {
                Destroy(PreStartDialog);
                PreStartDialog = null;
            }
        }
    }
    void SetRandomNumberBallImage(Image ballImage)
    {
        // Example: balls 1 to 4 use sprites 0 to 3, and the fifth ball uses sprite 0 again.
        ballImage.sprite = NumberBallImages[NumberBallCount];
        NumberBallCount++;
        if (NumberBallCount == 4)
        {
            NumberBallCount = 0;
        }
    }
    public void ShiftNumberBall()
    {
        // The first call only marks the game started; from the second call on, each ball moves one
        // slot along, starting from the far end.
        if (GameStarted)
        {
            //num 5 to num 6
            if ((NumberGenerator.transform.Find("NumberPos5")) != null && (NumberGenerator.transform.Find("NumberPos6") != null))
            {
                if (NumberGenerator.transform.Find("NumberPos5").childCount > 0)
                {
                    Transform num5 = NumberGenerator.transform.Find("NumberPos5");
                    Transform num6 = NumberGenerator.transform.Find("NumberPos6");
                    // The ball leaving NumberPos5 shrinks to zero over 0.5 seconds while it
                    // travels to NumberPos6, where LerpObject destroys it.
                    num5.GetChild(0).transform.DOScale(Vector3.zero, 0.5f);
                    StartCoroutine(LerpObject(num5.GetChild(0).transform.position, num6.transform.position, 0.4f, num5.GetChild(0).gameObject, 6));
                }
            }

            //num 4 to num 5
            if ((NumberGenerator.transform.Find("NumberPos4")) != null && (NumberGenerator.transform.Find("NumberPos5") != null))
            {
                if (NumberGenerator.transform.Find("NumberPos4").childCount > 0)
                {
                    Transform num4 = NumberGenerator.transform.Find("NumberPos4");
                    Transform num5 = NumberGenerator.transform.Find("NumberPos5");
                    // The last argument names the slot the ball is reparented into when it
                    // arrives.
                    StartCoroutine(LerpObject(num4.GetChild(0).transform.position, num5.transform.position, 0.4f, num4.GetChild(0).gameObject, 5));
                }
            }

            //num 3 to num 4
            if ((NumberGenerator.transform.Find("NumberPos3")) != null && (NumberGenerator.transform.Find("NumberPos4") != null))
            {
                if (NumberGenerator.transform.Find("NumberPos3").childCount > 0)
                {
                    Transform num3 = NumberGenerator.transform.Find("NumberPos3");
                    Transform num4 = NumberGenerator.transform.Find("NumberPos4");
                    StartCoroutine(LerpObject(num3.GetChild(0).transform.position, num4.transform.position, 0.4f, num3.GetChild(0).gameObject, 4));
                }
            }

            //num 2 to num 3
            if ((NumberGenerator.transform.Find("NumberPos2")) != null && (NumberGenerator.transform.Find("NumberPos3") != null))
            {
                if (NumberGenerator.transform.Find("NumberPos2").childCount > 0)
                {
                    Transform num2 = NumberGenerator.transform.Find("NumberPos2");
                    Transform num3 = NumberGenerator.transform.Find("NumberPos3");
                    StartCoroutine(LerpObject(num2.GetChild(0).transform.position, num3.transform.position, 0.4f, num2.GetChild(0).gameObject, 3));
                }
            }

            //num 1 to num 2
            if ((NumberGenerator.transform.Find("NumberPos1")) != null && (NumberGenerator.transform.Find("NumberPos2") != null))
            {
                if (NumberGenerator.transform.Find("NumberPos1").childCount > 0)
                {
                    Transform num1 = NumberGenerator.transform.Find("NumberPos1");
                    Transform num2 = NumberGenerator.transform.Find("NumberPos2");
                    // The ball leaving NumberPos1 has its own Image and NumberBall components
                    // disabled for the move.
                    num1.GetChild(0).GetComponent<Image>().enabled = false;
                    num1.GetChild(0).GetComponent<NumberBall>().enabled = false;
                    // After 0.5 seconds, which is longer than the 0.4-second move, this removes
                    // any extra balls still under NumberPos1.
                    StartCoroutine(RemoveDuplicateNumberBall(num1));
                    StartCoroutine(LerpObject(num1.GetChild(0).transform.position, num2.transform.position, 0.4f, num1.GetChild(0).gameObject, 2));
                }
            }

        }
        else
        {
           
            GameStarted = true;
        }

    }

    /// <summary>
    /// Moves ball from one world position to another over `time` seconds, then reparents it into
    /// slot "NumberPos" + slotNumber, or destroys it in the last slot, NumberPos6. With time 0.4 the
    /// rate is 2.5 per second, so at 60 fps i rises by about 0.042 each frame and the move takes
    /// about 24 frames.
    /// </summary>
    IEnumerator LerpObject(Vector3 from, Vector3 to, float time, GameObject ball, int slotNumber)
    {
        // i is the interpolation fraction, from 0 to 1.
        float i = 0.0f;
        double rate = 1.0 / time;
        while (i < 1.0)
        {
            i += (float)(Time.deltaTime * rate);
            if (ball != null)
            {
                ball.transform.position = Vector3.Lerp(from, to, i);
                // Vector3.Lerp clamps its fraction at 1, so this test passes at the latest on the
                // frame i reaches 1; Unity's Vector3 equality is approximate.
                if (ball.transform.position == to)
                {
                    // Local position is zeroed before SetParent with worldPositionStays false, so
                    // the ball lands at the centre of its new slot.
                    ball.transform.localPosition = Vector3.zero;
                    if (slotNumber < 6)
                    {
                        ball.transform.SetParent(NumberGenerator.transform.Find("NumberPos" + slotNumber).transform, false);
                    }
                    else
                    {
                        // A ball reaching NumberPos6 is destroyed, and unused assets are released.
                        Destroy(ball);
                        Resources.UnloadUnusedAssets();
                    }
                    break;
                }
            }
            // If the ball is destroyed elsewhere mid-move, the loop keeps running until i reaches
            // 1 and then ends.
            yield return null;
        }
    }
    IEnumerator RemoveDuplicateNumberBall(Transform numberObj)
    {
        yield return new WaitForSeconds(0.5f);
        // Keeps only the last child, the most recently parented ball; with two children, index 0
        // is destroyed.
        if (numberObj.childCount > 1)
        {
            for (int i = 0; i < numberObj.transform.childCount - 1; i++)
            {
                Destroy(numberObj.transform.GetChild(i).gameObject);
            }
        }
        StopCoroutine(RemoveDuplicateNumberBall(numberObj));
    }

    public void NumbersBoardSelected(int randomNumber)
    {
        if (NumberBoard && NumberBoard.transform.Find("SelectedImage"))
        {
            // Board children are named by number, so 17 moves the highlight over the child named
            // "17".
            NumberBoard.transform.Find("SelectedImage").transform.position = NumberBoard.transform.Find("" + randomNumber.ToString()).transform.position;
        }
        else
        {
            Debug.Log("NULLL");
        }

        if (PrevTextOfNumberBoard != null)
        {
            // The previous number turns yellow and the new one black, so the latest number is the
            // one shown in black.
            PrevTextOfNumberBoard.color = Color.yellow;
        }
        NumberBoard.transform.Find("" + randomNumber.ToString()).GetComponent<TextMeshProUGUI>().color = Color.black;
        PrevTextOfNumberBoard = NumberBoard.transform.Find("" + randomNumber.ToString()).GetComponent<TextMeshProUGUI>();

        // Only in games that are neither party nor live does each dummy player check the number
        // for claims.
        if (CreatePartyOption._Instance != null && !CreatePartyOption._Instance.PartyCreator && !CreatePartyOption._Instance.PartyJoiner && !CreatePartyOption._Instance.LivePlayer)
        {
            if (CreateDummyPlayer._Instance != null)
            {
                if (CreateDummyPlayer.playersInfo != null && CreateDummyPlayer.playersInfo.Length > 0)
                {
                    foreach (var playerInfo in CreateDummyPlayer.playersInfo)
                    {
                        playerInfo.CheckNumberForClaim(randomNumber);
                    }
                }
            }

            if (DummyPlayerClaims._Instance != null)
            {
                // Dummy claims stop once IsGameOver is set; OnEnable clears it.
                if (CreatePartyOption.IsGameOver == false)
                {
                    DummyPlayerClaims._Instance.CheckNumberBall();
                    DummyPlayerClaims._Instance.DummyFullHouse();
                }
            }
        }
    }


    public void EnableSettingPanel()
    {
        // Toggles the panel; the sound icon is refreshed only when the panel opens.
        if (SettingPanel.activeSelf)
        {
            SettingPanel.SetActive(false);
        }
        else
        {
            SettingPanel.SetActive(true);
            if (GameObject.Find("SoundOff"))
            {
                // GameObject.Find only finds active objects, so this runs after the panel is
                // activated. SoundOff's first child is hidden when both sound and voice are off,
                // and shown when either is on.
                if (!SoundManager._Instance.isSound && !SoundManager._Instance.isVoice)
                {
                    GameObject.Find("SoundOff").transform.GetChild(0).gameObject.SetActive(false);
                }
                else
                {
                    GameObject.Find("SoundOff").transform.GetChild(0).gameObject.SetActive(true);
                }
            }


        }
    }


    void OnApplicationQuit()
    {
        // On quit the server is told the player left. If the number-selection object exists, the
        // boards are checked and a disconnect is also sent, and chips are saved when player info
        // exists.
        Serversidecoding._Instance.SendLeftUsingHomeButton();
        if (CardNumberSelected._Instance != null)
        {
            CardNumberSelected._Instance.checkNumberOfBoard(true);
            Serversidecoding._Instance.SendPlayerDisconnected(true);
        }
       
            if (PlayerIO_PlayerInfo._Instance != null)
            {
                PlayerIO_PlayerInfo._Instance.SetPlayerChips();
            }

    }
    void OnApplicationPause(bool pauseStatus)
    {
        // Only moving to the background saves anything; resuming does nothing here.
        if (pauseStatus)
        {
            // The selected numbers are stored only when their string form is not empty.
            if (!string.IsNullOrEmpty(GiveOldTicketData.SelectedNoList.ToString()))
            {
                GiveOldTicketData.SetSelectedNo(GiveOldTicketData.SelectedNoList.ToString());
            }

        }
    }
    void SetLiveEventPrize()
    {
        // Only live players load prizes; other games keep the prize values already held in
        // CreatePartyOption.
        if (CreatePartyOption._Instance.LivePlayer)
        {
            // Loads this party's record from the AdminParties table by party name; the delegate
            // runs when the load completes.
            LoadingScript.player.BigDB.Load("AdminParties", CreatePartyOption._Instance.partyname, delegate (PlayerIOClient.DatabaseObject result)
            {
                if(result!=null)
                {
                    // Each of the six claim entries copies its Cost, as a string, into the
                    // matching static prize; an entry without Cost keeps the earlier value.
                    if (result.GetObject("EarlyFive").Contains("Cost"))
                    {
                        CreatePartyOption.EarlyFiveClaimPrize = result.GetObject("EarlyFive").GetString("Cost");
                    }
                    if (result.GetObject("TopLine").Contains("Cost"))
                    {
                        CreatePartyOption.TopLineClaimPrize = result.GetObject("TopLine").GetString("Cost");
                    }
                    if (result.GetObject("MiddleLine").Contains("Cost"))
                    {
                        CreatePartyOption.MiddleLineClaimPrize = result.GetObject("MiddleLine").GetString("Cost");
                    }
                    if (result.GetObject("BottomLine").Contains("Cost"))
                    {
                        CreatePartyOption.BottomLineClaimPrize = result.GetObject("BottomLine").GetString("Cost");
                    }
                    if (result.GetObject("FourCorner").Contains("Cost"))
                    {
                        CreatePartyOption.FourCornersClaimPrize = result.GetObject("FourCorner").GetString("Cost");
                    }
                    if (result.GetObject("FullHouse").Contains("Cost"))
                    {
                        CreatePartyOption.FullHouseClaimPrize = result.GetObject("FullHouse").GetString("Cost");
                    }

                    // Unity treats a destroyed object as equal to null. So this does nothing if
                    // the first ball already removed the dialog, and after this Destroy the check
                    // in GenerateNumberBall also skips it.
                    if (PreStartDialog != null)

                    {
                        Destroy(PreStartDialog);
                    }
                }
            });
        }
    }
    /// <summary>
    /// Fades the second child of SettingPanel and six Images inside it, in or out.
    /// </summary>
    IEnumerator displaySettingPanel(bool fadeIn)
    {
        GameObject panel = SettingPanel.transform.GetChild(1).transform.gameObject;
        int frameCount = 0;
        Color fp = panel.transform.GetComponent<Image>().color;
        Color fp1 = panel.transform.GetChild(0).GetComponent<Image>().color;
        Color fp2 = panel.transform.GetChild(1).GetComponent<Image>().color;
        Color fp3 = panel.transform.GetChild(2).GetComponent<Image>().color;
        Color fp4 = panel.transform.GetChild(3).GetComponent<Image>().color;
        Color fp5 = panel.transform.GetChild(4).GetComponent<Image>().color;
        Color fp6 = panel.transform.GetChild(4).GetChild(0).GetComponent<Image>().color;
        if (fadeIn)
        {
            fp.a = 0f;
            fp1.a = 0f;
            fp2.a = 0f;
            fp3.a = 0f;
            fp4.a = 0f;
            fp5.a = 0f;
            fp6.a = 0f;
            panel.transform.GetComponent<Image>().color = fp;
            panel.transform.GetChild(0).GetComponent<Image>().color = fp1;
            panel.transform.GetChild(1).GetComponent<Image>().color = fp2;
            panel.transform.GetChild(2).GetComponent<Image>().color = fp3;
            panel.transform.GetChild(3).GetComponent<Image>().color = fp4;
            panel.transform.GetChild(4).GetComponent<Image>().color = fp5;
            panel.transform.GetChild(4).GetChild(0).GetComponent<Image>().color = fp6;
            // time grows by 6 per second, so the loop ends after about half a second, which is
            // about 30 frames at 60 fps.
            float speed = 6f;
            float time = 0f;
            while (time < 3f)
            {
                time += Time.deltaTime * speed;
                frameCount++;
                // Alpha rises by a fixed step per frame, not per second. At 30 frames that adds
                // about 1.18, so the final alpha depends on frame rate.
                fp.a += 0.0392f;
                fp1.a += 0.0392f;
                fp2.a += 0.0392f;
                fp3.a += 0.0392f;
                fp4.a += 0.0392f;
                fp5.a += 0.0392f;
                fp6.a += 0.0392f;
                panel.transform.GetComponent<Image>().color = fp;
                panel.transform.GetChild(0).GetComponent<Image>().color = fp1;
                panel.transform.GetChild(1).GetComponent<Image>().color = fp2;
                panel.transform.GetChild(2).GetComponent<Image>().color = fp3;
                panel.transform.GetChild(3).GetComponent<Image>().color = fp4;
                panel.transform.GetChild(4).GetComponent<Image>().color = fp5;
                panel.transform.GetChild(4).GetChild(0).GetComponent<Image>().color = fp6;
                yield return null;
            }
            frameCount = 0;
        }
        else
        {
            float speed = 6f;
            float time = 0f;
            while (time < 3f)
            {
                time += Time.deltaTime * speed;
                // The children use larger steps, 0.0492 and 0.0942, than the panel's 0.0392, so
                // they fade out before the background does.
                fp.a -= 0.0392f;
                fp1.a -= 0.0492f;
                fp2.a -= 0.0492f;
                fp3.a -= 0.0492f;
                fp4.a -= 0.0492f;
                fp5.a -= 0.0492f;
                fp6.a -= 0.0942f;
                panel.transform.GetComponent<Image>().color = fp;
                panel.transform.GetChild(0).GetComponent<Image>().color = fp1;
                panel.transform.GetChild(1).GetComponent<Image>().color = fp2;
                panel.transform.GetChild(2).GetComponent<Image>().color = fp3;
                panel.transform.GetChild(3).GetComponent<Image>().color = fp4;
                panel.transform.GetChild(4).GetComponent<Image>().color = fp5;
                panel.transform.GetChild(4).GetChild(0).GetComponent<Image>().color = fp6;
                yield return null;
            }

            // The whole SettingPanel is hidden once the fade-out loop ends.
            SettingPanel.SetActive(false);
        }
    }
}
