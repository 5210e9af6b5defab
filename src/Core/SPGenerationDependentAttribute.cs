using System;

namespace FenmeBex.Installer.Core
{
	// Marks code that depends on the SharePoint generation: one flag each for SP2007, SP2010, SP2013, SP2016.
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
	public sealed class SPGenerationDependentAttribute : Attribute
	{
		/// <summary>
		/// The flags are not stored; nothing here reads them.
		/// </summary>
		public SPGenerationDependentAttribute(bool sp2007, bool sp2010, bool sp2013, bool sp2016)
		{
		}
	}
}
