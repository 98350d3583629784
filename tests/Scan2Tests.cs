using System.Drawing;
using System.IO;
using PdfSharp.Pdf.IO;
using Xunit;

public class Scan2Tests
{
    [Fact]
    public void Listing_prints_what_the_chosen_scanner_offers_and_scans_nothing()
    {
        string output = ScanRun.Start("/UseScan2 /GetScanners /GetResolutions /GetThreshold /SetScanner:\"virtual feeder\" /SetFileName:%list2.png");

        Assert.Contains("Scanners: Virtual Flatbed, Virtual Feeder", output);
        Assert.Contains("Resolutions: 100, 200, 300", output);
        Assert.Contains("Threshold: 0..255", output);
        Assert.False(File.Exists(ScanRun.File("list2.png")));
    }

    [Fact]
    public void Scan_renders_the_page_size_resolution_and_colour_type_and_reports_ready()
    {
        ScanRun.Sheets(true);
        ScanRun.Start("/UseScan2 /SetPageSize:A5 /SetResolution:75 /SetColorType:gray /SetFileName:%gray2.png /ReadyFile:%ready2");

        using (Bitmap page = new Bitmap(ScanRun.File("gray2.png")))
        {
            Assert.Equal(new Size(437, 620), page.Size);
            Color dark = page.GetPixel(10, 10), light = page.GetPixel(10, 600);
            Assert.True(dark.R == dark.G && dark.G == dark.B && dark.R < 20);
            Assert.True(light.R == light.G && light.G == light.B && light.R > 60 && light.R < 200);
        }
        Assert.Equal("Pages=1\r\n", File.ReadAllText(ScanRun.File("ready2.INI")));
    }

    [Fact]
    public void Feeder_writes_all_pages_into_one_pdf_or_numbered_files_up_to_the_number_asked()
    {
        ScanRun.Sheets(true, true, true);
        ScanRun.Start("/UseScan2 /SetScanner:\"Virtual Feeder\" /SetADF /SetMultiFile /SetResolution:100 /SetFileName:%all2.pdf");
        ScanRun.Start("/UseScan2 /SetScanner:\"Virtual Feeder\" /SetADF /SetDuplex:on /SetNumberOfImages:2 /SetResolution:100 /SetFileName:%page2.jpg");

        Assert.Equal(3, PdfReader.Open(ScanRun.File("all2.pdf"), PdfDocumentOpenMode.Import).PageCount);
        Assert.True(File.Exists(ScanRun.File("page2.jpg")) && File.Exists(ScanRun.File("page2_2.jpg")));
        Assert.False(File.Exists(ScanRun.File("page2_3.jpg")));
    }

    [Fact]
    public void Blank_pages_are_left_out_when_asked()
    {
        ScanRun.Sheets(false, true);
        ScanRun.Start("/UseScan2 /SetScanner:\"Virtual Feeder\" /SetADF /SetColorType:BW /IgnoreBlankPages /SetResolution:100 /SetFileName:%blank2.tif /SetMultiFile /ReadyFile:%blank2");

        Assert.Equal("Pages=1\r\n", File.ReadAllText(ScanRun.File("blank2.INI")));
    }

    [Theory]
    [InlineData("/SetScanner:Nobody", "Scanner not supported: Nobody")]
    [InlineData("/SetPageSize:A3", "Page size not supported: A3")]
    [InlineData("/SetColorType:Sepia", "Color type not supported: Sepia")]
    [InlineData("/SetADF", "Source not supported: Feeder")]
    public void Unsupported_values_are_reported_and_nothing_is_scanned(string setting, string message)
    {
        ScanRun.Sheets(true);
        string output = ScanRun.Start("/UseScan2 /SetFileName:%refused2.png " + setting);

        Assert.Contains(message, output);
        Assert.False(File.Exists(ScanRun.File("refused2.png")));
    }

    [Fact]
    public void Resolution_falls_to_the_closest_supported_one()
    {
        ScanRun.Sheets(true);
        string output = ScanRun.Start("/UseScan2 /SetResolution:250 /SetPageSize:A5 /SetFileName:%closest2.bmp");

        Assert.Contains("using 300", output);
        using (Bitmap page = new Bitmap(ScanRun.File("closest2.bmp")))
        {
            Assert.Equal(1749, page.Width);
        }
    }
}
