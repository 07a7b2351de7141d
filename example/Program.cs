using System;

// Starts the game and reads host commands from standard input, one a line (see README).
public static class Program
{
    public static void Main()
    {
        using (Host host = new Host())
        {
            host.Start();
            Console.WriteLine(host.Show(""));
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit") break;
                Console.WriteLine(host.Run(line));
            }
        }
    }
}
