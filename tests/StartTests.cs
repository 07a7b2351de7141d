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
}
