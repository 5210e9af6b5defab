/*
 * Builds paths in the application's base directory for the four generation installer assemblies
 * and for crash logs. DumpErrorToCrashFile appends a timestamped exception entry to a crash log
 * there.
 */
using System;
using System.IO;

namespace FenmeBex.Installer.Core
{
	public static class Globals
	{
		public static readonly string FenmeBexInstallerSP2007Path = InAppFolder("FenmeBex.Installer.SP2007.dll");
		public static readonly string FenmeBexInstallerSP2010Path = InAppFolder("FenmeBex.Installer.SP2010.dll");
		public static readonly string FenmeBexInstallerSP2013Path = InAppFolder("FenmeBex.Installer.SP2013.dll");
		public static readonly string FenmeBexInstallerSP2016Path = InAppFolder("FenmeBex.Installer.SP2016.dll");

		// Not through Log: the crash can come from Log itself.
		public static void DumpErrorToCrashFile(string applicationName, Exception e)
		{
			// Appending keeps earlier crashes. Each entry is the timestamp, a newline, the
			// exception's full text, and a newline.
			File.AppendAllText(InAppFolder(applicationName + ".crash.log"), string.Format("{0}{1}{2}{1}", DateTime.Now, Environment.NewLine, e));
		}

		internal static string InAppFolder(string fileName)
		{
			// BaseDirectory rather than the working directory, so files sit beside the executable
			// wherever it is launched from.
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
		}
	}
}
