/*
 * Server when a matching server registry key exists, otherwise Foundation.
 */
namespace FenmeBex.Installer.Core
{
	public enum SPEdition
	{
		Foundation,
		Server
	}
}
