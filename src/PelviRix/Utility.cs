/*
 * Turns an exception into one line: the short name of its type, a colon and its message.
 */
using System;
using System.Runtime.CompilerServices;

namespace PelviRix
{
    public static class Utility
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string TranslateError(Exception ex)
        {
            return ex.GetType().Name + ": " + ex.Message;
        }
    }
}
