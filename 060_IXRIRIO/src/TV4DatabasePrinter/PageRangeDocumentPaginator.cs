using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace IXRIRIO.TV4DatabasePrinter
{
    /// <summary>
    /// Hands a printer only the pages of a page range (1-based, both ends included) of another
    /// paginator, and reports the share of the range sent as the print data's progress.
    /// </summary>
    public class PageRangeDocumentPaginator : DocumentPaginator
    {
        private readonly DocumentPaginator m_paginator;
        private readonly int m_nStartIndex;
        private readonly int m_nPageCount;
        private readonly CPrintDataObject m_printData;

        public PageRangeDocumentPaginator(DocumentPaginator a_paginator, PageRange a_pageRange, CPrintDataObject a_printData)
        {
            m_paginator = a_paginator;
            m_printData = a_printData;
            if (!m_paginator.IsPageCountValid)
            {
                m_paginator.ComputePageCount();
            }
            int nTotal = m_paginator.PageCount;
            // An empty range (0..0) stands for all pages.
            int nFrom = a_pageRange.PageFrom > 0 ? a_pageRange.PageFrom : 1;
            int nTo = a_pageRange.PageTo > 0 ? Math.Min(a_pageRange.PageTo, nTotal) : nTotal;
            m_nStartIndex = nFrom - 1;
            m_nPageCount = Math.Max(0, nTo - m_nStartIndex);
        }

        public override DocumentPage GetPage(int a_nPageNumber)
        {
            if (m_printData != null && m_nPageCount > 0)
            {
                m_printData.ProgressValue = (100.0 * (a_nPageNumber + 1)) / m_nPageCount;
            }
            return m_paginator.GetPage(m_nStartIndex + a_nPageNumber);
        }

        public override bool IsPageCountValid
        {
            get { return true; }
        }

        public override int PageCount
        {
            get { return m_nPageCount; }
        }

        public override Size PageSize
        {
            get { return m_paginator.PageSize; }
            set { m_paginator.PageSize = value; }
        }

        public override IDocumentPaginatorSource Source
        {
            get { return m_paginator.Source; }
        }
    }
}
