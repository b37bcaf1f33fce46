/*
 * Tests for Formatter on the test books. TestBooks.Format lays a body out at a width and a page
 * height, where page height 0 gives continuous layout. The tests check that lines wrap within the
 * width, that painting records link regions matching the drawn words, and hit-testing. They also
 * check that paged layout never lets a line straddle a page edge, that a ParagraphPointer still
 * resolves after reformatting, and that a strong run changes only boldness.
 */
using System.Drawing;

using Athenaeum.Formatting;
using FictionBook;
using Xunit;

namespace Athenaeum.Tests
{
	public class FormatterTests
	{
		/// <summary>
		/// Assumes a paragraph element is formatted into a ParagraphBlock; the cast throws
		/// otherwise.
		/// </summary>
		private static ParagraphBlock FirstParagraph(Formatter formatter)
		{
			Element section = formatter.Document.Bodies[0].Childs[typeof(SectionElement)][0];
			return (ParagraphBlock)formatter.FindBlockForElement(section.Childs[typeof(ParagraphElement)][0]);
		}

		/// <summary>
		/// Scans the lines in order and returns the first word whose text matches exactly, or null.
		/// Every item is cast to TextLineWord, so a line holding any other kind of item would
		/// throw.
		/// </summary>
		private static TextLineWord FindWord(ParagraphBlock block, string text)
		{
			foreach (TextLine line in block.Lines)
				for (int i = 0; i < line.Count; i++)
					if (((TextLineWord)line.Items[i]).Text == text)
						return (TextLineWord)line.Items[i];
			return null;
		}

		[Fact]
		public void ParagraphWrapsWithinTheWidthAndPaintsItsLinks()
		{
			Document document = TestBooks.Read(TestBooks.BookPath);
			// Width 300 with page height 0 gives continuous layout.
			Formatter formatter = TestBooks.Format(document, document.Bodies[0], 300, 0);
			ParagraphBlock paragraph = FirstParagraph(formatter);

			// More than two lines shows that the first paragraph actually wrapped at 300 pixels.
			Assert.True(paragraph.Lines.Count > 2);
			foreach (TextLine line in paragraph.Lines)
				for (int i = 0; i < line.Count; i++)
					Assert.True(line.Items[i].X + line.Items[i].Width <= 300);

			using (Bitmap bitmap = new Bitmap(300, 100))
			using (Graphics graphics = Graphics.FromImage(bitmap))
			{
				PaintingContext context = new PaintingContext(graphics);
				// The view bounds are far taller than the 100-pixel bitmap, so the whole body is
				// painted and every link is recorded.
				context.ViewBounds = new Rectangle(0, 0, 300, 5000);
				formatter.RootBlock.Paint(context);

				LinkRegion link = null;
				// The loop keeps the last region recorded; the test expects it to be the note
				// link.
				foreach (LinkRegion region in context.Links)
					link = region;
				Assert.Equal("#n1", link.LinkTarget);
				// The link region takes the bounds of the "[1]" word, so the clickable area is
				// exactly that drawn word.
				Assert.Equal(FindWord(paragraph, "[1]").Bounds, link.Bounds);
				Assert.Same(paragraph, formatter.FindBlockAtPoint(link.Bounds.Location));
				// A point 5 pixels below the root block's bottom lies outside every block, so no
				// block is found there.
				Assert.Null(formatter.FindBlockAtPoint(new Point(5, formatter.RootBlock.Bounds.Bottom + 5)));
			}
		}

		[Fact]
		public void PageableFormattingMovesALineThatCrossesAPageEdge()
		{
			Document document = TestBooks.Read(TestBooks.LongBook());
			int continuousHeight = TestBooks.Format(document, document.Bodies[0], 400, 0).RootBlock.Bounds.Height;
			Formatter formatter = TestBooks.Format(document, document.Bodies[0], 400, 100);

			// Paged layout comes out taller because lines that would cross a page edge are pushed
			// down to the next page.
			Assert.True(formatter.RootBlock.Bounds.Height > continuousHeight);
			// Block ids are consecutive from 0, so the loop stops at the first id with no block.
			for (int id = 0; formatter.FindBlockById(id) != null; id++)
			{
				ParagraphBlock paragraph = formatter.FindBlockById(id) as ParagraphBlock;
				if (paragraph != null)
					foreach (TextLine line in paragraph.Lines)
						Assert.Equal(line.Y / 100, (line.Y + line.Height - 1) / 100);
			}
		}

		[Fact]
		public void ParagraphPointerFindsItsWordAfterReformatting()
		{
			Document document = TestBooks.Read(TestBooks.LongBook());
			Formatter formatter = TestBooks.Format(document, document.Bodies[0], 600, 0);
			// Forty ids past the first paragraph reaches one of the long generated paragraphs,
			// which wraps over several lines.
			ParagraphBlock paragraph = (ParagraphBlock)formatter.FindBlockById(FirstParagraph(formatter).Id + 40);
			// The pointer stores the block id and the item index of the first word on the second
			// line, which do not depend on the layout.
			ParagraphPointer pointer = new ParagraphPointer(paragraph.Id, paragraph.Lines[1].Items[0].Index);

			// Reformatting at 200 pixels wraps the paragraph onto more lines, so that word moves
			// to a later line.
			formatter.Format(new Size(200, 0));

			TextLine expected = null;
			foreach (TextLine line in paragraph.Lines)
				for (int i = 0; i < line.Count; i++)
					if (line.Items[i].Index == pointer.ItemIndex)
						expected = line;
			// Checks that the word really changed line, so the next assertion cannot pass just
			// because nothing moved.
			Assert.NotSame(paragraph.Lines[1], expected);
			// ResolvePointerTop must return the new Y of whichever line now holds the stored item.
			Assert.Equal(expected.Y, pointer.ResolvePointerTop(formatter));
		}

		[Fact]
		public void StrongRunIsBoldAndInheritsTheRestFromNormal()
		{
			Document document = TestBooks.Read(TestBooks.BookPath);
			ParagraphBlock paragraph = FirstParagraph(TestBooks.Format(document, document.Bodies[0], 400, 0));

			Font strong = FindWord(paragraph, "first").PaintObject.Font;
			Font plain = FindWord(paragraph, "The").PaintObject.Font;

			Assert.True(strong.Bold);
			Assert.False(plain.Bold);
			// 12 points is the default Normal size, so strong text inherits Normal's size, face
			// and italic setting and only turns bold on.
			Assert.Equal(12, strong.SizeInPoints);
			Assert.Equal(plain.Name, strong.Name);
			Assert.Equal(plain.Italic, strong.Italic);
		}
	}
}
