/*
 * Builds info replies byte by byte and checks how ServerInfo parses them. The tests cover the
 * fields, the rejection of wrong headers or protocols, the type and OS letters, the lt lock and
 * the optional extra data. Reply's defaults give a full valid reply, and each test overrides one
 * argument.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Xunit;

namespace SteamQuery.Tests
{
    public class ServerInfoTests
    {
        /// <summary>
        /// Lays out an info reply field by field, with the extra data flag and the extra data it names.
        /// </summary>
        private static byte[] Reply(char type = 'd', char os = 'l', string keywords = "lt,secure",
            byte header = (byte) 'I', byte protocol = 17, byte flag = 0xB0)
        {
            // Every reply starts with four 0xFF bytes, then the header byte and the protocol byte
            // that ServerInfo checks.
            var reply = new List<byte> { 0xFF, 0xFF, 0xFF, 0xFF, header, protocol };
            foreach (var text in new[] { "My Server", "dust", "mygame", "My Game" })
                reply.AddRange(Encoding.ASCII.GetBytes(text + "\0"));
            reply.AddRange(BitConverter.GetBytes((ushort) 33930));
            // These bytes are players, max players, bots, server type, OS, password and VAC; they
            // match the 12, 32 and 3 and the true password and VAC asserted below.
            reply.AddRange(new byte[] { 12, 32, 3, (byte) type, (byte) os, 1, 1 });
            reply.AddRange(Encoding.ASCII.GetBytes("1.0.0.1\0"));
            // Each flag bit appends one section, always in this order; the default 0xB0 is 0x80,
            // 0x20 and 0x10, so a port, an eight-byte id and the keywords follow.
            reply.Add(flag);
            if ((flag & 0x80) != 0)
                reply.AddRange(BitConverter.GetBytes((ushort) 27015));
            if ((flag & 0x10) != 0)
                reply.AddRange(new byte[8]);
            if ((flag & 0x40) != 0)
                reply.AddRange(Encoding.Latin1.GetBytes("\x87\x69SourceTV\0")); // port 27015, name
            if ((flag & 0x20) != 0)
                reply.AddRange(Encoding.ASCII.GetBytes(keywords + "\0"));
            if ((flag & 0x01) != 0)
                reply.AddRange(BitConverter.GetBytes(440UL));
            return reply.ToArray();
        }

        [Fact]
        public void ParsesEachField()
        {
            var info = new ServerInfo(Reply());

            Assert.Equal("My Server", info.Name);
            Assert.Equal("dust", info.Map);
            Assert.Equal("My Game (mygame)", info.Game);
            Assert.Equal("33930", info.AppId);
            Assert.Equal("12", info.PlayerCount);
            Assert.Equal("32", info.MaxPlayers);
            Assert.Equal("3", info.BotCount);
            Assert.Equal(ServerInfo.DedicatedType.Dedicated, info.Dedicated);
            Assert.Equal(ServerInfo.OsType.Linux, info.Os);
            Assert.True(info.Password);
            Assert.True(info.Vac);
            Assert.Equal("1.0.0.1", info.Version);
            Assert.Equal(new List<string> { "lt", "secure" }, info.Tags);
            Assert.True(info.Locked);
        }

        [Theory]
        [InlineData((byte) 'm', (byte) 17)]
        [InlineData((byte) 'I', (byte) 6)]
        public void RejectsOtherRepliesAndOldProtocols(byte header, byte protocol)
        {
            // Each case changes only one of the header and protocol bytes, so each one must be
            // rejected on its own.
            Assert.Throws<ServerInfoException>(() => new ServerInfo(Reply(header: header, protocol: protocol)));
        }

        [Theory]
        [InlineData('l', ServerInfo.DedicatedType.Listen)]
        [InlineData('d', ServerInfo.DedicatedType.Dedicated)]
        [InlineData('p', ServerInfo.DedicatedType.Sourcetv)]
        [InlineData('x', ServerInfo.DedicatedType.None)]
        public void ReadsServerType(char letter, ServerInfo.DedicatedType expected)
        {
            Assert.Equal(expected, new ServerInfo(Reply(type: letter)).Dedicated);
        }

        [Theory]
        [InlineData('l', ServerInfo.OsType.Linux)]
        [InlineData('w', ServerInfo.OsType.Windows)]
        [InlineData('W', ServerInfo.OsType.None)]
        public void ReadsOs(char letter, ServerInfo.OsType expected)
        {
            // Uppercase 'W' gives None, so the OS letter is matched case-sensitively.
            Assert.Equal(expected, new ServerInfo(Reply(os: letter)).Os);
        }

        [Theory]
        [InlineData("secure,lt,", true)]
        [InlineData("secure,alt", false)]
        public void LocksOnlyOnLtTag(string keywords, bool locked)
        {
            // A trailing comma still locks, while alt does not, so lt must be a whole
            // comma-separated entry.
            Assert.Equal(locked, new ServerInfo(Reply(keywords: keywords)).Locked);
        }

        [Theory]
        [InlineData(0x20, "lt,secure")] // no port and no steam id
        [InlineData(0xF1, "lt,secure")] // SourceTV port and name, and the game id
        [InlineData(0x91, "")] // no keywords
        public void ReadsOnlyTheExtraDataTheFlagNames(byte flag, string tags)
        {
            // 0xF1 sets all five bits, so the keywords parse only if the port, id and SourceTV
            // sections before them are skipped; 0x91 has no keywords, and "".Split(',') gives one
            // empty string, which Tags must then hold.
            Assert.Equal(tags.Split(','), new ServerInfo(Reply(flag: flag)).Tags);
        }
    }
}
