/*
 * Appends timestamped lines to installation.log in the app folder through one shared static
 * writer. Initialize opens the writer, Write and WriteException format entries, and Shutdown
 * closes it.
 */
using System;
using System.Globalization;
using System.IO;

namespace FenmeBex.Installer.Core
{
	// Writes are ignored before Initialize and after Shutdown.
	public static class Log
	{
		private static StreamWriter writer;

		public static void Initialize()
		{
			// Append mode keeps earlier sessions, and AutoFlush puts each line on disk at once.
			writer = new StreamWriter(Globals.InAppFolder("installation.log"), true) { AutoFlush = true };
		}

		public static void Write(LogLevel level, string format, params object[] args)
		{
			// Line shape is date, time, then "Level: " unless the level is None, then the
			// formatted message. For example, Success with "done {0}" and 1 gives "... Success:
			// done 1".
			writer?.WriteLine("{0:yyyy-MM-dd HH:mm:ss} {1}{2}", DateTime.Now, level == LogLevel.None ? string.Empty : level + ": ", string.Format(format, args));
		}

		public static void WriteEmptyLine()
		{
			writer?.WriteLine();
		}

		public static void WriteException(string message, Exception e)
		{
			// The exception's text includes its type, message and inner exceptions.
			Write(LogLevel.Error, "{0}{1}{2}", message, Environment.NewLine, e);
		}

		public static string GetSystemInfo()
		{
			return string.Format("OS: {0}. CLR: {1}. 64-bit OS: {2}. Machine: {3}. User: {4}. Culture: {5}.", Environment.OSVersion, Environment.Version, Environment.Is64BitOperatingSystem, Environment.MachineName, Environment.UserName, CultureInfo.CurrentCulture.Name);
		}

		public static void Shutdown()
		{
			writer?.Close();
			// Nulling the writer makes later writes no-ops and lets Initialize open a new session.
			writer = null;
		}
	}
}
