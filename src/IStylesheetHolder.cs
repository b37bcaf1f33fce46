/*
 * Exposes the stylesheet collection from which reading panes look up styles.
 */
using Athenaeum.Styles;

namespace Athenaeum
{
	public interface IStylesheetHolder
	{
		StylesheetCollection Stylesheets { get; }
	}
}
