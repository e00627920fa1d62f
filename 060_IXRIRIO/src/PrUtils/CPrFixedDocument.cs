using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using IXRIRIO.TV4DatabasePrinter;

namespace IXRIRIO.PrUtils
{
    /// <summary>
    /// The printout under construction: the pages of the cover sheet, of the table of contents and
    /// of the parameter list, which CombinePages numbers (footer) and hands over in that order to
    /// the print data's full page list. Cover pages count only when customer data is to be
    /// printed, the table of contents only when it is chosen.
    /// </summary>
    public class CPrFixedDocument
    {
        public enum ListTyp
        {
            COVERLIST,
            CONTENTLIST,
            PAGELIST,
            SINGLELIST
        }

        /// <summary>
        /// A heading of the table of contents: its number and text, its level and the page of the
        /// parameter list it is on (counted from 1).
        /// </summary>
        private class CContentEntry
        {
            public string text;
            public int level;
            public int page;
        }

        private const double CONTENT_PAGE_NUMBER_WIDTH = 40;

        private readonly CPrintDataObject m_printData;
        private FixedDocument m_fixedDocument = new FixedDocument();
        private readonly List<CPrFixedPage> m_coverList = new List<CPrFixedPage>();
        private readonly List<CPrFixedPage> m_pageList = new List<CPrFixedPage>();
        private readonly List<CPrFixedPage> m_contentList = new List<CPrFixedPage>();
        private readonly List<CContentEntry> m_contentEntries = new List<CContentEntry>();
        private readonly List<int> m_directoryNumbers = new List<int>();
        private bool m_bContentListValid;
        private CPrFixedPage m_currentPage;

        public CPrFixedDocument(CPrintDataObject a_printData)
        {
            m_printData = a_printData;
            UserLevel = "";
        }

        /// <summary>
        /// The page written last.
        /// </summary>
        public CPrFixedPage CurrentPage
        {
            get { return m_currentPage; }
        }

        public List<CPrFixedPage> PageList
        {
            get { return m_pageList; }
        }

        public List<CPrFixedPage> CoverList
        {
            get { return m_printData.ChkKundendaten ? m_coverList : new List<CPrFixedPage>(); }
        }

        /// <summary>
        /// The pages of the table of contents, laid out from the headings added so far.
        /// </summary>
        public List<CPrFixedPage> ContentList
        {
            get
            {
                if (!m_printData.ChkInhaltsverzeichnis)
                {
                    return new List<CPrFixedPage>();
                }
                if (!m_bContentListValid)
                {
                    buildContentList();
                }
                return m_contentList;
            }
        }

        public FixedDocument fixedDocument
        {
            get { return m_fixedDocument; }
        }

        public PageContentCollection Pages
        {
            get { return m_fixedDocument.Pages; }
        }

        public DocumentPaginator DocumentPaginator
        {
            get { return m_fixedDocument.DocumentPaginator; }
        }

        /// <summary>
        /// The user level shown at the right of each footer.
        /// </summary>
        public string UserLevel { get; set; }

        /// <summary>
        /// Starts a page of the given list with the default text format and the header lines;
        /// a_bInit puts the cursor at the top of the text area. The page becomes CurrentPage.
        /// </summary>
        public CPrFixedPage GetNewPage(ListTyp a_listTyp, bool a_bInit)
        {
            CPrFixedPage page = new CPrFixedPage(m_printData);
            page.TextDefault();
            page.ShowHeader();
            if (a_bInit)
            {
                page.Init();
            }
            switch (a_listTyp)
            {
                case ListTyp.COVERLIST:
                    m_coverList.Add(page);
                    break;
                case ListTyp.CONTENTLIST:
                    m_contentList.Add(page);
                    break;
                case ListTyp.PAGELIST:
                    m_pageList.Add(page);
                    break;
            }
            m_currentPage = page;
            return page;
        }

        /// <summary>
        /// Numbers a heading by its level ("1", "1.1", "1.2", "2", ...) and notes it with its page
        /// for the table of contents. Returns the numbered heading text.
        /// </summary>
        public string AddDirectory(string a_strText, int a_nLevel, int a_nPage)
        {
            int nLevel = Math.Max(1, a_nLevel);
            while (m_directoryNumbers.Count < nLevel)
            {
                m_directoryNumbers.Add(0);
            }
            m_directoryNumbers.RemoveRange(nLevel, m_directoryNumbers.Count - nLevel);
            m_directoryNumbers[nLevel - 1]++;
            for (int i = 0; i < nLevel - 1; i++)
            {
                // A heading below a level that had none yet counts that level as 1.
                if (m_directoryNumbers[i] == 0)
                {
                    m_directoryNumbers[i] = 1;
                }
            }
            string strNumbered = string.Join(".", m_directoryNumbers) + " " + a_strText;
            m_contentEntries.Add(new CContentEntry() { text = strNumbered, level = nLevel, page = a_nPage });
            m_bContentListValid = false;
            return strNumbered;
        }

        /// <summary>
        /// A separator with text is a shaded box holding the text; the end of a separator is a
        /// line across the page.
        /// </summary>
        public void WriteSeparator(CPrItem a_item)
        {
            if (a_item.Type == PrItemTypes.SEPARATOR_TEXT)
            {
                m_currentPage.WriteTextWithBorder(a_item.Text, a_item.Height);
            }
            else
            {
                m_currentPage.CR();
                m_currentPage.WriteLineH(m_currentPage.currPosX, m_currentPage.currPosY + a_item.Height / 2, m_currentPage.usableWidth, 1);
            }
        }

        /// <summary>
        /// Discards all pages.
        /// </summary>
        public void RemovePages()
        {
            foreach (List<CPrFixedPage> list in new List<CPrFixedPage>[] { m_coverList, m_contentList, m_pageList })
            {
                foreach (CPrFixedPage page in list)
                {
                    page.RemoveItems();
                }
                list.Clear();
            }
            m_contentEntries.Clear();
            m_directoryNumbers.Clear();
            m_bContentListValid = false;
            m_fixedDocument = new FixedDocument();
            m_currentPage = null;
        }

        /// <summary>
        /// Puts cover, table of contents and parameter pages in this order into the print data's
        /// full page list, each with the footer "date, page n/total" and the user level. Returns
        /// the number of pages.
        /// </summary>
        public int CombinePages()
        {
            List<CPrFixedPage> pages = new List<CPrFixedPage>();
            pages.AddRange(CoverList);
            pages.AddRange(ContentList);
            pages.AddRange(m_pageList);

            string strDate = CTextUtils.GetDateTimeString(DateTime.Now, m_printData.Language);
            string strFootLine = m_printData.Translate("TV4Print.DatumUhrzeit") + ": " + strDate + "       " + m_printData.Translate("TV4Print.Seite") + " ";
            for (int i = 0; i < pages.Count; i++)
            {
                pages[i].FootPagination(strFootLine, i + 1, pages.Count, UserLevel ?? "");
            }
            m_printData.fullPageList.AddRange(pages);
            return pages.Count;
        }

        /// <summary>
        /// Lays the headings out on as many pages as they need, indented by level, then writes
        /// each heading's page number at the right; the number counts cover and contents pages
        /// too.
        /// </summary>
        private void buildContentList()
        {
            foreach (CPrFixedPage page in m_contentList)
            {
                page.RemoveItems();
            }
            m_contentList.Clear();

            List<KeyValuePair<CPrFixedPage, double>> places = new List<KeyValuePair<CPrFixedPage, double>>();
            CPrFixedPage current = null;
            foreach (CContentEntry entry in m_contentEntries)
            {
                if (current == null || current.RestY < current.TextSize(entry.text).Height + 2)
                {
                    current = createContentPage();
                }
                places.Add(new KeyValuePair<CPrFixedPage, double>(current, current.currPosY));
                current.Tab_Goto(entry.level - 1);
                current.WriteTextRawTrim(entry.text, 0, 0, current.RestX - CONTENT_PAGE_NUMBER_WIDTH);
                current.maxLineHeight = current.TextSize(entry.text).Height;
                current.newLine();
            }

            int nFirstPage = CoverList.Count + m_contentList.Count;
            for (int i = 0; i < places.Count; i++)
            {
                CPrFixedPage page = places[i].Key;
                page.currPosY = places[i].Value;
                page.currPosX = 0;
                page.WriteValueRaw((nFirstPage + m_contentEntries[i].page).ToString(), page.usableWidth);
            }
            m_bContentListValid = true;
        }

        private CPrFixedPage createContentPage()
        {
            CPrFixedPage page = new CPrFixedPage(m_printData);
            page.TextDefault();
            page.ShowHeader();
            page.Init();
            page.SetContentTabs();
            m_contentList.Add(page);
            return page;
        }
    }
}
