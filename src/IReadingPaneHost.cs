/*
 * Services a ReadingPane needs from its owner: window state for resize handling, stylesheets, and
 * status and page reporting.
 */
using System.Windows.Forms;

using Athenaeum.Styles;

namespace Athenaeum
{
	public interface IReadingPaneHost
	{
		FormWindowState WindowState { get; }
		
		IStylesheetHolder StylesheetHolder { get; }
		
		void SetStatusText(string format, params object[] args);
		void SetStatusReady();
		void SetPageNumber(int pageNumber, int totalPages, bool percent);
	}
}
