/*
 * Sends one UDP request to a game server and turns its reply into a ServerInfo. GetServerInfo
 * builds a Query, calls GetInfo and disposes it. GetInfo builds a Request, whose OutputAsBytes
 * gives the bytes that Send writes to the socket before waiting for one datagram. A reply that
 * starts a challenge leads to a second request carrying its four bytes. The last buffer goes to
 * the ServerInfo constructor, and the query's own address and port are copied in afterwards.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace SteamQuery
{
    public class Query : IDisposable
    {
        /// <summary>
        /// Size of the receive buffer; Send returns the whole buffer, so bytes past the end of the
        /// datagram stay zero.
        /// </summary>
        private const int PacketSize = 12288;

        /// <summary>
        /// Both timeouts are in milliseconds; a receive that runs past one second raises a
        /// SocketException, which Send turns into a ServerQueryException.
        /// </summary>
        private const int SendTimeout = 1000;
        private const int ReceiveTimeout = 1000;

        private readonly Socket _socket;
        private readonly IPAddress _ip;
        private readonly int _port;

        /// <summary>
        /// The using block disposes the socket even when GetInfo throws.
        /// </summary>
        public static ServerInfo GetServerInfo(IPAddress ip, int port)
        {
            using (var query = new Query(ip, port))
            {
                return query.GetInfo();
            }
        }

        /// <summary>
        /// The socket is IPv4 UDP and never connected, so each Send names the endpoint itself.
        /// </summary>
        public Query(IPAddress ip, int port)
        {
            _ip = ip;
            _port = port;

            _socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram,
                ProtocolType.Udp);
        }

        /// <summary>
        /// Blocks until one datagram arrives or the timeout expires; each socket error is wrapped
        /// in a ServerQueryException with the socket message in braces.
        /// </summary>
        private byte[] Send(Request packet)
        {
            _socket.SendTimeout = SendTimeout;
            _socket.ReceiveTimeout = ReceiveTimeout;

            var serverEndPoint = new IPEndPoint(_ip, _port);

            try
            {
                _socket.SendTo(packet.OutputAsBytes(), serverEndPoint);
            }
            catch (SocketException e)
            {
                throw new ServerQueryException($"Could not send packet to server {{{e.Message}}}");
            }

            var buffer = new byte[PacketSize];

            // ReceiveFrom takes an EndPoint by reference and overwrites it with the sender's
            // address.
            var endPoint = (EndPoint) serverEndPoint;


            try
            {
                _socket.ReceiveFrom(buffer, ref endPoint);
            }
            catch (SocketException e)
            {
                throw new ServerQueryException(
                    $"Could not receive packet from server {{{e.Message}}}");
            }

            return buffer;
        }

        /// <summary>
        /// A ServerQueryException from Send or a ServerInfoException from the parser passes
        /// straight to the caller.
        /// </summary>
        public ServerInfo GetInfo()
        {
            var requestInfo = new Request(Request.Type.Info);

            var result = Send(requestInfo);

            // A server may first answer with a challenge, 'A' and four bytes; the request is then
            // sent again with those bytes appended.
            if (result[4] == 'A')
                result = Send(new Request(Request.Type.Info, new ArraySegment<byte>(result, 5, 4).ToArray()));

            /*
            <Header (byte * 4)> 'I' <Protocol version (byte)> <Server name (string)> <Map (string)> <Folder (string)>
            <Game (string)> <ID (short)> <Number of players (byte)> <Maximum players (byte)> <Number of bots (byte)>
            <Server type (byte)> <Environment (byte)> <Visibility (byte)> <VAC (byte)>  <Game version (String)>
            <Extra Data Flag (byte)> <Extra Data Fields (Multiple)>
            */

            var obj = new ServerInfo(result);
            // These come from the query rather than the reply, so they are set after parsing.
            obj.Ip = _ip.ToString();
            obj.Port = _port.ToString();

            return obj;
        }

        public void Dispose()
        {
            _socket?.Dispose();
        }
    }


    /// <summary>
    /// Pairs a request kind with a payload; OutputAsBytes puts the fixed prefix for that kind in
    /// front of Data.
    /// </summary>
    public class Request
    {
        public enum Type
        {
            Info,
            PlayersChallenge,
            Players
        }

        /// <summary>
        /// Bytes appended after the prefix, such as the four challenge bytes; the one-argument
        /// constructor makes this empty so OutputAsBytes can copy it without a null check.
        /// </summary>
        public byte[] Data;

        public Type RequestType;

        public Request(Type type) : this(type, new byte[0])
        {
        }

        public Request(Type requestType, byte[] data)
        {
            RequestType = requestType;
            Data = data;
        }

        public byte[] OutputAsBytes()
        {
            byte[] startString;
            switch (RequestType)
            {
                case Type.Info:
                    startString = new byte[]{0xFF, 0xFF, 0xFF, 0xFF, 0x54, 0x53, 0x6F, 0x75, 0x72, 0x63
                        , 0x65, 0x20, 0x45, 0x6E, 0x67, 0x69, 0x6E, 0x65, 0x20, 0x51, 0x75, 0x65, 0x72
                        ,0x79, 0x00};
                    break;
                case Type.PlayersChallenge:
                    startString = new byte[]{0xFF, 0xFF, 0xFF, 0xFF, 0x55,0xFF,0xFF,0xFF,0xFF};
                    break;
                case Type.Players:
                    startString = new byte[]{0xFF, 0xFF, 0xFF, 0xFF, 0x55};
                    break;
                default:
                    // Reached only for a value outside the three named kinds, such as an integer
                    // cast to Type.
                    throw new ArgumentOutOfRangeException();
            }
            // Example: an Info request with four challenge bytes gives the 25-byte prefix plus 4,
            // a 29-byte packet.
            var buffer = new byte[startString.Length + Data.Length];

            Buffer.BlockCopy(startString, 0, buffer, 0, startString.Length);
            Buffer.BlockCopy(Data, 0, buffer, startString.Length, Data.Length);

            return buffer;
        }
    }
}
