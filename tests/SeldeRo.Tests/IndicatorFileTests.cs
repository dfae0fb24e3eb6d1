/*
 * Tests the indicator classes' file handling: importing an Omnicomm LLS Monitor XML into a
 * CalTable, saving and reopening .fli files for each indicator kind, refusing a file of another
 * kind, range checks on calibration cells, and the CRC-8 that KAR_FLI_AFD uses. Fill sets the
 * fields the kinds share, SaveAndOpen repeats the main window's save and open, and AssertSame
 * compares the shared fields; SerialIndicatorTests also calls AssertSame.
 */
using System.IO;
using System.Text;
using System.Xml;
using SeldeRo;
using Xunit;

public class IndicatorFileTests
{
    // Sensor 0: 21 rows on a parabola (every interior row is 1 l off its neighbours' line),
    // sensor 1: 3 rows. Volumes are in tenths of a litre.
    static XmlDocument OmnicommFile()
    {
        var sb = new StringBuilder("<?xml version=\"1.0\"?><tns:vehicle xmlns:tns=\"urn:lls\"><sensor number=\"0\">");
        // Row i has code i*100 and volume i*i*10 tenths: for example, i = 3 gives code 300 and 90
        // tenths, or 9 l.
        for (int i = 0; i <= 20; i++) sb.Append("<value code=\"" + (i * 100) + "\">" + (i * i * 10) + "</value>");
        sb.Append("</sensor><sensor number=\"1\"><value code=\"0\">0</value><value code=\"50\">105</value><value code=\"4000\">2000</value></sensor></tns:vehicle>");
        var doc = new XmlDocument();
        doc.LoadXml(sb.ToString());
        return doc;
    }

    [Fact]
    public void OmnicommImportReducesLongTableToIndicatorRows()
    {
        FuelIndicator fi = new KAR_FLI_AF(null);
        // The table is sized by the indicator's row count, which is why the 21 source rows must be
        // cut down.
        var ct = new CalTable(fi.calRowsCount);

        Assert.True(ct.loadOmnicommLLSMonitorXML(OmnicommFile()));

        Assert.Equal(2, ct.CalTablesCount);
        Assert.Equal(new[] { 21, 3 }, ct.SourceRowsCount);
        // Sensor 0 keeps 20 rows of the 21, so exactly one row is dropped.
        Assert.Equal(20, ct.x[0].Length);
        // the first interior row went, every other row stays, litres are the tenths divided by 10
        Assert.Equal(new[] { 0, 200, 300 }, new[] { ct.x[0][0], ct.x[0][1], ct.x[0][2] });
        Assert.Equal(2000, ct.x[0][19]);
        // Row 19 is source row i = 20, with 4000 tenths, or 400 l.
        Assert.Equal(400, ct.y[0][19]);
        // The dropped row cost 1 l of accuracy, the parabola's deviation from its neighbours'
        // line.
        Assert.Equal(1, ct.Accuracy[0]);
        // Sensor 1's 3 rows all fit, and the unused entries after them stay 0.
        Assert.Equal(new[] { 0, 50, 4000, 0 }, new[] { ct.x[1][0], ct.x[1][1], ct.x[1][2], ct.x[1][3] });
        // 105 tenths becomes 10 l: the division truncates 10.5 down.
        Assert.Equal(10, ct.y[1][1]);
        // Nothing was dropped from sensor 1, so no accuracy was lost.
        Assert.Equal(0, ct.Accuracy[1]);

        // a shorter table loaded next leaves nothing of the first one
        var shorter = new XmlDocument();
        shorter.LoadXml("<tns:vehicle xmlns:tns=\"urn:lls\"><sensor number=\"0\"><value code=\"0\">0</value><value code=\"50\">105</value></sensor></tns:vehicle>");
        Assert.True(ct.loadOmnicommLLSMonitorXML(shorter));
        // The entry after the new rows is 0 again, not the old 200.
        Assert.Equal(new[] { 0, 50, 0 }, new[] { ct.x[0][0], ct.x[0][1], ct.x[0][2] });
        Assert.Equal(0, ct.y[0][19]);
        Assert.Equal(0, ct.Accuracy[0]);
    }

    // The main window's save and open: saveToXML, a declaration before the root, a .fli file,
    // XmlDocument.Load and loadFromXML.
    static void SaveAndOpen(FuelIndicator saved, FuelIndicator opened)
    {
        string file = Path.GetTempFileName();
        XmlDocument doc = saved.saveToXML();
        doc.InsertBefore(doc.CreateXmlDeclaration("1.0", "utf-8", null), doc.DocumentElement);
        doc.Save(file);

        var read = new XmlDocument();
        read.Load(file);
        File.Delete(file);
        // Here true means the file was loaded; the device calls in the other tests return false on
        // success.
        Assert.True(opened.loadFromXML(read));
    }

    static void Fill(FuelIndicator fi)
    {
        fi.mode = 2;
        fi.AvrgLevel = 7;
        fi.TempSource = 2;
        // Each channel gets different values, so swapped channels would fail the comparison.
        fi.fuelTank = new[] { 500, 300 };
        fi.fuelAlert = new[] { 50, 30 };
        fi.Addrs = new[] { 3, 4 };
        fi.koef_anal = new[] { 1.5f, 2.5f };
        fi.koef_freq = new[] { 1.25f, 0.75f };
        // Every row up to calRowsCount is filled, so the whole table goes through the file.
        for (int i = 0; i < fi.calRowsCount; i++)
        {
            fi.cal0[i, 0] = i * 10; fi.cal0[i, 1] = i * 3;
            fi.cal1[i, 0] = i * 20; fi.cal1[i, 1] = i * 7;
        }
    }

    /// <summary>
    /// Only the fields every kind keeps are compared; each caller checks its kind's own fields.
    /// </summary>
    internal static void AssertSame(FuelIndicator a, FuelIndicator b)
    {
        Assert.Equal(a.mode, b.mode);
        Assert.Equal(a.AvrgLevel, b.AvrgLevel);
        Assert.Equal(a.fuelTank, b.fuelTank);
        Assert.Equal(a.fuelAlert, b.fuelAlert);
        Assert.Equal(a.cal0, b.cal0);
        Assert.Equal(a.cal1, b.cal1);
    }

    [Fact]
    public void EachKindSavesAndOpensItsFile()
    {
        var a = new KAR_FLI_AF(null); Fill(a);
        var a2 = new KAR_FLI_AF(null);
        SaveAndOpen(a, a2);
        AssertSame(a, a2);
        Assert.Equal(a.koef_anal, a2.koef_anal);
        Assert.Equal(a.koef_freq, a2.koef_freq);

        var d = new KAR_FLI_D(null); Fill(d);
        var d2 = new KAR_FLI_D(null);
        SaveAndOpen(d, d2);
        AssertSame(d, d2);
        Assert.Equal(d.Addrs, d2.Addrs);
        Assert.Equal(d.TempSource, d2.TempSource);

        var e = new KAR_FLI_D2(null); Fill(e);
        var e2 = new KAR_FLI_D2(null);
        SaveAndOpen(e, e2);
        AssertSame(e, e2);
        Assert.Equal(e.Addrs, e2.Addrs);
        // Row 499 is filled and kept, so a D2 table holds at least 500 rows and all of them are
        // saved.
        Assert.Equal(499 * 7, e2.cal1[499, 1]);

        // KAR_FLI_AFD needs a HID device even when it only handles files.
        var u = new KAR_FLI_AFD(new StandInHidDevice()); Fill(u);
        u.savemode = 2;
        var u2 = new KAR_FLI_AFD(new StandInHidDevice());
        SaveAndOpen(u, u2);
        AssertSame(u, u2);
        Assert.Equal(u.koef_freq, u2.koef_freq);
        Assert.Equal(2, u2.savemode);
    }

    [Fact]
    public void FileOfAnotherKindIsRefused()
    {
        var d2File = new KAR_FLI_D2(null);
        var doc = d2File.saveToXML();
        doc.InsertBefore(doc.CreateXmlDeclaration("1.0", "utf-8", null), doc.DocumentElement);

        // A D2 file is refused by both the AF and the D readers.
        Assert.False(new KAR_FLI_AF(null).loadFromXML(doc));
        Assert.False(new KAR_FLI_D(null).loadFromXML(doc));
    }

    static void AssertCell(FuelIndicator fi, string input, string output, bool error)
    {
        var res = fi.checkCalCellValue(input, output);
        Assert.Equal(error, res.haveError);
        // An expected error must also carry a message for the user.
        if (error) Assert.False(string.IsNullOrEmpty(res.errorText));
    }

    [Fact]
    public void CalibrationCellsAreCheckedPerKind()
    {
        var a = new KAR_FLI_AF(null) { mode = 1 };
        // In mode 1, AF inputs go up to 2300; empty input and 2301 are errors.
        AssertCell(a, "2300", null, false);
        AssertCell(a, "", null, true);
        AssertCell(a, "2301", null, true);
        // AF outputs go up to 9999.
        AssertCell(a, null, "9999", false);
        AssertCell(a, null, "10000", true);
        a.mode = 0;
        // In mode 0 the input limit drops to 10, and non-numeric text is an error.
        AssertCell(a, "10", null, false);
        AssertCell(a, "11", null, true);
        AssertCell(a, "x", null, true);

        var d = new KAR_FLI_D(null);
        // D inputs go up to 4096, and an empty output is an error.
        AssertCell(d, "4096", null, false);
        AssertCell(d, "", null, true);
        AssertCell(d, "4097", null, true);
        AssertCell(d, null, "", true);

        var d2 = new KAR_FLI_D2(null);
        // D2 outputs go up to 99999, and a cell with neither value is an error.
        AssertCell(d2, null, "99999", false);
        AssertCell(d2, null, "100000", true);
        AssertCell(d2, "4097", null, true);
        AssertCell(d2, null, null, true);
    }

    [Fact]
    public void Crc8IsDallasMaxim()
    {
        // CRC-8/MAXIM-DOW of "123456789" is 0xA1; appending the CRC gives 0, as KAR_FLI_AFD checks.
        byte[] data = Encoding.ASCII.GetBytes("x123456789?");
        data[10] = 0xA1;
        // Start offset 1 skips the leading 'x', so bytes 1 to 9 are exactly "123456789"; data[10]
        // replaces the '?' with the CRC.
        Assert.Equal(0xA1, Crc8.gen(data, 1, 9));
        Assert.Equal(0, Crc8.gen(data, 1, 10));
    }
}
