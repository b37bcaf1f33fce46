/*
 * Runs the main reader window. It takes an optional book path from the command line, loads
 * settings and stylesheets, and opens a .fb2 file or the first .fb2 or .xml entry found inside a
 * .zip. The first body of the parsed document is formatted with the "Text" stylesheet. The
 * recent-files list in the settings stores each book's reading position: opening a book restores
 * it, and closing a book saves the pane's first pointer. Clicking a link shows one shared
 * FootnoteWindow at the anchor. That window is disposed whenever the book closes or the styles
 * change.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;

using FictionBook;
using Athenaeum.Formatting;
using Athenaeum.Styles;
using ICSharpCode.SharpZipLib.Zip;
using Pointer = Athenaeum.Formatting.Pointer;

namespace Athenaeum
{
	public class MainForm : Form, IReadingPaneHost, IStylesheetHolder
	{
		private System.Windows.Forms.Panel panelBackground;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.MenuItem miFile;
		private System.Windows.Forms.MenuItem miView;
		private System.Windows.Forms.MenuItem miHelp;
		private System.Windows.Forms.MenuItem miFileOpen;
		private System.Windows.Forms.MenuItem miFileSep0;
		private System.Windows.Forms.MenuItem miFilePreferences;
		private System.Windows.Forms.MenuItem miFileSep1;
		private System.Windows.Forms.MenuItem miFileRecent;
		private System.Windows.Forms.MenuItem miFileSep2;
		private System.Windows.Forms.MenuItem miFileExit;
		private System.Windows.Forms.MenuItem miViewPageable;
		private System.Windows.Forms.MenuItem miViewTwoColumns;
		private System.Windows.Forms.MenuItem miViewSep0;
		private System.Windows.Forms.MenuItem miViewBookInformation;
		private System.Windows.Forms.MenuItem miViewTableOfContents;
		private System.Windows.Forms.MenuItem miHelpAbout;
		private System.Windows.Forms.MenuItem miFilePreferencesStyles;
		private System.Windows.Forms.StatusBar statusBar;
		private System.Windows.Forms.StatusBarPanel sbpStatus;
		private System.Windows.Forms.StatusBarPanel sbpPageNumber;
		private System.Windows.Forms.MenuItem menuItem1;

		private string m_fileName;
		private FictionBook.Document m_document;
		private FootnoteWindow m_footnoteWindow;
		private Athenaeum.Settings m_settings;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		[DllImport("WtsApi32.Dll")]
		public static extern bool WTSRegisterSessionNotification(IntPtr hWnd, int dwFlags);

		public MainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// The path is only stored here. OpenFile runs later in OnLoad, after the reading pane
		/// exists. Any exception escaping the message loop ends in a message box rather than an
		/// unhandled crash.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			MainForm mainForm = new MainForm();
			if (args.Length > 0)
				mainForm.m_fileName = args[0];
            try
            {
                Application.Run(mainForm);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Unexpected Application Error");
            }
		}

		/// <summary>
		/// Stays null until OnLoad, which is why WndProc checks it before use.
		/// </summary>
		private ReadingPane m_readingPane = null;
		private StylesheetCollection m_stylesheets = null;
		public StylesheetCollection Stylesheets
		{
			get
			{
				return m_stylesheets;
			}
		}
		/// <summary>
		/// Returns the form itself, which FootnoteWindow uses to look up the "Notes" stylesheet.
		/// </summary>
		public IStylesheetHolder StylesheetHolder
		{
			get
			{
				return this;
			}
		}
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
			this.panelBackground = new System.Windows.Forms.Panel();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.mainMenu = new System.Windows.Forms.MainMenu();
			this.miFile = new System.Windows.Forms.MenuItem();
			this.miView = new System.Windows.Forms.MenuItem();
			this.miHelp = new System.Windows.Forms.MenuItem();
			this.miFileOpen = new System.Windows.Forms.MenuItem();
			this.miFileSep0 = new System.Windows.Forms.MenuItem();
			this.miFilePreferences = new System.Windows.Forms.MenuItem();
			this.miFileSep1 = new System.Windows.Forms.MenuItem();
			this.miFileRecent = new System.Windows.Forms.MenuItem();
			this.miFileSep2 = new System.Windows.Forms.MenuItem();
			this.miFileExit = new System.Windows.Forms.MenuItem();
			this.miViewPageable = new System.Windows.Forms.MenuItem();
			this.miViewTwoColumns = new System.Windows.Forms.MenuItem();
			this.miViewSep0 = new System.Windows.Forms.MenuItem();
			this.miViewBookInformation = new System.Windows.Forms.MenuItem();
			this.miViewTableOfContents = new System.Windows.Forms.MenuItem();
			this.miHelpAbout = new System.Windows.Forms.MenuItem();
			this.miFilePreferencesStyles = new System.Windows.Forms.MenuItem();
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.sbpStatus = new System.Windows.Forms.StatusBarPanel();
			this.sbpPageNumber = new System.Windows.Forms.StatusBarPanel();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			((System.ComponentModel.ISupportInitialize)(this.sbpStatus)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpPageNumber)).BeginInit();
			this.SuspendLayout();
			// 
			// panelBackground
			// 
			this.panelBackground.BackColor = System.Drawing.SystemColors.AppWorkspace;
			this.panelBackground.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelBackground.Location = new System.Drawing.Point(0, 0);
			this.panelBackground.Name = "panelBackground";
			this.panelBackground.Size = new System.Drawing.Size(694, 529);
			this.panelBackground.TabIndex = 0;
			// 
			// openFileDialog
			// 
			this.openFileDialog.DefaultExt = "fb2";
			this.openFileDialog.Filter = "All books|*.fb2;*.zip|All files|*.*";
			this.openFileDialog.Title = "Select book to open";
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.miFile,
																					 this.miView,
																					 this.miHelp});
			// 
			// miFile
			// 
			this.miFile.Index = 0;
			this.miFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																				   this.miFileOpen,
																				   this.miFileSep0,
																				   this.miFilePreferences,
																				   this.miFileSep1,
																				   this.miFileRecent,
																				   this.miFileSep2,
																				   this.miFileExit});
			this.miFile.Text = "&File";
			// 
			// miView
			// 
			this.miView.Index = 1;
			this.miView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																				   this.miViewPageable,
																				   this.miViewTwoColumns,
																				   this.miViewSep0,
																				   this.miViewBookInformation,
																				   this.miViewTableOfContents});
			this.miView.Text = "&View";
			// 
			// miHelp
			// 
			this.miHelp.Index = 2;
			this.miHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																				   this.miHelpAbout});
			this.miHelp.Text = "&Help";
			// 
			// miFileOpen
			// 
			this.miFileOpen.Index = 0;
			this.miFileOpen.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
			this.miFileOpen.Text = "&Open...";
			this.miFileOpen.Click += new System.EventHandler(this.miFileOpen_Click);
			// 
			// miFileSep0
			// 
			this.miFileSep0.Index = 1;
			this.miFileSep0.Text = "-";
			// 
			// miFilePreferences
			// 
			this.miFilePreferences.Index = 2;
			this.miFilePreferences.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							  this.miFilePreferencesStyles});
			this.miFilePreferences.Text = "&Preferences";
			// 
			// miFileSep1
			// 
			this.miFileSep1.Index = 3;
			this.miFileSep1.Text = "-";
			// 
			// miFileRecent
			// 
			this.miFileRecent.Index = 4;
			this.miFileRecent.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.menuItem1});
			this.miFileRecent.Text = "&Recent Books";
			this.miFileRecent.Popup += new System.EventHandler(this.miFileRecent_Popup);
			// 
			// miFileSep2
			// 
			this.miFileSep2.Index = 5;
			this.miFileSep2.Text = "-";
			// 
			// miFileExit
			// 
			this.miFileExit.Index = 6;
			this.miFileExit.Text = "E&xit";
			this.miFileExit.Click += new System.EventHandler(this.miFileExit_Click);
			// 
			// miViewPageable
			// 
			this.miViewPageable.Index = 0;
			this.miViewPageable.Text = "&Pageable";
			this.miViewPageable.Click += new System.EventHandler(this.miViewPageable_Click);
			// 
			// miViewTwoColumns
			// 
			this.miViewTwoColumns.Index = 1;
			this.miViewTwoColumns.Text = "Two &Columns";
			this.miViewTwoColumns.Click += new System.EventHandler(this.miViewTwoColumns_Click);
			// 
			// miViewSep0
			// 
			this.miViewSep0.Index = 2;
			this.miViewSep0.Text = "-";
			// 
			// miViewBookInformation
			// 
			this.miViewBookInformation.Enabled = false;
			this.miViewBookInformation.Index = 3;
			this.miViewBookInformation.Text = "Book &Information...";
			this.miViewBookInformation.Click += new System.EventHandler(this.miViewBookInformation_Click);
			// 
			// miViewTableOfContents
			// 
			this.miViewTableOfContents.Enabled = false;
			this.miViewTableOfContents.Index = 4;
			this.miViewTableOfContents.Text = "&Table of Contents";
			this.miViewTableOfContents.Click += new System.EventHandler(this.miViewTableOfContents_Click);
			// 
			// miHelpAbout
			// 
			this.miHelpAbout.Index = 0;
			this.miHelpAbout.Text = "&About...";
			this.miHelpAbout.Click += new System.EventHandler(this.miHelpAbout_Click);
			// 
			// miFilePreferencesStyles
			// 
			this.miFilePreferencesStyles.Index = 0;
			this.miFilePreferencesStyles.Text = "&Styles...";
			this.miFilePreferencesStyles.Click += new System.EventHandler(this.miFilePreferencesStyles_Click);
			// 
			// statusBar
			// 
			this.statusBar.Location = new System.Drawing.Point(0, 529);
			this.statusBar.Name = "statusBar";
			this.statusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																						 this.sbpStatus,
																						 this.sbpPageNumber});
			this.statusBar.ShowPanels = true;
			this.statusBar.Size = new System.Drawing.Size(694, 22);
			this.statusBar.TabIndex = 1;
			// 
			// sbpStatus
			// 
			this.sbpStatus.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.sbpStatus.Width = 478;
			// 
			// sbpPageNumber
			// 
			this.sbpPageNumber.Width = 200;
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.Text = "-- Temp --";
			this.menuItem1.Visible = false;
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(694, 551);
			this.Controls.Add(this.panelBackground);
			this.Controls.Add(this.statusBar);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu;
			this.Name = "MainForm";
			this.Text = "Athenaeum";
			((System.ComponentModel.ISupportInitialize)(this.sbpStatus)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpPageNumber)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Settings must load before the pane is built because its layout flags come from
		/// m_settings. Stylesheets must load before OpenFile because the formatter needs the "Text"
		/// sheet.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);

			LoadSettings();
			LoadStylesheets();

			m_readingPane = new ReadingPane(this, "Text");
			m_readingPane.Dock = DockStyle.Fill;
			m_readingPane.IsPageable = m_settings.ReadingPane.IsPageable;
			m_readingPane.IsTwoColumn = m_settings.ReadingPane.IsTwoColumn;
			m_readingPane.LinkClicked += new ReadingPaneLinkClickedEventHandler(ReadingPane_LinkClicked);
			panelBackground.Controls.Add(m_readingPane);

			if (m_fileName != null)
				OpenFile(m_fileName);
		}

		/// <summary>
		/// CloseFile runs before SaveSettings so that the current reading position is written into
		/// the recent list that gets saved.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			panelBackground.Controls.Clear();
			CloseFile();
			SaveSettings();
			base.OnClosing (e);
		}

		/// <summary>
		/// Returns false and keeps the current book open when reading fails, because CloseFile runs
		/// only after a document has been parsed.
		/// </summary>
		private bool OpenFile(string fileName)
		{
			SetStatusText("Opening {0}...", fileName);
			string ext = Path.GetExtension(fileName);
			ZipFile zipFile = null;
			Stream stream = null;
			Document document = null;
			if (ext != null)
				ext = ext.ToLower();

			try
			{
				// Takes the first entry in the archive's iteration order whose extension is .fb2
				// or .xml. Directories and entries without an extension are skipped.
				if (ext == ".zip")
				{
					try
					{
						zipFile = new ZipFile(fileName);
						foreach (ZipEntry zipEntry in zipFile)
						{
							if (zipEntry.IsDirectory)
								continue;
							ext = Path.GetExtension(zipEntry.Name);
							if (ext == null || ext.Length < 2)
								continue;
							ext = ext.ToLower();
							if (ext == ".fb2" || ext == ".xml")
							{
								stream = zipFile.GetInputStream(zipEntry);
								break;
							}
						}
						// This throw is caught by the inner handler, which shows the ZIP message
						// and returns false; the finally block still runs.
						if (stream == null)
						{
							zipFile.Close();
							throw new Exception("Specified ZIP file doesn't contain FictionBook inside.");
						}
					}
					catch(Exception ex)
					{
						MessageBox.Show(this, ex.Message, "Can't open ZIP file.");
						return false;
					}
				}
				else
				{
					stream = File.OpenRead(fileName);
				}

				FictionBook.DocumentReader reader = new FictionBook.DocumentReader(stream);
				document = reader.Read();
			}
			catch(Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Can't open book");
				return false;
			}
			finally
			{
				// Stream and archive are closed on every path, and errors while closing are
				// ignored. The status text is cleared whether or not the read succeeded.
				if (stream != null)
				{
					try
					{
						stream.Close();
					} catch {}
				}
				if (zipFile != null)
				{
					try
					{
						zipFile.Close();
					} catch {}
				}
				SetStatusReady();
			}
			Application.DoEvents();
			// Closes the previous book only now that the new one has parsed, saving its position
			// before the fields are replaced.
			CloseFile();
			m_fileName = fileName;
			m_document = document;

			// Get recent information
			RecentFile recentFile = m_settings.Recent.GetRecentFile(m_fileName);
			// A known file moves to the top of the list and resumes at its saved pointer. A new
			// file is added and starts with a null pointer.
			Pointer pointer = recentFile == null ? null : recentFile.Pointer;
			if (recentFile != null)
				m_settings.Recent.MoveToTop(m_fileName);
			else
				m_settings.Recent.AddRecentFile(m_fileName);

			Formatter formatter = new Formatter(m_document, m_document.Bodies[0], m_stylesheets["Text"]);
			m_readingPane.SetFormatter(formatter, pointer);

			// Update window caption
			Text = String.Format("Athenaeum: {0}",
				m_document.Description.TitleInfo.Title.Text);

			miViewBookInformation.Enabled = true;
			miViewTableOfContents.Enabled = true;
			return true;
		}
		/// <summary>
		/// Does nothing when no book is open. The footnote window is disposed because its formatter
		/// is bound to the old document's notes body.
		/// </summary>
		private void CloseFile()
		{
			if (m_document == null)
				return;

			// Save recent information
			RecentFile recentFile = m_settings.Recent.GetRecentFile(m_fileName);
			if (recentFile != null)
				recentFile.Pointer = m_readingPane.FirstPointer;

			if (m_footnoteWindow != null)
			{
				m_footnoteWindow.Dispose();
				m_footnoteWindow = null;
			}

			miViewBookInformation.Enabled = false;
			miViewTableOfContents.Enabled = false;
			m_document = null;
			m_fileName = null;
		}

		#region Stylesheets
		/// <summary>
		/// Saves the edited styles to disk and disposes the footnote window, since its formatter
		/// was built with the old styles. ReadingPane_LinkClicked creates a fresh one on the next
		/// link.
		/// </summary>
		private void UpdateStylesheets()
		{
			SaveStylesheets();

			if (m_footnoteWindow != null)
			{
				m_footnoteWindow.Dispose();
				m_footnoteWindow = null;
			}

			m_readingPane.UpdateStylesheets();
		}
		private string GetStylesheetsPath()
		{
			return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
				"Athenaeum"), "Styles.xml");
		}
		/// <summary>
		/// Defaults always come from the embedded resource. The user file can only update styles
		/// whose sheet name and style name already exist in the defaults; other entries are
		/// ignored. A missing or unreadable user file leaves the defaults untouched.
		/// </summary>
		private void LoadStylesheets()
		{
			using (Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Athenaeum.Styles.DefaultStyles.xml"))
			{
				m_stylesheets = LoadStylesheets(stream);
			}

			string path = GetStylesheetsPath();
			if (!File.Exists(path))
				return;

			Stream stream2 = null;
			StylesheetCollection stylesheets = null;
			try
			{
				stream2 = File.OpenRead(path);
				stylesheets = LoadStylesheets(stream2);
			}
			catch
			{
				return;
			}
			finally
			{
				if (stream2 != null)
					stream2.Close();
			}

			foreach (Stylesheet s in stylesheets)
			{
				Stylesheet cs = m_stylesheets[s.Name];
				if (cs != null)
				{
					foreach (Style style in s.Styles)
					{
						Style cstyle = cs[style.Name];
						if (cstyle != null)
							cstyle.Update(style);
					}
				}
			}
		}
		private StylesheetCollection LoadStylesheets(Stream stream)
		{
			XmlDocument xml = new XmlDocument();
			// With no resolver, the loader does not fetch external DTDs or entities referenced by
			// the XML.
			xml.XmlResolver = null;
			StylesheetCollection stylesheets = new StylesheetCollection();

			xml.Load(stream);
			stylesheets.RestoreFromXml(xml.DocumentElement);

			return stylesheets;
		}
		/// <summary>
		/// Writes the whole collection, creating the folder if needed. Any write failure is
		/// ignored, so edits then last only for this session.
		/// </summary>
		private void SaveStylesheets()
		{
			string path = GetStylesheetsPath();
			XmlDocument xml = new XmlDocument();
			xml.AppendChild(m_stylesheets.SaveToXml(xml));

			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				xml.Save(path);
			}
			catch
			{
				// Silently ignore exceptions here :-))
			}
		}
		#endregion

		#region Settings
		private string GetSettingsPath()
		{
			return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
				"Athenaeum"), "Settings.xml");
		}
		private void SaveSettings()
		{
			// A minimized window saves no place, size or state: the ones read at start stay
			if (WindowState != FormWindowState.Minimized)
			{
				m_settings.Window.Location = Location;
				m_settings.Window.Size = ClientSize;
				m_settings.Window.State = WindowState;
			}
			// The layout flags are saved even while the window is minimized.
			m_settings.ReadingPane.IsTwoColumn = m_readingPane.IsTwoColumn;
			m_settings.ReadingPane.IsPageable = m_readingPane.IsPageable;
			Athenaeum.Settings.Save(m_settings, GetSettingsPath());
		}
		private void LoadSettings()
		{
			// Manual start position lets the stored Location take effect instead of the designer's
			// default placement.
			m_settings = Athenaeum.Settings.Load(GetSettingsPath());

			// Restore form state
			StartPosition = FormStartPosition.Manual;
			Location = m_settings.Window.Location;
			ClientSize = m_settings.Window.Size;
			WindowState = m_settings.Window.State;

			// Restore layout state
			miViewTwoColumns.Checked = m_settings.ReadingPane.IsTwoColumn;
			miViewPageable.Checked = m_settings.ReadingPane.IsPageable;
			// Two-column mode forces Pageable checked and disabled, the same rule that
			// miViewTwoColumns_Click applies.
			if (miViewTwoColumns.Checked)
			{
				miViewPageable.Checked = true;
				miViewPageable.Enabled = false;
			}
			else
				miViewPageable.Enabled = true;
		}
		#endregion

		#region IReadingPaneHost Members
		public void SetStatusReady()
		{
			sbpStatus.Text = String.Empty;
			Application.DoEvents();
		}

		/// <summary>
		/// DoEvents repaints the status bar during long work such as OpenFile.
		/// </summary>
		public void SetStatusText(string format, params object[] args)
		{
			sbpStatus.Text = String.Format(format, args);
			Application.DoEvents();
		}

		/// <summary>
		/// A negative page or a non-positive total clears the panel. Percent mode uses integer
		/// division: page 3 of 12 gives 3*100/12 = 25, shown as "25%", and 5 of 12 gives 41.
		/// </summary>
		public void SetPageNumber(int pageNumber, int totalPages, bool percent)
		{
			if (pageNumber < 0 || totalPages <= 0)
				sbpPageNumber.Text = String.Empty;
			else
			{
				if (percent)
					sbpPageNumber.Text = String.Format("{0}%", pageNumber * 100 / totalPages);
				else
					sbpPageNumber.Text = String.Format("Page {0} of {1}", pageNumber, totalPages);
			}
			Application.DoEvents();
		}
		#endregion

		#region Main ReadingPane
		/// <summary>
		/// Creates the footnote window on the first link and reuses it afterwards. A leading '#' is
		/// stripped, so "#n1" looks up the id "n1".
		/// </summary>
		private void ReadingPane_LinkClicked(object sender, ReadingPaneLinkClickedEventArgs e)
		{
			// for now we just switch to the specified target
			if (m_footnoteWindow == null)
				m_footnoteWindow = new FootnoteWindow(m_document, this);
			m_footnoteWindow.Show();
			string target = e.LinkTarget;
			// remove hash mark if presented
			if (target.Length > 0 && target[0] == '#')
				target = target.Substring(1);
			m_footnoteWindow.PositionToAnchor(target);
		}
		#endregion

		/// <summary>
		/// Formatting and painting are locked while the user drags or resizes the window and
		/// unlocked when that ends.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			const int WM_ENTERSIZEMOVE = 0x0231;
			const int WM_EXITSIZEMOVE = 0x0232;

			if (m.Msg == WM_ENTERSIZEMOVE)
			{
				if (m_readingPane != null)
					m_readingPane.LockFormatPaint();
			}
			else if (m.Msg == WM_EXITSIZEMOVE && m_readingPane != null)
				m_readingPane.UnlockFormatPaint();

			base.WndProc (ref m);
		}

		#region Event Handlers
		private void miFileOpen_Click(object sender, System.EventArgs e)
		{
			if (openFileDialog.ShowDialog(this) != DialogResult.OK)
				return;

			OpenFile(openFileDialog.FileName);
		}

		private void miFilePreferencesStyles_Click(object sender, EventArgs e)
		{
			StylesEditor editor = new StylesEditor(m_stylesheets);
			if (editor.ShowDialog(this) != DialogResult.OK)
				return;

			UpdateStylesheets();
		}

		private void miFileExit_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// The submenu is rebuilt on every popup, so each item's Index equals its position in
		/// RecentFiles.
		/// </summary>
		private void miFileRecent_Popup(object sender, System.EventArgs e)
		{
			miFileRecent.MenuItems.Clear();
			foreach (RecentFile recentFile in m_settings.Recent.RecentFiles)
				miFileRecent.MenuItems.Add(Path.GetFileName(recentFile.FileName),
					new EventHandler(miFileRecentFile_Click));
		}

		private void miFileRecentFile_Click(object sender, EventArgs e)
		{
			MenuItem mi = (MenuItem) sender;
			// Relies on the recent list not changing between popup and click, because the menu
			// index is used directly as the list index.
			RecentFile recentFile = (RecentFile) m_settings.Recent.RecentFiles[mi.Index];
			OpenFile(recentFile.FileName);
		}

		private void miViewPageable_Click(object sender, EventArgs e)
		{
			m_readingPane.IsPageable = !m_readingPane.IsPageable;
			miViewPageable.Checked = m_readingPane.IsPageable;
		}

		/// <summary>
		/// Leaving two-column mode restores the checkbox to the pane's own pageable flag and
		/// enables it again.
		/// </summary>
		private void miViewTwoColumns_Click(object sender, EventArgs e)
		{
			m_readingPane.IsTwoColumn = !m_readingPane.IsTwoColumn;
			miViewTwoColumns.Checked = m_readingPane.IsTwoColumn;
			if (m_readingPane.IsTwoColumn)
			{
				miViewPageable.Checked = true;
				miViewPageable.Enabled = false;
			}
			else
			{
				miViewPageable.Checked = m_readingPane.IsPageable;
				miViewPageable.Enabled = true;
			}
		}

		private void miViewBookInformation_Click(object sender, EventArgs e)
		{
			if (m_document != null)
			{
				DescriptionViewer viewer = new DescriptionViewer(m_document, this);
				viewer.ShowDialog(this);
				viewer.Dispose();
			}
		}

		/// <summary>
		/// The dialog returns a block index from the current formatter, and the pane jumps to that
		/// block.
		/// </summary>
		private void miViewTableOfContents_Click(object sender, EventArgs e)
		{
			if (m_document == null)
				return;
			TocWindow toc = new TocWindow(m_readingPane.Formatter, this);
			if (toc.ShowDialog(this) != DialogResult.OK)
				return;
			m_readingPane.GoToBlock(toc.BlockIndex);
		}

		private void miHelpAbout_Click(object sender, System.EventArgs e)
		{
			AboutDialog dlg = new AboutDialog();
			dlg.ShowDialog(this);
		}
		#endregion

		FormWindowState IReadingPaneHost.WindowState
		{
			get
			{
				return WindowState;
			}
		}
	}
}
