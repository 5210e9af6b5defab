/*
 * Log line severity; None writes the message with no prefix.
 */
namespace FenmeBex.Installer.Core
{
	public enum LogLevel
	{
		None,
		Information,
		Success,
		Error
	}
}
