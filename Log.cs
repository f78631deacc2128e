/*
 * Each call adds one line, "yyyy-MM-dd HH:mm:ss [Type] text", to log.txt in the application base
 * directory.
 */
using System.IO;

namespace GardaNia
{
    /// <summary>
    /// Appends timestamped lines to log.txt beside the program.
    /// </summary>
    internal static class Log
    {
        public enum MessageType { Info, Error }

        private static readonly object _lock = new();

        public static void Write(MessageType type, string text)
        {
            // The lock keeps concurrent writers in this process from interleaving their lines.
            lock (_lock)
                File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log.txt"), $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} [{type}] {text}{Environment.NewLine}");
        }
    }
}
