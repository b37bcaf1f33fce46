using System;
using System.IO;
using System.Reflection;

using FictionBook;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Athenaeum.Tests
{
	static class TestBooks
	{
		public static readonly string BookPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.Combine("Data", "book.fb2"));

		public static Document Read(string path)
		{
			using (Stream stream = File.OpenRead(path))
				return new DocumentReader(stream).Read();
		}
	}
}
