/*
 * Vertical alignment values for styles; Inherit is the default zero value.
 */
namespace Athenaeum.Styles
{
	public enum VAlignment
	{
		Inherit,
		Top,
		Bottom,
		Middle
	}
}
