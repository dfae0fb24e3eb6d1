/*
 * Tests KAR_FLI_AFD over the HID device that StandInDeviceList gives: live readings and settings,
 * written settings and serial number read back, failure on a bad reply CRC or a device that can't
 * be opened, defaults from a file beside the exe, and the main window sending the number typed
 * into a box. Connect wraps the only device in the list; read and write calls are expected to
 * return false on success, while saveDefaultSettings is expected to return true.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using HidSharp;
using SeldeRo;
using Xunit;

public class UsbIndicatorTests
{
    // the device the main window lists for KAR-FLI-AFD, opened as it opens it
    static KAR_FLI_AFD Connect(out StandInHidDevice device)
    {
        DeviceList list = new StandInDeviceList();
        // Single throws unless the list holds exactly one HID device.
        device = (StandInHidDevice)list.GetHidDevices().Single();
        return new KAR_FLI_AFD(device);
    }

    [Fact]
    public void LiveReadingsFollowTheMode()
    {
        StandInHidDevice device;
        var fi = Connect(out device);
        Assert.False(fi.GetSettings());
        Assert.Equal(3, fi.mode);
        Assert.Equal("1.5", fi.ver_fw);
        Assert.Equal("2.0", fi.ver_hw);

        Assert.False(fi.getFuel());
        Assert.InRange(fi.freq_value[0], 0, 4096);
        Assert.InRange(fi.fuel[0], 0, 1000);
        // The device reports 21 for the first temperature.
        Assert.Equal(21, fi.temp_value[0]);
        Assert.Equal(0, fi.ErrorRead);

        fi.mode = 0;
        fi.freq_value[0] = -1;
        Assert.False(fi.getFuel());
        // In mode 0 getFuel does not write the frequency, so the -1 set before it stays.
        Assert.Equal(-1, fi.freq_value[0]);
        Assert.InRange(fi.volt_value[0] + fi.volt_value[1], 20.4f, 20.6f);

        // the settings read takes the voltages from the same fields
        device.Settings[0x00] = 0;
        fi.volt_value = new float[2];
        Assert.False(fi.GetSettings());
        Assert.InRange(fi.volt_value[0] + fi.volt_value[1], 20.4f, 20.6f);
    }

    [Fact]
    public void WrittenSettingsAndSerialAreReadBack()
    {
        StandInHidDevice device;
        var fi = Connect(out device);
        // Bit 0x08 of byte 0x06 is set before the read, and the check on 580 shows that writing
        // settings keeps it.
        device.Settings[0x06] = 0x08;
        Assert.False(fi.GetSettings());

        fi.cal0[57, 0] = 3000; fi.cal0[57, 1] = 700;
        // Row 99 of the second table is written, so that table holds at least 100 rows.
        fi.cal1[99, 0] = 4096; fi.cal1[99, 1] = 950;
        fi.fuelTank[1] = 950;
        fi.fuelAlert[0] = 123;
        fi.Addrs[1] = 9;
        fi.Channel2Disable = true;
        fi.savemode = 2;
        fi.Timeout = 300;
        Assert.False(fi.SaveSettings());
        Assert.False(fi.saveSerialNumber(305419896));

        var read = new KAR_FLI_AFD(device);
        Assert.False(read.GetSettings());
        Assert.Equal(fi.cal0, read.cal0);
        Assert.Equal(fi.cal1, read.cal1);
        Assert.Equal(950, read.fuelTank[1]);
        Assert.Equal(123, read.fuelAlert[0]);
        Assert.Equal(9, read.Addrs[1]);
        Assert.True(read.Channel2Disable);
        Assert.Equal(2, read.savemode);
        Assert.Equal(0x08, device.Settings[0x06] & 0x08);
        Assert.Equal(300, read.Timeout);
        // The serial number comes back as its decimal text.
        Assert.Equal("305419896", read.serial);
    }

    class UnopenableDevice : StandInHidDevice
    {
        protected override DeviceStream OpenDeviceDirectly(OpenConfiguration openConfig)
        {
            // Opening fails, so every call on this device must report a failure.
            throw new IOException();
        }
    }

    [Fact]
    public void BadReplyCrcOrUnopenedDeviceIsAFailure()
    {
        StandInHidDevice device;
        var fi = Connect(out device);
        device.BadCrc = true;
        Assert.True(fi.getFuel());
        Assert.True(fi.GetSettings());

        var unopened = new KAR_FLI_AFD(new UnopenableDevice());
        Assert.True(unopened.getFuel());
        Assert.True(unopened.saveSerialNumber(5));
    }

    [Fact]
    public void DefaultsComeFromTheFileBesideTheExeWhenThereIsOne()
    {
        StandInHidDevice device;
        var fi = Connect(out device);
        string file = Path.GetDirectoryName(Application.ExecutablePath) + "/kar-fli-afd-default.fli";
        // Without the file, the built-in defaults apply: tank 9999, cal0[1,1] 4096 and channel 2
        // disabled.
        File.Delete(file);

        Assert.True(fi.saveDefaultSettings());
        var read = new KAR_FLI_AFD(device);
        Assert.False(read.GetSettings());
        Assert.Equal(9999, read.fuelTank[0]);
        Assert.Equal(4096, read.cal0[1, 1]);
        Assert.True(read.Channel2Disable);

        fi.fuelTank[0] = 4321;
        fi.cal0[1, 1] = 777;
        XmlDocument doc = fi.saveToXML();
        doc.InsertBefore(doc.CreateXmlDeclaration("1.0", "utf-8", null), doc.DocumentElement);
        doc.Save(file);
        try
        {
            // The object's field is changed after saving, so reading back 4321 proves the defaults
            // came from the file, not the object.
            fi.fuelTank[0] = 1;
            Assert.True(fi.saveDefaultSettings());
            Assert.False(read.GetSettings());
            Assert.Equal(4321, read.fuelTank[0]);
            Assert.Equal(777, read.cal0[1, 1]);
        }
        finally
        {
            // Deleted even on a failed assertion, so later runs get the built-in defaults again.
            File.Delete(file);
        }
    }

    static Control Find(Form form, string name)
    {
        // Searches nested controls too, and Single checks that the name is unique.
        return form.Controls.Find(name, true).Single();
    }

    // A key typed into a number box changes the text of the box's own text box.
    [Fact]
    public void NumberTypedAfterAWriteIsWhatTheNextWriteSends()
    {
        // A Windows Forms timer ticks through the message loop, which a modal message box keeps
        // running, so the timer can close each box.
        var list = new StandInDeviceList();
        using (var form = new MainForm(list))
        using (var closer = new Timer { Interval = 100 })
        {
            // the window's message boxes are answered as they come
            closer.Tick += (s, e) => { foreach (Form open in Application.OpenForms.Cast<Form>().ToArray()) if (open != form) open.Close(); };
            closer.Start();
            form.Show();
            ((ComboBox)Find(form, "DeviceType")).SelectedIndex = 3;
            ((Button)Find(form, "Connect")).PerformClick();
            var box = (NumericUpDown)Find(form, "AvrgLevelBox");
            // Setting the inner text box, not Value, copies what typing does.
            TextBox text = box.Controls.OfType<TextBox>().Single();
            var write = (Button)Find(form, "WriteSettings");

            text.Text = "5";
            write.PerformClick();
            Assert.Equal(5, list.Device.Settings[0x01]);
            text.Text = "7";
            write.PerformClick();
            Assert.Equal(7, list.Device.Settings[0x01]);
            text.Text = "50";
            write.PerformClick();
            // 50 arrives as 30, so the typed number is clamped before it is sent.
            Assert.Equal(30, list.Device.Settings[0x01]);
        }
    }
}
