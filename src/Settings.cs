/*
 * Holds the window, reading-pane and recent-file settings and round-trips them through
 * XmlSerializer. Save creates the target folder and overwrites the file; Load falls back to
 * defaults when the file is missing or unreadable. Recent files are kept most recent first, each
 * able to remember a reading Pointer.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

using Athenaeum.Formatting;

namespace Athenaeum
{
	public class Settings
	{
		private WindowSettings m_window;
		private ReadingPaneSettings m_readingPane;
		private RecentFilesSettings m_recent;

		public Settings()
		{
			m_window = new WindowSettings();
			m_readingPane = new ReadingPaneSettings();
			m_recent = new RecentFilesSettings();
		}

		public WindowSettings Window
		{
			get { return m_window; }
			set { m_window = value; }
		}
		
		public ReadingPaneSettings ReadingPane
		{
			get { return m_readingPane; }
			set { m_readingPane = value; }
		}
		
		public RecentFilesSettings Recent
		{
			get { return m_recent; }
			set { m_recent = value; }
		}
		
		/// <summary>
		/// Errors from creating the folder, opening or serializing are caught and ignored; the
		/// stream is closed in finally either way.
		/// </summary>
		public static void Save(Settings settings, string fileName)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(Settings));
			Stream stream = null;

			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(fileName));
				// FileMode.Create replaces any earlier file.
				stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None);
				serializer.Serialize(stream, settings);
			}
			catch(Exception e)
			{}
			finally
			{
				if (stream != null)
					stream.Close();
			}
		}
		
		public static Settings Load(string fileName)
		{
			Settings settings = null;
			XmlSerializer serializer = new XmlSerializer(typeof(Settings));
			
			// A missing file, an open failure or a deserialization error all leave settings null,
			// which becomes a fresh default instance.
			if (File.Exists(fileName))
			{
				Stream stream = null;

				try
				{
					stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None);
					settings = (Settings)serializer.Deserialize(stream);
				}
				catch(Exception e)
				{}
				finally
				{
					if (stream != null)
						stream.Close();
				}
			}
			
			if (settings == null)
				settings = new Settings();
			
			return settings;
		}
	}
	
	public class WindowSettings
	{
		private Point m_location;
		/// <summary>
		/// Default size used until loaded settings replace it.
		/// </summary>
		private Size m_size = new Size(694, 551);
		private FormWindowState m_state;

		public Point Location
		{
			get { return m_location; }
			set { m_location = value; }
		}
		
		public Size Size
		{
			get { return m_size; }
			set { m_size = value; }
		}
		
		public FormWindowState State
		{
			get { return m_state; }
			set { m_state = value; }
		}
	}
	
	public class ReadingPaneSettings
	{
		private bool m_isTwoColumn;
		private bool m_isPageable;

		public ReadingPaneSettings()
		{
		}

		public bool IsTwoColumn
		{
			get { return m_isTwoColumn; }
			set { m_isTwoColumn = value; }
		}
		
		public bool IsPageable
		{
			get { return m_isPageable; }
			set { m_isPageable = value; }
		}
	}

	public class RecentFilesSettings
	{
		private ArrayList m_recentFiles;

		public RecentFilesSettings()
		{
			m_recentFiles = new ArrayList();
		}

		/// <summary>
		/// Tells XmlSerializer that the untyped list holds RecentFile items, written inline without
		/// a wrapping element.
		/// </summary>
		[XmlElement(typeof(RecentFile))]
		public ArrayList RecentFiles
		{
			get { return m_recentFiles; }
			set { m_recentFiles = value; }
		}

		/// <summary>
		/// A known file moves to the front keeping its Pointer; a new one goes to the front after
		/// the last entry is dropped when 10 are stored, so this method never grows the list past
		/// 10.
		/// </summary>
		public void AddRecentFile(string fileName)
		{
			int index = this.GetFileIndex(fileName);
			RecentFile recent = null;
			
			if (index >= 0)
			{
				recent = (RecentFile)m_recentFiles[index];
				m_recentFiles.RemoveAt(index);
			}
			else
			{
				recent = new RecentFile(fileName);
				
				if (m_recentFiles.Count >= 10)
					m_recentFiles.RemoveAt(m_recentFiles.Count - 1);
			}
			
			m_recentFiles.Insert(0, recent);
		}

		/// <summary>
		/// Returns when the file is absent (-1) or already first (0).
		/// </summary>
		public void MoveToTop(string fileName)
		{
			int index = GetFileIndex(fileName);
			if (index <= 0)
				return;
			
			RecentFile recent = (RecentFile)m_recentFiles[index];
			m_recentFiles.RemoveAt(index);
			m_recentFiles.Insert(0, recent);
		}

		public RecentFile GetRecentFile(string fileName)
		{
			int index = GetFileIndex(fileName);
			return index >= 0 ? (RecentFile)m_recentFiles[index] : null;
		}

		/// <summary>
		/// Linear search by exact, case-sensitive string match; -1 when absent.
		/// </summary>
		private int GetFileIndex(string fileName)
		{
			for(int i = 0; i < m_recentFiles.Count; i++)
				if (((RecentFile)m_recentFiles[i]).FileName == fileName)
					return i;
				
			return -1;
		}
	}
	
	public class RecentFile
	{
		private string m_fileName;
		private Pointer m_pointer;
		
		/// <summary>
		/// The parameterless constructor lets XmlSerializer create instances.
		/// </summary>
		public RecentFile() : this(null, null)
		{}

		public RecentFile(string fileName) : this(fileName, null)
		{}

		public RecentFile(string fileName, Pointer pointer)
		{
			m_fileName = fileName;
			m_pointer = pointer;
		}

		public string FileName
		{
			get { return m_fileName; }
			set { m_fileName = value; }
		}
		
		public Pointer Pointer
		{
			get { return m_pointer; }
			set { m_pointer = value; }
		}
	}
}
