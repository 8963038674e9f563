/*
 * Reads and writes a device's table store over a ClientCom link. It reads the table list and each
 * table's field layout, writes DataTable rows into a device table, reads rows back under optional
 * field conditions, and deletes rows that match conditions on index fields. Each public method
 * locks the device, opens a new ClientCom into the shared clientCom field and sends a reset
 * command. It then issues further commands through DbCommand, which splits the request into
 * numbered telegrams and reassembles or interprets the reply. After the link opens, a failed step
 * sets device.Status and returns false, and UnpackRecord turns one received record into a new
 * DataRow.
 */
using Plugin.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Text;
using QuadeNor.Modules.DeviceCom;

namespace Plugin.DeviceCom
{
    /// <summary>
    /// Between calls it keeps only the command numbers, the block size and the current link, and
    /// every public method replaces the link before its first command.
    /// </summary>
    public class DbClient
    {
        /// <summary>
        /// Command numbers are written big-endian into bytes 2 and 3 of every request telegram.
        /// Each data reply telegram must echo the same number, or DbCommand rejects it.
        /// </summary>
        ushort DB_CMD_GET_TABLE_NAMES = 1;
        ushort DB_CMD_GET_TABLE_STRUCT = 2;
        ushort DB_CMD_GET_DATA = 3;
        ushort DB_CMD_GET_NEXT_DATA = 4;
        ushort DB_CMD_RESET = 6;
        ushort DB_CMD_DELETE_DATA = 7;
        ushort DB_CMD_PUT_DATA = 8;
        /// <summary>
        /// A full telegram is this payload slice plus the 4-byte header DbCommand prepends, so 241
        /// bytes at most.
        /// </summary>
        int MAX_BLOCK_SIZE = 237; //240 - 2 - n of teleg total - n of tel
        
        /// <summary>
        /// Only valid after a public method has opened it. Reset and DbCommand send and receive
        /// through it and do not open it themselves.
        /// </summary>
        ClientCom clientCom;


        /// <summary>
        /// Refreshes device.Tables from the device. A table whose Name matches is reused, an
        /// unknown name gets a new entry, and a table the device no longer lists stays in the list
        /// with Obsolete set to true. The field layout of each listed table is fetched with its own
        /// command over the same open link, inside the parsing loop.
        /// </summary>
        public bool GetTablesStruct(Device device)
        {
            lock (device)
            {
                clientCom = new ClientCom();
                if (clientCom.OpenCom(device) == false)
                    return false;

                // On failure the reset status stays in device.Status and no table query is sent.
                if (Reset(device) == false)
                    return false;

                byte[] rxBuff = new byte[0];


                //Get Table List
                device.Status = DbCommand(DB_CMD_GET_TABLE_NAMES, out rxBuff);
                if (device.Status != CommunicationStatus.Ok)
                    return false;



                // Every table is marked before parsing, so after the loop only the tables in this
                // reply are cleared. An early return leaves the remaining tables marked.
                device.Tables.ForEach(p => p.Obsolete = true);

                // A reply without even the count byte is reported as inconsistent data.
                if (rxBuff.Length < 1)
                {
                    device.Status = CommunicationStatus.Incost;
                    return false;
                }

                // The layout is a count byte, then per table a handle byte, a length byte and that
                // many name bytes. For example, {2, 5, 3, 'A','B','C', 7, 2, 'X','Y'} gives table
                // ABC with handle 5 and table XY with handle 7.
                int tableCount = rxBuff[0];
                int index = 2;
                int handleIndex = 1;

                for (int i = 0; i < tableCount; i++)
                {
                    // This checks that both the length byte and the last name byte (index +
                    // length) lie inside the buffer. For XY in the example, 7 + 2 = 9 is below the
                    // length of 10, so it passes.
                    if (index >= rxBuff.Length || index + rxBuff[index] >= rxBuff.Length)
                    {
                        device.Status = CommunicationStatus.Incost;
                        return false;
                    }

                    string ident = Encoding.Default.GetString(rxBuff, index + 1, rxBuff[index]);
                    DeviceTable table = device.Tables.Find(p => p.Name == ident);

                    if (table == null)
                    {
                        table = new DeviceTable();
                        device.Tables.Add(table);
                    }

                    table.Name = ident;
                    // The handle sits one byte before the length byte, at handleIndex.
                    table.Handle = rxBuff[handleIndex];
                    table.Device = device;
                    if (GetTableStruct(table) == false)
                        return false;
                    table.Obsolete = false;

                    // Both cursors move by the name length plus the length and handle bytes, so
                    // handleIndex stays exactly one byte behind index. In the example they go from
                    // 1 and 2 to 6 and 7.
                    handleIndex += rxBuff[index] + 2;
                    index += rxBuff[index] + 2;
                }

                clientCom.CloseCom();
                return true;
            }
            
        }
        /// <summary>
        /// Fills one table's attributes and fields from a table-structure reply. It relies on the
        /// link opened by the calling public method and writes any failure into the status of
        /// table.Device. Existing fields are matched by Ident and updated, and fields not yet known
        /// are appended.
        /// </summary>
        private bool GetTableStruct(DeviceTable table)
        {
            //Get Table struct
            byte[] rxBuff = new byte[0];
            table.Device.Status = DbCommand(DB_CMD_GET_TABLE_STRUCT, out rxBuff, new byte[] { table.Handle });

            if (table.Device.Status != CommunicationStatus.Ok)
                return false;

            // The fixed header is the field count, the index-field count and a 4-byte access word,
            // so anything shorter than 6 bytes cannot be parsed.
            if (rxBuff.Length < 6)
            {
                table.Device.Status = CommunicationStatus.Incost;
                return false;
            }

            int fieldCount = rxBuff[0];
            int indexFieldCount = rxBuff[1];

            // The flags are cleared first so that a bit the device no longer sets also clears the
            // local flag.
            table.Hidden = false;
            table.System = false;
            table.ReadOnly = false;

            // Bytes 2 to 5 hold the attribute bits in network byte order. Each TableAttribute bit
            // set there switches on the matching flag.
            uint access = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(rxBuff, 2));

            if ((access & (uint)TableAttribute.Hidden) != 0x00)
                table.Hidden = true;

            if ((access & (uint)TableAttribute.System) != 0x00)
                table.System = true;

            if ((access & (uint)TableAttribute.ReadOnly) != 0x00)
                table.ReadOnly = true;


            // Field entries start after the 6-byte header. Each entry is a length byte, the name,
            // a handle byte, a 2-byte type and a 2-byte bit count, so an entry takes the name
            // length plus 6 bytes.
            int index = 6;

            int handleIndex = 0;

            for (int i = 1; i <= fieldCount; i++)
            {
                // The last byte of an entry is at index + length + 5, and it must lie inside the
                // buffer. For a two-character name at index 6 that is byte 13, so the reply must
                // be at least 14 bytes long.
                if (index >= rxBuff.Length || index + rxBuff[index] + 5 >= rxBuff.Length)
                {
                    table.Device.Status = CommunicationStatus.Incost;
                    return false;
                }

                // The handle follows the name directly. For a two-character name at index 6 it is
                // byte 9, the type is bytes 10 and 11, and the bit count is bytes 12 and 13.
                handleIndex = index + rxBuff[index] + 1;
                string ident = Encoding.Default.GetString(rxBuff, index + 1, rxBuff[index]);

                DeviceField field = table.fields.Find(p => p.Ident == ident);

                if (field == null)
                {
                    field = new DeviceField();
                    field.Ident = ident;
                    table.fields.Add(field);
                }

                field.Handle = rxBuff[handleIndex];

                // Both 16-bit values are big-endian on the wire and are converted before the cast.
                field.DataTypeIEC = (DataTypeIEC)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(rxBuff, handleIndex + 1));
                field.Bits = (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(rxBuff, handleIndex + 3));

                // The device lists its index fields first, so the first indexFieldCount entries
                // are flagged as index fields. DeleteTableData only accepts conditions on these
                // fields.
                if (i <= indexFieldCount)
                    field.Index = true;

                // This skips the length byte, the name and the 5 bytes of handle, type and bit
                // count, so the example entry moves index from 6 to 14.
                index += rxBuff[index] + 6;

            }
            return true;
        }


        /// <summary>
        /// Writes every row of dataTable to the device table with one PUT command per row. Values
        /// come from the columns named after each field's Ident, in the order of
        /// deviceTable.fields, and WEIGHT fields read the "_raw" column that UnpackRecord fills.
        /// </summary>
        public bool DownloadTableRecords(Device device, DataTable dataTable, DeviceTable deviceTable)
        {
            lock (device)
            {
                clientCom = new ClientCom();
                if (clientCom.OpenCom(device) == false)
                    return false;

                if (Reset(device) == false)
                    return false;


                // Rows are sent one by one. A failed PUT returns at once, and the rows before it
                // have already been sent.
                foreach (DataRow row in dataTable.Rows)
                {
                    //New PUT telegram {header, data, footer}
                    byte[] txBuff = new byte[5];
                    // The telegram is laid out as the byte 0x90, the table handle, a zero byte, a
                    // 2-byte big-endian data length, the packed data, a 4-byte big-endian CRC and
                    // the byte 0x91. With 10 data bytes the buffer is 20 bytes: header at 0 to 4,
                    // data at 5 to 14, CRC at 15 to 18 and the closing byte at 19.
                    txBuff[0] = 0x90;
                    txBuff[1] = deviceTable.Handle;
                    txBuff[2] = 0;

                    byte[] rxBuff = new byte[0];

                    //Pack records
                    byte[] data = new byte[0];

                    // The packed values are appended in field order with no separators. The device
                    // and UnpackRecord both rely on this same order.
                    foreach (DeviceField field in deviceTable.fields)
                    {
                        byte[] reg = null;
                        switch (field.DataTypeIEC)
                        {
                            // A weight travels as the XML-serialized Weight held in the
                            // "<Ident>_raw" column, which is the form UnpackRecord writes back.
                            case DataTypeIEC.WEIGHT:
                                Weight weight = Common.Serialize.XmlDeserializeFromString<Weight>(Convert.ToString(row[field.Ident + "_raw"]));
                                reg = QuadeNor.Modules.DeviceCom.Pack.PackIt(field.DataTypeIEC, weight);
                                break;
                            default:
                                reg = QuadeNor.Modules.DeviceCom.Pack.PackIt(field.DataTypeIEC, row[field.Ident]);
                                break;
                        }

                        int index = data.Length;
                        Array.Resize<byte>(ref data, data.Length + reg.Length);
                        Buffer.BlockCopy(reg, 0, data, index, reg.Length);
                    }

                    //Copy packed records in PUT telegram
                    Array.Resize<byte>(ref txBuff, data.Length + 5 + 5);
                    // The packed values start right after the 5-byte header, and the buffer was
                    // sized as data plus 10 bytes for the header, CRC and closing byte.
                    Buffer.BlockCopy(data, 0, txBuff, 5, data.Length);


                    //Updata Data Len
                    Buffer.BlockCopy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((Int16)data.Length)), 0, txBuff, 3, 2);


                    //Compute and update CRC32
                    uint CRC = CRC32.ComputeCRC(data);
                    // The CRC covers only the packed data, not the header. It is written just
                    // before the closing byte, at the position of the buffer length minus 5.
                    Buffer.BlockCopy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((Int32)CRC)), 0, txBuff, txBuff.Length - 5, 4);

                    txBuff[txBuff.Length - 1] = 0x91;


                    // DbCommand may split this buffer into several telegrams when it exceeds
                    // MAX_BLOCK_SIZE.
                    device.Status = DbCommand(DB_CMD_PUT_DATA, out rxBuff, txBuff);
                    if (device.Status != CommunicationStatus.Ok)
                        return false;
                }

                clientCom.CloseCom();
                return true;

            }
        }
        /// <summary>
        /// Reads records from a device table into new rows of dataTable. It sends GET_DATA once,
        /// then GET_NEXT_DATA with the same request until the device answers with the exact 4-byte
        /// reply checked below. Each data reply is checked for framing, table handle, length and
        /// CRC before it is unpacked.
        /// </summary>
        public bool UploadTableRecords(Device device, DataTable dataTable, DeviceTable deviceTable)
        {
            lock (device)
            {
                clientCom = new ClientCom();
                if (clientCom.OpenCom(device) == false)
                    return false;

                if (Reset(device) == false)
                    return false;
                
                byte[] rxBuff = new byte[0];
                

                //Add conditional fields
                byte[] txBuff = new byte[2];
                // The request is the table handle, the number of conditions, and then per
                // condition the field handle, the condition type byte and the packed condition
                // value. With no conditions it is just 2 bytes.
                txBuff[0] = deviceTable.Handle;

                // Only fields whose UploadConditionType is not NONE add a condition, and they go
                // out in field order.
                List<DeviceField> ConditionalFields = deviceTable.fields.FindAll(p => p.UploadConditionType != ConditionType.NONE);

                int NCF = ConditionalFields.Count;
                txBuff[1] = (byte)NCF;

                if (NCF > 0)
                {
                    int index = 2;
                    foreach (DeviceField field in ConditionalFields)
                    {
                        byte[] reg = QuadeNor.Modules.DeviceCom.Pack.PackIt(field.DataTypeIEC, field.UploadConditionValue);

                        // Each condition grows the buffer by the packed value plus its handle and
                        // type bytes. A 4-byte value adds 6 bytes.
                        Array.Resize<byte>(ref txBuff, txBuff.Length + reg.Length + 2);

                        txBuff[index++] = field.Handle;
                        txBuff[index++] = (byte)field.UploadConditionType;
                        Buffer.BlockCopy(reg, 0, txBuff, index, reg.Length);
                        index += reg.Length;

                    }

                }

                // This loop ends either on the matching reply below or by returning false on the
                // first bad reply. Rows unpacked before a failure stay in dataTable.
                while (true)
                {
                    // NCF is at least 0 after the count, so the first pass always sends GET_DATA.
                    // Setting it to -1 switches all later passes to GET_NEXT_DATA.
                    if(NCF != -1)
                    {
                        device.Status = DbCommand(DB_CMD_GET_DATA, out rxBuff, txBuff);
                        if (device.Status != CommunicationStatus.Ok)
                            return false;
                        else
                            NCF = -1;
                    }
                    else
                    {
                        device.Status = DbCommand(DB_CMD_GET_NEXT_DATA, out rxBuff, txBuff);
                        if (device.Status != CommunicationStatus.Ok)
                            return false;
                    }

                    
                    // DbCommand returns this whole SENS buffer as its result when it reports Ok,
                    // and an exact match ends the reading without unpacking anything.
                    if (rxBuff.SequenceEqual( new byte[] {0x65, 0x09, 0x05, 0x00}))
                        break;

                    // Five bytes are needed to read the start byte, the handle, the client byte
                    // and the 2-byte length.
                    if (rxBuff.Length < 5)
                    {
                        device.Status = CommunicationStatus.Incost;
                        return false;
                    }

                    // The reply uses the same frame as a PUT telegram in DownloadTableRecords,
                    // with 0x90 first and 0x91 after the CRC.
                    byte cString = rxBuff[0];
                    if (cString != 0x90)
                    {
                        device.Status = CommunicationStatus.FooterMissing;
                        return false;
                    }

                    byte dResource = rxBuff[1];
                    if (deviceTable.Handle != dResource)
                    {
                        device.Status = CommunicationStatus.ResourceIncorrect;
                        return false;
                    }

                    byte nClient = rxBuff[2];
                    UInt16 dataLen = (UInt16)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(rxBuff, 3));

                    // The closing byte sits at 9 + dataLen, so the reply must be longer than that.
                    // With dataLen 10 it needs at least 20 bytes, with the CRC at 15 to 18 and the
                    // closing byte at 19.
                    if (5 + 4 + dataLen >= rxBuff.Length)
                    {
                        device.Status = CommunicationStatus.Incost;
                        return false;
                    }

                    byte[] data = new byte[dataLen];

                    Buffer.BlockCopy(rxBuff, 5, data, 0, dataLen);


                    byte cEOS = rxBuff[5 + 4 + dataLen];
                    if (cEOS != 0x91)
                    {
                        device.Status = CommunicationStatus.CEOSMissing;
                        return false;
                    }


                    // The CRC follows the data directly and is compared after conversion from
                    // network byte order.
                    uint CRCReceived = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(rxBuff, (5 + dataLen)));
                    uint CRCComputed = CRC32.ComputeCRC(data);

                    if (CRCReceived != CRCComputed)
                    {
                        device.Status = CommunicationStatus.CRCIncorrect;
                        return false;
                    }

                    // One reply carries one record, unpacked against deviceTable.Fields in order.
                    UnpackRecord(dataTable, deviceTable.Fields, data);
                }

                clientCom.CloseCom();
                return true;
            }
        }
        /// <summary>
        /// Deletes records from the device table with a single DELETE command. The request has the
        /// same layout as the upload condition list, but only index fields with a
        /// DeleteConditionType other than NONE take part. With no such field it is sent with a
        /// condition count of 0.
        /// </summary>
        public bool DeleteTableData(Device device, DeviceTable deviceTable)
        {
            lock (device)
            {
                clientCom = new ClientCom();
                if (clientCom.OpenCom(device) == false)
                    return false;

                if (Reset(device) == false)
                    return false;
                                
                byte[] rxBuff = new byte[0];

                //Add conditional fields
                byte[] txBuff = new byte[2];
                txBuff[0] = deviceTable.Handle;

                // Fields marked by GetTableStruct as index fields are the only ones accepted here,
                // so conditions on other fields are dropped silently.
                List<DeviceField> ConditionalFields = deviceTable.fields.FindAll(p => p.DeleteConditionType != ConditionType.NONE && p.Index == true);

                int NCF = ConditionalFields.Count;
                txBuff[1] = (byte)NCF;

                int index = 2;
                foreach (DeviceField field in ConditionalFields)
                {
                    byte[] reg = QuadeNor.Modules.DeviceCom.Pack.PackIt(field.DataTypeIEC, field.DeleteConditionValue);

                    Array.Resize<byte>(ref txBuff, txBuff.Length + reg.Length + 2);

                    txBuff[index++] = field.Handle;
                    txBuff[index++] = (byte)field.DeleteConditionType;
                    Buffer.BlockCopy(reg, 0, txBuff, index, reg.Length);
                    index += reg.Length;

                }


                // The reply content is not inspected. Only the status decides success.
                device.Status = DbCommand(DB_CMD_DELETE_DATA, out rxBuff, txBuff);
                if (device.Status != CommunicationStatus.Ok)
                    return false;

                clientCom.CloseCom();
                return true;
            }
            
        }
        
        /// <summary>
        /// Sends the reset command with no payload. Every public method calls it right after
        /// opening the link and before its first real command.
        /// </summary>
        private bool Reset(Device device)
        {

            byte[] rxBuff = new byte[0];
            device.Status = DbCommand(DB_CMD_RESET, out rxBuff);
            if (device.Status != CommunicationStatus.Ok)
                return false;

            return true;
        }
        /// <summary>
        /// Sends one command and returns the reply's status, with the reply bytes in rxData only on
        /// Ok. The request is cut into telegrams of at most MAX_BLOCK_SIZE payload bytes, each with
        /// a 4-byte header: the byte 0x81, a sequence byte and the big-endian command number. A
        /// null txData is sent as an empty payload.
        /// </summary>
        private CommunicationStatus DbCommand(int dbCmdSend, out byte[] rxData, byte[] txData = null)
        {
            if (txData == null)
                txData = new byte[0];

            int iTxLength = txData.Count<byte>();
            int sentLength = 0;

            //Tx telegram
            int iDTATOF = 0;
            // This runs at least once, so an empty payload still sends a single 4-byte telegram
            // whose sequence byte is 0x80.
            do
            {
                // With 500 bytes the blocks are 237 bytes at sequence 0, 237 bytes at sequence 1
                // and 26 bytes at sequence 0x82. The high bit marks the last telegram.
                int blockLength = iTxLength - sentLength;
                if (blockLength > MAX_BLOCK_SIZE)
                {
                    blockLength = MAX_BLOCK_SIZE;
                }
                else
                {
                    //last telegram 
                    iDTATOF |= 0x80;
                }

                // The telegram is the header plus this block. The final 26-byte block of the
                // example becomes 30 bytes.
                byte[] txTelegram = new byte[blockLength + 4];

                //MSKD
                txTelegram[0] = 0x81;

                //DTAIND
                txTelegram[1] = (byte)iDTATOF;

                //CNO
                Buffer.BlockCopy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short)dbCmdSend)), 0, txTelegram, 2, 2);

                //DATABLOCK
                if (iTxLength > 0)
                {
                    Buffer.BlockCopy(txData, sentLength, txTelegram, 4, blockLength);
                }

                // A failed send aborts the command at once, and telegrams already sent are not
                // repeated.
                if (clientCom.Tx(txTelegram, (int)TelegramType.TT_DATA) == false)
                {
                    rxData = null;
                    return CommunicationStatus.TxError;
                }

                sentLength += blockLength;

                // The sequence number counts up modulo 0x3F and never uses 0. After 62 it wraps to
                // 1.
                iDTATOF = (iDTATOF + 1) % 0x3F;
                if (iDTATOF == 0x00)
                {
                    //0 is reserved
                    iDTATOF = 0x01;
                }

            } while (sentLength < iTxLength);

            //Rx telegram
            Telegram telegram = clientCom.Rx(-1);
            // A null telegram or buffer from Rx ends up as Timeout.
            byte[] rxBuffer = telegram?.ubBuffer;
            // Every branch of this body returns, so it runs at most once, and the inner loop
            // further down handles multi-telegram replies.
            while (rxBuffer != null)
            {

                if (rxBuffer.Length == 0)
                {
                    rxData = null;
                    return CommunicationStatus.Incost;
                }

                // A SENS telegram carries its status codes in bytes 1 and 2. Only the pairs
                // 0x09/0x05 and 0x06/0x06 count as Ok, and then rxData is the whole SENS buffer
                // rather than a payload.
                if (rxBuffer[0] == 0x65)
                {
                    //SENS telegram
                    if (rxBuffer.Length < 3)
                    {
                        rxData = null;
                        return CommunicationStatus.Incost;
                    }
                    // The code 0x01/0x02 is reported as ServiceExecuting. No retry is made here.
                    if (rxBuffer[1] == 0x01)
                    {
                        //Sens 0x02
                        if (rxBuffer[2] == 0x02)
                        {
                            //Service executing after command reception, resume
                            rxData = null;
                            return CommunicationStatus.ServiceExecuting;
                        }
                        else
                        {
                            rxData = null;
                            return CommunicationStatus.SensTelegramUnknown;
                        }
                    }
                    else if (rxBuffer[1] == 0x09)
                    {
                        if (rxBuffer[2] == 0x06)
                        {
                            //Illegal nTota
                            rxData = null;
                            return CommunicationStatus.IllegalNTotal;
                        }
                        else if (rxBuffer[2] == 0x05)
                        {
                            //Telegram ok
                            rxData = rxBuffer;
                            return CommunicationStatus.Ok;
                        }
                        else if (rxBuffer[2] == 0x01)
                        {
                            //Telegram inverted
                            rxData = null;
                            return CommunicationStatus.TelegramInverted;
                        }
                        else if (rxBuffer[2] == 0x02)
                        {
                            //Incost or damaded data
                            rxData = null;
                            return CommunicationStatus.Incost;
                        }
                        else if (rxBuffer[2] == 0x03)
                        {
                            //Illegal command
                            rxData = null;
                            return CommunicationStatus.IllegalCommand;
                        }
                        else
                        {
                            rxData = null;
                            return CommunicationStatus.SensTelegramUnknown;
                        }
                    }
                    else if (rxBuffer[1] == 0x06)
                    {
                        if (rxBuffer[2] == 0x06)
                        {
                            //Telegram ok
                            rxData = rxBuffer;
                            return CommunicationStatus.Ok;
                        }
                        else if (rxBuffer[2] == 0x05)
                        {
                            //Reset not performe
                            rxData = null;
                            return CommunicationStatus.Incost;
                        }
                        else if (rxBuffer[2] == 0x0B || rxBuffer[2] == 0x0E || rxBuffer[2] == 0x10 || rxBuffer[2] == 0x11)
                        {
                            //illegal command
                            rxData = null;
                            return CommunicationStatus.IllegalCommand;
                        }
                        else if (rxBuffer[2] == 0x12)
                        {
                            //reset already performed
                            rxData = null;
                            return CommunicationStatus.ResetAlreadyPerformed;
                        }
                        else
                        {
                            rxData = null;
                            return CommunicationStatus.SensTelegramUnknown;
                        }
                    }
                    else
                    {
                        //Telegram sens unknown
                        rxData = null;
                        return CommunicationStatus.SensTelegramUnknown;
                    }
                }
                else if(rxBuffer[0] == 0x45)
                {
                    //Dummy telegram
                    //Waiting for response
                    rxData = null;
                    // The command is not retried and no further telegram is read here, so the
                    // caller only sees the status.
                    return CommunicationStatus.WaitingForResponse;
                }
                else
                {

                    // Data replies may span several telegrams. The payload of each one after its
                    // 4-byte header is appended to rxBuff in order of arrival.
                    byte[] rxBuff = new byte[0];

                    int rnc = 0;
                    while (rxBuffer != null)
                    {
                        if (rxBuffer.Length < 4)
                        {
                            rxData = null;
                            return CommunicationStatus.Incost;
                        }

                        byte mskd = rxBuffer[0];
                        byte dtfind = rxBuffer[1];

                        //Check STX
                        if (mskd != 0x81)
                        {
                            rxData = null;
                            return CommunicationStatus.STXMissing;
                        }

                        //Check Communication Number
                        UInt16 recDbCmd = (UInt16)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(rxBuffer, 2));
                        // Every telegram must echo the command number that was sent. A reply to a
                        // different command fails the whole exchange.
                        if (recDbCmd != dbCmdSend)
                        {
                            rxData = null;
                            return CommunicationStatus.CommunicationNumberIncorrect;
                        }

                        int iBuff = rxBuff.Length;
                        Array.Resize<byte>(ref rxBuff, rxBuff.Length + rxBuffer.Length - 4);
                        Buffer.BlockCopy(rxBuffer, 4, rxBuff, iBuff, rxBuffer.Length - 4);


                        // The expected sequence runs 0, 1, 2 and so on, and the last telegram
                        // carries the high bit. For example, replies with 0, 1 and 0x82 are joined
                        // into one buffer and returned at 0x82.
                        if (dtfind == (rnc + 0x80))
                        {
                            //Ok
                            rxData = rxBuff;
                            return CommunicationStatus.Ok;
                        }
                        else if (dtfind != rnc)
                        {
                            //Error
                            rxData = null;
                            return CommunicationStatus.SentenceNumberIncorrect;
                        }
                        else
                        {
                            // The expected number counts modulo 64 and skips 0 after wrapping,
                            // like the sender's numbering.
                            rnc = (rnc + 1) % 64;
                            if (rnc == 0) rnc = 1;

                            // Each further telegram is read with the same Rx call as the first.
                            telegram = clientCom.Rx(-1);
                            rxBuffer = telegram?.ubBuffer;
                        }

                    }

                    // The reply ended before a telegram carrying the high bit arrived, so the
                    // assembled data is dropped.
                    rxData = null;
                    return CommunicationStatus.Timeout;
                }

            }

            // Reached when the first Rx call yields no buffer.
            rxData = null;
            return CommunicationStatus.Timeout;

        }
        /// <summary>
        /// Builds one DataRow from a packed record by reading the fields in collection order with a
        /// single cursor. The row is added only after every field is read, so a record too short
        /// for its fields makes Buffer.BlockCopy throw and no row is added. Columns must exist
        /// under each Ident, and WEIGHT fields also need the "_kg", "_unit" and "_raw" columns.
        /// </summary>
        private void UnpackRecord(DataTable dataTable, DeviceFieldCollection fields, byte[] packedRecord, int named = 1)
        {
            //add record
            DataRow row = dataTable.NewRow();

            

            // The cursor moves by each type's wire width. It moves 1 byte for BOOL, BYTE, SINT and
            // USINT, 2 for INT, UINT and WORD, 4 for DATE, DINT, DWORD, REAL, TOD and UDINT, and 8
            // for DT, LINT, LREAL, LWORD, TIME and ULINT. WEIGHT takes 12 bytes.
            int index = 0;
            foreach (DeviceField field in fields)
            {
                int len = 0;

                switch (field.DataTypeIEC)
                {
                    case DataTypeIEC.BOOL:
                        byte[] vetBOOL = new byte[1];
                        Buffer.BlockCopy(packedRecord, index, vetBOOL, 0, 1);

                        row[field.Ident] = QuadeNor.Modules.DeviceCom.Unpack.BOOL(vetBOOL);
                        index++;
                        break;

                    case DataTypeIEC.BYTE:
                        byte[] vetBYTE = new byte[1];
                        Buffer.BlockCopy(packedRecord, index, vetBYTE, 0, 1);

                        row[field.Ident] = QuadeNor.Modules.DeviceCom.Unpack.BYTE(vetBYTE);
                        index++;
                        break;

                    case DataTypeIEC.DATE:
                        byte[] vetDATE = new byte[4];
                        Buffer.BlockCopy(packedRecord, index, vetDATE, 0, 4);

                        row[field.Ident] = QuadeNor.Modules.DeviceCom.Unpack.DATE(vetDATE);
                        index += 4;
                        break;

                    case DataTypeIEC.DINT:
                        byte[] vetDINT = new byte[4];
                        Buffer.BlockCopy(packedRecord, index, vetDINT, 0, 4);

                        row[field.Ident] = QuadeNor.Modules.DeviceCom.Unpack.DINT(vetDINT);
                        index += 4;
                        break;

                    case DataTypeIEC.DT:
                        byte[] vetDT = new byte[8];
                        Buffer.BlockCopy(packedRecord, index, vetDT, 0, 8);

                        row[field.Ident] = QuadeNor.Modules.DeviceCom.Unpack.DT(vetDT);
                        index += 8;
                        break;

                    case DataTypeIEC.DWORD:
                        byte[] vetDWORD = new byte[4];
                        Buffer.BlockCopy(packedRecord, index, vetDWORD, 0, 4);

                        row[field.Ident] = QuadeNor.Modules.DeviceCom.Unpack.DWORD(vetDWORD);
                        index += 4;
                        break;

                    case DataTypeIEC.INT:
                        byte[] vetINT = new byte[2];
                        Buffer.BlockCopy(packedRecord, index, vetINT, 0, 2);

                        row[field.Ident] = QuadeNor.Modules.DeviceCom.Unpack.INT(vetINT);
                        index += 2;
                        break;

                    case DataTypeIEC.LINT:
                        byte[] vetLINT = new byte[8];
                        Buffer.BlockCopy(packedRecord, index, vetLINT, 0, 8);

                        row[field.Ident] = QuadeNor.Modules.DeviceCom.Unpack.LINT(vetLINT);
                        index += 8;
                        break;

                    case DataTypeIEC.LREAL:
                        byte[] vetLREAL = new byte[8];
                        Buffer.BlockCopy(packedRecord, index, vetLREAL, 0, 8);

                        row[field.Ident] = QuadeNor.Modules.DeviceCom.Unpack.LREAL(vetLREAL);
                        index += 8;
                        break;

                    case DataTypeIEC.LWORD:
                        byte[] vetLWORD = new byte[8];
                        Buffer.BlockCopy(packedRecord, index, vetLWORD, 0, 8);

                        row[field.Ident] = QuadeNor.Modules.DeviceCom.Unpack.LWORD(vetLWORD);
                        index += 8;
                        break;

                    case DataTypeIEC.REAL:
                        byte[] vetREAL = new byte[4];
                        Buffer.BlockCopy(packedRecord, index, vetREAL, 0, 4);

                        row[field.Ident] = QuadeNor.Modules.DeviceCom.Unpack.REAL(vetREAL);
                        index += 4;
                        break;

                    case DataTypeIEC.SINT:
                        byte[] vetSINT = new byte[1];
                        Buffer.BlockCopy(packedRecord, index, vetSINT, 0, 1);

                        row[field.Ident] = QuadeNor.Modules.DeviceCom.Unpack.SINT(vetSINT);
                        index++;
                        break;

                    case DataTypeIEC.STRING:
                        // A STRING has a 1-byte length prefix. For example, {3,'a','b','c'} yields
                        // three bytes and moves the cursor by 4.
                        len = packedRecord[index];
                        byte[] vetSTRING = new byte[len];
                        Buffer.BlockCopy(packedRecord, index + 1, vetSTRING, 0, len);

                        row[field.Ident] = QuadeNor.Modules.DeviceCom.Unpack.STRING(vetSTRING);
                        index += 1 + len;
                        break;

                    case DataTypeIEC.TIME:
                        byte[] vetTIME = new byte[8];
                        Buffer.BlockCopy(packedRecord, index, vetTIME, 0, 8);

                        row[field.Ident] = QuadeNor.Modules.DeviceCom.Unpack.TIME(vetTIME);
                        index += 8;
                        break;
                    case DataTypeIEC.TOD:
                        byte[] vetTOD = new byte[4];
                        Buffer.BlockCopy(packedRecord, index, vetTOD, 0, 4);

                        row[field.Ident] = QuadeNor.Modules.DeviceCom.Unpack.TOD(vetTOD);
                        index += 4;
                        break;

                    case DataTypeIEC.UDINT:
                        byte[] vetUDINT = new byte[4];
                        Buffer.BlockCopy(packedRecord, index, vetUDINT, 0, 4);

                        // UDINT values are stored in the column as their string form.
                        row[field.Ident] = QuadeNor.Modules.DeviceCom.Unpack.UDINT(vetUDINT).ToString();
                        index += 4;
                        break;

                    case DataTypeIEC.UINT:
                        byte[] vetUINT = new byte[2];
                        Buffer.BlockCopy(packedRecord, index, vetUINT, 0, 2);

                        row[field.Ident] = QuadeNor.Modules.DeviceCom.Unpack.UINT(vetUINT);
                        index += 2;
                        break;

                    case DataTypeIEC.ULINT:
                        byte[] vetULINT = new byte[8];
                        Buffer.BlockCopy(packedRecord, index, vetULINT, 0, 8);

                        row[field.Ident] = QuadeNor.Modules.DeviceCom.Unpack.ULINT(vetULINT);
                        index += 8;
                        break;

                    case DataTypeIEC.USINT:
                        byte[] vetUSINT = new byte[1];
                        Buffer.BlockCopy(packedRecord, index, vetUSINT, 0, 1);

                        row[field.Ident] = QuadeNor.Modules.DeviceCom.Unpack.USINT(vetUSINT);
                        index++;
                        break;

                    // VOID takes no bytes and sets no column. Any type not listed here does the
                    // same.
                    case DataTypeIEC.VOID:
                        break;

                    case DataTypeIEC.WEIGHT:
                        // A weight is 12 bytes. It fills four columns: the value, the value in kg,
                        // the unit's Description attribute text and the XML form that
                        // DownloadTableRecords reads back.
                        byte[] vetWEIGHT = new byte[12];
                        Buffer.BlockCopy(packedRecord, index, vetWEIGHT, 0, 12);

                        Weight w = QuadeNor.Modules.DeviceCom.Unpack.WEIGHT(vetWEIGHT);

                        row[field.Ident] = w.Value;
                        row[field.Ident + "_kg"] = w.ValueKg;
                        row[field.Ident + "_unit"] = Common.EnumHelper.GetAttributeOfType<System.ComponentModel.DescriptionAttribute>(w.Unit).Description.ToString();
                        row[field.Ident + "_raw"] = Common.Serialize.XmlSerializeToString<Weight>(w);
                        index += 12;
                        break;

                    case DataTypeIEC.WORD:
                        byte[] vetWORD = new byte[2];
                        Buffer.BlockCopy(packedRecord, index, vetWORD, 0, 2);

                        row[field.Ident] = QuadeNor.Modules.DeviceCom.Unpack.WORD(vetWORD);
                        index += 2;
                        break;

                    case DataTypeIEC.WSTRING:
                        // The 2-byte big-endian prefix counts characters, and each character takes
                        // 2 bytes. A prefix of 2 copies 4 bytes and moves the cursor by 6.
                        len = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(packedRecord, index));
                        byte[] vetWSTRING = new byte[2 * len];
                        Buffer.BlockCopy(packedRecord, index + 2, vetWSTRING, 0, 2 * len);

                        row[field.Ident] = QuadeNor.Modules.DeviceCom.Unpack.WSTRING(vetWSTRING);
                        index += 2 + 2 * len;
                        break;
                }
            }


            //Add record in datatable
            dataTable.Rows.Add(row);

        }
    }
}
