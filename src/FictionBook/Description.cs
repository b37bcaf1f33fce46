/*
 * Plain data holders for a book's metadata, filled in by DocumentReader. Description always has a
 * TitleInfo, while DocumentInfo and PublishInfo stay null unless the source contains those
 * sections. The lists are untyped ArrayLists: the reader stores Genre objects in Genres and
 * strings in the author, translator and source-URL lists. Sequences can nest through their own
 * SequenceCollection.
 */
using System.Collections;

namespace FictionBook
{
	public class Description
	{
		/// <summary>
		/// Created eagerly, so TitleInfo is never null; the reader fills this instance rather than
		/// replacing it.
		/// </summary>
		private TitleInfo m_titleInfo = new TitleInfo();
		/// <summary>
		/// Null until the reader finds a document-info section.
		/// </summary>
		private DocumentInfo m_documentInfo;
		/// <summary>
		/// Null until the reader finds a publish-info section.
		/// </summary>
		private PublishInfo m_publishInfo;

		public TitleInfo TitleInfo
		{
			get { return m_titleInfo; }
		}

		public DocumentInfo DocumentInfo
		{
			get { return m_documentInfo; }
			set { m_documentInfo = value; }
		}

		public PublishInfo PublishInfo
		{
			get { return m_publishInfo; }
			set { m_publishInfo = value; }
		}
	}

	public class TitleInfo
	{
		/// <summary>
		/// The text elements hold the element's trimmed plain text, with inner markup flattened.
		/// </summary>
		private TextElement m_title;
		private TextElement m_date;
		private TextElement m_keywords;
		private string m_language;
		private string m_sourceLanguage;
		/// <summary>
		/// Holds Genre objects.
		/// </summary>
		private ArrayList m_genres = new ArrayList();
		/// <summary>
		/// Holds display-name strings built by the reader from the name parts, or from the nickname
		/// when there are none.
		/// </summary>
		private ArrayList m_authors = new ArrayList();
		private ArrayList m_translators = new ArrayList();
		private SequenceCollection m_sequences = new SequenceCollection();
		/// <summary>
		/// A parsed element tree rather than text, so it can be laid out like body content.
		/// </summary>
		private Element m_annotation;

		public TextElement Title
		{
			get { return m_title; }
			set { m_title = value; }
		}

		public TextElement Date
		{
			get { return m_date; }
			set { m_date = value; }
		}

		public TextElement Keywords
		{
			get { return m_keywords; }
			set { m_keywords = value; }
		}

		public string Language
		{
			get { return m_language; }
			set { m_language = value; }
		}

		public string SourceLanguage
		{
			get { return m_sourceLanguage; }
			set { m_sourceLanguage = value; }
		}

		public ArrayList Genres
		{
			get { return m_genres; }
		}

		public ArrayList Authors
		{
			get { return m_authors; }
		}

		public ArrayList Translators
		{
			get { return m_translators; }
		}

		public SequenceCollection Sequences
		{
			get { return m_sequences; }
		}

		public Element Annotation
		{
			get { return m_annotation; }
			set { m_annotation = value; }
		}
	}

	public class DocumentInfo
	{
		private string m_id;
		/// <summary>
		/// Stays 0 when the source has no version or it does not parse as a number.
		/// </summary>
		private float m_version;
		private TextElement m_date;
		private TextElement m_programUsed;
		private TextElement m_sourceOcr;
		private ArrayList m_authors = new ArrayList();
		/// <summary>
		/// Holds trimmed URL strings.
		/// </summary>
		private ArrayList m_sourceUrls = new ArrayList();
		/// <summary>
		/// A parsed element tree, like the annotation.
		/// </summary>
		private Element m_history;

		public string Id
		{
			get { return m_id; }
			set { m_id = value; }
		}

		public float Version
		{
			get { return m_version; }
			set { m_version = value; }
		}

		public TextElement Date
		{
			get { return m_date; }
			set { m_date = value; }
		}

		public TextElement ProgramUsed
		{
			get { return m_programUsed; }
			set { m_programUsed = value; }
		}

		public TextElement SourceOcr
		{
			get { return m_sourceOcr; }
			set { m_sourceOcr = value; }
		}

		public ArrayList Authors
		{
			get { return m_authors; }
		}

		public ArrayList SourceUrls
		{
			get { return m_sourceUrls; }
		}

		public Element History
		{
			get { return m_history; }
			set { m_history = value; }
		}
	}

	public class PublishInfo
	{
		private TextElement m_bookName;
		private TextElement m_publisher;
		private TextElement m_isbn;
		private TextElement m_city;
		/// <summary>
		/// 0 when the year is missing or not an integer.
		/// </summary>
		private int m_year;
		private SequenceCollection m_sequences = new SequenceCollection();

		public TextElement BookName
		{
			get { return m_bookName; }
			set { m_bookName = value; }
		}

		public TextElement Publisher
		{
			get { return m_publisher; }
			set { m_publisher = value; }
		}

		public TextElement Isbn
		{
			get { return m_isbn; }
			set { m_isbn = value; }
		}

		public TextElement City
		{
			get { return m_city; }
			set { m_city = value; }
		}

		public int Year
		{
			get { return m_year; }
			set { m_year = value; }
		}

		public SequenceCollection Sequences
		{
			get { return m_sequences; }
		}
	}

	public class Genre
	{
		private string m_name;
		/// <summary>
		/// Taken from the match attribute; the reader uses 100 when it is missing or not an
		/// integer.
		/// </summary>
		private int m_match;

		public Genre(string name, int match)
		{
			m_name = name;
			m_match = match;
		}

		public string Name
		{
			get { return m_name; }
		}

		public int Match
		{
			get { return m_match; }
		}
	}

	public class Sequence
	{
		private string m_name;
		/// <summary>
		/// Taken from the number attribute; 0 when it is missing or not an integer.
		/// </summary>
		private int m_number;
		/// <summary>
		/// Nested sequences, read recursively from child sequence elements.
		/// </summary>
		private SequenceCollection m_sequences = new SequenceCollection();

		public Sequence(string name, int number)
		{
			m_name = name;
			m_number = number;
		}

		public string Name
		{
			get { return m_name; }
		}

		public int Number
		{
			get { return m_number; }
		}

		public SequenceCollection Sequences
		{
			get { return m_sequences; }
		}
	}

	/// <summary>
	/// Adds only Sequence objects; items come back untyped through enumeration.
	/// </summary>
	public class SequenceCollection : CollectionBase
	{
		public int Add(Sequence sequence)
		{
			return base.List.Add(sequence);
		}
	}
}
