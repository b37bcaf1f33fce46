/*
 * A typed list of lines whose Add returns the new line's position.
 */
using System.Collections;

namespace Athenaeum.Formatting
{
	public class TextLineCollection : CollectionBase
	{
		public TextLine this[int index]
		{
			get
			{
				return (TextLine)base.InnerList[index];
			}
		}

		public int Add(TextLine line)
		{
			return base.List.Add(line);
		}

		public void Insert(int index, TextLine line)
		{
			base.List.Insert(index, line);
		}
	}
}
