/*
 * Appends timestamped entries to a log file, either as plain text or with each entry AES-encrypted
 * into its own Base64 line through Crypto.EncryptStringAES. The constructor settles the path with
 * CheckFileName, falls back to TorteRia.LOG in the application base directory, and writes a
 * session header. Text entries pass through WriteMessage, which filters by the instance level and
 * swallows write errors. WriteException first shapes an exception into a "[method(0xtoken):line]"
 * prefix. CheckFileName and WriteToReadyFile are static and also serve a separate ready file with
 * an .INI extension.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.Text;

namespace PelviRix
{
    public class Logger
    {
        /// <summary>
        /// This path is fixed in the constructor and is either the path CheckFileName accepted or
        /// the fallback file.
        /// </summary>
        private readonly string logFile;
        /// <summary>
        /// When true, each entry becomes one Base64 line, and GetSystemInfo also adds the current
        /// Windows identity.
        /// </summary>
        private readonly bool isEncrypted;
        /// <summary>
        /// This is the threshold. An entry is written when logLevel &gt;= its level, so a DETAILED
        /// logger writes NORMAL and DETAILED entries and a NORMAL logger writes only NORMAL ones.
        /// </summary>
        private readonly LogLevel logLevel;
        /// <summary>
        /// Passed as the secret for every encrypted entry. EncryptStringAES copies its length in
        /// bytes into a 32-byte key, so it must stay at most 32 ASCII characters.
        /// </summary>
        private const string EncryptionKey = "<LOG_ENCRYPTION_KEY>";

        /// <summary>
        /// The comparisons depend on the declared order: NORMAL is 0 and DETAILED is 1.
        /// </summary>
        public enum LogLevel
        {
            NORMAL,
            DETAILED
        }

        /// <summary>
        /// Adds ".LOG" or ".INI" unless the name already ends with it in any letter case. For
        /// example, "scan" with isLogFile true becomes "scan.LOG", and "a.log" is left alone. The
        /// result is null when the file cannot be touched or its directory cannot be created.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string CheckFileName(string fileName, bool isLogFile)
        {
            if (!fileName.ToUpper().EndsWith((!isLogFile) ? ".INI" : ".LOG"))
            {
                fileName += ((!isLogFile) ? ".INI" : ".LOG");
            }

            DirectoryInfo parent = Directory.GetParent(fileName);

            // If the folder exists, the file is created at once. If the folder is missing, only
            // the folder is made here, and the file appears on the first append.
            if (Directory.Exists(parent.FullName))
            {
                try
                {
                    // Appending an empty string creates a missing file without changing an
                    // existing one. A denied or failed write such as UnauthorizedAccessException
                    // or IOException falls to the general catch and rejects the name.
                    File.AppendAllText(fileName, string.Empty);
                }
                catch (FileNotFoundException)
                {
                }
                catch (Exception)
                {
                    fileName = null;
                }
            }
            else
            {
                try
                {
                    Directory.CreateDirectory(parent.FullName);
                }
                catch (Exception)
                {
                    fileName = null;
                }
            }

            return fileName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Logger(string fileName, LogLevel level, bool isEncrypted = false)
        {
            this.isEncrypted = isEncrypted;
            logLevel = level;
            // A rejected name does not stop logging, because the fixed fallback file is used
            // instead.
            fileName = Logger.CheckFileName(fileName, true);

            if (fileName == null)
            {
                logFile = AppDomain.CurrentDomain.BaseDirectory + "\\TorteRia.LOG";
            }
            else
            {
                logFile = fileName;
            }

            try
            {
                // The header is always written in plain text, even for encrypted logs, so a reader
                // of an encrypted log must skip these lines before Base64-decoding the rest.
                File.AppendAllText(logFile, "\r\n>> New session started [" + DateTime.Now + "] <<\r\n");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes the message as given to the ready file, which gets an .INI extension. It adds no
        /// timestamp and no encryption, and a null or empty name does nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteToReadyFile(string readyFile, string message)
        {
            if (!string.IsNullOrEmpty(readyFile))
            {
                readyFile = Logger.CheckFileName(readyFile, false);

                if (readyFile != null)
                {
                    try
                    {
                        File.AppendAllText(readyFile, message);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Returns an empty list unless the logger is DETAILED. Each WMI property is read in its
        /// own try, so one missing or failing property drops only its own line.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> GetSystemInfo()
        {
            List<string> list = new List<string>();

            if (logLevel >= LogLevel.DETAILED)
            {
                try
                {
                    ObjectQuery query = new ObjectQuery(AppSupport.pa(1678));
                    ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(query);

                    foreach (ManagementObject managementObject in managementObjectSearcher.Get())
                    {
                        try
                        {
                            list.Add(" > OS Version = " + managementObject[AppSupport.pa(1717)]);
                        }
                        catch (Exception)
                        {
                        }

                        try
                        {
                            // If the first property is an empty string, the other property is used
                            // for the "Operating System" line. If the first property is null,
                            // ToString throws and that line is skipped.
                            if (managementObject[AppSupport.pa(1730)].ToString() == string.Empty)
                            {
                                list.Add(" > Operating System = " + managementObject[AppSupport.pa(1741)]);
                            }
                            else
                            {
                                list.Add(" > Operating System = " + managementObject[AppSupport.pa(1730)]);
                            }
                        }
                        catch (Exception)
                        {
                        }

                        try
                        {
                            list.Add(" > Service Pack = " + managementObject[AppSupport.pa(1784)]);
                        }
                        catch (Exception)
                        {
                        }

                        try
                        {
                            list.Add(" > System Language = " + managementObject[AppSupport.pa(1793)]);
                        }
                        catch (Exception)
                        {
                        }
                    }

                    // The user identity is gathered only when the log is encrypted.
                    if (isEncrypted)
                    {
                        try
                        {
                            list.Add(" > System Name = " + WindowsIdentity.GetCurrent().Name);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch (Exception)
                {
                }

                // This line sits outside the WMI try, so the version of the assembly holding
                // Parameters is listed even when the query fails.
                list.Add(" > " + AppSupport.pa(1806) + typeof(Parameters).Assembly.GetName().Version);
            }

            return list;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WriteLine(string message, LogLevel level = LogLevel.NORMAL)
        {
            this.WriteMessage(message + "\r\n", level);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WriteSystemInfo(LogLevel level = LogLevel.NORMAL)
        {
            // The whole block is written as a single entry with no timestamp. When encrypted, it
            // becomes one Base64 line.
            if (logLevel >= LogLevel.DETAILED)
            {
                StringBuilder stringBuilder = new StringBuilder();
                foreach (string value in this.GetSystemInfo())
                {
                    stringBuilder.Append(value).Append("\r\n");
                }

                try
                {
                    File.AppendAllText(logFile, isEncrypted ? Crypto.EncryptStringAES(stringBuilder.ToString(), EncryptionKey) + "\r\n" : stringBuilder.ToString());
                }
                catch (Exception)
                {
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WriteException(Exception ex, LogLevel level = LogLevel.NORMAL)
        {
            // The name and token start from TargetSite, the method that threw. They are then
            // replaced by the last frame of the exception's trace, which is the outermost method
            // the exception passed through.
            if (logLevel >= level)
            {
                string methodName = ex.TargetSite.Name;
                // The token is printed as eight hex digits. For example, 100663297 prints as
                // "0x06000001".
                int methodToken = ex.TargetSite.MetadataToken;

                try
                {
                    StackTrace stackTrace = new StackTrace(ex);
                    StackFrame frame = stackTrace.GetFrame(stackTrace.FrameCount - 1);

                    methodName = frame.GetMethod().Name;
                    methodToken = frame.GetMethod().MetadataToken;
                }
                catch (Exception)
                {
                }

                StackTrace lineTrace = new StackTrace(ex, true);
                // GetFileLineNumber returns 0 when no symbol file is available, so the prefix then
                // shows ":0".
                int lineNumber = lineTrace.GetFrame(lineTrace.FrameCount - 1).GetFileLineNumber();
                bool translationFailed = false;
                string error = string.Empty;

                try
                {
                    // If translating the exception text throws, a fallback message without the
                    // translation is written, followed by ex.Message as a second entry.
                    error = "[" + methodName + "(0x" + methodToken.ToString("x8") + "):" + lineNumber + "] " + Utility.TranslateError(ex);
                }
                catch (Exception)
                {
                    translationFailed = true;

                    try
                    {
                        error = "Processing exception: [" + methodName + "(0x" + methodToken.ToString("x8") + "):" + lineNumber + "]";
                    }
                    catch (Exception)
                    {
                        error = "Unknown exception";
                    }
                }

                // The string overload adds the "$Exception: " prefix and applies the same level
                // check again.
                this.WriteException(error, level);

                if (translationFailed)
                {
                    this.WriteException(ex.Message, level);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WriteException(string error, LogLevel level = LogLevel.NORMAL)
        {
            if (logLevel >= level)
            {
                this.WriteMessage("$Exception: " + error + "\r\n", level);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WriteMessage(string message, LogLevel level = LogLevel.NORMAL)
        {
            if (logLevel >= level)
            {
                try
                {
                    // The timestamp uses DateTime's current-culture format. In encrypted logs the
                    // timestamp is encrypted along with the message, and each entry becomes its
                    // own Base64 line.
                    string text = "[" + DateTime.Now + "] " + message;

                    File.AppendAllText(logFile, isEncrypted ? Crypto.EncryptStringAES(text, EncryptionKey) + "\r\n" : text);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
