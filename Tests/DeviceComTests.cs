/*
 * Runs the DeviceCom module's commands through host.Commands("DeviceCom"), mostly against an
 * indicator process that each test starts with HostFixture.StartIndicator and stops in a finally
 * block. GetTables fills a Device's table list. Upload builds the DataTable that the module fills.
 * Download sends such a table back. Tests chain these calls so that a later upload shows what an
 * earlier download or delete stored on the device. The last two tests start no indicator and
 * instead bind a UdpClient to port 11002 of the device address, answering requests through Answer
 * to produce timeouts, failures and stale replies. The shared "Host" collection keeps these tests
 * from running in parallel with each other.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Plugin.Common;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The DeviceCom module's commands, called as the Project Explorer calls them, against the
    /// stand-in indicator (bin/stubs/Indicator.exe with its Indicator.tables.txt) started by each test.
    /// </summary>
    [Collection("Host")]
    public class DeviceComTests
    {
        /// <summary>
        /// The address of the indicator in the tests that start one; the failure tests use another
        /// address where no indicator is started.
        /// </summary>
        private const string Address = "127.0.0.4";
        private readonly HostFixture host;

        public DeviceComTests(HostFixture host)
        {
            this.host = host;
        }

        /// <summary>
        /// Asserts success, so tests that expect GetTables to fail call Execute directly instead;
        /// on success the same Device object comes back with its Tables filled in.
        /// </summary>
        private Device GetTables(string address = Address)
        {
            var device = new Device { IpAddress = address };
            Assert.True(host.Commands("DeviceCom").Execute<Device, bool>("DeviceCom.GetTables", device));
            return device;
        }

        /// <summary>
        /// Uploads into a DataTable with the columns the program's database gives a device table.
        /// </summary>
        private DataTable Upload(Device device, DeviceTable table)
        {
            // Columns are typed object, so each value keeps the type the module stores in it,
            // which the tests compare exactly (short, ushort).
            var dataTable = new DataTable(table.Name);
            foreach (DeviceField field in table.fields)
            {
                dataTable.Columns.Add(field.Ident, typeof(object));
                // A WEIGHT field gets four columns, Ident plus _kg, _unit and _raw; for Articles
                // (Number, Name, Price, Tare) that makes seven: Number, Name, Price, Tare,
                // Tare_kg, Tare_unit, Tare_raw.
                if (field.DataTypeIEC == DataTypeIEC.WEIGHT)
                {
                    foreach (string suffix in new[] { "_kg", "_unit", "_raw" })
                        dataTable.Columns.Add(field.Ident + suffix, typeof(object));
                }
            }
            Assert.True(host.Commands("DeviceCom").Execute<Device, DataTable, DeviceTable, bool>("DeviceCom.UploadTableData", device, dataTable, table));
            return dataTable;
        }

        /// <summary>
        /// Returns the command's result unasserted so that callers decide what to expect.
        /// </summary>
        private bool Download(Device device, DataTable dataTable, DeviceTable table)
        {
            return host.Commands("DeviceCom").Execute<Device, DataTable, DeviceTable, bool>("DeviceCom.DownloadTableData", device, dataTable, table);
        }

        [Fact]
        public void GetTablesReadsTablesFieldsAndFlags()
        {
            // Stopped in finally so that a failed assertion does not leave the process holding the
            // address for the next test.
            Process indicator = HostFixture.StartIndicator(Address);
            try
            {
                Device device = GetTables();
                Assert.Equal(new[] { "Articles", "Customers", "Counters" }, device.Tables.Select(t => t.Name));
                DeviceTable articles = device.Tables[0];
                Assert.Equal(new[] { "Number", "Name", "Price", "Tare" }, articles.fields.Select(f => f.Ident));
                Assert.Equal("UDINT STRING LREAL WEIGHT", string.Join(" ", articles.fields.Select(f => f.DataTypeIEC)));
                // Sizes are in bits; the STRING field's 160 bits are 20 bytes.
                Assert.Equal(new ushort[] { 32, 160, 64, 96 }, articles.fields.Select(f => f.Bits));
                Assert.Equal(new[] { true, false, false, false }, articles.fields.Select(f => f.Index));
                Assert.Equal(DataTypeIEC.DATE, device.Tables[1].fields[2].DataTypeIEC);
                Assert.False(articles.Hidden || articles.ReadOnly || articles.System);
                DeviceTable counters = device.Tables[2];
                Assert.True(counters.Hidden && counters.ReadOnly && counters.System);
                // The handle is read from the device, not taken from the table's position in the
                // list.
                Assert.Equal(7, counters.Handle);
            }
            finally
            {
                HostFixture.StopIndicator(indicator);
            }
        }

        [Fact]
        public void UploadReadsRecordsWithAndWithoutCondition()
        {
            Process indicator = HostFixture.StartIndicator(Address);
            try
            {
                Device device = GetTables();
                DataTable customers = Upload(device, device.Tables[1]);
                Assert.Equal(2, customers.Rows.Count);
                // ItemArray is compared value by value with the exact types, so the index field
                // must come back as short and the DATE field as DateTime.
                Assert.Equal(new object[] { (short)10, "Miller", new DateTime(2019, 4, 1), true }, customers.Rows[0].ItemArray);

                DeviceTable articles = device.Tables[0];
                // The condition sits on the field object itself, so every later Upload of this
                // table in this test applies it too; Number > 1 leaves two of the three records.
                articles.fields[0].UploadConditionType = ConditionType.GT;
                articles.fields[0].UploadConditionValue = 1;
                DataTable found = Upload(device, articles);
                Assert.Equal(new[] { "Pears", "Plums" }, found.Rows.Cast<DataRow>().Select(r => (string)r["Name"]));
                // The kg column holds the weight converted to kg, while _unit keeps the unit of
                // the record, here g.
                Assert.Equal(0.12, (double)found.Rows[1]["Tare_kg"], 6);
                Assert.Equal("g", found.Rows[1]["Tare_unit"]);
            }
            finally
            {
                HostFixture.StopIndicator(indicator);
            }
        }

        [Fact]
        public void DownloadStoresRowsThatTheNextUploadReturns()
        {
            Process indicator = HostFixture.StartIndicator(Address);
            try
            {
                Device device = GetTables();
                DeviceTable articles = device.Tables[0];
                DataTable rows = Upload(device, articles);
                rows.Rows[0]["Name"] = "Green apples";
                // The weight is given only through its _raw column as a serialized Weight; the
                // negative value checks that the sign comes back.
                rows.Rows[1]["Tare_raw"] = Serialize.XmlSerializeToString<Weight>(new Weight { Value = -0.3, Unit = WeightUnit.KG });
                string longName = new string('x', 250); // a record longer than one block
                // Seven values in column order; Tare, Tare_kg and Tare_unit stay null, so the
                // weight of the new record comes only from Tare_raw, and 4u matches the UDINT
                // Number.
                rows.Rows.Add(4u, longName, 9.5, null, null, null, Serialize.XmlSerializeToString<Weight>(new Weight { Value = 1.5, Unit = WeightUnit.KG }));
                // The 250-character name is longer than one block, so this download must split the
                // record.
                Assert.True(Download(device, rows, articles));

                // The rows already on the device are downloaded again together with one added row.
                DataTable customers = Upload(device, device.Tables[1]);
                customers.Rows.Add((short)12, "Jones", new DateTime(2024, 2, 29), true);
                Assert.True(Download(device, customers, device.Tables[1]));

                DataTable back = Upload(device, articles);
                // The records read back in their original order, followed by the added one.
                Assert.Equal(new[] { "Green apples", "Pears", "Plums", longName }, back.Rows.Cast<DataRow>().Select(r => (string)r["Name"]));
                Assert.Equal(1.5, back.Rows[3]["Tare"]);
                Assert.Equal(-0.3, back.Rows[1]["Tare"]);
                // Reads the table again so that the DATE value of the added record is checked as
                // the device returns it.
                Assert.Equal(new DateTime(2024, 2, 29), Upload(device, device.Tables[1]).Rows[2]["Since"]);
            }
            finally
            {
                HostFixture.StopIndicator(indicator);
            }
        }

        [Fact]
        public void WordAndDwordValuesAboveTheSignedRangeAreDownloaded()
        {
            // A data file of its own, passed with --data, gives the indicator just this table; it
            // is deleted in finally after the indicator stops.
            string data = Path.GetTempFileName();
            File.WriteAllLines(data, new[] { "table Flags 1 0x0 1", "field Id UINT 16", "field Mask WORD 16", "field Bits DWORD 32" });
            Process indicator = HostFixture.StartIndicator(Address, "--data " + data);
            try
            {
                Device device = GetTables();
                DeviceTable flags = device.Tables[0];
                DataTable rows = Upload(device, flags);
                // 40000 is above Int16's 32767 and 3000000000 is above Int32's 2147483647, so they
                // fit only the unsigned 16-bit and 32-bit fields.
                rows.Rows.Add(1, 40000, 3000000000);
                Assert.True(Download(device, rows, flags));

                // Equality conditions on both large values must match exactly, so Assert.Single
                // shows that both were stored and compared as unsigned.
                flags.fields[1].UploadConditionType = ConditionType.EQ;
                flags.fields[1].UploadConditionValue = 40000;
                flags.fields[2].UploadConditionType = ConditionType.EQ;
                flags.fields[2].UploadConditionValue = 3000000000;
                DataRow found = Assert.Single(Upload(device, flags).Rows.Cast<DataRow>());
                Assert.Equal((ushort)1, found["Id"]);
                Assert.Equal((ushort)40000, found["Mask"]);
            }
            finally
            {
                HostFixture.StopIndicator(indicator);
                File.Delete(data);
            }
        }

        [Fact]
        public void DeleteRemovesTheRecordsMatchingAnIndexCondition()
        {
            Process indicator = HostFixture.StartIndicator(Address);
            try
            {
                Device device = GetTables();
                DeviceTable articles = device.Tables[0];
                // Deletes the record whose index field equals 2; the upload below returns the two
                // records on either side of it.
                articles.fields[0].DeleteConditionType = ConditionType.EQ;
                articles.fields[0].DeleteConditionValue = 2;
                Assert.True(host.Commands("DeviceCom").Execute<Device, DeviceTable, bool>("DeviceCom.DeleteTableData", device, articles));
                // Cleared so the field does not carry the delete condition into later commands on
                // this table.
                articles.fields[0].DeleteConditionType = ConditionType.NONE;

                Assert.Equal(new[] { "Apples", "Plums" }, Upload(device, articles).Rows.Cast<DataRow>().Select(r => (string)r["Name"]));
            }
            finally
            {
                HostFixture.StopIndicator(indicator);
            }
        }

        [Fact]
        public void ADeviceThatDoesNotAnswerEndsInAFailedStatus()
        {
            var device = new Device { IpAddress = "127.0.0.5" };
            // Built by hand because GetTables cannot fill the table list for this device.
            var table = new DeviceTable { Name = "Articles", Handle = 1, Device = device };
            Assert.False(host.Commands("DeviceCom").Execute<Device, bool>("DeviceCom.GetTables", device));
            Assert.Equal(CommunicationStatus.TxError, device.Status);
            // Reset between commands so that the next assertion shows UploadTableData itself set
            // the error again.
            device.Status = CommunicationStatus.Ok;
            Assert.False(host.Commands("DeviceCom").Execute<Device, DataTable, DeviceTable, bool>("DeviceCom.UploadTableData", device, new DataTable(), table));
            Assert.Equal(CommunicationStatus.TxError, device.Status);

            // one that acknowledges the request and then stays silent
            using (var silent = new UdpClient(new IPEndPoint(IPAddress.Parse("127.0.0.5"), 11002)))
            {
                // Answers only the first request with its acknowledgement (the first 14 request
                // bytes, with byte 6's high bit set and bytes 12–13 zeroed) and never sends the
                // reply, so the status ends in Timeout rather than TxError.
                Task.Run(() =>
                {
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    byte[] ack = silent.Receive(ref from).Take(14).ToArray();
                    ack[6] |= 0x80;
                    ack[12] = ack[13] = 0;
                    silent.Send(ack, 14, from);
                });
                // The using block disposes the socket, so the next block can bind the same
                // endpoint.
                Assert.False(host.Commands("DeviceCom").Execute<Device, bool>("DeviceCom.GetTables", device));
                Assert.Equal(CommunicationStatus.Timeout, device.Status);
            }

            // one that lists a table and then fails to give its structure
            using (var failing = new UdpClient(new IPEndPoint(IPAddress.Parse("127.0.0.5"), 11002)))
            {
                // The first two requests get proper replies; the third gets the short four-byte
                // reply, and the failure to read the table's structure leaves the status Incost
                // instead of one of the transport errors above.
                Answer(failing, false, SensResetOk, TableNames("Articles"), new byte[] { 0x65, 0x09, 0x02, 0x00 });
                Assert.False(host.Commands("DeviceCom").Execute<Device, bool>("DeviceCom.GetTables", device));
                Assert.Equal(CommunicationStatus.Incost, device.Status);
            }
        }

        [Fact]
        public void AReplyToAnEarlierRequestIsNotTakenForTheAnswer()
        {
            var device = new Device { IpAddress = "127.0.0.5" };
            using (var late = new UdpClient(new IPEndPoint(IPAddress.Parse("127.0.0.5"), 11002)))
            {
                // The first acknowledgement is preceded by one for an earlier request, which
                // GetTables must skip; with no table names, two replies are enough because no
                // structure requests follow.
                Answer(late, true, SensResetOk, TableNames());
                Assert.True(host.Commands("DeviceCom").Execute<Device, bool>("DeviceCom.GetTables", device));
                Assert.Equal(CommunicationStatus.Ok, device.Status);
            }
        }

        /// <summary>
        /// The first reply that both socket-driven tests give.
        /// </summary>
        private static readonly byte[] SensResetOk = { 0x65, 0x06, 0x06, 0x00 };

        /// <summary>
        /// The reply to GET_TABLE_NAMES (one block) listing the tables, with handles 1, 2, ...
        /// </summary>
        private static byte[] TableNames(params string[] names)
        {
            // After the fixed header comes a count byte, then for each table its handle, name
            // length and ASCII name; TableNames("Articles") gives 15 bytes ending in 1, 1, 8 and
            // the eight letters. The count and lengths are cast to byte.
            var reply = new List<byte> { 0x81, 0x80, 0x00, 0x01, (byte)names.Length };
            for (int i = 0; i < names.Length; i++)
            {
                reply.Add((byte)(i + 1));
                reply.Add((byte)names[i].Length);
                reply.AddRange(Encoding.ASCII.GetBytes(names[i]));
            }
            return reply.ToArray();
        }

        /// <summary>
        /// Answers one request after another as the indicator does: its acknowledgement, then a reply with
        /// the next data, both with the request's transaction id; if late, the first acknowledgement is
        /// preceded by one with the transaction id before (a reply to an earlier request).
        /// </summary>
        private static void Answer(UdpClient device, bool late, params byte[][] replies)
        {
            // Runs in the background while the test thread executes the command; Receive blocks
            // until each request arrives.
            Task.Run(() =>
            {
                var from = new IPEndPoint(IPAddress.Any, 0);
                foreach (byte[] reply in replies)
                {
                    // The first 14 request bytes are echoed as the header of both acknowledgement
                    // and reply.
                    byte[] ack = device.Receive(ref from).Take(14).ToArray();
                    ack[6] |= 0x80;
                    ack[12] = ack[13] = 0;
                    if (late)
                    {
                        byte[] earlier = (byte[])ack.Clone();
                        // Byte arithmetic, so a value of 0 becomes 255; late is then cleared so
                        // only the first request gets the extra acknowledgement.
                        earlier[5]--;
                        device.Send(earlier, 14, from);
                        late = false;
                    }
                    device.Send(ack, 14, from);
                    // The reply is the header followed by the data, with byte 13 set to the data
                    // length; SensResetOk gives an 18-byte datagram with 4 in byte 13.
                    byte[] answer = ack.Concat(reply).ToArray();
                    answer[13] = (byte)reply.Length;
                    device.Send(answer, answer.Length, from);
                }
            });
        }
    }
}
