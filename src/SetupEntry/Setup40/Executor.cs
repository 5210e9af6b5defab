/*
 * Picks and starts the installer window that matches the installed SfenmeBex generation. Start
 * logs system and core-assembly details, then asks GetInstalledSPGeneration for the generation and
 * passes it to CreateMainForm. CreateMainForm loads the matching installer assembly from a path in
 * Globals, asks its IAppFormCreator types for a form, and Start then runs that form as the
 * application's message loop. An exception thrown during detection or loading ends in an error
 * box, a logged exception and an application exit, so both steps must succeed before a window
 * appears.
 */
using System;
using System.Linq;
using System.Security;
using System.Threading;
using System.Windows.Forms;
using FenmeBex.Installer.Core;
using System.Reflection;
using System.IO;
using System.Diagnostics;
using System.Security.Policy;

namespace FenmeBex.Installer.Executor
{
	[SPGenerationDependent(true, true, true, true)]
	class Executor
	{
		/// <summary>
		/// Log message templates; the {0} and {1} placeholders are filled from the extra arguments
		/// passed to Log.Write.
		/// </summary>
		private static class StringConstants
		{
			public const string PreparationStarted = "Preparation Started.";
			public const string CoreAssembly = "Core assembly: {0} (version {1}).";
			public const string DetectionSPVersion = "Detection of the installed SP version...";
			public const string FoundInstalledSP = "Found installed SfenmeBex. Generation: {0}. Edition: {1}.";
			public const string UnableToDetermineSPVersionError = "Unable to determine the version of the installed SfenmeBex. (error was occured).";
			public const string UnableToDetermineSPVersionUnknown = "Unable to determine the version of the installed SfenmeBex (unknown version or SfenmeBex is not installed).";
			public const string UnknownSPGeneration = "Unknown SfenmeBex generation: {0}.";
			public const string LoadingAssembly = "Loading assembly {0}...";
			public const string SearchingIAppFormCreator = "Assembly {0} (version {1}) has been loaded. Searching IAppFormCreator interface...";
			public const string TryCreateMainForm = "Try to create main form using creator type {0}...";
			public const string MainFormCreated = "Main form has been created.";
			public const string UnableToFindIAppFormCreator = "Unable to find type with inteface {0} in assembly {1}.";
			public const string UnableToStartApplication = "Unable to start application.";
			public const string PreparationCompleted = "Preparation Completed.";
		}

		public Executor()
		{
		}

		/// <summary>
		/// Blocks inside Application.Run until the main form closes; it is meant to run after
		/// Log.Initialize, because it writes to the log from its first line.
		/// </summary>
		public void Start()
		{
			Log.Write(LogLevel.Information, StringConstants.PreparationStarted);
			
			Log.Write(LogLevel.Information, Log.GetSystemInfo());
			
			try
			{
				// The core assembly is found through the Log type, so the log records which core
				// library and file version were actually loaded.
				Assembly asm = Assembly.GetAssembly(typeof(Log));
				if (asm != null)
				{
					Log.Write(LogLevel.Information, StringConstants.CoreAssembly, asm.FullName, GetFileVersion(asm.Location));
				}

				SPGeneration generation = GetInstalledSPGeneration();
				Form mainForm = CreateMainForm(generation);
				
				Log.Write(LogLevel.Success, StringConstants.PreparationCompleted);				
				Application.Run(mainForm);
			}
			catch (Exception e)
			{
				MessageBox.Show(string.Format(Resources.StrErrorUnhandledException, Path.GetFileName("installation.log"), Environment.NewLine, e.Message), Resources.StrError, MessageBoxButtons.OK, MessageBoxIcon.Error);
				Log.WriteException(StringConstants.UnableToStartApplication, e);
				// Exiting raises Application.ApplicationExit, where Program writes the session-end
				// marker and shuts the log down.
				Application.Exit();
			}
		}
		
		/// <summary>
		/// Throws InvalidOperationException both when reading the version fails (wrapping the
		/// cause) and when the generation is None, so a returned value is never None.
		/// </summary>
		private SPGeneration GetInstalledSPGeneration()
		{
			Log.Write(LogLevel.Information, StringConstants.DetectionSPVersion);
			
			SPGeneration result = SPGeneration.None;
			try
			{
				SPVersion version = new SPVersion();
				result = version.Generation;
				Log.Write(LogLevel.Information, StringConstants.FoundInstalledSP, version.Generation, version.Edition);
			}
			catch (Exception e)
			{
				throw new InvalidOperationException(StringConstants.UnableToDetermineSPVersionError, e);
			}

			// None means the product is not installed or its version is not recognised; either
			// case stops the installer.
			if (result == SPGeneration.None)
			{					
				throw new InvalidOperationException(StringConstants.UnableToDetermineSPVersionUnknown);
			}

			return result;
		}

		[SPGenerationDependent(true, true, true, true)]
		private Form CreateMainForm(SPGeneration generation)
		{
			string assemblyPath = null;
			// Each of the four known generations maps to its own installer assembly path; any
			// other value throws ArgumentException.
			if (generation == SPGeneration.SP2007)
			{
				assemblyPath = Globals.FenmeBexInstallerSP2007Path;
			}
			else if (generation == SPGeneration.SP2010)
			{
				assemblyPath = Globals.FenmeBexInstallerSP2010Path;
			}
			else if (generation == SPGeneration.SP2013)
			{
				assemblyPath = Globals.FenmeBexInstallerSP2013Path;
			}
			else if (generation == SPGeneration.SP2016)
			{
				assemblyPath = Globals.FenmeBexInstallerSP2016Path;
			}
			else
			{
				throw new ArgumentException(string.Format(StringConstants.UnknownSPGeneration, generation));
			}
			
			Log.Write(LogLevel.Information, StringConstants.LoadingAssembly, assemblyPath);
			Evidence ev = new Evidence();
			ev.AddHost(new Url(assemblyPath));
			ev.AddHost(new Zone(System.Security.SecurityZone.MyComputer));
			
			Assembly asm = Assembly.LoadFrom(assemblyPath);
			
			Log.Write(LogLevel.Information, StringConstants.SearchingIAppFormCreator, asm.FullName, GetFileVersion(assemblyPath));

			// GetTypes throws ReflectionTypeLoadException if some type cannot be loaded, and that
			// exception reaches the catch in Start.
			var types = asm.GetTypes();
			
			// Matching is by interface name only, so a type implementing a different interface
			// with that name passes this filter, but the cast below then throws
			// InvalidCastException.
			var creators = from type in types
						   where type.GetInterface("IAppFormCreator") != null && !type.IsAbstract
						   select type;

			// Creators are tried in GetTypes order; the first one that returns a non-null form
			// wins, and one that returns null passes control to the next.
			foreach (Type creatorType in creators)
			{
				Log.Write(LogLevel.Information, StringConstants.TryCreateMainForm, creatorType.FullName);
				// Needs a parameterless constructor; because this line is outside the try, its
				// failures are not turned into SPInstallException.
				IAppFormCreator creator = (IAppFormCreator)Activator.CreateInstance(creatorType);
				try
				{
					Form mainForm = creator.CreateMainForm();
					if (mainForm != null)
					{
						Log.Write(LogLevel.Information, StringConstants.MainFormCreated);
						Log.Write(LogLevel.Information, "Current UI Culture: {0}, Current Culture: {1}", Thread.CurrentThread.CurrentUICulture.Name, Thread.CurrentThread.CurrentCulture.Name);
						return mainForm;
					}
				}
				catch (SecurityException e)
				{
					throw new SPInstallException(Resources.StrErrorNoPermissionsForMainForm, e);
				}
			}

			// Reached when no creator type exists or every creator returned null.
			throw new InvalidOperationException(string.Format(StringConstants.UnableToFindIAppFormCreator, "IAppFormCreator", assemblyPath));
		}
		
		/// <summary>
		/// Relative paths are resolved against the current directory; a missing file gives
		/// "unknown", and FileVersion may be null when the file has no version resource.
		/// </summary>
		private string GetFileVersion(string path)
		{
			path = Path.GetFullPath(path);

			if (!File.Exists(path))
			{
				return "unknown";
			}

			FileVersionInfo info = FileVersionInfo.GetVersionInfo(path);
			return info.FileVersion;
		}
	}
}
