/*
 * A named set of formatting values where each value can be left unset so it inherits: a null or
 * empty face, a null measure, Flag.Inherit, Color.Empty or HAlignment.Inherit. Update lays the set
 * values of another style over this one, which is how the Formatter resolves a style against its
 * parent. Styles read from and write to XML attributes, and unset values are omitted so that a
 * round trip keeps them inheriting. The property attributes group and edit the values in a
 * property grid.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Xml;

namespace Athenaeum.Styles
{
	public class Style
	{
		private string m_name;
		private string m_fontFace;
		private Measure m_fontSize;
		private Flag m_bold;
		private Flag m_italic;
		private Color m_foreColor;
		private Color m_backColor;
		private HAlignment m_alignment;
		private Measure m_firstLineIndent;
		private Measure m_leftIndent;
		private Measure m_rightIndent;

		/// <summary>
		/// The name is fixed at construction; it is what Stylesheet lookups and ToString use.
		/// </summary>
		public Style(string name)
		{
			m_name = name;
		}

		#region Properties

		[Browsable(false)]
		public string Name
		{
			get { return m_name; }
		}

		[Category("Font"), TypeConverter(typeof(FontFaceTypeConverter))]
		public string FontFace
		{
			get { return m_fontFace; }
			set { m_fontFace = value; }
		}

		[Category("Font"), Editor(typeof(MeasureUiTypeEditor), typeof(UITypeEditor))]
		public Measure FontSize
		{
			get { return m_fontSize; }
			set { m_fontSize = value; }
		}

		[Category("Font")]
		public Flag Bold
		{
			get { return m_bold; }
			set { m_bold = value; }
		}

		[Category("Font")]
		public Flag Italic
		{
			get { return m_italic; }
			set { m_italic = value; }
		}

		[Category("Colors")]
		public Color ForeColor
		{
			get { return m_foreColor; }
			set { m_foreColor = value; }
		}

		[Category("Colors")]
		public Color BackColor
		{
			get { return m_backColor; }
			set { m_backColor = value; }
		}

		[Category("Paragraph")]
		public HAlignment Alignment
		{
			get { return m_alignment; }
			set { m_alignment = value; }
		}

		[Category("Paragraph"), Editor(typeof(MeasureUiTypeEditor), typeof(UITypeEditor))]
		public Measure FirstLineIndent
		{
			get { return m_firstLineIndent; }
			set { m_firstLineIndent = value; }
		}

		[Category("Paragraph"), Editor(typeof(MeasureUiTypeEditor), typeof(UITypeEditor))]
		public Measure LeftIndent
		{
			get { return m_leftIndent; }
			set { m_leftIndent = value; }
		}

		[Category("Paragraph"), Editor(typeof(MeasureUiTypeEditor), typeof(UITypeEditor))]
		public Measure RightIndent
		{
			get { return m_rightIndent; }
			set { m_rightIndent = value; }
		}

		#endregion

		public override string ToString()
		{
			return m_name;
		}

		/// <summary>
		/// Takes each value that the other style sets and leaves the rest.
		/// </summary>
		public void Update(Style other)
		{
			// An empty face counts as unset, just as a null one does.
			if (other.m_fontFace != null && other.m_fontFace.Length > 0)
				m_fontFace = other.m_fontFace;
			// Measures are taken through Clone rather than by sharing the other style's Measure
			// object.
			if (other.m_fontSize != null)
				m_fontSize = other.m_fontSize.Clone();
			if (other.m_bold != Flag.Inherit)
				m_bold = other.m_bold;
			if (other.m_italic != Flag.Inherit)
				m_italic = other.m_italic;
			if (!other.m_foreColor.IsEmpty)
				m_foreColor = other.m_foreColor;
			if (!other.m_backColor.IsEmpty)
				m_backColor = other.m_backColor;
			if (other.m_alignment != HAlignment.Inherit)
				m_alignment = other.m_alignment;
			if (other.m_firstLineIndent != null)
				m_firstLineIndent = other.m_firstLineIndent.Clone();
			if (other.m_leftIndent != null)
				m_leftIndent = other.m_leftIndent.Clone();
			if (other.m_rightIndent != null)
				m_rightIndent = other.m_rightIndent.Clone();
		}

		#region Xml

		/// <summary>
		/// Every field is assigned, so an attribute missing from the element resets that value to
		/// unset. The name is not read here; the caller supplies it through the constructor.
		/// </summary>
		internal void RestoreFromXml(XmlElement element)
		{
			m_fontFace = ReadAttribute(element, "FontFace");
			m_fontSize = ReadMeasure(element, "FontSize");
			m_bold = (Flag)ReadEnum(element, "Bold", typeof(Flag));
			m_italic = (Flag)ReadEnum(element, "Italic", typeof(Flag));
			m_foreColor = ReadColor(element, "ForeColor");
			m_backColor = ReadColor(element, "BackColor");
			m_alignment = (HAlignment)ReadEnum(element, "Alignment", typeof(HAlignment));
			m_firstLineIndent = ReadMeasure(element, "FirstLineIndent");
			m_leftIndent = ReadMeasure(element, "LeftIndent");
			m_rightIndent = ReadMeasure(element, "RightIndent");
		}

		internal XmlElement SaveToXml(XmlDocument xml)
		{
			XmlElement element = xml.CreateElement("Style");

			element.SetAttribute("Name", m_name);
			WriteAttribute(element, "FontFace", m_fontFace);
			WriteAttribute(element, "FontSize", m_fontSize);
			// The cast to object makes both branches of the conditional the same type; an unset
			// flag becomes null and is not written.
			WriteAttribute(element, "Bold", m_bold == Flag.Inherit ? null : (object)m_bold);
			WriteAttribute(element, "Italic", m_italic == Flag.Inherit ? null : (object)m_italic);
			// Colours are written in HTML notation, which ColorTranslator.FromHtml reads back in
			// ReadColor.
			WriteAttribute(element, "ForeColor", m_foreColor.IsEmpty ? null : ColorTranslator.ToHtml(m_foreColor));
			WriteAttribute(element, "BackColor", m_backColor.IsEmpty ? null : ColorTranslator.ToHtml(m_backColor));
			WriteAttribute(element, "Alignment", m_alignment == HAlignment.Inherit ? null : (object)m_alignment);
			WriteAttribute(element, "FirstLineIndent", m_firstLineIndent);
			WriteAttribute(element, "LeftIndent", m_leftIndent);
			WriteAttribute(element, "RightIndent", m_rightIndent);

			return element;
		}

		private static string ReadAttribute(XmlElement element, string name)
		{
			return element.HasAttribute(name) ? element.GetAttribute(name) : null;
		}

		private static Measure ReadMeasure(XmlElement element, string name)
		{
			string value = ReadAttribute(element, name);
			return value == null ? null : new Measure(value);
		}

		private static object ReadEnum(XmlElement element, string name, Type type)
		{
			string value = ReadAttribute(element, name);
			// A missing attribute gives the boxed integer 0, which unboxes to the enum member
			// whose value is 0. A name that does not match a member makes Enum.Parse throw.
			return value == null ? 0 : Enum.Parse(type, value);
		}

		private static Color ReadColor(XmlElement element, string name)
		{
			string value = ReadAttribute(element, name);
			// Text that FromHtml cannot parse throws, which aborts the whole restore.
			return value == null ? Color.Empty : ColorTranslator.FromHtml(value);
		}

		private static void WriteAttribute(XmlElement element, string name, object value)
		{
			// Null values and values whose text is empty are skipped, so the element carries only
			// set values; measures are written through their ToString.
			if (value != null && value.ToString().Length > 0)
				element.SetAttribute(name, value.ToString());
		}

		#endregion
	}
}
