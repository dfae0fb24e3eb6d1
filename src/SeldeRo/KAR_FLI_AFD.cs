/*
 * Drives a two-channel fuel level device over USB HID, turning its binary replies into the
 * inherited FuelIndicator fields and writing those fields back. Every exchange builds a 65-byte
 * feature report with a command code at byte 1 and a CRC8 at byte 0x40, sends it with SetFeature,
 * then reads a 64-byte reply from the stream opened in the constructor. getFuel refreshes the live
 * readings; GetSettings reads the calibration tables and then the settings; SaveSettings writes
 * the tables and then the settings, with the tables moving in ten-row blocks. The same fields
 * round-trip through an XML document, and saveDefaultSettings fills them from a file or from
 * built-in values before writing them to the device. getFuel, GetSettings, SaveSettings and
 * saveSerialNumber return true on failure, while saveDefaultSettings, loadFromXML and the private
 * table helpers return true on success.
 */
using System;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using HidSharp;

namespace SeldeRo
{
    /// <summary>
    /// Holds one device handle per instance; the constructor opens it, every later exchange reuses
    /// that stream, and only saveSerialNumber checks PortOpen before writing.
    /// </summary>
    public class KAR_FLI_AFD : FuelIndicator
    {
        /// <summary>
        /// Used only in the constructor, to open hid_stream.
        /// </summary>
        private HidDevice hid;
        /// <summary>
        /// Request and reply channel for every command: SetFeature sends the 65-byte frame and Read
        /// then takes the 64-byte answer, so the two calls must stay paired and in that order.
        /// </summary>
        private HidStream hid_stream;

        /// <summary>
        /// The argument must be a HidDevice, because the cast throws for any other type. Limits and
        /// supported-option lists are set before opening, so they hold even when opening fails.
        /// </summary>
        public KAR_FLI_AFD(Object USBDevice)
        {

            // Each table has calRowsCount rows of (x, y) pairs, with column 0 holding the x and
            // column 1 the y of the XML rows. The device transfers use ten blocks of ten rows,
            // which cover exactly these 100 rows.
            calRowsCount = 100;
            cal0 = new int[calRowsCount, 2];
            cal1 = new int[calRowsCount, 2];
            // Upper bounds that checkCalCellValue applies per mode; max_input_levl also seeds the
            // default table and max_ouput_fuel the default tank value.
            max_input_freq = 2300;
            max_input_volt = 20.5;
            max_input_levl = 4096;
            max_ouput_fuel = 9999;
            max_avrg_level = 30;

            support_modes = new int[] { 0, 1, 2, 3 };
            support_savemodes = new int[] { 0, 1, 2 };
            support_tempsensors = new int[] { 0, 1, 2 };
            // One list per channel; the second list lacks 0.
            support_tank_modes = new int[][] 
            {
                new int[] {0, 1, 2, 3},
                new int[] {1, 2, 3}
            };


            hid = (HidDevice)USBDevice;
            // PortOpen records whether TryOpen succeeded.
            PortOpen = hid.TryOpen(out hid_stream);
            ErrorReadThreshold = 1;
        }

        /// <summary>
        /// Requests live readings for both channels and stores them in freq_value or volt_value
        /// (chosen by mode), fuel and temp_value. mode must already match the device, as set by
        /// GetSettings or loadFromXML, or the wrong reply fields are read. Returns true on a bad
        /// CRC, a bad status or an exception, but only the exception path adds to ErrorRead.
        /// </summary>
        public override Boolean getFuel()
        {
            // Byte 0 stays zero and byte 1 carries the command; this request has no payload.
            var cmd = new byte[65];
            cmd[0x01] = (byte)ControlCodesFLI.GET_FUEL;
            cmd[0x40] = Crc8.gen(cmd, 0x01, 0x3f); //считаем CRC8 в поле CRC8

            try
            {
                // An exception from either the send or the read lands in the catch below.
                hid_stream.SetFeature(cmd, 0, 65);
                cmd = new byte[64];
                hid_stream.Read(cmd, 0, 64);

                // A nonzero CRC8 over the full 64 reply bytes rejects the reply without touching
                // any field or ErrorRead.
                if (Crc8.gen(cmd, 0, 0x40) != 0)
                {
                    return true;
                }


                // Byte 2 of the reply is a status flag, and any value other than 1 rejects the
                // reply.
                if (cmd[0x02] != 1)
                {
                    return true;
                }

                // Drops reply bytes 0 to 2, so each offset below is the raw offset minus 3; for
                // example, cmd[0x11] here is raw byte 0x14.
                cmd = cmd.Where((val, idx) => idx > 0x02).ToArray();

                // Each reading is a big-endian 16-bit pair with the high byte first: bytes 0x08
                // 0xFC give 2300. Mode 1 reads frequency from 0x11, mode 0 reads voltage, and
                // every other mode reads 0x0f into the same freq_value.
                if (mode == 1)
                {
                    freq_value[0] = cmd[0x11] << 8;
                    freq_value[0] += cmd[0x12];
                }
                else if (mode == 0)
                {
                    // Voltage arrives in thousandths, so 0x2E 0xE0 (12000) becomes 12.
                    volt_value[0] = (cmd[0x0d] << 8) + cmd[0x0e];
                    volt_value[0] /= 1000;
                }
                else
                {
                    freq_value[0] = cmd[0x0f] << 8;
                    freq_value[0] += cmd[0x10];
                }
                
                // Fuel is also a big-endian pair.
                fuel[0] = cmd[0x15] << 8;
                fuel[0] += cmd[0x16];


                // Read as one signed byte, so 0xF6 becomes -10.
                temp_value[0] = (sbyte)cmd[0x19];

                // Channel 1 fields sit 0x14 bytes after their channel 0 counterparts, for example
                // fuel at 0x29 against 0x15.
                if (mode == 1)
                {
                    freq_value[1] = cmd[0x25] << 8;
                    freq_value[1] += cmd[0x26];
                }
                else if (mode == 0)
                {
                    volt_value[1] = (cmd[0x21] << 8) + cmd[0x22];
                    volt_value[1] /= 1000;
                }
                else
                {
                    freq_value[1] = cmd[0x23] << 8;
                    freq_value[1] += cmd[0x24];
                }

                fuel[1] = cmd[0x29] << 8;
                fuel[1] += cmd[0x2a];

                // Channel 1 gets the fixed value -128 instead of a reading.
                temp_value[1] = -128;

                // A complete good reply clears the error count.
                ErrorRead = 0;

                return false;
            }
            catch
            {
                // Only exceptions reach this path and add to ErrorRead; CRC and status rejections
                // above leave it unchanged.
                ErrorRead++;
                return true;
            }
        }

        /// <summary>
        /// Reads both calibration tables first, then one settings reply. That reply fills mode,
        /// averaging, versions, flags, per-channel addresses, alerts, coefficients, tank sizes and
        /// current readings, plus the serial, temperature source and timeout. Returns true on a bad
        /// CRC, a bad status or an exception.
        /// </summary>
        public override Boolean GetSettings()
        {
            get_cal_table();


            var cmd = new byte[65];
            cmd[0x01] = (byte)ControlCodesFLI.GET_SETTINGS;
            cmd[0x40] = Crc8.gen(cmd, 0x01, 0x3f); //считаем CRC8 в поле CRC8


            try
            {
                hid_stream.SetFeature(cmd, 0, 65);
                cmd = new byte[64];
                hid_stream.Read(cmd, 0, 64);

                if (Crc8.gen(cmd, 0x01, 0x3f) != 0)
                {
                    return true;
                }

                if (cmd[0x02] != 1)
                {
                    return true;
                }

                // After this, offset k is raw byte k+3. SaveSettings writes the same fields at k+2
                // of its request: for example, mode is at 0x00 here and at 0x02 there.
                cmd = cmd.Where((val, idx) => idx > 0x02).ToArray(); //Отбрасываем байты протокола

                //Режим работы
                mode = cmd[0x00];

                //Усреднение
                AvrgLevel = cmd[0x01];

                // Each version string puts the higher-offset byte first: 0x02=5 and 0x03=1 give
                // "1.5".
                ver_fw = cmd[0x03].ToString() + "." + cmd[0x02].ToString();
                ver_hw = cmd[0x05].ToString() + "." + cmd[0x04].ToString();


                // Byte 0x06 packs flags: bit 0 is Channel2Disable, bits 1-2 are savemode and bit 3
                // is diffMode. For 0x0D, bit 0 is set, (0x0D & 0x06) >> 1 gives savemode 2, and
                // bit 3 gives diffMode true.
                Channel2Disable = Convert.ToBoolean(cmd[0x06] & 0x01);
                savemode = Convert.ToByte((cmd[0x06] & 0x06)>>1);
                diffMode = Convert.ToBoolean((cmd[0x06] & 0x08)>>3);
                

                Addrs[0] = cmd[0x07];

                fuelAlert[0] = cmd[0x08] << 8;
                fuelAlert[0] += cmd[0x09];

                koef_anal[0] = cmd[0x0a] << 8;
                koef_anal[0] += cmd[0x0b];
                // The coefficient is sent multiplied by 100, so 0x04 0xE2 (1250) becomes 12.5.
                koef_anal[0] /= 100;

                fuelTank[0] = cmd[0x17] << 8;
                fuelTank[0] += cmd[0x18];

                // The readings are chosen by mode exactly as in getFuel, using the mode just read
                // from this same reply.
                if (mode == 1)
                {
                    freq_value[0] = cmd[0x11] << 8;
                    freq_value[0] += cmd[0x12];
                }
                else if (mode == 0)
                {
                    volt_value[0] = (cmd[0x0d] << 8) + cmd[0x0e];
                    volt_value[0] /= 1000;
                }
                else
                {
                    freq_value[0] = cmd[0x0f] << 8;
                    freq_value[0] += cmd[0x10];
                }

                fuel[0] = cmd[0x15] << 8;
                fuel[0] += cmd[0x16];


                // Temperature here is a 16-bit big-endian pair from 0x19 and 0x1a.
                temp_value[0] = cmd[0x19] << 8;
                temp_value[0] += cmd[0x1a];

                //Второй канал
                Addrs[1] = cmd[0x1b];

                fuelAlert[1] = cmd[0x1c] << 8;
                fuelAlert[1] += cmd[0x1d];

                koef_anal[1] = cmd[0x1e] << 8;
                koef_anal[1] += cmd[0x1f];
                koef_anal[1] /= 100;

                fuelTank[1] = cmd[0x2b] << 8;
                fuelTank[1] += cmd[0x2c];

                if (mode == 1)
                {
                    freq_value[1] = cmd[0x25] << 8;
                    freq_value[1] += cmd[0x26];
                }
                else if (mode == 0)
                {
                    volt_value[1] = (cmd[0x21] << 8) + cmd[0x22];
                    volt_value[1] /= 1000;
                }
                else
                {
                    freq_value[1] = cmd[0x23] << 8;
                    freq_value[1] += cmd[0x24];
                }

                fuel[1] = cmd[0x29] << 8;
                fuel[1] += cmd[0x2a];

                // Серийный номер
                int value = cmd[0x2d] << 24;
                // Four bytes form a big-endian 32-bit serial, the mirror of saveSerialNumber; a
                // first byte of 0x80 or more gives a negative int and so a string with a minus
                // sign.
                value += cmd[0x2e] << 16;
                value += cmd[0x2f] << 8;
                value += cmd[0x30];
                serial = value.ToString();

                TempSource = cmd[0x32];

                // Timeout is a big-endian pair: 0x00 0x1E gives 30.
                Timeout = (ushort)(cmd[0x33] << 8);
                Timeout += cmd[0x34];

                return false;
            }
            catch
            {
                return true;
            }
        }
       
        /// <summary>
        /// Fills cal0 and cal1 from the device in 20 requests, ten blocks of ten rows per channel.
        /// A reply with a bad CRC makes it return false at once, leaving later blocks unread. An
        /// exception only marks the result false and moves on to the next block. True means every
        /// block arrived.
        /// </summary>
        private Boolean get_cal_table()
        {
            Boolean retval = true;

            for (byte channel = 0; channel < 2; channel++ )
            {
                for (int i = 0; i < 10; i++)
                {
                    try
                    {
                        var cmd = new byte[65];

                        cmd[0x01] = (byte)ControlCodesFLI.CAL_TABLE_READ;
                        cmd[0x02] = channel;
                        // Start row and row count: block i=3 asks for rows 30 to 39.
                        cmd[0x03] = (byte)(i * 10);
                        cmd[0x04] = 10;
                        cmd[0x40] = Crc8.gen(cmd, 0x01, 0x3f); //считаем CRC8 в поле CRC8

                        hid_stream.SetFeature(cmd, 0, 65);
                        // The reply overwrites the request buffer and is not shifted, so row data
                        // begins at raw offset 3, which is offset 0 in the trimmed view used by
                        // GetSettings and getFuel.
                        hid_stream.Read(cmd, 0, 64);

                        if (Crc8.gen(cmd, 0x01, 0x3f) != 0)
                            return false;

                        // Each row takes four bytes, x then y, each big-endian, so ten rows span
                        // offsets 3 to 42.
                        int count = 3;

                        for (int j = i * 10; j < (i + 1) * 10; j++)
                        {
                            if (channel == 0)
                            {
                                cal0[j, 0] = cmd[count++] << 8;
                                cal0[j, 0] += cmd[count++];
                                cal0[j, 1] = cmd[count++] << 8;
                                cal0[j, 1] += cmd[count++];
                            }
                            if (channel == 1)
                            {
                                cal1[j, 0] = cmd[count++] << 8;
                                cal1[j, 0] += cmd[count++];
                                cal1[j, 1] = cmd[count++] << 8;
                                cal1[j, 1] += cmd[count++];
                            }
                        }
                    }
                    catch
                    {
                        // The rows of the failed block keep whatever values they had before.
                        retval = false;
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// Sends the serial number big-endian in bytes 2..5; for example, 0x01020304 is sent as 01
        /// 02 03 04. The reply is read but not checked; a device that could not be opened gives
        /// true.
        /// </summary>
        public override Boolean saveSerialNumber( int number)
        {
            if (!PortOpen) return true;
            var cmd = new byte[65];
            cmd[0x01] = (byte)ControlCodesFLI.SERIAL_NUMBER;
            // The masks keep each shifted value within 0..255, even for a negative number: -1 is
            // sent as ff ff ff ff.
            cmd[0x02] = Convert.ToByte((number & 0xff000000) >> 24);
            cmd[0x03] = Convert.ToByte((number & 0x00ff0000) >> 16);
            cmd[0x04] = Convert.ToByte((number & 0x0000ff00) >> 8);
            cmd[0x05] = Convert.ToByte((number & 0x000000ff));

            cmd[0x40] = Crc8.gen(cmd, 0x01, 0x3f);
            hid_stream.SetFeature(cmd, 0, 65);
            hid_stream.Read(cmd, 0, 64);

            return false;
        }
        /// <summary>
        /// Writes both calibration tables, then one settings frame built from the current fields.
        /// Returns false only when every table block and the settings frame went out without an
        /// exception; any exception makes it return true. Readings, versions and the serial are not
        /// part of the frame.
        /// </summary>
        public override Boolean SaveSettings()
        {
            // True from save_cal_table means success, the reverse of this method's result, which
            // is why the result is negated at the end.
            var ret = save_cal_table();

            var cmd = new byte[65];
            cmd[0x01] = (byte)ControlCodesFLI.SET_SETTINGS;

            try
            {
                cmd[0x02] = mode;
                cmd[0x03] = AvrgLevel;
                // Byte 0x08 rebuilds the flag layout that GetSettings reads from its byte 0x06. A
                // savemode above 127 makes Convert.ToByte throw, which lands in the catch and
                // fails the save.
                cmd[0x08] = Convert.ToByte(Channel2Disable);
                cmd[0x08] |= Convert.ToByte(savemode << 1);
                cmd[0x08] |= Convert.ToByte(Convert.ToInt32(diffMode) << 3);
                cmd[0x09] = (byte)Addrs[0];

                cmd[0x0a] = (byte)((fuelAlert[0] & 0xff00) >> 8);
                cmd[0x0b] = (byte)(fuelAlert[0] & 0xff);

                // The cast truncates toward zero: 12.5 becomes 1250, sent as 0x04 0xE2, and only
                // the low 16 bits are sent.
                int value = (int)(koef_anal[0] * 100);
                cmd[0x0c] = (byte)((value & 0xff00) >> 8);
                cmd[0x0d] = (byte)(value & 0xff);
                cmd[0x19] = (byte)((fuelTank[0] & 0xff00) >> 8);
                cmd[0x1a] = (byte)(fuelTank[0] & 0xff);

                // Channel 1 fields sit 0x14 bytes after their channel 0 counterparts, as they do
                // in the reply.
                cmd[0x1d] = (byte)Addrs[1];
                cmd[0x1e] = (byte)((fuelAlert[1] & 0xff00) >> 8);
                cmd[0x1f] = (byte)(fuelAlert[1] & 0xff);
                value = (int)(koef_anal[1] * 100);
                cmd[0x20] = (byte)((value & 0xff00) >> 8);
                cmd[0x21] = (byte)(value & 0xff);
                cmd[0x2d] = (byte)((fuelTank[1] & 0xff00) >> 8);
                cmd[0x2e] = (byte)(fuelTank[1] & 0xff);
                // TempSource is truncated to one byte.
                cmd[0x34] = (byte)TempSource;

                cmd[0x35] = (byte)((Timeout & 0xff00) >> 8);
                cmd[0x36] = (byte)((Timeout & 0xff));

                // The CRC is computed only after every field is written, so any change to the
                // frame must come before it.
                cmd[0x40] = Crc8.gen(cmd, 0x01, 0x3f); //считаем CRC8 в поле CRC8

                hid_stream.SetFeature(cmd, 0, 65);
                hid_stream.Read(cmd, 0, 64);
            }
            catch
            {
                ret = false;
            }
            return !ret;
        }

        /// <summary>
        /// Sends cal0 and cal1 to the device in the same 2 x 10 blocks of ten rows that
        /// get_cal_table reads. Each block is built before the try, so only the send and read can
        /// fail. A failure marks the result false, and the loop continues with the next block.
        /// </summary>
        private Boolean save_cal_table()
        {
            Boolean retval = true;

            for (byte channel = 0; channel < 2; channel++)
            {
                for (int i = 0; i < 10; i++)
                {
                    var cmd = new byte[65];

                    cmd[0x01] = (byte)ControlCodesFLI.CAL_TABLE_WRITE;
                    cmd[0x02] = channel;
                    cmd[0x03] = (byte)(i * 10);
                    cmd[0x04] = 10;

                    // Row data starts at offset 5, after the command, channel, start row and count
                    // in bytes 1 to 4; ten rows of four bytes end at 44, below the CRC byte 0x40.
                    int count = 5;

                    for (int j = i * 10; j < (i + 1) * 10; j++)
                    {
                        if (channel == 0)
                        {
                            // Only the low 16 bits of each value go out: 4096 is sent as 0x10
                            // 0x00.
                            cmd[count++] = (byte)(cal0[j, 0] >> 8);
                            cmd[count++] = (byte)(cal0[j, 0] & 0xff);
                            cmd[count++] = (byte)(cal0[j, 1] >> 8);
                            cmd[count++] = (byte)(cal0[j, 1] & 0xff);
                        }
                        if (channel == 1)
                        {
                            cmd[count++] = (byte)(cal1[j, 0] >> 8);
                            cmd[count++] = (byte)(cal1[j, 0] & 0xff);
                            cmd[count++] = (byte)(cal1[j, 1] >> 8);
                            cmd[count++] = (byte)(cal1[j, 1] & 0xff);
                        }
                    }

                    try
                    {
                        cmd[0x40] = Crc8.gen(cmd, 0x01, 0x3f); //считаем CRC8 в поле CRC8
                        hid_stream.SetFeature(cmd, 0, 65);
                        hid_stream.Read(cmd, 0, 64);
  
                    }
                    catch
                    {
                        retval = false;
                    }

                }
            }
            return retval;
        }
        /// <summary>
        /// Sets mode, averaging, temperature source, save mode and flags, plus each channel's tank,
        /// alert, address, coefficients and calRowsCount calibration rows. Nodes are found by
        /// position: the root is the document's second child, the channels are its first two
        /// children, and the rows are their first calRowsCount children. Returns false, changing
        /// nothing, when that root is not named melmetix-fli.
        /// </summary>
        public override Boolean loadFromXML(XmlDocument xml)
        {
            if (xml.ChildNodes[1].Name == "melmetix-fli")
            {
                // A missing attribute or row throws after the fields before it have already been
                // overwritten, leaving the object partly updated. Convert.ToBoolean accepts the
                // "True" and "False" strings that bool.ToString writes in saveToXML.
                AvrgLevel = Convert.ToByte(xml.ChildNodes[1].Attributes["AvrgLevel"].Value);
                mode = Convert.ToByte(xml.ChildNodes[1].Attributes["Mode"].Value);
                TempSource = Convert.ToInt16(xml.ChildNodes[1].Attributes["TempSource"].Value);
                savemode = Convert.ToByte(xml.ChildNodes[1].Attributes["SaveMode"].Value);
                Channel2Disable = Convert.ToBoolean(xml.ChildNodes[1].Attributes["Channel2_Disable"].Value);
                diffMode = Convert.ToBoolean(xml.ChildNodes[1].Attributes["DiffMode"].Value);

                for (int channel = 0; channel < 2; channel++ )
                {
                    XmlNode channel_root = xml.ChildNodes[1].ChildNodes[channel];
                    fuelTank[channel] = Convert.ToInt32(channel_root.Attributes["FuelTank"].Value);
                    fuelAlert[channel] = Convert.ToInt32(channel_root.Attributes["FuelAlert"].Value);
                    Addrs[channel] = Convert.ToInt32(channel_root.Attributes["Address"].Value);
                    // Convert.ToSingle parses with the current culture, matching the ToString used
                    // by saveToXML on the same machine.
                    koef_anal[channel] = Convert.ToSingle(channel_root.Attributes["KoefAnal"].Value);
                    koef_freq[channel] = Convert.ToSingle(channel_root.Attributes["KoefFreq"].Value);

                    for (int i = 0; i < calRowsCount; i++)
                    {
                        if (channel == 0)
                        {
                            cal0[i, 0] = Convert.ToInt32(channel_root.ChildNodes[i].Attributes["x"].Value);
                            cal0[i, 1] = Convert.ToInt32(channel_root.ChildNodes[i].Attributes["y"].Value);

                        }
                        else if(channel==1)
                        {
                            cal1[i, 0] = Convert.ToInt32(channel_root.ChildNodes[i].Attributes["x"].Value);
                            cal1[i, 1] = Convert.ToInt32(channel_root.ChildNodes[i].Attributes["y"].Value);
                        }
                    }
                }
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Loads defaults from kar-fli-afd-default.fli next to the executable if that file exists,
        /// otherwise uses the built-in values. In both cases it then writes the defaults to the
        /// device and returns true when the write succeeded, false when it failed.
        /// </summary>
        public override Boolean saveDefaultSettings()
        {
            XmlDocument default_file = new XmlDocument();
            String defaultFilePath = Path.GetDirectoryName(Application.ExecutablePath) + "/kar-fli-afd-default.fli";
            // When the file exists, its values replace the fields and the built-in branch is
            // skipped; anything the file leaves unset keeps its previous value.
            if (File.Exists(defaultFilePath))
            {
                default_file.Load(defaultFilePath);
                loadFromXML(default_file);
            }
            else
            {
                for (int i = 0; i < calRowsCount; i++)
                {
                    cal0[i, 0] = 0x0000;
                    cal0[i, 1] = 0x0000;
                    cal1[i, 0] = 0x0000;
                    cal1[i, 1] = 0x0000;
                }
                // Rows 0 and 1 become (0,0) and (4096,4096), and every other row stays zero.
                cal0[1, 0] = max_input_levl;
                cal0[1, 1] = max_input_levl;
                cal1[1, 0] = max_input_levl;
                cal1[1, 1] = max_input_levl;

                Addrs[0] = 1;
                Addrs[1] = 2;

                Channel2Disable = true;

                Timeout = 30;
                AvrgLevel = 10;
                fuelTank[0] = fuelTank[1] = max_ouput_fuel;
                fuelAlert[0] = fuelAlert[1] = 1000;
                koef_anal[0] = 10.1f;

                koef_freq[0] = 1.0f;
                koef_freq[1] = 1.0f;

                mode = 3;
                TempSource = 0;
                savemode = 0;

                diffMode = false;
            }
            return !SaveSettings();
        }

        /// <summary>
        /// Builds a document with the root melmetix-fli, then Channel-0 and Channel-1 children,
        /// each followed by calRowsCount cal rows in order, which is the positional shape
        /// loadFromXML expects.
        /// </summary>
        public override XmlDocument saveToXML()
        {
            XmlDocument document = new XmlDocument();
            XmlElement xmlRoot = document.CreateElement("melmetix-fli");

            XmlAttribute xmlMode = document.CreateAttribute("Mode");
            xmlMode.Value = mode.ToString();

            XmlAttribute xmlSaveMode = document.CreateAttribute("SaveMode");
            xmlSaveMode.Value = savemode.ToString();

            XmlAttribute xmlDiffMode = document.CreateAttribute("DiffMode");
            xmlDiffMode.Value = diffMode.ToString();

            XmlAttribute xmlAvrg = document.CreateAttribute("AvrgLevel");
            xmlAvrg.Value = AvrgLevel.ToString();

            XmlAttribute xmlSource = document.CreateAttribute("TempSource");
            xmlSource.Value = TempSource.ToString();

            XmlAttribute xmlDisabled = document.CreateAttribute("Channel2_Disable");
            xmlDisabled.Value = Channel2Disable.ToString();

            for ( int channel = 0; channel < 2; channel++ )
            {
                // loadFromXML finds channels by position, so this element name is informational
                // only and the order of the channel loop is what matters.
                XmlElement channelRoot = document.CreateElement("Channel-" + channel.ToString());

                XmlAttribute xmlFuelTank = document.CreateAttribute("FuelTank");
                xmlFuelTank.Value = fuelTank[channel].ToString();
                channelRoot.Attributes.Append(xmlFuelTank);

                XmlAttribute xmlFuelAlert = document.CreateAttribute("FuelAlert");
                xmlFuelAlert.Value = fuelAlert[channel].ToString();
                channelRoot.Attributes.Append(xmlFuelAlert);

                XmlAttribute xmlAddress = document.CreateAttribute("Address");
                xmlAddress.Value = Addrs[channel].ToString();
                channelRoot.Attributes.Append(xmlAddress);

                XmlAttribute xmlKoefAnal = document.CreateAttribute("KoefAnal");
                xmlKoefAnal.Value = koef_anal[channel].ToString();
                channelRoot.Attributes.Append(xmlKoefAnal);

                XmlAttribute xmlKoefFreq = document.CreateAttribute("KoefFreq");
                xmlKoefFreq.Value = koef_freq[channel].ToString();
                channelRoot.Attributes.Append(xmlKoefFreq);

                for (int i = 0; i < calRowsCount; i++)
                {
                    XmlElement xmlRow = document.CreateElement("cal");
                    XmlAttribute xmlX = document.CreateAttribute("x");
                    xmlX.Value = channel == 0 ? cal0[i, 0].ToString() : cal1[i, 0].ToString();

                    XmlAttribute xmlY = document.CreateAttribute("y");
                    xmlY.Value = channel == 0 ? cal0[i, 1].ToString() : cal1[i, 1].ToString();
                    xmlRow.Attributes.Append(xmlX);
                    xmlRow.Attributes.Append(xmlY);

                    channelRoot.AppendChild(xmlRow);
                }
                xmlRoot.AppendChild(channelRoot);
            }
                

            // Root attributes are added after the children; loadFromXML reads them by name, so
            // their order does not matter.
            xmlRoot.Attributes.Append(xmlMode);
            xmlRoot.Attributes.Append(xmlSaveMode);
            xmlRoot.Attributes.Append(xmlAvrg);
            xmlRoot.Attributes.Append(xmlSource);
            xmlRoot.Attributes.Append(xmlDisabled);
            xmlRoot.Attributes.Append(xmlDiffMode);
            
            document.AppendChild(xmlRoot);
            return document;
        }

        /// <summary>
        /// Validates one calibration cell edit and returns the error text and flag. When output is
        /// non-null, only output is checked, as a whole number from 0 to max_ouput_fuel; otherwise
        /// input is checked against the range for the current mode. Both null gives the fill-in
        /// message, and ret keeps the last error text that was set.
        /// </summary>
        public override checkCellTableResult checkCalCellValue(String input, String output)
        {
            checkCellTableResult ret = new checkCellTableResult();
            if ((null == input) && (null == output))
            {
                ret.errorText = "Заполните поле";
                ret.haveError = true;
            }

            if(null!=output)
            {
                int value;
                // Int32.TryParse rejects empty strings and fractions, so "12.5" fails the type
                // check before the range check, while "10000" parses but exceeds 9999.
                if (!Int32.TryParse(output, out value))
                {
                    ret.errorText = "Не правильный тип данных - значение топлива в литрах";
                    ret.haveError = true;
                }
                else if (!String.IsNullOrEmpty(output))
                {
                    float value_float = Convert.ToSingle(output);
                    if (value_float < 0 || value_float > max_ouput_fuel)
                    {
                        ret.errorText = "Значение уровня топлива должно быть в диапазоне от 0 до " + max_ouput_fuel.ToString();
                        ret.haveError = true;
                    }
                }
            }
            else if(null!=input)
            {
                // Mode 0 accepts a float up to 20.5, parsed with the current culture's decimal
                // separator; mode 1 accepts a whole number up to 2300; modes 2 and 3 accept a
                // whole number up to 4096. Any other mode leaves input unchecked.
                if ( mode == 0 )
                {
                    float value;
                    if (!float.TryParse(input, out value))
                    {
                        ret.errorText = "Не правильный тип данных (дробная часть разделяется запятой!)";
                        ret.haveError = true;
                    }
                    else if (!String.IsNullOrEmpty(input))
                    {
                        float value_float = Convert.ToSingle(input);
                        if (value_float < 0 || value_float > max_input_volt)
                        {
                            ret.errorText = "Значение напряжения должно быть в диапазоне от 0 до " + max_input_volt.ToString() + " В";
                            ret.haveError = true;
                        }
                    }
                } else if ( mode == 1)
                {
                    int value;
                    if (!Int32.TryParse(input, out value))
                    {
                        ret.errorText = "Не правильный тип данных, значение частоты должно быть целым числом";
                        ret.haveError = true;
                    }
                    else if (!String.IsNullOrEmpty(input))
                    {
                        int value_int = Convert.ToInt32(input);
                        if (value_int < 0 || value_int > max_input_freq)
                        {
                            ret.errorText = "Значение напряжения должно быть в диапазоне от 0 до " + max_input_freq.ToString() + " В";
                            ret.haveError = true;
                        }
                    }
                }
                else if ( mode == 2 || mode == 3)
                {
                    // For example, 5000 parses but is above max_input_levl 4096, so it is
                    // rejected.
                    int value;
                    if (!Int32.TryParse(input, out value))
                    {
                        ret.errorText = "Не правильный тип данных, значение относительного уровня должно быть целым числом";
                        ret.haveError = true;
                    }
                    else if (!String.IsNullOrEmpty(input))
                    {
                        int value_int = Convert.ToInt32(input);
                        if (value_int < 0 || value_int > max_input_levl)
                        {
                            ret.errorText = "Значение уровня должно быть в диапазоне от 0 до " + max_input_levl.ToString();
                            ret.haveError = true;
                        }
                    }
                }
            }
            return ret;
        }
    }
}
