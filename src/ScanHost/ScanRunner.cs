namespace j
{
    using PelviRix;

    internal class ScanRunner
    {
        public static void RunScan(Parameters parameters, Logger log, EZScanner scanner)
        {
        }
    }
}
