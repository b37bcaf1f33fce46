/*
 * Offers installed font family names as a drop-down list, with an empty entry first. It is
 * non-exclusive, so a typed value that is not in the list is still accepted.
 */
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Drawing.Text;

namespace Athenaeum.Styles
{
	public class FontFaceTypeConverter : TypeConverter
	{
		public FontFaceTypeConverter()
		{
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context) 
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) 
		{
			InstalledFontCollection fonts = new InstalledFontCollection();
			ArrayList faces = new ArrayList();

			faces.Add("");

			foreach (FontFamily family in fonts.Families)
			{
				faces.Add(family.Name);
			}
			// The family names are copied out before disposal, so the returned list stays valid.
			fonts.Dispose();

			return new StandardValuesCollection(faces);
		}

		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) 
		{
			return false;
		}
	}
}
