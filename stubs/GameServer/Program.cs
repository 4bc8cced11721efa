// Stand-in for a game server, which cannot be had on this machine: it answers the info query on
// 127.0.0.1 with a reply built from its command line, and runs until it is stopped.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace GameServer
{
    public static class Program
    {
        private static readonly byte[] InfoRequest =
            Encoding.Latin1.GetBytes("\xFF\xFF\xFF\xFFTSource Engine Query\0");

        // Arguments: port name map folder game appid players maxplayers bots type os password vac
        // version keywords [challenge], with type and os as letters and password, vac and the
        // optional challenge as 0 or 1. With challenge 1 it answers a plain info request with a
        // challenge, and the info reply goes only to a request that carries that challenge.
        public static void Main(string[] args)
        {
            var port = ushort.Parse(args[0]);
            var reply = Reply(args, port);
            var challenge = args.Length > 15 && args[15] == "1" ? BitConverter.GetBytes(Environment.TickCount) : new byte[0];

            using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                socket.Bind(new IPEndPoint(IPAddress.Loopback, port));
                Console.WriteLine($"Listening on 127.0.0.1:{port}");

                var buffer = new byte[1400];
                while (true)
                {
                    EndPoint sender = new IPEndPoint(IPAddress.Any, 0);
                    var length = socket.ReceiveFrom(buffer, ref sender);
                    if (buffer.Take(length).SequenceEqual(InfoRequest.Concat(challenge)))
                        socket.SendTo(reply, sender);
                    else if (challenge.Length > 0 && buffer.Take(length).SequenceEqual(InfoRequest))
                        socket.SendTo(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, (byte) 'A' }.Concat(challenge).ToArray(), sender);
                }
            }
        }

        private static byte[] Reply(string[] args, ushort port)
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            void Text(string value) => writer.Write(Encoding.Latin1.GetBytes(value + "\0"));

            writer.Write(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, (byte) 'I', 17 });
            Text(args[1]);
            Text(args[2]);
            Text(args[3]);
            Text(args[4]);
            writer.Write(ushort.Parse(args[5]));
            writer.Write(byte.Parse(args[6]));
            writer.Write(byte.Parse(args[7]));
            writer.Write(byte.Parse(args[8]));
            writer.Write((byte) args[9][0]);
            writer.Write((byte) args[10][0]);
            writer.Write(byte.Parse(args[11]));
            writer.Write(byte.Parse(args[12]));
            Text(args[13]);
            writer.Write((byte) 0xB0); // port, steam id and keywords follow
            writer.Write(port);
            writer.Write(0UL); // steam id
            Text(args[14]);
            return stream.ToArray();
        }
    }
}
