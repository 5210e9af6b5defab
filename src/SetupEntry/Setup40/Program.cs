/*
 * Entry point of the installer. It attaches crash and exit handlers, stops unless the process
 * holds the administrator role, then starts the log and hands control to Executor.Start. The exit
 * handler writes the session-end marker and shuts the log down, pairing with the start marker
 * written after Log.Initialize.
 */
using System;
using System.Windows.Forms;
using System.Security.Principal;
using FenmeBex.Installer.Core;

namespace FenmeBex.Installer.Executor
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			// Handlers are attached first, so failures during the admin check and startup are also
			// dumped to the crash file.
			Application.ApplicationExit += Application_ApplicationExit;
			AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
			Application.ThreadException += Application_ThreadException;
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			
			// This check comes before Log.Initialize, so a refused run writes no log session.
			if (!IsRunAsAdmin())
			{
				MessageBox.Show(Resources.StrErrorAdminRequired, Resources.StrError, MessageBoxButtons.OK, MessageBoxIcon.Error);
				Application.Exit();
				return;
			}

			Log.Initialize();
			Log.Write(LogLevel.None, "================ Session Started ================");

			new Executor().Start();
		}

		static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			Globals.DumpErrorToCrashFile("Installer", e.ExceptionObject as Exception);
		}

		static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
		{
			Globals.DumpErrorToCrashFile("Installer", e.Exception);
		}

		static void Application_ApplicationExit(object sender, EventArgs e)
		{
			Log.Write(LogLevel.None, "================ Session Ended ================");
			Log.WriteEmptyLine();
			Log.Shutdown();
		}

		/// <summary>
		/// True only when the current token is in the built-in Administrators role; a non-elevated
		/// administrator under UAC does not pass.
		/// </summary>
		static bool IsRunAsAdmin()
		{
			var id = WindowsIdentity.GetCurrent();
			WindowsPrincipal principal = new WindowsPrincipal(id);
			return principal.IsInRole(WindowsBuiltInRole.Administrator);
		}
	}
}
