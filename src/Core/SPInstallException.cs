/*
 * Install failure whose only constructor takes a message and an inner exception.
 */
using System;

namespace FenmeBex.Installer.Core
{
	public class SPInstallException : Exception
	{
		public SPInstallException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
