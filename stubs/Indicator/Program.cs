/*
 * A stand-in for a weighing indicator (a device, not part of this program): it answers
 * Plugin.DeviceCom's database protocol on UDP port 11002 of the loopback address its arguments
 * give, framed as ClientCom.cs and DbClient.cs write and read it, for the tables of a data file
 * (default: Indicator.tables.txt beside it). Records are encoded with the project's own
 * Pack/Unpack and CRC32; what PUT_DATA and DELETE_DATA change stays in memory until it stops.
 * Discovery.cs answers the UPnP search for it.
 *
 *   mono bin/stubs/Indicator.exe --address 127.0.0.x [--data file] [--name value ...]
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using QuadeNor.Modules.DeviceCom;

namespace Indicator
{
    public static class Program
    {
        private const int Port = 11002;
        private const int MaxBlockSize = 237;

        // SENS telegrams: 65 group code 00
        private static readonly byte[] SensOk = { 0x65, 0x09, 0x05, 0x00 };
        private static readonly byte[] SensResetOk = { 0x65, 0x06, 0x06, 0x00 };
        private static readonly byte[] SensIncost = { 0x65, 0x09, 0x02, 0x00 };
        private static readonly byte[] SensIllegalCommand = { 0x65, 0x09, 0x03, 0x00 };

        private static List<Table> tables;
        private static List<byte[]> found = new List<byte[]>();
        private static int next;
        private static Table foundTable;
        private static uint transId;

        public static void Main(string[] args)
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

            // --name value pairs, keyed by the name without its dashes
            var options = new Dictionary<string, string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
                options[args[i].TrimStart('-')] = args[i + 1];

            string data;
            if (!options.TryGetValue("data", out data))
                data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Indicator.tables.txt");
            tables = Table.Load(data);

            IPAddress address = IPAddress.Parse(options["address"]);
            var udp = new UdpClient(new IPEndPoint(address, Port));
            Discovery.Start(address, options);
            Console.WriteLine("indicator listening on {0}:{1}", address, Port);

            byte[] request = new byte[0];
            while (true)
            {
                IPEndPoint remote = null;
                byte[] telegram = udp.Receive(ref remote);
                if (telegram.Length < 18 || (telegram[6] & 0x80) != 0)
                    continue;

                // Acknowledge each telegram: its header back, the type with 0x8000, no data
                byte[] ack = new byte[14];
                Buffer.BlockCopy(telegram, 0, ack, 0, 12);
                ack[6] |= 0x80;
                udp.Send(ack, ack.Length, remote);

                // Its block: 0x81, block index (0x80 on the last), command number, data
                int length = telegram[12] << 8 | telegram[13];
                int start = request.Length;
                Array.Resize(ref request, start + length - 4);
                Buffer.BlockCopy(telegram, 18, request, start, length - 4);
                if ((telegram[15] & 0x80) == 0)
                    continue;

                int command = telegram[16] << 8 | telegram[17];
                transId = (uint)(telegram[2] << 24 | telegram[3] << 16 | telegram[4] << 8 | telegram[5]);
                Reply(udp, remote, command, Execute(command, request));
                request = new byte[0];
            }
        }

        private static byte[] Execute(int command, byte[] request)
        {
            Table table;
            switch (command)
            {
                case 6: // RESET
                    return SensResetOk;

                case 1: // GET_TABLE_NAMES: number of tables, then each one's handle, name length and name
                    var names = new List<byte> { (byte)tables.Count };
                    foreach (Table t in tables)
                    {
                        names.Add(t.Handle);
                        names.Add((byte)t.Name.Length);
                        names.AddRange(Encoding.Default.GetBytes(t.Name));
                    }
                    return names.ToArray();

                case 2: // GET_TABLE_STRUCT: fields, index fields, access flags, then each field's name length, name, handle, type, bits
                    table = tables.Find(t => t.Handle == request[0]);
                    if (table == null)
                        return SensIncost;
                    var fields = new List<byte> { (byte)table.Types.Count, (byte)table.IndexCount };
                    fields.AddRange(BigEndian(table.Access, 4));
                    for (int f = 0; f < table.Types.Count; f++)
                    {
                        fields.Add((byte)table.Idents[f].Length);
                        fields.AddRange(Encoding.Default.GetBytes(table.Idents[f]));
                        fields.Add((byte)(f + 1));
                        fields.AddRange(BigEndian((int)table.Types[f], 2));
                        fields.AddRange(BigEndian(table.Bits[f], 2));
                    }
                    return fields.ToArray();

                case 3: // GET_DATA: the first record meeting the conditions; GET_NEXT_DATA the next ones
                    foundTable = tables.Find(t => t.Handle == request[0]);
                    if (foundTable == null)
                        return SensIncost;
                    found = foundTable.Records.FindAll(r => foundTable.Matches(r, request));
                    next = 0;
                    goto case 4;

                case 4: // GET_NEXT_DATA: 0x90, handle, 0, data length, data, CRC32, 0x91; at the end SENS ok
                    if (next >= found.Count)
                        return SensOk;
                    byte[] record = found[next++];
                    var reply = new List<byte> { 0x90, foundTable.Handle, 0 };
                    reply.AddRange(BigEndian(record.Length, 2));
                    reply.AddRange(record);
                    reply.AddRange(BigEndian((int)CRC32.ComputeCRC(record), 4));
                    reply.Add(0x91);
                    return reply.ToArray();

                case 7: // DELETE_DATA: the records meeting the conditions
                    table = tables.Find(t => t.Handle == request[0]);
                    if (table == null)
                        return SensIncost;
                    table.Records.RemoveAll(r => table.Matches(r, request));
                    return SensOk;

                case 8: // PUT_DATA: 0x90, handle, 0, data length, data, CRC32, 0x91
                    table = tables.Find(t => t.Handle == request[1]);
                    int length = request[3] << 8 | request[4];
                    if (table == null || request[0] != 0x90 || request.Length != length + 10 || request[length + 9] != 0x91)
                        return SensIncost;
                    byte[] data = new byte[length];
                    Buffer.BlockCopy(request, 5, data, 0, length);
                    if ((uint)(request[length + 5] << 24 | request[length + 6] << 16 | request[length + 7] << 8 | request[length + 8]) != CRC32.ComputeCRC(data))
                        return SensIncost;
                    try
                    {
                        table.Store(data);
                    }
                    catch (ArgumentException) // a record that does not fill the table's fields
                    {
                        return SensIncost;
                    }
                    return SensOk;

                default:
                    return SensIllegalCommand;
            }
        }

        /// <summary>
        /// Sends a SENS as it is, other replies in blocks: 0x81, block index (0, 1 ... 63, 1 ...,
        /// with 0x80 on the last), command number, data.
        /// </summary>
        private static void Reply(UdpClient udp, IPEndPoint remote, int command, byte[] reply)
        {
            if (reply.Length == 4 && reply[0] == 0x65)
            {
                Send(udp, remote, reply);
                return;
            }

            int block = 0;
            for (int i = 0; ; i += MaxBlockSize)
            {
                int n = Math.Min(MaxBlockSize, reply.Length - i);
                bool last = i + n >= reply.Length;
                byte[] content = new byte[n + 4];
                content[0] = 0x81;
                content[1] = (byte)(last ? block | 0x80 : block);
                content[2] = (byte)(command >> 8);
                content[3] = (byte)command;
                Buffer.BlockCopy(reply, i, content, 4, n);
                Send(udp, remote, content);
                if (last)
                    return;
                block = block % 63 + 1;
            }
        }

        /// <summary>
        /// One data telegram, a reply to the request's last telegram: header length 12, its transaction id,
        /// type 0x8000, status 0, sequence number, data length, data.
        /// </summary>
        private static void Send(UdpClient udp, IPEndPoint remote, byte[] content)
        {
            var telegram = new List<byte>(BigEndian(12, 2));
            telegram.AddRange(BigEndian((int)transId, 4));
            telegram.AddRange(BigEndian(0x8000, 2));
            telegram.AddRange(BigEndian(0, 2));
            telegram.AddRange(BigEndian((int)transId, 2));
            telegram.AddRange(BigEndian(content.Length, 2));
            telegram.AddRange(content);
            udp.Send(telegram.ToArray(), telegram.Count, remote);
        }

        private static byte[] BigEndian(int value, int bytes)
        {
            byte[] result = new byte[bytes];
            for (int i = 0; i < bytes; i++)
                result[i] = (byte)(value >> (8 * (bytes - 1 - i)));
            return result;
        }
    }
}
