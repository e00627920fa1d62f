/*
 * Holds the state shared by one print run: the page settings and the margins and paper size
 * derived from them, the page range and the content options. It also holds translation, the link
 * to the setup dialog for progress and cancel, and the CPrFixedDocument with its list of finished
 * pages. One of three InitParentData overloads picks the print type and keeps its inputs.
 * BuildPages then calls print, which hands those inputs to the matching print_n of the parent
 * CTV4DatabasePrinter; for multi-page output it lays out the items and combines pages, then moves
 * the finished pages into the fixed document and resets the page range. PrintPages afterwards
 * sends that document to the chosen printer queue, and Rebuild discards all pages before a new
 * run.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TroFileManager;
using IXRIRIO.TV4Interfaces;
using System.IO;
using System.Windows.Controls;
using System.Drawing.Printing;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.TrovisView4Logic;
using System.Diagnostics;
using System.Windows.Forms;
using IXRIRIO.PrUtils;

namespace IXRIRIO.TV4DatabasePrinter
{
    public class CPrintDataObject
    {
        #region Members 
        /// <summary>
        /// Set by the InitParentData overload used; print switches on it, and Undefined makes print
        /// do nothing.
        /// </summary>
        public enum PrintTypes
        {
            Undefined,
            SinglePage,
            MultiplePages,
            SIF
        };

        PrintTypes m_Type = PrintTypes.Undefined;
        private CTV4DatabasePrinter m_myParent;

        private IBaseTreeNode m_treeNode;
        private CTroProjectData m_projectData;
        private ITV4ParameterImageProvider m_parameterImageProvider;

        private FrameworkElement m_frameworkElement;

        private IBaseDatabase m_database;
        private CTV4Directory m_directoryWithSIF;
        private CPrintSetup m_SetupDialog = null;
        private TPrintOptions m_printOptions;

        /// <summary>
        /// Used as the print job name through Path.GetFileName in PrintPages, so only the last path
        /// part appears.
        /// </summary>
        private String m_strAppFilename = "UnnamedTV4Document";
        private CWPFLanguageResourceManager m_resMgr;
        /// <summary>
        /// False until CheckLanguage runs; while false, Translate returns placeholders and never
        /// touches m_resMgr.
        /// </summary>
        Boolean m_TranslateEnabled;

        private PrintDocument m_PrintDocument;
        private PageSettings m_PageSettings;
		private CPrFixedDocument m_MyFixedDocument;

		private CPrItemList m_PrItemListe;
		private CPrParameterList m_PrParamListe;

        /// <summary>
        /// Total page count; BuildPages treats 0 as nothing to print, and the PrintToPage setter
        /// uses it as the upper bound.
        /// </summary>
        private int m_maxSeiten;
        private int m_iFromPage;
        private int m_iToPage;
        /// <summary>
        /// Only a default; the PageSettings setter replaces it with the printer's own landscape
        /// angle.
        /// </summary>
        private int m_LandscapeAngle = 270;

        private Boolean m_Landscape;

        private Double m_PaperWidth;
        private Double m_PaperHeight;

        private Double m_MarginTop;
        private Double m_MarginLeft;
        private Double m_MarginBottom;
        private Double m_MarginRight;

        /// <summary>
        /// Finished pages that BuildPages moves into the fixed document; PrintPages refuses to
        /// print while it is empty.
        /// </summary>
        System.Collections.Generic.List<CPrFixedPage> m_fullPageList;

        /// <summary>
        /// All four content options start switched on.
        /// </summary>
        private Boolean m_bCheckKundendaten = true;
        private Boolean m_bCheckInhaltsverzeichnis = true;
        private Boolean m_bCheckKommentare = true;
        private Boolean m_bCheckGrafiken = true;
        #endregion

        #region Interface

        /// <summary>
        /// InitPrinter runs first, so page settings, margins and paper size are already filled when
        /// the document is created with this instance.
        /// </summary>
        public CPrintDataObject()
        {
            //  Anlegen einer Instanz des Vermittlers
            InitPrinter();

            //  Erzeugung des Ausdrucks
            m_MyFixedDocument = new CPrFixedDocument(this);

            m_fullPageList = new System.Collections.Generic.List<CPrFixedPage>();
        }

        public void InitParentData(CTV4DatabasePrinter a_myParent, IBaseTreeNode a_treeNode, CTroProjectData a_projectData, ITV4ParameterImageProvider a_parameterImageProvider, TPrintOptions a_printOptions)
        {
            // MultiplePages keeps the tree node, project data and image provider; the other two
            // overloads keep a single element or an SIF directory together with the database.
            m_Type = PrintTypes.MultiplePages;
            m_myParent = a_myParent;
            m_treeNode = a_treeNode;
            m_projectData = a_projectData;
            m_parameterImageProvider = a_parameterImageProvider;
            m_printOptions = a_printOptions;
        }

        public void InitParentData(CTV4DatabasePrinter a_myParent, FrameworkElement a_frameworkElement, IBaseDatabase a_database, TPrintOptions a_printOptions)
        {
            m_Type = PrintTypes.SinglePage;
            m_myParent = a_myParent;
            m_frameworkElement = a_frameworkElement;
            m_database = a_database;
            m_printOptions = a_printOptions;
        }

        public void InitParentData(CTV4DatabasePrinter a_myParent, CTV4Directory a_directoryWithSIF, IBaseDatabase a_database, TPrintOptions a_printOptions)
        {
            m_Type = PrintTypes.SIF;
            m_myParent = a_myParent;
            m_directoryWithSIF = a_directoryWithSIF;
            m_database = a_database;
            m_printOptions = a_printOptions;
        }

        /// <summary>
        /// Each part is created only once, so later calls, such as the one in BuildPages, keep
        /// settings chosen in between.
        /// </summary>
        public void InitPrinter()
        {
            if (m_PrintDocument == null)
            {
                m_PrintDocument = new PrintDocument();
            }
            if (PageSettings == null)
            {
                PageSettings = m_PrintDocument.DefaultPageSettings;
                // Margins, in hundredths of an inch, are scaled: left and right to three quarters,
                // top to half, bottom unchanged; e.g. 100 on each side becomes 75, 75, 50 and 100
                // (integer division).
                PageSettings.Margins = new System.Drawing.Printing.Margins(PageSettings.Margins.Left*3/4, PageSettings.Margins.Right*3/4, PageSettings.Margins.Top/2, PageSettings.Margins.Bottom);
                PrinterSettings = PageSettings.PrinterSettings;
            }
        }

        public System.Collections.Specialized.StringCollection GetPrinterList()
        {
            System.Collections.Specialized.StringCollection CStrings = new System.Collections.Specialized.StringCollection();
            foreach (String strPrinterName in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
            {
                CStrings.Add(strPrinterName);
            }

            return CStrings;
        }

        public Boolean Landscape
        {
            get { return m_Landscape; }
            set { m_Landscape = value; }
        }

        public Double PaperWidth
        {
            get { return m_PaperWidth; }
        }

        public Double PaperHeight
        {
            get { return m_PaperHeight; }
        }
        /// <summary>
        /// Paper width minus both side margins, never below 0; e.g. 827 wide with 100 and 100
        /// margins gives 627.
        /// </summary>
        public Double UsableWidth
        {
            get 
            { Double l_UsableWidth = PaperWidth - m_MarginLeft - m_MarginRight;
              if (l_UsableWidth < 0)
                  l_UsableWidth = 0;
              return l_UsableWidth;
            }
        }
        public Double UsableHeight
        {
            get 
            { Double l_UsableHeight = PaperHeight - m_MarginTop - m_MarginBottom;
              if (l_UsableHeight < 0)
                  l_UsableHeight = 0;
              return l_UsableHeight;
            }
        }
        /// <summary>
        /// Creates a new document and a new list instead of reusing them, so references to the old
        /// ones no longer see new pages.
        /// </summary>
        public void Rebuild()
        {
            if(m_MyFixedDocument != null)
            {
                m_MyFixedDocument.RemovePages();
            }
            m_MyFixedDocument = new CPrFixedDocument(this);

            if (m_fullPageList != null)
            {
                m_fullPageList.Clear();
            }
            m_fullPageList = new System.Collections.Generic.List<CPrFixedPage>();
        }

        public void MakeNewItemList()
        {
            m_PrItemListe = new CPrItemList();
        }
        public void MakeNewParamList()
        {
            m_PrParamListe = new CPrParameterList();
        }
       
        /// <summary>
        /// Needs one InitParentData call first, and MakeNewItemList for multi-page output, because
        /// ItemListe is read without a null check. Returns false when there are no pages or the
        /// dialog asked to stop; the Stop checks sit between the costly steps so a cancel takes
        /// effect early.
        /// </summary>
        public Boolean BuildPages()
        {
            InitPrinter();

            // True for single pages and SIF, where print has already set maxSeiten to 1 and no
            // page combining is needed.
            Boolean l_PrintSingelPage = print();

            if (maxSeiten == 0)
                return false;

            if (Stop)
                return false;

            if (PrintType == PrintTypes.MultiplePages)
            {
                if (m_SetupDialog != null)
                {
                    m_SetupDialog.progressMode = CPrintSetup.ePrintMode.cPrintModePrint;
                }

                // Lays out the items for the current page range, reporting progress in print mode.
                ItemListe.PrintAllItems(myDoc, iPrintFromPage, iPrintToPage, this);
            }
            else
            {
                // Nur eine Seite
                maxSeiten = 1;
            }

            if (Stop)
                return false;

            if (!l_PrintSingelPage)
            {
                if (m_SetupDialog != null)
                {
                    m_SetupDialog.progressMode = CPrintSetup.ePrintMode.cPrintModePreview;
                }

                // Multi-page output is combined here, and the combined count becomes the new
                // total.
                maxSeiten = myDoc.CombinePages();
            }

            if (Stop)
                return false;

            //  HIER ist kein Schreiben mehr möglich, die Seiten wurden in den vom System benötigten Container geschrieben
            if ((fullPageList != null) && (fullPageList.Count > 0)) 
            {
                // Each finished FixedPage is wrapped in a PageContent, which is how a WPF
                // FixedDocument takes pages.
                foreach(CPrFixedPage l_Page in fullPageList)
                {                					
	                FixedPage fp0 = l_Page.fixedPage;
                    PageContent pc0 = new PageContent();
                    ((System.Windows.Markup.IAddChild)pc0).AddChild(fp0);
                    myDoc.Pages.Add(pc0);
                }
            }

            // The start page is reset to 1 first, then PrintToPage is set before PrintFromPage. The
            // From setter checks against m_iToPage, and the To setter checks against m_iFromPage and
            // maxSeiten, so this order makes both checks pass for the new range.
            iPrintFromPage = 1;
            PrintToPage = maxSeiten.ToString();
            PrintFromPage = "1";

            return true;
        }

        /// <summary>
        /// Dispatches to the parent's print_n overload for the current type. Only the single-page
        /// and SIF paths set maxSeiten and return true; MultiplePages returns false and leaves
        /// maxSeiten unchanged, and Undefined does neither.
        /// </summary>
        public Boolean print()
        {
            Boolean l_PrintingDone = false;

            switch (m_Type)
            {
                case PrintTypes.MultiplePages:
                    m_myParent.print_n(m_treeNode, m_projectData, m_parameterImageProvider, m_printOptions);
                    break;

                 case PrintTypes.SinglePage:
                    m_myParent.print_n(m_frameworkElement, m_database, m_printOptions);
                    maxSeiten = 1;
                    l_PrintingDone = true;
                    break;
                 case PrintTypes.SIF:
                    m_myParent.print_n(m_directoryWithSIF, m_database, m_printOptions);
                    maxSeiten = 1;
                    l_PrintingDone = true;
                    break;
                
            }
            return l_PrintingDone;
        }

   

        /// <summary>
        /// Sends the built document to the printer named in the page settings and returns true once
        /// it is handed over. It returns false with no pages or no document, or after an error.
        /// </summary>
        public Boolean PrintPages()
        {
            try
            {
                if ((fullPageList == null) || (fullPageList.Count == 0))
                    return false;

                System.Windows.Controls.PrintDialog l_pd = new System.Windows.Controls.PrintDialog();

                Trace.WriteLine("Printer Name: \"" + PrinterName + "\"", "CPrintDataObject.PrintPages");

                // A UNC name is split at the first backslash after the leading pair; e.g.
                // \\srv01\Laser gives server \\srv01 and queue Laser. Without that backslash,
                // Substring throws, and the catch below handles it.
                if (PrinterName.StartsWith(@"\\", StringComparison.Ordinal))
                {
                    int l_nUNCSeparatorPos = PrinterName.IndexOf(@"\", 2, StringComparison.Ordinal);
                    var l_strPrintServerName = PrinterName.Substring(0, l_nUNCSeparatorPos);
                    var l_strPrintQueueName = PrinterName.Substring(l_nUNCSeparatorPos + 1);
                    Trace.WriteLine("Using network printer! Print Server Name: \"" + l_strPrintServerName + "\"; Print Queue Name: \"" + l_strPrintQueueName + "\"", "CPrintDataObject.PrintPages");

                    var printServer = new System.Printing.PrintServer(l_strPrintServerName);
                    l_pd.PrintQueue = printServer.GetPrintQueue(l_strPrintQueueName);
                }
                else
                {
                    Trace.WriteLine("Using local printer!", "CPrintDataObject.PrintPages");

                    var localPrintServer = new System.Printing.LocalPrintServer();
                    l_pd.PrintQueue = localPrintServer.GetPrintQueue(PrinterName);
                }

                if (Landscape)
                {
                    l_pd.PrintTicket.PageOrientation = System.Printing.PageOrientation.Landscape;
                }
                else
                {
                    l_pd.PrintTicket.PageOrientation = System.Printing.PageOrientation.Portrait;
                }

                // Checked after the queue setup, so a missing document still returns false without
                // a message.
                if (myDoc == null)
                    return false;

                int l_iPageFrom;
                int l_iPageTo;

                l_iPageFrom = iPrintFromPage;
                l_iPageTo = iPrintToPage;
                
                l_pd.PageRange = new System.Windows.Controls.PageRange(l_iPageFrom, l_iPageTo);
                                
                // Direct printing uses the document's own paginator with all pages selected,
                // bypassing the page range wrapper.
                if(PrintDirectly == true)
                {
                    l_pd.PageRangeSelection = PageRangeSelection.AllPages;
                    l_pd.PrintDocument(myDoc.DocumentPaginator, System.IO.Path.GetFileName(fullFileName));
                    return true;
                }

                // The user-range mode is switched on only when the range is narrower than
                // 1..maxSeiten; both branches still print through PageRangeDocumentPaginator with
                // the same range.
                if ((l_iPageFrom > 1) || (l_iPageTo < maxSeiten))
                {
                    l_pd.UserPageRangeEnabled = true;
                    l_pd.PageRangeSelection = PageRangeSelection.UserPages;

                    PageRangeDocumentPaginator _paginator = new PageRangeDocumentPaginator(myDoc.DocumentPaginator, l_pd.PageRange, this);
                    l_pd.PrintDocument(_paginator, System.IO.Path.GetFileName(fullFileName));
                }
                else
                {
                    l_pd.PageRangeSelection = PageRangeSelection.AllPages;
                    PageRangeDocumentPaginator _paginator = new PageRangeDocumentPaginator(myDoc.DocumentPaginator, l_pd.PageRange, this);
                    l_pd.PrintDocument(_paginator, System.IO.Path.GetFileName(fullFileName));
                }

                return true;
            }
            catch (SystemException x)
            {
                if (PrintingEnabled == false)
                {
                    return false;
                }

                String l_strMessage = x.Message;
                l_strMessage = l_strMessage + "\r\n" + Translate("TV4Print.Printer") + ": " + PrinterName;
                if (MsgBox != null)
                {
                    MsgBox.Show(l_strMessage, Translate("TV4Print.ErrorCaption"), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error);
                }
                
                return false;
            }
        }
        
        public Boolean TranslateEnabled
        {
            get { return m_TranslateEnabled; }
        }

        public Boolean ChkInhaltsverzeichnis
        {
            get { return m_bCheckInhaltsverzeichnis; }
            set { m_bCheckInhaltsverzeichnis = value; }
        }

        public Boolean ChkKundendaten
        {
            get { return m_bCheckKundendaten; }
            set { m_bCheckKundendaten = value; }
        }

        public Boolean ChkKommentare
        {
            get { return m_bCheckKommentare; }
            set { m_bCheckKommentare = value; }
        }

        public Boolean ChkGrafiken
        {
            get { return m_bCheckGrafiken; }
            set { m_bCheckGrafiken = value; }
        }


        /// <summary>
        /// True only for exactly PRINT_DIRECTLY.
        /// </summary>
        public Boolean PrintDirectly
        {
            get { return m_printOptions == TPrintOptions.PRINT_DIRECTLY; }
        }


        public CWPFLanguageResourceManager ResMgr
        {
            get { return m_resMgr; }
            set { m_resMgr = value; }
        }

        /// <summary>
        /// Falls back to "eng" without a resource manager, while GetLanguage returns an empty
        /// string in that case.
        /// </summary>
        public string Language
        {
            get
            {
                if (m_resMgr != null)
                {
                    return m_resMgr.getLanguage();
                }
                return "eng";
            }
            set
            {
                if (m_resMgr != null)
                {
                    m_resMgr.setLanguage(value);
                }
            }
        }

        public String fullFileName
        {
            get { return m_strAppFilename; }
            set { m_strAppFilename = value; }
        }
        internal IMessageBoxProvider MsgBox { get; set; }
        internal PrintDocument printDocument
        {
            get { return m_PrintDocument; }
            set { m_PrintDocument = value; }
        }
        /// <summary>
        /// Stores a clone, so later changes to the passed object do not reach this print run, and
        /// caches orientation, margins and paper size from it.
        /// </summary>
        internal PageSettings PageSettings
        {
            get { return m_PageSettings; }

            set
            {
                m_PageSettings = (System.Drawing.Printing.PageSettings)value.Clone();

                m_Landscape = m_PageSettings.Landscape;
                m_LandscapeAngle = m_PageSettings.PrinterSettings.LandscapeAngle;
                
                m_MarginTop = m_PageSettings.Margins.Top;
                m_MarginLeft = m_PageSettings.Margins.Left; 
                m_MarginBottom = m_PageSettings.Margins.Bottom; 
                m_MarginRight = m_PageSettings.Margins.Right;

                // Landscape with a nonzero angle swaps the paper sides; e.g. 827 by 1169 at angle
                // 270 gives PaperWidth 1169 and PaperHeight 827.
                m_PaperWidth = (m_Landscape && (m_LandscapeAngle != 0)) ? (m_PageSettings.PaperSize.Height) : (m_PageSettings.PaperSize.Width);
                m_PaperHeight = (m_Landscape && (m_LandscapeAngle != 0)) ? (m_PageSettings.PaperSize.Width) : (m_PageSettings.PaperSize.Height);
            }
        }
           
        public Double MarginTop
        {
            get { return m_MarginTop; }
        }
        public Double MarginLeft
        {
            get { return m_MarginLeft; }
        }
        public Double MarginBottom
        {
            get { return m_MarginBottom; }
        }
        public Double MarginRight
        {
            get { return m_MarginRight; }
        }
        public PrinterSettings PrinterSettings
        {
            get
            {
                if (m_PageSettings != null)
                {
                    return m_PageSettings.PrinterSettings;
                }
                return null;
            }
            set
            {
                if (m_PageSettings != null)
                {
                    m_PageSettings.PrinterSettings = value;
                }
            }
        }
        public String PrinterName
        {
            get
            {
                String l_strPrinterName = "";
                if (m_PageSettings != null)
                {
                    if (m_PageSettings.PrinterSettings != null)
                    {
                        l_strPrinterName = m_PageSettings.PrinterSettings.PrinterName;
                    }
                }

                return l_strPrinterName;
            }
        }
        public CPrFixedDocument PrFixedDocument
        {
            get { return m_MyFixedDocument; }
        }
        public FixedDocument FixedDocument
        {
            get { return m_MyFixedDocument.fixedDocument; }
        }
        public CPrFixedDocument myDoc
        {
            get { return m_MyFixedDocument; }
        }
        public int maxSeiten
        {
            get { return m_maxSeiten; }
            set { m_maxSeiten = value; }
        }
        public PrintTypes PrintType
        {
            get { return m_Type; }
        }
        public CPrItemList ItemListe
        {
            get { return m_PrItemListe; }
        }
        public CPrParameterList ParamListe
        {
            get { return m_PrParamListe; }
        }

        public System.Collections.Generic.List<CPrFixedPage> fullPageList
        {
            get { return m_fullPageList; }
            set { m_fullPageList = value; }
        }
        /// <summary>
        /// Accepts only whole numbers from 1 up to the current end page; anything else throws
        /// ArgumentOutOfRangeException, so the end page must be set before a larger start page.
        /// </summary>
        public String PrintFromPage
        {
            get { return m_iFromPage.ToString(); }

            set
            {
                int l_Lauf;
                if (Int32.TryParse(value, out l_Lauf) && l_Lauf > 0 && l_Lauf <= m_iToPage)
                {
                    m_iFromPage = l_Lauf;
                }
                else
                    throw new ArgumentOutOfRangeException("PageFrom", "Seitenzahl ungültig");
            }
        }
        /// <summary>
        /// Sets the start page with no range check.
        /// </summary>
        public int iPrintFromPage
        {
            get { return m_iFromPage; }
            set { m_iFromPage = value; }
        }
        /// <summary>
        /// Accepts only whole numbers from the start page up to maxSeiten, otherwise throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public String PrintToPage
        {
            get { return m_iToPage.ToString(); }

            set
            {
                int l_Lauf;
                if (Int32.TryParse(value, out l_Lauf) && l_Lauf > 0  && l_Lauf >= m_iFromPage && l_Lauf <= m_maxSeiten)
                {
                    m_iToPage = l_Lauf;
                }
                else
                    throw new ArgumentOutOfRangeException("PageTo", "Seitenzahl ungültig");
            }
        }
        public int iPrintToPage
        {
            get { return m_iToPage; }
            set { m_iToPage = value; }
        }
        internal CPrintSetup SetupDialog
        {
            get { return m_SetupDialog; }
            set { m_SetupDialog = value; }
        }
        /// <summary>
        /// Hiding uses Hidden rather than Collapsed, so the bar keeps its layout space.
        /// </summary>
        public Boolean ProgressBarVisible
        {
            get
            {
                if (m_SetupDialog == null)
                    return false;

                if (m_SetupDialog.m_ctrlProgressBar.Visibility == System.Windows.Visibility.Visible)
                    return true;
                return false;
            }
            set
            {
                if (m_SetupDialog == null)
                    return;

                if (value)
                    m_SetupDialog.m_ctrlProgressBar.Visibility = System.Windows.Visibility.Visible;
                else
                    m_SetupDialog.m_ctrlProgressBar.Visibility = System.Windows.Visibility.Hidden;
            }
        }
        public Double ProgressValue
        {
            get
            {
                if (m_SetupDialog == null)
                    return 0.0;
                return m_SetupDialog.progressValue;
            }
            set {
                if (m_SetupDialog == null)
                    return;

                m_SetupDialog.progressValue = value;
            }
        }
        /// <summary>
        /// Without a setup dialog, printing counts as enabled.
        /// </summary>
        public Boolean PrintingEnabled
        {
            get
            {
                if (m_SetupDialog == null)
                    return true;
                return m_SetupDialog.PrintingEnabled;
            }
        }

        /// <summary>
        /// Without a setup dialog there is never a stop request.
        /// </summary>
        internal Boolean Stop
        {
            get
            {
                if (m_SetupDialog == null)
                    return false;

                if (m_SetupDialog.Stop)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Only switches translation on and always returns true; it must run before Translate gives
        /// real text.
        /// </summary>
        public Boolean CheckLanguage()
        {
            m_TranslateEnabled = true; 
            return true;
        }
        public string GetLanguage()
        {
            if (m_resMgr == null)
                return "";
            return m_resMgr.getLanguage();
        }
        /// <summary>
        /// Returns the previous language, so the caller can restore it; without a resource manager
        /// it returns an empty string and changes nothing.
        /// </summary>
        public string SetLanguage(string a_newLanguage)
        {
            if (m_resMgr == null)
                return "";

            string l_currentLanguage = m_resMgr.currentLanguage;
            m_resMgr.setLanguage(a_newLanguage);
            return l_currentLanguage;
        }
        /// <summary>
        /// With translation enabled, m_resMgr must be set; otherwise the key comes back as
        /// &lt;ID:key&gt;.
        /// </summary>
        public string Translate(string a_strRaw)
        {
            if(m_TranslateEnabled)
                return m_resMgr.getString(a_strRaw);
            return "<ID:" + a_strRaw + ">";
        }
        /// <summary>
        /// Case-insensitive substring test on the printer name; CheckPDFCreator works the same way.
        /// </summary>
        public Boolean CheckXps(String a_name)
        {
            return a_name.ToLowerInvariant().Contains("xps");
        }
        public Boolean CheckPDFCreator(String a_name)
        {
            return a_name.ToLowerInvariant().Contains("pdfcreator");
        }
        #endregion
    }
}
