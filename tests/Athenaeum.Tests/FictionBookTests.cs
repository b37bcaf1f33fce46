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
			Assert.Equal(new object[] { "Anna B. Writer", "Scribe" }, titleInfo.Authors.ToArray());
		}
	}
}
