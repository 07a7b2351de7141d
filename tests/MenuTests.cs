/*
 * Exercises the main menu through the test host: store packs and their billing outcome, settings
 * and sound switches kept in PlayerPrefs, player info, ads, referral sharing, connection loss and
 * rejoin, and back-key handling. Menu signs in and closes the dialogs that open at sign-in, so
 * most tests start from a bare menu. The checks then read recorded requests on the billing,
 * notification, browser, ads and share classes, as well as the UI text.
 */
using System.Linq;
using PlayerIOClient;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : Play
{
    // The main menu with the dialogs shown at sign-in closed.
    void Menu()
    {
        SignInGuest();
        // Escape closes one tagged dialog per press; at most six presses are made, and the assert
        // fails the test if any dialog is left.
        for (int i = 0; i < 6 && GameObject.FindGameObjectWithTag("Dialog") != null; i++) host.Key("escape");
        Assert.Null(GameObject.FindGameObjectWithTag("Dialog"));
    }

    string Info => Text("InformationDialog(Clone)/Dialog/Message");

    [Fact]
    public void StorePacksGoToBillingWhichAnswersUnpaid()
    {
        Menu();
        host.Tap("SilverCoins");
        Assert.Equal("10000", Text("TotalSilverCoin"));
        // By default billing answers unpaid, so "Purchase canceled." shows and no fetching dialog
        // stays open.
        host.Tap("SilverCoinStoreDialog(Clone)/Pack50000");
        Assert.Equal("Purchase canceled.", Info);
        Assert.Null(host.Find("FetchingDataDialog(Clone)"));
        host.Tap("InformationDialog(Clone)/Dialog/Back");
        host.Tap("SilverCoinStoreDialog(Clone)/Close");
        host.Tap("GoldenCoins");
        Assert.Equal("1000", Text("TotalGoldenCoin"));
        host.Tap("GoldenCoinStoreDialog(Clone)/Pack25000");
        Assert.Equal("Purchase canceled.", Info);
        // Both product ids are recorded in tap order, while the balances stay at the 1000 golden
        // and 10000 silver from sign-in.
        Assert.Equal(new[] { "com.zensavik.silvercoins_50000", "com.zensavik.goldencoins_25000" }, AndroidInAppPurchaseManager.PurchaseRequests);
        Assert.Equal("1000", Text("GoldenChips"));
        Assert.Equal("10000", Text("SilverChips"));
    }

    [Fact]
    public void PaidPackIsConsumedAndCreditsItsOwnAmount()
    {
        Menu();
        // Switches billing to report success for this test.
        AndroidInAppPurchaseManager.TestPurchaseSucceeds = true;
        host.Tap("GoldenCoins");
        host.Tap("GoldenCoinStoreDialog(Clone)/Pack25000");
        host.Wait(1);
        // The paid pack is consumed once, and 1000 + 25000 = 26000 shows in the store, in the top
        // bar and in storage.
        Assert.Equal(new[] { "com.zensavik.goldencoins_25000" }, AndroidInAppPurchaseManager.ConsumeRequests);
        Assert.Equal("26000", Text("TotalGoldenCoin"));
        Assert.Equal("26000", Text("GoldenChips"));
        Assert.Equal(26000, Chips().GetInt("PlayerGoldChips"));
        Assert.Null(host.Find("FetchingDataDialog(Clone)"));
    }

    [Fact]
    public void SettingsSwitchNotificationsSoundLanguageAndOpenLinks()
    {
        Menu();
        host.Tap("SettingBtn");
        host.Slide("Notification", 1);
        // The notification switch is stored as the string "1" and cancels the notification with id
        // 0.
        Assert.Equal("1", PlayerPrefs.GetString("notificationonoff"));
        Assert.Equal(new[] { 0 }, AndroidNotificationManager.Cancelled);
        host.Tap("SettingDialog(Clone)/Dialog/PrivacyPolicy");
        host.Tap("SettingDialog(Clone)/Dialog/GameTutorial");
        host.Tap("SettingDialog(Clone)/Dialog/HowToPlay");
        // The settings links are opened outside the app, in tap order.
        Assert.Equal(new[] { "http://partygame.example/privacy-policy/", "http://partygame.example/game-tutorial/", "https://youtu.be/ZTkQ8F3yFwE" }, Engine.OpenedUrls);

        host.Tap("SettingDialog(Clone)/Dialog/Sound");
        // Moving DisableAll to 1 sets both sound and voice switches to 1, mutes both audio sources
        // and stores 0 for each preference.
        host.Slide("DisableAll", 1);
        Assert.Contains("SoundEffect [1]", host.Show("SoundOptionDialog(Clone)"));
        Assert.Contains("VoiceEffect [1]", host.Show("SoundOptionDialog(Clone)"));
        Assert.Equal(0, SoundManager._Instance.soundAudioSource.volume);
        Assert.Equal(0, SoundManager._Instance.voiceAudioSource.volume);
        Assert.Equal(0, PlayerPrefs.GetInt("sound") + PlayerPrefs.GetInt("voice"));
        host.Tap("SoundOptionDialog(Clone)/Dialog/Close");

        host.Tap("SettingBtn");
        // Reopening settings shows the notification switch still at 1.
        Assert.Contains("Notification [1]", host.Show("SettingDialog(Clone)"));
        host.Tap("SettingDialog(Clone)/Dialog/Language");
        host.Tap("SelectLanguage(Clone)/Dialog/English");
        host.Tap("SelectLanguage(Clone)/Dialog/Ok");
        // Choosing English stores language 1, and reopening the language dialog shows only English
        // on.
        Assert.Equal(1, PlayerPrefs.GetInt("Language"));
        host.Tap("SettingBtn");
        host.Tap("SettingDialog(Clone)/Dialog/Language");
        Assert.Contains("Hindi [off]", host.Show("SelectLanguage(Clone)"));
        Assert.Contains("English [on]", host.Show("SelectLanguage(Clone)"));
        host.Tap("SelectLanguage(Clone)/Dialog/Close");

        host.Tap("SettingBtn");
        host.Tap("SettingDialog(Clone)/Dialog/HelpSupport");
        host.Tap("HelpAndSupport(Clone)/Dialog/GameTutorial");
        host.Tap("HelpAndSupport(Clone)/Dialog/PrivacyPolicy");
        // The help dialog's links go to the in-app browser, each with its page title.
        Assert.Equal(new[] { "http://game-site.example/game-tutorial", "http://game-site.example/privacy-policy" }, InAppBrowser.OpenedURLs);
        Assert.Equal(new[] { "Game Tutorial", "Privacy Policy" }, InAppBrowser.OpenedOptions.Select(o => o.pageTitle));
    }

    [Fact]
    public void SoundOptionsShowAMixedStateAndTheMasterFollowsOnlyWhenBothAgree()
    {
        Menu();
        host.Tap("SettingBtn");
        host.Tap("SettingDialog(Clone)/Dialog/Sound");
        // With the voice switch alone at 1, only voice turns off, and the master switch shows 0
        // for the mixed state.
        host.Slide("VoiceEffect", 1);
        Assert.True(SoundManager._Instance.isSound);
        Assert.False(SoundManager._Instance.isVoice);
        Assert.Contains("DisableAll [0]", host.Show("SoundOptionDialog(Clone)"));
        host.Tap("SoundOptionDialog(Clone)/Dialog/Close");
        host.Tap("SettingBtn");
        host.Tap("SettingDialog(Clone)/Dialog/Sound");
        // The switch states survive closing and reopening the dialog.
        string shown = host.Show("SoundOptionDialog(Clone)");
        Assert.Contains("SoundEffect [0]", shown);
        Assert.Contains("VoiceEffect [1]", shown);
        host.Slide("SoundEffect", 1);
        // The master follows only when both switches agree. Sound 1 with voice 1 sets it to 1, the
        // mixed sound 1 with voice 0 leaves it at 1, and both at 0 set it back to 0.
        Assert.Contains("DisableAll [1]", host.Show("SoundOptionDialog(Clone)"));
        host.Slide("VoiceEffect", 0);
        Assert.Contains("DisableAll [1]", host.Show("SoundOptionDialog(Clone)"));
        host.Slide("SoundEffect", 0);
        Assert.Contains("DisableAll [0]", host.Show("SoundOptionDialog(Clone)"));
        Assert.Equal(1, SoundManager._Instance.voiceAudioSource.volume);
    }

    [Fact]
    public void PlayerInfoShowsPictureNameAndBothBalances()
    {
        Menu();
        host.Tap("TopPanel/ProfilePicture");
        Assert.Equal("Alice", Text("PlayerInfoDialog(Clone)/Dialog/PlayerName"));
        Assert.Equal("10000", Text("PlayerInfoDialog(Clone)/Dialog/SilverCoin/Balance"));
        Assert.Equal("1000", Text("PlayerInfoDialog(Clone)/Dialog/GoldenCoin/Balance"));
        Assert.Equal("Picture1", host.Find("PlayerInfoDialog(Clone)/Dialog/ProfilePicture").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void BannerIsHiddenInThePartyDialogAndRewardedVideosAreAsked()
    {
        Menu();
        // The banner is expected within two seconds of reaching the menu.
        host.Wait(2);
        ADMediationSDK ads = ADMediationSDK._Instance;
        Assert.True(ads.BannerShown);
        host.Tap("PartyBtn");
        // Opening the create-party dialog hides the banner, and cancelling shows it again.
        host.Tap("CreatePartyBtn");
        Assert.False(ads.BannerShown);
        host.Tap("CreatePartyDialog(Clone)/WatchVideo");
        host.Tap("CreatePartyDialog(Clone)/Cancel");
        Assert.True(ads.BannerShown);
        host.Tap("SilverCoins");
        host.Tap("SilverCoinStoreDialog(Clone)/WatchVideo");
        // Each watch-video button makes one rewarded request, two in all.
        Assert.Equal(2, ads.RewardedVideoRequests);
    }

    [Fact]
    public void InviteAndEarnSharesTheReferralLink()
    {
        SignInGuest();
        // The dialog shown at sign-in closes when its invite button shares the link.
        host.Tap("ReferAndEarnDialog(Clone)/Dialog/InviteAndEarn");
        Assert.Null(host.Find("ReferAndEarnDialog(Clone)"));
        host.Tap("InviteAndEarnBtn");
        // Both the dialog and the menu button share the same device-based link.
        Assert.Equal(new[] { "https://referral.invalid/device-1", "https://referral.invalid/device-1" }, BranchIO.SharedLinks);
    }

    [Fact]
    public void ConnectionPanelShowsOfflineOnTheMenuAndInTheGameAndTheRoomIsRejoined()
    {
        Menu();
        // With the network down, the menu shows "Not Connected" within six seconds.
        host.Net(false);
        host.Wait(6);
        Assert.Equal("Not Connected", Text("MainCanvas/WifiConnectionPanel/Message"));
        host.Net(true);
        // Retry with the network back shows "Connected", and the panel is gone within 1.2 seconds.
        host.Tap("RetryBtn");
        Assert.Equal("Connected", Text("MainCanvas/WifiConnectionPanel/Message"));
        host.Wait(1.2f);
        Assert.Null(host.Find("WifiConnectionPanel"));

        host.Tap("PlayBtn");
        host.Tap("Ticket1");
        host.Room("GameStart");
        host.Wait(3);
        Assert.NotNull(host.Find("NumberBoard"));
        Connection first = Connection.Last;
        host.Net(false);
        host.Wait(10);
        // Ten seconds offline in a game drops the room connection and shows the panel.
        Assert.False(first.Connected);
        Assert.Equal("Not Connected", Text("MainCanvas/WifiConnectionPanel/Message"));
        host.Net(true);
        host.Wait(6);
        Assert.Null(host.Find("WifiConnectionPanel"));
        // After recovery the room holds exactly one connection, and the only message sent is
        // ReconnectRoom.
        Assert.Equal(first.Room, Assert.Single(first.Room.Connections).Room);
        Assert.Equal("ReconnectRoom", Assert.Single(host.Sent()).Type);

        // Connected from another device: the room is left for good and the menu comes back.
        Connection rejoined = Connection.Last;
        // The groupdisallowedjoin message shows the other-device notice and returns to the menu
        // within three seconds, without a new connection, leaving the room empty.
        host.Room("Timer", 0);
        host.Room("groupdisallowedjoin");
        Assert.Equal("You are already connected via another device!.", Info);
        host.Wait(3);
        Assert.NotNull(host.Find("PlayBtn"));
        Assert.Same(rejoined, Connection.Last);
        Assert.Empty(first.Room.Connections);
    }

    [Fact]
    public void BackKeyClosesTheTopDialogThenPanelsThenAsksToQuit()
    {
        SignInGuest();
        host.Tap("SettingBtn");
        // One escape closes only the top dialog; the dialog opened at sign-in remains below it.
        host.Key("escape");
        Assert.Null(host.Find("SettingDialog(Clone)"));
        Assert.NotNull(host.Find("ReferAndEarnDialog(Clone)"));
        Menu();
        host.Tap("PartyBtn");
        host.Key("escape");
        host.Wait(1);
        Assert.Null(host.Find("PartySelectionPanel"));
        Assert.Null(GameObject.FindGameObjectWithTag("Dialog"));
        // With no dialog or panel left, escape asks whether to quit.
        host.Key("escape");
        Assert.Equal("Do you want to exit?", Text("QuitZensavik(Clone)/Dialog/Message"));
    }

    /// <summary>
    /// taps is a space-separated sequence of buttons, dialog is the dialog name without "(Clone)",
    /// and shown is text expected in that dialog's dump.
    /// </summary>
    [Theory]
    [InlineData("TopPanel/ProfilePicture", "PlayerInfoDialog", "PlayerName \"Alice\"")]
    [InlineData("SilverCoins", "SilverCoinStoreDialog", "TotalSilverCoin \"10000\"")]
    [InlineData("GoldenCoins", "GoldenCoinStoreDialog", "TotalGoldenCoin \"1000\"")]
    [InlineData("SendGiftBtn", "FBLoginDialog", "Login")]
    [InlineData("SettingBtn", "SettingDialog", "Notification [0]")]
    [InlineData("SettingBtn Sound", "SoundOptionDialog", "DisableAll [0]")]
    [InlineData("SettingBtn Language", "SelectLanguage", "Hindi [on]")]
    [InlineData("SettingBtn AboutGame", "AboutGameDialog", "Tambola")]
    [InlineData("SettingBtn HelpSupport", "HelpAndSupport", "tutorial")]
    [InlineData("PartyBtn CreatePartyBtn", "CreatePartyDialog", "[input \"Alice's Party\"]")]
    [InlineData("PartyBtn PartyInfoBtn", "ZensavikPartyDialog", "Create a party")]
    [InlineData("PartyBtn JoinPartyBtn EnterCodeBtn", "JoinPartiesDialog", "PartyPassword [input \"\"]")]
    [InlineData("PartyBtn JoinPartyBtn FriendsPartyBtn", "FriendsPartiesDialog", "LoginDialog")]
    public void EachButtonOpensItsDialogAndBackKeyClosesIt(string taps, string dialog, string shown)
    {
        Menu();
        foreach (string tap in taps.Split(' ')) host.Tap(tap);
        // Waiting 0.6 seconds lets the dialog finish opening before its dump is read.
        host.Wait(0.6f);
        Assert.Contains(shown, host.Show(dialog + "(Clone)"));
        host.Key("escape");
        Assert.Null(host.Find(dialog + "(Clone)"));
    }

    [Fact]
    public void Benchmark03SpawnsItsTextObjects()
    {
        host.Start();
        new GameObject("Benchmark").AddComponent<TMPro.Examples.Benchmark03>();
        // After one frame step the component has created 12 TextMeshPro objects, each showing "@".
        host.Wait(Host.FrameStep);
        TextMeshPro[] texts = Engine.Objects.Select(o => o.GetComponent<TextMeshPro>()).Where(t => t != null).ToArray();
        Assert.Equal(12, texts.Length);
        Assert.All(texts, t => Assert.Equal("@", t.text));
    }
}
