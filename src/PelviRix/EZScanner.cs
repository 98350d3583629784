namespace PelviRix
{
    public class EZScanner
    {
        public EZScanner(Logger log)
        {
        }
    }
}
