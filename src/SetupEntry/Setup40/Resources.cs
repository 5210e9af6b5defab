/*
 * Constant English error texts for the setup executor. StrErrorUnhandledException is a format
 * string that takes three arguments, {0} to {2}.
 */
namespace FenmeBex.Installer.Executor
{
	static class Resources
	{
		public const string StrError = "Error";
		public const string StrErrorAdminRequired = "The installer must be run as administrator.";
		public const string StrErrorUnhandledException = "The installer could not start. See {0} for details.{1}{2}";
		public const string StrErrorNoPermissionsForMainForm = "No permission to create the installer's main form.";
	}
}
