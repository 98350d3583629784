/*
 * Runs both engines, the default one and /UseScan2, through the same jobs using theory data. Each
 * test draws sheets with ScanRun.Sheets, runs an engine with ScanRun.Start, and checks the printed
 * text and the files written. Start replaces % with the shared temp folder plus an engine prefix,
 * so the two engines' files never share a name. Tests run one at a time because Start swaps
 * Console.Out and Sheets sets a process-wide environment variable.
 */
using System.Drawing;
using System.IO;
using PdfSharp.Pdf.IO;
using Xunit;

/// <summary>
/// Each job runs through both engines: the default one and /UseScan2.
/// </summary>
public class ScanTests
{
    [Theory]
    [InlineData("")]
    [InlineData("/UseScan2")]
    public void Listing_prints_what_the_chosen_scanner_offers_and_scans_nothing(string engine)
    {
        // For /UseScan2, %list.png becomes UseScan2_list.png in the temp folder, while the default
        // engine's prefix is just an underscore. Listing switches alone must leave that file
        // unwritten.
        string output = ScanRun.Start(engine, "/GetScanners /GetResolutions /GetPageSizes /GetThreshold /SetScanner:\"virtual feeder\" /SetFileName:%list.png");

        Assert.Contains("Scanners: Virtual Flatbed, Virtual Feeder", output);
        Assert.Contains("Resolutions: 100, 200, 300", output);
        Assert.Contains("Page sizes: A4, USLetter, USLegal, A3", output);
        Assert.Contains("Threshold: 0..255", output);
        Assert.False(File.Exists(ScanRun.File(engine, "list.png")));
    }

    [Theory]
    [InlineData("")]
    [InlineData("/UseScan2")]
    public void Scan_renders_the_page_size_resolution_and_colour_type_and_reports_ready(string engine)
    {
        ScanRun.Sheets(true);
        ScanRun.Start(engine, "/SetPageSize:a5 /SetResolution:75 /SetColorType:gray /SetFileName:%gray.png /ReadyFile:%ready");

        using (Bitmap page = new Bitmap(ScanRun.File(engine, "gray.png")))
        {
            // A5 is 148 by 210 mm, which is 5.83 by 8.27 inches, and at 75 dpi that gives 437 by
            // 620 pixels.
            Assert.Equal(new Size(437, 620), page.Size);
            // The sheet's top half is black and its bottom half keeps the red fill. Gray output
            // must turn that red into equal channels between 60 and 200, so it is neither
            // thresholded to black nor to white.
            Color dark = page.GetPixel(10, 10), light = page.GetPixel(10, 600);
            Assert.True(dark.R == dark.G && dark.G == dark.B && dark.R < 20);
            Assert.True(light.R == light.G && light.G == light.B && light.R > 60 && light.R < 200);
        }
        // The engine adds .INI to the /ReadyFile path and writes the page count there.
        Assert.Equal("Pages=1\r\n", File.ReadAllText(ScanRun.File(engine, "ready.INI")));
    }

    [Theory]
    [InlineData("")]
    [InlineData("/UseScan2")]
    public void Feeder_writes_all_pages_into_one_pdf_or_numbered_files_up_to_the_number_asked(string engine)
    {
        ScanRun.Sheets(true, true, true);
        ScanRun.Start(engine, "/SetScanner:\"Virtual Feeder\" /SetADF /SetMultiFile /SetResolution:100 /SetFileName:%all.pdf");
        ScanRun.Start(engine, "/SetScanner:\"Virtual Feeder\" /SetADF /SetDuplex:on /SetNumberOfImages:2 /SetResolution:100 /SetFileName:%page.jpg");

        // With three marked sheets, /SetMultiFile puts every page into one PDF. The second run
        // names its first file page.jpg and its second page_2.jpg, and stops after two.
        Assert.Equal(3, PdfReader.Open(ScanRun.File(engine, "all.pdf"), PdfDocumentOpenMode.Import).PageCount);
        Assert.True(File.Exists(ScanRun.File(engine, "page.jpg")) && File.Exists(ScanRun.File(engine, "page_2.jpg")));
        Assert.False(File.Exists(ScanRun.File(engine, "page_3.jpg")));
    }

    [Theory]
    [InlineData("")]
    [InlineData("/UseScan2")]
    public void Blank_pages_are_left_out_when_asked(string engine)
    {
        ScanRun.Sheets(false, true);
        ScanRun.Start(engine, "/SetScanner:\"Virtual Feeder\" /SetADF /SetColorType:BW /IgnoreBlankPages /SetResolution:100 /SetFileName:%blank.tif /SetMultiFile /ReadyFile:%blank");

        // The first sheet is blank and is dropped, so only one page is counted.
        Assert.Equal("Pages=1\r\n", File.ReadAllText(ScanRun.File(engine, "blank.INI")));
    }

    [Theory]
    [InlineData("", "/SetScanner:Nobody", "Scanner not supported: Nobody")]
    [InlineData("/UseScan2", "/SetScanner:Nobody", "Scanner not supported: Nobody")]
    [InlineData("", "/SetPageSize:A3", "Page size not supported: A3")]
    [InlineData("/UseScan2", "/SetPageSize:A3", "Page size not supported: A3")]
    [InlineData("", "/SetColorType:Sepia", "Color type not supported: Sepia")]
    [InlineData("/UseScan2", "/SetColorType:Sepia", "Color type not supported: Sepia")]
    [InlineData("", "/SetADF", "Source not supported: Feeder")]
    [InlineData("/UseScan2", "/SetADF", "Source not supported: Feeder")]
    [InlineData("", "/SetRotation:45", "Rotation not supported: 45")]
    [InlineData("/UseScan2", "/SetRotation:45", "Rotation not supported: 45")]
    public void Unsupported_values_are_reported_and_nothing_is_scanned(string engine, string setting, string message)
    {
        ScanRun.Sheets(true);
        string output = ScanRun.Start(engine, "/SetFileName:%refused.png " + setting);

        // Each refusal is printed and stops the run before any file is written.
        Assert.Contains(message, output);
        Assert.False(File.Exists(ScanRun.File(engine, "refused.png")));
    }

    [Theory]
    [InlineData("")]
    [InlineData("/UseScan2")]
    public void Resolution_falls_to_the_closest_supported_one(string engine)
    {
        ScanRun.Sheets(true);
        string output = ScanRun.Start(engine, "/SetResolution:250 /SetPageSize:A5 /SetFileName:%closest.bmp");

        // 250 lies 50 away from both 200 and 300, and the tie goes to 300. That gives an A5 width
        // of about 1749 pixels instead of the roughly 1457 that 250 dpi would give.
        Assert.Contains("using 300", output);
        using (Bitmap page = new Bitmap(ScanRun.File(engine, "closest.bmp")))
        {
            Assert.Equal(1749, page.Width);
        }
    }
}
