/*
 * Stores a reading position as a block id and, for paragraphs, an item index, and converts that
 * position back to a vertical pixel offset against the current layout. The XmlInclude attribute
 * and the parameterless constructors let XmlSerializer write and read a ParagraphPointer wherever
 * a Pointer is declared.
 */
using System;
using System.Xml.Serialization;

namespace Athenaeum.Formatting
{
	[XmlInclude(typeof(ParagraphPointer))]
	public class Pointer
	{
		/// <summary>
		/// Block index -1 is also what the parameterless constructors produce.
		/// </summary>
		public static readonly Pointer Start = new Pointer(-1);
		
		private int m_blockIndex;

		public Pointer()
			: this(-1)
		{
		}

		public Pointer(int blockIndex)
		{
			m_blockIndex = blockIndex;
		}

		public int BlockIndex
		{
			get
			{
				return m_blockIndex;
			}
			set
			{
				m_blockIndex = value;
			}
		}

		public virtual int ResolvePointerTop(Formatter formatter)
		{
			Block block = formatter.FindBlockById(m_blockIndex);

			// Returns -1 when no block has that id.
			return (block == null) ? -1 : block.Bounds.Top;
		}
	}

	public class ParagraphPointer : Pointer
	{
		private int m_itemIndex;

		public ParagraphPointer()
			: this(-1, -1)
		{
		}

		public ParagraphPointer(int blockIndex, int itemIndex)
			: base(blockIndex)
		{
			m_itemIndex = itemIndex;
		}

		public int ItemIndex
		{
			get
			{
				return m_itemIndex;
			}
			set
			{
				m_itemIndex = value;
			}
		}

		/// <summary>
		/// Returns the Y of the first line holding an item whose index is at least the stored one.
		/// This still works when the exact item was a trailing space removed from its line: if item
		/// 5 was dropped, the line containing item 6 is used.
		/// </summary>
		public override int ResolvePointerTop(Formatter formatter)
		{
			ParagraphBlock block = formatter.FindBlockById(BlockIndex) as ParagraphBlock;

			if (block == null)
			{
				return -1;
			}
			else
			{
				foreach (TextLine line in block.Lines)
				{
					int count = line.Count;

					for (int i = 0; i < count; i++)
					{
						TextLineItem item = line.Items[i];

						if (item.Index >= m_itemIndex)
						{
							return line.Y;
						}
					}
				}

				// When no such item exists, the block's top is used instead.
				return block.Bounds.Top;
			}
		}
	}
}
