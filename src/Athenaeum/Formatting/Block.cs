/*
 * Builds and lays out a tree of blocks that mirrors the document's element tree. Each
 * ContainerBlock asks the Formatter to create one block per child element, and that call
 * recursively builds the child's own children. UpdateStyles takes a shared paint object from the
 * Formatter's current style, so it must run before Format, because the plain block reads its font
 * height. Format stacks children from top to bottom and records each block's bounds. Paint then
 * uses those bounds to skip children outside the view.
 */
using System.Collections;
using System.Drawing;

using FictionBook;

namespace Athenaeum.Formatting
{
	public class Block
	{
		private Formatter m_formatter;
		private Element m_element;
		private int m_id;
		private Rectangle m_bounds;
		private PaintObject m_paintObject;

		public Block(Formatter formatter, Element element, int id)
		{
			m_formatter = formatter;
			m_element = element;
			m_id = id;
		}

		public Formatter Formatter
		{
			get { return m_formatter; }
		}

		public Element Element
		{
			get { return m_element; }
		}

		public int Id
		{
			get { return m_id; }
		}

		public Rectangle Bounds
		{
			get { return m_bounds; }
			set { m_bounds = value; }
		}

		public PaintObject PaintObject
		{
			get { return m_paintObject; }
			set { m_paintObject = value; }
		}

		public virtual void BuildChildBlocks()
		{
		}

		public virtual void UpdateStyles()
		{
			// The result depends on whatever style is on top of the formatter's stack at this
			// moment, so callers push a block's style before this call and pop it after.
			m_paintObject = m_formatter.GetCurrentPaintObject();
		}

		/// <summary>
		/// A plain block (an empty line) takes the height of one line of its font.
		/// </summary>
		public virtual int Format(int left, int top, int width)
		{
			// A plain block is one font line high: with a font height of 19, a call at top 40
			// gives bounds from 40 to 59 and returns 19.
			m_bounds = new Rectangle(left, top, width, m_paintObject.Font.Height);
			return m_bounds.Height;
		}

		public virtual void Paint(PaintingContext context)
		{
		}

		public virtual void Offset(int dx, int dy)
		{
			// Only this block's own rectangle moves; ContainerBlock does not override this, so its
			// children's bounds stay where they were.
			m_bounds.Offset(dx, dy);
		}
	}

	public class ContainerBlock : Block
	{
		private BlockCollection m_childs = new BlockCollection();

		public ContainerBlock(Formatter formatter, Element element, int id)
			: base(formatter, element, id)
		{
		}

		public BlockCollection Childs
		{
			get { return m_childs; }
		}

		public override void BuildChildBlocks()
		{
			// CreateBlock registers each child and builds its subtree before returning, so the
			// whole tree is built depth first.
			foreach (Element element in Element.Childs)
				m_childs.Add(Formatter.CreateBlock(element));
		}

		public override void UpdateStyles()
		{
			base.UpdateStyles();

			foreach (Block block in m_childs)
				block.UpdateStyles();
		}

		public override int Format(int left, int top, int width)
		{
			int y = top;

			// Each child starts where the previous one ended: at top 100 with child heights 20 and
			// 30, y ends at 150 and the container reports 50.
			foreach (Block block in m_childs)
				y += block.Format(left, y, width);

			Bounds = new Rectangle(left, top, width, y - top);

			return y - top;
		}

		public override void Paint(PaintingContext context)
		{
			// Visibility is tested against the bounds set by the last Format call, so painting
			// before any Format call tests against empty rectangles.
			foreach (Block block in m_childs)
				if (block.Bounds.IntersectsWith(context.ViewBounds))
					block.Paint(context);
		}
	}

	/// <summary>
	/// A typed wrapper over CollectionBase: items are added and indexed as Block, and enumeration
	/// gives untyped objects.
	/// </summary>
	public class BlockCollection : CollectionBase
	{
		public Block this[int index]
		{
			get
			{
				return (Block)base.InnerList[index];
			}
		}

		public int Add(Block block)
		{
			return base.List.Add(block);
		}
	}
}
