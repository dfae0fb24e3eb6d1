/*
 * Tests serial indicators of kinds A, D and D2 against a SerialIndicator on the other end of a
 * socat pty pair: connecting and reading, writing settings and reading them back, writing
 * defaults, and failing on silent or malformed replies. PtyPair opens the device end at once and
 * leaves the program end closed until Connect; Start runs the device loop on a background thread.
 * getFuel, GetSettings and SaveSettings are expected to return false on success, while
 * saveDefaultSettings is expected to return true.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Threading;
using SeldeRo;
using Xunit;

/// <summary>
/// A socat pty pair: the stand-in indicator on one end, the program's side on the other, opened
/// as the main window opens a port.
/// </summary>
public sealed class PtyPair : IDisposable
{
    /// <summary>
    /// A fresh folder for each pair, so pairs never share link names.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
    readonly Process socat;
    readonly SerialPort devicePort;
    Thread thread;
    public readonly SerialIndicator Device;
    public readonly SerialPort Port;

    public PtyPair(string kind, bool boot = false)
    {
        Directory.CreateDirectory(dir);
        // socat joins two raw ptys with echo off and links them as "device" and "port" inside the
        // folder.
        socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + dir + "/device pty,raw,echo=0,link=" + dir + "/port") { UseShellExecute = false });
        // Waits up to 100 × 50 ms = 5 s for both links; past that it goes on without throwing.
        for (int i = 0; i < 100 && !(File.Exists(dir + "/device") && File.Exists(dir + "/port")); i++) Thread.Sleep(50);
        devicePort = new SerialPort(dir + "/device", 19200);
        devicePort.Open();
        Device = new SerialIndicator(devicePort, kind, boot);
        Port = new SerialPort(PortName, 19200);
        // A 300 ms read timeout ends reads from a silent device quickly.
        Port.ReadTimeout = 300;
    }

    public string PortName { get { return dir + "/port"; } }

    public PtyPair Start()
    {
        thread = new Thread(Device.Run) { IsBackground = true };
        thread.Start();
        // Returns only once the device signals it is listening, so the first request is not lost.
        Device.Ready.WaitOne();
        return this;
    }

    public FuelIndicator Connect(string kind)
    {
        Port.Open();
        return Indicator(kind);
    }

    public FuelIndicator Indicator(string kind)
    {
        // Any kind other than "A" or "D" gives a D2.
        return kind == "A" ? new KAR_FLI_AF(Port) : kind == "D" ? (FuelIndicator)new KAR_FLI_D(Port) : new KAR_FLI_D2(Port);
    }

    public void Dispose()
    {
        // The device loop is stopped and joined before the ports close; thread is null when Start
        // was never called.
        Device.Stop();
        if (thread != null) thread.Join();
        Port.Close();
        devicePort.Close();
        socat.Kill();
        socat.WaitForExit();
        Directory.Delete(dir, true);
    }
}

public class SerialIndicatorTests
{
    [Theory]
    [InlineData("A")]
    [InlineData("D")]
    [InlineData("D2")]
    public void ConnectReadWriteAndReadBack(string kind)
    {
        using (var pair = new PtyPair(kind).Start())
        {
            FuelIndicator fi = pair.Connect(kind);
            Assert.False(fi.getFuel());
            Assert.InRange(fi.fuel[0], 0, 1000);
            Assert.False(fi.GetSettings());
            Assert.Equal(1000, fi.fuelTank[0]);
            // A's default second calibration input is 2300; D and D2 default to 4096.
            Assert.Equal(kind == "A" ? 2300 : 4096, fi.cal0[1, 0]);

            int last = fi.calRowsCount - 1;
            fi.cal0[2, 0] = 3000; fi.cal0[2, 1] = 1500;
            // This touches the last row of the second table, so the whole table length is written.
            fi.cal1[last, 0] = 123; fi.cal1[last, 1] = 456;
            fi.fuelTank[1] = 1234;
            fi.Addrs[1] = 7;
            fi.TempSource = 2;
            fi.koef_anal[0] = 12.345f;
            Assert.False(fi.SaveSettings());

            // A new indicator object on the same port, so every value checked below comes from the
            // device.
            FuelIndicator read = pair.Indicator(kind);
            Assert.False(read.GetSettings());
            Assert.Equal(fi.cal0, read.cal0);
            Assert.Equal(fi.cal1, read.cal1);
            Assert.Equal(1234, read.fuelTank[1]);
            Assert.Equal(fi.mode, read.mode);
            // A keeps the analog coefficient; D and D2 keep addresses and the temperature source.
            if (kind == "A")
                Assert.Equal(12.345f, read.koef_anal[0]);
            else
            {
                Assert.Equal(7, read.Addrs[1]);
                Assert.Equal(2, read.TempSource);
            }

            // a D2 block that gets no answer fails the write
            if (kind == "D2")
            {
                pair.Device.SilentBlocks = true;
                Assert.True(fi.SaveSettings());
            }
        }
    }

    [Theory]
    [InlineData("A")]
    [InlineData("D")]
    [InlineData("D2")]
    public void DefaultsAreWrittenAndReadBack(string kind)
    {
        using (var pair = new PtyPair(kind).Start())
        {
            // The device's values are changed first, so the read-back shows defaults that were
            // really written.
            pair.Device.Cal[0][1, 1] = 5;
            pair.Device.Tank[0] = 5;
            FuelIndicator fi = pair.Connect(kind);
            Assert.True(fi.saveDefaultSettings());

            FuelIndicator read = pair.Indicator(kind);
            Assert.False(read.GetSettings());
            IndicatorFileTests.AssertSame(fi, read);
        }
    }

    [Theory]
    [InlineData("A")]
    [InlineData("D")]
    [InlineData("D2")]
    public void SilentOrMalformedReplyIsAFailure(string kind)
    {
        // Start is not called yet, so nothing answers the first reads.
        using (var pair = new PtyPair(kind))
        {
            FuelIndicator fi = pair.Connect(kind);
            Assert.True(fi.getFuel());
            Assert.True(fi.getFuel());
            // ErrorRead counts failed reads in a row: two silent reads give 2.
            Assert.Equal(2, fi.ErrorRead);

            // Malformed is set before the loop starts, so its first reply is already malformed.
            pair.Device.Malformed = true;
            pair.Start();
            Assert.True(fi.getFuel());
            Assert.Equal(3, fi.ErrorRead);
            Assert.True(fi.GetSettings());

            pair.Device.Malformed = false;
            Assert.False(fi.getFuel());
            // One good reply resets the count to 0.
            Assert.Equal(0, fi.ErrorRead);
        }
    }
}
