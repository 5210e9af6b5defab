// Stand-in for the generation installers FenmeBex.Installer.SP2007/SP2010/SP2013/SP2016.dll,
// other parts of the product: the build copies this one assembly under the four names.
using System.IO;
using System.Windows.Forms;
using FenmeBex.Installer.Core;

namespace FenmeBex.Installer.Stub
{
	public class FormCreator : IAppFormCreator
	{
		public Form CreateMainForm()
		{
			return new Form { Text = Path.GetFileName(GetType().Assembly.Location) };
		}
	}
}
