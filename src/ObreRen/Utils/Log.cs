using System;
using System.IO;

namespace ObreRen.Utils
{
    /// <summary>
    /// Writes timestamped lines to one log file under the temp folder and to the console. The text
    /// is formatted only when arguments are given, since many callers pass interpolated text.
    /// </summary>
    public static class Log
    {
        private static readonly object obj = new object();
        private static readonly string LogFile = Path.Combine(Path.GetTempPath(), "VelroRen.log");

        public static void D(string format, params object[] args) => Write("D", format, args);

        /// <summary>
        /// Writes the text as it is, in the given console colour.
        /// </summary>
        public static void D(string text, ConsoleColor color) => Write("D", text, null, color);

        public static void E(string format, params object[] args) => Write("E", format, args);

        public static void DTccp(string format, params object[] args) => Write("D/Tccp", format, args);

        public static void ETccp(string format, params object[] args) => Write("E/Tccp", format, args);

        public static void ETag(string tag, string format, params object[] args) => Write("E/" + tag, format, args);

        private static void Write(string level, string format, object[] args, ConsoleColor? color = null)
        {
            string text = args != null && args.Length > 0 ? string.Format(format, args) : format;
            string line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {text}";
            lock (obj)
            {
                if (color.HasValue)
                {
                    Console.ForegroundColor = color.Value;
                    Console.WriteLine(line);
                    Console.ResetColor();
                }
                else
                {
                    Console.WriteLine(line);
                }
                try
                {
                    File.AppendAllText(LogFile, line + Environment.NewLine);
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
