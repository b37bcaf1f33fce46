/*
 * Models a book as a tree of elements, where each element has an optional id and an ordered list
 * of child elements. Subclasses mark the kind of node, and a few add data: text, a link reference
 * or a name. ElementCollection is a typed list of elements. It can pick out the children of a
 * given type and deep-copy a subtree.
 */
using System;
using System.Collections;

namespace FictionBook
{
	public class Element
	{
		private string m_id;
		private ElementCollection m_childs;

		public Element()
		{
			m_childs = new ElementCollection();
		}

		public string Id
		{
			get { return m_id; }
			set { m_id = value; }
		}

		public ElementCollection Childs
		{
			get { return m_childs; }
		}

		public Element Clone()
		{
			// MemberwiseClone copies every field, including subclass fields such as text or link
			// reference, but leaves the copy pointing at this element's child collection.
			// Replacing m_childs gives the copy its own child tree, so adding to one does not
			// change the other.
			Element element = (Element)MemberwiseClone();
			element.m_childs = m_childs.Clone();
			return element;
		}
	}

	public class ElementCollection : CollectionBase
	{
		public Element this[int index]
		{
			get { return (Element)base.InnerList[index]; }
		}

		/// <summary>
		/// Matches by runtime type, so subclasses count too: asking for ParagraphElement also
		/// returns SubtitleElement, VerseElement and TableCellElement children. Only direct
		/// children are checked, and the result is a new collection holding the same instances, not
		/// copies.
		/// </summary>
		public ElementCollection this[Type type]
		{
			get
			{
				ElementCollection result = new ElementCollection();
				foreach (Element element in base.InnerList)
					if (type.IsInstanceOfType(element))
						result.Add(element);
				return result;
			}
		}

		public int Add(Element element)
		{
			return base.List.Add(element);
		}

		public void AddRange(ElementCollection elements)
		{
			foreach (Element element in elements)
				Add(element);
		}

		/// <summary>
		/// Recursive deep copy: each child's Clone clones its own children in turn, down to the
		/// leaves.
		/// </summary>
		public ElementCollection Clone()
		{
			ElementCollection result = new ElementCollection();
			foreach (Element element in base.InnerList)
				result.Add(element.Clone());
			return result;
		}
	}

	public class Body : Element
	{
		private string m_name;

		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}
	}

	public class TextElement : Element
	{
		private string m_text;

		public TextElement(string text)
		{
			m_text = text;
		}

		public string Text
		{
			get { return m_text; }
		}
	}

	public class LinkElement : Element
	{
		private string m_linkReference;

		public string LinkReference
		{
			get { return m_linkReference; }
			set { m_linkReference = value; }
		}
	}

	public class SectionElement : Element {}
	public class TitleElement : Element {}
	public class EmptyLineElement : Element {}
	public class StrongElement : Element {}
	public class EmphasisElement : Element {}
	public class PoemElement : Element {}
	public class StanzaElement : Element {}
	public class TableElement : Element {}
	public class TableRowElement : Element {}

	public class ParagraphElement : Element {}
	public class SubtitleElement : ParagraphElement {}
	public class VerseElement : ParagraphElement {}
	public class TableCellElement : ParagraphElement {}
}
