/*
 * Holds the state for one paint pass: the target Graphics, the view rectangle that
 * ContainerBlock.Paint uses to skip blocks off screen, a selected block, a pointer, and the link
 * regions collected while painting. LinkRegion pairs a rectangle with a link target string.
 */
using System.Collections;
using System.Drawing;

namespace Athenaeum.Formatting
{
	public class PaintingContext
	{
		private Graphics m_graphics;
		private Rectangle m_viewBounds;
		private Block m_selectedBlock;
		private Pointer m_firstPointer;
		/// <summary>
		/// Links are only ever added, so every region recorded during this context's lifetime
		/// remains; a new context starts with none.
		/// </summary>
		private ArrayList m_links = new ArrayList();

		public PaintingContext(Graphics graphics)
		{
			m_graphics = graphics;
		}

		public Graphics Graphics
		{
			get { return m_graphics; }
		}

		public Rectangle ViewBounds
		{
			get { return m_viewBounds; }
			set { m_viewBounds = value; }
		}

		public Block SelectedBlock
		{
			get { return m_selectedBlock; }
			set { m_selectedBlock = value; }
		}

		public Pointer FirstPointer
		{
			get { return m_firstPointer; }
			set { m_firstPointer = value; }
		}

		public ICollection Links
		{
			get { return m_links; }
		}

		public void AddLink(LinkRegion link)
		{
			m_links.Add(link);
		}
	}

	public class LinkRegion
	{
		private Rectangle m_bounds;
		private string m_linkTarget;

		public LinkRegion(Rectangle bounds, string linkTarget)
		{
			m_bounds = bounds;
			m_linkTarget = linkTarget;
		}

		public Rectangle Bounds
		{
			get { return m_bounds; }
		}

		public string LinkTarget
		{
			get { return m_linkTarget; }
		}
	}
}
