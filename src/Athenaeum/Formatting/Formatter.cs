/*
 * Turns a document's element tree into a tree of blocks and keeps everything the blocks need to
 * style, measure and page themselves. The constructor creates an off-screen Graphics for
 * measuring, builds the block tree from the root element, and resolves styles through a stack that
 * blocks push and pop as they walk the tree. Resolved styles become GDI paint objects, which are
 * cached by their visual properties and shared between blocks. Format lays out the tree to the
 * page width and remembers the page size for the page-break helpers. The formatter owns every
 * cached paint object, and Dispose frees them.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Text;

using FictionBook;

using Athenaeum.Styles;

namespace Athenaeum.Formatting
{
	public class Formatter : IDisposable
	{
		private Document m_document;
		private Stylesheet m_stylesheet;
		private Block m_rootBlock;
		private Size m_pageSize;

		// GDI
		private Bitmap m_bitmap;
		private Graphics m_graphics;
		private StringFormat m_stringFormat;
		private TextRenderingHint m_textRenderingHint = TextRenderingHint.AntiAlias;
		private Hashtable m_paintObjects = new Hashtable();

		// Blocks by id and by element
		private ArrayList m_blocks = new ArrayList();
		private Hashtable m_elementBlocks = new Hashtable();

		// Resolved styles
		private Stack m_styles = new Stack();

		public Formatter(Document document, Element root, Stylesheet stylesheet)
		{
			m_document = document;
			m_stylesheet = stylesheet;

			// A 1x1 bitmap gives a Graphics for text measurement and DPI without needing a window;
			// Dispose releases it together with the Graphics.
			m_bitmap = new Bitmap(1, 1);
			m_graphics = Graphics.FromImage(m_bitmap);
			m_graphics.TextRenderingHint = m_textRenderingHint;
			m_stringFormat = (StringFormat)StringFormat.GenericTypographic.Clone();
			// The typographic format is cloned so that these flags (measure trailing spaces, no
			// wrapping, no clipping) do not change the shared GenericTypographic instance.
			m_stringFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap | StringFormatFlags.NoClip;

			// With no root there are no blocks: Format returns 0 and FindBlockAtPoint returns
			// null.
			if (root != null)
				m_rootBlock = CreateBlock(root);

			// Styles are resolved only after the whole block tree exists, so every block gets a
			// paint object before the first Format call.
			UpdateStyles();
		}

		public void Dispose()
		{
			// Blocks keep references to these paint objects, so no block may be formatted or
			// painted after Dispose.
			foreach (PaintObject paintObject in m_paintObjects.Values)
				paintObject.Dispose();
			m_paintObjects.Clear();

			m_stringFormat.Dispose();
			m_graphics.Dispose();
			m_bitmap.Dispose();
		}

		#region Properties

		public Document Document
		{
			get { return m_document; }
		}

		public Stylesheet Stylesheet
		{
			get { return m_stylesheet; }
		}

		public Block RootBlock
		{
			get { return m_rootBlock; }
		}

		public Size PageSize
		{
			get { return m_pageSize; }
		}

		public Graphics Graphics
		{
			get { return m_graphics; }
		}

		public StringFormat StringFormat
		{
			get { return m_stringFormat; }
		}

		public TextRenderingHint TextRenderingHint
		{
			get { return m_textRenderingHint; }
		}

		#endregion

		#region Blocks

		internal Block CreateBlock(Element element)
		{
			Block block;
			// The id equals the block's index in m_blocks, which lets FindBlockById index the list
			// directly.
			int id = m_blocks.Count;

			// The first matching test decides the block type. Empty lines get a plain one-line
			// Block, and any other element type becomes a generic ContainerBlock.
			if (element is Body || element is SectionElement)
				block = new SectionBlock(this, element, id);
			else if (element is TitleElement)
				block = new TitleBlock(this, element, id);
			else if (element is SubtitleElement)
				block = new SubtitleBlock(this, element, id);
			else if (element is VerseElement)
				block = new VerseBlock(this, element, id);
			else if (element is TableCellElement)
				block = new TableCellBlock(this, element, id);
			else if (element is ParagraphElement)
				block = new ParagraphBlock(this, element, id);
			else if (element is PoemElement)
				block = new PoemBlock(this, element, id);
			else if (element is StanzaElement)
				block = new StanzaBlock(this, element, id);
			else if (element is TableElement)
				block = new TableBlock(this, element, id);
			else if (element is TableRowElement)
				block = new TableRowBlock(this, element, id);
			else if (element is EmptyLineElement)
				block = new Block(this, element, id);
			else
				block = new ContainerBlock(this, element, id);

			m_blocks.Add(block);
			// If the same element reaches this method twice, the later block replaces the earlier
			// one in this lookup.
			m_elementBlocks[element] = block;
			// The block is registered before its children are built, so ids follow preorder: a
			// parent always has a lower id than its descendants.
			block.BuildChildBlocks();

			return block;
		}

		public Block FindBlockById(int id)
		{
			// Any id outside 0 to Count-1, including a negative one, gives null rather than an
			// exception.
			return (id >= 0 && id < m_blocks.Count) ? (Block)m_blocks[id] : null;
		}

		public Block FindBlockForElement(Element element)
		{
			// Hashtable returns null for an element with no block.
			return (Block)m_elementBlocks[element];
		}

		public Block FindBlockAtPoint(Point pt)
		{
			Block block = m_rootBlock;
			if (block == null || !block.Bounds.Contains(pt))
				return null;

			// The search descends to the deepest block that contains the point, and the first
			// matching child in list order wins. If no child contains the point, for example when
			// it falls in a gap, the container itself is returned.
			while (block is ContainerBlock)
			{
				Block child = null;
				foreach (Block b in ((ContainerBlock)block).Childs)
					if (b.Bounds.Contains(pt))
					{
						child = b;
						break;
					}

				if (child == null)
					break;
				block = child;
			}

			return block;
		}

		#endregion

		#region Formatting

		/// <summary>
		/// Lays out every block to the page width; returns the document's height.
		/// </summary>
		public int Format(Size pageSize)
		{
			m_pageSize = pageSize;

			// The root is laid out at the origin with the page width; the page height is only
			// stored for RectangleFitsOnPage and AdjustToPage.
			return (m_rootBlock == null) ? 0 : m_rootBlock.Format(0, 0, pageSize.Width);
		}

		/// <summary>
		/// One unit is an eighth of an inch.
		/// </summary>
		public int UnitsToPixels(Measure units)
		{
			// With value 12 at DpiX 96, this gives 12 * 96 / 8 = 144 pixels, truncated toward
			// zero. A null measure gives 0.
			return (units == null) ? 0 : (int)(units.Value * m_graphics.DpiX / 8);
		}

		public bool RectangleFitsOnPage(Rectangle rect)
		{
			// A page height of zero or less means no paging, so everything fits.
			if (m_pageSize.Height <= 0)
				return true;

			// Compares the page index of the first and last pixel rows. With page height 1000, top
			// 990 and height 20 gives 0 against 1009/1000 = 1, so it does not fit. A zero height
			// counts as one row.
			return rect.Top / m_pageSize.Height == (rect.Top + Math.Max(rect.Height, 1) - 1) / m_pageSize.Height;
		}

		public int AdjustToPage(int y)
		{
			if (m_pageSize.Height <= 0)
				return y;

			// Returns the top of the following page: with page height 1000, both y 1500 and y 1000
			// give 2000, so a y already on a boundary still moves a full page.
			return (y / m_pageSize.Height + 1) * m_pageSize.Height;
		}

		#endregion

		#region Styles

		public void UpdateStyles()
		{
			// The bottom of the stack: what Normal leaves to inherit
			Style bottom = new Style(String.Empty);
			bottom.Alignment = HAlignment.Left;

			// Clearing drops any styles still pushed, so the stack restarts as bottom plus Normal;
			// a missing Normal style becomes an empty style that changes nothing.
			m_styles.Clear();
			m_styles.Push(bottom);
			PushStyle("Normal");

			if (m_rootBlock != null)
				m_rootBlock.UpdateStyles();
		}

		/// <summary>
		/// Pushes the style resolved against the current one: what it leaves
		/// to inherit is taken from the current style, relative measures are added.
		/// </summary>
		public void PushStyle(Style style)
		{
			// Peek needs a non-empty stack; UpdateStyles leaves two entries, so only popping more
			// than was pushed can empty it.
			Style parent = (Style)m_styles.Peek();
			Style resolved = new Style(style.Name);

			resolved.Update(parent);
			resolved.Update(style);
			// Update copied the style's measures verbatim, so these four measures are recomputed
			// against the parent. With a parent font size of 12, a relative +2 gives 14 and an
			// absolute 10 gives 10.
			resolved.FontSize = AddMeasure(parent.FontSize, style.FontSize);
			resolved.FirstLineIndent = AddMeasure(parent.FirstLineIndent, style.FirstLineIndent);
			resolved.LeftIndent = AddMeasure(parent.LeftIndent, style.LeftIndent);
			resolved.RightIndent = AddMeasure(parent.RightIndent, style.RightIndent);

			m_styles.Push(resolved);
		}

		public void PushStyle(string name)
		{
			Style style = m_stylesheet[name];

			// An unknown name pushes an empty style, so it inherits everything and keeps the
			// caller's later PopStyle balanced.
			PushStyle((style != null) ? style : new Style(name));
		}

		public void PopStyle()
		{
			m_styles.Pop();
		}

		public Style GetCurrentStyle()
		{
			return (Style)m_styles.Peek();
		}

		private static Measure AddMeasure(Measure parent, Measure value)
		{
			if (value == null)
				return parent;

			// A relative value is added to the parent's value; if the parent has no value, the
			// relative value is used alone.
			return new Measure((value.IsAbsolute || parent == null) ? value.Value : parent.Value + value.Value, true);
		}

		public PaintObject GetCurrentPaintObject()
		{
			return GetPaintObject(GetCurrentStyle());
		}

		public PaintObject GetPaintObject(Style style)
		{
			// Defaults: the generic serif face, size 12, and never a size below 1 point.
			string face = (style.FontFace == null || style.FontFace.Length == 0) ? FontFamily.GenericSerif.Name : style.FontFace;
			float size = (style.FontSize == null) ? 12 : Math.Max(1, style.FontSize.Value);
			FontStyle fontStyle = (style.Bold == Flag.On ? FontStyle.Bold : FontStyle.Regular) |
				(style.Italic == Flag.On ? FontStyle.Italic : FontStyle.Regular);
			// An unset fore colour falls back to the system window-text colour; the back colour is
			// used as it is, even when empty.
			Color foreColor = style.ForeColor.IsEmpty ? SystemColors.WindowText : style.ForeColor;
			// The key combines the five visual properties, so different styles that look the same
			// share one paint object. The cache only grows until Dispose.
			string key = String.Format("{0}|{1}|{2}|{3}|{4}", face, size, fontStyle, foreColor.ToArgb(), style.BackColor.ToArgb());

			PaintObject paintObject = (PaintObject)m_paintObjects[key];
			if (paintObject == null)
			{
				paintObject = new PaintObject(new Font(face, size, fontStyle),
					new SolidBrush(foreColor), new SolidBrush(style.BackColor));
				m_paintObjects[key] = paintObject;
			}

			return paintObject;
		}

		#endregion
	}
}
