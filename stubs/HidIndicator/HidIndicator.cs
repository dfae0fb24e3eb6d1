// Stand-in for the USB indicator KAR-FLI-AFD (a HID device), for runs and tests without the
// hardware: a HidSharp DeviceList, HidDevice and HidStream of its own. The stream takes each
// 65-byte feature request of KAR_FLI_AFD (command in byte 1, CRC-8 in byte 0x40) and gives back
// the 64-byte reply that the next Read returns, in the layouts KAR_FLI_AFD parses. It keeps the
// settings, both tables and the serial number written to it; its live values come from a level
// that moves over time, the fuel worked out from its table.
// Run as a program, it opens the real main window with this DeviceList.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using HidSharp;
using SeldeRo;

public class StandInDeviceList : DeviceList
{
    public readonly StandInHidDevice Device = new StandInHidDevice();

    [STAThread]
    public static void Main()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        Application.Run(new MainForm(new StandInDeviceList()));
    }

    public override IEnumerable<Device> GetAllDevices()
    {
        return new Device[] { Device };
    }

    public override bool AreDriversBeingInstalled
    {
        get { return false; }
    }
}

public class StandInHidDevice : HidDevice
{
    // read payload: settings at the offsets KAR_FLI_AFD reads (the reply byte less 3)
    public byte[] Settings = new byte[0x3c];
    public int[][,] Cal = { new int[100, 2], new int[100, 2] };
    public int Serial = 12345;
    // when true, every reply carries a wrong CRC
    public bool BadCrc;
    readonly DateTime started = DateTime.Now;

    // offsets of the payload that SET_SETTINGS writes, each at request byte offset + 2
    static readonly int[] Written = { 0x00, 0x01, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x17, 0x18, 0x1b, 0x1c, 0x1d, 0x1e, 0x1f, 0x2b, 0x2c, 0x32, 0x33, 0x34 };

    public StandInHidDevice()
    {
        Settings[0x00] = 3;                          // mode: level
        Settings[0x01] = 10;                         // average
        Settings[0x02] = 5; Settings[0x03] = 1;      // firmware 1.5
        Settings[0x04] = 0; Settings[0x05] = 2;      // board 2.0
        Settings[0x07] = 1; Settings[0x1b] = 2;      // addresses
        Put(0x17, 1000); Put(0x2b, 800);             // tanks
        Put(0x08, 100); Put(0x1c, 80);               // alerts
        Put(0x0a, 1010); Put(0x1e, 1010);            // coefficients × 100
        Put(0x33, 30);                               // timeout
        for (int ch = 0; ch < 2; ch++)
        {
            Cal[ch][1, 0] = 4096;
            Cal[ch][1, 1] = Get(ch == 0 ? 0x17 : 0x2b);
        }
    }

    void Put(int at, int value)
    {
        Settings[at] = (byte)(value >> 8);
        Settings[at + 1] = (byte)value;
    }

    int Get(int at)
    {
        return (Settings[at] << 8) | Settings[at + 1];
    }

    // the input of each channel moves over its range in 60 s, the second in counter phase
    int Input(int ch, int max)
    {
        double phase = (DateTime.Now - started).TotalSeconds % 60 / 30;
        double level = phase < 1 ? phase : 2 - phase;
        return (int)((ch == 0 ? level : 1 - level) * max);
    }

    int Fuel(int ch)
    {
        int x = Input(ch, 4096);
        int[,] cal = Cal[ch];
        for (int i = 1; i < 100 && cal[i, 0] > cal[i - 1, 0]; i++)
            if (x <= cal[i, 0])
                return cal[i - 1, 1] + (cal[i, 1] - cal[i - 1, 1]) * (x - cal[i - 1, 0]) / (cal[i, 0] - cal[i - 1, 0]);
        return 0;
    }

    /// <summary>Answers one 65-byte request with a 64-byte reply.</summary>
    public byte[] Answer(byte[] request)
    {
        var reply = new byte[64];
        reply[1] = request[1];
        reply[2] = (byte)(Crc8.gen(request, 1, 0x40) == 0 ? 1 : 0);
        if (reply[2] == 1)
            switch ((ControlCodesFLI)request[1])
            {
                case ControlCodesFLI.GET_FUEL:
                case ControlCodesFLI.GET_SETTINGS:
                    var payload = (byte[])Settings.Clone();
                    for (int ch = 0; ch < 2; ch++)
                    {
                        int at = ch * 0x14;
                        payload[0x0d + at] = (byte)(Input(ch, 20500) >> 8); payload[0x0e + at] = (byte)Input(ch, 20500);
                        payload[0x0f + at] = (byte)(Input(ch, 4096) >> 8); payload[0x10 + at] = (byte)Input(ch, 4096);
                        payload[0x11 + at] = (byte)(Input(ch, 2300) >> 8); payload[0x12 + at] = (byte)Input(ch, 2300);
                        payload[0x15 + at] = (byte)(Fuel(ch) >> 8); payload[0x16 + at] = (byte)Fuel(ch);
                    }
                    if (request[1] == (byte)ControlCodesFLI.GET_FUEL)
                        payload[0x19] = 21;
                    else
                    {
                        payload[0x1a] = 21;
                        for (int i = 0; i < 4; i++) payload[0x2d + i] = (byte)(Serial >> (24 - 8 * i));
                    }
                    Array.Copy(payload, 0, reply, 3, payload.Length);
                    break;
                case ControlCodesFLI.SET_SETTINGS:
                    foreach (int at in Written) Settings[at] = request[at + 2];
                    break;
                case ControlCodesFLI.CAL_TABLE_READ:
                case ControlCodesFLI.CAL_TABLE_WRITE:
                    int[,] cal = Cal[request[2] & 1];
                    bool write = request[1] == (byte)ControlCodesFLI.CAL_TABLE_WRITE;
                    for (int row = request[3], n = 0; n < request[4] && row < 100; row++, n++)
                    {
                        if (write)
                        {
                            cal[row, 0] = (request[5 + n * 4] << 8) | request[6 + n * 4];
                            cal[row, 1] = (request[7 + n * 4] << 8) | request[8 + n * 4];
                        }
                        reply[3 + n * 4] = (byte)(cal[row, 0] >> 8); reply[4 + n * 4] = (byte)cal[row, 0];
                        reply[5 + n * 4] = (byte)(cal[row, 1] >> 8); reply[6 + n * 4] = (byte)cal[row, 1];
                    }
                    break;
                case ControlCodesFLI.SERIAL_NUMBER:
                    Serial = (request[2] << 24) | (request[3] << 16) | (request[4] << 8) | request[5];
                    break;
            }
        // GET_FUEL checks the CRC over all 64 bytes, the others over bytes 1 to 63
        reply[63] = Crc8.gen(reply, request[1] == (byte)ControlCodesFLI.GET_FUEL ? 0 : 1, request[1] == (byte)ControlCodesFLI.GET_FUEL ? 63 : 62);
        if (BadCrc) reply[63] ^= 0x55;
        return reply;
    }

    protected override DeviceStream OpenDeviceDirectly(OpenConfiguration openConfig)
    {
        return new StandInHidStream(this);
    }

    public override string ToString()
    {
        return GetFriendlyName();
    }

    public override string GetFriendlyName() { return "KAR-FLI-AFD (заглушка)"; }
    public override string GetFileSystemName() { return DevicePath; }
    public override string DevicePath { get { return "stand-in:kar-fli-afd"; } }
    public override int GetMaxFeatureReportLength() { return 65; }
    public override int GetMaxInputReportLength() { return 65; }
    public override int GetMaxOutputReportLength() { return 65; }
    public override int ProductID { get { return 1; } }
    public override int VendorID { get { return 1; } }
    public override int ReleaseNumberBcd { get { return 0x0100; } }
}

public class StandInHidStream : HidStream
{
    readonly StandInHidDevice device;
    byte[] reply;

    public StandInHidStream(StandInHidDevice device) : base(device)
    {
        this.device = device;
    }

    public override void SetFeature(byte[] buffer, int offset, int count)
    {
        var request = new byte[65];
        Array.Copy(buffer, offset, request, 0, Math.Min(count, 65));
        reply = device.Answer(request);
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        if (reply == null) throw new TimeoutException();
        int n = Math.Min(count, reply.Length);
        Array.Copy(reply, 0, buffer, offset, n);
        reply = null;
        return n;
    }

    public override void GetFeature(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
    public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
    public override int ReadTimeout { get; set; }
    public override int WriteTimeout { get; set; }
}
