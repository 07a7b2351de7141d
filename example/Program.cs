using System;
using Facebook.Unity;

// Starts the game and reads host commands from standard input, one a line (see README).
public static class Program
{
    public static void Main()
    {
        using (Host host = new Host())
        {
            host.Start();
            // The Facebook account the Facebook button logs in with, with three friends.
            FB.TestUser = new FB.User { Id = "1001", Name = "Asha Rao", Email = "asha@example.com" };
            FB.TestUser.Friends.Add(new FB.User { Id = "1002", Name = "Ravi Kumar" });
            FB.TestUser.Friends.Add(new FB.User { Id = "1003", Name = "Meera Iyer" });
            FB.TestUser.Friends.Add(new FB.User { Id = "1004", Name = "Kiran Das" });
            Console.WriteLine(host.Show(""));
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit")
                {
                    host.Quit();
                    break;
                }
                Console.WriteLine(host.Run(line));
            }
        }
    }
}
