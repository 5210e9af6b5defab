/*
 * xUnit tests for generation detection, the log and the crash file. They run against a registry
 * kept in files under the test folder. Before each test the constructor deletes the SOFTWARE
 * registry tree and installation.log. Register writes the same registry values SPVersion reads.
 * The start test hooks Application.Idle to read and close the first open form, so the message loop
 * returns.
 */
using System;
using System.IO;
using System.Windows.Forms;
using FenmeBex.Installer.Core;
using FenmeBex.Installer.Executor;
using Microsoft.Win32;
using Xunit;

namespace FenmeBex.Installer.Tests
{
	// One class: its tests share the registry folder and the log, so they run one at a time.
	public class SetupTests
	{
		/// <summary>
		/// This is the path Log.Initialize writes to, so the tests read exactly what Log produced.
		/// </summary>
		static readonly string LogPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "installation.log");

		static SetupTests()
		{
			// Mono reads it once, before the registry is first touched.
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "registry"));
		}

		public SetupTests()
		{
			// Passing false means no error when the tree is absent, as on the first run.
			Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE", false);
			File.Delete(LogPath);
		}

		static void Register(string version, string state, bool server)
		{
			Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Shared Tools\Web Server Extensions\" + version, "SharePoint", state);
			if (server)
			{
				// An empty key is enough, because SPVersion checks only whether it exists. Close
				// releases the handle.
				Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Office Server\" + version).Close();
			}
		}

		[Fact]
		public void StartRunsMainFormOfInstalledGeneration()
		{
			Register("15.0", "Installed", true);
			string title = null;
			EventHandler close = null;
			// Assigned after the declaration so the handler can unsubscribe itself on the first
			// Idle before closing the form.
			close = (sender, e) =>
			{
				Application.Idle -= close;
				Form form = Application.OpenForms[0];
				title = form.Text;
				form.Close();
			};
			Application.Idle += close;
			Log.Initialize();
			new Executor.Executor().Start();
			Log.Shutdown();
			string log = File.ReadAllText(LogPath);
			// A 15.0 registration maps to SP2013, and the form title carries that generation
			// assembly's file name.
			Assert.Equal("FenmeBex.Installer.SP2013.dll", title);
			Assert.Contains("Generation: SP2013. Edition: Server.", log);
			Assert.Contains("Preparation Completed.", log);
		}

		[Fact]
		public void NewestInstalledGenerationWins()
		{
			Register("14.0", "Installed", true);
			Register("15.0", "Installed", false);
			// An empty state is not "Installed", so 16.0 is skipped. 15.0 then beats 14.0, and its
			// missing server key gives Foundation.
			Register("16.0", string.Empty, true);
			SPVersion version = new SPVersion();
			Assert.Equal(SPGeneration.SP2013, version.Generation);
			Assert.Equal(SPEdition.Foundation, version.Edition);
		}

		[Fact]
		public void NothingInstalledIsNone()
		{
			Assert.Equal(SPGeneration.None, new SPVersion().Generation);
		}

		[Fact]
		public void SessionsAppendLevelsAndInnerExceptions()
		{
			Log.Write(LogLevel.None, "before");
			Log.Initialize();
			Log.Write(LogLevel.Success, "done {0}", 1);
			Log.Shutdown();
			Log.Initialize();
			Log.WriteException("failed", new InvalidOperationException("outer", new IOException("inner")));
			Log.Shutdown();
			Log.Write(LogLevel.None, "after");
			string log = File.ReadAllText(LogPath);
			Assert.Contains("Success: done 1", log);
			Assert.Contains("Error: failed", log);
			Assert.Contains("IOException: inner", log);
			// Writes before Initialize and after Shutdown are dropped, while both sessions are
			// appended to the same file.
			Assert.DoesNotContain("before", log);
			Assert.DoesNotContain("after", log);
		}

		[Fact]
		public void CrashFileHoldsException()
		{
			Globals.DumpErrorToCrashFile("Tests", new InvalidOperationException("crashed"));
			Assert.Contains("InvalidOperationException: crashed", File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Tests.crash.log")));
		}
	}
}
