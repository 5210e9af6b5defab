/*
 * Values index SPVersion.Versions, so the order matters; None means nothing detected.
 */
namespace FenmeBex.Installer.Core
{
	public enum SPGeneration
	{
		None,
		SP2007,
		SP2010,
		SP2013,
		SP2016
	}
}
