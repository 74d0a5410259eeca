/*
 * Both overloads end in the string one, which writes the local time as yyyy-MM-dd HH:mm:ss, then
 * the text, then a newline. The exception overload first joins the message and the stack trace on
 * separate lines.
 */
using System;
using System.IO;

namespace Brarolio.Helper
{
    /// <summary>
    /// Appends timestamped entries to ErrorLog.txt beside the running program.
    /// </summary>
    public static class LogHelper
    {
        private static readonly object logLock = new object();

        public static void WriteErrorLog(Exception ex)
        {
            WriteErrorLog(ex.Message + Environment.NewLine + ex.StackTrace);
        }

        public static void WriteErrorLog(string message)
        {
            // The lock only orders writers inside this process, and each append opens and closes
            // the file.
            lock (logLock)
            {
                File.AppendAllText(Path.Combine(AppContext.BaseDirectory, "ErrorLog.txt"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " : " + message + Environment.NewLine);
            }
        }
    }
}
