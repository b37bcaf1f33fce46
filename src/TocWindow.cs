/*
 * A top-most dialog that shows a clickable table of contents for a formatted book and reports the
 * chosen block. The constructor builds a contents element tree from the body formatter's document,
 * formats it with the "Table Of Content" stylesheet, and shows it in its own ReadingPane hosted by
 * this form. Every link in that tree targets a block id in the body formatter, so a click parses
 * the id into BlockIndex, sets DialogResult to OK and closes. Status and page-number callbacks do
 * nothing.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using FictionBook;
using Athenaeum.Formatting;
using Athenaeum.Styles;

namespace Athenaeum
{
	public class TocWindow : System.Windows.Forms.Form, IReadingPaneHost
	{
		#region Members

		// Refs
		private Formatter m_bodyFormatter;
		private Formatter m_formatter;

		// Controls
		private ReadingPane m_readingPane;

		// Misc
		private int m_blockIndex = -1;

		// Other
		private IStylesheetHolder m_stylesheetHolder;
		private System.ComponentModel.Container components = null;

		#endregion

		#region Construction

		public TocWindow(Formatter bodyFormatter, IStylesheetHolder stylesheetHolder)
		{
			InitializeComponent();

			// Refs
			m_bodyFormatter = bodyFormatter;
			m_stylesheetHolder = stylesheetHolder;

			// Reading pane
			m_readingPane = new ReadingPane(this, "Table Of Content");
			m_readingPane.Dock = DockStyle.Fill;
			m_readingPane.LinkClicked += new ReadingPaneLinkClickedEventHandler(this.ReadingPane_LinkClicked);
			Controls.Add(m_readingPane);

			m_formatter = new Formatter(bodyFormatter.Document, BuildToc(bodyFormatter.Document),
				m_stylesheetHolder.Stylesheets["Table Of Content"]);
			
			// Finalization
			m_readingPane.SetFormatter(m_formatter, null);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_formatter != null)
					m_formatter.Dispose();
				
				if (components != null)
					components.Dispose();
			}
			
			base.Dispose( disposing );
		}
		
		#endregion

		#region Properties
		/// <summary>
		/// Stays -1 unless a link was clicked.
		/// </summary>
		public int BlockIndex
		{
			get { return m_blockIndex; }
		}
		#endregion

		#region Initialization

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(504, 432);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TocWindow";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Table Of Content";
			this.TopMost = true;
		}

		#endregion

		#region IReadingPaneHost Members

		public IStylesheetHolder StylesheetHolder
		{
			get { return m_stylesheetHolder; }
		}
		
		public void SetStatusText(string format, params object[] args)
		{
		}

		public void SetStatusReady()
		{}
		
		public void SetPageNumber(int pageNumber, int totalPages, bool percent)
		{}
		
		#endregion
		
		#region Private Members

		private Element BuildToc(Document document)
		{
			// Only the first body is used, starting with an empty section path.
			Body topLevelBody = document.Bodies[0];
			return BuildToc(topLevelBody, "");
		}
		
		private Element BuildToc(Element element, string path)
		{
			// Elements the body formatter produced no block for are dropped together with all
			// their subsections.
			Block block = m_bodyFormatter.FindBlockForElement(element);
			if (block == null)
				return null;

			Element result = null;
			ElementCollection titles = element.Childs[typeof(TitleElement)];
			ElementCollection sections = element.Childs[typeof(SectionElement)];
			bool hasTitle = false;
			
			// A body gets no copied titles, so it always receives the synthesized book title
			// below.
			if (element is Body)
				result = new Body();
			else
			{
				result = new SectionElement();
				
				if (titles.Count > 0)
				{
					foreach(TitleElement sourceTitle in titles)
					{
						// New title
						TitleElement newTitle = new TitleElement();
						bool hasParagraph = false;
						
						// Create new childs
						for(int i = 0; i < sourceTitle.Childs.Count; i++)
						{
							// Only empty lines and paragraphs are copied; leading empty lines are
							// skipped here and trailing ones removed after the loop.
							Element sourceChild = sourceTitle.Childs[i];

							// Empty lines
							if (sourceChild is EmptyLineElement)
							{
								if (!hasParagraph)
								{
									// Line could not appear at the beginning
									continue;
								}
								
								newTitle.Childs.Add( sourceChild.Clone() );
							}
							else if (sourceChild is ParagraphElement)
							{
								// Links
								LinkElement link = new LinkElement();
								// Each paragraph's content is cloned into a link to the section's
								// block id, so any title line jumps to that section.
								link.LinkReference = block.Id.ToString();
								link.Childs.AddRange( sourceChild.Childs.Clone() );

								// Paragraph
								ParagraphElement paragraph = new ParagraphElement();
								paragraph.Childs.Add(link);

								// Final
								newTitle.Childs.Add(paragraph);
								hasParagraph = true;
							}
						}
						// Nor can empty lines end the title: drop those after the last paragraph
						while (newTitle.Childs.Count > 0 && newTitle.Childs[newTitle.Childs.Count - 1] is EmptyLineElement)
							newTitle.Childs.RemoveAt(newTitle.Childs.Count - 1);

						// No paragraph - no title
						if (hasParagraph)
						{
							result.Childs.Add(newTitle);
							hasTitle = true;
						}
					}
				}
			}

			// Without a kept title one is made: the book title for a body, or e.g. "Section 2.1"
			// for a section.
			if (!hasTitle)
			{
				TitleElement title = new TitleElement();
				
				ParagraphElement titleParagraph = new ParagraphElement();
				
				string titleText;
				if (element is Body)
					titleText = m_bodyFormatter.Document.Description.TitleInfo.Title.Text;
				else
					titleText = string.Format("Section {0}", path);
				
				LinkElement titleLink = new LinkElement();
				titleLink.LinkReference = block.Id.ToString();
				titleLink.Childs.Add(new TextElement(titleText));
				titleParagraph.Childs.Add(titleLink);
				
				title.Childs.Add(titleParagraph);
				result.Childs.Add(title);
			}
			
			// The contents element carries the same id as the body block it points to.
			result.Id = block.Id.ToString();
			
			// Sections
			int sectionCount = 1;
			foreach(SectionElement section in sections)
			{
				// Subsections are numbered from 1 under the parent path, e.g. "" gives "1", "2"
				// and "2" gives "2.1"; the counter advances even for sections dropped as
				// unformatted, leaving gaps.
				string localPath =
					(path.Length > 0) ? string.Format("{0}.{1}", path, sectionCount++) : "" + sectionCount++;

				Element sectionResult = BuildToc(section, localPath);
				if (sectionResult != null)
					result.Childs.Add(sectionResult);
			}
			
			return result;
		}
		#endregion

		#region Event Handlers
		private void ReadingPane_LinkClicked(object sender, ReadingPaneLinkClickedEventArgs e)
		{
			// int.Parse throws if a target is not an integer; every link built here holds a block
			// id.
			m_blockIndex = int.Parse(e.LinkTarget);
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// ReadingPane reads this on resize to skip reformatting around minimize.
		/// </summary>
		System.Windows.Forms.FormWindowState IReadingPaneHost.WindowState
		{
			get { return WindowState; }
		}
		#endregion
	}
}
