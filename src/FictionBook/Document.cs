/*
 * The root of a parsed book: its metadata description and its bodies in document order.
 * BodyCollection finds bodies by position or by name.
 */
using System.Collections;

namespace FictionBook
{
	public class Document
	{
		private Description m_description = new Description();
		private BodyCollection m_bodies = new BodyCollection();

		public Description Description
		{
			get { return m_description; }
		}

		public BodyCollection Bodies
		{
			get { return m_bodies; }
		}
	}

	public class BodyCollection : CollectionBase
	{
		public Body this[int index]
		{
			get { return (Body)base.InnerList[index]; }
		}

		public Body this[string name]
		{
			get
			{
				// The first body with an equal, case-sensitive name wins; null when none matches.
				foreach (Body body in base.InnerList)
					if (body.Name == name)
						return body;
				return null;
			}
		}

		public int Add(Body body)
		{
			return base.List.Add(body);
		}
	}
}
