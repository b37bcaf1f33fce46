/*
 * Three-valued style setting: Inherit, On or Off, with Inherit as default.
 */
namespace Athenaeum.Styles
{
	public enum Flag
	{
		Inherit,
		On,
		Off
	}
}
