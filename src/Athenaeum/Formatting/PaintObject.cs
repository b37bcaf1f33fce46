/*
 * Holds the font, foreground brush and background brush used to draw one resolved style. The
 * Formatter creates and caches these and shares each one between blocks. Dispose frees all three
 * GDI objects, so it should be called only by the owner of that cache.
 */
using System;
using System.Drawing;

namespace Athenaeum.Formatting
{
	public class PaintObject : IDisposable
	{
		private Font m_font;
		private Brush m_foreBrush;
		private Brush m_backBrush;

		public PaintObject(Font font, Brush foreBrush, Brush backBrush)
		{
			m_font = font;
			m_foreBrush = foreBrush;
			m_backBrush = backBrush;
		}

		public Font Font
		{
			get { return m_font; }
		}

		public Brush ForeBrush
		{
			get { return m_foreBrush; }
		}

		public Brush BackBrush
		{
			get { return m_backBrush; }
		}

		public void Dispose()
		{
			m_font.Dispose();
			m_foreBrush.Dispose();
			m_backBrush.Dispose();
		}
	}
}
