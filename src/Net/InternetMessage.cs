/*
 * Pairs one received UDP datagram's bytes with its sender's endpoint, and formats both for logging
 * through ByteConverter.
 */
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;

namespace GallaVia.Net
{
    public struct InternetMessage
    {
        public IPEndPoint remoteIP;
        public byte[] data;

        public InternetMessage(IPEndPoint remoteIP, byte[] data)
        {
            this.remoteIP = remoteIP;
            this.data = data;
        }

        public override string ToString() => $"IP: {remoteIP} Data: {ByteConverter.ToString(data, false)}";
    }
}
