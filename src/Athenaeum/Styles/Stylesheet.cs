/*
 * Stylesheet is a named list of styles found by name, and StylesheetCollection is a named list of
 * stylesheets. The collection merges XML into its existing contents and writes every sheet back
 * with its styles. Both lookups scan in order and return the first match, or null when there is
 * none.
 */
using System.Collections;
using System.Xml;

namespace Athenaeum.Styles
{
	public class Stylesheet
	{
		private string m_name;
		private ArrayList m_styles = new ArrayList();

		public Stylesheet(string name)
		{
			m_name = name;
		}

		public string Name
		{
			get { return m_name; }
		}

		public ArrayList Styles
		{
			get { return m_styles; }
		}

		public Style this[string name]
		{
			get
			{
				// Styles are compared by exact, case-sensitive name; a later style with a
				// duplicate name can never be found here.
				foreach (Style style in m_styles)
					if (style.Name == name)
						return style;
				return null;
			}
		}

		public override string ToString()
		{
			return m_name;
		}
	}

	public class StylesheetCollection : CollectionBase
	{
		public Stylesheet this[string name]
		{
			get
			{
				foreach (Stylesheet stylesheet in base.InnerList)
					if (stylesheet.Name == name)
						return stylesheet;
				return null;
			}
		}

		/// <summary>
		/// Reads the stylesheets in place: a stylesheet or style that is there already
		/// takes every value of its element, the others are added.
		/// </summary>
		public void RestoreFromXml(XmlElement root)
		{
			// Sheets and styles that the XML does not mention are left as they are; nothing is
			// removed.
			foreach (XmlElement sheetElement in root.SelectNodes("Stylesheet"))
			{
				Stylesheet stylesheet = this[sheetElement.GetAttribute("Name")];
				if (stylesheet == null)
				{
					stylesheet = new Stylesheet(sheetElement.GetAttribute("Name"));
					base.List.Add(stylesheet);
				}

				foreach (XmlElement styleElement in sheetElement.SelectNodes("Style"))
				{
					// Matching is by name, so an existing Style object is updated in place and
					// references to it stay valid.
					Style style = stylesheet[styleElement.GetAttribute("Name")];
					if (style == null)
					{
						style = new Style(styleElement.GetAttribute("Name"));
						stylesheet.Styles.Add(style);
					}
					// This overwrites every value, so an attribute missing from the XML resets the
					// existing style's value to unset.
					style.RestoreFromXml(styleElement);
				}
			}
		}

		public XmlElement SaveToXml(XmlDocument xml)
		{
			XmlElement root = xml.CreateElement("Stylesheets");

			// Output order follows list order, and RestoreFromXml merges by name, so saving and
			// then restoring into the same collection changes nothing.
			foreach (Stylesheet stylesheet in base.InnerList)
			{
				XmlElement sheetElement = xml.CreateElement("Stylesheet");
				sheetElement.SetAttribute("Name", stylesheet.Name);
				foreach (Style style in stylesheet.Styles)
					sheetElement.AppendChild(style.SaveToXml(xml));
				root.AppendChild(sheetElement);
			}

			return root;
		}
	}
}
