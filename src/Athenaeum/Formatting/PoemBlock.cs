/*
 * Styled block types for poems, stanzas, verses, sections, titles of tables, and table parts. Each
 * of the styled types pushes a named stylesheet style around the base style update, so its own or
 * its children's paragraphs capture that style, and then pops it to restore the stack for
 * siblings. The table types size rows and cells. TableBlock counts its rows and its widest row
 * after children are built. TableRowBlock splits its width among its cells.
 */
using System;

using FictionBook;

using Athenaeum.Styles;

namespace Athenaeum.Formatting
{
	public class PoemBlock : ContainerBlock
	{
		public PoemBlock(Formatter formatter, Element element, int id)
			: base(formatter, element, id)
		{
		}

		public override void UpdateStyles()
		{
			Formatter.PushStyle("Poem");
			base.UpdateStyles ();
			Formatter.PopStyle();
		}
	}

	public class StanzaBlock : ContainerBlock
	{
		public StanzaBlock(Formatter formatter, Element element, int id)
			: base(formatter, element, id)
		{
		}

		public override void UpdateStyles()
		{
			Formatter.PushStyle("Stanza");
			base.UpdateStyles ();
			Formatter.PopStyle();
		}
	}

	public class VerseBlock : ParagraphBlock
	{
		public VerseBlock(Formatter formatter, Element element, int id)
			: base(formatter, element, id)
		{
		}

		public override void UpdateStyles()
		{
			Formatter.PushStyle("Verse");
			base.UpdateStyles ();
			Formatter.PopStyle();
		}
	}
	public class SectionBlock : ContainerBlock
	{
		public SectionBlock(Formatter formatter, Element element, int id)
			: base(formatter, element, id)
		{
		}

		public override void UpdateStyles()
		{
			Formatter.PushStyle("Section");
			base.UpdateStyles ();
			Formatter.PopStyle();
		}
	}

	public class TableBlock : ContainerBlock
	{
		private int m_borderWidth;
		private int m_rowCount;
		private int m_columnCount;

		public TableBlock(Formatter formatter, Element element, int id)
			: base(formatter, element, id)
		{
		}

		public int BorderWidth
		{
			get
			{
				return m_borderWidth;
			}
			set
			{
				m_borderWidth = value;
			}
		}

		/// <summary>
		/// Every child is cast to TableRowBlock, so a child of any other type throws
		/// InvalidCastException here. The column count becomes the largest cell count found in any
		/// row.
		/// </summary>
		public override void BuildChildBlocks()
		{
			base.BuildChildBlocks ();

			for (int i = 0; i < Childs.Count; i++)
			{
				TableRowBlock row = (TableRowBlock)Childs[i];
				m_columnCount = Math.Max(m_columnCount, row.Childs.Count);
			}

			m_rowCount = Childs.Count;
		}
	}

	public class TableRowBlock : ContainerBlock
	{
		public TableRowBlock(Formatter formatter, Element element, int id)
			: base(formatter, element, id)
		{
		}

		/// <summary>
		/// Gives each cell an equal share of the row width, with the remainder going one pixel at a
		/// time to the leading cells. For example, width 100 over 3 cells gives 34, 33 and 33.
		/// </summary>
		public override int Format(int left, int top, int width)
		{
			int count = Childs.Count;

			if (count == 0)
			{
				// A row with no cells reports zero height and leaves Bounds unchanged.
				return 0;
			}

			int y = top;
			int x = left;
			int dw = width / count;
			int ew = width % count;			
			int height = 0;

			for (int i = 0; i < count; i++)
			{
				TableCellBlock cell = (TableCellBlock)Childs[i];
				int cellWidth = dw;

				if (i < ew)
				{
					cellWidth++;
				}

				int cellHeight = cell.Format(x, y, cellWidth);

				// The row is as tall as its tallest cell. Shorter cells are not reformatted to
				// match.
				height = Math.Max(height, cellHeight);
				x += cellWidth;
			}

			Bounds = new System.Drawing.Rectangle(left, top, width, height);

			return height;
		}
	}

	/// <summary>
	/// A table cell lays out its content as a paragraph within the width its row assigns.
	/// </summary>
	public class TableCellBlock : ParagraphBlock
	{
		private int m_borderWidth;

		public TableCellBlock(Formatter formatter, Element element, int id)
			: base(formatter, element, id)
		{
		}

		public int BorderWidth
		{
			get
			{
				return m_borderWidth;
			}
			set
			{
				m_borderWidth = value;
			}
		}
	}
}
