/*
 * Scans version keys from the newest generation down and stops at the first one whose value is
 * "Installed", so the newest installed generation wins. If none matches, the properties keep their
 * defaults, None and Foundation.
 */
using Microsoft.Win32;

namespace FenmeBex.Installer.Core
{
	// Reads the generation and edition of the installed SharePoint from its registration in the registry.
	public class SPVersion
	{
		/// <summary>
		/// Indexed by the SPGeneration value. Slot 0 belongs to None and is never read, because the
		/// loop stops above None.
		/// </summary>
		private static readonly string[] Versions = { null, "12.0", "14.0", "15.0", "16.0" };

		public SPGeneration Generation { get; private set; }
		public SPEdition Edition { get; private set; }

		public SPVersion()
		{
			for (SPGeneration generation = SPGeneration.SP2016; generation > SPGeneration.None; generation--)
			{
				string version = Versions[(int)generation];
				// Calling Equals on the literal makes a missing value, which comes back as null,
				// simply fail the check; any other value, such as an empty string, is skipped too.
				if ("Installed".Equals(Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Shared Tools\Web Server Extensions\" + version, "SharePoint", null)))
				{
					Generation = generation;
					using (RegistryKey server = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Office Server\" + version))
					{
						// Only the key's presence counts. For example, SP2013 with a 15.0 server
						// key gives Server.
						Edition = server == null ? SPEdition.Foundation : SPEdition.Server;
					}
					return;
				}
			}
		}
	}
}
