namespace QuadeNor.Modules.DeviceCom
{
    public static class CRC32
    {
        /// <summary>
        /// The standard CRC-32 (IEEE 802.3: reflected polynomial 0xEDB88320, initial value and
        /// final xor 0xFFFFFFFF) of the data, as the device checks a record's block.
        /// </summary>
        public static uint ComputeCRC(byte[] data)
        {
            uint crc = 0xFFFFFFFF;

            foreach (byte b in data)
            {
                crc ^= b;

                for (int i = 0; i < 8; i++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }

            return crc ^ 0xFFFFFFFF;
        }
    }
}
