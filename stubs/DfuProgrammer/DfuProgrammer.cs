// Stand-in for dfu-programmer.exe, the outside tool that mcuProgrammerFlip runs to flash the USB
// indicator in its DFU bootloader. It takes the three calls mcuProgrammerFlip makes:
//   atxmega32a4u erase --force
//   atxmega32a4u flash --suppress-bootloader-mem FILE   (exit 0 only when FILE is well-formed Intel HEX)
//   atxmega32a4u launch
// and exits 1 on anything else.
using System;
using System.Globalization;
using System.IO;

static class DfuProgrammer
{
    static int Main(string[] args)
    {
        if (args.Length < 2 || args[0] != "atxmega32a4u") return 1;
        if (args[1] == "erase" && args.Length == 3 && args[2] == "--force") return 0;
        if (args[1] == "launch" && args.Length == 2) return 0;
        if (args[1] == "flash" && args.Length == 4 && args[2] == "--suppress-bootloader-mem")
            return IsIntelHex(args[3]) ? 0 : 1;
        return 1;
    }

    // every line a record with its length and checksum right, the last one the end-of-file record
    static bool IsIntelHex(string file)
    {
        try
        {
            bool end = false;
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line == "") continue;
                if (end || line[0] != ':' || line.Length < 11 || line.Length % 2 == 0) return false;
                int sum = 0;
                for (int i = 1; i < line.Length; i += 2)
                    sum += int.Parse(line.Substring(i, 2), NumberStyles.HexNumber);
                if ((sum & 0xff) != 0 || int.Parse(line.Substring(1, 2), NumberStyles.HexNumber) * 2 + 11 != line.Length) return false;
                end = line.Substring(7, 2) == "01";
            }
            return end;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
