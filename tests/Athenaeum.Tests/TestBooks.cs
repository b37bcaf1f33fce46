/*
 * Shared helpers for the tests. They read books with DocumentReader, format a body with the
 * default Text stylesheet, and build the long book in a new folder that also becomes the program's
 * application-data folder. They also read and write private fields and call private methods by
 * reflection. Because LongBook changes an environment variable for the whole process, the assembly
 * attribute runs the tests one at a time.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;

using Athenaeum.Formatting;
using Athenaeum.Styles;
using FictionBook;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Athenaeum.Tests
{
	/// <summary>
	/// The test books, the default styles, and reflection on the forms' private members.
	/// </summary>
	class TestBooks : IStylesheetHolder
	{
		/// <summary>
		/// The test book is expected in a Data folder under the test output directory.
		/// </summary>
		public static readonly string BookPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.Combine("Data", "book.fb2"));

		private StylesheetCollection m_stylesheets = new StylesheetCollection();

		public TestBooks()
		{
			// The defaults come from an embedded resource in MainForm's assembly, the same styles
			// the program starts from.
			using (Stream stream = typeof(MainForm).Assembly.GetManifestResourceStream("Athenaeum.Styles.DefaultStyles.xml"))
			{
				XmlDocument xml = new XmlDocument();
				xml.Load(stream);
				m_stylesheets.RestoreFromXml(xml.DocumentElement);
			}
		}

		public StylesheetCollection Stylesheets
		{
			get { return m_stylesheets; }
		}

		public static Document Read(string path)
		{
			using (Stream stream = File.OpenRead(path))
				return new DocumentReader(stream).Read();
		}

		/// <summary>
		/// The test book with sixty long paragraphs and thirty-eight notes more, in a new folder that is also the
		/// application-data folder, so that the program's Settings.xml and Styles.xml go there.
		/// </summary>
		public static string LongBook()
		{
			// A GUID name gives every call a folder of its own, so settings and styles from one
			// test never reach another.
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(folder);
			// XDG_CONFIG_HOME is set for the whole process, so the program writes Settings.xml and
			// Styles.xml under this folder.
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);

			StringBuilder paragraphs = new StringBuilder();
			for (int i = 0; i < 60; i++)
				paragraphs.AppendFormat("<p>Paragraph {0} is long enough to wrap over a few lines: the quick brown fox jumps over the lazy dog, again and again, until the line is full.</p>", i);

			// The builder starts with the text it replaces, so the first note keeps its ending; i
			// from 2 to 39 then adds sections n2 through n39.
			StringBuilder notes = new StringBuilder("note.</p></section>");
			for (int i = 2; i < 40; i++)
				notes.AppendFormat("<section id=\"n{0}\"><p>Note {0}.</p></section>", i);

			string path = Path.Combine(folder, "long.fb2");
			// Replace changes every match and returns the text unchanged if a marker is absent, so
			// the book's markup must contain both markers.
			File.WriteAllText(path, File.ReadAllText(BookPath).Replace("<p>The last paragraph.</p>", paragraphs.ToString()).Replace("note.</p></section>", notes.ToString()));
			return path;
		}

		public static Formatter Format(Document document, Element root, int width, int pageHeight)
		{
			// A new TestBooks re-reads the default styles on each call, so style changes made by
			// one test do not carry into another.
			Formatter formatter = new Formatter(document, root, new TestBooks().Stylesheets["Text"]);
			formatter.Format(new System.Drawing.Size(width, pageHeight));
			return formatter;
		}

		public static T Field<T>(object target, string name)
		{
			// Finds an instance field that is not public on the object's runtime type; a private
			// field declared only in a base class is not found this way.
			return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
		}

		public static void SetField(object target, string name, object value)
		{
			target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
		}

		public static object Call(object target, string name, params object[] args)
		{
			// The runtime types of the arguments pick the overload, for example Keys for
			// ProcessDialogKey.
			Type[] types = Type.GetTypeArray(args);
			// Walks from the runtime type up through its base types, so a method declared on
			// Control or Form is found as well as the form's own.
			for (Type type = target.GetType(); ; type = type.BaseType)
			{
				MethodInfo method = type.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly, null, types, null);
				if (method != null)
					return method.Invoke(target, args);
			}
		}
	}
}
