/*
 * Runs one EZScanner pass and reports how it ended. Each step runs only while no error text has
 * come back, and an exception's message counts as the error. Close runs in finally, even after a
 * failed Open. The error goes to the log, and a named ready file gets one Pages= or Error= line.
 */
namespace ScanHost
{
    using System;
    using PelviRix;

    /// <summary>
    /// Runs the first engine: opens the scanner, lists, or applies the settings and scans, and
    /// always closes.
    /// </summary>
    internal class ScanRunner
    {
        public static void RunScan(Parameters parameters, Logger log, EZScanner scanner)
        {
            string error;
            int pages = 0;
            try
            {
                error = scanner.Open(parameters.SetScanner);
                if (error == null && !scanner.PrintLists(parameters))
                {
                    error = ScanUtilities.IsSet(parameters.SetFileName) ? scanner.ApplySettings(parameters) : "No /SetFileName given: nothing scanned";
                    if (error == null)
                    {
                        pages = scanner.Scan(parameters);
                    }
                }
            }
            catch (Exception exception)
            {
                error = exception.Message;
            }
            finally
            {
                scanner.Close();
            }
            if (error != null)
            {
                ScanUtilities.Report(log, error);
            }
            if (ScanUtilities.IsSet(parameters.ReadyFile))
            {
                // A run that only printed lists has no error and writes Pages=0.
                Logger.WriteToReadyFile(parameters.ReadyFile, (error == null) ? "Pages=" + pages + "\r\n" : "Error=" + error + "\r\n");
            }
        }
    }
}
