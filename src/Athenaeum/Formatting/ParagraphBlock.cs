/*
 * Turns one paragraph element into a flat list of measured word and space items, breaks that list
 * into lines at a given width, and paints the lines that are in view. UpdateStyles must run before
 * Format, because Format reads the captured paragraph style and the markup list. Format must run
 * before Paint and Offset, because they use the line coordinates that Format computes. Styles come
 * from the formatter's shared style stack: nested inline elements push a style while their
 * children are measured and pop it afterwards.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Text;

using FictionBook;

using Athenaeum.Styles;

namespace Athenaeum.Formatting
{
	public class ParagraphBlock : Block
	{
		private TextLineCollection m_lines;
		/// <summary>
		/// Holds TextLineWord items in document order. Each item's Index equals its position here,
		/// which is what ParagraphPointer compares against.
		/// </summary>
		private ArrayList m_markup;
		private Style m_paragraphStyle;

		public ParagraphBlock(
			Formatter formatter, Element element, int id
			)
			: base(formatter, element, id)
		{
			m_lines = new TextLineCollection();
			m_markup = new ArrayList();
		}

		public TextLineCollection Lines
		{
			get
			{
				return m_lines;
			}
		}

		public new ParagraphElement Element
		{
			get
			{
				return (ParagraphElement)base.Element;
			}
		}

		public ArrayList Markup
		{
			get
			{
				return m_markup;
			}
		}

		public override void BuildChildBlocks()
		{
		}

		public override void UpdateStyles()
		{
			// Clearing first keeps repeated style updates from appending a second copy of every
			// word.
			m_markup.Clear();

			// Subclasses push their own style before calling this method, so the paragraph takes
			// whatever style is on top of the stack at this moment.
			m_paragraphStyle = Formatter.GetCurrentStyle();
			PaintObject = Formatter.GetPaintObject(m_paragraphStyle);

			BuildParagraphMarkup(Element, null);
		}

		/// <summary>
		/// Greedy line breaking. For example, with a line width of 100 and a first-line indent of
		/// 20, the first line has 80 free. A 30-wide word leaves 50, and the next 60-wide word no
		/// longer fits, so the line closes and that word starts a new line with the full 100.
		/// </summary>
		public override int Format(int left, int top, int width)
		{
			int lineHeight = 0;
			bool isFirstLine = true;
			TextLine line = new TextLine();
			int count = m_markup.Count;

			m_lines.Clear();

			int firstLineIndent = Formatter.UnitsToPixels(
				m_paragraphStyle.FirstLineIndent
				);
			int leftLineIndent = left + Formatter.UnitsToPixels(
				m_paragraphStyle.LeftIndent
				);
			// The usable width excludes both side indents. The first-line indent is subtracted
			// only from the first line's remaining width.
			int lineWidth = width - (
				Formatter.UnitsToPixels(m_paragraphStyle.LeftIndent) +
				Formatter.UnitsToPixels(m_paragraphStyle.RightIndent)
				);

			int x = leftLineIndent + firstLineIndent;
			int y = top;
			int remainingWidth = lineWidth - firstLineIndent;

			for (int i = 0; i < count; i++)
			{
				object item = m_markup[i];

				if (item is TextLineWord)
				{
					TextLineWord word = (TextLineWord)item;

					// A word that fits is appended. A word that overflows closes the current line
					// first and then starts the next one.
					if (word.Width > remainingWidth)
					{
						lineHeight = Math.Max(lineHeight, word.Height);

						// If the closing line would cross a page boundary, y is moved by the
						// formatter before the line is positioned, so this line and every line
						// below it shift together.
						if (!Formatter.RectangleFitsOnPage(new Rectangle(
							0, y, width, lineHeight
							)))
						{
							y = Formatter.AdjustToPage(y);
						}

						AlignTextLine(line, leftLineIndent, y, lineWidth, isFirstLine);
						m_lines.Add(line);

						isFirstLine = false;

						x = leftLineIndent;
						remainingWidth = lineWidth;
						// Advances by the height AlignTextLine computed, which is the tallest item
						// on the line.
						y += line.Height;
						lineHeight = 0;

						line = new TextLine();

						// A space that caused the wrap is dropped, so the next line does not begin
						// with blank space.
						if (word.IsSpace)
						{
							continue;
						}
					}

					word.X = x;

					line.AddItem(word);
					
					x += word.Width;
					remainingWidth -= word.Width;
					lineHeight = Math.Max(lineHeight, word.Height);
				}
			}

			// Flushes the last, unfinished line with the same page check as inside the loop.
			if (line.Items.Length > 0)
			{
				if (!Formatter.RectangleFitsOnPage(new Rectangle(
					0, y, width, lineHeight
					)))
				{
					y = Formatter.AdjustToPage(y);
				}

				AlignTextLine(line, leftLineIndent, y, lineWidth, isFirstLine);
				m_lines.Add(line);

				y += line.Height;
			}

			// The block's height runs from top to below the last line, including any shift a page
			// adjustment added.
			Bounds = new Rectangle(left, top, width, y - top);

			return y - top;
		}

		public override void Paint(PaintingContext context)
		{
			foreach (TextLine line in m_lines)
			{
				if (line.Bounds.IntersectsWith(context.ViewBounds))
				{
					// A selected block gets one highlight fill per line and highlight-coloured
					// text. Otherwise each item paints its own background.
					if (context.SelectedBlock == this)
					{
						context.Graphics.FillRectangle(
							SystemBrushes.Highlight, line.Bounds
							);
					}

					for (int i = 0; i < line.Count; i++)
					{
						TextLineItem item = line.Items[i];

						// Records the first item reached in view as the first pointer, unless
						// something painted earlier has already set it.
						if (context.FirstPointer == null)
						{
							context.FirstPointer = new ParagraphPointer(Id, item.Index);
						}

						if (item is TextLineWord)
						{
							TextLineWord word = (TextLineWord)item;

							int x = word.X;
							int y = word.Y;
							int width = word.Width;
							int height = word.Height;

							if (context.SelectedBlock != this)
							{
								context.Graphics.FillRectangle(
									word.PaintObject.BackBrush, x, y, width, height
									);
							}

							context.Graphics.DrawString(
								word.Text, word.PaintObject.Font,
								(context.SelectedBlock == this) ?
									SystemBrushes.HighlightText : 
									word.PaintObject.ForeBrush,
								new RectangleF(x, y, width, height),
								Formatter.StringFormat
								);

							// Linked words register their bounds with the context, so the painted
							// area of the word can be matched to its target.
							if (word.LinkTarget != null)
							{
								context.AddLink(new LinkRegion(
									word.Bounds, word.LinkTarget
									));
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Walks the element tree depth-first. Strong, emphasis and link elements push a stylesheet
		/// style around their children, and a link's target is passed down to every descendant's
		/// words.
		/// </summary>
		private void BuildParagraphMarkup(Element element, string linkTarget)
		{
			Style style = null;

			if (element is TextElement)
			{
				BuildTextMarkup((TextElement)element, linkTarget);
			}
			else if (element is StrongElement)
			{
				style = Formatter.Stylesheet["Strong"];
			}
			else if (element is EmphasisElement)
			{
				style = Formatter.Stylesheet["Emphasis"];
			}
			else if (element is LinkElement)
			{
				style = Formatter.Stylesheet["Link"];

				linkTarget = ((LinkElement)element).LinkReference;
			}

			if (style != null)
			{
				Formatter.PushStyle(style);
			}

			foreach (Element child in element.Childs)
			{
				BuildParagraphMarkup(child, linkTarget);
			}

			if (style != null)
			{
				Formatter.PopStyle();
			}
		}

		/// <summary>
		/// Splits text into alternating runs of non-whitespace and whitespace, each becoming one
		/// item. For "ab  c" this gives "ab", a space item, and "c". A space item keeps only the
		/// first whitespace character and always gets the width of a single " ".
		/// </summary>
		private void BuildTextMarkup(TextElement element, string linkTarget)
		{
			StringBuilder builder = new StringBuilder();
			PaintObject paintObject = Formatter.GetCurrentPaintObject();

			// The 100000 layout width keeps measurement from wrapping the string.
			Size spaceSize = Size.Round(Formatter.Graphics.MeasureString(
				" ", paintObject.Font, 100000, Formatter.StringFormat)
				);

			string text = element.Text;
			int index = 0;
			bool isSpace = false;
			string word = null;
			Size wordSize = Size.Empty;
			
			// The loop runs to index == Length so that the last run is flushed. For empty text
			// that single pass still adds one non-space item with empty text.
			while (index <= text.Length)
			{
				char c;
				
				if (index < text.Length)
				{
					c = text[index];

					// An empty builder starts a new run, and the run's kind is fixed by its first
					// character.
					if (builder.Length == 0)
					{
						builder.Append(c);
						isSpace = Char.IsWhiteSpace(c);
						index++;
						continue;
					}

					if (isSpace)
					{
						// Further whitespace inside a space run is consumed without being
						// appended.
						if (Char.IsWhiteSpace(c))
						{
							index++;
							continue;
						}
					}
					else if (!Char.IsWhiteSpace(c))
					{
						builder.Append(c);
						index++;
						continue;
					}
				}
				else
				{
					// At the end of the text, the index is advanced past Length to end the loop
					// after this flush.
					index++;
				}

				// Reached when the current character differs in kind from the run. The character
				// is not consumed, so it starts the next run on the following pass.
				word = builder.ToString();

				builder.Length = 0;

				if (isSpace)
				{
					wordSize = spaceSize;
				}
				else
				{
					wordSize = Size.Round(Formatter.Graphics.MeasureString(
						word, paintObject.Font, 100000, Formatter.StringFormat)
						);
				}
				
				TextLineWord textLineWord = new TextLineWord(
					m_markup.Count, word, isSpace,
					wordSize.Width, wordSize.Height,
					paintObject, linkTarget
					);

				m_markup.Add(textLineWord);
			}
		}

		/// <summary>
		/// Removes a trailing space and then positions items according to the paragraph alignment.
		/// The line box itself always spans the full left-to-width area, not just the text.
		/// </summary>
		private void AlignTextLine(
			TextLine line, int left, int top, int width, bool isFirstLine
			)
		{
			int itemCount = line.Count;

			if (itemCount == 0)
			{
				return;
			}

			TextLineWord spaceWord = line.Items[itemCount - 1] as TextLineWord;

			if (spaceWord != null && spaceWord.IsSpace)
			{
				line.RemoveItem(itemCount - 1);

				// A line holding only a space ends up empty and is left unpositioned, with height
				// 0.
				if (itemCount == 1)
				{
					return;
				}
			}

			int height = 0;
			// The first-line indent is applied only in the left case. Centered and right-aligned
			// lines ignore it.
			int firstLineIndent = 
				isFirstLine ? Formatter.UnitsToPixels(m_paragraphStyle.FirstLineIndent) : 0;
			
			// For an alignment that matches none of these cases, items keep their current
			// positions and the line height stays 0.
			switch (m_paragraphStyle.Alignment)
			{
				case HAlignment.Left:
					height = LeftAlignTextLine(line, left + firstLineIndent, top, width - firstLineIndent, 0);
					break;
				case HAlignment.Center:
					height = CenterAlignTextLine(line, left, top, width);
					break;
				case HAlignment.Right:
					height = RightAlignTextLine(line, left, top, width);
					break;
			}

			line.X = left;
			line.Y = top;
			line.Width = width;
			line.Height = height;
		}

		/// <summary>
		/// spaceWidth is extra width shared among the space items. Every call in this file passes
		/// 0.
		/// </summary>
		private int LeftAlignTextLine(
			TextLine line, int left, int top, int width, int spaceWidth
			)
		{
			int spaceCount = 0;
			int dw = 0;
			int ex = 0;
			int x = left;
			int max = 0;
			int count = line.Count;

			for (int i = 0; i < count; i++)
			{
				TextLineItem item = line.Items[i];

				max = Math.Max(max, item.Height);

				if (item is TextLineWord && ((TextLineWord)item).IsSpace)
				{
					spaceCount++;
				}
			}
	
			// For example, an extra 7 over 3 spaces gives each space 2 more, and the first space
			// gets the remainder of 1, so the additions are 3, 2 and 2.
			if (spaceCount > 0)
			{
				dw = spaceWidth / spaceCount;
				ex = spaceWidth % spaceCount;
			}

			for (int i = 0; i < count; i++)
			{
				TextLineItem item = line.Items[i];
				int height = item.Height;

				item.X = x;
				// Shorter items are centred vertically against the tallest. With a tallest item of
				// 20 and an item of 14, the shorter one sits at top + 3.
				item.Y = (height == max) ? top : top + (max - height) / 2;

				if (item is TextLineWord && ((TextLineWord)item).IsSpace)
				{
					int w = item.Width + dw;

					if (ex > 0)
					{
						w++;
						ex--;
					}
					
					// This overwrites the stored width of the space item itself, and later passes
					// see the widened value.
					item.Width = w;					
				}

				x += item.Width;
			}

			return max;
		}
			
		private int RightAlignTextLine(TextLine line, int left, int top, int width)
		{
			int tw = GetTextLineWidth(line);
			// With width 100 and text width 70, the line starts at left + 30. Centre alignment
			// starts it at left + 15.
			int tl = left + (width - tw);
			
			return LeftAlignTextLine(line, tl, top, width, 0);
		}
		private int CenterAlignTextLine(TextLine line, int left, int top, int width)
		{
			int tw = GetTextLineWidth(line);
			int tl = left + (width - tw) / 2;

			return LeftAlignTextLine(line, tl, top, width, 0);
		}

		private int GetTextLineWidth(TextLine line)
		{
			int tw = 0;
			int count = line.Count;

			for (int i = 0; i < count; i++)
			{
				tw += line.Items[i].Width;
			}

			return tw;
		}

		/// <summary>
		/// Moves the block and every line, and each line moves its own items.
		/// </summary>
		public override void Offset(int dx, int dy)
		{
			base.Offset (dx, dy);

			foreach (TextLine line in m_lines)
			{
				line.Offset(dx, dy);
			}
		}
	}
}
