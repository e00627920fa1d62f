/*
 * Lays out a title page of the COVERLIST type, plus follow-on pages when needed, inside the print
 * document held by a CPrintDataObject. The caller sets GeraeteName, GeraeteModul and AppVersion
 * and then calls FillCoverPages. That method writes the device title, the file's creation and
 * change dates and the version block. When project data exists and customer data is switched on,
 * it also writes project name, location, author and description. Long values go through
 * WriteLongTextBlock, which uses FindPos to cut the text where each part fits and starts a new
 * cover page for the rest, so callers must keep writing on the page it returns.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.TroFileManager;
using IXRIRIO.PrUtils;
using System.IO;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.TrovisView4Logic;

namespace IXRIRIO.TV4DatabasePrinter
{
    public class CPrCoverSheet
    {
        #region Members 
        /// <summary>
        /// X position where every value starts, so values line up in one column right of their
        /// labels; follow-on pages started by WriteLongTextBlock also begin here.
        /// </summary>
        const double INFO_LEFT_MARGIN = 150;
        private CTV4DatabasePrinter m_Parent;
        /// <summary>
        /// Shared print state: supplies the fixed document to draw pages in, translated labels, the
        /// file name and the customer data option.
        /// </summary>
        private CPrintDataObject m_PrintDaten;
        /// <summary>
        /// May be null; the dates then stay blank and the customer data block is left out.
        /// </summary>
        private CTroProjectData m_projectData;
        private string m_strGeraeteName;
        private string m_strGeraeteModul;
        private string m_strVersion;
        #endregion

        #region Interface
        /// <summary>
        /// Only stores the references; the three text fields stay null until their properties are
        /// set.
        /// </summary>
        internal CPrCoverSheet(CTV4DatabasePrinter a_Parent, CPrintDataObject a_PrintDaten, CTroProjectData a_projectData)
        {
            m_Parent = a_Parent;
            m_PrintDaten = a_PrintDaten;
            m_projectData = a_projectData;
        }
        public string GeraeteName
        {
            get
            { return m_strGeraeteName; }
            set
            { m_strGeraeteName = value; }
        }
        public string GeraeteModul
        {
            get
            { return m_strGeraeteModul; }
            set
            { m_strGeraeteModul = value; }
        }
        public string AppVersion
        {
            get
            { return m_strVersion; }
            set
            { 
                m_strVersion = value;
            }
        }
        /// <summary>
        /// Fills the cover list. m_strGeraeteName must not be null, because its Length is read
        /// before any check. The dates are written only when m_projectData is set.
        /// </summary>
        public void FillCoverPages()
        {
            //  Nur 1 Exemplar des Titelblatts           
            CPrFixedPage l_currPage = m_PrintDaten.PrFixedDocument.GetNewPage(CPrFixedDocument.ListTyp.COVERLIST, true);

            l_currPage.newLine(100);
            // Names longer than 50 characters get the Title3 style, shorter ones Title2; e.g. a
            // 60-character name uses Title3.
            if (m_strGeraeteName.Length > 50)
            {
                l_currPage.Title3(m_strGeraeteName);
            }
            else
            {
                l_currPage.Title2(m_strGeraeteName);
            }

            l_currPage.newLine(30);
            l_currPage.Trennzeile();

            String l_Dateiname = Path.GetFileName(m_PrintDaten.fullFileName);
            // DateTime.MinValue only fills the local; it is never printed, because the writes
            // below test m_projectData again.
            DateTime l_ErstellungsDatum = (m_projectData != null) ? m_projectData.creationTime : DateTime.MinValue;
            DateTime l_AenderungsDatum = (m_projectData != null) ? m_projectData.lastModifiedTime : DateTime.MinValue;

            l_currPage.newLine(24);
            String l_strText = m_PrintDaten.Translate("TV4Print.Cover_Datei");
            l_currPage.WriteTextWithAttr(l_strText, FontWeights.Bold);

            l_currPage.newLine(24);
            l_strText = m_PrintDaten.Translate("TV4Print.Cover_Erstellung");
            l_currPage.WriteText(l_strText);
            // Each row writes its label at the current X, then jumps to INFO_LEFT_MARGIN for the
            // value.
            l_currPage.currPosX = INFO_LEFT_MARGIN;
            if (m_projectData != null)
                l_currPage.WriteText(l_ErstellungsDatum.ToString("g", System.Globalization.CultureInfo.CurrentCulture));

            l_currPage.newLine();
            l_strText = m_PrintDaten.Translate("TV4Print.Cover_Aenderung");
            l_currPage.WriteText(l_strText);
            l_currPage.currPosX = INFO_LEFT_MARGIN;
            if (m_projectData != null)
                l_currPage.WriteText(l_AenderungsDatum.ToString("g", System.Globalization.CultureInfo.CurrentCulture));

            l_currPage.newLine(24);
            l_currPage.Trennzeile();

            l_currPage.newLine(24);
            l_strText = m_PrintDaten.Translate("TV4Print.Cover_Version");
            l_currPage.WriteTextWithAttr(l_strText, FontWeights.Bold);

            l_currPage.newLine(24);
            // The product label is a fixed string, not a translated resource like the other
            // labels.
            l_strText = "TROVIS-VIEW";
            l_currPage.WriteText(l_strText);
            l_currPage.currPosX = INFO_LEFT_MARGIN;
            l_currPage.WriteText(AppVersion);
            
            l_currPage.newLine();
            l_strText = m_PrintDaten.Translate("TV4Print.Cover_Geraetemodul");
            l_currPage.WriteText(l_strText);
            l_currPage.currPosX = INFO_LEFT_MARGIN;
            l_currPage.WriteText(GeraeteModul);

            l_currPage.newLine(24);
            l_currPage.Trennzeile();

            // Customer data needs both project data and the ChkKundendaten option; otherwise the
            // page ends after the third separator.
            if (m_projectData == null)
            {
                return;
            }
            if (!m_PrintDaten.ChkKundendaten)
            {
                return;
            }
            
            
            l_currPage.newLine(24);
            l_strText = m_PrintDaten.Translate("TV4Print.Cover_Kundendaten");
            l_currPage.WriteTextWithAttr(l_strText, FontWeights.Bold);
            
            l_currPage.newLine(24);
            l_strText = m_PrintDaten.Translate("TV4Print.Cover_Projekt");
            l_currPage.WriteText(l_strText);
            l_currPage.currPosX = INFO_LEFT_MARGIN;
            // WriteLongTextBlock may start new pages, so its return value must replace l_currPage
            // before the next row; true means a fresh page is also started after a value that had
            // to be split, even if nothing of it is left, so the next label lands on that new
            // page.
            l_currPage = WriteLongTextBlock(l_currPage, m_projectData.projectName, true);

            l_currPage.newLine();
            l_strText = m_PrintDaten.Translate("TV4Print.Cover_Ort");
            l_currPage.WriteText(l_strText);
            l_currPage.currPosX = INFO_LEFT_MARGIN;
            l_currPage = WriteLongTextBlock(l_currPage, m_projectData.location, true);

            l_currPage.newLine();
            l_strText = m_PrintDaten.Translate("TV4Print.Cover_Bearbeiter");
            l_currPage.WriteText(l_strText);
            l_currPage.currPosX = INFO_LEFT_MARGIN;
            l_currPage = WriteLongTextBlock(l_currPage, m_projectData.author, true);

            l_currPage.newLine();
            l_strText = m_PrintDaten.Translate("TV4Print.Cover_Beschreibung");
            l_currPage.WriteText(l_strText);
            l_currPage.currPosX = INFO_LEFT_MARGIN;
            // The description is the last item, so false is passed and no empty page follows its
            // final part.
            l_currPage = WriteLongTextBlock(l_currPage, m_projectData.description, false);

            // The closing separator is drawn only when more than 36 units remain below the current
            // line.
            if (l_currPage.RestY > 36)
            {
                l_currPage.newLine();
                l_currPage.newLine(24);
                l_currPage.Trennzeile();
            }
        }

        /// <summary>
        /// Writes a_Text from the current position, splitting it over as many new COVERLIST pages
        /// as needed, and returns the page the caller must continue on. Null or empty text writes
        /// nothing and returns the same page.
        /// </summary>
        private CPrFixedPage WriteLongTextBlock(CPrFixedPage a_currPage, String a_Text, Boolean a_MoreItems)
        {
            CPrFixedPage l_currPage = a_currPage;

            if ((a_Text == null) || (a_Text == ""))
                return l_currPage;

            Boolean l_Ok;
            String l_strHelp = a_Text;
            String l_strTest = "";
            while (l_strHelp.Length > 0)
            {
                l_strHelp = l_strHelp.Trim();
                if (l_strHelp.Length == 0)
                    return l_currPage;

                // A false result makes the method write the whole remainder at once and return; a
                // true result starts the search for a cut point below.
                l_Ok = l_currPage.CheckTextBlock(l_strHelp);
                if (!l_Ok)
                {
                    l_currPage.WriteTextML(l_strHelp);
                    return l_currPage;
                }

                // Halving search for the longest prefix that still checks false. Example with 200
                // characters: probe 100 (true, go back), 50 (false, go forward), 75 (true), 63
                // (false); the step is then 6, which ends the loop with the index at 63.
                int l_StartPos = l_strHelp.Length/2;
                int l_Index = 0;
                int l_LastPlus = 1;
                while (l_StartPos > 10)
                {
                    l_Index = l_Index + (l_LastPlus * l_StartPos);
                    l_strTest = l_strHelp.Substring(0, l_Index);
                    l_Ok = l_currPage.CheckTextBlock(l_strTest);

                    if (l_Ok)
                        l_LastPlus = -1;
                    else
                        l_LastPlus = +1;
                    l_StartPos = l_StartPos / 2;
                }

                // If the last probe was true, the index steps back by twice the last step, e.g. 63
                // becomes 51. Text shorter than 22 characters skips the loop, so the index grows
                // from 0 to about the full length, e.g. 21 characters gives 20.
                if (l_Ok)
                    l_Index = l_Index + (l_LastPlus * 2 * l_StartPos);
                // Pulls the cut back to a punctuation mark or space so words are not split.
                l_Index = FindPos(l_strHelp, l_Index);

                l_strTest = l_strHelp.Substring(0, l_Index);

                l_currPage.WriteTextML(l_strTest);

                // If at most one character would be left after the cut, the remainder is set empty
                // and the loop ends.
                if (l_strHelp.Length > (l_Index + 1))
                    l_strHelp = l_strHelp.Substring(l_Index);
                else
                    l_strHelp = "";

                // Each written part that leaves text over, or any split of a value that is not the
                // last item, opens a new cover page indented to INFO_LEFT_MARGIN.
                if (((l_strHelp.Length > 0) || a_MoreItems))
                {
                    l_currPage = m_PrintDaten.PrFixedDocument.GetNewPage(CPrFixedDocument.ListTyp.COVERLIST, true);
                    l_currPage.currPosX = INFO_LEFT_MARGIN;
                }
            }
            return l_currPage;
        }

        /// <summary>
        /// Looks back from a_nPos for a break point and returns the length of the part to keep.
        /// Example: "Hello world, foo bar" with a_nPos 18 first notes the space before "bar", then
        /// finds the comma and returns 12, keeping "Hello world,".
        /// </summary>
        private int FindPos(String a_strRest, int a_nPos)
        {
            int i = a_nPos;
            int l_WhiteSpace = 0;

            for (int j = 0; j <= 100; j++)
            {
                // Checks at most 101 characters, from a_nPos - 1 down to index 0.
                if (i-- < 1)
                    break;
                switch (a_strRest[i])
                {                    
                    case ' ':
                    case '\t':
                        if (l_WhiteSpace == 0)
                            l_WhiteSpace = i + 1;
                        break;

                    case '\n':
                    case '.':
                    case ',':
                    case ';':
                        // A line break or one of . , ; wins at once, even when a space lies closer
                        // to a_nPos; the mark stays in the first part.
                        return i + 1;
                                          
                    default:
                        continue;
                }

            }
            // With no such mark, the cut falls after the space nearest to a_nPos; with neither,
            // a_nPos is kept unchanged.
            if (l_WhiteSpace > 0)
                return l_WhiteSpace;
            return a_nPos;
        }
        #endregion
    }
}
