/*
 * Talks to a two-channel fuel level indicator over a serial port, using text commands that start
 * with "$kar-" and end with '#', and stores the same settings in XML. getFuel polls the current
 * readings. GetSettings reads the whole configuration into inherited fields: the calibration
 * tables cal0/cal1, tank volumes, alert levels, coefficients, mode and averaging. SaveSettings
 * writes those fields back in several commands, and saveDefaultSettings fills them with defaults
 * and then calls SaveSettings. The device methods return false on success and true on failure.
 * Device replies come in a plain form and a form with "d," after the prefix, which parse into
 * different field sets. checkCalCellValue checks calibration entries against the limits set in the
 * constructor.
 */
using System;
using System.Linq;
using System.IO.Ports;
using System.Windows.Forms;
using System.Xml;

namespace SeldeRo
{
    public class KAR_FLI_AF : FuelIndicator
    {
       
        #region Public Metods

        /// <summary>
        /// Sets PortOpen to true without opening or checking the port, so every device method
        /// attempts I/O. The limits set here are used by checkCalCellValue and saveDefaultSettings:
        /// 2300 Hz, 10.5 V, fuel up to 9999, average level up to 99. Modes 0 and 1 are listed as
        /// supported, matching the two input kinds checkCalCellValue checks.
        /// </summary>
        public KAR_FLI_AF(SerialPort p)
        {
            port = p;
            PortOpen = true;
            calRowsCount = 20;
            max_input_freq = 2300;
            max_input_volt = 10.5f;
            max_input_levl = 0;
            max_ouput_fuel = 9999;
            max_avrg_level = 99;
            support_modes = new int[] { 0, 1 };
            support_savemodes = new int[] { 0 };
            support_tempsensors = new int[] { 0 };
            support_tank_modes = new int[][] {new int[] { 0, 1 },new int[] { 0, 1 }};
        }

        #region xml save/load

        /// <summary>
        /// Builds a document whose single root, "melmetix-fli-a", carries mode and AvrgLevel, with
        /// channel-0 and channel-1 elements below it. Each channel holds its tank volume, alert
        /// level, both coefficients and twenty x/y calibration rows. Values are written with
        /// culture-dependent ToString, which loadFromXML reads back with Convert.ToSingle under the
        /// same culture. No declaration is added, so the root is the document's first child.
        /// </summary>
        public override XmlDocument saveToXML()
        {
            XmlDocument document = new XmlDocument();
            XmlElement el = document.CreateElement("melmetix-fli-a");
            XmlAttribute attr_mode = document.CreateAttribute("mode");
            attr_mode.Value = mode.ToString();
            XmlAttribute attr_avrg = document.CreateAttribute("AvrgLevel");
            attr_avrg.Value = AvrgLevel.ToString();
            // j picks the channel: channel 0 takes its rows from cal0 and channel 1 from cal1.
            for (int j = 0; j < 2; j++)
            {
                XmlElement chel = document.CreateElement("channel-" + j.ToString());
                XmlAttribute attr_tank = document.CreateAttribute("fuelTank");
                attr_tank.Value = fuelTank[j].ToString();
                chel.Attributes.Append(attr_tank);
                XmlAttribute attr_alert = document.CreateAttribute("fuelAlert");
                attr_alert.Value = fuelAlert[j].ToString();
                chel.Attributes.Append(attr_alert);
                XmlAttribute attr_koef_anal = document.CreateAttribute("koefAnal");
                attr_koef_anal.Value = koef_anal[j].ToString();
                chel.Attributes.Append(attr_koef_anal);
                XmlAttribute attr_koef_freq = document.CreateAttribute("koefFreq");
                attr_koef_freq.Value = koef_freq[j].ToString();
                chel.Attributes.Append(attr_koef_freq);
                // Writes exactly 20 rows, the same count as calRowsCount set in the constructor.
                for (int i = 0; i < 20; i++)
                {
                    XmlElement iel = document.CreateElement("cal");
                    XmlAttribute attr_calx = document.CreateAttribute("x");
                    attr_calx.Value = (j == 0) ? cal0[i, 0].ToString() : cal1[i, 0].ToString();
                    XmlAttribute attr_caly = document.CreateAttribute("y");
                    attr_caly.Value = (j == 0) ? cal0[i, 1].ToString() : cal1[i, 1].ToString();
                    iel.Attributes.Append(attr_calx);
                    iel.Attributes.Append(attr_caly);
                    chel.AppendChild(iel);
                }
                el.AppendChild(chel);
            }
            el.Attributes.Append(attr_mode);
            el.Attributes.Append(attr_avrg);
            document.AppendChild(el);
            return document;
        }

        /// <summary>
        /// Takes the root from the document's second child node (index 1), so one node, such as an
        /// XML declaration, must come before it. Returns true for either known root name and false
        /// for any other. A missing attribute or an unparsable value throws out of the method
        /// instead of returning false, and fields assigned before the throw keep their new values.
        /// </summary>
        public override bool loadFromXML(XmlDocument xml)
        {
            if (xml.ChildNodes[1].Name == "melmetix-fli-a")
            {
                AvrgLevel = Convert.ToByte(xml.ChildNodes[1].Attributes["AvrgLevel"].Value);
                mode = Convert.ToByte(xml.ChildNodes[1].Attributes["mode"].Value);
                // Channels are taken by position, as the first two children of the root, whatever
                // their element names are.
                for (int j = 0; j < 2; j++)
                {
                    XmlNode chel = xml.ChildNodes[1].ChildNodes[j];
                    fuelTank[j] = Convert.ToInt32(chel.Attributes["fuelTank"].Value);
                    fuelAlert[j] = Convert.ToInt32(chel.Attributes["fuelAlert"].Value);
                    koef_anal[j] = Convert.ToSingle(chel.Attributes["koefAnal"].Value);
                    koef_freq[j] = Convert.ToSingle(chel.Attributes["koefFreq"].Value);
                    // Reads as many rows as the channel element has children, so a file with fewer
                    // than 20 rows leaves the remaining table rows unchanged.
                    for (int i = 0; i < chel.ChildNodes.Count; i++)
                    {
                        if (j == 0) 
                        { 
                            cal0[i, 0] = Convert.ToInt32(chel.ChildNodes[i].Attributes["x"].Value);
                            cal0[i, 1] = Convert.ToInt32(chel.ChildNodes[i].Attributes["y"].Value);
                        }
                        else if (j == 1)
                        {
                            cal1[i, 0] = Convert.ToInt32(chel.ChildNodes[i].Attributes["x"].Value);
                            cal1[i, 1] = Convert.ToInt32(chel.ChildNodes[i].Attributes["y"].Value);
                        }
                    }
                }
                    return true;
            }
            else if (xml.ChildNodes[1].Name == "melmetix-fli-d")
                {
                    // The "-d" root also carries TempSource and an Address per channel but no
                    // coefficients, so koef_anal and koef_freq keep their current values. It reads
                    // exactly 20 rows and throws if a channel has fewer.
                    AvrgLevel = Convert.ToByte(xml.ChildNodes[1].Attributes["AvrgLevel"].Value);
                    mode = Convert.ToByte(xml.ChildNodes[1].Attributes["mode"].Value);
                    TempSource = Convert.ToInt16(xml.ChildNodes[1].Attributes["TempSource"].Value);
                    for (int j = 0; j < 2; j++)
                    {
                        XmlNode chel = xml.ChildNodes[1].ChildNodes[j];
                        fuelTank[j] = Convert.ToInt32(chel.Attributes["fuelTank"].Value);
                        fuelAlert[j] = Convert.ToInt32(chel.Attributes["fuelAlert"].Value);
                        Addrs[j] = Convert.ToInt32(chel.Attributes["Address"].Value);
                        for (int i = 0; i < 20; i++)
                        {
                            if (j == 0)
                            {
                                cal0[i, 0] = Convert.ToInt32(chel.ChildNodes[i].Attributes["x"].Value);
                                cal0[i, 1] = Convert.ToInt32(chel.ChildNodes[i].Attributes["y"].Value);
                            }
                            else if (j == 1)
                            {
                                cal1[i, 0] = Convert.ToInt32(chel.ChildNodes[i].Attributes["x"].Value);
                                cal1[i, 1] = Convert.ToInt32(chel.ChildNodes[i].Attributes["y"].Value);
                            }
                        }
                    }
                    return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Returns false when a reply was parsed and true on any failure. Consecutive failures are
        /// counted in ErrorRead, which a success resets to zero. When PortOpen is false it returns
        /// true without touching ErrorRead.
        /// </summary>
        public override bool getFuel()
        {
            if (!PortOpen) return true;
            else
            {
                try
                {
                    port.WriteLine("$kar-v#");
                    string answ = port.ReadLine();
                    // The reply is sliced at fixed offsets. The plain form starts with the seven
                    // characters "$kar-v,", and each later 5-character field begins 6 characters
                    // after the previous one (5 digits plus a separator), giving 7, 13, 19, 25, 31
                    // and 37. A reply shorter than a checked index throws, and the catch counts it
                    // as a failure.
                    if (((answ[0] == '$') && (answ[5] == 'v')))
                    {
                        fuel[0] = Convert.ToInt16(answ.Substring(7, 5));
                        fuel[1] = Convert.ToInt16(answ.Substring(13, 5));
                        freq_value[0] = Convert.ToInt16(answ.Substring(19, 5));
                        freq_value[1] = Convert.ToInt16(answ.Substring(25, 5));
                        // The voltage fields are integers divided by 1000, so a field "04250"
                        // becomes 4.25.
                        volt_value[0] = Convert.ToSingle(answ.Substring(31, 5)) / 1000;
                        volt_value[1] = Convert.ToSingle(answ.Substring(37, 5)) / 1000;
                    }
                    else if ((answ[0] == '$') && (answ[5] == 'd') && (answ[7] == 'v'))
                    {
                        // The nine-character prefix "$kar-d,v," moves the first field to index 9.
                        // This form carries two 4-character temperature fields instead of
                        // voltages, so volt_value keeps its previous values.
                        fuel[0] = Convert.ToInt16(answ.Substring(9, 5));
                        fuel[1] = Convert.ToInt16(answ.Substring(15, 5));
                        freq_value[0] = Convert.ToInt16(answ.Substring(21, 5));
                        freq_value[1] = Convert.ToInt16(answ.Substring(27, 5));
                        temp_value[0] = Convert.ToInt16(answ.Substring(33, 4));
                        temp_value[1] = Convert.ToInt16(answ.Substring(38, 4));

                    }
                    else
                    {
                        // A reply in neither form counts as a failure and leaves all readings as
                        // they were.
                        ErrorRead++;
                        return true;
                    }

                }
                catch
                {
                    // Timeouts from ReadLine, short replies and non-numeric fields all land here.
                    // Fields parsed before the failure already hold their new values.
                    ErrorRead++;
                    return true;
                }
                ErrorRead = 0;
                return false;
            }
        }

        /// <summary>
        /// Sends up to four commands in order: table 0, table 1, the "w" frame of tanks and alerts,
        /// and the "k" coefficients. Each command runs even if an earlier one failed, and err only
        /// accumulates, so the device may hold a partial update when true is returned. The 4000 ms
        /// timeout covers every acknowledgement. The catches do not exit, so the timeout is always
        /// set back to 300 ms at the end.
        /// </summary>
        public override bool SaveSettings()
        {
            if (!PortOpen) return true;
            else
            {
                bool err = false;
                port.ReadTimeout = 4000;

                // The table frame is twenty "xxxxx:yyyyy" pairs joined by '|' and closed by '#'.
                // Each value is written as exactly five decimal digits with leading zeros, e.g.
                // 2300 becomes "02300", and any digits above the fifth are dropped.
                string str = "$kar-0,";
                
                for (int i = 0; i < 20; i++)
                {
                    int cal_x = cal0[i, 0];
                    int cal_y = cal0[i, 1];

                    str += ((cal_x / 10000) % 10).ToString();
                    str += ((cal_x / 1000) % 10).ToString();
                    str += ((cal_x / 100) % 10).ToString();
                    str += ((cal_x / 10) % 10).ToString();
                    str += ((cal_x / 1) % 10).ToString();
                    str += ":";
                    str += ((cal_y / 10000) % 10).ToString();
                    str += ((cal_y / 1000) % 10).ToString();
                    str += ((cal_y / 100) % 10).ToString();
                    str += ((cal_y / 10) % 10).ToString();
                    str += ((cal_y / 1) % 10).ToString();
                    str += (i != 19) ? "|" : "#";
                }
                try
                {
                    // Discarding pending input first makes ReadLine pick up the reply to this
                    // command rather than leftover data.
                    port.ReadExisting();
                    port.WriteLine(str);
                    string answ = port.ReadLine();
                    // Both the plain and the "d," acknowledgement are accepted, matching the two
                    // reply forms that GetSettings parses.
                    if (answ.IndexOf("$kar-0#") == -1 && answ.IndexOf("$kar-d,0#") == -1) err = true;
                }
                catch
                {
                    err = true;
                }


                // Uses the same encoding for the second table under command code 1.
                str = "$kar-1,";
                for (int i = 0; i < 20; i++)
                {
                    int cal_x = cal1[i, 0];
                    int cal_y = cal1[i, 1];

                    str += ((cal_x / 10000) % 10).ToString();
                    str += ((cal_x / 1000) % 10).ToString();
                    str += ((cal_x / 100) % 10).ToString();
                    str += ((cal_x / 10) % 10).ToString();
                    str += ((cal_x / 1) % 10).ToString();
                    str += ":";
                    str += ((cal_y / 10000) % 10).ToString();
                    str += ((cal_y / 1000) % 10).ToString();
                    str += ((cal_y / 100) % 10).ToString();
                    str += ((cal_y / 10) % 10).ToString();
                    str += ((cal_y / 1) % 10).ToString();
                    str += (i != 19) ? "|" : "#";
                }
                try
                {
                    port.ReadExisting();
                    port.WriteLine(str);
                    string answ = port.ReadLine();
                    if (answ.IndexOf("$kar-1#") == -1 && answ.IndexOf("$kar-d,1#") == -1) err = true;
                }
                catch
                {
                    err = true;
                }


                // Tank volumes and alert levels take four digits each, each followed by a comma,
                // then come the mode and a two-digit AvrgLevel. For example, tanks 9999, alerts
                // 1000, mode 1 and AvrgLevel 1 give "$kar-w,9999,9999,1000,1000,1,01#". Values
                // above 9999 lose their leading digits.
                str = "$kar-w,";
                for (int j = 0; j < 2; j++)
                {
                    int value = fuelTank[j];

                    str += ((value / 1000) % 10).ToString();
                    str += ((value / 100) % 10).ToString();
                    str += ((value / 10) % 10).ToString();
                    str += ((value / 1) % 10).ToString();

                    str += ",";
                }
                for (int j = 0; j < 2; j++)
                {
                    int value = fuelAlert[j];

                    str += ((value / 1000) % 10).ToString();
                    str += ((value / 100) % 10).ToString();
                    str += ((value / 10) % 10).ToString();
                    str += ((value / 1) % 10).ToString();

                    str += ",";
                }

                str += mode.ToString();
                str += ",";

                str += ((AvrgLevel / 10) % 10).ToString();
                str += ((AvrgLevel / 1) % 10).ToString();

                // Modes 2 and 3 add a one-digit TempSource and a three-digit address per channel,
                // the same fields GetSettings reads from the "d," reply.
                if (mode == 2 || mode == 3)
                {
                    str += ",";
                    str += ((TempSource / 1) % 10).ToString();
                    

                    str += ",";
                    str += ((Addrs[0] / 100) % 10).ToString();
                    str += ((Addrs[0] / 10) % 10).ToString();
                    str += ((Addrs[0] / 1) % 10).ToString();

                    str += ",";
                    str += ((Addrs[1] / 100) % 10).ToString();
                    str += ((Addrs[1] / 10) % 10).ToString();
                    str += ((Addrs[1] / 1) % 10).ToString();
                }

                str += "#";


                try
                {
                    port.ReadExisting();
                    port.WriteLine(str);
                    string answ = port.ReadLine();
                    if (answ.IndexOf("$kar-w#") == -1 && answ.IndexOf("$kar-d,w#") == -1) err = true;
                }
                catch
                {
                    err = true;
                }


                // Coefficients are sent only in modes 0 and 1, as "00.000" with any comma replaced
                // by a dot, so the device gets dot decimals in any culture; 10.78 becomes
                // "10.780". Each value is six characters, the width GetSettings reads back.
                if (mode == 0 || mode == 1)
                {

                    str = "$kar-k,";

                    str += koef_anal[0].ToString("00.000").Replace(",", ".") + ",";
                    str += koef_anal[1].ToString("00.000").Replace(",", ".") + ",";
                    
                    str += koef_freq[0].ToString("00.000").Replace(",", ".") + ",";
                    str += koef_freq[1].ToString("00.000").Replace(",", ".") + "#";

                    try
                    {
                        port.ReadExisting();
                        port.WriteLine(str);
                        string answ = port.ReadLine();
                        // Only the plain acknowledgement is accepted for the coefficient frame.
                        if (answ.IndexOf("$kar-k#") == -1) err = true;
                    }
                    catch
                    {
                        err = true;
                    }
                }
                port.ReadTimeout = 300;

                return err;
            }
        }
        /// <summary>
        /// Clears calRowsCount rows of both tables, then sets row 1 to (2300, 2300). Each table
        /// therefore runs from (0,0) to (max_input_freq, max_input_freq) in its first two rows,
        /// with the rest zero. Mode 1 is the frequency input. The fields are set before the write,
        /// so they hold the defaults even when the write fails.
        /// </summary>
        public override bool saveDefaultSettings()
        {
            int i = 0;
            while (i < calRowsCount)
            {
                cal0[i, 0] = 0;
                cal0[i, 1] = 0;
                cal1[i, 0] = 0;
                cal1[i, 1] = 0;
                i++;
            }
            cal0[1, 0] = max_input_freq;
            cal0[1, 1] = max_input_freq;
            cal1[1, 0] = max_input_freq;
            cal1[1, 1] = max_input_freq;
            koef_freq[0] = 1;
            koef_freq[1] = 1;
            koef_anal[0] = 10.78f;
            koef_anal[1] = 10.78f;
            AvrgLevel = 1;
            fuelTank[0] = max_ouput_fuel;
            fuelTank[1] = max_ouput_fuel;
            fuelAlert[0] = 1000;
            fuelAlert[1] = 1000;
            mode = 1;

            // The defaults are pushed to the device; true means they were written.
            return !SaveSettings();
        }

        /// <summary>
        /// Discards pending input, sends "$kar-r#" and waits up to 4000 ms for the long reply.
        /// Right after ReadLine, or in the catch, the timeout drops to 500 ms. Returns false only
        /// when one of the two reply forms was fully parsed.
        /// </summary>
        public override bool GetSettings()
        {
            if (!PortOpen) return true;
            else
            {
                port.ReadExisting();
                port.WriteLine("$kar-r#");
                port.ReadTimeout = 4000;

                try
                {
                    string answ = port.ReadLine();
                    port.ReadTimeout = 500;
                    if (((answ[0] == '$') && (answ[5] == 'r')))
                    {
                        // In the plain form the coefficients are 6-character fields at 7, 14, 21
                        // and 28, parsed with en-US so that dot decimals match what SaveSettings
                        // sends. The tanks are at 35 and 40 and the alerts at 45 and 50.
                        koef_anal[0] = Convert.ToSingle(answ.Substring(7, 6), new System.Globalization.CultureInfo("en-US"));
                        koef_anal[1] = Convert.ToSingle(answ.Substring(14, 6), new System.Globalization.CultureInfo("en-US"));

                        koef_freq[0] = Convert.ToSingle(answ.Substring(21, 6), new System.Globalization.CultureInfo("en-US"));
                        koef_freq[1] = Convert.ToSingle(answ.Substring(28, 6), new System.Globalization.CultureInfo("en-US"));

                        fuelTank[0] = Convert.ToInt16(answ.Substring(35, 4));
                        fuelTank[1] = Convert.ToInt16(answ.Substring(40, 4));
                        fuelAlert[0] = Convert.ToInt16(answ.Substring(45, 4));
                        fuelAlert[1] = Convert.ToInt16(answ.Substring(50, 4));
                        // Each calibration entry takes 12 characters (5 digits, separator, 5
                        // digits, separator), so cal0 row i starts at 55 + 12i. The twenty rows
                        // end at 295, where cal1 begins; cal1 ends at 535, where mode is read,
                        // with AvrgLevel at 537.
                        for (int i = 0; i < 20; i++)
                        {

                            // Convert.ToInt16 throws for a five-digit field above 32767, and the
                            // catch turns that into a failed read.
                            cal0[i, 0] = Convert.ToInt16(answ.Substring(55 + i * 12, 5));
                            cal0[i, 1] = Convert.ToInt16(answ.Substring(61 + i * 12, 5));



                        }
                        for (int i = 0; i < 20; i++)
                        {

                            cal1[i, 0] = Convert.ToInt16(answ.Substring(295 + i * 12, 5));
                            cal1[i, 1] = Convert.ToInt16(answ.Substring(301 + i * 12, 5));

                        }

                        mode = Convert.ToByte(answ.Substring(535, 1));
                        AvrgLevel = Convert.ToByte(answ.Substring(537, 2));

                        // A zero tank volume on the second channel marks that channel as disabled.
                        Channel2Disable = fuelTank[1] == 0;

                    }
                    else if ((answ[0] == '$') && (answ[5] == 'd') && (answ[7] == 'r'))
                    {
                        // The "d," form has no coefficients, so they keep their values. Its fields
                        // start at 9, which puts cal0 at 29, cal1 at 269, mode at 509 and
                        // AvrgLevel at 511, followed by three-digit addresses at 514 and 518 and
                        // TempSource at 522.
                        fuelTank[0] = Convert.ToInt16(answ.Substring(9, 4));
                        fuelTank[1] = Convert.ToInt16(answ.Substring(14, 4));
                        fuelAlert[0] = Convert.ToInt16(answ.Substring(19, 4));
                        fuelAlert[1] = Convert.ToInt16(answ.Substring(24, 4));
                        for (int i = 0; i < 20; i++)
                        {
                            cal0[i, 0] = Convert.ToInt16(answ.Substring(29 + i * 12, 5));
                            cal0[i, 1] = Convert.ToInt16(answ.Substring(35 + i * 12, 5));
                        }
                        for (int i = 0; i < 20; i++)
                        {
                            cal1[i, 0] = Convert.ToInt16(answ.Substring(269 + i * 12, 5));
                            cal1[i, 1] = Convert.ToInt16(answ.Substring(275 + i * 12, 5));
                        }

                        mode = Convert.ToByte(answ.Substring(509, 1));
                        AvrgLevel = Convert.ToByte(answ.Substring(511, 2));
                        Addrs[0] = Convert.ToInt16(answ.Substring(514, 3));
                        Addrs[1] = Convert.ToInt16(answ.Substring(518, 3));
                        TempSource = Convert.ToInt16(answ.Substring(522, 1));

                        Channel2Disable = fuelTank[1] == 0;
                    }
                    else return true;
                }
                catch
                {
                    // Fields assigned before the exception keep their new values, so the object
                    // may hold a mix of old and new settings.
                    port.ReadTimeout = 500;
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Checks one calibration cell. When output (the fuel value) is non-null, only output is
        /// checked; otherwise input is checked according to mode, so input goes unchecked whenever
        /// output is given. When both are null, the result reports a missing value and nothing else
        /// is checked. A later error overwrites errorText.
        /// </summary>
        public override checkCellTableResult checkCalCellValue(string input, string output)
        {
            checkCellTableResult res = new checkCellTableResult();
            if (input == null && output == null)
            {
                res.errorText = "Заполните поле";
                res.haveError = true;

            }
            if (output != null)
            {
                int temp;
                // int.TryParse also fails on an empty string, so the IsNullOrEmpty test after it
                // always passes. The range is 0 to max_ouput_fuel, so "10000" is rejected against
                // 9999.
                if (!int.TryParse(output, out temp))
                {
                    res.errorText = "Не правильный тип данных - значение топлива в литрах";
                    res.haveError = true;
                }
                else if (!string.IsNullOrEmpty(output))
                {
                    System.Single outp = Convert.ToSingle(output); // выходное значение
                    if (outp < 0 || outp > max_ouput_fuel)
                    {
                        res.errorText = "Значение уровня топлива должно быть в диапазоне от 0 до " + max_ouput_fuel.ToString();
                        res.haveError = true;
                    }
                }
            }
            else if (input != null)
            {
                // Modes other than 0 and 1 accept any input without an error.
                switch (mode)
                {

                    // Mode 0 takes a voltage, parsed as a float in the current culture and limited
                    // to 0 to 10.5.
                    case 0:
                        {
                            Single temp_in;
                            if (!Single.TryParse(input, out temp_in))
                            {
                                res.errorText = "Не правильный тип данных (дробная часть разделяется запятой!)";
                                res.haveError = true;
                            }
                            else if (!string.IsNullOrEmpty(input))
                            {
                                System.Single inp = Convert.ToSingle(input); // входное значение для анаолового режима
                                if (inp < 0 || inp > max_input_volt)
                                {
                                    res.errorText = "Значение напряжения должно быть в диапазоне от 0 до " + max_input_volt.ToString() + " В";
                                    res.haveError = true;
                                }
                            }
                            break;
                        }
                    // Mode 1 takes a whole-number frequency from 0 to 2300, so "2400" and "12.5"
                    // are both rejected.
                    case 1:
                        {
                            int temp_in;
                            if (!int.TryParse(input, out temp_in))
                            {
                                res.errorText = "Не правильный тип данных, значение частоты должно быть целым числом";
                                res.haveError = true;
                            }
                            else if (!string.IsNullOrEmpty(input))
                            {
                                int inp = Convert.ToInt32(input); // входное значение для частотного
                                if (inp < 0 || inp > max_input_freq)
                                {
                                    res.errorText = "Значение частоты должно быть в диапазоне от 0 до " + max_input_freq.ToString() + " Гц";
                                    res.haveError = true;
                                }
                            }
                            break;
                        }

                }
            }
            return res;
        }
       
        #endregion
    }
}
