using System;
using System.Drawing;

namespace Athenaeum
{
	public partial class ReadingPane
	{
		/// <summary>
		/// Lays out the page frames and bounds from the client size; in continuous
		/// mode the page has no height, so the text has no page breaks.
		/// </summary>
		private void UpdatePageSize()
		{
			int width = ClientSize.Width - m_scrollBar.Width;

			if (m_isTwoColumn || m_isPageable)
			{
				m_pagesCount = m_isTwoColumn ? 2 : 1;

				int frameWidth = Math.Max(1, (width - LeftMargin - RightMargin - InnerMargin * (m_pagesCount - 1)) / m_pagesCount);
				int frameHeight = Math.Max(1, ClientSize.Height - TopMargin - BottomMargin);

				for (int i = 0; i < m_pagesCount; i++)
				{
					m_pageFrames[i] = new Rectangle(LeftMargin + i * (frameWidth + InnerMargin), TopMargin, frameWidth, frameHeight);
					m_pageBounds[i] = new Rectangle(m_pageFrames[i].Left + PageLeftMargin, m_pageFrames[i].Top + PageTopMargin,
						Math.Max(1, frameWidth - PageLeftMargin - PageRightMargin), Math.Max(1, frameHeight - PageTopMargin - PageBottomMargin));
				}

				m_pageSize = m_pageBounds[0].Size;
			}
			else
			{
				m_pagesCount = 1;
				m_pageSize = new Size(Math.Max(1, width - LeftMargin - RightMargin), 0);
			}
		}
	}
}
