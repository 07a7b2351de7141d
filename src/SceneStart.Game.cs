using UnityEngine;
using UnityEngine.UI;

public static partial class SceneStart
{
    // Game: the game screen (GameManager and the scripts it reaches); tickets, balls and player rows are views.
    static void Game()
    {
        GameObject canvas = Root("MainCanvas");
        GameObject root = Root("GameManager");
        GameManager game = root.AddComponent<GameManager>();
        root.AddComponent<DummyPlayerClaims>();

        // Called balls move through NumberPos1..6 (the first children: a rejoin fills them by index).
        game.NumberGenerator = Obj(canvas, "NumberGenerator");
        for (int i = 1; i <= 6; i++) Obj(game.NumberGenerator, "NumberPos" + i);
        game.NumberBall = Resources.Load<GameObject>("Prefab/NumberBall");
        game.NumberBallImages = new Sprite[4];
        for (int i = 0; i < 4; i++) game.NumberBallImages[i] = Art("NumberBall" + (i + 1));

        // The number board: "1".."90" and the marker of the last call.
        game.NumberBoard = Obj(canvas, "NumberBoard");
        for (int i = 1; i <= 90; i++) Label(game.NumberBoard, i.ToString(), i.ToString());
        Add<Image>(game.NumberBoard, "SelectedImage");
        Btn(canvas, "ShowBoardBtn", game.ShowBoard);
        game.HideBoardBtn = Btn(canvas, "HideBoardBtn", game.HideBoard, false).gameObject;

        // The tickets' scroll view: BoardMaker fills its Content; ScrollManager sits on its scrollbar.
        game.ScrollerObject = Obj(canvas, "Scroller");
        game.BoardsObject = Obj(game.ScrollerObject, "BoardsObject");
        game.BoardsObject.AddComponent<BoardMaker>().BoardList = Obj(Obj(game.BoardsObject, "Viewport"), "Content").transform;
        GameObject bar = Obj(game.BoardsObject, "Scrollbar Vertical");
        ScrollManager scroll = bar.AddComponent<ScrollManager>();
        bar.AddComponent<Scrollbar>().onValueChanged.AddListener(v => scroll.ScrollBoard());
        game.ScrollBoard = Obj(canvas, "ScrollBoard");
        scroll.ScrollUp = Btn(game.ScrollBoard, "ScrollUp", scroll.ScrollUpButton).gameObject;
        scroll.ScrollDown = Btn(game.ScrollBoard, "ScrollDown", scroll.ScrollDownButton).gameObject;

        // Players' pictures (claims fly to them) and the players' list panel with its rows.
        game.FriendPanel = Obj(canvas, "FriendPanel");
        Obj(Obj(Obj(game.FriendPanel, "Scroll View"), "Viewport"), "Content");
        game.FriendsListPanel = Obj(canvas, "FriendsListPanel");
        Animation anim = game.FriendsListPanel.AddComponent<Animation>();
        anim.clipName = "FriendsListPanelAnim";
        anim.playAutomatically = false;
        Btn(game.FriendsListPanel, "CloseBtn", game.CloseFriendsPanel, false);
        CreateDummyPlayer players = Obj(Obj(Obj(game.FriendsListPanel, "Scroll View"), "Viewport"), "Content").AddComponent<CreateDummyPlayer>();
        players.ProfilePictures = Pictures();
        players.txtfile = Resources.Load<TextAsset>("DummyNames");
        Btn(canvas, "FriendsBtn", game.ShowFriendsPanel);

        // Claims shown as they are won, by claim number (Serversidecoding's order).
        game.ClaimList = Obj(canvas, "ClaimList");
        foreach (string claim in new[] { "Early Five", "Bottom Line", "Middle Line", "Four Corners", "Top Line", "Full House" })
            Label(game.ClaimList, claim.Replace(" ", ""), claim).gameObject.SetActive(false);

        TotalClaim totals = Obj(canvas, "TotalClaim").AddComponent<TotalClaim>();
        totals.claim = Label(totals.gameObject, "Claim").gameObject;
        totals.PlayerCount = Label(totals.gameObject, "PlayerCount").gameObject;
        totals.TotalTicket = Label(totals.gameObject, "TotalTicket").gameObject;
        totals.PowerTimer = Add<Image>(totals.gameObject, "PowerTimer");

        // Settings: SoundOff's first child is the "on" mark that GameManager and SoundOption look up.
        game.SettingPanel = Obj(canvas, "SettingPanel", false);
        SettingPanel settings = game.SettingPanel.AddComponent<SettingPanel>();
        settings.SoundOn = Obj(Btn(game.SettingPanel, "SoundOff", settings.SoundOnOff).gameObject, "SoundOn");
        Btn(game.SettingPanel, "SoundOptionBtn", settings.SoundOption);
        Btn(game.SettingPanel, "VoiceBtn", settings.LaddyVoice);
        Btn(game.SettingPanel, "InfoBtn", settings.Info);
        Btn(game.SettingPanel, "QuitBtn", settings.Back);
        Btn(canvas, "SettingBtn", game.EnableSettingPanel);

        game.WifiConnectionPanel = WifiPanel(canvas, () => { _ = game.ReConnectAsync(); });
        Show(canvas, root);
    }

    // A blank sprite of that name (art nobody compares by name).
    static Sprite Art(string name)
    {
        Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        sprite.name = name;
        return sprite;
    }
}
