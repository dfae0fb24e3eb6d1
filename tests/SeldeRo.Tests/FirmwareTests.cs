/*
 * Tests the firmware path: programming and verifying through the serial bootloader over a socat
 * pty pair, reading an encrypted Intel HEX file into a flash block, picking the firmware from the
 * bootloader's answer, and flashing the USB kind through a dfu-programmer executable. Tests write
 * or copy firmware into Application.StartupPath, and Dispose deletes those files and restores the
 * current directory, so no test sees another's leftovers. The serial programmer runs under a
 * custom SynchronizationContext, so its callbacks run inline and the test can wait for its
 * completion.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Utilities.Encoders;
using SeldeRo;
using Xunit;

public class FirmwareTests : IDisposable
{
    /// <summary>
    /// Sample firmware and the dfu-programmer executable are read from under the test's base
    /// directory.
    /// </summary>
    static readonly string testDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');
    /// <summary>
    /// Every file a test may place beside the exe; Dispose deletes each one, and File.Delete does
    /// not throw when the file was never written.
    /// </summary>
    static readonly string[] files = { "kar-fli-a.hex", "kar-fli-d2.hex", "kar-fli-d2.eep", "kar-fli-afd.hex", "dfu-programmer.exe" };

    /// <summary>
    /// Captured per instance, and xUnit builds a new instance for each test, so each test restores
    /// the directory it started in.
    /// </summary>
    readonly string folder = Environment.CurrentDirectory;

    public void Dispose()
    {
        // The USB test moves the current directory; without this, later tests would resolve
        // relative paths from there.
        Environment.CurrentDirectory = folder;
        foreach (string file in files) File.Delete(Path.Combine(Application.StartupPath, file));
    }

    // firmware text in the Blowfish stand-in's convention: hexadecimal, an 8-byte IV, then
    // Blowfish-CBC with PKCS#7 padding under the key's ASCII bytes
    static void PutEncrypted(string file, string text)
    {
        // The file holds the hex of the IV followed by the ciphertext; PKCS#7 always adds 1 to 8
        // bytes, so a 40-byte text becomes 48 bytes, plus the 8-byte IV gives 56 bytes, or 112 hex
        // characters.
        var cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new BlowfishEngine()), new Pkcs7Padding());
        byte[] iv = { 1, 2, 3, 4, 5, 6, 7, 8 };
        cipher.Init(true, new ParametersWithIV(new KeyParameter(Encoding.ASCII.GetBytes("YOUR_ENCRYPT_KEY")), iv));
        byte[] data = cipher.DoFinal(Encoding.ASCII.GetBytes(text));
        File.WriteAllText(Path.Combine(Application.StartupPath, file), Hex.ToHexString(iv.Concat(data).ToArray()));
    }

    static void PutSample(string name)
    {
        // Both the .hex and the .eep of a sample are copied, and overwrite is on so a repeated run
        // replaces them.
        foreach (string ext in new[] { ".hex", ".eep" })
            File.Copy(Path.Combine(testDir, "firmware", name + ext), Path.Combine(Application.StartupPath, name + ext), true);
    }

    // runs the worker's progress and completion in turn on the worker's thread, and tells when
    // the run is over
    class InOrderContext : SynchronizationContext
    {
        public readonly ManualResetEvent Done = new ManualResetEvent(false);
        /// <summary>
        /// Running each callback at once keeps progress and completion in the order they were
        /// posted, with no message loop needed.
        /// </summary>
        public override void Post(SendOrPostCallback d, object state) { d(state); }
        /// <summary>
        /// Done is set only when the operation reports its end, so Run's wait covers the completion
        /// callback and the result it sets.
        /// </summary>
        public override void OperationCompleted() { Done.Set(); }
    }

    static mcuProgrammResult Run(mcuProgrammerCOM prog)
    {
        var context = new InOrderContext();
        SynchronizationContext before = SynchronizationContext.Current;
        // The context is installed only around start, so the operation captures it; the finally
        // restores the caller's context even if start throws.
        SynchronizationContext.SetSynchronizationContext(context);
        try { prog.start(); }
        finally { SynchronizationContext.SetSynchronizationContext(before); }
        // Waits at most 60000 ms; a run that never completes fails this assertion instead of
        // hanging the test.
        Assert.True(context.Done.WaitOne(60000));
        return prog.result;
    }

    // mcuProgrammerFlip.start runs to its end before it returns
    static mcuProgrammResult Run(mcuProgrammerFlip prog)
    {
        prog.start();
        return prog.result;
    }

    [Fact]
    public void SerialBootloaderIsProgrammedAndVerified()
    {
        PutSample("kar-fli-d2");
        using (var pair = new PtyPair("D2", true).Start())
        {
            // 19200 baud, the same rate PtyPair uses on the device end.
            mcuProgrammResult result = Run(new mcuProgrammerCOM(new SerialPort(pair.PortName, 19200)));

            Assert.True(result.Success, result.ErrorText);
            Assert.Equal(100, result.Percent);
            Assert.Equal("Успешно", result.ErrorText);
            // The first 32 flash bytes of the sample run from 0x80 to 0x9F, so this checks both
            // content and order.
            Assert.Equal(Enumerable.Range(0x80, 32).Select(b => (byte)b), pair.Device.Flash.Take(32));
            Assert.Equal(0xDA, pair.Device.Flash[0xC0F]);
            // The programmed data ends at 0xC0F; the byte after it stays 0, which shows nothing
            // past the image was written.
            Assert.Equal(0, pair.Device.Flash[0xC10]);
            Assert.Equal(0x87, pair.Device.Eeprom[7]);
            Assert.Equal(0x81, pair.Device.Eeprom[0x103]);
            // After programming, the device must have left boot mode.
            Assert.False(pair.Device.Boot);
        }
    }

    [Fact]
    public void ChangedPageFailsTheVerify()
    {
        PutSample("kar-fli-d2");
        using (var pair = new PtyPair("D2", true).Start())
        {
            // The device alters page 3, and the error text names page 4, so the page number
            // reported is one above this index.
            pair.Device.CorruptPage = 3;
            var port = new SerialPort(pair.PortName, 19200);
            mcuProgrammResult result = Run(new mcuProgrammerCOM(port));

            Assert.True(result.Error);
            Assert.False(result.Success);
            Assert.Equal("E:VerifyPage4", result.ErrorText);
            // A failed verify must still leave the port closed.
            Assert.False(port.IsOpen);
        }
    }

    [Fact]
    public void FlashFileIsReadFromItsRecords()
    {
        PutSample("kar-fli-d2");
        // No port is needed to read the file; mcu alone decides which firmware file is opened.
        var prog = new mcuProgrammerCOM(null) { mcu = new microcontroller(microcontroller.MELMETIX_FLI_D2) };
        Assert.True(prog._prog_open_flash_file());
        Assert.Equal(16384, prog.fw_flash.data.Length);
        Assert.Equal(0x90, prog.fw_flash.data[0x10]);
        Assert.Equal(0xDA, prog.fw_flash.data[0xC00]);
        Assert.Equal(memBlockTypes.FLASH, prog.fw_flash.typeBlock);

        // One line that is not a record makes the whole file fail, and fw_flash stays null instead
        // of holding part of the data.
        PutEncrypted("kar-fli-a.hex", ":0400000001020304F2\r\nnot a record\r\n:00000001FF\r\n");
        var bad = new mcuProgrammerCOM(null) { mcu = new microcontroller(microcontroller.MELMETIX_FLI_A) };
        Assert.False(bad._prog_open_flash_file());
        Assert.Null(bad.fw_flash);
    }

    [Fact]
    public void BootloaderAnswerPicksTheFirmware()
    {
        foreach (string kind in new[] { "D2", "D" })
            using (var pair = new PtyPair(kind, true).Start())
            {
                pair.Port.Open();
                // The file name is "kar-fli-" plus the lower-cased kind that the device answered
                // with.
                Assert.Equal("kar-fli-" + kind.ToLower(), microcontroller.get(pair.Port).fw_file_name);
            }

        // Start is not called, so no device loop answers, and get returns null.
        using (var silent = new PtyPair("D2", true))
        {
            silent.Port.Open();
            Assert.Null(microcontroller.get(silent.Port));
        }
    }

    [Fact]
    public void UsbKindIsFlashedThroughDfuProgrammer()
    {
        // the dfu-programmer.exe stand-in sits beside the exe, which Mono's shell execute finds as
        // the current folder
        File.Copy(Path.Combine(testDir, "dfu-programmer.exe"), Path.Combine(Application.StartupPath, "dfu-programmer.exe"), true);
        Environment.CurrentDirectory = Application.StartupPath;
        // A single valid data record followed by the end-of-file record.
        PutEncrypted("kar-fli-afd.hex", ":0400000001020304F2\r\n:00000001FF\r\n");
        mcuProgrammResult result = Run(new mcuProgrammerFlip(new USBDeviceInfo("1", "USB\\VID_03EB", "ATxmega32A4U")));
        Assert.True(result.Success, result.ErrorText);
        Assert.Equal("Успешно", result.ErrorText);

        // This differs from the first run only in the record's last byte, its checksum, and this
        // time the run must report the flip error.
        PutEncrypted("kar-fli-afd.hex", ":0400000001020304F3\r\n:00000001FF\r\n");
        result = Run(new mcuProgrammerFlip(new USBDeviceInfo("1", "USB\\VID_03EB", "ATxmega32A4U")));
        Assert.True(result.Error);
        Assert.Equal("Возникла ошибка при прошивки (flip)", result.ErrorText);
    }
}
