/*
 * Renders a Formatter's laid-out document, either as one continuous column scrolled in pixels or,
 * in two-column or pageable mode, as outlined pages scrolled one page index per scrollbar step.
 * Format lays the document out at m_pageSize and sizes the scrollbar, whose changes repaint and
 * report position to the host. OnPaint shifts the Graphics so each visible page shows its document
 * slice, then caches link regions and the first visible pointer for mouse handlers and mode
 * switches. Nested LockFormatPaint calls suppress content painting and resize reformatting until
 * the last unlock.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Athenaeum.Formatting;
using Athenaeum.Styles;

namespace Athenaeum
{
	public delegate void ReadingPaneLinkClickedEventHandler(object sender, ReadingPaneLinkClickedEventArgs e);

	public partial class ReadingPane : Control
	{
		/// <summary>
		/// Left inset of content in continuous mode; also subtracted when mapping clicks to
		/// document space.
		/// </summary>
		private const int LeftMargin = 10;
		private const int RightMargin = 10;
		private const int InnerMargin = 15;
		private const int TopMargin = 10;
		private const int BottomMargin = 10;

		private const int PageLeftMargin = 10;
		private const int PageRightMargin = 10;
		private const int PageTopMargin = 10;
		private const int PageBottomMargin = 10;

		private const int BorderSize = 1;

		/// <summary>
		/// Fallback line height when no formatter supplies a Normal font, and the continuous-mode
		/// SmallChange.
		/// </summary>
		private const int LineHeight = 20;
		
		// Refs
		private IReadingPaneHost m_host;
		private Formatter m_formatter;

		// Miscs
		private string m_stylesheetName;
		/// <summary>
		/// Re-entrancy guard: a Format call arriving while another runs returns at once.
		/// </summary>
		private bool m_isFormatting;
		private bool m_isTwoColumn = false;
		private bool m_isPageable = false;
		/// <summary>
		/// Set while the host is minimized so the restoring resize skips page recomputation and
		/// reformatting.
		/// </summary>
		private bool m_mainFormMinimized;

		// GDI
		private SolidBrush m_backBrush;

		// Content
		private VScrollBar m_scrollBar;

		/// <summary>
		/// Size handed to Formatter.Format; in paged modes its Height is also one page's document
		/// height, converting scroll values to pixels.
		/// </summary>
		private Size m_pageSize;
		/// <summary>
		/// One slot per side-by-side page: frames get the background and black outline, bounds
		/// receive content and are used for hit-testing.
		/// </summary>
		private Rectangle[] m_pageFrames = new Rectangle[2];
		private Rectangle[] m_pageBounds = new Rectangle[2];
		/// <summary>
		/// Pages shown at once; used as LargeChange and as the per-notch wheel step in paged modes.
		/// </summary>
		private int m_pagesCount = 1;
		/// <summary>
		/// Pixels scrolled per wheel notch in continuous mode, taken from the Normal style's font.
		/// </summary>
		private int m_lineHeight = LineHeight;

		/// <summary>
		/// Link regions in document coordinates from the last unlocked paint; hover hit-tests
		/// against them.
		/// </summary>
		private ICollection m_links;
		private LinkRegion m_linkRegion;

		/// <summary>
		/// First visible position recorded by the last unlocked paint; Format clears it, and mode
		/// switches reformat to it to keep the reader's place.
		/// </summary>
		private Pointer m_firstPointer;
		
		/// <summary>
		/// Nesting count of LockFormatPaint calls; content is painted and resizes reformat only at
		/// zero.
		/// </summary>
		private int m_lockFormatPaint = 0;
		
		/// <summary>
		/// Block chosen by double-click and passed to every painting context; a single left click
		/// elsewhere clears it.
		/// </summary>
		private Block m_selectedBlock;
		
		public ReadingPane(IReadingPaneHost host, string stylesheetName)
		{
			// Together these three styles give double-buffered painting done entirely in OnPaint.
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.UserPaint, true);
			
			m_host = host;
			m_stylesheetName = stylesheetName;

			m_scrollBar = new VScrollBar();
			m_scrollBar.Dock = DockStyle.Right;
			m_scrollBar.SmallChange = 25;
			m_scrollBar.LargeChange = 100;
			// Stays disabled until Format finds the document taller than the client area.
			m_scrollBar.Enabled = false;
			m_scrollBar.ValueChanged += new EventHandler(this.ScrollBar_ValueChanged);

			Controls.Add(m_scrollBar);

			m_links = new ArrayList();
			
			// No formatter exists yet, so line height falls back to LineHeight; the host must
			// already hold this stylesheet.
			UpdateBackBrush();
		}
		
		/// <summary>
		/// The pane owns its formatter and disposes it along with the brush.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && m_backBrush != null)
				m_backBrush.Dispose();
			if (disposing && m_formatter != null)
				m_formatter.Dispose();
			
			base.Dispose (disposing);
		}
		
		public IReadingPaneHost Host
		{
			get { return m_host; }
		}
		
		public Formatter Formatter
		{
			get { return m_formatter; }
		}

		public bool IsTwoColumn
		{
			get { return m_isTwoColumn; }
			set
			{
				if (m_isTwoColumn != value)
				{
					m_isTwoColumn = value;
					UpdatePageSize();

					// Reformatting at the position seen in the last paint keeps the reader's place
					// across the layout switch.
					Format(m_firstPointer);
					Invalidate();
				}
			}
		}

		public bool IsPageable
		{
			get { return m_isPageable; }
			set
			{
				if (m_isPageable != value)
				{
					m_isPageable = value;
					UpdatePageSize();

					Format(m_firstPointer);
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Document pixel at the view top; paged modes multiply the page index, e.g. value 2 with
		/// 500-pixel pages gives 1000.
		/// </summary>
		public int ViewTop
		{
			get
			{
				if (m_isTwoColumn || m_isPageable)
					return m_scrollBar.Value * m_pageSize.Height;
				else
					return m_scrollBar.Value;
			}
			set
			{
				// The setter rounds down to a page start, e.g. 1200 becomes page 2, then clamps
				// between 0 and Maximum - LargeChange + 1, the highest value a user can scroll to.
				if (m_isTwoColumn || m_isPageable)
					value /= m_pageSize.Height;
				
				if (value > m_scrollBar.Maximum - m_scrollBar.LargeChange + 1)
					value = m_scrollBar.Maximum - m_scrollBar.LargeChange + 1;
				if (value < 0)
					value = 0;

				if (m_scrollBar.Value != value)
					m_scrollBar.Value = value;
			}
		}

		public Pointer FirstPointer
		{
			get { return m_firstPointer; }
		}

		public void LockFormatPaint()
		{
			// Only the first lock repaints, showing the pane without content.
			m_lockFormatPaint++;
			if (m_lockFormatPaint == 1)
				Invalidate();
		}

		public void UnlockFormatPaint()
		{
			// An unlock without a matching lock is ignored.
			if (m_lockFormatPaint == 0)
				return;

			m_lockFormatPaint--;
			if (m_lockFormatPaint > 0)
				return;

			// The last unlock replays resize handling so a page size change made while locked is
			// formatted now.
			OnSizeChanged(EventArgs.Empty);
		}

		#region Private Members

		private void UpdatePositionInfo()
		{
			// Without a laid-out document the host gets -1, -1; continuous mode reports the pixel
			// value against the reachable range with the percent flag set.
			if (m_formatter != null && m_formatter.RootBlock != null)
			{
				if (m_isTwoColumn || m_isPageable)
				{
					// Page count rounds up: a 1250-pixel document with 500-pixel pages gives 3,
					// and the zero-based value is reported one-based.
					int totalPages = m_formatter.RootBlock.Bounds.Height / m_pageSize.Height;
					if (m_formatter.RootBlock.Bounds.Height % m_pageSize.Height != 0)
						totalPages++;
					Host.SetPageNumber(m_scrollBar.Value + 1, totalPages, false);
				}
				else
					Host.SetPageNumber(m_scrollBar.Value, m_scrollBar.Maximum - m_scrollBar.LargeChange, true);
			}
			else
				Host.SetPageNumber(-1, -1, false);
		}

		#endregion

		#region Styles

		public void UpdateStylesheets()
		{
			// The brush and line height are refreshed before the formatter restyles and reformats.
			UpdateBackBrush();
			
			if (m_formatter != null)
			{
				m_formatter.UpdateStyles();
				Format();
			}
			else
				Invalidate();
		}
		
		private void UpdateBackBrush()
		{
			Stylesheet styles = m_host.StylesheetHolder.Stylesheets[m_stylesheetName];
			Style normalStyle = styles["Normal"];
			PaintObject po = null;

			if (m_backBrush != null)
				m_backBrush.Dispose();

			Color backColor = normalStyle.BackColor;
			// An empty or transparent Normal background falls back to the system window color.
			if (backColor == Color.Empty || backColor == Color.Transparent)
				backColor = Color.FromKnownColor(KnownColor.Window);

			m_backBrush = new SolidBrush(backColor);

			if (m_formatter != null)
				po = m_formatter.GetPaintObject(normalStyle);
			
			// Line-height
			if (po != null)
				m_lineHeight = po.Font.Height;
			else
				m_lineHeight = LineHeight;
		}

		#endregion

		#region Navigation

		public void SetFormatter(Formatter formatter, Pointer pointer)
		{
			if (m_formatter != null)
			{
				// The previous formatter is disposed, so callers must not use it after replacing
				// it.
				m_formatter.Dispose();
				m_formatter = null;
			}
			
			m_formatter = formatter;
			if (m_formatter != null)
				Format(pointer);
		}

		public void GoToBlock(int blockIndex)
		{
			// Does nothing without a formatter, during formatting, or when the id has no block.
			if (m_formatter == null || m_isFormatting)
				return;

			Block block = m_formatter.FindBlockById(blockIndex);
			if (block == null)
				return;
			
			// The block top becomes a page index in paged modes or a pixel offset otherwise; only
			// the upper reachable limit is enforced.
			int newTop = block.Bounds.Top;
			int newValue = m_scrollBar.Value;

			if (m_isTwoColumn || m_isPageable)
				newValue = newTop / m_pageSize.Height;
			else
				newValue = newTop;
			
			if (newValue > m_scrollBar.Maximum - m_scrollBar.LargeChange + 1)
				newValue = m_scrollBar.Maximum - m_scrollBar.LargeChange + 1;
			
			if (m_scrollBar.Value != newValue)
				m_scrollBar.Value = newValue;
		}
		
		private void Format()
		{
			Format(null);
		}

		private void Format(Pointer jumpToPointer)
		{
			// Checked again inside the lock so two callers cannot both start formatting.
			if (m_formatter == null || m_isFormatting)
				return;
			
			lock(this)
			{
				if (m_isFormatting)
					return;

				m_isFormatting = true;
			}

			// When the laid-out height fits the client area, scrolling is disabled and reset to
			// the top.
			int docHeight = m_formatter.Format(m_pageSize);
			if (docHeight <= ClientSize.Height)
			{
				m_scrollBar.Enabled = false;
				m_scrollBar.Value = 0;
				m_scrollBar.Maximum = 0;
			}
			else
			{
				m_scrollBar.Enabled = true;
				
				int jumpTop = -1;
				int newValue = m_scrollBar.Value;

				// jumpTop stays -1 without a pointer, keeping the current scroll value;
				// Pointer.Start maps to 0 without resolving.
				if (jumpToPointer != null)
					if (jumpToPointer != Pointer.Start)
						jumpTop = jumpToPointer.ResolvePointerTop(m_formatter);
					else
						jumpTop = 0;

				// Scrollbar
				if (m_isTwoColumn || m_isPageable)
				{
					// Maximum is the last page index and LargeChange the visible page count, so
					// with one page shown the reachable maximum is exactly the last page.
					int totalPages = m_formatter.RootBlock.Bounds.Height / m_pageSize.Height;
					if (m_formatter.RootBlock.Bounds.Height % m_pageSize.Height != 0)
						totalPages++;
					
					if (jumpTop >= 0)
						newValue = jumpTop / m_pageSize.Height;

					m_scrollBar.Maximum = totalPages - 1;
					m_scrollBar.SmallChange = 1;
					m_scrollBar.LargeChange = m_pagesCount;
				}
				else
				{
					// I don't know why I need to add a ClientSize.Height/2 here instead of having
					// a pageable scrollbar with scrolling until the Height-ClientSize.Height !
					m_scrollBar.Maximum = docHeight + ClientSize.Height/2;
					// LargeChange is seven eighths of the client height after integer division,
					// e.g. 400 gives 50 * 7 = 350; SmallChange uses the constant LineHeight, not
					// m_lineHeight.
					m_scrollBar.SmallChange = LineHeight;
					m_scrollBar.LargeChange = ClientSize.Height / 8 * 7;

					if (jumpTop >= 0)
						newValue = jumpTop;
				}
				
				// Assign new value to the vertical scrollbar
				if (newValue > m_scrollBar.Maximum - m_scrollBar.LargeChange + 1)
					newValue = m_scrollBar.Maximum - m_scrollBar.LargeChange + 1;

				if (m_scrollBar.Value != newValue)
					m_scrollBar.Value = newValue;
			}

			// The first pointer is stale after relayout; the next unlocked paint records a fresh
			// one.
			m_firstPointer = null;
			Invalidate();
			UpdatePositionInfo();

			lock(this)
			{
				m_isFormatting = false;
			}
		}

		#endregion

		#region Paint

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			PaintingContext context = null;
			// While locked no context is built: backgrounds and frames are still drawn, but no
			// content is painted and no links or pointer are cached.
			if (m_lockFormatPaint == 0)
			{
				context = new PaintingContext(e.Graphics);
				context.SelectedBlock = m_selectedBlock;
			}
			
			if (m_isTwoColumn || m_isPageable)
			{
				e.Graphics.Clear(Color.FromKnownColor(KnownColor.AppWorkspace));

				using (Pen blackPen = new Pen(Color.Black, BorderSize))
				{
					blackPen.Alignment = PenAlignment.Outset;

					for (int i = 0; i < m_pagesCount; i++)
					{
						e.Graphics.FillRectangle(m_backBrush, m_pageFrames[i]);

						// Page i shows the document starting (Value + i) page heights down.
						if (m_lockFormatPaint == 0)
							PaintPage(context, m_pageBounds[i], (m_scrollBar.Value + i) * m_pageSize.Height);

						e.Graphics.DrawRectangle(blackPen, m_pageFrames[i]);
					}
				}
			}
			else
			{
				e.Graphics.Clear(m_backBrush.Color);

				// The continuous column runs from LeftMargin to the scrollbar minus RightMargin,
				// viewed from the scroll value in pixels.
				if (m_lockFormatPaint == 0)
					PaintPage(context, new Rectangle(LeftMargin, 0, ClientSize.Width - m_scrollBar.Width - LeftMargin - RightMargin, ClientSize.Height), m_scrollBar.Value);
			}

			if (m_lockFormatPaint == 0)
			{
				// Keep cache
				m_links = context.Links;
				m_firstPointer = context.FirstPointer;
			}
		}

		protected virtual void PaintPage(PaintingContext context, Rectangle rcWindow, int viewTop)
		{
			if (m_formatter == null || m_formatter.RootBlock == null)
				return;

			context.Graphics.TextRenderingHint = m_formatter.TextRenderingHint;

			context.Graphics.SetClip(rcWindow);
			// The transform maps document y = viewTop onto the window top and the clip confines
			// blocks to this page; ViewBounds is the visible slice in document coordinates, and
			// both are reset so the next page starts clean.
			context.Graphics.TranslateTransform(rcWindow.Left, rcWindow.Top - viewTop);
			context.ViewBounds = new Rectangle(0, viewTop, rcWindow.Width, rcWindow.Height);
			m_formatter.RootBlock.Paint(context);
			context.Graphics.ResetTransform();
			context.Graphics.ResetClip();
		}

		#endregion

		#region Control Event Handlers

		/// <summary>
		/// Every scroll, from the user, keys, wheel or code, repaints and updates the host's
		/// position display.
		/// </summary>
		private void ScrollBar_ValueChanged(object sender, EventArgs e)
		{
			Invalidate();
			UpdatePositionInfo();
		}
		
		/// <summary>
		/// Only arrow and page keys are consumed, and only while scrolling is enabled; returning
		/// true marks them handled. In paged modes Up and Down move one page.
		/// </summary>
		protected override bool ProcessDialogKey(Keys key)
		{
			if (m_scrollBar.Enabled)
			{
				int newValue = m_scrollBar.Value;
				
				if (key == Keys.Up)
					newValue -= m_scrollBar.SmallChange;
				else if (key == Keys.PageUp)
					newValue -= m_scrollBar.LargeChange;
				else if (key == Keys.Down)
					newValue += m_scrollBar.SmallChange;
				else if (key == Keys.PageDown)
					newValue += m_scrollBar.LargeChange;
				else
					return base.ProcessDialogKey (key);
				
				if (newValue < 0)
					newValue = 0;
				
				if (newValue > m_scrollBar.Maximum - m_scrollBar.LargeChange + 1)
					newValue = m_scrollBar.Maximum - m_scrollBar.LargeChange + 1;
				
				if (newValue != m_scrollBar.Value)
					m_scrollBar.Value = newValue;

				return true;
			}
			else
				return base.ProcessDialogKey(key);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);

			if (!m_scrollBar.Enabled)
				return;
			
			// 120 is the standard delta per wheel notch, so integer division makes smaller deltas
			// scroll nothing; positive deltas scroll up, e.g. delta 240 with a 16-pixel line
			// height moves up 32 pixels.
			int wheel_delta = e.Delta / 120;
			int newValue;

			newValue = m_scrollBar.Value;
			if (m_isTwoColumn || m_isPageable)
				newValue -= wheel_delta * m_pagesCount;
			else
				newValue -= wheel_delta * m_lineHeight;
					
			if (newValue < 0)
				newValue = 0;
				
			if (newValue > m_scrollBar.Maximum - m_scrollBar.LargeChange + 1)
				newValue = m_scrollBar.Maximum - m_scrollBar.LargeChange + 1;
				
			if (newValue != m_scrollBar.Value)
				m_scrollBar.Value = newValue;
		}
		
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			Point pt = Point.Empty;
			LinkRegion linkRegion = null;
			Cursor cursor = Cursor.Current;
			
			// Find LinkRegion
			if (m_links != null)
			{
				// Links are cached in document space, so the mouse point is converted first.
				pt = ConvertPointToDocumentSpace(e.X, e.Y);

				foreach(LinkRegion region in m_links)
					if (region.Bounds.Contains(pt))
					{
						linkRegion = region;
						break;
					}
			}
			
			// Refresh link region
			if (m_linkRegion != linkRegion)
			{
				// The cursor changes only when the hovered region changes; OnMouseUp later uses
				// this region.
				m_linkRegion = linkRegion;
				if (m_linkRegion == null)
					cursor = Cursors.Default;
				else
					cursor = Cursors.Hand;
			}
			
			// Set link cursor
			if (Cursor != cursor)
				Cursor = cursor;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);

			if (m_formatter == null)
				return;

			if (e.Button == MouseButtons.Left)
			{
				// Points outside every page convert to (-1, -1) and hit no block, so clicking
				// there also clears the selection.
				Point pt = ConvertPointToDocumentSpace(e.X, e.Y);
				Block block = null;

				if (pt.X >= 0 && pt.Y >= 0)
					block = m_formatter.FindBlockAtPoint(pt);

				// A single click never selects; it only clears an existing selection when landing
				// on another block or on nothing.
				if (m_selectedBlock != block && m_selectedBlock != null)
				{
					m_selectedBlock = null;
					Invalidate();
				}
			}
		}
		
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp (e);

			if (m_formatter == null)
				return;

			if (e.Button != MouseButtons.Left)
				return;
			
			// The link comes from the last mouse move, not from a fresh hit-test of the release
			// point.
			if (m_linkRegion != null)
				OnLinkClicked(new ReadingPaneLinkClickedEventArgs(m_linkRegion.LinkTarget));
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			base.OnDoubleClick (e);

			if (m_formatter == null)
				return;

			// EventArgs carries no position, so the current cursor position is converted to client
			// coordinates.
			Point pt = ConvertPointToDocumentSpace(PointToClient(Control.MousePosition));
			if (pt.X >= 0 && pt.Y >= 0)
			{
				Block block = m_formatter.FindBlockAtPoint(pt);
				if (m_selectedBlock != block)
				{
					m_selectedBlock = block;
					Invalidate();
				}
			}
		}
		
		#endregion

		#region Utils

		public Point ConvertPointToDocumentSpace(int x, int y)
		{
			return ConvertPointToDocumentSpace(new Point (x, y));
		}
		
		/// <summary>
		/// Paged modes map through the page under the point, e.g. page top 10, scroll value 2,
		/// 500-pixel pages, page 0, y 60 gives 60 + 1000 - 10 = 1050; outside all pages gives (-1,
		/// -1). Continuous mode does no bounds check, so clicks in the margin give negative x.
		/// </summary>
		public Point ConvertPointToDocumentSpace(Point pt)
		{
			if (m_isTwoColumn || m_isPageable)
			{
				for (int i = 0; i < m_pagesCount; i++)
					if (m_pageBounds[i].Contains(pt))
					{
						pt.X -= m_pageBounds[i].Left;
						pt.Y += (m_scrollBar.Value + i) * m_pageSize.Height - m_pageBounds[i].Top;

						return pt;
					}

				pt = new Point(-1, -1);
			}
			else
			{
				pt.X -= LeftMargin;
				pt.Y += m_scrollBar.Value;
			}

			return pt;
		}
		
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			
			// Minimizing only sets the flag and the first resize after it only clears it, so a
			// minimize and restore cycle does not reformat.
			if (m_host.WindowState == FormWindowState.Minimized)
				m_mainFormMinimized = true;
			else if (m_mainFormMinimized)
				m_mainFormMinimized = false;
			else
			{
				UpdatePageSize();
				
				// Reformat only when the new page size differs from the last formatted one and
				// painting is unlocked; otherwise just repaint.
				if (m_formatter != null && m_formatter.PageSize != m_pageSize && m_lockFormatPaint == 0)
					Format();
				else
					Invalidate();
			}
		}
		
		#endregion
		
		#region Events

		public event ReadingPaneLinkClickedEventHandler LinkClicked
		{
			// Handlers live in the control's EventHandlerList under the static key
			// EventLinkClicked.
			add { Events.AddHandler(EventLinkClicked, value); }
			remove { Events.RemoveHandler(EventLinkClicked, value); }
		}

		protected virtual void OnLinkClicked(ReadingPaneLinkClickedEventArgs e)
		{
			ReadingPaneLinkClickedEventHandler eh = (ReadingPaneLinkClickedEventHandler)Events[EventLinkClicked];
			if (eh != null)
				eh(this, e);
		}

		static readonly object EventLinkClicked = new object();

		#endregion
	}

	/// <summary>
	/// Carries the target of a clicked link; the table of contents parses it as a block id.
	/// </summary>
	public class ReadingPaneLinkClickedEventArgs : EventArgs
	{
		private string m_linkTarget;

		public ReadingPaneLinkClickedEventArgs(string linkTarget)
		{
			m_linkTarget = linkTarget;
		}

		public string LinkTarget
		{
			get { return m_linkTarget; }
			set { m_linkTarget = value; }
		}
	}
}
