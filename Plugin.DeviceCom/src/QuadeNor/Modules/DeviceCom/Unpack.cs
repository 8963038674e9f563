/*
 * Turns raw byte fields from the device into .NET values, with one method for each device data
 * type. Multi-byte numbers arrive most significant byte first: each such method reverses the
 * buffer in place and then reads it with BitConverter, which gives the right value on a
 * little-endian machine but leaves the caller's array reversed. Dates and times arrive as packed
 * BCD, two decimal digits per byte, decoded by ConvertBCDToBigInt. WEIGHT rebuilds a Weight from a
 * 12-byte layout and then calls Update to derive its kilogram value.
 */
using System;
using System.Text;
using Plugin.Common;

namespace QuadeNor.Modules.DeviceCom
{
    public static class Unpack
    {
        public static bool BOOL(byte[] buf)
        {
            // Only exactly 0x01 is true; any other byte, 0xFF included, is false.
            if (buf[0] == 0x01)
            {
                return true;
            }
            
            return false;
        }

        public static byte BYTE(byte[] buf)
        {
            return buf[0];
        }

        public static ushort WORD(byte[] buf)
        {
            Array.Reverse(buf);

            // BitConverter reads from the start of the reversed array, so the buffer must be
            // exactly the type's size; e.g. { 0x12, 0x34 } gives 0x1234.
            return BitConverter.ToUInt16(buf, 0);
        }

        public static int DWORD(byte[] buf)
        {
            Array.Reverse(buf);

            return BitConverter.ToInt32(buf, 0);
        }

        public static long LWORD(byte[] buf)
        {
            Array.Reverse(buf);

            return BitConverter.ToInt64(buf, 0);
        }

        public static byte USINT(byte[] buf)
        {
            return buf[0];
        }

        public static ushort UINT(byte[] buf)
        {
            Array.Reverse(buf);

            return BitConverter.ToUInt16(buf, 0);
        }

        public static uint UDINT(byte[] buf)
        {
            Array.Reverse(buf);

            return BitConverter.ToUInt32(buf, 0);
        }

        public static ulong ULINT(byte[] buf)
        {
            Array.Reverse(buf);

            return BitConverter.ToUInt64(buf, 0);
        }

        public static int SINT(byte[] buf)
        {
            // The cast keeps the sign, so 0xFF gives -1.
            return (sbyte)buf[0];
        }

        public static short INT(byte[] buf)
        {
            Array.Reverse(buf);

            return BitConverter.ToInt16(buf, 0);
        }

        public static int DINT(byte[] buf)
        {
            Array.Reverse(buf);

            return BitConverter.ToInt32(buf, 0);
        }

        public static long LINT(byte[] buf)
        {
            Array.Reverse(buf);

            return BitConverter.ToInt64(buf, 0);
        }

        public static float REAL(byte[] buf)
        {
            Array.Reverse(buf);

            return BitConverter.ToSingle(buf, 0);
        }

        public static double LREAL(byte[] buf)
        {
            Array.Reverse(buf);

            return BitConverter.ToDouble(buf, 0);
        }

        public static double TIME(byte[] buf)
        {
            Array.Reverse(buf);

            // The unsigned 64-bit count is divided by 1000; e.g. a count of 1500 gives 1.5.
            return BitConverter.ToUInt64(buf, 0) / 1000.0;
        }

        public static DateTime DATE(byte[] buf)
        {
            // Layout: two BCD bytes of year, then one each for month and day; DateTime throws if
            // any part is out of range, such as a zero month.
            byte[] BCDYear = new byte[2];
            Buffer.BlockCopy(buf, 0, BCDYear, 0, 2);

            byte[] BCDMonth = new byte[1];
            Buffer.BlockCopy(buf, 2, BCDMonth, 0, 1);

            byte[] BCDDay = new byte[1];
            Buffer.BlockCopy(buf, 3, BCDDay, 0, 1);

            return new DateTime((int)ConvertBCDToBigInt(BCDYear), (int)ConvertBCDToBigInt(BCDMonth), (int)ConvertBCDToBigInt(BCDDay));
        }

        public static DateTime TOD(byte[] buf)
        {
            byte[] BCDHour = new byte[1];
            Buffer.BlockCopy(buf, 0, BCDHour, 0, 1);

            byte[] BCDMin = new byte[1];
            Buffer.BlockCopy(buf, 1, BCDMin, 0, 1);

            byte[] BCDSec = new byte[1];
            Buffer.BlockCopy(buf, 2, BCDSec, 0, 1);

            byte[] BCDMSec = new byte[1];
            Buffer.BlockCopy(buf, 3, BCDMSec, 0, 1);

            // The fourth byte holds hundredths of a second, so times ten gives milliseconds; only
            // the time of day is meaningful in the result.
            return new DateTime(1, 1, 1, (int)ConvertBCDToBigInt(BCDHour), (int)ConvertBCDToBigInt(BCDMin), (int)ConvertBCDToBigInt(BCDSec), (int)ConvertBCDToBigInt(BCDMSec) * 10);
        }

        public static DateTime DT(byte[] buf)
        {
            byte[] BCDYear = new byte[2];
            Buffer.BlockCopy(buf, 0, BCDYear, 0, 2);

            byte[] BCDMonth = new byte[1];
            Buffer.BlockCopy(buf, 2, BCDMonth, 0, 1);

            byte[] BCDDay = new byte[1];
            Buffer.BlockCopy(buf, 3, BCDDay, 0, 1);

            byte[] BCDHour = new byte[1];
            Buffer.BlockCopy(buf, 4, BCDHour, 0, 1);

            byte[] BCDMin = new byte[1];
            Buffer.BlockCopy(buf, 5, BCDMin, 0, 1);

            byte[] BCDSec = new byte[1];
            Buffer.BlockCopy(buf, 6, BCDSec, 0, 1);

            byte[] BCDMSec = new byte[1];
            Buffer.BlockCopy(buf, 7, BCDMSec, 0, 1);

            // Eight bytes: the DATE layout followed by the TOD layout, with the last byte again in
            // hundredths.
            return new DateTime((int)ConvertBCDToBigInt(BCDYear), (int)ConvertBCDToBigInt(BCDMonth), (int)ConvertBCDToBigInt(BCDDay), (int)ConvertBCDToBigInt(BCDHour), (int)ConvertBCDToBigInt(BCDMin), (int)ConvertBCDToBigInt(BCDSec), (int)ConvertBCDToBigInt(BCDMSec) * 10);
        }

        public static string STRING(byte[] buf)
        {
            // ISO-8859-1 maps each byte to one character, so the string has as many characters as
            // the buffer has bytes.
            return Encoding.GetEncoding("iso-8859-1").GetString(buf);
        }

        public static byte[] USTRING(byte[] buf)
        {
            return new byte[0];
        }

        public static string WSTRING(byte[] buf)
        {
            // Two bytes per character, high byte first.
            return Encoding.BigEndianUnicode.GetString(buf);
        }

        public static byte[] STRUCT(byte[] buf)
        {
            // Returns a copy, so the caller can reuse its buffer without changing the result.
            byte[] Tmp = new byte[buf.Length];
            Buffer.BlockCopy(buf, 0, Tmp, 0, buf.Length);

            return Tmp;
        }

        public static Weight WEIGHT(byte[] buf)
        {
            Weight Weight = new Weight();
            byte[] BCDWeight = new byte[4];

            Buffer.BlockCopy(buf, 0, BCDWeight, 0, 4);
            // Bytes 0 to 3 are read as a big-endian binary int and reversed in a copy, so buf
            // itself is left unchanged; bytes 4 to 11 fill the remaining fields in order.
            Array.Reverse(BCDWeight);
            Weight.Exponent = buf[4];
            Weight.Unit = (WeightUnit)buf[5];
            Weight.Type = buf[6];
            Weight.Bits = buf[7];
            Weight.Range = buf[8];
            Weight.ErrorPrecision = buf[9];
            Weight.Dummy = buf[10];
            Weight.WpId = buf[11];
            
            int IntWeight = BitConverter.ToInt32(BCDWeight, 0);

            // The exponent byte counts as signed: up to 127 it scales the value up, above 127 it
            // means 256 minus it decimals; e.g. 12345 with exponent 254 gives 123.45.
            int ExpValue = -Weight.Exponent;
            if (Weight.Exponent > 127)
            {
                ExpValue = 256 - Weight.Exponent;
            }

            Weight.Value = IntWeight / Math.Pow(10, ExpValue);
            // Bit 0x01 of Bits negates the value read from the magnitude.
            if ((Weight.Bits & 0x01) != 0x00)
            {
                Weight.Value *= (-1);
            }

            // Called without arguments, Update keeps Exponent and bit 0x08 as read and only resets
            // the sign bit and ValueKg.
            Weight.Update();
            return Weight;
        }

        public static long ConvertBCDToBigInt(byte[] source)
        {
            long Value = 0;

            foreach (byte currByte in source)
            {
                int firstDigit = (currByte >> 4);
                // Shifting left within a byte drops the high nibble, leaving the low digit; e.g.
                // 0x47 gives 4 and 7.
                int secondDigit = ((byte)(currByte << 4)) >> 4;
                // Each byte appends two decimal digits, so { 0x12, 0x34 } gives 1234 and an empty
                // array gives 0.
                Value *= 10;
                Value += firstDigit;
                Value *= 10;
                Value += secondDigit;
            }

            return Value;
        }
    }
}
