/*
 * Drives a two-channel fuel level sensor over a serial port using ASCII commands framed by '$' and
 * '#'. getFuel polls live readings. GetSettings reads one fixed-layout settings reply that carries
 * two 500-row calibration tables in CRC-checked 50-byte blocks. SaveSettings sends the scalar
 * settings as one command, then streams the tables back block by block through programmBlock. The
 * same fields and tables round-trip through saveToXML and loadFromXML, and saveDefaultSettings
 * resets them and writes them to the device. The public device methods return true on failure, and
 * return true at once when PortOpen is false.
 */
using System;
using System.Xml;

namespace SeldeRo
{
    public class KAR_FLI_D2 : FuelIndicator
    {
        public KAR_FLI_D2(System.IO.Ports.SerialPort p)
        {
            port = p;
            PortOpen = true;
            // Each table row is a (level, fuel) pair: column 0 is a level up to max_input_levl
            // (4096) and column 1 a fuel amount up to max_ouput_fuel (99999), as checkCalCellValue
            // checks them. 500 rows match the 50 blocks of 10 rows that GetSettings and
            // SaveSettings transfer per channel.
            calRowsCount = 500;
            cal0 = new int[calRowsCount, 2];
            cal1 = new int[calRowsCount, 2];
            diffMode = false;
            max_input_freq = 0;
            max_input_volt = 0d;
            max_input_levl = 4096;
            max_ouput_fuel = 99999;
            max_avrg_level = 9;
            support_modes = new int[] { 2, 3 };
            support_savemodes = new int[1];
            support_tempsensors = new int[] { 1, 2 };
            support_tank_modes = new int[][] { new int[] { 2, 3 }, new int[] { 2, 3 } };
        }

        /// <summary>
        /// Reads count ASCII digits as a decimal number without checking that they are digits; the
        /// bytes '0','4','0','9','6' give 4096.
        /// </summary>
        private static int parseDigits(byte[] buff, int offset, int count)
        {
            int value = 0;
            for (int i = 0; i < count; i++)
                value = value * 10 + (buff[offset + i] - '0');
            return value;
        }

        /// <summary>
        /// Produces exactly count zero-padded digits taken from the low end of value: 1234 with
        /// count 5 starts at divider 10000 and yields "01234", while 123456 with count 5 keeps only
        /// "23456".
        /// </summary>
        private static string formatDigits(int value, int count)
        {
            int divider = 1;
            for (int i = 1; i < count; i++)
                divider *= 10;

            string s = "";
            for (; divider > 0; divider /= 10)
                s += (value / divider % 10).ToString();
            return s;
        }

        public override bool getFuel()
        {
            // With PortOpen false the method reports failure without sending anything or touching
            // ErrorRead.
            if (!PortOpen)
                return true;

            // Any exception lands in the catch, for example a read timeout, a reply shorter than
            // 43 characters or a non-numeric field rejected by Convert. Fields parsed before the
            // failing one keep their new values.
            try
            {
                port.WriteLine("$kar-v#");
                string answer = port.ReadLine();
                // Fields are fixed-width at 10, 16, 22, 28 (5 digits) and 34, 39 (4 chars). A
                // reply with another header leaves the values unchanged and counts as a failure.
                if (answer[0] == '$' && answer[5] == 'd' && answer[6] == '2' && answer[8] == 'v')
                {
                    fuel[0] = Convert.ToInt32(answer.Substring(10, 5));
                    fuel[1] = Convert.ToInt32(answer.Substring(16, 5));
                    freq_value[0] = Convert.ToInt32(answer.Substring(22, 5));
                    freq_value[1] = Convert.ToInt32(answer.Substring(28, 5));
                    temp_value[0] = Convert.ToInt16(answer.Substring(34, 4));
                    temp_value[1] = Convert.ToInt16(answer.Substring(39, 4));
                }
                else
                {
                    ErrorRead++;
                    return true;
                }
            }
            catch
            {
                ErrorRead++;
                return true;
            }

            // Reached only after all six fields parse, so ErrorRead counts failed polls in a row
            // and returns to zero on the first good one.
            ErrorRead = 0;
            return false;
        }

        public override bool GetSettings()
        {
            if (!PortOpen)
                return true;

            // Stale input is discarded before sending so that the '$' search below finds the start
            // of this reply. The 5 s timeout covers the long transfer of about 5 KB.
            port.ReadExisting();
            port.WriteLine("$kar-r#");
            System.Threading.Thread.Sleep(4);
            port.ReadTimeout = 5000;

            try
            {
                // The reply is 5251 bytes in all: buff[0] holds the '$' found by the single-byte
                // loop, and the remaining 5250 bytes fill buff[1..5250], with '#' expected at
                // 5250.
                byte[] buff = new byte[5251];
                // The new array starts zeroed, so the loop always runs; every byte before '$' is
                // dropped, and if none arrives Read times out and the catch returns true.
                while (buff[0] != '$')
                    port.Read(buff, 0, 1);

                // A tty buffers at most 4095 bytes, so the rest of the reply is read in a loop; each
                // Read waits up to the 5 s timeout.
                for (int got = 0; got < 5250; )
                    got += port.Read(buff, 1 + got, 5250 - got);

                if (!(buff[0] == '$' && buff[5] == 'd' && buff[6] == '2' && buff[8] == 'r'))
                    return true;

                fuelTank[0] = parseDigits(buff, 10, 5);
                fuelTank[1] = parseDigits(buff, 16, 5);
                fuelAlert[0] = parseDigits(buff, 22, 5);
                fuelAlert[1] = parseDigits(buff, 28, 5);

                // Channel 0 blocks start at 34 and channel 1 blocks at 2635, which is 2601 bytes
                // further on. Each block takes 52 bytes: 50 data bytes, one skipped byte, then the
                // CRC. Block 1 of channel 0 thus spans 86..135, with its CRC at 137.
                for (int ch = 0; ch < 2; ch++)
                {
                    int[,] cal = ch == 0 ? cal0 : cal1;
                    for (int blk = 0; blk < 50; blk++)
                    {
                        byte[] block = new byte[50];
                        Array.Copy(buff, 34 + ch * 2601 + blk * 52, block, 0, 50);
                        byte crc = buff[85 + ch * 2601 + blk * 52];
                        // A CRC mismatch stops at once, so blocks before it keep their new rows
                        // while later rows keep their old values.
                        if (crc != Crc8.gen(block, 0, -1))
                            return true;

                        // Each row is 5 bytes: a 2-byte big-endian level followed by a 3-byte
                        // big-endian fuel value, so 10 00 00 01 2C gives (4096, 300).
                        for (int row = 0; row < 10; row++)
                        {
                            int idx = blk * 10 + row;
                            cal[idx, 0] = block[5 * row] << 8;
                            cal[idx, 0] += block[5 * row + 1];
                            cal[idx, 1] = block[5 * row + 2] << 16;
                            cal[idx, 1] += block[5 * row + 3] << 8;
                            cal[idx, 1] += block[5 * row + 4];
                        }
                    }
                }

                // The trailing settings follow channel 1's last CRC at 5234. The mode digit is at
                // 5236, the two-digit averaging level at 5238, the addresses at 5241 and 5245, and
                // the temperature source digit at 5249. That digit is stored one higher, so '0'
                // becomes 1.
                mode = (byte)(buff[5236] - '0');
                AvrgLevel = (byte)parseDigits(buff, 5238, 2);
                Addrs[0] = (byte)parseDigits(buff, 5241, 3);
                Addrs[1] = (byte)parseDigits(buff, 5245, 3);
                TempSource = buff[5249] - '0' + 1;
                // Channel 2 counts as disabled when its tank volume reads zero.
                Channel2Disable = fuelTank[1] == 0;

                // The '#' trailer is checked only after every field is stored, so a bad trailer
                // leaves the new values in place but still reports failure.
                if (buff[5250] != '#')
                    return true;
            }
            catch
            {
                return true;
            }
            finally
            {
                // Runs on every exit, including the early returns inside try, and puts the read
                // timeout back to 300 ms.
                port.ReadTimeout = 300;
            }

            return false;
        }

        public override bool loadFromXML(XmlDocument xml)
        {
            // Expects the root element as the document's second child node, as it is after an XML
            // declaration. Any other root name returns false with nothing changed. Exceptions from
            // missing attributes are not caught, and fields read before that point stay changed.
            XmlNode root = xml.ChildNodes[1];
            if (root.Name != "melmetix-fli-d2")
                return false;

            AvrgLevel = Convert.ToByte(root.Attributes["AvrgLevel"].Value);
            mode = Convert.ToByte(root.Attributes["mode"].Value);
            TempSource = Convert.ToInt16(root.Attributes["TempSource"].Value);

            // Channels and calibration rows are taken by position, not by element name. The root
            // needs at least two children, and each channel at least 500 children carrying x and y
            // attributes.
            for (int ch = 0; ch < 2; ch++)
            {
                XmlNode channel = root.ChildNodes[ch];
                fuelTank[ch] = Convert.ToInt32(channel.Attributes["fuelTank"].Value);
                fuelAlert[ch] = Convert.ToInt32(channel.Attributes["fuelAlert"].Value);
                Addrs[ch] = Convert.ToInt32(channel.Attributes["Address"].Value);

                int[,] cal = ch == 0 ? cal0 : cal1;
                for (int row = 0; row < calRowsCount; row++)
                {
                    cal[row, 0] = Convert.ToInt32(channel.ChildNodes[row].Attributes["x"].Value);
                    cal[row, 1] = Convert.ToInt32(channel.ChildNodes[row].Attributes["y"].Value);
                }
            }

            return true;
        }

        public override bool SaveSettings()
        {
            if (!PortOpen)
                return true;

            // The 4 s timeout covers the reply to the settings command and stays in force while
            // the blocks are programmed.
            port.ReadTimeout = 4000;

            // Builds "$kar-w,", then the tank volumes and alert levels as 5 digits each, the mode
            // digit and a 2-digit averaging level. For example, tanks 99999 and 0, alerts 1000 and
            // 0, mode 2 and level 1 give "$kar-w,99999,00000,01000,00000,2,01" before the optional
            // tail.
            string cmd = "$kar-w,";
            for (int ch = 0; ch < 2; ch++)
                cmd += formatDigits(fuelTank[ch], 5) + ",";
            for (int ch = 0; ch < 2; ch++)
                cmd += formatDigits(fuelAlert[ch], 5) + ",";

            cmd += mode.ToString();
            cmd += ",";
            cmd += formatDigits(AvrgLevel, 2);

            // Modes 2 and 3 add the temperature source as one digit and both addresses as 3
            // digits. The digit is sent one lower than the field, so TempSource 1 sends '0', which
            // reverses what GetSettings does.
            if (mode == 2 || mode == 3)
            {
                cmd += ",";
                cmd += ((TempSource - 1) % 10).ToString();
                cmd += ",";
                cmd += formatDigits(Addrs[0], 3);
                cmd += ",";
                cmd += formatDigits(Addrs[1], 3);
            }
            cmd += "#";

            try
            {
                port.ReadExisting();
                port.WriteLine(cmd);
                string answer = port.ReadLine();
                // The settings count as accepted only if the reply line contains the
                // acknowledgement text; otherwise the tables are not sent.
                if (answer.IndexOf("$kar-d2,w#") == -1)
                    return true;
            }
            catch
            {
                return true;
            }

            // The tables follow the settings as 2 × 50 blocks of 10 rows, packed in the same
            // 5-byte row layout that GetSettings reads. Only the low 16 bits of a level and the
            // low 24 bits of a fuel value survive.
            for (int ch = 0; ch < 2; ch++)
            {
                int[,] cal = ch == 0 ? cal0 : cal1;
                for (int blk = 0; blk < 50; blk++)
                {
                    byte[] block = new byte[50];
                    for (int row = 0; row < 10; row++)
                    {
                        int idx = blk * 10 + row;
                        block[row * 5] = (byte)(cal[idx, 0] >> 8);
                        block[row * 5 + 1] = (byte)cal[idx, 0];
                        block[row * 5 + 2] = (byte)(cal[idx, 1] >> 16);
                        block[row * 5 + 3] = (byte)(cal[idx, 1] >> 8);
                        block[row * 5 + 4] = (byte)cal[idx, 1];
                    }

                    bool ok = false;
                    // At most two tries per block; a read timeout fails the try. The 200 ms sleep
                    // sits in the for-iterator, so it also runs after a success: 100 blocks take
                    // at least 20 s.
                    for (int attempt = 1; !ok && attempt < 3; attempt++, System.Threading.Thread.Sleep(200))
                        try { ok = programmBlock(ch, blk, block); } catch { ok = false; }

                    // A block that fails both tries ends the transfer, and blocks already sent are
                    // not undone.
                    if (!ok)
                        return true;
                }
            }

            port.ReadTimeout = 300;
            return false;
        }

        /// <summary>
        /// Clears both tables and sets row 1 to (4096, 4096), a two-point line over the full level
        /// range, then writes to the device at once; returns true when the write succeeded.
        /// </summary>
        public override bool saveDefaultSettings()
        {
            for (int i = 0; i < calRowsCount; i++)
            {
                cal0[i, 0] = 0;
                cal0[i, 1] = 0;
                cal1[i, 0] = 0;
                cal1[i, 1] = 0;
            }

            cal0[1, 0] = max_input_levl;
            cal0[1, 1] = max_input_levl;
            cal1[1, 0] = max_input_levl;
            cal1[1, 1] = max_input_levl;
            Addrs[0] = 1;
            Addrs[1] = 2;
            AvrgLevel = 1;
            fuelTank[0] = fuelTank[1] = max_ouput_fuel;
            fuelAlert[0] = fuelAlert[1] = 1000;
            // Mode 2 makes SaveSettings include the temperature source and the addresses 1 and 2
            // in its command. Tanks go out as 99999 and alerts as 01000.
            mode = 2;
            TempSource = 1;
            return !SaveSettings();
        }

        private bool programmBlock(int ch, int blk, byte[] buff)
        {
            // The 60-byte packet is "$kar-", the channel as an ASCII digit, ',', the block index
            // as one raw byte (0..49), the 50 data bytes at 8..57, their CRC at 58 and '#' at 59.
            byte[] packet = new byte[60];
            byte[] answer = new byte[13];

            packet[0] = (byte)'$';
            packet[1] = (byte)'k';
            packet[2] = (byte)'a';
            packet[3] = (byte)'r';
            packet[4] = (byte)'-';
            packet[5] = (byte)('0' + ch);
            packet[6] = (byte)',';
            packet[7] = (byte)blk;
            Buffer.BlockCopy(buff, 0, packet, 8, buff.Length);
            packet[58] = Crc8.gen(buff, 0, -1);
            packet[59] = (byte)'#';

            // Leftover input is flushed so that the read below takes this block's reply.
            // Exceptions from Write, or a Read timeout, propagate to SaveSettings, whose retry
            // loop counts them as a failed try.
            port.ReadExisting();
            port.WriteTimeout = 3000;
            port.Write(packet, 0, packet.Length);
            port.ReadTimeout = 3000;
            // Waits up to 3 s for at most 12 reply bytes; the method returns true once Read
            // returns.
            port.Read(answer, 0, 12);

            return true;
        }

        public override XmlDocument saveToXML()
        {
            XmlDocument doc = new XmlDocument();
            // Builds the shape that loadFromXML reads. The root carries mode, AvrgLevel and
            // TempSource attributes. Below it are channel-0 and channel-1 elements with fuelTank,
            // fuelAlert and Address attributes, each holding 500 cal children with x and y.
            XmlElement root = doc.CreateElement("melmetix-fli-d2");

            XmlAttribute modeAttr = doc.CreateAttribute("mode");
            modeAttr.Value = mode.ToString();
            XmlAttribute avrgAttr = doc.CreateAttribute("AvrgLevel");
            avrgAttr.Value = AvrgLevel.ToString();
            XmlAttribute tempAttr = doc.CreateAttribute("TempSource");
            tempAttr.Value = TempSource.ToString();

            for (int ch = 0; ch < 2; ch++)
            {
                XmlElement channel = doc.CreateElement("channel-" + ch.ToString());

                XmlAttribute tankAttr = doc.CreateAttribute("fuelTank");
                tankAttr.Value = fuelTank[ch].ToString();
                channel.Attributes.Append(tankAttr);

                XmlAttribute alertAttr = doc.CreateAttribute("fuelAlert");
                alertAttr.Value = fuelAlert[ch].ToString();
                channel.Attributes.Append(alertAttr);

                XmlAttribute addrAttr = doc.CreateAttribute("Address");
                addrAttr.Value = Addrs[ch].ToString();
                channel.Attributes.Append(addrAttr);

                int[,] cal = ch == 0 ? cal0 : cal1;
                for (int row = 0; row < calRowsCount; row++)
                {
                    XmlElement cell = doc.CreateElement("cal");
                    XmlAttribute x = doc.CreateAttribute("x");
                    x.Value = cal[row, 0].ToString();
                    XmlAttribute y = doc.CreateAttribute("y");
                    y.Value = cal[row, 1].ToString();
                    cell.Attributes.Append(x);
                    cell.Attributes.Append(y);
                    channel.AppendChild(cell);
                }

                root.AppendChild(channel);
            }

            // The root attributes are appended after the channels; loadFromXML looks them up by
            // name, so their order does not matter.
            root.Attributes.Append(modeAttr);
            root.Attributes.Append(avrgAttr);
            root.Attributes.Append(tempAttr);
            doc.AppendChild(root);
            return doc;
        }

        public override checkCellTableResult checkCalCellValue(string input, string output)
        {
            // The fuel value (output) is checked when given, and the level (input) only when
            // output is null. Both null sets the fill-in-the-field error. The limits are 0 to
            // 99999 for fuel and 0 to 4096 for level, so "5000" fails as a level but passes as
            // fuel.
            checkCellTableResult result = new checkCellTableResult();

            if (input == null && output == null)
            {
                result.errorText = "Заполните поле";
                result.haveError = true;
            }

            if (output != null)
            {
                int parsed;
                // Only whole numbers pass TryParse, so "12.5" is rejected as a fuel value even
                // though the range check below converts to float.
                if (!int.TryParse(output, out parsed))
                {
                    result.errorText = "Не правильный тип данных - значение топлива в литрах";
                    result.haveError = true;
                }
                else if (!string.IsNullOrEmpty(output))
                {
                    float value = Convert.ToSingle(output);
                    if (value < 0f || value > max_ouput_fuel)
                    {
                        result.errorText = "Значение уровня топлива должно быть в диапазоне от 0 до " + max_ouput_fuel.ToString() + " л.";
                        result.haveError = true;
                    }
                }
            }
            else if (input != null)
            {
                int parsed;
                if (!int.TryParse(input, out parsed))
                {
                    result.errorText = "Не правильный тип данных, значение относительного уровня должно быть целым числом";
                    result.haveError = true;
                }
                else if (!string.IsNullOrEmpty(input))
                {
                    int value = Convert.ToInt32(input);
                    if (value < 0 || value > max_input_levl)
                    {
                        result.errorText = "Значение уровня должно быть в диапазоне от 0 до " + max_input_levl.ToString();
                        result.haveError = true;
                    }
                }
            }

            return result;
        }
    }
}
