/*
 * Parses an info reply into public properties, walking the buffer with one index that each field
 * moves forward. Strings are read byte by byte up to a zero terminator, each byte becoming one
 * char; single bytes become counts, letters or flags. Trailing optional fields are gated by bits
 * of an extra-data flag, and only the keywords are kept, split into Tags. All parsing happens in
 * the constructor, in one pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SteamQuery
{
    public class ServerInfo
    {
        /// <summary>
        /// Set from the server-type byte 'l', 'd' or 'p'; any other byte leaves the default None.
        /// </summary>
        public enum DedicatedType
        {
            None = 0,
            Listen = 1,
            Dedicated = 2,
            Sourcetv = 3
        }

        /// <summary>
        /// Set from the byte 'l' or 'w'; any other byte leaves None.
        /// </summary>
        public enum OsType
        {
            None = 0,
            Windows = 1,
            Linux = 2
        }

        public ServerInfo(byte[] buf)
        {
            // Flags start false and only become true when a field below sets them. Ip and Port are
            // not in the reply; Query.GetInfo sets them.
            Vac = false;
            Password = false;
            Locked = false;

            int index = 4; //Skip non-split

            // Byte 4 must be 'I'; a challenge reply starting with 'A' would fail here, which is
            // why GetInfo resends before parsing.
            if (buf[index++] != 'I')
                throw new ServerInfoException("Not a valid response");

            // This byte is the protocol version; any value below 7 is rejected.
            if (buf[index++] < 7)
                throw new ServerInfoException("Not a valid response");

            var textBuffer = new StringBuilder();

            // Each loop stops on the zero terminator, and the index++ after it steps past that
            // zero so the next field starts on its first byte; a buffer with no zero left runs off
            // the end and throws IndexOutOfRangeException.
            for (; buf[index] != 0; index++)
            {
                textBuffer.Append((char) buf[index]);
            }

            index++;
            Name = textBuffer.ToString();

            var textBuffer2 = new StringBuilder();

            for (; buf[index] != 0; index++)
            {
                textBuffer2.Append((char) buf[index]);
            }

            index++;
            Map = textBuffer2.ToString();

            // The third string is kept only to appear in brackets after the game name.
            var textBuffer3 = new StringBuilder();

            for (; buf[index] != 0; index++)
            {
                textBuffer3.Append((char) buf[index]);
            }

            index++;

            var textBuffer4 = new StringBuilder();

            for (; buf[index] != 0; index++)
            {
                textBuffer4.Append((char) buf[index]);
            }

            index++;
            // Example: game text "X" and third string "y" give Game = "X (y)".
            Game = textBuffer4 + " (" + textBuffer3 + ")";
            // The ID is an unsigned 16-bit value.
            var id = BitConverter.ToUInt16(buf, index);
            index += 2;
            AppId = id.ToString();
            // Each count is one byte, so it ranges from 0 to 255 and is stored as decimal text.
            PlayerCount = buf[index++].ToString();
            MaxPlayers = buf[index++].ToString();
            BotCount = buf[index++].ToString();

            if (buf[index] == 'l')
                Dedicated = DedicatedType.Listen;
            else if (buf[index] == 'd')
                Dedicated = DedicatedType.Dedicated;
            else if (buf[index] == 'p')
                Dedicated = DedicatedType.Sourcetv;
            index++;

            if (buf[index] == 'l')
                Os = OsType.Linux;
            else if (buf[index] == 'w')
                Os = OsType.Windows;
            index++;

            // Password and Vac become true only for a byte of exactly 1; any other value leaves
            // them false.
            if (buf[index++] == 1)
                Password = true;

            if (buf[index++] == 1)
                Vac = true;

            var version = new StringBuilder();
            for (; buf[index] != 0; index++)
            {
                version.Append((char) buf[index]);
            }

            index++;
            Version = version.ToString();

            // Each extra data field is there only when its bit is set in the flag: port 0x80,
            // 8-byte ID 0x10, SourceTV port and name 0x40, keywords 0x20. Those before the
            // keywords are skipped.
            var extraDataFlag = buf[index++];

            if ((extraDataFlag & 0x80) != 0)
            {
                BitConverter.ToInt16(buf, index); //port
                index += 2;
            }

            if ((extraDataFlag & 0x10) != 0)
            {
                index++; //skip steamid
                index++;
                index++;
                index++;
                index++;
                index++;
                index++;
                index++;
            }

            if ((extraDataFlag & 0x40) != 0)
            {
                // The SourceTV block is two port bytes and a zero-terminated name; the empty loop
                // walks the name, and index++ steps over its terminator.
                index += 2; //skip SourceTV port
                for (; buf[index] != 0; index++) //and name
                {
                }

                index++;
            }

            var tagList = new StringBuilder();
            // When bit 0x20 is clear, tagList stays empty.
            if ((extraDataFlag & 0x20) != 0)
            {
                for (; buf[index] != 0; index++)
                {
                    tagList.Append((char) buf[index]);
                }
            }

            // A trailing comma is dropped before the split; "lt,abc," gives ["lt", "abc"], while
            // an empty string gives a list holding one empty entry.
            var gameHints =
                tagList.ToString().TrimEnd(',')
                    .Split(new char[] { ',' }).ToList();

            Tags = gameHints;
            // Only a tag equal to "lt" in full sets Locked; "lt2" does not match.
            if (gameHints.Contains("lt"))
                Locked = true;
        }

        public bool Locked { get; set; }
        public List<string> Tags { get; set; }

        /// <summary>
        /// Both start as empty strings, so a ServerInfo built without Query has no null here.
        /// </summary>
        public string Ip { get; set; } = "";
        public string Port { get; set; } = "";

        public string Name { get; set; }
        public string Game { get; set; }
        public string Version { get; set; }
        public string Map { get; set; }
        public string PlayerCount { get; set; }
        public string BotCount { get; set; }
        public string MaxPlayers { get; set; }
        public bool Password { get; set; }
        public bool Vac { get; set; }
        public string AppId { get; set; }
        public DedicatedType Dedicated { get; set; }
        public OsType Os { get; set; }
    }
}
