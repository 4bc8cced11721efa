/*
 * Runs the query end to end against a separate GameServer.dll process on loopback and checks that
 * every value the server was started with comes back. It also checks that querying a port with no
 * listener throws. The server takes its settings as command-line arguments and must print a line
 * before it is queried.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace SteamQuery.Tests
{
    public class QueryTests
    {
        private static int FreePort()
        {
            using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                // Binding to port 0 lets the OS pick an unused UDP port; the socket is disposed on
                // return, so the port is free again for the caller.
                socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                return ((IPEndPoint) socket.LocalEndPoint).Port;
            }
        }

        [Theory]
        [InlineData("0")]
        [InlineData("1")] // the server answers with a challenge first
        public void QueriesTheStandInServer(string challenge)
        {
            var port = FreePort();
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
            // The arguments after the port are read back below: "l", "w", "0" and "1" come back as
            // Listen, Windows, no password and VAC on, and the tags include lt, so Locked is true.
            foreach (var arg in new[] { Path.Combine(AppContext.BaseDirectory, "GameServer.dll"), port.ToString(),
                         "Test Server", "well", "team", "Team Game", "440", "5", "24", "2", "l", "w", "0", "1",
                         "7.2", "alltalk,lt", challenge })
                start.ArgumentList.Add(arg);

            using (var server = Process.Start(start))
            {
                try
                {
                    server.StandardOutput.ReadLine(); // bound and listening
                    var info = Query.GetServerInfo(IPAddress.Loopback, port);

                    Assert.Equal("127.0.0.1", info.Ip);
                    Assert.Equal(port.ToString(), info.Port);
                    Assert.Equal("Test Server", info.Name);
                    Assert.Equal("well", info.Map);
                    // The folder and description arguments come back combined, description first,
                    // as "Team Game (team)".
                    Assert.Equal("Team Game (team)", info.Game);
                    Assert.Equal("440", info.AppId);
                    Assert.Equal("5", info.PlayerCount);
                    Assert.Equal("24", info.MaxPlayers);
                    Assert.Equal("2", info.BotCount);
                    Assert.Equal(ServerInfo.DedicatedType.Listen, info.Dedicated);
                    Assert.Equal(ServerInfo.OsType.Windows, info.Os);
                    Assert.False(info.Password);
                    Assert.True(info.Vac);
                    Assert.Equal("7.2", info.Version);
                    Assert.Equal(new[] { "alltalk", "lt" }, info.Tags);
                    Assert.True(info.Locked);
                }
                finally
                {
                    // Killing the server in finally stops it even when an assertion fails, so no
                    // process outlives the test.
                    server.Kill();
                }
            }
        }

        [Fact]
        public void NoAnswerThrowsServerQueryException()
        {
            // Nothing listens on the port once FreePort has disposed its socket, so no reply
            // arrives and the query must throw.
            Assert.Throws<ServerQueryException>(() => Query.GetServerInfo(IPAddress.Loopback, FreePort()));
        }
    }
}
