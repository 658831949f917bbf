/*
 * Wraps a UdpClient bound to one local port that sends raw datagrams and receives them with a
 * self-renewing asynchronous receive. Each received datagram is passed straight to
 * OnMessageReceived on the receive callback's thread, or queued for polling through
 * TryGetNextMessage when no handler is attached. Close stops the loop by nulling the client before
 * closing it, so the next callback sees null and does not re-arm. The class also offers static DNS
 * helpers and a broadcast to a fixed address list.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Collections.Concurrent;

namespace GallaVia.Net
{
    public class InternetManager : IDisposable
    {
        /// <summary>
        /// Runs on the receive callback's thread while the client is locked, so a slow handler
        /// delays the next receive.
        /// </summary>
        public event Action<InternetMessage> OnMessageReceived;

        private UdpClient udpClient;
        /// <summary>
        /// Only used when no handler is attached; Close sets it to null.
        /// </summary>
        private volatile ConcurrentQueue<InternetMessage> receivedMessages;

        public bool Initialized => udpClient != null;

        public InternetManager(int port)
        {
            receivedMessages = new ConcurrentQueue<InternetMessage>();
            udpClient = new UdpClient(port);
            udpClient.BeginReceive(UdpListenerCallback, null);
        }

        public void Abort() => Close();

        /// <summary>
        /// The client is nulled before it is closed, so a callback that fires during or after
        /// closing sees null. The handler and queue are dropped too, so HasMessages, MessagesCount
        /// and TryGetNextMessage are usable only before Close.
        /// </summary>
        public void Close()
        {
            var client = udpClient;
            udpClient = null;
            client?.Close();
            receivedMessages = null;
            OnMessageReceived = null;
        }

        public void Dispose() => Close();

        public bool HasMessages => receivedMessages.Count > 0;
        public int MessagesCount => receivedMessages.Count;

        public bool TryGetNextMessage(out InternetMessage internetMessage)
        {
            lock (receivedMessages)
            {
                return receivedMessages.TryDequeue(out internetMessage);
            }
        }

        public static string GetHostName() => Dns.GetHostName();
        /// <summary>
        /// The addresses that Broadcast sends to.
        /// </summary>
        public static List<IPAddress> BroadcastAddresses = new List<IPAddress>
        {
            IPAddress.Broadcast,
            IPAddress.Parse("172.17.31.255"),
            IPAddress.Parse("172.17.255.255"),
            IPAddress.Parse("172.255.255.255"),
            IPAddress.Parse("25.255.255.255"),
            IPAddress.Parse("5.255.255.255")
        };
        /// <summary>
        /// Sends a copy to each address in BroadcastAddresses on the same port and ignores each
        /// send's result.
        /// </summary>
        public void Broadcast(int port, byte[] data)
        {
            foreach (var ip in BroadcastAddresses)
                SendMessage(ip, port, data);
        }
        public static IPAddress[] ResolveHostname(string hostname) => Dns.GetHostEntry(hostname).AddressList;
        public bool SendMessage(string ip, int port, byte[] data) => SendMessage(IPAddress.Parse(ip), port, data);
        public bool SendMessage(IPAddress ip, int port, byte[] data) => SendMessage(new IPEndPoint(ip, port), data);
        /// <summary>
        /// True only when the socket reports the whole datagram as sent.
        /// </summary>
        public bool SendMessage(IPEndPoint ip, byte[] data)
        {
            return udpClient.Send(data, data.Length, ip) == data.Length;
        }

        /// <summary>
        /// Values outside the three cases throw ArgumentException.
        /// </summary>
        public static IEnumerable<IPAddress> GetMyIPs(IPType ipType = IPType.Any)
        {
            switch (ipType)
            {
                case IPType.Any:
                    return Dns.GetHostAddresses(Dns.GetHostName());
                case IPType.IPV4:
                    return GetIPV4s(Dns.GetHostAddresses(Dns.GetHostName()));
                case IPType.IPV6:
                    return GetIPV6s(Dns.GetHostAddresses(Dns.GetHostName()));
                default:
                    throw new ArgumentException();
            }
        }
        public static IEnumerable<IPAddress> GetIPV4s(IEnumerable<IPAddress> ipAddresses) => ipAddresses.Where(ip => ip.AddressFamily == AddressFamily.InterNetwork);
        public static IEnumerable<IPAddress> GetIPV6s(IEnumerable<IPAddress> ipAddresses) => ipAddresses.Where(ip => ip.AddressFamily == AddressFamily.InterNetworkV6);

        /// <summary>
        /// The finally block re-arms BeginReceive after every datagram, even one that failed, so
        /// one bad receive does not end listening; exceptions are logged and dropped. When the
        /// client is already null, the manager disposes itself and the finally block skips
        /// re-arming.
        /// </summary>
        private void UdpListenerCallback(IAsyncResult asyncResult)
        {
            try
            {
                try
                {
                    if (udpClient == null)
                    {
                        Dispose();
                        return;
                    }

                    lock (udpClient)
                    {
                        if (TryCallBack(asyncResult, out var _, out var message))
                        {
                            if (OnMessageReceived != null)
                            {
                                OnMessageReceived.Invoke(message);
                            }
                            else
                            {
                                lock (receivedMessages) receivedMessages.Enqueue(message);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    GallaVia.Debug.InternalLog.WriteLine($"InternetManager.UdpListenerCallback.Exception({ex.GetType()}): {ex.Message}");
                }
            }
            finally
            {
                udpClient?.BeginReceive(UdpListenerCallback, null);
            }
        }
        /// <summary>
        /// EndReceive fills remoteIP with the sender. With the client gone, data stays null and the
        /// message is rejected.
        /// </summary>
        private bool TryCallBack(IAsyncResult asyncResult, out IPEndPoint remoteIP, out InternetMessage message)
        {
            remoteIP = new IPEndPoint(IPAddress.Any, 0);
            byte[] data = udpClient?.EndReceive(asyncResult, ref remoteIP);
            message = new InternetMessage(remoteIP, data);
            return remoteIP != null && data != null && message.data != null && message.remoteIP != null;
        }
    }
}
