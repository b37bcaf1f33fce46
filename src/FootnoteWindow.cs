/*
 * Shows the document body named "notes" in its own always-on-top tool window and scrolls it to a
 * requested anchor. The constructor builds a Formatter from that body and the holder's "Notes"
 * stylesheet and hands it to a ReadingPane that fills the form. PositionToAnchor searches the
 * formatter's block tree for the element id and moves the pane's view top to that block. Closing
 * only hides the window, so the owner must dispose it, and disposing also disposes the formatter.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Athenaeum.Formatting;
using FictionBook;

namespace Athenaeum
{
	/// <summary>
	/// Summary description for FootnoteWindow.
	/// </summary>
	public class FootnoteWindow : Form, IReadingPaneHost
	{
		private Container components = null;

		private Formatter m_formatter;
		private ReadingPane m_readingPane;
		
		private IStylesheetHolder m_stylesheetHolder;

		public FootnoteWindow(Document document, IStylesheetHolder stylesheetHolder)
		{
			InitializeComponent();
			m_stylesheetHolder = stylesheetHolder;
			m_readingPane = new ReadingPane(this, "Notes");
			m_readingPane.Dock = DockStyle.Fill;
			this.Controls.Add(m_readingPane);

			m_formatter = new Formatter(document, document.Bodies["notes"], m_stylesheetHolder.Stylesheets["Notes"]);
			m_readingPane.SetFormatter(m_formatter, null);
		}

		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
				m_formatter.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// FootnoteWindow
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(390, 432);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Name = "FootnoteWindow";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Notes";
			this.TopMost = true;

		}
		#endregion

		public IStylesheetHolder StylesheetHolder
		{
			get
			{
				return m_stylesheetHolder;
			}
		}

		/// <summary>
		/// The host callbacks for status and page number do nothing here, so this window shows no
		/// status line.
		/// </summary>
		public void SetStatusText(string format, params object[] args)
		{
		}

		public void SetStatusReady()
		{
		}

		public void SetPageNumber(int pageNumber, int totalPages, bool percent)
		{
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);
			// Cancelling the close and hiding keeps the pane and formatter alive for the next
			// link; the window is only destroyed by Dispose.
			e.Cancel = true;
			Hide();
		}

		public void PositionToAnchor(string anchorId)
		{
			Block targetBlock = FindBlockById(m_formatter.RootBlock, anchorId);
			if (targetBlock != null)
				m_readingPane.ViewTop = targetBlock.Bounds.Top;
		}
		/// <summary>
		/// Depth-first, pre-order search that returns the first match. A container is tested before
		/// its children, and each child subtree is searched fully before the next one. It returns
		/// null when no block's element carries the id.
		/// </summary>
		private Block FindBlockById(Block block, string id)
		{
			if (block.Element.Id == id)
				return block;
			if (block is ContainerBlock)
			{
				Block rblock = null;
				foreach (Block b in ((ContainerBlock) block).Childs)
				{
					rblock = FindBlockById(b, id);
					if (rblock != null)
						return rblock;
				}
			}
			return null;
		}

		FormWindowState IReadingPaneHost.WindowState
		{
			get
			{
				return base.WindowState;
			}
		}
	}
}
