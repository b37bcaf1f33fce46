/*
 * Holds one laid-out line: its box, plus a growable array of items with a separate count of used
 * slots. The Items array can have spare slots past Count, so loops over items must stop at Count.
 * Offset moves the line together with its items.
 */
using System;
using System.Drawing;

namespace Athenaeum.Formatting
{
	public class TextLine
	{
		private int m_x; 
		private int m_y;
		private int m_width;
		private int m_height;
		private TextLineItem[] m_items;
		private int m_itemsIndex;

		public TextLine()
		{
			m_items = new TextLineItem[0];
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

		public TextLineItem[] Items
		{
			get
			{
				return m_items;
			}
		}

		public int Count
		{
			get
			{
				return m_itemsIndex;
			}
		}

		public int AddItem(TextLineItem item)
		{
			int length = m_items.Length;

			if (m_itemsIndex >= length)
			{
				// The array grows by 10 slots whenever it is full.
				TextLineItem[] newItems = new TextLineItem[length + 10];

				Array.Copy(m_items, 0, newItems, 0, length);
				
				m_items = newItems;
				m_items[length] = item;
			}

			m_items[m_itemsIndex++] = item;

			// Returns the new item count.
			return m_itemsIndex;
		}

		/// <summary>
		/// Shifts the later items left by one over the removed slot and decrements the count.
		/// </summary>
		public void RemoveItem(int index)
		{
			int length = m_items.Length;

			if (index < length - 1)
			{
				Array.Copy(
					m_items, index + 1, m_items, index, length - index - 1
					);
			}

			m_itemsIndex--;
		}

		public virtual void Offset(int dx, int dy)
		{
			m_x += dx;
			m_y += dy;

			// Only the used slots are moved. Spare array slots past the count are left alone.
			for (int i = 0; i < m_itemsIndex; i++)
			{
				m_items[i].Offset(dx, dy);
			}
		}
	}
}
