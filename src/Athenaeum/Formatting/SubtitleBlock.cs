/*
 * Title containers and subtitle paragraphs push the "Title" and "Subtitle" styles respectively
 * around the base style update, then pop them.
 */
using FictionBook;

namespace Athenaeum.Formatting
{
	public class TitleBlock : ContainerBlock
	{
		public TitleBlock(Formatter formatter, Element element, int id)
			: base(formatter, element, id)
		{
		}

		public override void UpdateStyles()
		{
			Formatter.PushStyle("Title");
			base.UpdateStyles ();
			Formatter.PopStyle();
		}
	}

	public class SubtitleBlock : ParagraphBlock
	{
		public SubtitleBlock(Formatter formatter, Element element, int id)
			: base(formatter, element, id)
		{
		}

		public override void UpdateStyles()
		{
			Formatter.PushStyle("Subtitle");
			base.UpdateStyles ();
			Formatter.PopStyle();
		}
	}
}
