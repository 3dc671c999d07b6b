// Stand-in for can_pipe, the CAN adapter's library, which can't be had here. It carries each
// frame as one UDP datagram on the loopback address: 4 bytes of id (little-endian), then the
// data bytes. The bench listens on CAN_PIPE_PORT (default 15100) and sends to
// CAN_PIPE_PEER_PORT (default 15101); whatever program holds the peer port plays the board.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace can_pipe
{
    public class can_frame
    {
        public UInt32 id;
        public byte[] data;
    }

    public class can_channel
    {
        private UdpClient socket;

        // (re)binds the bench's own port, closing an earlier socket
        public void connect()
        {
            disconnect();
            socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, port("CAN_PIPE_PORT", 15100)));
        }

        // closes the bench's own port; send_frame still sends, from a socket of its own
        public void disconnect()
        {
            if (socket != null) socket.Close();
            socket = null;
        }

        public void send_frame(can_frame frame)
        {
            byte[] datagram = BitConverter.GetBytes(frame.id).Concat(frame.data).ToArray();
            IPEndPoint peer = new IPEndPoint(IPAddress.Loopback, port("CAN_PIPE_PEER_PORT", 15101));
            if (socket != null)
            {
                socket.Send(datagram, datagram.Length, peer);
                return;
            }
            using (UdpClient sender = new UdpClient())
            {
                sender.Send(datagram, datagram.Length, peer);
            }
        }

        // every datagram waiting; none before connect
        public can_frame[] recv_frames()
        {
            List<can_frame> frames = new List<can_frame>();
            while (socket != null && socket.Available > 0)
            {
                IPEndPoint from = null;
                byte[] datagram = socket.Receive(ref from);
                can_frame frame = new can_frame();
                frame.id = BitConverter.ToUInt32(datagram, 0);
                frame.data = datagram.Skip(4).ToArray();
                frames.Add(frame);
            }
            return frames.ToArray();
        }

        private static int port(string variable, int fallback)
        {
            string value = Environment.GetEnvironmentVariable(variable);
            return string.IsNullOrEmpty(value) ? fallback : Convert.ToInt32(value);
        }
    }
}
