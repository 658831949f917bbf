/*
 * Answers frames from many clients on one port, keeping one NetSecurity per user ID and one
 * handler per section. A reserved frame with a payload holds a client public key: a fresh key pair
 * replaces any earlier one for that user, and its public key goes back unencrypted. Frames on
 * other sections are decrypted and handed to the registered listener, and any non-null result is
 * encrypted and sent back. Every reply reuses the request's identifier.
 */
using System.Net;
using System.Collections.Generic;

namespace GallaVia.Net
{
    public class SCM : CM
    {
        public readonly Dictionary<byte, System.Func<ulong, ByteArray, ByteList>> Listeners = new Dictionary<byte, System.Func<ulong, ByteArray, ByteList>>();
        public readonly Dictionary<ulong, NetSecurity> NetSecurities = new Dictionary<ulong, NetSecurity>();

        public SCM(int myPort) : base(myPort) { }

        protected override void OnReservedSectionReceived(IPEndPoint remoteIP, int identifier, ulong userID, ByteArray data)
        {
            if (data.EndReached)
            {
                // An empty reserved frame is echoed with the same identifier, which lets the
                // client count it as answered.
                SendEmptyPayload(remoteIP, CM.RESERVED_SECTION, identifier, userID);
            }
            else
            {
                NetSecurity ns = new NetSecurityBC();
                var publicKeyLength = ns.GetPublicKeyCopy().Length;
                var otherPublicKey = data.GetByteArray(publicKeyLength);
                ns.Initialize(otherPublicKey);
                // Replaces any earlier key for this user, so later frames must use the new shared
                // key.
                NetSecurities[userID] = ns;
                Send(remoteIP, new ByteList(ns.GetPublicKeyCopy()), CM.RESERVED_SECTION, identifier, userID, null);
            }
        }
        protected override void OnMessageReceived(IPEndPoint remoteIP, byte section, int identifier, ulong userID, ByteArray data)
        {
            if (!NetSecurities.TryGetValue(userID, out var ns) || !Listeners.TryGetValue(section, out var receiveAction)) return;
            
            // Decrypts from the current read position to the end of the frame.
            ByteArray decryptedData = ns.Decrypt(data.GetBytes(data.Length - data.Index));
            var returnData = receiveAction?.Invoke(userID, decryptedData);
            
            if (returnData == null) return; //If returnValue is not null it sends a response

            // Uses the same identifier as the request, so the client clears its pending entry on
            // receipt.
            Send(remoteIP, returnData, section, identifier, userID, ns);
        }

        protected virtual void SendEmptyPayload(IPEndPoint ip, byte section, int identifier, ulong userID) => Send(ip, null, section, identifier, userID, null);
        protected virtual void Send(IPEndPoint ip, ByteList data, byte section, int identifier, ulong userID, NetSecurity netSecurity)
        {
            var payload = GetPayload(data, section, netSecurity);
            var finalData = GetFinalData(section, identifier, userID, payload);
            SendMessage(ip, finalData);
        }
    }
}
