/*
 * Connects to one of four indicator kinds chosen by the DeviceType index (0 to 2 over a serial
 * port, 3 over USB HID), polls its live values on a timer, and moves its settings between the
 * indicator object FI and the form's controls. FIToControls and ControlsToFI are the two halves of
 * that exchange. Successful reads, default resets, file loads and the import end with
 * FIToControls. Writes, file saves and the import start with ControlsToFI, so FI holds what the
 * user typed. Each per-channel control sits in a two-element array indexed by channel. Firmware
 * flashing runs apart from the connection: over serial it disconnects first and polls progress on
 * a second timer.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows.Forms;
using System.Xml;
using HidSharp;

namespace SeldeRo
{
    public partial class MainForm : Form
    {
        // скорость обмена с индикатором и загрузчиком
        const int BaudRate = 19200;

        /// <summary>
        /// The connected indicator; null means disconnected, and Connect_Click uses that to choose
        /// between connecting and disconnecting.
        /// </summary>
        FuelIndicator FI;
        /// <summary>
        /// Set only for the serial kinds; the HID kind leaves it null, which is why Disconnect and
        /// FormClosing check it before Close.
        /// </summary>
        SerialPort port;
        DeviceList devices;
        /// <summary>
        /// Kept in a field because FirmwareTimer_Tick reads its result after Firmware_Click has
        /// returned.
        /// </summary>
        mcuProgrammer prog;
        /// <summary>
        /// Cell value captured when an edit starts, and put back by CalGrid_CellEndEdit when the
        /// new text fails the indicator's check.
        /// </summary>
        object editOldValue;

        /// <summary>
        /// Index 0 is channel 1 and index 1 is channel 2; the loops below run over exactly two
        /// entries.
        /// </summary>
        VerticalProgressBar[] FuelBars;
        Label[] FreqLabels, VoltLabels, TempLabels;
        NumericUpDown[] TankVolumes, FuelAlerts, Addresses, KoefAnals, KoefFreqs;

        /// <summary>
        /// USB indicators (KAR-FLI-AFD) are listed from the given DeviceList.
        /// </summary>
        public MainForm(DeviceList deviceList)
        {
            InitializeComponent();
            devices = deviceList;
            FuelBars = new VerticalProgressBar[] { FuelBar1, FuelBar2 };
            FreqLabels = new Label[] { Freq1, Freq2 };
            VoltLabels = new Label[] { Volt1, Volt2 };
            TempLabels = new Label[] { Temp1, Temp2 };
            TankVolumes = new NumericUpDown[] { TankVolume1, TankVolume2 };
            FuelAlerts = new NumericUpDown[] { FuelAlert1, FuelAlert2 };
            Addresses = new NumericUpDown[] { Address1, Address2 };
            KoefAnals = new NumericUpDown[] { KoefAnal1, KoefAnal2 };
            KoefFreqs = new NumericUpDown[] { KoefFreq1, KoefFreq2 };
            DeviceType.SelectedIndex = 0;
            SetConnected(false);
        }

        private void DeviceType_SelectedIndexChanged(object sender, EventArgs e)
        {
            PortName.Items.Clear();
            PortName.Text = "";
            // Index 3 is the HID kind: its list holds HidDevice objects, which Connect_Click reads
            // back through SelectedItem, while the other kinds list serial port names as strings.
            if (DeviceType.SelectedIndex == 3)
                foreach (HidDevice hid in devices.GetHidDevices()) PortName.Items.Add(hid);
            else
                PortName.Items.AddRange(SerialPort.GetPortNames());
            // With an empty list PortName stays blank, and Connect_Click reports that no port or
            // device was chosen.
            if (PortName.Items.Count > 0) PortName.SelectedIndex = 0;
        }

        private void SetConnected(bool connected)
        {
            Connect.Text = connected ? "Отключить" : "Подключить";
            DeviceType.Enabled = PortName.Enabled = !connected;
            SettingsGroup.Enabled = CalGrid.Enabled = connected;
            ReadSettings.Enabled = WriteSettings.Enabled = Defaults.Enabled = connected;
            OmnicommImport.Enabled = SaveFile.Enabled = OpenFile.Enabled = connected;
            // The service form is offered only when the connected indicator is KAR_FLI_AFD.
            Service.Enabled = connected && FI is KAR_FLI_AFD;
            Status.Text = connected ? "Подключено" : "Нет подключения";
        }

        private void Connect_Click(object sender, EventArgs e)
        {
            // The same button toggles: with an indicator already open, a click disconnects.
            if (FI != null)
            {
                Disconnect();
                return;
            }

            try
            {
                if (DeviceType.SelectedIndex == 3)
                {
                    HidDevice hid = PortName.SelectedItem as HidDevice;
                    if (hid == null)
                    {
                        MessageBox.Show("Выберите устройство");
                        return;
                    }
                    FI = new KAR_FLI_AFD(hid);
                }
                else
                {
                    if (PortName.Text == "")
                    {
                        MessageBox.Show("Выберите порт");
                        return;
                    }
                    port = new SerialPort(PortName.Text, BaudRate);
                    // Without this, reads on SerialPort would wait without limit, since the
                    // default timeout is infinite.
                    port.ReadTimeout = 300;
                    port.Open();
                    // Indices 0 and 1 pick their classes; any other serial index falls to
                    // KAR_FLI_D2.
                    switch (DeviceType.SelectedIndex)
                    {
                        case 0: FI = new KAR_FLI_AF(port); break;
                        case 1: FI = new KAR_FLI_D(port); break;
                        default: FI = new KAR_FLI_D2(port); break;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Невозможно открыть порт: " + ex.Message);
                // Disconnect also closes a port that opened before the failure, as when an
                // indicator constructor throws after port.Open succeeded.
                Disconnect();
                return;
            }

            // The lists and limits are rebuilt for this indicator kind, so FIToControls can select
            // its values and SetValue clamps to its ranges.
            ModeBox.Items.Clear();
            foreach (int m in FI.support_modes) ModeBox.Items.Add(m);
            TempSourceBox.Items.Clear();
            foreach (int t in FI.support_tempsensors) TempSourceBox.Items.Add(t);
            SaveModeBox.Items.Clear();
            foreach (int s in FI.support_savemodes) SaveModeBox.Items.Add(s);
            AvrgLevelBox.Maximum = FI.max_avrg_level;
            // Tank volume and alert share the same maximum.
            for (int i = 0; i < 2; i++) TankVolumes[i].Maximum = FuelAlerts[i].Maximum = FI.max_ouput_fuel;

            SetConnected(true);
            // Reads at once, so the controls show this device's values rather than those left from
            // a previous connection.
            ReadSettings_Click(null, null);
            PollTimer.Start();
        }

        private void Disconnect()
        {
            // The timer stops before FI is cleared, because PollTimer_Tick uses FI without a null
            // check.
            PollTimer.Stop();
            FI = null;
            if (port != null) port.Close();
            port = null;
            SetConnected(false);
        }

        private void PollTimer_Tick(object sender, EventArgs e)
        {
            // A true result marks a failed poll. The status switches to the lost-link text only
            // once ErrorRead passes ErrorReadThreshold, so a single miss leaves the display as it
            // was.
            if (FI.getFuel())
            {
                if (FI.ErrorRead > FI.ErrorReadThreshold) Status.Text = "Связь с индикатором потеряна";
                return;
            }

            for (int i = 0; i < 2; i++)
            {
                // The bar's maximum is the tank volume, and the fuel is clamped into 0..Maximum:
                // with tank 1000, fuel -5 shows 0 and fuel 1200 shows 1000.
                FuelBars[i].Maximum = FI.fuelTank[i];
                FuelBars[i].Value = Math.Min(Math.Max(FI.fuel[i], 0), FuelBars[i].Maximum);
                FreqLabels[i].Text = "Частота: " + FI.freq_value[i].ToString();
                VoltLabels[i].Text = "Напряжение: " + FI.volt_value[i].ToString() + " В";
                TempLabels[i].Text = "Температура: " + FI.temp_value[i].ToString();
            }

            if (FI is KAR_FLI_AFD)
                Status.Text = "Прошивка: " + FI.ver_fw + "   Плата: " + FI.ver_hw + "   Серийный номер: " + FI.serial;
            else
                Status.Text = "Подключено";
        }

        private void ReadSettings_Click(object sender, EventArgs e)
        {
            // A true result means the read failed; the controls are refreshed only after a
            // successful read.
            if (FI.GetSettings())
                MessageBox.Show("Ошибка чтения настроек");
            else
                FIToControls();
        }

        private void WriteSettings_Click(object sender, EventArgs e)
        {
            // The controls go into FI first, so the write sends what the form shows; an exception
            // from the write counts as a failure.
            ControlsToFI();
            bool error;
            try
            {
                error = FI.SaveSettings();
            }
            catch
            {
                error = true;
            }
            MessageBox.Show(error ? "Ошибка записи настроек" : "Настройки записаны");
        }

        private void Defaults_Click(object sender, EventArgs e)
        {
            try
            {
                // Here a false result is the failure, and the controls are refreshed whether or
                // not the call succeeded.
                if (!FI.saveDefaultSettings()) MessageBox.Show("Ошибка записи настроек");
            }
            catch
            {
                MessageBox.Show("Ошибка записи настроек");
            }
            FIToControls();
        }

        private void SaveFile_Click(object sender, EventArgs e)
        {
            SaveFileDialog SFD = new SaveFileDialog();
            SFD.Filter = "Файл настроек (*.fli)|*.fli";
            if (SFD.ShowDialog() != DialogResult.OK) return;

            // The file is written from FI, so the controls are copied into it first; an XML
            // declaration is added ahead of the root element.
            ControlsToFI();
            XmlDocument doc = FI.saveToXML();
            doc.InsertBefore(doc.CreateXmlDeclaration("1.0", "utf-8", null), doc.DocumentElement);
            doc.Save(SFD.FileName);
        }

        private void OpenFile_Click(object sender, EventArgs e)
        {
            OpenFileDialog OFD = new OpenFileDialog();
            OFD.Filter = "Файл настроек (*.fli)|*.fli";
            if (OFD.ShowDialog() != DialogResult.OK) return;

            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(OFD.FileName);
                // A false result means the file belongs to another indicator kind. Any exception
                // while loading is reported as an unreadable file. In both cases FIToControls is
                // skipped.
                if (!FI.loadFromXML(doc))
                {
                    MessageBox.Show("Файл настроек другого типа индикатора");
                    return;
                }
            }
            catch
            {
                MessageBox.Show("Невозможно прочитать файл настроек");
                return;
            }
            FIToControls();
        }

        private void OmnicommImport_Click(object sender, EventArgs e)
        {
            ControlsToFI();
            OmnicommImportForm OIF = new OmnicommImportForm();
            // The import form works on FI, passed by reference, between a sync of the controls
            // into FI and a sync back out.
            OIF.SetFIObj(ref FI);
            OIF.ShowDialog(this);
            FIToControls();
        }

        private void Service_Click(object sender, EventArgs e)
        {
            new ServiceForm(FI).ShowDialog(this);
            // Settings are read again after the service form closes, so the controls show the
            // device's current values.
            ReadSettings_Click(null, null);
        }

        private void Firmware_Click(object sender, EventArgs e)
        {
            // For the HID kind the bootloader device is looked up over USB. A failed lookup counts
            // as finding no device, and the first device found is flashed. Its result is read
            // right after start, with no timer.
            if (DeviceType.SelectedIndex == 3)
            {
                List<USBDeviceInfo> flipDevices;
                try
                {
                    flipDevices = mcuProgrammerFlip.GetFlipDevices();
                }
                catch
                {
                    flipDevices = new List<USBDeviceInfo>();
                }
                if (flipDevices.Count == 0)
                {
                    MessageBox.Show("Не найдено устройство в режиме загрузчика");
                    return;
                }
                prog = new mcuProgrammerFlip(flipDevices[0]);
                prog.start();
                FirmwareProgress.Value = prog.result.Percent;
                MessageBox.Show(prog.result.ErrorText);
                return;
            }

            if (PortName.Text == "")
            {
                MessageBox.Show("Выберите порт");
                return;
            }
            // The name is kept before Disconnect, which closes the connection's port. Connect and
            // Firmware stay disabled until FirmwareTimer_Tick sees the end.
            string name = PortName.Text;
            Disconnect();
            Connect.Enabled = Firmware.Enabled = false;
            FirmwareProgress.Value = 0;
            prog = new mcuProgrammerCOM(new SerialPort(name, BaudRate));
            prog.start();
            FirmwareTimer.Start();
        }

        private void FirmwareTimer_Tick(object sender, EventArgs e)
        {
            // the worker replaces the result object when it completes
            mcuProgrammResult result = prog.result;
            FirmwareProgress.Value = result.Percent;
            // With neither flag set the flashing is still running, so the timer keeps polling;
            // either flag stops it and shows the result text.
            if (!result.Success && !result.Error) return;

            FirmwareTimer.Stop();
            Connect.Enabled = Firmware.Enabled = true;
            MessageBox.Show(result.ErrorText);
        }

        private void CalGrid_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            editOldValue = CalGrid[e.ColumnIndex, e.RowIndex].Value;
        }

        private void CalGrid_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            DataGridViewCell cell = CalGrid[e.ColumnIndex, e.RowIndex];
            string text = Convert.ToString(cell.Value);
            // Even columns (0 and 2) hold inputs and odd columns (1 and 3) hold values, so the
            // text goes in as the first or the second argument.
            checkCellTableResult res = e.ColumnIndex % 2 == 0 ? FI.checkCalCellValue(text, null) : FI.checkCalCellValue(null, text);
            if (res.haveError)
            {
                cell.Value = editOldValue;
                MessageBox.Show(res.errorText);
            }
        }

        // In mode 0 the table input is in millivolts and the grid shows volts.
        private string InputText(int value)
        {
            return FI.mode == 0 ? (value / 1000f).ToString() : value.ToString();
        }

        private int InputValue(object cell)
        {
            // For example, in mode 0 a stored 2500 shows as 2.5, and "2.5" comes back as 2500,
            // rounded to the nearest millivolt.
            return FI.mode == 0 ? (int)Math.Round(Convert.ToSingle(cell) * 1000) : Convert.ToInt32(cell);
        }

        private static void SetValue(NumericUpDown box, decimal value)
        {
            // Clamped first, because NumericUpDown.Value throws on values outside
            // Minimum..Maximum.
            value = Math.Min(Math.Max(value, box.Minimum), box.Maximum);
            // the text first: Mono's box can show typed text that its Value never took
            box.Text = value.ToString("F" + box.DecimalPlaces);
            box.Value = value;
        }

        // what the box shows, within its range: Mono's box can leave a one-key edit out of its Value
        private static decimal GetValue(NumericUpDown box)
        {
            decimal value;
            // Text that does not parse falls back to the current Value. Text "1500" in a box whose
            // maximum is 1000 becomes 1000 in both Text and Value.
            SetValue(box, decimal.TryParse(box.Text, out value) ? value : box.Value);
            return box.Value;
        }

        private void FIToControls()
        {
            // The list items are boxed ints, so byte fields are cast to int; a boxed byte would
            // not equal any item.
            ModeBox.SelectedItem = (int)FI.mode;
            SetValue(AvrgLevelBox, FI.AvrgLevel);
            TempSourceBox.SelectedItem = FI.TempSource;
            SaveModeBox.SelectedItem = (int)FI.savemode;
            Channel2DisableBox.Checked = FI.Channel2Disable;
            for (int i = 0; i < 2; i++)
            {
                SetValue(TankVolumes[i], FI.fuelTank[i]);
                SetValue(FuelAlerts[i], FI.fuelAlert[i]);
                SetValue(Addresses[i], FI.Addrs[i]);
                SetValue(KoefAnals[i], (decimal)FI.koef_anal[i]);
                SetValue(KoefFreqs[i], (decimal)FI.koef_freq[i]);
            }

            // The grid gets the indicator's row count. Each row shows both channel tables side by
            // side, inputs through InputText and values as plain numbers, with a 1-based row
            // header.
            CalGrid.RowCount = FI.calRowsCount;
            for (int row = 0; row < FI.calRowsCount; row++)
            {
                CalGrid[0, row].Value = InputText(FI.cal0[row, 0]);
                CalGrid[1, row].Value = FI.cal0[row, 1].ToString();
                CalGrid[2, row].Value = InputText(FI.cal1[row, 0]);
                CalGrid[3, row].Value = FI.cal1[row, 1].ToString();
                CalGrid.Rows[row].HeaderCell.Value = (row + 1).ToString();
            }
        }

        private void ControlsToFI()
        {
            // the grid is in the units of the mode it was filled with, so it is taken first
            for (int row = 0; row < FI.calRowsCount; row++)
            {
                FI.cal0[row, 0] = InputValue(CalGrid[0, row].Value);
                FI.cal0[row, 1] = Convert.ToInt32(CalGrid[1, row].Value);
                FI.cal1[row, 0] = InputValue(CalGrid[2, row].Value);
                FI.cal1[row, 1] = Convert.ToInt32(CalGrid[3, row].Value);
            }

            // A null selection leaves the FI field unchanged. The casts narrow without checks:
            // mode, save mode and average go to byte, the coefficients to float.
            if (ModeBox.SelectedItem != null) FI.mode = (byte)(int)ModeBox.SelectedItem;
            FI.AvrgLevel = (byte)GetValue(AvrgLevelBox);
            if (TempSourceBox.SelectedItem != null) FI.TempSource = (int)TempSourceBox.SelectedItem;
            if (SaveModeBox.SelectedItem != null) FI.savemode = (byte)(int)SaveModeBox.SelectedItem;
            FI.Channel2Disable = Channel2DisableBox.Checked;
            for (int i = 0; i < 2; i++)
            {
                FI.fuelTank[i] = (int)GetValue(TankVolumes[i]);
                FI.fuelAlert[i] = (int)GetValue(FuelAlerts[i]);
                FI.Addrs[i] = (int)GetValue(Addresses[i]);
                FI.koef_anal[i] = (float)GetValue(KoefAnals[i]);
                FI.koef_freq[i] = (float)GetValue(KoefFreqs[i]);
            }
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Stops polling and closes the serial port if one is open; nothing is closed here for
            // the HID kind.
            PollTimer.Stop();
            if (port != null) port.Close();
        }
    }
}
