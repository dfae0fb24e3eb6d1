/*
 * Describes each supported device model by its memory geometry and firmware file base name, chosen
 * by one of four id constants. get() probes a serial port for a bootloader signature, or takes the
 * USB model when no port is given. It then builds the matching description, or returns null when
 * the reply is not recognised.
 */
using System;
using System.Windows.Forms;
using HidSharp;

namespace SeldeRo
{
    class microcontroller
    {
        public const int MELMETIX_FLI_A = 1,
                         MELMETIX_FLI_D = 2,
                         MELMETIX_FLI_D2 = 3,
                         MELMETIX_FLI_AFD = 4;


        /// <summary>
        /// An id outside the four cases leaves every size at zero and fw_file_name empty. Flash
        /// size is pages × words × bytes per word: 128 × 32 × 2 = 8192 bytes for MELMETIX_FLI_A,
        /// 16384 for both D models and 32768 for MELMETIX_FLI_AFD.
        /// </summary>
        public Int32 TotalPagesInFlash = 0,
                         TotalPagesInEEPROM = 0,
                         WordsInFlashPage = 0,
                         BytesInEEPROMPage = 0,
                         ByteInFlashWord = 0,
                         BOOTSIZE = 0;

        public Byte deviceType = 0;
        public string fw_file_name = "";


        public microcontroller(int id)
        {
            switch (id)
            {
                case MELMETIX_FLI_A:
                    TotalPagesInFlash = 128;
                    TotalPagesInEEPROM = 128;
                    WordsInFlashPage = 32;
                    BytesInEEPROMPage = 4;
                    ByteInFlashWord = 2;
                    BOOTSIZE = 512;
                    deviceType = 119;
                    fw_file_name = "kar-fli-a";
                    break;

                case MELMETIX_FLI_D:
                    TotalPagesInFlash = 128;
                    TotalPagesInEEPROM = 128;
                    WordsInFlashPage = 64;
                    BytesInEEPROMPage = 4;
                    ByteInFlashWord = 2;
                    BOOTSIZE = 512;
                    deviceType = 117;
                    fw_file_name = "kar-fli-d";
                    break;

                // Same geometry and deviceType as MELMETIX_FLI_D; only the firmware file name
                // differs.
                case MELMETIX_FLI_D2:
                    TotalPagesInFlash = 128;
                    TotalPagesInEEPROM = 128;
                    WordsInFlashPage = 64;
                    BytesInEEPROMPage = 4;
                    ByteInFlashWord = 2;
                    BOOTSIZE = 512;
                    deviceType = 117;
                    fw_file_name = "kar-fli-d2";
                    break;

                case MELMETIX_FLI_AFD:
                    TotalPagesInFlash = 256;
                    TotalPagesInEEPROM = 128;
                    WordsInFlashPage = 64;
                    BytesInEEPROMPage = 4;
                    ByteInFlashWord = 2;
                    BOOTSIZE = 512;
                    deviceType = 1;
                    fw_file_name = "kar-fli-afd";
                    break;

            }

        }


        /// <summary>
        /// A serial port takes priority; any call without one yields MELMETIX_FLI_AFD. Returns 0
        /// for an unrecognised reply or a port exception.
        /// </summary>
        private static int getDeviceType(System.IO.Ports.SerialPort com_port = null, HidDevice usb_hid = null)
        {
            if (com_port != null)
            {
                int timeout = 1000;
                try
                {
                    // After sending "S", polls with 1 ms sleeps until at least 7 bytes are waiting
                    // or 1000 polls pass, then reads whatever has arrived, even if fewer.
                    com_port.Write("S");
                    while (com_port.BytesToRead < 7 && (timeout--) != 0) System.Threading.Thread.Sleep(1);
                    String str = com_port.ReadExisting();
                    // "KARFLID2" is tested before "KARFLID" because a reply that contains the
                    // longer signature also contains the shorter one.
                    if (str.Contains("AVRBOOT")) return MELMETIX_FLI_A;
                    else if (str.Contains("KARFLIA")) return MELMETIX_FLI_A;
                    else if (str.Contains("KARFLID2")) return MELMETIX_FLI_D2;
                    else if (str.Contains("KARFLID")) return MELMETIX_FLI_D;
                    else return 0;
                }
                catch
                {
                    return 0;
                }
            }

            else
            {
                return MELMETIX_FLI_AFD;
            }
        }

        public static microcontroller get(System.IO.Ports.SerialPort com_port = null, HidDevice usb_hid = null)
        {
            int type = getDeviceType(com_port, usb_hid);
            // A probe result of 0 means no recognised device, and get() returns null.
            if (type > 0)
            {
                return new microcontroller(type);
            }


            return null;
        }

    }
}
