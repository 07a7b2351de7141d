using System;
using System.Collections.Generic;
using System.Text;
using Facebook.Unity;
using PlayerIOClient;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SignInTests : Play
{
    /// <summary>
    /// Repeats the guest sign-in without starting the host, so it can only run once the host has
    /// started.
    /// </summary>
    void GuestAgain(string name = "Alice")
    {
        host.Tap("GuestButton");
        host.Type("PlayerName", name);
        host.Tap("Continue");
        host.Wait(3);
    }

    void SignOut()
    {
        host.Tap("SettingBtn");
        host.Tap("Logout");
        host.Wait(1);
    }

    /// <summary>
    /// The Facebook account has one friend and one app request from that friend, which the tests
    /// count on screen. It calls the inherited sign-in with its default seed and wait.
    /// </summary>
    FB.User SignInFacebook()
    {
        FB.User friend = new FB.User { Id = "20", Name = "Bob Friend" };
        FB.User me = new FB.User { Id = "10", Name = "Carol Smith", Email = "carol@example.com", Friends = { friend } };
        me.AppRequests.Add(new FB.Request { From = friend, Message = "A gift", Data = "accept" });
        SignInFacebook(me);
        return me;
    }

    string Info() => Text("InformationDialog(Clone)/Dialog/Message");

    [Fact]
    public void FacebookSignInFetchesProfileFriendsAndRequestsThenClosesTheWait()
    {
        SignInFacebook();
        Assert.Equal("Carol Smith", Text("TopPanel/PlayerName"));
        Assert.NotNull(ProfileManager.currentUser.UserImage);
        Assert.Same(ProfileManager.currentUser.UserImage, MainCanvas._Instance.ProfilePicture.sprite);
        Facebook_UserData friend = Assert.Single(ProfileManager.FriendsList);
        // A friend's picture is named after that friend's Facebook Id.
        Assert.Equal(("Bob Friend", "20"), (friend.facebook_name, friend.UserImage?.name));
        Assert.Equal("1", Text("FBMessages/MessageCounter/Text"));
        Assert.Null(host.Find("FetchingDataDialog(Clone)"));
        // The backend record key is "fb" followed by the Facebook Id, created with a 10000 silver
        // balance.
        Assert.Equal(10000, Chips("fb10").GetInt("PlayerSilverChips"));
    }

    [Fact]
    public void SignOutFromSettingsGoesBackToPlayOption()
    {
        SignInFacebook();
        SignOut();
        Assert.NotNull(host.Find("MainCanvas/FacebookButton"));
        Assert.Null(host.Find("TopPanel"));
        Assert.False(FB.IsLoggedIn);
    }

    [Fact]
    public void ProfilePanelStoresAPresetOrACameraPicture()
    {
        SignInGuest();
        host.Tap("ChangeProfileBtn");
        host.Tap("Pictures/Picture3");
        host.Tap("ChangeBtn");
        host.Wait(3);
        Assert.Null(host.Find("ChangeProfilePanel"));
        Assert.Equal("Picture3", MainCanvas._Instance.ProfilePicture.sprite.name);
        Assert.Equal("Picture3", Chips().GetString("PlayerImage"));

        host.Tap("ChangeProfileBtn");
        host.Tap("CameraBtn");
        host.Tap("CameraPanel/SelfyBtn");
        RawImage screen = host.Find("CameraScreen").GetComponent<RawImage>();
        // Selfy with the default cameras picks "Camera 1" and mirrors the preview with an x scale
        // of -1.
        Assert.Equal(("Camera 1", -1f), (((WebCamTexture)screen.texture).deviceName, screen.transform.localScale.x));
        host.Tap("CameraPanel/CaptureBtn");
        host.Wait(1);
        Assert.Null(host.Find("CameraPanel"));
        host.Tap("ChangeBtn");
        host.Wait(3);
        Assert.StartsWith("DevicePic", Chips().GetString("PlayerImage"));

        // One camera: Selfy keeps its preview; closing the panel releases the camera.
        WebCamTexture.cameras = 1;
        host.Tap("ChangeProfileBtn");
        host.Tap("CameraBtn");
        host.Tap("CameraPanel/SelfyBtn");
        WebCamTexture camera = (WebCamTexture)screen.texture;
        Assert.Equal(("Camera 0", true), (camera.deviceName, camera.isPlaying));
        host.Tap("ChangeProfilePanel/CloseBtn");
        Assert.False(camera.isPlaying);
    }

    [Fact]
    public void BalanceIsKeptInTheBackendAndShownOnMenuAndStore()
    {
        SignInGuest();
        host.Tap("SilverCoins");
        CoinsManager.AddSilverChips(500);
        CoinsManager.MinusGoldenChips(300);
        host.Wait(1);
        // The 10000 start plus 500 is 10500 and the 1000 golden start less 300 is 700; the totals
        // survive a sign-out and a new guest sign-in.
        Assert.Equal("10500", Text("TotalSilverCoin"));
        Assert.Equal("10500", Text("SilverChips"));
        Assert.Equal("700", Text("GoldenChips"));
        Assert.Equal(10500, Chips().GetInt("PlayerSilverChips"));
        Assert.Equal(700, Chips().GetInt("PlayerGoldChips"));
        SignOut();
        GuestAgain();
        Assert.Equal("10500", Text("SilverChips"));
        Assert.Equal("700", Text("GoldenChips"));
    }

    [Fact]
    public void DailyRewardShowsAtMostOnceIn24HoursOfNetworkTime()
    {
        SignInGuest();
        Assert.NotNull(host.Find("DailyRewardDialog(Clone)"));
        host.Tap("DailyRewardDialog(Clone)/Back");
        SignOut();
        // Offset shifts the network time the reward check reads, so 23 hours stays inside the
        // window and 25 hours falls outside it.
        host.Time.Offset = TimeSpan.FromHours(23);
        GuestAgain();
        Assert.Null(host.Find("DailyRewardDialog(Clone)"));
        SignOut();
        host.Time.Offset = TimeSpan.FromHours(25);
        GuestAgain();
        Assert.NotNull(host.Find("DailyRewardDialog(Clone)"));
    }

    [Fact]
    public void AdminGiftIsGrantedOncePerGiftDate()
    {
        host.Start();
        // The same player entry is added twice with the gift's own date; the sign-in removes both,
        // yet coins are granted once: 10000 + 500 and 1000 + 50.
        DatabaseObject expired = new DatabaseObject().Set("MobileNumber", "555").Set("SendGiftDateTime", "2024-05-01");
        BigDB.Put("SendGiftTable", "Gift", new DatabaseObject().Set("DateTime", "2024-05-01").Set("SilverCoins", 500)
            .Set("GoldenCoins", 50).Set("PlayersGift", new DatabaseArray().Add(expired).Add(expired)));
        GuestAgain();
        Assert.Equal(0, BigDB.Get("SendGiftTable", "Gift").GetArray("PlayersGift").Count);
        Assert.Equal("Congrats! \nYou got 500 silver coins &\n50 golden coins from admin.", Info());
        Assert.Equal(10500, Chips().GetInt("PlayerSilverChips"));
        Assert.Equal(1050, Chips().GetInt("PlayerGoldChips"));
        SignOut();
        GuestAgain();
        Assert.Null(host.Find("InformationDialog(Clone)"));
        Assert.Equal("10500", Text("SilverChips"));
    }

    [Fact]
    public void ErrorLogIsStoredInBigDB()
    {
        SignInGuest();
        // The log record is emptied first, so exactly one property exists after the save.
        BigDB.Put("ErrorLog", "Logs", new DatabaseObject());
        Serversidecoding._Instance.SaveErrorLog(new StringBuilder("room lost"), "Disconnect");
        host.Wait(1);
        DatabaseObject logs = BigDB.Get("ErrorLog", "Logs");
        string key = Assert.Single(logs.Properties);
        Assert.StartsWith("Disconnect Reason : ", key);
        Assert.Equal("room lost", logs.GetString(key));
    }

    [Fact]
    public void SignInErrorsAreShown()
    {
        host.Start();
        // Going offline before the guest button and between it and Continue give two distinct
        // messages, each checked by its exact text.
        host.Net(false);
        host.Tap("GuestButton");
        Assert.Equal("No internet connetction.", Info());
        host.Tap("InformationDialog(Clone)/Dialog/Back");
        host.Net(true);
        host.Tap("GuestButton");
        host.Net(false);
        host.Tap("Continue");
        host.Wait(1);
        Assert.Equal("No internet connection.", Info());
        Assert.Null(host.Find("FetchingDataDialog(Clone)"));
        host.Tap("InformationDialog(Clone)/Dialog/Back");
        host.Net(true);
        // The device's account answers another password.
        PlayerIO.Authenticate("YOUR_PLAYERIO_GAME_ID", "public", new Dictionary<string, string>
            { { "register", "true" }, { "username", "device-1" }, { "password", "other" } }, null, null, null);
        host.Tap("Continue");
        host.Wait(1);
        Assert.Equal("Login failed.", Info());
        Assert.Null(host.Find("FetchingDataDialog(Clone)"));
        host.Tap("InformationDialog(Clone)/Dialog/Back");
        // No FB.TestUser is set in this test, so the Facebook button reports a cancelled login.
        host.Tap("FacebookButton");
        host.Wait(1);
        Assert.Equal("Facebook login cancelled.", Info());
    }

    [Fact]
    public void CoinsAddAtLeastOneAndTakingTooManyEmptiesTheRecord()
    {
        SignInGuest();
        // Adding 0 golden chips still adds one, giving 1001, and taking 20000 from a 10000 balance
        // leaves 0 rather than a negative value.
        CoinsManager.AddGoldenChips(0);
        CoinsManager.MinusSilverChips(20000);
        host.Wait(1);
        Assert.Equal(1001, Chips().GetInt("PlayerGoldChips"));
        Assert.Equal(0, Chips().GetInt("PlayerSilverChips"));
        Assert.Equal("0", Text("SilverChips"));
    }
}
