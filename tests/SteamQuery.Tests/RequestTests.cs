/*
 * Checks the exact bytes of each request packet. Every packet starts with four 0xFF bytes, and the
 * challenge request sends four 0xFF bytes where the players request sends the challenge it is
 * given.
 */
using System.Linq;
using System.Text;
using Xunit;

namespace SteamQuery.Tests
{
    public class RequestTests
    {
        private static readonly byte[] Header = { 0xFF, 0xFF, 0xFF, 0xFF };

        [Fact]
        public void BuildsEachPacket()
        {
            Assert.Equal(Header.Concat(Encoding.ASCII.GetBytes("TSource Engine Query\0")),
                new Request(Request.Type.Info).OutputAsBytes());
            Assert.Equal(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0x55, 0xFF, 0xFF, 0xFF, 0xFF },
                new Request(Request.Type.PlayersChallenge).OutputAsBytes());
            Assert.Equal(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0x55, 1, 2, 3, 4 },
                new Request(Request.Type.Players, new byte[] { 1, 2, 3, 4 }).OutputAsBytes());
        }
    }
}
