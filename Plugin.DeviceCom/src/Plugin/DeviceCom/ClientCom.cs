/*
 * Exchanges request and reply telegrams with a device over UDP port 11002. OpenCom must run first
 * to create the socket and fix the remote endpoint. Tx puts a 14-byte big-endian header in front
 * of the payload, sends it and, for request types, waits through Rx for the matching reply. Tx and
 * Rx share transId, so a reply is accepted only if it carries the ID of the last request sent.
 * CloseCom releases the socket.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Plugin.Common;

namespace Plugin.DeviceCom
{
    public class ClientCom
    {
		private UdpClient udpClient;
        private IPEndPoint remoteIpEndPoint;
        /// <summary>
        /// Incremented before each send, so the first request carries 4712; it wraps at 65536, so
        /// it also fits the 16-bit sequence number field.
        /// </summary>
        private uint transId = 4711;

        public bool OpenCom(Device device)
		{
			int port = 11002;
			
			remoteIpEndPoint = new IPEndPoint(IPAddress.Parse(device.IpAddress), port);
			
			udpClient = new UdpClient();
			// Both timeouts are 2000 ms, so when the device is silent a receive gives up after
			// about two seconds.
			udpClient.Client.SendTimeout = 2000;
			udpClient.Client.ReceiveTimeout = 2000;

            try
            {
                // Connecting a UDP socket sends nothing; it only sets the default peer for Send
                // and Receive.
                udpClient.Connect(remoteIpEndPoint);
            }
            catch (Exception)
            {
                device.Status = CommunicationStatus.DeviceNotAccesable;
                return false;
            }

			return true;
		}
		
		public bool Tx(byte[] content, int type = 0)
		{
			transId = (transId+1) % (65536);
			// For a 10-byte payload, txLength is 24: a 12-byte header, the 2-byte payload length,
			// then the data.
			int txLength = content.Length+12+2; // 12 = auxDataBuflen, 2 = transId
			
			// copy data in transfer-buffer and fill header (big->little endian)
			byte[] txBuffer = new byte[txLength];
			Buffer.BlockCopy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short)12)), 0, txBuffer, 0, 2); 	// telegram length
			Buffer.BlockCopy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int)transId)), 0, txBuffer, 2, 4);	// transaction ID
			Buffer.BlockCopy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short)type)), 0, txBuffer, 6, 2);	// telegram type
			Buffer.BlockCopy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short)0)), 0, txBuffer, 8, 2);		// status
			Buffer.BlockCopy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short)transId)), 0, txBuffer, 10, 2);	// sequence number
			Buffer.BlockCopy(BitConverter.GetBytes(IPAddress.NetworkToHostOrder((short)content.Length)), 0, txBuffer, 12, 2);		// membuflen
			Buffer.BlockCopy(content, 0, txBuffer, 14, content.Length); // imagebuffer
			
			udpClient.Send(txBuffer, txLength);
			
			// Types below 0x8000 are requests, and their reply type has the top bit set, so a type
			// 1 request waits for 0x8001. The reply's content is discarded; only its arrival
			// counts.
			if (type < 0x8000)
			{
				Telegram receivedTelegram = Rx(type | 0x8000);
				
				if (receivedTelegram == null)
				{
					return false;
				}
            }
			
			return true;
		}
		
		public Telegram Rx(int want = -1)
		{
            if (want == -1)
            {
                want = 0x8000;
            }

            byte[] buffer;

            try
            {
                buffer = udpClient.Receive(ref remoteIpEndPoint);
            }
            catch (Exception)
            {
                return null;
            }

			if (buffer == null || buffer.Length < 14)
            {
                return null;
            }

			Telegram receivedTelegram = new Telegram();

            receivedTelegram.uwHeaderLength = IPAddress.NetworkToHostOrder((short)BitConverter.ToUInt16(buffer, 0));
            receivedTelegram.ulTransactionID = IPAddress.NetworkToHostOrder((int)BitConverter.ToUInt32(buffer, 2));
            // Cast to ushort so reply types with the top bit set stay positive and can equal want.
            receivedTelegram.uwTelType = (ushort)IPAddress.NetworkToHostOrder((short)BitConverter.ToUInt16(buffer, 6));
            receivedTelegram.uwStatus = IPAddress.NetworkToHostOrder((short)BitConverter.ToUInt16(buffer, 8));
            receivedTelegram.uwSequenceNumber = IPAddress.NetworkToHostOrder((short)BitConverter.ToUInt16(buffer, 10));
            receivedTelegram.uwLengthData = (ushort)IPAddress.NetworkToHostOrder((short)BitConverter.ToUInt16(buffer, 12));

            if (receivedTelegram.uwTelType != want || receivedTelegram.ulTransactionID != transId)
            {
                // not the reply to the current request (e.g. a late one to an earlier request): wait for the next
                return Rx(want);
            }
            
			// Rejects a reply whose declared length exceeds the bytes received; for example, a
			// 20-byte datagram allows at most 6 data bytes.
			if (receivedTelegram.uwLengthData > buffer.Length - 14)
			{
				return null;
			}

			if (receivedTelegram.uwLengthData > 0)
			{
                receivedTelegram.ubBuffer = new byte[receivedTelegram.uwLengthData];

                Buffer.BlockCopy(buffer, 14, receivedTelegram.ubBuffer, 0, receivedTelegram.uwLengthData);
			}
			
			return receivedTelegram;
		}
		
		public void CloseCom()
		{
			// Try to close data connection
			if (udpClient != null)
			{
				udpClient.Close();
                // Clearing the field makes a second CloseCom call do nothing.
                udpClient = null;
			}
		}
	}
}
