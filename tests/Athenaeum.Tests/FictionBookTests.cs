/*
 * Tests that read FictionBook input through DocumentReader. The first test reads the shared test
 * book and walks both the parsed description (title, document and publish info) and the body tree.
 * The second builds a windows-1251 document in memory to check that the encoding named in the XML
 * declaration is used when decoding. A theory checks that HTML and text that is not XML are both
 * rejected with the same message.
 */
using System;
using System.IO;
using System.Text;

using FictionBook;
using Xunit;

namespace Athenaeum.Tests
{
	public class FictionBookTests
	{
		[Fact]
		public void ReadsTheTreeAndTheDescription()
		{
			Document document = TestBooks.Read(TestBooks.BookPath);

			TitleInfo titleInfo = document.Description.TitleInfo;
			Assert.Equal("The Test Book", titleInfo.Title.Text);
			// Authors and translators are compared in file order, item by item, against plain name
			// strings.
			Assert.Equal(new object[] { "Anna B. Writer", "Scribe" }, titleInfo.Authors.ToArray());
			Assert.Equal(new object[] { "Ivan Translator" }, titleInfo.Translators.ToArray());
			// Genres keep file order, and each genre carries its own match percentage: 100 for the
			// first and 40 for the second.
			Assert.Equal(100, ((Genre)titleInfo.Genres[0]).Match);
			Assert.Equal("adventure", ((Genre)titleInfo.Genres[1]).Name);
			Assert.Equal(40, ((Genre)titleInfo.Genres[1]).Match);
			Assert.Equal("en", titleInfo.Language);
			Assert.Equal("ru", titleInfo.SourceLanguage);
			Assert.Equal("2001", titleInfo.Date.Text);
			Assert.Equal("test, sample", titleInfo.Keywords.Text);
			// The annotation's text sits two levels down: in the first child of the annotation's
			// first child.
			Assert.Equal("A short book for tests.", ((TextElement)titleInfo.Annotation.Childs[0].Childs[0]).Text);

			DocumentInfo documentInfo = document.Description.DocumentInfo;
			Assert.Equal("DOC-1", documentInfo.Id);
			Assert.Equal(1.5f, documentInfo.Version);
			Assert.Equal("2005", documentInfo.Date.Text);
			Assert.Equal("Editor 1.0", documentInfo.ProgramUsed.Text);
			Assert.Equal("Scanned", documentInfo.SourceOcr.Text);
			Assert.Equal(new object[] { "maker" }, documentInfo.Authors.ToArray());
			Assert.Equal(new object[] { "http://example.org/book" }, documentInfo.SourceUrls.ToArray());
			Assert.Single(documentInfo.History.Childs);

			PublishInfo publishInfo = document.Description.PublishInfo;
			Assert.Equal("The Printed Book", publishInfo.BookName.Text);
			Assert.Equal("Press", publishInfo.Publisher.Text);
			Assert.Equal("Town", publishInfo.City.Text);
			Assert.Equal("1-23", publishInfo.Isbn.Text);
			Assert.Equal(1999, publishInfo.Year);

			Assert.Equal(2, document.Bodies.Count);
			// Bodies can be indexed by position or by name, and both indexers must return the same
			// instance for the second body.
			Assert.Same(document.Bodies[1], document.Bodies["notes"]);
			// Childs[typeof(...)] filters the children down to one element type, so [0] is the
			// first section even if other children come before it.
			Assert.Equal("n1", document.Bodies["notes"].Childs[typeof(SectionElement)][0].Id);

			ElementCollection sections = document.Bodies[0].Childs[typeof(SectionElement)];
			Assert.Equal("s1", sections[0].Id);
			Assert.Equal("s1-2", sections[0].Childs[typeof(SectionElement)][1].Id);

			Element paragraph = sections[0].Childs[typeof(ParagraphElement)][0];
			// Mixed content stays split into runs: plain text including its trailing space, then
			// the strong element, then the link.
			Assert.Equal("The ", ((TextElement)paragraph.Childs[0]).Text);
			Assert.Equal("first", ((TextElement)paragraph.Childs[typeof(StrongElement)][0].Childs[0]).Text);
			// The note link keeps its reference exactly as written, including the leading '#'.
			Assert.Equal("#n1", ((LinkElement)paragraph.Childs[typeof(LinkElement)][0]).LinkReference);

			Element poem = sections[1].Childs[typeof(PoemElement)][0];
			Assert.Equal(2, poem.Childs[typeof(StanzaElement)][0].Childs[typeof(VerseElement)].Count);
			Assert.Equal("Spring 2001", ((TextElement)poem.Childs[typeof(ParagraphElement)][0].Childs[0]).Text);
			Element table = sections[1].Childs[typeof(TableElement)][0];
			Assert.Equal(2, table.Childs[typeof(TableRowElement)][1].Childs[typeof(TableCellElement)].Count);
			// Unfiltered Childs keeps document order across element types, so the subtitle is the
			// second child of the second section.
			Assert.IsType<SubtitleElement>(sections[1].Childs[1]);
		}

		[Fact]
		public void ReadsTheEncodingThatTheFileDeclares()
		{
			string title = "\u0412\u043e\u0439\u043d\u0430 \u0438 \u043c\u0438\u0440";
			string xml = "<?xml version=\"1.0\" encoding=\"windows-1251\"?><FictionBook xmlns=\"http://www.gribuser.ru/xml/fictionbook/2.0\">" +
				"<description><title-info><book-title>" + title + "</book-title></title-info></description><body><section><p>" + title + "</p></section></body></FictionBook>";

			// The bytes are encoded with code page 1251, so the text only comes back equal if the
			// reader decodes with the encoding the declaration names.
			Document document = new DocumentReader(new MemoryStream(Encoding.GetEncoding(1251).GetBytes(xml))).Read();

			Assert.Equal(title, document.Description.TitleInfo.Title.Text);
			// Path: first body, then its section, then its paragraph, then the paragraph's text
			// node.
			Assert.Equal(title, ((TextElement)document.Bodies[0].Childs[0].Childs[0].Childs[0]).Text);
		}

		[Theory]
		[InlineData("<html><body>Not a book</body></html>")]
		[InlineData("Not XML at all")]
		public void ThrowsOnAStreamThatIsNotFictionBook(string text)
		{
			// ThrowsAny accepts any exception type, so only the message is checked, for input with
			// the wrong root element as well as for input that is not XML.
			Exception e = Assert.ThrowsAny<Exception>(() => new DocumentReader(new MemoryStream(Encoding.UTF8.GetBytes(text))).Read());

			Assert.Contains("not a FictionBook document", e.Message);
		}
	}
}
