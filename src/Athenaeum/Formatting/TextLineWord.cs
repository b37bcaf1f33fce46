/*
 * A measured run of text or whitespace, with the paint object it was measured in and an optional
 * link target. Whether it is a space is stored as a flag bit in the inherited flags integer.
 */
namespace Athenaeum.Formatting
{
	public class TextLineWord : TextLineItem
	{
		/// <summary>
		/// This bit lies above the 16 index bits, so setting it leaves Index unchanged.
		/// </summary>
		private const int FlagIsSpace = 0x01000000;

		private string m_text;
		private PaintObject m_paintObject;
		private string m_linkTarget;
		
		public TextLineWord(
			int index, string text, bool isSpace, 
			int width, int height, PaintObject paintObject, 
			string linkTarget
			) 
			: base(index)
		{
			m_text = text;
			m_paintObject = paintObject;
			m_linkTarget = linkTarget;
			
			Width = width;
			Height = height;
			
			if (isSpace)
			{
				m_flags |= FlagIsSpace;
			}
		}

		public string Text
		{
			get
			{
				return m_text;
			}
		}

		public bool IsSpace
		{
			get
			{
				return (m_flags & FlagIsSpace) != 0;
			}
		}

		public PaintObject PaintObject
		{
			get
			{
				return m_paintObject;
			}
		}

		public string LinkTarget
		{
			get
			{
				return m_linkTarget;
			}
		}
	}
}
