/*
 * Drives MainForm, its pane and its dialogs through private members by reflection, using the
 * TestBooks helpers. Start sets the private file name before showing the form, then pumps messages
 * so the book is open and formatted before any assertion. Paint calls OnPaint on a bitmap the size
 * of the pane and returns a copy of the link regions the pane recorded. Some tests use several
 * forms one after another, and the later forms rely on settings and styles that the earlier ones
 * saved into the shared application-data folder.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Athenaeum.Formatting;
using Athenaeum.Styles;
using FictionBook;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace Athenaeum.Tests
{
	/// <summary>
	/// What the reader does, run through MainForm and the dialogs as the program joins them.
	/// </summary>
	public class MainFormTests
	{
		/// <summary>
		/// xUnit creates a new instance for every test, so this runs before each one; the path
		/// LongBook returns is not used here.
		/// </summary>
		public MainFormTests()
		{
			// A new application-data folder for each test
			TestBooks.LongBook();
		}

		private static MainForm Start(string fileName)
		{
			MainForm form = new MainForm();
			TestBooks.SetField(form, "m_fileName", fileName);
			form.Show();
			// DoEvents runs the queued window messages, so the form has finished opening and
			// laying out the book before Start returns.
			Application.DoEvents();
			return form;
		}

		private static ReadingPane Pane(object form)
		{
			return TestBooks.Field<ReadingPane>(form, "m_readingPane");
		}

		private static ArrayList Paint(ReadingPane pane)
		{
			// The bitmap only gives OnPaint a surface the size of the pane; what matters
			// afterwards is the pane's link list.
			using (Bitmap bitmap = new Bitmap(pane.Width, pane.Height))
			using (Graphics graphics = Graphics.FromImage(bitmap))
				TestBooks.Call(pane, "OnPaint", new PaintEventArgs(graphics, pane.ClientRectangle));
			// The links are copied into a new list, so later painting cannot change what the
			// caller holds.
			return new ArrayList(TestBooks.Field<ICollection>(pane, "m_links"));
		}

		[Fact]
		public void OpensAFictionBookAndAZipHoldingOne()
		{
			// The zip goes into the same fresh folder as long.fb2.
			string zipPath = Path.Combine(Path.GetDirectoryName(TestBooks.LongBook()), "book.zip");
			using (ZipOutputStream zip = new ZipOutputStream(File.Create(zipPath)))
			{
				byte[] bytes = File.ReadAllBytes(TestBooks.BookPath);
				// One entry holding the test book's bytes; disposing the stream finishes the
				// archive and closes the file.
				zip.PutNextEntry(new ZipEntry("book.fb2"));
				zip.Write(bytes, 0, bytes.Length);
			}

			using (MainForm form = Start(TestBooks.BookPath))
			{
				// The window title is "Athenaeum: " followed by the book title.
				Assert.Equal("Athenaeum: The Test Book", form.Text);
				Formatter formatter = Pane(form).Formatter;
				Assert.True(formatter.RootBlock.Bounds.Height > 0);

				// OpenFile returns true on success, and opening the zip replaces the pane's
				// formatter with a new one for the same book.
				Assert.True((bool)TestBooks.Call(form, "OpenFile", zipPath));
				Assert.Equal("Athenaeum: The Test Book", form.Text);
				Assert.NotSame(formatter, Pane(form).Formatter);
				Assert.True(Pane(form).Formatter.RootBlock.Bounds.Height > 0);
			}
		}

		[Fact]
		public void KeysScrollAndTheStatusBarShowsWhereTheReaderIs()
		{
			using (MainForm form = Start(TestBooks.LongBook()))
			{
				ReadingPane pane = Pane(form);
				StatusBarPanel pageNumber = TestBooks.Field<StatusBarPanel>(form, "sbpPageNumber");

				TestBooks.Call(pane, "ProcessDialogKey", Keys.PageDown);
				TestBooks.Call(pane, "ProcessDialogKey", Keys.PageDown);
				Assert.True(pane.ViewTop > 0);
				// In continuous mode the status panel shows a percentage with no leading zero, so
				// at least 1%.
				Assert.Matches(@"^[1-9]\d*%$", pageNumber.Text);

				// The page that holds the place is shown
				Paint(pane);
				Pointer place = pane.FirstPointer;
				TestBooks.Call(form, "miViewPageable_Click", form, EventArgs.Empty);
				Assert.True(pane.IsPageable);
				Assert.Matches(@"^Page \d+ of \d+$", pageNumber.Text);
				// Integer division by the page height puts the saved place and the new view top on
				// the same page after switching to paged view.
				Assert.Equal(place.ResolvePointerTop(pane.Formatter) / pane.Formatter.PageSize.Height, pane.ViewTop / pane.Formatter.PageSize.Height);

				// PageDown on the last page stays there
				pane.ViewTop = Int32.MaxValue;
				TestBooks.Call(pane, "ProcessDialogKey", Keys.PageDown);
				// The \1 back-reference requires the page number to equal the page count, so the
				// view is still on the last page.
				Assert.Matches(@"^Page (\d+) of \1$", pageNumber.Text);

				// Two columns force paged view: the Pageable item becomes checked and disabled.
				TestBooks.Call(form, "miViewTwoColumns_Click", form, EventArgs.Empty);
				MenuItem pageable = TestBooks.Field<MenuItem>(form, "miViewPageable");
				Assert.True(pane.IsTwoColumn);
				Assert.True(pageable.Checked);
				Assert.False(pageable.Enabled);

				// With no formatter the keys still move the bar, and no place is shown
				pane.SetFormatter(null, null);
				// Up is sent after the formatter is removed, and the page panel must end up empty.
				TestBooks.Call(pane, "ProcessDialogKey", Keys.Up);
				Assert.Equal("", pageNumber.Text);
			}
		}

		[Fact]
		public void SettingsKeepTheWindowTheViewAndTheRecentBooksWithTheirPlaces()
		{
			// This makes another new folder and points the settings there, so the three forms
			// below share it.
			string longBook = TestBooks.LongBook();
			int viewTop;

			using (MainForm form = Start(longBook))
			{
				// The size is set here so that the third form can check it was restored.
				form.ClientSize = new Size(600, 450);
				TestBooks.Call(form, "miViewPageable_Click", form, EventArgs.Empty);
				TestBooks.Call(Pane(form), "ProcessDialogKey", Keys.PageDown);
				TestBooks.Call(Pane(form), "ProcessDialogKey", Keys.PageDown);
				Paint(Pane(form));
				// The view top in paged mode after two PageDowns, kept to compare after long.fb2
				// is reopened from the recent list.
				viewTop = Pane(form).ViewTop;
				Assert.True(viewTop > 0);

				// Opening book.fb2 last makes it the most recent entry, which leaves long.fb2
				// second.
				TestBooks.Call(form, "OpenFile", TestBooks.BookPath);
				form.Close();
			}

			// Closed while minimized, the window keeps its place, size and state
			using (MainForm form = new MainForm())
			{
				// The form is never shown: OnLoad and OnClosing are called directly, and it is
				// minimized in between.
				TestBooks.Call(form, "OnLoad", EventArgs.Empty);
				form.WindowState = FormWindowState.Minimized;
				TestBooks.Call(form, "OnClosing", new CancelEventArgs());
			}

			using (MainForm form = Start(null))
			{
				// The minimized close must not overwrite the saved state and size, so the third
				// form still gets Normal and 600 by 450.
				Assert.Equal(FormWindowState.Normal, TestBooks.Field<Settings>(form, "m_settings").Window.State);
				Assert.Equal(new Size(600, 450), form.ClientSize);
				Assert.True(TestBooks.Field<MenuItem>(form, "miViewPageable").Checked);
				Assert.True(Pane(form).IsPageable);

				MenuItem recent = TestBooks.Field<MenuItem>(form, "miFileRecent");
				// The Popup handler fills the recent menu with file names only, most recent first.
				TestBooks.Call(form, "miFileRecent_Popup", recent, EventArgs.Empty);
				Assert.Equal("book.fb2", recent.MenuItems[0].Text);
				Assert.Equal("long.fb2", recent.MenuItems[1].Text);

				// Reopening long.fb2 from the list restores the view top it was closed at.
				TestBooks.Call(form, "miFileRecentFile_Click", recent.MenuItems[1], EventArgs.Empty);
				Assert.Equal(viewTop, Pane(form).ViewTop);
			}
		}

		[Fact]
		public void TableOfContentsLinkGoesToItsSection()
		{
			using (MainForm form = Start(TestBooks.LongBook()))
			{
				Formatter formatter = Pane(form).Formatter;
				// The table of contents is built over the main form's formatter; its own pane
				// paints links whose targets are block ids in decimal.
				TocWindow toc = new TocWindow(formatter, form);
				toc.Show();

				ArrayList sections = new ArrayList();
				foreach (LinkRegion link in Paint(TestBooks.Field<ReadingPane>(toc, "m_readingPane")))
				{
					// Each link target is parsed back into a block id and mapped to its element's
					// id, and each section is counted once even if several links lead to it.
					string id = formatter.FindBlockById(Int32.Parse(link.LinkTarget)).Element.Id;
					if (!sections.Contains(id))
						sections.Add(id);
				}
				// The body, with no id, comes first
				Assert.Equal(new object[] { null, "s1", "s1-1", "s1-2", "s2" }, sections.ToArray());

				Block chapterTwo = formatter.FindBlockForElement(formatter.Document.Bodies[0].Childs[typeof(SectionElement)][1]);
				// The click handler is called with chapter two's block id; it should close the
				// window with OK and keep the chosen block in BlockIndex.
				TestBooks.Call(toc, "ReadingPane_LinkClicked", toc, new ReadingPaneLinkClickedEventArgs(chapterTwo.Id.ToString()));
				Assert.Equal(DialogResult.OK, toc.DialogResult);

				// GoToBlock must scroll the main pane so the block's top is the view top.
				Pane(form).GoToBlock(toc.BlockIndex);
				Assert.Equal(chapterTwo.Bounds.Top, Pane(form).ViewTop);
			}
		}

		[Fact]
		public void ClickOnANoteLinkShowsTheNoteInTheNotesWindow()
		{
			using (MainForm form = Start(TestBooks.LongBook()))
			{
				ReadingPane pane = Pane(form);
				// The first link painted in the long book is the note link; the click lands 12
				// pixels right of its left edge and 2 pixels below its top.
				LinkRegion link = (LinkRegion)Paint(pane)[0];
				MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, link.Bounds.X + 12, link.Bounds.Y + 2, 0);
				// A move over the link is sent before the button is released, the same order a
				// real click gives.
				TestBooks.Call(pane, "OnMouseMove", click);
				TestBooks.Call(pane, "OnMouseUp", click);

				FootnoteWindow notes = TestBooks.Field<FootnoteWindow>(form, "m_footnoteWindow");
				Assert.True(notes.Visible);
				ReadingPane notesPane = TestBooks.Field<ReadingPane>(notes, "m_readingPane");
				// The second child of the notes body is expected to be the n1 section.
				Block note = notesPane.Formatter.FindBlockForElement(notesPane.Formatter.Document.Bodies["notes"].Childs[1]);
				Assert.Equal("n1", note.Element.Id);
				// n1 is not at the top of the notes, so a ViewTop equal to its top shows that the
				// notes window scrolled to it.
				Assert.True(note.Bounds.Top > 0);
				Assert.Equal(note.Bounds.Top, notesPane.ViewTop);

				// Notes that fit in the window stay at their top
				TestBooks.Call(form, "OpenFile", TestBooks.BookPath);
				TestBooks.Call(form, "ReadingPane_LinkClicked", pane, new ReadingPaneLinkClickedEventArgs("#n1"));
				// The field is fetched again rather than reusing the earlier reference.
				notes = TestBooks.Field<FootnoteWindow>(form, "m_footnoteWindow");
				// In the short book all notes fit in the window, so the notes view stays at 0.
				Assert.Equal(0, TestBooks.Field<ReadingPane>(notes, "m_readingPane").ViewTop);
			}
		}

		[Fact]
		public void BookInformationShowsTheDescription()
		{
			// TestBooks acts as the stylesheet holder, supplying the default styles.
			using (DescriptionViewer viewer = new DescriptionViewer(TestBooks.Read(TestBooks.BookPath), new TestBooks()))
			{
				viewer.Show();

				Assert.Equal("The Test Book", TestBooks.Field<TextBox>(viewer, "txtBookTitle").Text);
				// Genres are joined with ", ", and a genre whose match is below 100 gets its
				// percentage in parentheses.
				Assert.Equal("prose_classic, adventure (40%)", TestBooks.Field<TextBox>(viewer, "txtTitleGenres").Text);
				ListBox authors = TestBooks.Field<ListBox>(viewer, "lbTitleAuthors");
				Assert.Equal("Scribe", authors.GetItemText(authors.Items[1]));
				TreeView sequences = TestBooks.Field<TreeView>(viewer, "treeTitleSequences");
				// Each sequence shows as "name - number", and a nested sequence becomes a child
				// node.
				Assert.Equal("Tests - 2", sequences.Nodes[0].Text);
				Assert.Equal("Inner - 1", sequences.Nodes[0].Nodes[0].Text);
				Assert.Equal("1.5", TestBooks.Field<TextBox>(viewer, "txtDocumentVersion").Text);
				Assert.Equal("Editor 1.0", TestBooks.Field<TextBox>(viewer, "txtDocumentProgramUsed").Text);
				Assert.Equal("1999", TestBooks.Field<TextBox>(viewer, "txtPublishYear").Text);
				Assert.Equal("Series - 7", TestBooks.Field<TreeView>(viewer, "treePublishSequences").Nodes[0].Text);
				Assert.Equal(5, TestBooks.Field<TabControl>(viewer, "tabControl").TabPages.Count);
			}
		}

		[Fact]
		public void StylesEditorOkReformatsTheBookAndCancelChangesNothing()
		{
			using (MainForm form = Start(TestBooks.LongBook()))
			{
				// Cancel runs first, so the 12 checked at the start of the second pass shows
				// Cancel kept the form's styles unchanged.
				foreach (string button in new string[] { "btnCancel", "btnOK" })
				{
					Assert.Equal(12, form.Stylesheets["Text"]["Normal"].FontSize.Value);
					StylesEditor editor = new StylesEditor(form.Stylesheets);
					editor.Show();
					Style normal = (Style)TestBooks.Field<PropertyGrid>(editor, "propertyGrid").SelectedObject;
					Assert.Equal("Normal", normal.Name);
					// The grid's selected Style is edited directly, so Cancel must leave the
					// form's Normal style untouched while OK carries the change into it.
					normal.FontSize = new Measure(18, true);
					normal.Alignment = HAlignment.Inherit;
					TestBooks.Field<Button>(editor, button).PerformClick();
					editor.Close();
				}

				Assert.Equal(18, form.Stylesheets["Text"]["Normal"].FontSize.Value);
				// UpdateStylesheets reformats the open book with the edited styles.
				TestBooks.Call(form, "UpdateStylesheets");

				Formatter formatter = Pane(form).Formatter;
				Element paragraph = formatter.Document.Bodies[0].Childs[typeof(SectionElement)][0].Childs[typeof(ParagraphElement)][0];
				ParagraphBlock block = (ParagraphBlock)formatter.FindBlockForElement(paragraph);
				Assert.Equal(18, block.PaintObject.Font.SizeInPoints);
				// Lines of a paragraph whose alignment is inherited come out one below the other
				Assert.True(block.Lines[1].Y >= block.Lines[0].Y + block.Lines[0].Height && block.Lines[0].Height > 0);
				// Accepting the editor also saves Styles.xml in an Athenaeum folder under
				// XDG_CONFIG_HOME.
				Assert.True(File.Exists(Path.Combine(Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"), Path.Combine("Athenaeum", "Styles.xml"))));
			}
		}

		[Fact]
		public void DoubleClickHighlightsAParagraphAndAClickElsewhereRemovesIt()
		{
			using (MainForm form = Start(TestBooks.BookPath))
			{
				ReadingPane pane = Pane(form);
				LinkRegion link = (LinkRegion)Paint(pane)[0];
				// OnDoubleClick gets EventArgs with no point, so the cursor is first placed over
				// the link word inside the first paragraph.
				Cursor.Position = pane.PointToScreen(new Point(link.Bounds.X + 12, link.Bounds.Y + 2));
				TestBooks.Call(pane, "OnDoubleClick", EventArgs.Empty);
				Assert.IsType<ParagraphBlock>(TestBooks.Field<Block>(pane, "m_selectedBlock"));

				// A mouse-down 20 pixels from the left and 5 pixels above the bottom, away from
				// that paragraph, must clear the selection.
				TestBooks.Call(pane, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 20, pane.Height - 5, 0));
				Assert.Null(TestBooks.Field<Block>(pane, "m_selectedBlock"));
			}
		}

		[Fact]
		public void AboutDialogShowsTheProgramAndItsVersion()
		{
			using (AboutDialog dialog = new AboutDialog())
				Assert.StartsWith("Athenaeum 2.0.0", TestBooks.Field<Label>(dialog, "lblName").Text);
		}
	}
}
