/*
 * Holds one decoded reply. ClientCom.Rx fills the header fields in host byte order and copies the
 * payload that follows the 14-byte header. Each property only reads or writes its backing field,
 * with no checks.
 */
namespace Plugin.DeviceCom
{
    public class Telegram
    {
        private int headerLength;
        private int transactionId;
        private int telType;
        private int status;
        private int sequenceNumber;
        private int lengthData;
        private byte[] buffer;

        public int uwHeaderLength { get { return headerLength; } set { headerLength = value; } }

        public int ulTransactionID { get { return transactionId; } set { transactionId = value; } }

        public int uwTelType { get { return telType; } set { telType = value; } }

        public int uwStatus { get { return status; } set { status = value; } }

        public int uwSequenceNumber { get { return sequenceNumber; } set { sequenceNumber = value; } }

        public int uwLengthData { get { return lengthData; } set { lengthData = value; } }

        /// <summary>
        /// Stays null when the reply carries no data bytes, because Rx allocates it only for a
        /// nonzero length.
        /// </summary>
        public byte[] ubBuffer { get { return buffer; } set { buffer = value; } }
    }
}
