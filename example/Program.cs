/*
 * Queries the server named on the command line for its info reply and prints every field on its
 * own line. It exits with 0 on success, or with 1 after printing the message when the query fails.
 */
using System;
using System.Net;
using SteamQuery;

namespace Example
{
    public static class Program
    {
        // Usage: dotnet run --project example -- <ip> <port>
        public static int Main(string[] args)
        {
            ServerInfo info;
            // Only ServerQueryException is caught, so a missing argument, an unparsable address or
            // port, or any other error still escapes Main unhandled.
            try
            {
                info = Query.GetServerInfo(IPAddress.Parse(args[0]), int.Parse(args[1]));
            }
            catch (ServerQueryException e)
            {
                Console.WriteLine(e.Message);
                return 1;
            }

            Console.WriteLine($"Ip: {info.Ip}");
            Console.WriteLine($"Port: {info.Port}");
            Console.WriteLine($"Name: {info.Name}");
            Console.WriteLine($"Map: {info.Map}");
            Console.WriteLine($"Game: {info.Game}");
            Console.WriteLine($"AppId: {info.AppId}");
            Console.WriteLine($"PlayerCount: {info.PlayerCount}");
            Console.WriteLine($"MaxPlayers: {info.MaxPlayers}");
            Console.WriteLine($"BotCount: {info.BotCount}");
            Console.WriteLine($"Dedicated: {info.Dedicated}");
            Console.WriteLine($"Os: {info.Os}");
            Console.WriteLine($"Password: {info.Password}");
            Console.WriteLine($"Vac: {info.Vac}");
            Console.WriteLine($"Version: {info.Version}");
            // Tags is joined with commas, so an empty list prints nothing after the label.
            Console.WriteLine($"Tags: {string.Join(",", info.Tags)}");
            Console.WriteLine($"Locked: {info.Locked}");
            return 0;
        }
    }
}
