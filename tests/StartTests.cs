/*
 * Drives the game through the inherited host harness: it starts offline or signs in as a guest or
 * through Facebook, then reads on-screen text by object path to check messages, player names and
 * chip balances.
 */
using Facebook.Unity;
using Xunit;

public class StartTests : Play
{
    [Fact]
    public void OfflineStartSaysSoAndRetriesUntilOnline()
    {
        host.Start(online: false);
        Assert.Equal("No internet connection.", Text("InformationDialog(Clone)/Dialog/Message"));
        host.Net(true);
        host.Wait(6);
        Assert.NotNull(host.Find("GuestButton"));
    }

    [Fact]
    public void GuestSignInReachesTheMenuWithANewPlayersBalance()
    {
        SignInGuest("Alice");
        Assert.Equal("Alice", Text("TopPanel/PlayerName"));
        Assert.Equal("1000", Text("GoldenChips"));
        Assert.Equal("10000", Text("SilverChips"));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AStoredSessionGoesStraightToTheMainMenu(bool facebook)
    {
        if (facebook) SignInFacebook(new FB.User { Id = "10", Name = "Carol Smith" });
        else SignInGuest("Carol Smith");
        CoinsManager.AddGoldenChips(500);
        host.Wait(1);
        host.Restart();
        host.Wait(3);
        // Adding 500 to the new player's 1000 golden chips gives 1500, so seeing 1500 after the
        // restart shows the stored balance was kept.
        Assert.Equal(("Carol Smith", "1500"), (Text("TopPanel/PlayerName"), Text("GoldenChips")));
    }
}
