/*
 * A positioned rectangle for one item on a line. It packs the item's markup index and bit flags
 * into a single integer that derived types may extend.
 */
using System;
using System.Drawing;

namespace Athenaeum.Formatting
{
	public class TextLineItem
	{
		/// <summary>
		/// The index occupies the low 16 bits, so an index of 65537 reads back as 1. Bits above are
		/// left for flags.
		/// </summary>
		private const int IndexMask = 0x0000ffff;

		private int m_x;
		private int m_y;
		private int m_width;
		private int m_height;

		protected int m_flags;

		public TextLineItem(int index)
		{
			m_flags = index;
		}

		public int X
		{
			get
			{
				return m_x;
			}
			set
			{
				m_x = value;
			}
		}

		public int Y
		{
			get
			{
				return m_y;
			}
			set
			{
				m_y = value;
			}
		}

		public int Width
		{
			get
			{
				return m_width;
			}
			set
			{
				m_width = value;
			}
		}

		public int Height
		{
			get
			{
				return m_height;
			}
			set
			{
				m_height = value;
			}
		}

		public Point Location
		{
			get
			{
				return new Point(m_x, m_y);
			}
			set
			{
				m_x = value.X;
				m_y = value.Y;
			}
		}

		public Size Size
		{
			get
			{
				return new Size(m_width, m_height);
			}
			set
			{
				m_width = value.Width;
				m_height = value.Height;
			}
		}

		public Rectangle Bounds
		{
			get
			{
				return new Rectangle(m_x, m_y, m_width, m_height);
			}
			set
			{
				m_x = value.X;
				m_y = value.Y;
				m_width = value.Width;
				m_height = value.Height;
			}
		}

		public int Index
		{
			get
			{
				return m_flags & IndexMask;
			}
		}

		/// <summary>
		/// Shifts only the position. The size stays the same.
		/// </summary>
		public virtual void Offset(int dx, int dy)
		{
			m_x += dx;
			m_y += dy;
		}
	}
}
