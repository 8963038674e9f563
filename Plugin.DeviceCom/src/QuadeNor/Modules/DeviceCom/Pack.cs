using System;
using System.Linq;
using System.Text;
using Plugin.Common;

namespace QuadeNor.Modules.DeviceCom
{
    public static class Pack
    {
        public static byte[] PackIt(DataTypeIEC dataTypeIEC, object value)
        {
            switch (dataTypeIEC)
            {
                case DataTypeIEC.BOOL:
                    return Pack.BOOL(Convert.ToBoolean(value));

                case DataTypeIEC.BYTE:
                    return Pack.BYTE(Convert.ToByte(value));

                case DataTypeIEC.DATE:
                    return Pack.DATE(Convert.ToDateTime(value));

                case DataTypeIEC.DINT:
                    return Pack.DINT(Convert.ToInt32(value));

                case DataTypeIEC.DT:
                    return Pack.DT(Convert.ToDateTime(value));

                case DataTypeIEC.DWORD:
                    return Pack.DWORD(Convert.ToDecimal(value) < 0 ? Convert.ToInt32(value) : unchecked((int)Convert.ToUInt32(value)));

                case DataTypeIEC.INT:
                    return Pack.INT(Convert.ToInt16(value));

                case DataTypeIEC.LINT:
                    return Pack.LINT(Convert.ToInt64(value));

                case DataTypeIEC.LREAL:
                    return Pack.LREAL(Convert.ToDouble(value));

                case DataTypeIEC.LWORD:
                    return Pack.LWORD(Convert.ToDecimal(value) < 0 ? Convert.ToInt64(value) : unchecked((long)Convert.ToUInt64(value)));

                case DataTypeIEC.REAL:
                    return Pack.REAL(Convert.ToSingle(value));

                case DataTypeIEC.SINT:
                    return Pack.SINT(Convert.ToSByte(value));

                case DataTypeIEC.STRING:
                    return Pack.STRING(Convert.ToString(value));

                case DataTypeIEC.TIME:
                    return Pack.TIME(Convert.ToDouble(value));

                case DataTypeIEC.TOD:
                    return Pack.TOD(Convert.ToDateTime(value));

                case DataTypeIEC.UDINT:
                    return Pack.UDINT(Convert.ToUInt32(value));

                case DataTypeIEC.UINT:
                    return Pack.UINT(Convert.ToUInt16(value));

                case DataTypeIEC.ULINT:
                    return Pack.ULINT(Convert.ToUInt64(value));

                case DataTypeIEC.USINT:
                    return Pack.USINT(Convert.ToByte(value));

                case DataTypeIEC.VOID:
                    return new byte[] { };

                case DataTypeIEC.WEIGHT:
                    return Pack.WEIGHT((Weight)value);

                case DataTypeIEC.WORD:
                    return Pack.WORD(Convert.ToDecimal(value) < 0 ? Convert.ToInt16(value) : unchecked((short)Convert.ToUInt16(value)));

                case DataTypeIEC.WSTRING:
                    return Pack.WSTRING(Convert.ToString(value));

                default:
                    return new byte[] { };
            }
        }

        /// <summary>
        /// Returns byte[1] representation a boolean.
        /// </summary>
        /// <param name="val">Boolean that will be converted</param>
        public static byte[] BOOL(bool val)
        {
            byte[] bRet = new byte[1];

            if (val)
                bRet[0] = 1;
            else
                bRet[0] = 0;

            return bRet;
        }

        /// <summary>
        /// Returns byte[1] representation of an byte 
        /// </summary>
        /// <param name="val">byte that will be converted</param>
        public static byte[] BYTE(byte val)
        {
            return new byte[] { val };
        }

        /// <summary>
        /// Returns byte[2] big endian representation of an short
        /// </summary>
        /// <param name="val">short that will be converted</param>
        public static byte[] WORD(short val)
        {
            byte[] bytes = BitConverter.GetBytes(val);

            Array.Reverse(bytes);

            return bytes;
        }

        /// <summary>
        /// Returns byte[4] big endian representation of an int
        /// </summary>
        /// <param name="val">int that will be converted</param>
        public static byte[] DWORD(int val)
        {
            byte[] bytes = BitConverter.GetBytes(val);

            Array.Reverse(bytes);

            return bytes;
        }

        /// <summary>
        /// Returns byte[8] big endian representation of an long
        /// </summary>
        /// <param name="val">long that will be converted</param>
        public static byte[] LWORD(long val)
        {
            byte[] bytes = BitConverter.GetBytes(val);

            Array.Reverse(bytes);

            return bytes;
        }

        /// <summary>
        /// Returns byte[1] representation of an byte
        /// </summary>
        /// <param name="val">byte that will be converted</param>
        public static byte[] USINT(byte val)
        {
            return new byte[] { val };
        }

        /// <summary>
        /// Returns byte[2] big endian representation of an ushort
        /// </summary>
        /// <param name="val">ushort that will be converted</param>
        public static byte[] UINT(ushort val)
        {
            byte[] bytes = BitConverter.GetBytes(val);

            Array.Reverse(bytes);

            return bytes;
        }

        /// <summary>
        /// Returns byte[4] big endian representation of an uint
        /// </summary>
        /// <param name="val">uint that will be converted</param>
        public static byte[] UDINT(uint val)
        {
            byte[] bytes = BitConverter.GetBytes(val);

            Array.Reverse(bytes);

            return bytes;
        }

        /// <summary>
        /// Returns byte[8] big endian representation of an ulong
        /// </summary>
        /// <param name="val">ulong that will be converted</param>
        public static byte[] ULINT(ulong val)
        {
            byte[] bytes = BitConverter.GetBytes(val);

            Array.Reverse(bytes);

            return bytes;
        }

        /// <summary>
        /// Returns byte[1] representation of an sbyte
        /// </summary>
        /// <param name="val">sbyte that will be converted</param>
        public static byte[] SINT(sbyte val)
        {
            return new byte[] { (byte)val };
        }

        /// <summary>
        /// Returns byte[2] big endian representation of an short
        /// </summary>
        /// <param name="val">short that will be converted</param>
        public static byte[] INT(short val)
        {
            byte[] bytes = BitConverter.GetBytes(val);

            Array.Reverse(bytes);

            return bytes;
        }

        /// <summary>
        /// Returns byte[4] big endian representation of an int
        /// </summary>
        /// <param name="val">int that will be converted</param>
        public static byte[] DINT(int val)
        {
            byte[] bytes = BitConverter.GetBytes(val);

            Array.Reverse(bytes);

            return bytes;
        }

        /// <summary>
        /// Returns byte[8] big endian representation of an long
        /// </summary>
        /// <param name="val">long that will be converted</param>
        public static byte[] LINT(long val)
        {
            byte[] bytes = BitConverter.GetBytes(val);

            Array.Reverse(bytes);

            return bytes;
        }

        /// <summary>
        /// Returns byte[4] big endian representation of an float
        /// </summary>
        /// <param name="val">float that will be converted</param>
        public static byte[] REAL(float val)
        {
            byte[] bytes = BitConverter.GetBytes(val);

            Array.Reverse(bytes);

            return bytes;
        }

        /// <summary>
        /// Returns byte[8] big endian representation of an double
        /// </summary>
        /// <param name="val">double that will be converted</param>
        public static byte[] LREAL(double val)
        {
            byte[] bytes = BitConverter.GetBytes(val);

            Array.Reverse(bytes);

            return bytes;
        }

        /// <summary>
        /// Returns byte[8] big endian representation of an double
        /// </summary>
        /// <param name="val">double that will be converted</param>
        public static byte[] TIME(double val)
        {
            ulong tVal = Convert.ToUInt64(val * 1000.0);

            byte[] bytes = BitConverter.GetBytes(tVal);

            Array.Reverse(bytes);

            return bytes;
        }

        /// <summary>
        /// Returns byte[4] BCD representation of DateTime
        /// </summary>
        /// <param name="val">DateTime that will be converted</param>
        public static byte[] DATE(DateTime val)
        {
            byte[] bytes = new byte[4];

            byte[] a = ConvertIntToBcd(val.Year);
            byte[] b = ConvertIntToBcd(val.Month);
            byte[] c = ConvertIntToBcd(val.Day);

            bytes[0] = a[1];
            bytes[1] = a[0];
            bytes[2] = b[0];
            bytes[3] = c[0];

            return bytes;
        }

        /// <summary>
        /// Returns byte[4] BCD representation of DateTime
        /// </summary>
        /// <param name="val">DateTime that will be converted</param>
        public static byte[] TOD(DateTime val)
        {
            byte[] bytes = new byte[4];

            byte[] a = ConvertIntToBcd(val.Hour);
            byte[] b = ConvertIntToBcd(val.Minute);
            byte[] c = ConvertIntToBcd(val.Second);
            byte[] d = ConvertIntToBcd(val.Millisecond / 10);

            bytes[0] = a[0];
            bytes[1] = b[0];
            bytes[2] = c[0];
            bytes[3] = d[0];

            return bytes;
        }

        /// <summary>
        /// Returns byte[8] BCD representation of DateTime
        /// </summary>
        /// <param name="val">DateTime that will be converted</param>
        public static byte[] DT(DateTime val)
        {
            byte[] bytes = new byte[8];

            byte[] a = ConvertIntToBcd(val.Year);
            byte[] b = ConvertIntToBcd(val.Month);
            byte[] c = ConvertIntToBcd(val.Day);
            byte[] d = ConvertIntToBcd(val.Hour);
            byte[] e = ConvertIntToBcd(val.Minute);
            byte[] f = ConvertIntToBcd(val.Second);
            byte[] g = ConvertIntToBcd(val.Millisecond / 10);

            bytes[0] = a[1];
            bytes[1] = a[0];
            bytes[2] = b[0];
            bytes[3] = c[0];
            bytes[4] = d[0];
            bytes[5] = e[0];
            bytes[6] = f[0];
            bytes[7] = g[0];

            return bytes;
        }

        /// <summary>
        /// Returns byte[size] data representation of string. First byte is size of string.
        /// </summary>
        /// <param name="val">string that will be converted</param>
        public static byte[] STRING(string val)
        {
            byte[] bytes = new byte[val.Length + 1];
            bytes[0] = (byte)val.Length;

            byte[] n = Encoding.GetEncoding("iso-8859-1").GetBytes(val);

            Buffer.BlockCopy(n, 0, bytes, 1, n.Length);

            return (bytes);
        }

        /// <summary>
        /// Returns byte[size] data representation of string. First byte is size of string.
        /// </summary>
        /// <param name="val">string that will be converted</param>
        public static byte[] USTRING(string val)
        {
            byte[] bytes = new byte[val.Length + 1];
            bytes[0] = (byte)val.Length;

            byte[] n = Encoding.GetEncoding("iso-8859-1").GetBytes(val);

            Buffer.BlockCopy(n, 0, bytes, 1, n.Length);

            return (bytes);
        }

        /// <summary>
        /// Returns byte[size] data representation of string. First two bytes is size of string.
        /// </summary>
        /// <param name="val">string that will be converted</param>
        public static byte[] WSTRING(string val)
        {
            byte[] bytes = new byte[(2 * val.Length) + 2];

            byte[] n = BitConverter.GetBytes((ushort)val.Length);
            Array.Reverse(n);
            Buffer.BlockCopy(n, 0, bytes, 0, 2);

            byte[] n2 = Encoding.BigEndianUnicode.GetBytes(val);
            Buffer.BlockCopy(n2, 0, bytes, 2, n2.Length);

            return (bytes);
        }

        /// <summary>
        /// Returns byte[size] data representation of struct.
        /// </summary>
        /// <param name="val">Struct that will be converted</param>
        public static byte[] STRUCT(byte[] val)
        {
            byte[] bytes = new byte[val.Length];

            Buffer.BlockCopy(val, 0, bytes, 0, val.Length);

            return (bytes);
        }


        public static byte[] WEIGHT(Weight val)
        {
            byte[] bytes = new byte[12];

            int exp = -val.Exponent;
            if (val.Exponent > 127)
            {
                exp = 256 - val.Exponent;
            }

            double d = val.Value;
            if (val.Value < 0)
            {
                val.Bits = (byte)(val.Bits | 0x01);
            }
            else
            {
                val.Bits = (byte)(val.Bits & 0xfe);
            }
            int bitval = Convert.ToInt32(Math.Abs(d) * Math.Pow(10, exp));

            byte[] value = BitConverter.GetBytes(bitval);
            Array.Reverse(value);
            Buffer.BlockCopy(value, 0, bytes, 0, 4);

            bytes[4] = (byte)val.Exponent;
            bytes[5] = (byte)val.Unit;

            bytes[6] = val.Type;
            bytes[7] = val.Bits;
            bytes[8] = val.Range;
            bytes[9] = val.ErrorPrecision;
            bytes[10] = val.Dummy;
            bytes[11] = val.WpId;

            return bytes;
        }

        private static byte[] ConvertIntToBcd(int value)
        {
            if (value < 0 || value > 99999999)
                throw new ArgumentOutOfRangeException("value");

            byte[] arr = new byte[4];

            for (int i = 0; i < 4; i++)
            {
                arr[i] = (byte)(value % 10);

                value /= 10;

                arr[i] |= (byte)((value % 10) << 4);

                value /= 10;
            }

            return arr;
        }
    }
}
