/*
 * Parses a FictionBook XML stream into a Document. Read loads the whole XML, checks the root
 * element, then sends the description section to the metadata readers and each body to
 * ReadElement. ReadElement builds the element tree recursively, using CreateElement to map each
 * tag to an element type. Text is kept only once the walk has entered a paragraph-like element.
 * All matching uses local names, so namespace prefixes do not matter.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;

namespace FictionBook
{
	public class DocumentReader
	{
		private Stream m_stream;

		public DocumentReader(Stream stream)
		{
			m_stream = stream;
		}

		public Document Read()
		{
			XmlDocument xml = new XmlDocument();
			// With no resolver, DTDs and external entities are not fetched while loading.
			xml.XmlResolver = null;
			// Whitespace is kept because text inside paragraphs is stored as it is: the space in
			// "a <strong>b</strong>" separates words.
			xml.PreserveWhitespace = true;

			try
			{
				xml.Load(m_stream);
			}
			catch (XmlException e)
			{
				// The XML error is wrapped and kept as the inner exception; other exceptions, such
				// as from the stream, pass through unwrapped.
				throw new Exception("The file is not a FictionBook document: " + e.Message, e);
			}

			// Only the root's local name is checked. Top-level children other than description and
			// body are ignored.
			if (xml.DocumentElement.LocalName != "FictionBook")
				throw new Exception("The file is not a FictionBook document.");

			Document document = new Document();

			foreach (XmlNode node in xml.DocumentElement.ChildNodes)
			{
				if (node.LocalName == "description")
					ReadDescription(node, document.Description);
				else if (node.LocalName == "body")
				{
					Body body = new Body();
					body.Name = ((XmlElement)node).GetAttribute("name");
					// A body is read in block mode, so text lying directly in a body or section is
					// dropped.
					document.Bodies.Add((Body)ReadElement((XmlElement)node, body, false));
				}
			}

			return document;
		}

		#region Content

		private Element ReadElement(XmlElement node, Element element, bool inline)
		{
			if (node.HasAttribute("id"))
				element.Id = node.GetAttribute("id");

			foreach (XmlNode child in node.ChildNodes)
			{
				if (child is XmlElement)
				{
					Element childElement = CreateElement((XmlElement)child);
					// CreateElement returns null only for images, so an image and everything
					// inside it are skipped.
					if (childElement != null)
						element.Childs.Add(ReadElement((XmlElement)child, childElement, inline || childElement is ParagraphElement));
				}
				else if (inline && child is XmlCharacterData && !(child is XmlComment))
					element.Childs.Add(new TextElement(child.Value));
			}

			return element;
		}

		private Element CreateElement(XmlElement node)
		{
			switch (node.LocalName)
			{
				case "section":
					return new SectionElement();
				case "title":
					return new TitleElement();
				case "p":
				// Text-author and date lines are read as ordinary paragraphs.
				case "text-author":
				case "date":
					return new ParagraphElement();
				case "subtitle":
					return new SubtitleElement();
				case "v":
					return new VerseElement();
				case "poem":
					return new PoemElement();
				case "stanza":
					return new StanzaElement();
				case "table":
					return new TableElement();
				case "tr":
					return new TableRowElement();
				case "td":
				case "th":
					return new TableCellElement();
				case "empty-line":
					return new EmptyLineElement();
				case "strong":
					return new StrongElement();
				case "emphasis":
					return new EmphasisElement();
				case "a":
					LinkElement link = new LinkElement();
					// Matching on the local name accepts a namespaced href such as xlink:href; if
					// several match, the last one wins.
					foreach (XmlAttribute attribute in node.Attributes)
						if (attribute.LocalName == "href")
							link.LinkReference = attribute.Value;
					return link;
				case "image":
					return null;
				default:
					// Unknown tags become generic elements, so their content is still read and
					// ends up in ContainerBlocks.
					return new Element();
			}
		}

		#endregion

		#region Description

		private void ReadDescription(XmlNode node, Description description)
		{
			foreach (XmlNode child in node.ChildNodes)
			{
				// Text and whitespace nodes have names such as #text, so they never match and are
				// skipped.
				if (child.LocalName == "title-info")
					ReadTitleInfo(child, description.TitleInfo);
				else if (child.LocalName == "document-info")
					description.DocumentInfo = ReadDocumentInfo(child);
				else if (child.LocalName == "publish-info")
					description.PublishInfo = ReadPublishInfo(child);
			}
		}

		private void ReadTitleInfo(XmlNode node, TitleInfo titleInfo)
		{
			foreach (XmlNode child in node.ChildNodes)
			{
				switch (child.LocalName)
				{
					case "genre":
						// GetAttribute returns an empty string for a missing attribute, which
						// fails to parse, so the match defaults to 100.
						titleInfo.Genres.Add(new Genre(child.InnerText.Trim(), ReadInt(((XmlElement)child).GetAttribute("match"), 100)));
						break;
					case "author":
						titleInfo.Authors.Add(ReadAuthor(child));
						break;
					case "translator":
						titleInfo.Translators.Add(ReadAuthor(child));
						break;
					case "book-title":
						titleInfo.Title = ReadText(child);
						break;
					case "annotation":
						// The annotation is read in block mode, so only its paragraphs and other
						// elements keep text.
						titleInfo.Annotation = ReadElement((XmlElement)child, new Element(), false);
						break;
					case "keywords":
						titleInfo.Keywords = ReadText(child);
						break;
					case "date":
						titleInfo.Date = ReadText(child);
						break;
					case "lang":
						titleInfo.Language = child.InnerText.Trim();
						break;
					case "src-lang":
						titleInfo.SourceLanguage = child.InnerText.Trim();
						break;
					case "sequence":
						titleInfo.Sequences.Add(ReadSequence(child));
						break;
				}
			}
		}

		private DocumentInfo ReadDocumentInfo(XmlNode node)
		{
			DocumentInfo documentInfo = new DocumentInfo();

			foreach (XmlNode child in node.ChildNodes)
			{
				switch (child.LocalName)
				{
					case "author":
						documentInfo.Authors.Add(ReadAuthor(child));
						break;
					case "program-used":
						documentInfo.ProgramUsed = ReadText(child);
						break;
					case "date":
						documentInfo.Date = ReadText(child);
						break;
					case "src-url":
						documentInfo.SourceUrls.Add(child.InnerText.Trim());
						break;
					case "src-ocr":
						documentInfo.SourceOcr = ReadText(child);
						break;
					case "id":
						documentInfo.Id = child.InnerText.Trim();
						break;
					case "version":
						float version;
						// The invariant culture makes "2.1" parse the same way under every locale;
						// a failed parse leaves Version at 0.
						if (Single.TryParse(child.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out version))
							documentInfo.Version = version;
						break;
					case "history":
						documentInfo.History = ReadElement((XmlElement)child, new Element(), false);
						break;
				}
			}

			return documentInfo;
		}

		private PublishInfo ReadPublishInfo(XmlNode node)
		{
			PublishInfo publishInfo = new PublishInfo();

			foreach (XmlNode child in node.ChildNodes)
			{
				switch (child.LocalName)
				{
					case "book-name":
						publishInfo.BookName = ReadText(child);
						break;
					case "publisher":
						publishInfo.Publisher = ReadText(child);
						break;
					case "city":
						publishInfo.City = ReadText(child);
						break;
					case "year":
						publishInfo.Year = ReadInt(child.InnerText, 0);
						break;
					case "isbn":
						publishInfo.Isbn = ReadText(child);
						break;
					case "sequence":
						publishInfo.Sequences.Add(ReadSequence(child));
						break;
				}
			}

			return publishInfo;
		}

		private string ReadAuthor(XmlNode node)
		{
			string name = String.Empty;
			string nickname = String.Empty;

			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.LocalName == "first-name" || child.LocalName == "middle-name" || child.LocalName == "last-name")
					name = (name + " " + child.InnerText.Trim()).Trim();
				else if (child.LocalName == "nickname")
					nickname = child.InnerText.Trim();
			}

			// The nickname is used only when there are no name parts.
			return name.Length > 0 ? name : nickname;
		}

		private Sequence ReadSequence(XmlNode node)
		{
			XmlElement element = (XmlElement)node;
			// A missing number attribute gives 0; a nested sequence element produces a child
			// Sequence.
			Sequence sequence = new Sequence(element.GetAttribute("name"), ReadInt(element.GetAttribute("number"), 0));

			foreach (XmlNode child in node.ChildNodes)
				if (child.LocalName == "sequence")
					sequence.Sequences.Add(ReadSequence(child));

			return sequence;
		}

		private TextElement ReadText(XmlNode node)
		{
			// The whole subtree is flattened to its trimmed text, so inner markup is lost.
			return new TextElement(node.InnerText.Trim());
		}

		private int ReadInt(string text, int defaultValue)
		{
			int value;
			// Surrounding whitespace is trimmed before parsing; anything that is not a valid
			// integer gives the default.
			return Int32.TryParse(text.Trim(), out value) ? value : defaultValue;
		}

		#endregion
	}
}
