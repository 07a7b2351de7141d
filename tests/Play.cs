using System;
using Facebook.Unity;
using PlayerIOClient;
using Xunit;

// Game statics persist across tests, so tests run one at a time, each on a freshly started host.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Play : IDisposable
{
    protected readonly Host host = new Host();
    protected const string Guest = "simpledevice-1"; // a guest's PlayerIO user on the host's device

    public void Dispose() => host.Dispose();

    // Guest sign-in as the host does it: guest dialog, typed name, continue, main menu.
    protected void SignInGuest(string name = "Alice")
    {
        host.Start();
        host.Tap("GuestButton");
        host.Type("PlayerName", name);
        host.Tap("Continue");
        host.Wait(3);
    }

    // Facebook sign-in as the host does it: the account set up (seed fills the fresh backend), the Facebook button.
    protected void SignInFacebook(FB.User me, Action seed = null, float wait = 3)
    {
        host.Start();
        FB.TestUser = me;
        seed?.Invoke();
        host.Tap("FacebookButton");
        host.Wait(wait);
    }

    protected static DatabaseObject Chips(string user = Guest) => BigDB.Get("PlayerChips", user);

    protected string Text(string path) => host.Show(path).Split('"')[1];

    protected bool On(string toggle) => host.Show(toggle).EndsWith("[on]");
}
