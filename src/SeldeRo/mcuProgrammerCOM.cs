/*
 * Programs a microcontroller over a serial port using single-character commands, each of which the
 * device acknowledges with 0x0d. start runs do_sync on a BackgroundWorker. do_sync opens the port,
 * detects the chip, runs the two image-opening helpers, sets the device type and erases. It then
 * writes and reads back each application flash page and each EEPROM page, and finally sends the
 * reset command. Progress and outcome go into the shared result: flash covers 0 to 70 percent and
 * EEPROM 70 to 100. Each reply wait polls BytesToRead and then reads, and helpers turn exceptions
 * into a failure return.
 */
using System;
using System.Linq;
using System.IO.Ports;
using System.ComponentModel;
using System.Threading;

namespace SeldeRo
{
    class mcuProgrammerCOM:mcuProgrammer
    {
        /// <summary>
        /// The caller supplies the port, and do_sync opens and closes it, so it must not already be
        /// open when start is called.
        /// </summary>
        private SerialPort port;

        public mcuProgrammerCOM(SerialPort p)
        {
            port = p;
        }


        /// <summary>
        /// Sends 'A' followed by the address, high byte first, so 0x1234 goes out as 0x12 then
        /// 0x34; only the low 16 bits are sent. It returns true on failure and false on an 0x0d
        /// acknowledgement, and callers test it that way. If nothing arrives, ReadChar waits out
        /// the 500 ms read timeout and throws.
        /// </summary>
        private bool _prog_set_address(int Address)
        {
            int timeout = 500;
            try
            {
                port.ReadExisting();
                port.Write("A");
                byte[] AddressBytes = new byte[2];
                AddressBytes[0] = Convert.ToByte((0xff & Address));
                AddressBytes[1] = Convert.ToByte((0xff & Address >> 8));
                port.Write(AddressBytes, 1, 1);
                port.Write(AddressBytes, 0, 1);
               
                while ((port.BytesToRead < 1) && ((timeout = timeout - 1) != 0)) Thread.Sleep(1);
                
                int q = (port.ReadChar());
                if (q != 0x0d)
                {
                    return true;
                }
                else return false;
            }
            catch
            {
                return true;
            }
        }
        /// <summary>
        /// Sends 'T' and the detected chip's type code, then waits for up to about 500 sleeps of 10
        /// ms for the acknowledgement.
        /// </summary>
        private bool _prog_set_devType()
        {
            int timeout = 500;
            try
            {
                port.ReadExisting();
                port.Write("T");
                byte[] TypeBytes = new byte[1];
                TypeBytes[0] = mcu.deviceType;
                port.Write(TypeBytes, 0, 1);
                
                while ((port.BytesToRead < 1) && ((timeout = timeout - 1) != 0)) Thread.Sleep(10);
              
                int q = (port.ReadChar());
                if (q != 0x0d) return false;
             
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Sends 'e' and allows the longest wait of any command, about 3000 sleeps of 10 ms.
        /// </summary>
        private bool _prog_erase_flash()
        {
            int timeout = 3000;

            try
            {
                port.ReadExisting();
                port.Write("e");
               
                while ((port.BytesToRead < 1) && ((timeout = timeout - 1) != 0)) Thread.Sleep(10);
                
                int q = (port.ReadChar());
                if (q != 0x0d)
                {
                    return false;
                }
                else return true;
            }
            catch
            {
                return false;
            }

        }
        /// <summary>
        /// The 500 ms read timeout set here bounds every ReadChar and Read call after a polling
        /// loop. If Open throws, for example because the port is already open, the run ends.
        /// </summary>
        private bool _prog_OpenPort()
        {
            try
            {
                port.ReadTimeout = 500;
                port.Open();
                return true;
            }
            catch
            {
                return false;
            }
        }
        private bool _prog_ClosePort()
        {
            try
            {
                port.Close();
                return true;
            }
            catch 
            {
                return false;
            }
        }

        /// <summary>
        /// Runs on the worker thread. The order matters: device type before erase, erase before
        /// writing flash, and reset only after both memories are written and verified. The first
        /// failing step closes the port and ends the run with its message in result.
        /// </summary>
        public void do_sync(System.Object sender, DoWorkEventArgs e)
        {
            // The worker is used only to report progress from the flash and EEPROM loops.
            BackgroundWorker worker = sender as BackgroundWorker;

            if (!_prog_OpenPort())
            {
                result.Success = false;
                result.Error = true;
                result.ErrorText = "Невозможно открыть порт";
                e.Result = result;
                return;
            }

            // A null result from detection ends the run before anything is written.
            mcu = microcontroller.get(port, null);

            if (mcu == null)
            {
                result.Success = false;
                result.Error = true;
                result.ErrorText = "Невозможно определить тип устройства";
                e.Result = result;
                _prog_ClosePort();
                return;
            }
            else
            {
                // Both images are prepared before any command reaches the device, so a bad file
                // leaves the chip unerased.
                if (! _prog_open_eeprom_file())
                {
                    result.Success = false;
                    result.Error = true;
                    result.ErrorText = "Невозможно открыть файл с eeprom";
                    e.Result = result;
                    _prog_ClosePort();
                    return;
                }

                if (!_prog_open_flash_file())
                {
                    result.Success = false;
                    result.Error = true;
                    result.ErrorText = "Невозможно открыть файл с flash";
                    e.Result = result;
                    _prog_ClosePort();
                    return;
                }

                if (!_prog_set_devType())
                {
                    result.Success = false;
                    result.Error = true;
                    result.ErrorText = "Невозможно установить тип устройства";
                    e.Result = result;
                    _prog_ClosePort();
                    return;

                }

                if (!_prog_erase_flash())
                {
                    result.Success = false;
                    result.Error = true;
                    result.ErrorText = "Ошибка при очистке устройства";
                    e.Result = result;
                    _prog_ClosePort();
                    return;

                }

                // _prog_flash and _prog_eeprom set their own page-specific ErrorText, so none is
                // assigned here.
                if (!_prog_flash(worker))
                {
                    result.Success = false;
                    result.Error = true;
                    e.Result = result;
                    _prog_ClosePort();
                    return;

                }

                if (!_prog_eeprom(worker))
                {
                    result.Success = false;
                    result.Error = true;
                    e.Result = result;
                    _prog_ClosePort();
                    return;
                }

                if (!_prog_reset())
                {
                    result.Success = false;
                    result.Error = true;
                    result.ErrorText = "Ошибка при сбросе устройства";
                    e.Result = result;
                    _prog_ClosePort();
                    return;

                }

                // Success is reported only after the port closes; a close error after a good reset
                // still counts as a failure.
                if (!_prog_ClosePort())
                {
                    result.Success = false;
                    result.Error = true;
                    result.ErrorText = "Ошибка при закрытии порта";
                    e.Result = result;
                    return;
                }

                // Percent is set to 100 here because the loops stop short of it: the last flash
                // page reports under 70 and the last EEPROM page under 100.
                result.Success = true;
                result.Error = false;
                result.Percent = 100;
                result.ErrorText = "Успешно";
                e.Result = result;
            }
        }

        /// <summary>
        /// Copies each reported percentage into result; the page loops also set result.Percent
        /// directly before reporting.
        /// </summary>
        private void do_progress(System.Object sender, ProgressChangedEventArgs e)
        {
            result.Percent = e.ProgressPercentage;
        }

        /// <summary>
        /// Takes the object that do_sync stored in e.Result, which is the same result instance on
        /// every path.
        /// </summary>
        private void do_complate(System.Object sender, RunWorkerCompletedEventArgs e)
        {
            result = ((mcuProgrammResult)e.Result);
        }

        /// <summary>
        /// Returns true as soon as the worker is launched, before any programming happens. The real
        /// outcome appears in result only when the worker completes.
        /// </summary>
        public override bool start()
        {
            bw = new BackgroundWorker();
            bw.WorkerReportsProgress = true;
            bw.DoWork += new DoWorkEventHandler(do_sync);
            bw.ProgressChanged += new ProgressChangedEventHandler(do_progress);
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(do_complate);
            bw.RunWorkerAsync();

            return true;
        }
    
        /// <summary>
        /// Writes and verifies flash page by page, leaving out the highest BOOTSIZE words. For
        /// example, 256 pages of 64 words with BOOTSIZE 1024 writes pages 0 to 239. Each page is
        /// read back and compared byte by byte, and the first mismatch stops the whole run.
        /// </summary>
        private bool _prog_flash(BackgroundWorker worker)
        {
            worker.ReportProgress(0);

            for (int i = 0; i < mcu.TotalPagesInFlash - mcu.BOOTSIZE / mcu.WordsInFlashPage; i++)
            {
                if (!_prog_loadPage(fw_flash, i))
                {
                    // Page numbers in messages are one-based, so a failure at index 2 reads
                    // "E:ProgPage3".
                    result.ErrorText = "E:ProgPage" + (i + 1).ToString();
                    result.Success = false;
                    result.Error = true;
                    return false;
                }

                byte[] buf = _prog_readPage(fw_flash, i);

                for (int j = 0; j < mcu.WordsInFlashPage * mcu.ByteInFlashWord; j++)
                {
                    if (buf[j] != fw_flash.data[mcu.WordsInFlashPage * mcu.ByteInFlashWord * i + j])
                    {
                        result.ErrorText = "E:VerifyPage" + (i + 1).ToString();
                        result.Success = false;
                        result.Error = true;
                        return false;
                    }
                }

                // Page 120 of 240 gives 70 × 120 / 240 = 35. Because the zero-based index is used,
                // the last page reports 69.
                int percentage = ((70 * i) / (mcu.TotalPagesInFlash-mcu.BOOTSIZE/mcu.WordsInFlashPage));

                result.Percent = percentage;
                worker.ReportProgress(percentage);
            }

            return true;
        }

        /// <summary>
        /// Runs the same write, read-back and compare cycle for each EEPROM page, with byte
        /// addressing instead of word addressing.
        /// </summary>
        private bool _prog_eeprom(BackgroundWorker worker)
        {
            for (int i = 0; i < mcu.TotalPagesInEEPROM; i++)
            {
                if (!_prog_loadPage(fw_eeprom, i))
                {
                    result.ErrorText = "E:EEPROMProgPage" + (i + 1).ToString();
                    result.Success = false;
                    result.Error = true;
                    return false;
                }

                byte[] buf = _prog_readPage(fw_eeprom, i);

                for (int j = 0; j < mcu.BytesInEEPROMPage; j++)
                {
                    if (buf[j] != fw_eeprom.data[mcu.BytesInEEPROMPage * i + j])
                    {
                        result.ErrorText = "E:EEPROMVerifyPage" + (i + 1).ToString();
                        result.Success = false;
                        result.Error = true;
                        return false;
                    }
                }

                // With 8 pages, page 4 gives 70 + 30 × 4 / 8 = 85.
                int percentage = 70 + (30 * i) / (mcu.TotalPagesInEEPROM);
                result.Percent = percentage;
                worker.ReportProgress(percentage);
            }
            return true;
        }
        /// <summary>
        /// Sends 'E' only after everything has verified, and accepts only a 0x0d reply, waiting for
        /// up to about 2500 one-millisecond sleeps.
        /// </summary>
        private bool _prog_reset()
        {
            int timeout = 2500;
            try
            {
                port.ReadExisting();

                port.Write("E");
             
                while ((port.BytesToRead < 1) && ((timeout = timeout - 1) != 0)) Thread.Sleep(1);
        
                int q = (port.ReadChar());

                if (q != 0x0d)
                    return false;
                else return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Returns true only when the device acknowledges the block with 0x0d. Flash addresses
        /// count words, so page 3 with 64-word pages starts at 192; EEPROM addresses count bytes.
        /// </summary>
        private bool _prog_loadPage(memory mem, int PageNumber)
        {
            int timeout = 5000;
            try
            {
                if (mem.typeBlock == memBlockTypes.FLASH)
                {
                    byte[] temp = new byte[2];

                    // _prog_set_address returns true on failure, which is why this returns false
                    // early.
                    if (_prog_set_address(mcu.WordsInFlashPage * PageNumber)) return false;

                    port.ReadExisting();

                    // A block write sends 'B', a two-byte length with the high byte first, a
                    // memory letter, and then the page bytes. For example, 64 words × 2 bytes
                    // gives a length of 128, sent as 0x00 0x80.
                    port.Write("B");
                    temp[1] = (byte)(0xff & (mcu.WordsInFlashPage * mcu.ByteInFlashWord));
                    temp[0] = (byte)(0xff & (mcu.WordsInFlashPage * mcu.ByteInFlashWord >> 8));
                    port.Write(temp, 0, 2);
                    port.Write("F");   
                    port.Write(mem.data, PageNumber * mcu.WordsInFlashPage * mcu.ByteInFlashWord, mcu.WordsInFlashPage * mcu.ByteInFlashWord);
                
                    while ((port.BytesToRead < 1) && ((timeout = timeout - 1) != 0)) Thread.Sleep(1);
                }
                //writing into eeprom
                else
                {
                    if (_prog_set_address(mcu.BytesInEEPROMPage * PageNumber)) return false;

                    port.ReadExisting();

                    port.Write("B");
                    byte[] temp = new byte[2];
                    // The EEPROM length is a single byte cast with the high byte fixed at zero, so
                    // a page has to fit in 255 bytes; 4 bytes goes out as 0x00 0x04.
                    temp[1] = (byte)(mcu.BytesInEEPROMPage);
                    temp[0] = 0;
                    port.Write(temp, 0, 2);
                    port.Write("E");
                    port.Write(mem.data, PageNumber * mcu.BytesInEEPROMPage, mcu.BytesInEEPROMPage);

                    while ((port.BytesToRead < 1) && ((timeout = timeout - 1) != 0)) Thread.Sleep(1);
                }

                int q = (port.ReadChar());

                if (q == 0x0d)
                    return true;
                else return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Reads one page back with 'g', using the same length and memory-letter layout as the
        /// write, after waiting for a full page to be buffered. On failure it returns a zero-filled
        /// page of the right size, so verification fails unless the expected bytes are also zero.
        /// </summary>
        private byte[] _prog_readPage(memory mem, int PageNumber)
        {
            int timeout = 500;

            try
            {
                if (mem.typeBlock == memBlockTypes.FLASH)
                {
                    byte[] temp = new byte[2];

                    if (_prog_set_address(mcu.WordsInFlashPage * PageNumber)) return new byte[mcu.WordsInFlashPage * mcu.ByteInFlashWord];
                
                    port.ReadExisting();

                    port.Write("g");
                    temp[1] = (byte)(0xff & (mcu.WordsInFlashPage * mcu.ByteInFlashWord));
                    temp[0] = (byte)(0xff & (mcu.WordsInFlashPage * mcu.ByteInFlashWord >> 8));
                    port.Write(temp, 0, 2);
                    port.Write("F");
  
                    while ((port.BytesToRead < mcu.WordsInFlashPage * mcu.ByteInFlashWord) && ((timeout = timeout - 1) != 0)) Thread.Sleep(1);
                    byte[] readTemp = new byte[mcu.WordsInFlashPage * mcu.ByteInFlashWord];
                    port.Read(readTemp, 0, mcu.WordsInFlashPage * mcu.ByteInFlashWord);
                    return readTemp;
                }
                //reading from eeprom
                else
                {
                    if (_prog_set_address(mcu.BytesInEEPROMPage * PageNumber)) return new byte[mcu.BytesInEEPROMPage];

                    port.ReadExisting();

                    port.Write("g");
                    byte[] temp = new byte[2];
                    temp[1] = (byte)(mcu.BytesInEEPROMPage);
                    temp[0] = 0;
                    port.Write(temp, 0, 2);
                    port.Write("E");
                    while ((port.BytesToRead < mcu.BytesInEEPROMPage) && ((timeout = timeout - 1) != 0)) Thread.Sleep(1);
                    byte[] readTemp = new byte[mcu.BytesInEEPROMPage];
                    port.Read(readTemp, 0, mcu.BytesInEEPROMPage);
                    return readTemp;
                }
            }
            catch
            {
                if (mem.typeBlock == memBlockTypes.FLASH)
                    return new byte[mcu.WordsInFlashPage * mcu.ByteInFlashWord];
                else
                    return new byte[mcu.BytesInEEPROMPage];
            }
        }

        /// <summary>
        /// Returns true without touching the worker, so a run that has started continues to the
        /// end.
        /// </summary>
        public override bool stop()
        {
            return true;
        }
    }
}
