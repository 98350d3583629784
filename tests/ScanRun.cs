using System;
using System.Drawing;
using System.IO;
using PelviRix;
using ScanHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs an engine as Main does, on sheets that the test draws, and gives what it printed.
/// </summary>
internal static class ScanRun
{
    public static readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

    /// <summary>
    /// Lays one sheet an entry into the page folder: true a sheet with a black half, false a blank one.
    /// </summary>
    public static void Sheets(params bool[] marked)
    {
        string pages = Directory.CreateDirectory(Path.Combine(Folder, "pages" + Guid.NewGuid())).FullName;
        for (int i = 0; i < marked.Length; i++)
        {
            using (Bitmap sheet = new Bitmap(40, 40))
            using (Graphics graphics = Graphics.FromImage(sheet))
            {
                graphics.Clear(Color.FromArgb(200, 40, 40));
                graphics.FillRectangle(marked[i] ? Brushes.Black : Brushes.White, 0, 0, 40, marked[i] ? 20 : 40);
                sheet.Save(Path.Combine(pages, "sheet" + i + ".png"));
            }
        }
        Environment.SetEnvironmentVariable("SCANHOST_PAGES", pages);
    }

    /// <summary>
    /// Runs the engine that the switches choose; % stands for the folder and the engine's prefix
    /// of the files it writes.
    /// </summary>
    public static string Start(string engine, string switches)
    {
        Parameters parameters = new Parameters();
        new Parser("ScanHost.exe " + engine + " " + switches.Replace("%", File(engine)), parameters).Parse();
        Logger log = new Logger(Path.Combine(Folder, "run.log"), Logger.LogLevel.DETAILED);
        StringWriter output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try
        {
            ScanUtilities.ConfigureScanLogging(!parameters.UseScan2, log);
            if (parameters.UseScan2)
            {
                ScanSession.RunScan(parameters, log, new Scanner(log));
            }
            else
            {
                ScanRunner.RunScan(parameters, log, new EZScanner(log));
            }
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    public static string File(string engine, string name = "")
    {
        return Path.Combine(Folder, engine.TrimStart('/') + "_" + name);
    }
}
