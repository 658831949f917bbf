/*
 * Drives the networking layer over loopback on fixed local ports. InternetManager sends raw byte
 * messages and either hands each to a subscribed handler or queues it. NetSecurityBC pairs derive
 * a shared key from each other's public keys. The SCM server and CCM client route requests by
 * section number through listener delegates. Tests that change the static BroadcastAddresses
 * restore it afterwards, and each test binds its own ports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using GallaVia.Net;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Xunit;

namespace GallaVia.Tests
{
    public class NetTests
    {
        /// <summary>
        /// Fixed private keys: x(379·G) has a zero top byte, so keys 1 and 379 share a short secret,
        /// while x(4·G) has its top bit set. Beside key 1 the shared key is the X half of the other's
        /// public key.
        /// </summary>
        class FixedKeySecurity : NetSecurityBC
        {
            /// <summary>
            /// Builds the key pair from a fixed scalar instead of a random one, filling the
            /// inherited protected fields that Initialize, Encrypt and Decrypt read.
            /// </summary>
            public FixedKeySecurity(int privateKey)
            {
                var d = new ECPrivateKeyParameters(BigInteger.ValueOf(privateKey), domainParams);
                publicKeyParams = new ECPublicKeyParameters(domainParams.G.Multiply(d.D), domainParams);
                keyPair = new AsymmetricCipherKeyPair(publicKeyParams, d);
                publicKey = publicKeyParams.Q.GetEncoded();
            }

            public byte[] Key => sharedSecretBytes;
        }

        static Task<bool> WaitFor(Func<bool> condition) => TempFolder.WaitFor(condition);

        [Fact]
        public async Task InternetManagerDeliversThroughHandlerOrQueue()
        {
            using var sender = new InternetManager(47101);
            using var receiver = new InternetManager(47102);
            var received = new List<InternetMessage>();
            // With a handler subscribed, the message goes to it rather than into the queue; the
            // list is locked because the handler may run on another thread while the test polls
            // it.
            receiver.OnMessageReceived += m => { lock (received) received.Add(m); };
            Assert.True(sender.SendMessage("127.0.0.1", 47102, new byte[] { 1, 2 }));
            Assert.True(await WaitFor(() => { lock (received) return received.Count == 1; }));
            Assert.Equal(new byte[] { 1, 2 }, received[0].data);
            // The remote port equals the sender's own listening port, so a reply can go back to
            // the port a message came from.
            Assert.Equal(47101, received[0].remoteIP.Port);

            Assert.True(receiver.SendMessage(IPAddress.Loopback, 47101, new byte[] { 3 }));
            // The sender has no handler, so the reply waits in its queue; one TryGetNextMessage
            // empties it, and the second returns false.
            Assert.True(await WaitFor(() => sender.HasMessages));
            Assert.True(sender.TryGetNextMessage(out var message));
            Assert.Equal(new byte[] { 3 }, message.data);
            Assert.False(sender.TryGetNextMessage(out _));
        }

        [Fact]
        public async Task BroadcastSendsToTheConfiguredAddresses()
        {
            var addresses = InternetManager.BroadcastAddresses;
            // BroadcastAddresses is static and shared by every InternetManager, so it is swapped
            // for loopback only inside the try and restored in finally.
            InternetManager.BroadcastAddresses = new List<IPAddress> { IPAddress.Loopback };
            try
            {
                using var sender = new InternetManager(47111);
                using var receiver = new InternetManager(47112);
                sender.Broadcast(47112, new byte[] { 9 });
                Assert.True(await WaitFor(() => receiver.HasMessages));
                Assert.True(receiver.TryGetNextMessage(out var message));
                Assert.Equal(new byte[] { 9 }, message.data);
            }
            finally
            {
                InternetManager.BroadcastAddresses = addresses;
            }
        }

        [Fact]
        public void NetSecurityPeersDecryptEachOther()
        {
            var pairs = new (NetSecurityBC, NetSecurityBC)[]
            {
                (new NetSecurityBC(), new NetSecurityBC()),
                (new FixedKeySecurity(1), new FixedKeySecurity(379)),
                (new FixedKeySecurity(1), new FixedKeySecurity(4))
            };
            foreach (var (a, b) in pairs)
            {
                a.Initialize(b.GetPublicKeyCopy());
                b.Initialize(a.GetPublicKeyCopy());
                Assert.Equal(new byte[] { 5, 6 }, a.Decrypt(b.Encrypt(new byte[] { 5, 6 })));
                // Encrypt also accepts a ByteList; decrypting in both directions shows that both
                // sides derived the same key.
                Assert.Equal(new byte[] { 7 }, b.Decrypt(a.Encrypt(new ByteList().Append((byte)7))));
                // Skip(1) drops the leading format byte of the encoded point before the remaining
                // 32 bytes are compared with the shared key.
                if (a is FixedKeySecurity one)
                    Assert.Equal(b.GetPublicKeyCopy().Skip(1).Take(32), one.Key);
            }
        }

        static SCM Doubler(int port)
        {
            var server = new SCM(port);
            // Section 1 answers with the received int doubled, so 21 yields 42; section 2's
            // listener returns null, and the test expects no reply on that section.
            server.Listeners[1] = (userID, data) => new ByteList().Append(data.GetInt() * 2);
            server.Listeners[2] = (userID, data) => null;
            return server;
        }

        [Fact]
        public async Task ServerAnswersTheClientBySection()
        {
            using var server = Doubler(47121);
            using var client = new CCM("127.0.0.1", 47121, 47122, 77);
            Assert.True(await WaitFor(() => client.IsConnected));
            Assert.True(server.NetSecurities.ContainsKey(77));

            // The section 2 request goes first; because its listener returns null, HasMessages(2)
            // is expected to stay false.
            client.Send(new ByteList().Append(0), 2);
            client.Send(new ByteList().Append(21), 1);
            Assert.True(await WaitFor(() => client.HasMessages(1)));
            Assert.True(client.TryGetNextMessage(1, out var answer));
            Assert.Equal(42, answer.GetInt());
            Assert.False(client.HasMessages(2));

            client.SendWithRetry(new ByteList().Append(1), 1, 2);
            client.Send(new ByteList().Append(2), 1);
            var answers = new List<int>();
            // The answers may arrive in either order and in separate batches, so each poll drains
            // GetNextMessages into the list until both have come, and the list is sorted before it
            // is compared.
            Assert.True(await WaitFor(() => { answers.AddRange(client.GetNextMessages(1).Select(a => a.GetInt())); return answers.Count == 2; }));
            Assert.Equal(new[] { 2, 4 }, answers.OrderBy(a => a));
            Assert.False(client.TryGetNextMessage(1, out _));

            // Neither send method accepts the reserved section from callers.
            Assert.Throws<ArgumentException>(() => client.Send(new ByteList(), CM.RESERVED_SECTION));
            Assert.Throws<ArgumentException>(() => client.SendWithRetry(new ByteList(), CM.RESERVED_SECTION, 1));

            // A key exchange with a key that is no point must leave the working session in place.
            var session = server.NetSecurities[77];
            using var stranger = new InternetManager(47123);
            // The header is laid out as a key exchange for client 77: protocol, the reserved
            // section, a zero, then the client id as a ulong.
            byte[] header = new ByteList().Append(CM.Protocol).Append(CM.RESERVED_SECTION).Append(0).Append(77ul).ToArray();
            stranger.SendMessage("127.0.0.1", 47121, ByteConverter.Merge(header, new byte[65]));
            stranger.SendMessage("127.0.0.1", 47121, header);
            // Waiting for any reply to the bare header gives the server time to handle the 65-byte
            // packet before the session is compared.
            Assert.True(await WaitFor(() => stranger.HasMessages));
            Assert.Same(session, server.NetSecurities[77]);
        }

        [Fact]
        public async Task RetryConnectingReachesALateServer()
        {
            // The short AttemptInterval keeps the client retrying while no server listens; two
            // seconds later it is still unconnected, and Send refuses with
            // InvalidOperationException.
            using var client = new CCM("127.0.0.1", 47131, 47132, 78) { AttemptInterval = TimeSpan.FromMilliseconds(50) };
            await Task.Delay(2000);
            Assert.False(client.IsConnected);
            Assert.Throws<InvalidOperationException>(() => client.Send(new ByteList().Append(1), 1));

            using var server = Doubler(47131);
            // After the server starts, the test calls RetryConnectingToServer and waits for the
            // client to report a connection.
            client.RetryConnectingToServer();
            Assert.True(await WaitFor(() => client.IsConnected));
        }
    }
}
