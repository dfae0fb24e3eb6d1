/*
 * Loads firmware images for a device and hands them to one of two programming routes. The base
 * class reads "<fw_file_name>.hex" and ".eep" from the application directory and decrypts them
 * with the BlowFish class in CBC mode. It then parses their Intel HEX data records into memory
 * objects sized from the description in mcu. mcuProgrammerFlip writes the decrypted flash text to
 * a temporary file and runs an external programmer executable to erase, flash and launch the
 * device. mcuProgrammerHID opens a HID stream, identifies the device and loads both images.
 * start() reports its outcome through result and returns true on every path shown.
 */
using System;
using HidSharp;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;
using System.Management;
using System.Collections.Generic;
using System.Diagnostics;

namespace SeldeRo
{
    abstract class mcuProgrammer
    {
        private String ENC_KEY = "YOUR_ENCRYPT_KEY";

        /// <summary>
        /// mcu must be set before either loader runs, because its file name and page geometry
        /// decide the file path and the memory size.
        /// </summary>
        public microcontroller mcu = null;
        public Int32 mcu_type = 0;
        /// <summary>
        /// While this is true, both loaders decrypt and keep the plain text in decrypt_flash and
        /// decrypt_eep; startDFUprogrammer writes decrypt_flash to disk.
        /// </summary>
        private bool UseEncription = true;
        protected String decrypt_eep = "";
        protected String decrypt_flash = "";

        public mcuProgrammResult result = new mcuProgrammResult();

        public memory fw_flash, fw_eeprom;

        protected BackgroundWorker bw = null;


        abstract public bool start();

        abstract public bool stop();


        /// <summary>
        /// Any failure returns false: a missing file, a decryption error, a line not starting with
        /// ':' or a bad hex digit. fw_flash is assigned only after every line parses, so on failure
        /// it keeps its previous value.
        /// </summary>
        public bool _prog_open_flash_file()
        {

            try
            {
                string text;
                using (StreamReader str = new StreamReader(Application.StartupPath + "\\" + mcu.fw_file_name + ".hex")) text = str.ReadToEnd();
                string[] lines;
                Int32 addr = 0;
                memory flash = new memory(mcu.WordsInFlashPage, mcu.ByteInFlashWord, mcu.TotalPagesInFlash, memBlockTypes.FLASH);

                if (UseEncription)
                {
                    BlowFishCS.BlowFish bf = new BlowFishCS.BlowFish(ENC_KEY);
                    this.decrypt_flash = bf.Decrypt_CBC(text);
                   lines = this.decrypt_flash.Split('\n');
                }
                else
                {
                    lines = text.Split('\n');
                }
               


                foreach (string s in lines)
                {


                    if (s == "")
                        continue;

                    if (s[0] != ':')
                        return false;

                    // Only data records, with type 00 in characters 7-8, are stored; end-of-file
                    // and extended-address records are skipped, so addresses come from the 16-bit
                    // field alone. For a line starting ":10010000", length 0x10 and address 0x0100
                    // place 16 bytes at data[256..271].
                    if (s[0] == ':' && s[7] == '0' && s[8] == '0')
                    {

                        flash.data_len = Int32.Parse(s.Substring(1, 2), System.Globalization.NumberStyles.HexNumber);
                        addr = Byte.Parse(s.Substring(3, 2), System.Globalization.NumberStyles.HexNumber) << 8;
                        addr |= Byte.Parse(s.Substring(5, 2), System.Globalization.NumberStyles.HexNumber);

                        for (int i = 0; i < flash.data_len; i++)
                        {
                            flash.data[addr++] = Byte.Parse(s.Substring(9 + 2 * i, 2), System.Globalization.NumberStyles.HexNumber);
                        }

                    }




                }

                fw_flash = flash;

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Parses the .eep file the same way as the flash loader, keeping the record length local.
        /// The result goes to fw_eeprom only on full success.
        /// </summary>
        public bool _prog_open_eeprom_file()
        {

            try
            {
                string text;
                using (StreamReader str = new StreamReader(Application.StartupPath + "\\" + mcu.fw_file_name + ".eep")) text = str.ReadToEnd();
                string[] lines;
                Int32 addr = 0;
                memory eeprom = new memory(mcu.WordsInFlashPage, mcu.ByteInFlashWord, mcu.TotalPagesInFlash, memBlockTypes.EEPROM);
                

                if (UseEncription)
                {
                    BlowFishCS.BlowFish bf = new BlowFishCS.BlowFish(ENC_KEY);
                    this.decrypt_eep = bf.Decrypt_CBC(text);
                    lines = this.decrypt_eep.Split('\n');
                }
                else
                {
                    lines = text.Split('\n');
                }
               



                foreach (string s in lines)
                {


                    if (s == "")
                        continue;

                    if (s[0] != ':')
                        return false;

                    if (s[0] == ':' && s[7] == '0' && s[8] == '0')
                    {

                        int len = Int32.Parse(s.Substring(1, 2), System.Globalization.NumberStyles.HexNumber);
                        addr = Byte.Parse(s.Substring(3, 2), System.Globalization.NumberStyles.HexNumber) << 8;
                        addr |= Byte.Parse(s.Substring(5, 2), System.Globalization.NumberStyles.HexNumber);

                        for (int i = 0; i < len; i++)
                        {
                            eeprom.data[addr++] = Byte.Parse(s.Substring(9 + 2 * i, 2), System.Globalization.NumberStyles.HexNumber);
                        }



                    }




                }


                fw_eeprom = eeprom;


                return true;
            }
            catch
            {
                return false;
            }
        }

    }


    class mcuProgrammerFlip : mcuProgrammer
    {
        private USBDeviceInfo usb = null;

        /// <summary>
        /// The device model is fixed to MELMETIX_FLI_AFD here, so the loaders read the
        /// "kar-fli-afd" files without probing the device.
        /// </summary>
        public mcuProgrammerFlip(USBDeviceInfo u)
        {
            usb = u;
            this.mcu = new microcontroller(microcontroller.MELMETIX_FLI_AFD);

        }

        static public List<USBDeviceInfo> GetFlipDevices()
        {
            List<USBDeviceInfo> list = new List<USBDeviceInfo>();

            ManagementObjectCollection collection;
            // Queries WMI for Plug and Play entities whose Description equals a fixed chip name.
            // Each match becomes a USBDeviceInfo from its DeviceID, PNPDeviceID and Description,
            // and an empty list means none was found.
            using (var searcher = new ManagementObjectSearcher("Select * From Win32_PnPEntity WHERE Description='ATxmega32A4U'"))
            {
                collection = searcher.Get();
            }         

            
      

            foreach (var device in collection)
            {
                list.Add(new USBDeviceInfo((string)device.GetPropertyValue("DeviceID"), (string)device.GetPropertyValue("PNPDeviceID"), (string)device.GetPropertyValue("Description")));
            }

            // The collection is used after the searcher's using block ends and is disposed here
            // once it has been copied into the list.
            collection.Dispose();

            return list;


        }

        /// <summary>
        /// _prog_open_flash_file must have run first, because the file written here is the
        /// decrypted flash text that it stored.
        /// </summary>
        public bool startDFUprogrammer()
        {
            bool retval = false;

            



            // The decrypted image sits in the user's application data folder while the tool runs;
            // both return paths below delete it.
            string tFile = Application.UserAppDataPath + "\\afd.hex";
            StreamWriter sr = new StreamWriter(tFile);
            sr.Write(this.decrypt_flash);
            sr.Close();

            
            // One Process object is started three times with new arguments, each run waited for
            // before the next: erase, then flash, then launch.
            Process dfucmd = new Process();
            
            dfucmd.StartInfo.WorkingDirectory = Path.GetDirectoryName(Application.ExecutablePath);
            dfucmd.StartInfo.FileName = "dfu-programmer.exe";
            dfucmd.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            dfucmd.StartInfo.Arguments = "atxmega32a4u erase --force";
            dfucmd.Start();
            dfucmd.WaitForExit();

            // A failed erase stops before anything is flashed.
            if (dfucmd.ExitCode != 0)
            {
                File.Delete(tFile);
                return false;
            }

            dfucmd.StartInfo.Arguments = "atxmega32a4u flash --suppress-bootloader-mem \"" + tFile + "\"";
            dfucmd.Start();
            dfucmd.WaitForExit();

            // The flash step alone decides the return value. Launch runs afterwards whether
            // flashing worked or not, and its exit code is ignored.
            retval = (dfucmd.ExitCode == 0);


            dfucmd.StartInfo.Arguments = "atxmega32a4u launch";
            dfucmd.Start();
            dfucmd.WaitForExit();

            File.Delete(tFile);




            return retval;
        }

        /// <summary>
        /// Failures fill result with an error text and still return true, so callers must read
        /// result.Success rather than the return value.
        /// </summary>
        public override bool start()
        {
            if (!open())
            {
                result.Success = false;
                result.Error = true;
                result.ErrorText = "Невозможно открыть usb устройство";
                return true;
            }


            if (!this._prog_open_flash_file())
            {
                result.Success = false;
                result.Error = true;
                result.ErrorText = "Невозможно открыть файл с flash";
                return true;
            }

            if (!this.startDFUprogrammer())
            {
                result.Success = false;
                result.Error = true;
                result.ErrorText = "Возникла ошибка при прошивки (flip)";
                return true;
            }

            result.Success = true;
            result.Error = false;
            result.Percent = 100;
            result.ErrorText = "Успешно";
            
            return true;



        }

        public override bool stop()
        {

            return true;
        }


        private bool open()
        {

            return true;

        }

        private bool hid_write(byte[] buff)
        {


            return true;
        }




    }

    class mcuProgrammerHID : mcuProgrammer
    {

        /// <summary>
        /// hid is supplied by the caller; hid_stream is opened by start() and closed by stop().
        /// </summary>
        HidDevice hid = null;
        HidStream hid_stream = null;


        const byte HID_DATA_BYTES = 64,
                    CMD_NOP = 0,
                    CMD_RESET_POINTER = 1,
                    CMD_READ_BUFFER = 2,
                    CMD_ERASE_APP_SECTION = 3,
                    CMD_READ_FLASH_CRCS = 4,
                    CMD_READ_MCU_IDS = 5,
                    CMD_READ_FUSES = 6,
                    CMD_WRITE_PAGE = 7,
                    CMD_READ_PAGE = 8,
                    CMD_ERASE_USER_SIG_ROW = 9,
                    CMD_WRITE_USER_SIG_ROW = 10,
                    CMD_READ_USER_SIG_ROW = 11,
                    CMD_READ_SERIAL = 12,
                    CMD_READ_BOOTLOADER_VERSION = 13,
                    CMD_RESET_MCU = 14,
                    CMD_READ_EEPROM = 15, 
                    CMD_WRITE_EEPROM = 16;

        const int
            APP_SECTION_ERASE_TIMEOUT_MS = 100,
            READ_FLASH_CRCS_TIMEOUT_MS = 5000;


       


      

        public mcuProgrammerHID(HidDevice hid)
        {
            this.hid = hid;
        }



        public override bool start()
        {
            if (!open())
            {
                result.Success = false;
                result.Error = true;
                result.ErrorText = "Невозможно открыть usb устройство";
                return true;
            }

            // With only a HID device given, getDeviceType selects MELMETIX_FLI_AFD.
            mcu = microcontroller.get(usb_hid: hid);
            if (mcu == null)
            {
                result.Success = false;
                result.Error = true;
                result.ErrorText = "Невозможно определить тип usb-устройства";
                return true;
            }
            // The EEPROM image is loaded before the flash image, and either failure sets result
            // and stops.
            if (!_prog_open_eeprom_file())
            {
                result.Success = false;
                result.Error = true;
                result.ErrorText = "Невозможно открыть файл с eeprom";
                return true;
            }



            if (!this._prog_open_flash_file())
            {
                result.Success = false;
                result.Error = true;
                result.ErrorText = "Невозможно открыть файл с flash";
                return true;
            }

            // On success result is left as it was, and the images are in fw_eeprom and fw_flash.
            return true;



        }

        public override bool stop()
        {
            // Closes the stream only if start() opened one, so calling stop() first does nothing.
            if (hid_stream != null) hid_stream.Close();
            return true;
        }


        private bool open()
        {
            try
            {
                // Any exception from opening the device is turned into false, which start()
                // reports as an open failure.
                this.hid_stream = this.hid.Open();
                return true;
            }
            catch
            {
                return false;
            }
        }

        private bool hid_write(byte[] buff)
        {

            // Exceptions from the stream write propagate to the caller.
            this.hid_stream.Write(buff);
            return true;
        }




    }
}
