/*
 * A typed list of line items whose Add returns the new item's position.
 */
using System.Collections;

namespace Athenaeum.Formatting
{
	public class TextLineItemCollection : CollectionBase
	{
		public TextLineItem this[int index]
		{
			get
			{
				return (TextLineItem)base.InnerList[index];
			}
		}

		public int Add(TextLineItem item)
		{
			return base.List.Add(item);
		}

		public void Insert(int index, TextLineItem item)
		{
			base.List.Insert(index, item);
		}
	}
}
