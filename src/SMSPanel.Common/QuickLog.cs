/*
 * Appends a timestamped title | message | detail line to QuickLog.txt in the app folder; the lock
 * keeps writers in this process from interleaving.
 */
using System;
using System.IO;

namespace SMSPanel.Common
{
    public static class QuickLog
    {
        private static readonly object Sync = new object();

        public static void Log(string title, string message, string detail)
        {
            lock (Sync)
            {
                File.AppendAllText(Path.Combine(AppContext.BaseDirectory, "QuickLog.txt"), $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {title} | {message} | {detail}{Environment.NewLine}");
            }
        }
    }
}
