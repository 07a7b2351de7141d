using System;
using Xunit;

// Game statics persist across tests, so tests run one at a time, each on a freshly started host.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Play : IDisposable
{
    protected readonly Host host = new Host();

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

    protected string Text(string path) => host.Show(path).Split('"')[1];
}
