/*
 * Runs the client side of the framed UDP exchange with one host. It sends its public key on the
 * reserved section, derives a shared key when the host answers with its own, and from then on
 * encrypts outgoing payloads and decrypts incoming ones into a queue per section that callers
 * poll. Each send records its random identifier in sendTimes, and a reply from the host carrying
 * that identifier removes the entry and sets Ping. A resend thread re-sends retried frames whose
 * identifier is still pending after AttemptInterval, and a cleanup thread drops pending entries
 * older than OldSendTimeThreshold, which also ends their resending.
 */
using System;
using System.Net;
using System.Linq;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using System.Collections.Concurrent;

namespace GallaVia.Net
{
    public class CCM : CM
    {
        /// <summary>
        /// Keeps the exact bytes of a sent frame, so every resend reuses the same identifier and a
        /// reply to any copy settles it.
        /// </summary>
        internal class ResendMessage
        {
            internal readonly int Identifier;
            internal readonly byte[] FinalData;
            internal readonly ByteList Payload;
            /// <summary>
            /// Number of resends still allowed, decremented after each one.
            /// </summary>
            internal int RemainingAttempts;

            internal ResendMessage(int identifier, byte[] finalData, int remainingAttempts)
            {
                Identifier = identifier;
                FinalData = finalData;
                RemainingAttempts = remainingAttempts;
            }
        }
        /// <summary>
        /// Because this is a struct, a copy read from sendTimes must be written back for a change
        /// to stick, as AddOrUpdateSendTime does.
        /// </summary>
        internal struct SendTime
        {
            internal readonly int Identifier;
            internal DateTime Time;

            internal SendTime(int identifier, DateTime time)
            {
                Identifier = identifier;
                Time = time;
            }
        }

        private Thread resendThread;
        private Thread cleanupThread;
        private IPEndPoint hostIP;
        private ulong userID;

        /// <summary>
        /// Minimum gap between sends of a pending frame, and also the resend thread's sleep between
        /// passes.
        /// </summary>
        public TimeSpan AttemptInterval = TimeSpan.FromSeconds(1);
        public TimeSpan CleanupInterval = TimeSpan.FromSeconds(1);
        /// <summary>
        /// Pending identifiers older than this are dropped by the cleanup thread, which also stops
        /// their resending.
        /// </summary>
        public TimeSpan OldSendTimeThreshold = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Decrypted incoming payloads, one queue per section. The queues themselves are plain
        /// Queue objects, so enqueue and dequeue happen under lock (messages).
        /// </summary>
        private readonly ConcurrentDictionary<int, Queue<ByteArray>> messages = new ConcurrentDictionary<int, Queue<ByteArray>>();
        private readonly List<SendTime> sendTimes = new List<SendTime>();
        private readonly List<ResendMessage> resendMessages = new List<ResendMessage>();

        protected NetSecurityBC netSecurity = new NetSecurityBC();

        /// <summary>
        /// Throws ArgumentException when the hostname resolves to nothing. Both background threads
        /// start before the first handshake frame so its resends can begin at once. The key is sent
        /// with 3 retries, meaning up to three resends while the host stays silent.
        /// </summary>
        public CCM(string hostname, int hostPort, int myPort, ulong userID) : base(myPort)
        {
            this.userID = userID;
            
            if (TryResolve(hostname, out var ip))
            {
                hostIP = new IPEndPoint(ip, hostPort);
                resendThread = new Thread(ResendThread);
                resendThread.Start();

                cleanupThread = new Thread(CleanupThread);
                cleanupThread.Start();

                SendWithRetry(hostIP, new ByteList().Append(netSecurity.GetPublicKeyCopy()), RESERVED_SECTION, 3);
            }
            else throw new ArgumentException("CCM could not resolve hostname " + hostname);
        }

        /// <summary>
        /// Sends the public key again with a fresh random identifier and 3 retries, for when the
        /// first handshake got no answer.
        /// </summary>
        public void RetryConnectingToServer() => SendWithRetry(hostIP, new ByteList().Append(netSecurity.GetPublicKeyCopy()), RESERVED_SECTION, 3);

        public bool HasMessages(byte section) => messages.TryGetValue(section, out var queue) && queue.Count > 0;
        /// <summary>
        /// Returns false and sets byteArray to null when the section has no queue or its queue is
        /// empty.
        /// </summary>
        public bool TryGetNextMessage(byte section, out ByteArray byteArray) => (byteArray = GetNextMessage(section)) != null;
        public ByteArray GetNextMessage(byte section)
        {
            lock (messages)
                return
                    messages.TryGetValue(section, out var queue) && queue.Count > 0 ?
                    messages[section].Dequeue() :
                    null;
        }
        /// <summary>
        /// Lazily drains the section's queue; messages that arrive while the caller iterates are
        /// also yielded.
        /// </summary>
        public IEnumerable<ByteArray> GetNextMessages(byte section)
        {
            while (TryGetNextMessage(section, out var message))
                yield return message;
        }

        /// <summary>
        /// The payload is encrypted with the shared key through GetFinalData, so this throws
        /// InvalidOperationException until IsConnected is true.
        /// </summary>
        public void Send(ByteList bl, byte section)
        {
            if (section == RESERVED_SECTION) throw new ArgumentException("Cannot send messages using RESERVED_SECTION");
            Send(hostIP, bl, section);
        }
        public void SendWithRetry(ByteList bl, byte section, int retryCount)
        {
            if (section == RESERVED_SECTION) throw new ArgumentException("Cannot send messages using RESERVED_SECTION");
            SendWithRetry(hostIP, bl, section, retryCount);
        }

        /// <summary>
        /// Accepts only frames from the host's address that carry this client's user ID. Any such
        /// reply counts as an answer to the matching send and updates Ping. If payload bytes remain
        /// and no key was derived yet, they are read as the host's public key, assumed to be as
        /// long as this client's own; later key frames are ignored. Exceptions, such as a malformed
        /// key, are swallowed and the frame is dropped.
        /// </summary>
        protected override void OnReservedSectionReceived(IPEndPoint remoteIP, int identifier, ulong userID, ByteArray ba)
        {
            try
            {
                if (userID != this.userID || !remoteIP.Address.Equals(hostIP.Address)) return;

                LastReceiveTime = DateTime.Now;

                UpdateSendTimes(identifier);

                if (!ba.EndReached && !netSecurity.Initialized)
                    netSecurity.Initialize(ba.GetByteArray(netSecurity.GetPublicKeyCopy().Length));
            }
            catch (Exception) { }
        }
        protected override void OnMessageReceived(IPEndPoint remoteIP, byte section, int identifier, ulong userID, ByteArray data)
        {
            try
            {
                if (userID != this.userID || !remoteIP.Address.Equals(hostIP.Address)) return;

                LastReceiveTime = DateTime.Now;

                UpdateSendTimes(identifier);

                // Frames that arrive before the handshake still update timing but are dropped,
                // since they cannot be decrypted.
                if (!netSecurity.Initialized) return;

                // Creating the queue and enqueuing under the same lock that GetNextMessage takes
                // keeps a dequeue from running against a queue mid-update.
                lock (messages)
                {
                    if (!messages.TryGetValue(section, out var queue))
                        messages[section] = queue = new Queue<ByteArray>();

                    // Decrypts everything after the header, from the current read position to the
                    // end.
                    ByteArray msg = netSecurity.Decrypt(data.GetBytes(data.Length - data.Index));
                    queue.Enqueue(msg);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Ping is the time from the latest send of this identifier to the reply. A resend
        /// refreshes that send time, so after a resend Ping measures from the resend.
        /// </summary>
        private void UpdateSendTimes(int identifier)
        {
            lock (sendTimes)
            {
                if (TryGetSentTimeIndex(identifier, out var index))
                {
                    Ping = LastReceiveTime - sendTimes[index].Time;
                    sendTimes.RemoveAt(index);
                }
            }
        }
        private bool TryGetSentTimeIndex(int identifier, out int index) =>
            sendTimes.TryFindIndex(st => st.Identifier == identifier, out index);

        private static bool TryResolve(string hostname, out IPAddress ip) => (ip = Resolve(hostname)) != null;

        /// <summary>
        /// An IP literal is used as is; otherwise the first DNS address is taken. Any lookup
        /// failure yields null, which the constructor turns into ArgumentException.
        /// </summary>
        private static IPAddress Resolve(string hostname)
        {
            try
            {
                if (IPAddress.TryParse(hostname, out var ip)) return ip;
                var ips = InternetManager.ResolveHostname(hostname);
                if (ips != null && ips.Length > 0) return ips[0];
            }
            catch (Exception) { }
            return null;
        }

        #region Methods used from other threads

        /// <summary>
        /// Takes resendMessages before sendTimes; nothing else nests these two locks. An entry is
        /// dropped once its identifier is gone from sendTimes, whether it was answered or cleaned
        /// up. Otherwise it is resent when its last send is at least AttemptInterval old, and Send
        /// refreshes that time. Example: retryCount 3 allows resends at counts 3, 2 and 1, and the
        /// entry is removed at 0, so there are at most four sends in all.
        /// </summary>
        private void ResendThread()
        {
            while (true)
            {
                lock (resendMessages)
                {
                    DateTime now = DateTime.Now;
                    for (int i = 0; i < resendMessages.Count; i++)
                    {
                        ResendMessage message = resendMessages[i];
                        lock (sendTimes)
                        {
                            if (!TryGetSentTimeIndex(message.Identifier, out var index))
                            {
                                // The i-- keeps the loop from skipping the element that shifts
                                // into slot i.
                                resendMessages.RemoveAt(i--);
                                continue;
                            }
                            if (now - sendTimes[index].Time < AttemptInterval) continue;
                        }

                        Send(hostIP, message.Identifier, message.FinalData);

                        if (--message.RemainingAttempts <= 0) resendMessages.RemoveAt(i--);
                    }
                }

                Thread.Sleep(AttemptInterval);
            }
        }
        /// <summary>
        /// Loops for the life of the instance, pruning stale pending identifiers every
        /// CleanupInterval.
        /// </summary>
        private void CleanupThread()
        {
            while (true)
            {
                RemoveOldSendTimes(OldSendTimeThreshold);
                Thread.Sleep(CleanupInterval);
            }
        }

        /// <summary>
        /// Uses a new random identifier per call. The resend entry is only added when retryCount is
        /// above zero, so 0 means a single send.
        /// </summary>
        private void SendWithRetry(IPEndPoint ip, ByteList data, byte section, int retryCount) => SendWithRetry(ip, data, section, Auxiliar.GetRandom.Next(), retryCount);
        private void SendWithRetry(IPEndPoint ip, ByteList data, byte section, int identifier, int retryCount)
        {
            // The frame is built once, so every resend repeats the same bytes.
            var finalData = GetFinalData(data, section, identifier, userID, netSecurity);

            Send(ip, identifier, finalData);

            if (retryCount > 0)
            {
                lock (resendMessages)
                {
                    resendMessages.Add(new ResendMessage(identifier, finalData, retryCount));
                }
            }
        }
        private void Send(IPEndPoint ip, ByteList data, byte section) => Send(ip, data, section, Auxiliar.GetRandom.Next());
        private void Send(IPEndPoint ip, ByteList data, byte section, int identifier)
        {
            var finalData = GetFinalData(data, section, identifier, userID, netSecurity);
            Send(ip, identifier, finalData);
        }
        /// <summary>
        /// Every send, first or repeated, stamps the identifier in sendTimes. That pending entry is
        /// what replies clear and what the resend thread checks.
        /// </summary>
        private void Send(IPEndPoint ip, int identifier, byte[] finalData)
        {
            SendMessage(ip, finalData);
            var time = DateTime.Now;
            LastSendTime = time;
            AddOrUpdateSendTime(identifier, time);
        }
        private void AddOrUpdateSendTime(int identifier, DateTime time)
        {
            lock (sendTimes)
            {
                if (TryGetSentTimeIndex(identifier, out var index))
                {
                    var st = sendTimes[index];
                    st.Time = time;
                    sendTimes[index] = st;
                }
                else sendTimes.Add(new SendTime(identifier, time));
            }
        }
        /// <summary>
        /// Only entries at the front are checked, and removal stops at the first one still within
        /// the threshold.
        /// </summary>
        private void RemoveOldSendTimes(TimeSpan threshold)
        {
            lock (sendTimes)
            {
                while (sendTimes.Count > 0 && (DateTime.Now - sendTimes[0].Time) > threshold) sendTimes.RemoveAt(0);
            }
        }

        #endregion

        #region Compatibility

        private static InvalidOperationException NotInitializedException => new InvalidOperationException("Class was not initialized");

        #endregion

        #region Public Properties

        /// <summary>
        /// LastSendTime, LastReceiveTime and Ping are static, so they are shared by every instance
        /// in the process.
        /// </summary>
        public static DateTime LastSendTime { get; private set; }

        public static DateTime LastReceiveTime { get; private set; }

        /// <summary>
        /// True once the shared key has been derived from the host's reply.
        /// </summary>
        public bool IsConnected => netSecurity.Initialized;

        public static TimeSpan Ping { get; private set; }

        /// <summary>
        /// Time since any instance last accepted a frame from its host, because LastReceiveTime is
        /// static.
        /// </summary>
        public static TimeSpan UnresponsiveTime => DateTime.Now - LastReceiveTime;

        /// <summary>
        /// Closes the socket through the base class, then aborts the two loops, which otherwise
        /// never end.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            resendThread?.Abort();
            cleanupThread?.Abort();
        }

        #endregion
    }
}
