// Stand-in for a KAR-FLI-A, KAR-FLI-D or KAR-FLI-D2 indicator (a device) on a serial port, for
// runs and tests without the hardware. It answers the "$kar-" commands of KAR_FLI_AF, KAR_FLI_D
// and KAR_FLI_D2 in the reply layouts their parsers read, keeps what is written and reads it back.
// Its live values come from a level that moves over time, the fuel worked out from its table.
// In bootloader mode it answers the commands of mcuProgrammerCOM instead (S, T, e, A, B, g, E).
// Usage: mono SerialIndicator.exe PORT A|D|D2 [boot]
using System;
using System.Globalization;
using System.IO.Ports;
using System.Text;
using System.Threading;

public class SerialIndicator
{
    readonly SerialPort port;
    readonly string kind;
    volatile bool stopped;
    readonly DateTime started = DateTime.Now;

    public bool Boot;
    public int[][,] Cal = new int[2][,];
    public int[] Tank = { 1000, 800 }, Alert = { 100, 80 }, Addr = { 1, 2 };
    public float[] KoefAnal = { 10.78f, 10.78f }, KoefFreq = { 1f, 1f };
    public int Mode, AvrgLevel = 1, TempSource;
    // bootloader memories and the page whose read-back is changed (-1: none)
    public byte[] Flash = new byte[32768], Eeprom = new byte[4096];
    public int CorruptPage = -1;
    // when true, "$kar-v" and "$kar-r" get a reply that cannot be parsed (D2 settings: a bad CRC)
    public bool Malformed;
    // when true, D2 calibration blocks are taken in but get no answer
    public bool SilentBlocks;
    // set once Run has dropped the input sent before it: what comes after is answered
    public readonly ManualResetEvent Ready = new ManualResetEvent(false);

    int rows { get { return kind == "D2" ? 500 : 20; } }
    int inputMax { get { return kind == "A" ? (Mode == 0 ? 10500 : 2300) : 4096; } }

    public SerialIndicator(SerialPort p, string kind, bool boot)
    {
        port = p;
        this.kind = kind;
        Boot = boot;
        Mode = kind == "A" ? 1 : 2;
        for (int ch = 0; ch < 2; ch++)
        {
            Cal[ch] = new int[rows, 2];
            Cal[ch][1, 0] = inputMax;
            Cal[ch][1, 1] = Tank[ch];
        }
    }

    public static void Main(string[] args)
    {
        var p = new SerialPort(args[0], 19200);
        p.Open();
        new SerialIndicator(p, args[1], args.Length > 2 && args[2] == "boot").Run();
    }

    public void Stop()
    {
        stopped = true;
    }

    /// <summary>Answers until Stop is called or the port fails.</summary>
    public void Run()
    {
        port.ReadTimeout = 200;
        port.DiscardInBuffer();
        Ready.Set();
        try
        {
            while (true)
            {
                byte b = ReadByte();
                if (Boot) Bootloader(b);
                else if (b == '$') Command();
            }
        }
        catch (Exception)
        {
        }
    }

    byte ReadByte()
    {
        while (true)
        {
            if (stopped) throw new OperationCanceledException();
            try
            {
                return (byte)port.ReadByte();
            }
            catch (TimeoutException)
            {
            }
        }
    }

    byte[] ReadBytes(int count)
    {
        var data = new byte[count];
        for (int i = 0; i < count; i++) data[i] = ReadByte();
        return data;
    }

    string ReadLine()
    {
        var sb = new StringBuilder();
        for (byte b = ReadByte(); b != '\n'; b = ReadByte()) sb.Append((char)b);
        return sb.ToString();
    }

    void Reply(string line)
    {
        port.Write(line + "\n");
    }

    static string Digits(int value, int count)
    {
        return value.ToString(new string('0', count));
    }

    // the input of each channel moves between 0 and inputMax over 60 s, the second in counter phase
    int Input(int ch)
    {
        double phase = (DateTime.Now - started).TotalSeconds % 60 / 30;
        double level = phase < 1 ? phase : 2 - phase;
        if (ch == 1) level = 1 - level;
        return (int)(level * inputMax);
    }

    // piecewise linear through the table's rows while their inputs rise
    int Fuel(int ch)
    {
        int x = Input(ch);
        int[,] cal = Cal[ch];
        for (int i = 1; i < rows && cal[i, 0] > cal[i - 1, 0]; i++)
            if (x <= cal[i, 0])
                return cal[i - 1, 1] + (cal[i, 1] - cal[i - 1, 1]) * (x - cal[i - 1, 0]) / (cal[i, 0] - cal[i - 1, 0]);
        return 0;
    }

    void Command()
    {
        if (Encoding.ASCII.GetString(ReadBytes(4)) != "kar-") return;
        char cmd = (char)ReadByte();
        if (kind == "D2" && (cmd == '0' || cmd == '1'))
        {
            byte[] packet = ReadBytes(54);
            if (!SilentBlocks) WriteBlock(cmd - '0', packet);
            return;
        }
        string args = ReadLine();
        string prefix = kind == "A" ? "$kar-" : kind == "D" ? "$kar-d," : "$kar-d2,";
        switch (cmd)
        {
            case 'v':
                if (Malformed) { Reply(prefix + "v,#"); return; }
                if (kind == "A")
                    Reply("$kar-v," + Digits(Fuel(0), 5) + "," + Digits(Fuel(1), 5) + "," + Digits(Input(0) * 2300 / inputMax, 5) + ","
                        + Digits(Input(1) * 2300 / inputMax, 5) + "," + Digits(Input(0) * 10500 / inputMax, 5) + "," + Digits(Input(1) * 10500 / inputMax, 5) + "#");
                else
                    Reply(prefix + "v," + Digits(Fuel(0), 5) + "," + Digits(Fuel(1), 5) + "," + Digits(Input(0), 5) + ","
                        + Digits(Input(1), 5) + ",+021,-005#");
                return;
            case 'r':
                if (kind == "D2")
                {
                    byte[] reply = D2Settings();
                    if (Malformed) reply[85] ^= 0xff;
                    port.Write(reply, 0, 5251);
                }
                else Reply(Malformed ? prefix + "r,1#" : TextSettings());
                return;
            case '0':
            case '1':
                string[] pairs = args.TrimStart(',').TrimEnd('#').Split('|');
                for (int i = 0; i < 20; i++)
                {
                    Cal[cmd - '0'][i, 0] = int.Parse(pairs[i].Split(':')[0]);
                    Cal[cmd - '0'][i, 1] = int.Parse(pairs[i].Split(':')[1]);
                }
                Reply(prefix + cmd + "#");
                return;
            case 'w':
                string[] f = args.TrimStart(',').TrimEnd('#').Split(',');
                for (int ch = 0; ch < 2; ch++)
                {
                    Tank[ch] = int.Parse(f[ch]);
                    Alert[ch] = int.Parse(f[2 + ch]);
                }
                Mode = int.Parse(f[4]);
                AvrgLevel = int.Parse(f[5]);
                if (f.Length > 6)
                {
                    TempSource = int.Parse(f[6]);
                    Addr[0] = int.Parse(f[7]);
                    Addr[1] = int.Parse(f[8]);
                }
                Reply(prefix + "w#");
                return;
            case 'k':
                string[] k = args.TrimStart(',').TrimEnd('#').Split(',');
                for (int ch = 0; ch < 2; ch++)
                {
                    KoefAnal[ch] = float.Parse(k[ch], CultureInfo.InvariantCulture);
                    KoefFreq[ch] = float.Parse(k[2 + ch], CultureInfo.InvariantCulture);
                }
                Reply("$kar-k#");
                return;
        }
    }

    string Table(int ch)
    {
        var sb = new StringBuilder();
        for (int i = 0; i < 20; i++)
            sb.Append(Digits(Cal[ch][i, 0], 5) + ":" + Digits(Cal[ch][i, 1], 5) + (i == 19 ? "," : "|"));
        return sb.ToString();
    }

    // KAR_FLI_AF reads "$kar-r,", KAR_FLI_D reads "$kar-d,r," with addresses and temperature source
    string TextSettings()
    {
        string s;
        if (kind == "A")
        {
            s = "$kar-r,";
            foreach (float v in new[] { KoefAnal[0], KoefAnal[1], KoefFreq[0], KoefFreq[1] })
                s += v.ToString("00.000", CultureInfo.InvariantCulture) + ",";
        }
        else
            s = "$kar-d,r,";
        s += Digits(Tank[0], 4) + "," + Digits(Tank[1], 4) + "," + Digits(Alert[0], 4) + "," + Digits(Alert[1], 4) + ",";
        s += Table(0) + Table(1) + Mode + "," + Digits(AvrgLevel, 2);
        if (kind == "D") s += "," + Digits(Addr[0], 3) + "," + Digits(Addr[1], 3) + "," + TempSource;
        return s + "#";
    }

    // 5251 bytes: header, tanks and alerts, per channel 50 blocks of 10 rows (50 bytes, a separator
    // and their CRC-8) and a separator, then mode, average, addresses and temperature source
    byte[] D2Settings()
    {
        var reply = new byte[5251];
        Encoding.ASCII.GetBytes("$kar-d2,r," + Digits(Tank[0], 5) + "," + Digits(Tank[1], 5) + "," + Digits(Alert[0], 5) + "," + Digits(Alert[1], 5) + ",").CopyTo(reply, 0);
        for (int ch = 0; ch < 2; ch++)
        {
            for (int blk = 0; blk < 50; blk++)
            {
                int at = 34 + ch * 2601 + blk * 52;
                for (int row = 0; row < 10; row++)
                {
                    int x = Cal[ch][blk * 10 + row, 0], y = Cal[ch][blk * 10 + row, 1];
                    reply[at + row * 5] = (byte)(x >> 8);
                    reply[at + row * 5 + 1] = (byte)x;
                    reply[at + row * 5 + 2] = (byte)(y >> 16);
                    reply[at + row * 5 + 3] = (byte)(y >> 8);
                    reply[at + row * 5 + 4] = (byte)y;
                }
                reply[at + 50] = (byte)',';
                reply[at + 51] = Crc8.gen(reply, at, 50);
            }
            reply[34 + ch * 2601 + 2600] = (byte)',';
        }
        Encoding.ASCII.GetBytes(Mode + "," + Digits(AvrgLevel, 2) + "," + Digits(Addr[0], 3) + "," + Digits(Addr[1], 3) + "," + TempSource + "#").CopyTo(reply, 5236);
        return reply;
    }

    // packet after "$kar-N": ',', block index, 50 bytes of 10 rows, CRC-8, '#'
    void WriteBlock(int ch, byte[] packet)
    {
        bool ok = Crc8.gen(packet, 2, 50) == packet[52] && packet[1] < 50;
        if (ok)
            for (int row = 0; row < 10; row++)
            {
                int at = 2 + row * 5;
                Cal[ch][packet[1] * 10 + row, 0] = (packet[at] << 8) | packet[at + 1];
                Cal[ch][packet[1] * 10 + row, 1] = (packet[at + 2] << 16) | (packet[at + 3] << 8) | packet[at + 4];
            }
        port.Write("$kar-d2," + ch + (ok ? "ok" : "er") + "#");
    }

    int address;

    void Ack()
    {
        port.Write(new byte[] { 0x0d }, 0, 1);
    }

    void Bootloader(byte cmd)
    {
        switch ((char)cmd)
        {
            case 'S':
                port.Write(kind == "A" ? "KARFLIA" : kind == "D" ? "KARFLID" : "KARFLID2");
                return;
            case 'T':
                ReadByte();
                Ack();
                return;
            case 'e':
                for (int i = 0; i < Flash.Length; i++) Flash[i] = 0xff;
                Ack();
                return;
            case 'A':
                byte[] a = ReadBytes(2);
                address = (a[0] << 8) | a[1];
                Ack();
                return;
            case 'B':
            case 'g':
                byte[] len = ReadBytes(2);
                int count = (len[0] << 8) | len[1];
                bool flash = ReadByte() == 'F';
                byte[] memory = flash ? Flash : Eeprom;
                int start = flash ? address * 2 : address;
                if (cmd == 'B')
                {
                    ReadBytes(count).CopyTo(memory, start);
                    Ack();
                    return;
                }
                byte[] page = new byte[count];
                Array.Copy(memory, start, page, 0, count);
                if (flash && start / count == CorruptPage) page[0] ^= 0xff;
                port.Write(page, 0, count);
                return;
            case 'E':
                Ack();
                Boot = false;
                return;
        }
    }
}
