/*
 * Frames and unframes datagrams for both the reserved-section handshake and section messages. Each
 * frame is the Protocol marker bytes, one section byte, the identifier, the user ID and an
 * optional payload. Incoming datagrams from the InternetManager are checked for the marker, and
 * their header is read in the same order it is written. They then go to one of two abstract
 * handlers, depending on whether the section is RESERVED_SECTION. Payloads on other sections are
 * encrypted whenever a NetSecurity is supplied.
 */
using System;
using System.Net;
using System.Text;
using System.Net.Sockets;

namespace GallaVia.Net
{
    public abstract class CM : IDisposable
    {
        /// <summary>
        /// Frames in this section carry unencrypted payloads (see GetPayload).
        /// </summary>
        public const byte RESERVED_SECTION = 255;
        public const int IDENTIFIER_LENGTH = 4;

        public static byte[] Protocol = Encoding.UTF8.GetBytes("Lorvitor");

        protected InternetManager internetManager;

        protected CM(int myPort)
        {
            internetManager = new InternetManager(myPort);
            internetManager.OnMessageReceived += InternetManager_OnMessageReceived;
        }

        protected abstract void OnReservedSectionReceived(IPEndPoint remoteIP, int identifier, ulong userID, ByteArray data);
        protected abstract void OnMessageReceived(IPEndPoint remoteIP, byte section, int identifier, ulong userID, ByteArray data);

        /// <summary>
        /// Reads advance ba: after FollowsProtocol consumes the marker, the next reads are section,
        /// identifier and user ID, which leaves the payload at the current index for the handler.
        /// Datagrams without the marker are silently dropped.
        /// </summary>
        protected virtual void InternetManager_OnMessageReceived(InternetMessage msg)
        {
            ByteArray ba = msg.data;
            if (FollowsProtocol(ba))
            {
                byte section = ba.GetByte();
                int identifier = ba.GetInt();
                ulong userID = ba.GetULong();
                if (section == RESERVED_SECTION) OnReservedSectionReceived(msg.remoteIP, identifier, userID, ba);
                else OnMessageReceived(msg.remoteIP, section, identifier, userID, ba);
            }
        }

        protected virtual void SendMessage(IPEndPoint ip, byte[] data)
        {
            internetManager.SendMessage(ip, data);
        }
        /// <summary>
        /// Requires at least one byte beyond the marker. Reading stops at the first mismatch, which
        /// then returns false.
        /// </summary>
        protected static bool FollowsProtocol(ByteArray ba)
        {
            if (ba.Length <= Protocol.Length) return false;
            int index = 0;
            while (index < Protocol.Length && ba.GetByte() == Protocol[index]) index++;
            return index == Protocol.Length;
        }

        /// <summary>
        /// Null data gives a null payload. The reserved section or a null netSecurity sends plain
        /// bytes. Otherwise encryption needs a finished key exchange and throws without one.
        /// </summary>
        protected static byte[] GetPayload(ByteList data, byte section, NetSecurity netSecurity)
        {
            return
                data == null ? null :
                section == RESERVED_SECTION || netSecurity == null ? data.ToArray() :
                netSecurity.Initialized ? netSecurity.Encrypt(data) :
                throw new InvalidOperationException("The key exchange has not completed");
        }
        protected static byte[] GetFinalData(ByteList data, byte section, int identifier, ulong userID, NetSecurity netSecurity)
        {
            var payload = GetPayload(data, section, netSecurity);
            return GetFinalData(section, identifier, userID, payload);
        }
        /// <summary>
        /// A null payload leaves only the header, which is how empty replies are built.
        /// </summary>
        protected static byte[] GetFinalData(byte section, int identifier, ulong userID, byte[] payload)
        {
            var identifierBytes = ByteConverter.GetBytes(identifier);
            var userIDBytes = ByteConverter.GetBytes(userID);

            var finalData = new byte[Protocol.Length + 1 + identifierBytes.Length + userIDBytes.Length + (payload != null ? payload.Length : 0)];
            Array.Copy(Protocol, finalData, Protocol.Length);
            int index = Protocol.Length;
            finalData[index++] = section;
            Array.Copy(identifierBytes, 0, finalData, index, identifierBytes.Length);
            index += identifierBytes.Length;
            Array.Copy(userIDBytes, 0, finalData, index, userIDBytes.Length);
            index += userIDBytes.Length;
            if (payload != null) Array.Copy(payload, 0, finalData, index, payload.Length);

            return finalData;
        }

        /// <summary>
        /// Null when bl is null or holds no byte past the marker; a null Count makes the comparison
        /// false.
        /// </summary>
        protected virtual byte? GetSection(ByteList bl)
        {
            return Protocol.Length < bl?.Count ? bl[Protocol.Length] : null;
        }

        public virtual void Dispose()
        {
            internetManager?.Dispose();
        }
    }
}
