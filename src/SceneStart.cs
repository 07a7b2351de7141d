/*
 * Builds each scene's objects in code when Unity loads that scene. Hook registers OnSceneLoaded,
 * which picks a builder by build index. Each builder uses the small helpers to create a root, its
 * children, components, field links and button listeners, then calls Show. Loading also creates
 * the managers that persist across scenes, but only on the first visit. The other builders in this
 * partial class share the helpers and the placeholder art.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// The start. There are no engine scene files here, so when a scene loads this creates its objects
/// with the components, children, fields and button handlers the scripts use, as the scene would.
/// Each scene root is built inactive and switched on at the end, so Awake sees the wired fields.
/// </summary>
public static partial class SceneStart
{
    public static void Hook()
    {
        // Call Hook once, before the first scene loads. Each call adds one more handler, and every
        // handler builds the scene's objects again. A scene that has already loaded gets nothing.
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Indices 0 to 3 map to Loading, PlayOption, Main and Game; any other index gets no
        // objects. The mode isn't checked, so an additive load also builds objects here.
        switch (scene.buildIndex)
        {
            case 0: Loading(); break;
            case 1: PlayOptionScene(); break;
            case 2: Main(); break;
            case 3: Game(); break;
        }
    }

    // A root object, inactive until Show.
    static GameObject Root(string name)
    {
        GameObject go = new GameObject(name);
        // Awake runs only when an object first becomes active, so components added while the
        // object is off wait until Show.
        go.SetActive(false);
        return go;
    }

    static void Show(params GameObject[] roots)
    {
        // Each SetActive(true) runs Awake on that root's components at once, so roots wake in the
        // order they are passed.
        foreach (GameObject go in roots) go.SetActive(true);
    }

    static GameObject Obj(GameObject parent, string name, bool active = true)
    {
        GameObject go = new GameObject(name);
        // With worldPositionStays false, the new child keeps its local position instead of being
        // shifted to stay put in world space.
        go.transform.SetParent(parent.transform, false);
        // A child made with active true is still off while its root is inactive. A child made with
        // active false stays hidden after Show.
        go.SetActive(active);
        return go;
    }

    static T Add<T>(GameObject parent, string name, bool active = true) where T : Component
    {
        return Obj(parent, name, active).AddComponent<T>();
    }

    static TextMeshProUGUI Label(GameObject parent, string name, string text = "")
    {
        // The text component sits on its own child object named by name, and the parent carries no
        // text.
        TextMeshProUGUI label = Add<TextMeshProUGUI>(parent, name);
        label.text = text;
        return label;
    }

    static Button Btn(GameObject parent, string name, UnityAction onClick, bool active = true)
    {
        GameObject go = Obj(parent, name, active);
        // The Image is the graphic that receives the pointer, so the Button can be clicked.
        go.AddComponent<Image>();
        Button button = go.AddComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }

    // The preset profile pictures, blank placeholders named Picture1..Picture10 as the scripts compare them.
    static Sprite[] Pictures()
    {
        // Index i holds "Picture" + (i + 1): pictures[0] is Picture1 and pictures[9] is Picture10.
        Sprite[] pictures = new Sprite[10];
        for (int i = 0; i < pictures.Length; i++) pictures[i] = Art("Picture" + (i + 1));
        return pictures;
    }

    // The connection panel shown by MainCanvas and GameManager while offline.
    static GameObject WifiPanel(GameObject parent, UnityAction retry)
    {
        // The panel starts hidden. Its Message label is empty and RetryBtn calls retry.
        GameObject panel = Obj(parent, "WifiConnectionPanel", false);
        Obj(panel, "WifiIcon");
        Obj(panel, "NotWifiIcon");
        Label(panel, "Message");
        Btn(panel, "RetryBtn", retry);
        return panel;
    }

    // Loading: the kept managers (made once, then kept) and the loading script.
    static void Loading()
    {
        // Scene 0 can load again. GameObject.Find only sees active objects, and the kept
        // SoundManager is active after its first Show, so it is found and no second set of
        // managers is made.
        if (GameObject.Find("SoundManager") == null)
        {
            GameObject sound = Root("SoundManager");
            SoundManager soundManager = sound.AddComponent<SoundManager>();
            // Both sources sit on one object: the first is the voice source, the second the sound
            // source.
            soundManager.voiceAudioSource = sound.AddComponent<AudioSource>();
            soundManager.soundAudioSource = sound.AddComponent<AudioSource>();
            soundManager.TicketPlay = Clips("TicketPlay", 4);
            soundManager.SuccessClaim = Clips("SuccessClaim", 6);
            // GenerateNumber[0] is named Number1 and GenerateNumber[89] is Number90.
            soundManager.GenerateNumber = Clips("Number", 90);
            soundManager.PowerUps = Clips("PowerUps", 3);
            soundManager.YouWon = Clip("YouWon");
            soundManager.welComeSound = Clip("Welcome");
            soundManager.ticketClick = Clip("TicketClick");
            soundManager.Startgame = Clip("StartGame");
            soundManager.playAgain = Clip("PlayAgain");
            soundManager.GameOver = Clip("GameOver");
            soundManager.claimWin = Clip("ClaimWin");
            soundManager.buttonTap = Clip("ButtonTap");
            soundManager.bogie = Clip("Bogie");
            soundManager.ClapSound = Clip("Clap");
            soundManager.EventStartUpAlert = Clip("EventStartUpAlert");

            GameObject canvas = Root("DialogCanvas");
            // The dialog object is a child of the canvas and starts hidden.
            canvas.AddComponent<DialogCanvas>().FetchingDataDialog = Obj(canvas, "FetchingDataDialog", false);

            // Each Manager call makes an inactive root named after its component type, holding
            // just that component.
            GameObject[] kept =
            {
                sound, canvas, Manager<DialogLoader>(), Manager<CoinsManager>(), Manager<CreatePartyOption>(),
                Manager<PlayerIO_PlayerInfo>(), Manager<Serversidecoding>(), Manager<GiveOldTicketData>(),
                Manager<PlayerResultData>(), Manager<ProfileManager>(), Manager<FBAppRequest>(), Manager<FBConnection>(),
                Manager<EventsData>(), Manager<IAPMethods>(), Manager<AndroidIAP>(), Manager<ADMediationSDK>(),
                Manager<BranchIO>(), Manager<OneSignalScript>()
            };
            // DontDestroyOnLoad acts on root objects, and every entry here is a root. They survive
            // the loads of later scenes.
            foreach (GameObject go in kept) UnityEngine.Object.DontDestroyOnLoad(go);
            // All these objects are activated after being marked persistent. Awake then runs in
            // array order: SoundManager first, then DialogCanvas, then DialogLoader and so on.
            Show(kept);
        }
        // The Loading root is made on every load of scene 0, unlike the kept managers above.
        GameObject loading = Root("Loading");
        Obj(loading, "MainCanvas");
        loading.AddComponent<LoadingScript>();
        Show(loading);
    }

    static GameObject Manager<T>() where T : Component
    {
        // The object takes the type's name, e.g. "DialogLoader" for Manager<DialogLoader>().
        GameObject go = Root(typeof(T).Name);
        go.AddComponent<T>();
        return go;
    }

    // Sound placeholders: blank clips named after what they stand for.
    static AudioClip Clip(string name)
    {
        // One sample, one channel, 44100 Hz and not streamed: a clip with no audible length.
        return AudioClip.Create(name, 1, 1, 44100, false);
    }

    static AudioClip[] Clips(string name, int count)
    {
        AudioClip[] clips = new AudioClip[count];
        // Clips("Number", 90) gives Number1 to Number90.
        for (int i = 0; i < count; i++) clips[i] = Clip(name + (i + 1));
        return clips;
    }

    // PlayOption: the sign-in screen.
    static void PlayOptionScene()
    {
        GameObject canvas = Root("MainCanvas");
        PlayOption playOption = canvas.AddComponent<PlayOption>();
        // The Apple button's listener does nothing.
        playOption.AppleButton = Btn(canvas, "AppleButton", () => { }).gameObject;
        playOption.GuestButton = Btn(canvas, "GuestButton", playOption.PlayGuest).gameObject;
        Btn(canvas, "FacebookButton", playOption.LoginWithFacebook);
        Btn(canvas, "HelpButton", playOption.OnHelp);
        playOption.PlayGuestPanel = Obj(canvas, "PlayGuestPanel", false);
        playOption.ProfilePicture = Add<Image>(canvas, "ProfilePicture");
        Show(canvas);
    }

    // Main: the menu, its side panels and the profile panel.
    static void Main()
    {
        GameObject canvas = Root("MainCanvas");
        MainCanvas menu = canvas.AddComponent<MainCanvas>();
        menu.ProfilePictures = Pictures();
        menu.Sprt = new System.Collections.Generic.List<GameObject>();

        GameObject top = Obj(canvas, "TopPanel");
        menu.playerName = Label(top, "PlayerName");
        menu.ProfilePicture = Btn(top, "ProfilePicture", menu.PlayerInfo).GetComponent<Image>();
        // The menu starts showing the first preset picture, Picture1.
        menu.ProfilePicture.sprite = menu.ProfilePictures[0];
        // The chip count label is a child of its store button, so tapping the count opens the
        // store.
        menu.GoldenChips = Label(Btn(top, "GoldenCoins", menu.GoldenCoinStore).gameObject, "GoldenChips");
        menu.SilverChips = Label(Btn(top, "SilverCoins", menu.SilverCoinStore).gameObject, "SilverChips");
        Btn(top, "SettingBtn", menu.OnSetting);

        menu.middlePanel = Obj(canvas, "MiddlePanel");
        Btn(menu.middlePanel, "PlayBtn", menu.Play);
        Btn(menu.middlePanel, "PartyBtn", menu.Party);
        Btn(menu.middlePanel, "LiveBtn", menu.LiveZensavik);
        menu.Direct_EventPanel = Btn(menu.middlePanel, "Direct_EventPanel", menu.ShowDirectLatestEvent).gameObject;

        menu.OptionPanel = Obj(canvas, "OptionPanel");
        Btn(menu.OptionPanel, "SendGiftBtn", menu.SendGift);
        menu.FBMessages = Btn(menu.OptionPanel, "FBMessages", menu.FBMessageDialog).gameObject;
        // The two message counters name their label differently: "Text" here and "Counter" for
        // invitations.
        Label(Obj(menu.FBMessages, "MessageCounter"), "Text");
        menu.FBInvitations = Btn(menu.OptionPanel, "FBInvitations", menu.FBInvitationMessage).gameObject;
        Label(Obj(menu.FBInvitations, "MessageCounter"), "Counter");
        Btn(menu.OptionPanel, "InviteAndEarnBtn", menu.InviteAndEarn);
        Btn(menu.OptionPanel, "WatchVideoBtn", menu.WatchVideo);
        Btn(menu.OptionPanel, "BuyTicketsBtn", menu.BuyTickets);
        Btn(menu.OptionPanel, "DonateBtn", menu.DonateUs);
        Btn(menu.OptionPanel, "VoiceBtn", menu.OnVoice);
        Btn(menu.OptionPanel, "RateBtn", menu.OnRate);
        menu.MessageCloud = Obj(canvas, "MessageCloud", false);

        menu.PartySelectionPanel = Obj(canvas, "PartySelectionPanel", false);
        menu.parent_PartySelection = Obj(menu.PartySelectionPanel, "Parent");
        Btn(menu.parent_PartySelection, "CreatePartyBtn", menu.CreateParty);
        Btn(menu.parent_PartySelection, "JoinPartyBtn", menu.JoinParty);
        Btn(menu.parent_PartySelection, "PartyInfoBtn", menu.ZensavikPatyInfo);
        Btn(menu.parent_PartySelection, "BackBtn", menu.BackFromCreateParty);

        menu.JoiningPanel = Obj(canvas, "JoiningPanel", false);
        menu.parent_Joinparty = Obj(menu.JoiningPanel, "Parent");
        Btn(menu.parent_Joinparty, "FriendsPartyBtn", menu.FriendsParty);
        Btn(menu.parent_Joinparty, "EnterCodeBtn", menu.EnterCode);
        Btn(menu.parent_Joinparty, "BackBtn", menu.BackFromPartyOption);

        menu.LiveZensavikPanel = Obj(canvas, "LiveZensavikPanel", false);
        menu.LiveZensavikMiddlePanel = Obj(menu.LiveZensavikPanel, "MiddlePanel");
        Btn(menu.LiveZensavikMiddlePanel, "WinPrizesBtn", menu.WinPrizes);
        Btn(menu.LiveZensavikMiddlePanel, "LiveEventsBtn", menu.LiveEvents);
        Btn(menu.LiveZensavikMiddlePanel, "MyPartiesBtn", menu.MyPartiyPanel);
        Btn(menu.LiveZensavikMiddlePanel, "BackBtn", menu.BackFromLiveZensavik);

        menu.ChangeProfilePanel = ProfilePanel(canvas, menu.ProfilePictures);
        // Both fields hold the same panel object.
        menu.changeProfPicPanel = menu.ChangeProfilePanel;
        // This button sits in the top panel and only shows the profile panel.
        Btn(top, "ChangeProfileBtn", () => menu.ChangeProfilePanel.SetActive(true));
        menu.WifiConnectionPanel = WifiPanel(canvas, menu.Reconnect);
        Show(canvas);
    }

    // The profile panel: preset pictures (each with a Frame), the camera, name and picture.
    static GameObject ProfilePanel(GameObject parent, Sprite[] pictures)
    {
        GameObject panel = Obj(parent, "ChangeProfilePanel", false);
        // The profile panel's behaviour comes from PlayGuestPanel, the same type the guest sign-in
        // uses.
        PlayGuestPanel profile = panel.AddComponent<PlayGuestPanel>();
        profile.playerName = Label(panel, "PlayerName");
        profile.image = Add<Image>(panel, "Image");
        profile.AllProfilePic = new GameObject[pictures.Length];
        GameObject list = Obj(panel, "Pictures");
        for (int i = 0; i < pictures.Length; i++)
        {
            // Each button is named after its sprite, so picture i's button is "Picture" + (i + 1),
            // and its Frame child is AllProfilePic[i].
            Button picture = Btn(list, pictures[i].name, profile.selectPicture);
            picture.GetComponent<Image>().sprite = pictures[i];
            // Every frame starts hidden.
            profile.AllProfilePic[i] = Obj(picture.gameObject, "Frame", false);
        }
        profile.ChangeBtn = Btn(panel, "ChangeBtn", profile.Change).gameObject;
        Btn(panel, "CloseBtn", profile.Close);
        Btn(panel, "CameraBtn", profile.TakeImageFromCamera);
        // The camera panel and its buttons start hidden.
        profile.cameraPanel = Obj(panel, "CameraPanel", false);
        profile.cameraScreen = Add<RawImage>(profile.cameraPanel, "CameraScreen");
        profile.btnSelfy = Btn(profile.cameraPanel, "SelfyBtn", profile.Selfy).gameObject;
        profile.btnCapture = Btn(profile.cameraPanel, "CaptureBtn", profile.CaptureImage).gameObject;
        Btn(profile.cameraPanel, "CancelBtn", profile.cancle);
        return panel;
    }
}
