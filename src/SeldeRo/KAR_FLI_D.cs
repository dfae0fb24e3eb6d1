/*
 * Drives a two-channel fuel level indicator over a serial port with short text commands, and keeps
 * its settings in the shared fields of FuelIndicator. getFuel polls live readings, GetSettings
 * reads the whole configuration, and SaveSettings writes it back as three or four separate command
 * packets. Values are read from replies at fixed character offsets. loadFromXML and saveToXML move
 * the same fields to and from an XmlDocument without touching the port. Every port method uses the
 * inverted base-class convention: true means failure and false means success. A closed port counts
 * as failure.
 */
using System;
using System.Linq;
using System.IO.Ports;
using System.Xml;
using System.Globalization;

namespace SeldeRo
{
    public class KAR_FLI_D : FuelIndicator
    {
        /// <summary>
        /// Takes a port that is assumed to be usable. PortOpen is set without checking the port, so
        /// the first failed read or write surfaces as an exception or an error result in the port
        /// methods.
        /// </summary>
        public KAR_FLI_D(SerialPort p)
        {
            port = p;
            PortOpen = true;
            
            // Twenty rows matches the size of cal0 and cal1 in the base class. The XML loader and
            // the wire parsers index those rows directly.
            calRowsCount = 20;
            diffMode = false;

            max_input_freq = 0;
            max_input_volt = 0;
            // 4096 is the top of the input level range. checkCalCellValue enforces it, and
            // saveDefaultSettings uses it as the second calibration point.
            max_input_levl = 4096;

            max_ouput_fuel = 9999;
            max_avrg_level = 9;

            support_modes = new int[2] { 2, 3 };
            support_savemodes = new int[1] { 0 };
            support_tempsensors = new int[2] { 1, 2};
            support_tank_modes = new int[2][]{ new int[2] { 2, 3 }, new int[2] { 2, 3 } };
        }

        public override bool loadFromXML(XmlDocument xml)
        {
            // Reads the second top-level node as the settings root. Two root names are accepted,
            // and any other name returns false with no fields changed.
            if (xml.ChildNodes[1].Name == "melmetix-fli-a")
            {

                // A missing attribute makes .Value throw on null, so a malformed file aborts
                // partway, leaving the fields already assigned changed.
                AvrgLevel = Convert.ToByte(xml.ChildNodes[1].Attributes["AvrgLevel"].Value);
                mode = Convert.ToByte(xml.ChildNodes[1].Attributes["mode"].Value);

                // Channels are taken by position (first and second child), not by the element
                // names that saveToXML writes.
                for (int t = 0; t < 2; t++)
                {
                    XmlNode channel = xml.ChildNodes[1].ChildNodes[t];
                    fuelTank[t] = Convert.ToInt32(channel.Attributes["fuelTank"].Value);
                    fuelAlert[t] = Convert.ToInt32(channel.Attributes["fuelAlert"].Value);
                    koef_anal[t] = Convert.ToSingle(channel.Attributes["koefAnal"].Value);
                    koef_freq[t] = Convert.ToSingle(channel.Attributes["koefFreq"].Value);

                    // This branch reads as many calibration rows as the channel has children,
                    // while the other branch reads exactly calRowsCount rows.
                    for (int i = 0; i < channel.ChildNodes.Count; i++)
                        if (t == 0)
                        {
                            cal0[i, 0] = Convert.ToInt32(channel.ChildNodes[i].Attributes["x"].Value);
                            cal0[i, 1] = Convert.ToInt32(channel.ChildNodes[i].Attributes["y"].Value);
                        }
                        else if (t == 1)
                        {
                            cal1[i, 0] = Convert.ToInt32(channel.ChildNodes[i].Attributes["x"].Value);
                            cal1[i, 1] = Convert.ToInt32(channel.ChildNodes[i].Attributes["y"].Value);
                        }
                }
                return true;
            }
            else if (xml.ChildNodes[1].Name == "melmetix-fli-d")
            {
                AvrgLevel = Convert.ToByte(xml.ChildNodes[1].Attributes["AvrgLevel"].Value);
                mode = Convert.ToByte(xml.ChildNodes[1].Attributes["mode"].Value);

                // Only this branch reads TempSource and channel addresses. In the other branch
                // those fields keep their previous values.
                TempSource = Convert.ToInt16(xml.ChildNodes[1].Attributes["TempSource"].Value);

                for (int t = 0; t < 2; t++)
                {
                    XmlNode channel = xml.ChildNodes[1].ChildNodes[t];
                    fuelTank[t] = Convert.ToInt32(channel.Attributes["fuelTank"].Value);
                    fuelAlert[t] = Convert.ToInt32(channel.Attributes["fuelAlert"].Value);
                    Addrs[t] = Convert.ToInt32(channel.Attributes["Address"].Value);

                    for (int i = 0; i < calRowsCount; i++)
                        if (t == 0)
                        {
                            cal0[i, 0] = Convert.ToInt32(channel.ChildNodes[i].Attributes["x"].Value);
                            cal0[i, 1] = Convert.ToInt32(channel.ChildNodes[i].Attributes["y"].Value);
                        }
                        else if (t == 1)
                        {
                            cal1[i, 0] = Convert.ToInt32(channel.ChildNodes[i].Attributes["x"].Value);
                            cal1[i, 1] = Convert.ToInt32(channel.ChildNodes[i].Attributes["y"].Value);
                        }
                }
                return true;
            }
            else
                return false;
        }

        public override XmlDocument saveToXML()
        {
            XmlDocument doc = new XmlDocument();
            // The output always uses the second root name, so a file loaded from the first format
            // is written back in this format without koefAnal or koefFreq.
            XmlElement root = doc.CreateElement("melmetix-fli-d");
            XmlAttribute att_m = doc.CreateAttribute("mode");
            att_m.Value = mode.ToString();
            XmlAttribute att_l = doc.CreateAttribute("AvrgLevel");
            att_l.Value = AvrgLevel.ToString();
            XmlAttribute att_t = doc.CreateAttribute("TempSource");
            att_t.Value = TempSource.ToString();

            // Each channel becomes an element named channel-0 or channel-1 carrying tank volume,
            // alert threshold and address. Calibration rows follow as children.
            for (int t = 0; t < 2; t++)
            {
                XmlElement ch = doc.CreateElement("channel-" + t.ToString());
                XmlAttribute att_ft = doc.CreateAttribute("fuelTank");
                att_ft.Value = fuelTank[t].ToString();
                ch.Attributes.Append(att_ft);
                XmlAttribute att_fa = doc.CreateAttribute("fuelAlert");
                att_fa.Value = fuelAlert[t].ToString();
                ch.Attributes.Append(att_fa);
                XmlAttribute att_adr = doc.CreateAttribute("Address");
                att_adr.Value = Addrs[t].ToString();
                ch.Attributes.Append(att_adr);

                // Writes a fixed 20 rows per channel, the same count the loader's second branch
                // reads back through calRowsCount.
                for (int i = 0; i < 20; i++)
                {
                    XmlElement cal = doc.CreateElement("cal");
                    XmlAttribute att_x = doc.CreateAttribute("x");
                    att_x.Value = t == 0 ? cal0[i, 0].ToString() : cal1[i, 0].ToString();
                    XmlAttribute att_y = doc.CreateAttribute("y");
                    att_y.Value = t == 0 ? cal0[i, 1].ToString() : cal1[i, 1].ToString();
                    cal.Attributes.Append(att_x);
                    cal.Attributes.Append(att_y);
                    ch.AppendChild(cal);
                }

                root.AppendChild(ch);
            }
            
            // Root attributes are attached after the children are built. Order does not matter
            // here because all of them were created earlier.
            root.Attributes.Append(att_m);
            root.Attributes.Append(att_l);
            root.Attributes.Append(att_t);
            doc.AppendChild(root);

            return doc;
        }

        public override bool getFuel()
        {
            // A closed port reports failure (true) without sending anything.
            if (!PortOpen)
                return true;
            try
            {
                port.WriteLine("$kar-v#");
                string answer = port.ReadLine();
                // Two reply layouts are recognised by fixed character positions. The plain one
                // carries fuel, frequency and voltage as 5-character fields starting at 7, 13, 19,
                // 25, 31 and 37, each after a separator.
                if (answer[0] == '$' && answer[5] == 'v')
                {
                    fuel[0] = Convert.ToInt16(answer.Substring(7, 5));
                    fuel[1] = Convert.ToInt16(answer.Substring(13, 5));
                    freq_value[0] = Convert.ToInt16(answer.Substring(19, 5));
                    freq_value[1] = Convert.ToInt16(answer.Substring(25, 5));
                    
                    // The device sends voltage as an integer in thousandths: "12345" becomes
                    // 12.345.
                    volt_value[0] = Convert.ToSingle(answer.Substring(31, 5)) / 1000;
                    volt_value[1] = Convert.ToSingle(answer.Substring(37, 5)) / 1000;
                }
                else if (answer[0] == '$' && answer[5] == 'd' && answer[7] == 'v')
                {
                    fuel[0] = Convert.ToInt16(answer.Substring(9, 5));
                    fuel[1] = Convert.ToInt16(answer.Substring(15, 5));
                    freq_value[0] = Convert.ToInt16(answer.Substring(21, 5));
                    freq_value[1] = Convert.ToInt16(answer.Substring(27, 5));

                    temp_value[0] = Convert.ToInt16(answer.Substring(33, 4));
                    temp_value[1] = Convert.ToInt16(answer.Substring(38, 4));
                }
                else
                {
                    // A reply that matches neither prefix is a failed read.
                    ErrorRead++;
                    return true;
                }
            }
            catch
            {
                // A short reply (index out of range) or an unparsable field lands here and counts
                // as one more failed read. Callers can compare ErrorRead with ErrorReadThreshold.
                ErrorRead++;
                return true;
            }
            // A successful parse clears the consecutive-failure counter.
            ErrorRead = 0;
            return false;
        }

        public override bool SaveSettings()
        {
            if (!PortOpen)
                return true;
            bool error = false;
            // Writes get a 4-second reply timeout. It is set back to 300 ms at the end, so an
            // early return would leave the longer value in place.
            port.ReadTimeout = 4000;
            string sets = "$kar-0,";
            for (int i = 0; i < 20; i++)
            {
                int x = cal0[i, 0];
                int y = cal0[i, 1];
                // Each value is sent as exactly five decimal digits taken by division and modulo.
                // For example, x = 4096 gives "04096", and any digits above the fifth are dropped.
                sets += (x / 10000 % 10).ToString();
                sets += (x / 1000 % 10).ToString();
                sets += (x / 100 % 10).ToString();
                sets += (x / 10 % 10).ToString();
                sets += (x / 1 % 10).ToString();
                sets += ":";
                sets += (y / 10000 % 10).ToString();
                sets += (y / 1000 % 10).ToString();
                sets += (y / 100 % 10).ToString();
                sets += (y / 10 % 10).ToString();
                sets += (y / 1 % 10).ToString();
                // Rows are separated by "|" and the last row ends with "#". That gives 20 rows of
                // "xxxxx:yyyyy" in one line.
                sets += (i != 19) ? "|" : "#";
            }
            try
            {
                // Unread bytes are discarded first so the following ReadLine sees only the reply
                // to this packet.
                port.ReadExisting();
                port.WriteLine(sets);
                string answer = port.ReadLine();
                // Either acknowledgment form is accepted, matching the two reply layouts the
                // device can use.
                if (answer.IndexOf("$kar-0#") == -1 && answer.IndexOf("$kar-d,0#") == -1)
                    error = true;
            }
            catch
            {
                // A failure only sets the flag, and the remaining packets are still sent. The
                // method reports failure if any one of them failed.
                error = true;
            }
            
            sets = "$kar-1,";
            for (int i = 0; i < 20; i++)
            {
                int x = cal1[i, 0];
                int y = cal1[i, 1];
                sets += (x / 10000 % 10).ToString();
                sets += (x / 1000 % 10).ToString();
                sets += (x / 100 % 10).ToString();
                sets += (x / 10 % 10).ToString();
                sets += (x / 1 % 10).ToString();
                sets += ":";
                sets += (y / 10000 % 10).ToString();
                sets += (y / 1000 % 10).ToString();
                sets += (y / 100 % 10).ToString();
                sets += (y / 10 % 10).ToString();
                sets += (y / 1 % 10).ToString();
                sets += (i != 19) ? "|" : "#";
            }
            try
            {
                port.ReadExisting();
                port.WriteLine(sets);
                string answer = port.ReadLine();
                if (answer.IndexOf("$kar-1#") == -1 && answer.IndexOf("$kar-d,1#") == -1)
                    error = true;
            }
            catch
            {
                error = true;
            }

            // Builds the general settings packet. Tank volumes and alert thresholds go as four
            // digits each, then mode, then a two-digit averaging level. For example, tanks
            // 9999/9999, alerts 1000/1000, mode 2, AvrgLevel 1, TempSource 1 and Addrs 1/2 give
            // "$kar-w,9999,9999,1000,1000,2,01,0,001,002#".
            sets = "$kar-w,";
            for (int i = 0; i < 2; i++)
            {
                int x = fuelTank[i];
                sets += (x / 1000 % 10).ToString();
                sets += (x / 100 % 10).ToString();
                sets += (x / 10 % 10).ToString();
                sets += (x / 1 % 10).ToString();
                sets += ",";
            }
            for (int i = 0; i < 2; i++)
            {
                int x = fuelAlert[i];
                sets += (x / 1000 % 10).ToString();
                sets += (x / 100 % 10).ToString();
                sets += (x / 10 % 10).ToString();
                sets += (x / 1 % 10).ToString();
                sets += ",";
            }
            sets += mode.ToString();
            sets += ",";
            sets += (AvrgLevel / 10 % 10).ToString();
            sets += (AvrgLevel / 1 % 10).ToString();

            // Only modes 2 and 3 append the temperature source and the two three-digit addresses.
            if (mode == 2 || mode == 3)
            {
                sets += ",";
                // The device counts temperature sources from 0, so the stored value is lowered by
                // one here and raised by one again in GetSettings.
                sets += ((TempSource - 1) % 10).ToString();
                sets += ",";
                sets += (Addrs[0] / 100 % 10).ToString();
                sets += (Addrs[0] / 10 % 10).ToString();
                sets += (Addrs[0] / 1 % 10).ToString();
                sets += ",";
                sets += (Addrs[1] / 100 % 10).ToString();
                sets += (Addrs[1] / 10 % 10).ToString();
                sets += (Addrs[1] / 1 % 10).ToString();
            }
            sets += "#";
            try
            {
                port.ReadExisting();
                port.WriteLine(sets);
                string answer = port.ReadLine();
                if (answer.IndexOf("$kar-w#") == -1 && answer.IndexOf("$kar-d,w#") == -1)
                    error = true;
            }
            catch
            {
                error = true;
            }

            // The coefficient packet is sent only in modes 0 and 1.
            if (mode == 0 || mode == 1)
            {
                sets = "$kar-k,";
                // Formats as "00.000", so 1.5 becomes "01.500". Replace turns a comma decimal
                // separator from the current culture into the dot the device expects.
                sets += koef_anal[0].ToString("00.000").Replace(",", ".") +  ",";
                sets += koef_anal[1].ToString("00.000").Replace(",", ".") + ",";
                sets += koef_freq[0].ToString("00.000").Replace(",", ".")  + ",";
                sets += koef_freq[1].ToString("00.000").Replace(",", ".") + "#";
                try
                {
                    port.ReadExisting();
                    port.WriteLine(sets);
                    string answer = port.ReadLine();
                    if (answer.IndexOf("$kar-k#") == -1)
                        error = true;
                }
                catch
                {
                    error = true;
                }
            }
            port.ReadTimeout = 300;
            return error;
        }

        /// <summary>
        /// Resets the tables and settings in memory and then writes them to the device. Returns
        /// true when the write succeeded and false when it failed.
        /// </summary>
        public override bool saveDefaultSettings()
        {
            // All rows are zeroed, then row 1 is set to (max_input_levl, max_input_levl). Row 0
            // stays at (0, 0).
            for (int i = 0; i < calRowsCount; i++)
            {
                cal0[i, 0] = 0;
                cal0[i, 1] = 0;
                cal1[i, 0] = 0;
                cal1[i, 1] = 0;
            }

            cal0[1, 0] = max_input_levl; cal0[1, 1] = max_input_levl;
            cal1[1, 0] = max_input_levl; cal1[1, 1] = max_input_levl;

            // The fields must be set before SaveSettings, because it builds its packets from them.
            Addrs[0] = 1; Addrs[1] = 2;
            AvrgLevel = 1;
            fuelTank[0] = fuelTank[1] = max_ouput_fuel;
            fuelAlert[0] = fuelAlert[1] = 1000;
            mode = 2;
            TempSource = 1;

            return !SaveSettings();
        }

        public override bool GetSettings()
        {
            if (!PortOpen) return true;
            // Stale input is flushed before the request so the reply line belongs to it.
            port.ReadExisting();
            port.WriteLine("$kar-r#");
            port.ReadTimeout = 4000;
            try
            {
                string answ = port.ReadLine();
                // The long 4-second timeout applies only to this one large reply. Afterwards it
                // drops to 500 ms, which differs from the 300 ms SaveSettings leaves.
                port.ReadTimeout = 500;
                // In the first layout the coefficients come as 6-character fields parsed with
                // en-US so "." is the decimal point. Tank and alert values are 4-character fields
                // at 35, 40, 45 and 50.
                if (answ[0] == '$' && answ[5] == 'r')
                {
                    koef_anal[0] = Convert.ToSingle(answ.Substring(7, 6), new CultureInfo("en-US"));
                    koef_anal[1] = Convert.ToSingle(answ.Substring(14, 6), new CultureInfo("en-US"));
                    koef_freq[0] = Convert.ToSingle(answ.Substring(21, 6), new CultureInfo("en-US"));
                    koef_freq[1] = Convert.ToSingle(answ.Substring(28, 6), new CultureInfo("en-US"));
                    fuelTank[0] = Convert.ToInt16(answ.Substring(35, 4));
                    fuelTank[1] = Convert.ToInt16(answ.Substring(40, 4));
                    fuelAlert[0] = Convert.ToInt16(answ.Substring(45, 4));
                    fuelAlert[1] = Convert.ToInt16(answ.Substring(50, 4));
                    for (int i = 0; i < 20; i++)
                    {
                        // Each calibration row takes 12 characters ("xxxxx:yyyyy" plus a
                        // separator). Row i of the first table starts at 55 + 12i, so row 19
                        // starts at 283 and the second table begins at 295 = 55 + 240.
                        cal0[i, 0] = Convert.ToInt16(answ.Substring(55 + (i * 12), 5));
                        cal0[i, 1] = Convert.ToInt16(answ.Substring(61 + (i * 12), 5));
                    }
                    for (int i = 0; i < 20; i++)
                    {
                        cal1[i, 0] = Convert.ToInt16(answ.Substring(295  + (i * 12), 5));
                        cal1[i, 1] = Convert.ToInt16(answ.Substring(301  + (i * 12), 5));
                    }

                    // Mode is the single character right after the second table, at 295 + 240 =
                    // 535, and the two-digit averaging level follows at 537.
                    mode = Convert.ToByte(answ.Substring(535, 1));

                    AvrgLevel = Convert.ToByte(answ.Substring(537, 2));

                    // A zero volume for the second tank is treated as that channel being switched
                    // off.
                    Channel2Disable = fuelTank[1] == 0;
                }
                else if (answ[0] == '$' && answ[5] == 'd' && answ[7] == 'r')
                {
                    // The second layout has no coefficients, so the tables start at 29 and 269.
                    // Mode, averaging level, the two 3-digit addresses and the temperature source
                    // follow at 509, 511, 514, 518 and 522.
                    fuelTank[0] = Convert.ToInt16(answ.Substring(9, 4));
                    fuelTank[1] = Convert.ToInt16(answ.Substring(14, 4));
                    fuelAlert[0] = Convert.ToInt16(answ.Substring(19, 4));
                    fuelAlert[1] = Convert.ToInt16(answ.Substring(24, 4));

                    for (int i = 0; i < 20; i++)
                    {
                        cal0[i, 0] = Convert.ToInt16(answ.Substring(29 + (i * 12), 5));
                        cal0[i, 1] =Convert.ToInt16(answ.Substring(35 + (i * 12), 5));
                    }
                    for (int i = 0; i < 20; i++)
                    {
                        cal1[i, 0] = Convert.ToInt16(answ.Substring(269 + (i * 12), 5));
                        cal1[i, 1] = Convert.ToInt16(answ.Substring(275 + (i * 12), 5));
                    }

                    mode = Convert.ToByte(answ.Substring(509, 1));

                    AvrgLevel = Convert.ToByte(answ.Substring(511, 2));

                    Addrs[0] = Convert.ToInt16(answ.Substring(514, 3));
                    Addrs[1] = Convert.ToInt16(answ.Substring(518, 3));

                    // Adds one to undo the zero-based numbering sent by SaveSettings.
                    TempSource = Convert.ToInt16(answ.Substring(522, 1)) + 1;

                    Channel2Disable = fuelTank[1] == 0;
                }
                else
                    return true;
            }
            catch
            {
                // A timeout or an unparsable field restores the short timeout and reports failure.
                // Fields parsed before the error keep their new values.
                port.ReadTimeout = 500;
                return true;
            }
            return false;
        }

        public override checkCellTableResult checkCalCellValue(string input, string output)
        {
            checkCellTableResult error = new checkCellTableResult();
            // Both cells empty is reported as an error. No other check runs afterwards because
            // both branches below need a non-null value.
            if (input == null && output == null)
            {
                error.errorText = "Заполните поле";
                error.haveError = true;
            }

            // When an output value is given it is the only thing checked, and the input is
            // ignored.
            if (output != null)
            {
                int res = 0;
                // TryParse fails on an empty string, so the empty check below always passes once
                // parsing has succeeded.
                if (!int.TryParse(output, out res))
                {
                    error.errorText = "Не правильный тип данных - значение топлива в литрах";
                    error.haveError = true;
                }
                else
                {
                    if (!String.IsNullOrEmpty(output))
                    {
                        float value = Convert.ToSingle(output);
                        // The output must lie in 0..max_ouput_fuel, for example 0..9999 for this
                        // device.
                        if (value < 0 || value > max_ouput_fuel)
                        {
                            error.errorText = "Значение уровня топлива должно быть в диапазоне от 0 до " + max_ouput_fuel.ToString();
                            error.haveError = true;
                        }
                    }
                }
            }
            else
                if (input != null)
            {
                int res = 0;
                if (!int.TryParse(input, out res))
                {
                    error.errorText = "Не правильный тип данных, значение относительного уровня должно быть целым числом";
                    error.haveError = true;
                }
                else
                {
                    if (!String.IsNullOrEmpty(input))
                    {
                        int level = Convert.ToInt32(input);
                        // The input must lie in 0..max_input_levl, so "5000" is rejected because
                        // it is above 4096.
                        if (level < 0 || level > max_input_levl)
                        {
                            error.errorText = "Значение уровня должно быть в диапазоне от 0 до " + max_input_levl.ToString();
                            error.haveError = true;
                        }
                    }
                }
            }
            return error;
        }
    }
}
