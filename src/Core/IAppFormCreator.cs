/*
 * Contract for supplying the installer's main window form.
 */
using System.Windows.Forms;

namespace FenmeBex.Installer.Core
{
	public interface IAppFormCreator
	{
		Form CreateMainForm();
	}
}
