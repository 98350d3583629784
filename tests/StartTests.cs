/*
 * Checks the start-up pieces without scanning: the Parser filling Parameters, the settings loader,
 * the embedded help, the Logger's levels, the CodeTable lookups and the flag and count parsers.
 * Each test builds its own Parameters or temp files.
 */
using System.IO;
using System.Reflection;
using PelviRix;
using ScanHost;
using Xunit;

public class StartTests
{
    [Fact]
    public void Parser_reads_the_switch_forms_of_a_command_line()
    {
        Parameters parameters = new Parameters();
        // The exe path is quoted and holds a space. Switch names match regardless of case, a dash
        // with = works like a slash with a colon, quotes are stripped from values, and the JPEG
        // quality is read as a number.
        new Parser("\"C:\\Scan Host\\ScanHost.exe\" /getscanners -SetResolution=300 /SetFileName:\"C:\\out file.pdf\" /SetJpegQuality:80", parameters).Parse();

        Assert.True(parameters.GetScanners);
        Assert.Equal("300", parameters.SetResolution);
        Assert.Equal("C:\\out file.pdf", parameters.SetFileName);
        Assert.Equal(80, parameters.SetJpegQuality);
    }

    [Fact]
    public void Parser_marks_what_is_not_given_and_passes_over_unknown_switches()
    {
        Parameters parameters = new Parameters();
        // A number switch given with no value stays INT_NOT_SET, and an unset text switch holds
        // what AppSupport.pa returns for 0x6dc. The unknown /Bogus does not stop /SetADF after it
        // from being read.
        new Parser("ScanHost.exe /WaitForExit /Bogus:1 /SetADF", parameters).Parse();

        Assert.Equal(Parameters.INT_NOT_SET, parameters.WaitForExit);
        Assert.Equal(AppSupport.pa(0x6dc), parameters.SetScanner);
        Assert.True(parameters.SetADF);
    }

    [Fact]
    public void Help_text_is_embedded_under_the_name_Main_asks_for_and_names_every_switch()
    {
        // Every public property of Parameters must appear in the help as a slash and its name
        // followed by a colon or a space, so each new switch needs a help line.
        using (StreamReader reader = new StreamReader(typeof(Parameters).Assembly.GetManifestResourceStream(AppSupport.pa(0x768))))
        {
            string help = reader.ReadToEnd();

            Assert.Equal(PelviRix.Properties.Resources.help, help);
            foreach (PropertyInfo property in typeof(Parameters).GetProperties())
            {
                Assert.Matches("/" + property.Name + "[: ]", help);
            }
        }
    }

    [Fact]
    public void Settings_file_loads_switches_by_name_and_a_missing_file_loads_nothing()
    {
        string file = Path.GetTempFileName();
        // Keys match regardless of case, yes turns a flag on, a count that is not a number stays
        // INT_NOT_SET, and an unknown key is passed over. Loading a missing file afterwards
        // changes nothing and does not throw.
        File.WriteAllText(file, "[ScanHost]\r\nsetscanner=Office Feeder\r\nSetADF=yes\r\nSetNumberOfImages=x\r\nBogus=1\r\n");
        Parameters parameters = new Parameters();

        ScanUtilities.LoadSettings(parameters, file);
        ScanUtilities.LoadSettings(parameters, file + ".missing");

        Assert.Equal("Office Feeder", parameters.SetScanner);
        Assert.True(parameters.SetADF);
        Assert.Equal(Parameters.INT_NOT_SET, parameters.SetNumberOfImages);
    }

    [Fact]
    public void Log_writes_detailed_lines_only_at_the_detailed_level()
    {
        // Each logger writes to its path plus .LOG, and the encrypted one must not hold the line
        // as readable text.
        string normal = Path.GetTempFileName(), detailed = Path.GetTempFileName(), encrypted = Path.GetTempFileName();

        foreach (Logger log in new[] { new Logger(normal, Logger.LogLevel.NORMAL), new Logger(detailed, Logger.LogLevel.DETAILED), new Logger(encrypted, Logger.LogLevel.NORMAL, true) })
        {
            log.WriteLine("step line", Logger.LogLevel.DETAILED);
            log.WriteLine("normal line");
        }

        Assert.DoesNotContain("step line", File.ReadAllText(normal + ".LOG"));
        Assert.Contains("normal line", File.ReadAllText(normal + ".LOG"));
        Assert.Contains("step line", File.ReadAllText(detailed + ".LOG"));
        Assert.DoesNotContain("normal line", File.ReadAllText(encrypted + ".LOG"));
    }

    [Fact]
    public void Code_table_maps_page_sizes_both_ways_and_condition_codes_to_messages()
    {
        // Names are looked up regardless of case, and an unknown name gives -1.
        Assert.Equal("USLetter", CodeTable.GetCodeName(3));
        Assert.Equal(11, CodeTable.GetCodeValue("a3"));
        Assert.Equal(-1, CodeTable.GetCodeValue("Napkin"));
        Assert.Equal("Bad value", CodeTable.GetMessage(10));
        Assert.Equal(10, CodeTable.GetMessageCode("bad value"));
    }

    [Fact]
    public void Flags_and_counts_read_bad_text_as_off_and_not_set()
    {
        // A flag is trimmed and compared regardless of case, and anything else, including the
        // unset text value, reads as off. A count with trailing letters is not set.
        Assert.True(ScanUtilities.IsEnabled(" Yes "));
        Assert.False(ScanUtilities.IsEnabled("maybe"));
        Assert.False(ScanUtilities.IsEnabled(AppSupport.pa(0x6dc)));
        Assert.Equal(Parameters.INT_NOT_SET, ScanUtilities.ParseCount("12a"));
    }
}
