/*
 * Tests for the style classes. The defaults must survive a save to XML and a restore unchanged.
 * Style.Update copies only the values that are set in the other style. A user Styles.xml in the
 * application-data folder is laid over the defaults when MainForm loads its stylesheets.
 */
using System.Drawing;
using System.IO;
using System.Xml;

using Athenaeum.Styles;
using Xunit;

namespace Athenaeum.Tests
{
	public class StylesTests
	{
		[Fact]
		public void DefaultStylesSaveAndRestoreTheSameValues()
		{
			StylesheetCollection defaults = new TestBooks().Stylesheets;
			XmlElement saved = defaults.SaveToXml(new XmlDocument());

			StylesheetCollection restored = new StylesheetCollection();
			restored.RestoreFromXml(saved);

			// Restoring and saving again must give exactly the same XML, so no value is lost or
			// changed by the round trip.
			Assert.Equal(saved.OuterXml, restored.SaveToXml(new XmlDocument()).OuterXml);
			Assert.NotNull(restored["Notes"]["Normal"]);
			Assert.NotNull(restored["Table Of Content"]["Link"]);
			Style title = restored["Text"]["Title"];
			// The Title font size is relative rather than absolute, with a value of 4.
			Assert.False(title.FontSize.IsAbsolute);
			Assert.Equal(4, title.FontSize.Value);
			Assert.Equal(HAlignment.Center, title.Alignment);
			// ARGB values are compared because Color equality also compares how a color was named.
			Assert.Equal(Color.Blue.ToArgb(), restored["Text"]["Link"].ForeColor.ToArgb());
		}

		[Fact]
		public void UpdateTakesOnlyTheValuesThatAreSet()
		{
			Style normal = new TestBooks().Stylesheets["Text"]["Normal"];
			// A new Style has no values set; only Bold and LeftIndent are set here.
			Style other = new Style("Other");
			other.Bold = Flag.On;
			other.LeftIndent = new Measure(3, true);

			normal.Update(other);

			Assert.Equal(Flag.On, normal.Bold);
			Assert.Equal(3, normal.LeftIndent.Value);
			// Values that the other style leaves unset keep Normal's defaults: not italic, 12
			// points, Times New Roman, left aligned.
			Assert.Equal(Flag.Off, normal.Italic);
			Assert.Equal(12, normal.FontSize.Value);
			Assert.Equal("Times New Roman", normal.FontFace);
			Assert.Equal(HAlignment.Left, normal.Alignment);
		}

		[Fact]
		public void UserStylesAreLaidOverTheDefaultsAtStart()
		{
			string folder = Path.GetDirectoryName(TestBooks.LongBook());
			Directory.CreateDirectory(Path.Combine(folder, "Athenaeum"));
			// The user file sets only Normal's font size in the Text sheet.
			File.WriteAllText(Path.Combine(folder, Path.Combine("Athenaeum", "Styles.xml")),
				"<Stylesheets><Stylesheet Name=\"Text\"><Style Name=\"Normal\" FontSize=\"14\" /></Stylesheet></Stylesheets>");

			using (MainForm form = new MainForm())
			{
				TestBooks.Call(form, "LoadStylesheets");

				Assert.Equal(14, form.Stylesheets["Text"]["Normal"].FontSize.Value);
				// Values the user file omits come from the defaults, and the Notes sheet keeps its
				// own size of 10.
				Assert.Equal("Times New Roman", form.Stylesheets["Text"]["Normal"].FontFace);
				Assert.Equal(10, form.Stylesheets["Notes"]["Normal"].FontSize.Value);
			}
		}
	}
}
