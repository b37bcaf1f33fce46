/*
 * Horizontal alignment values for styles; Inherit is the default zero value.
 */
namespace Athenaeum.Styles
{
	public enum HAlignment
	{
		Inherit,
		Left,
		Right,
		Center
	}
}
