/*
 * Turns a database tree, a single WPF element, or a directory's SIF drawing into printable pages,
 * all through one static CPrintDataObject that every instance shares. Each public print overload
 * first refreshes that object's message box, language and file name, hands it this printer plus
 * its input, and then either builds and prints the pages at once or opens a modal CPrintSetup
 * dialog. The matching print_n overloads fill the shared object. The tree variant writes a cover
 * sheet, walks the tree recursively into ItemListe and ParamListe while reporting progress, and
 * computes the page total; the other two lay out one page straight into fullPageList.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO;
using System.Linq;
using IXRIRIO.CoreObjects;
using IXRIRIO.TroFileManager;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.PrUtils;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CommonWPFControls;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace IXRIRIO.TV4DatabasePrinter
{
    public class CTV4DatabasePrinter
    {
        /// <summary>
        /// Static, so it is created once by InitPrintDataObject and then reused by every instance
        /// and every later print job. The print_n methods dereference it without a null check, so
        /// one of the print overloads must run first.
        /// </summary>
        private static CPrintDataObject m_PrintDaten;
        /// <summary>
        /// Holds the setup dialog only while it is shown modally; it is reset to null once
        /// ShowDialog returns.
        /// </summary>
        private CPrintSetup m_printSetup;

        private CPrCoverSheet m_coverSheet;
        /// <summary>
        /// Current recursion depth in addTreeNode: 0 for the node passed to print_n, 1 for its
        /// children, and so on. It is stored with every CPrItem as that item's level.
        /// </summary>
        private int contentLevel;
        /// <summary>
        /// Number of nodes that CountTreeItems found, used as the denominator of the progress
        /// percentage.
        /// </summary>
        private int treeItemCount;
        /// <summary>
        /// Running count of visible nodes handled by addTreeNode. It is only advanced when not
        /// printing directly, because only progress reporting needs it.
        /// </summary>
        private int currItemNum;


        public CTV4DatabasePrinter()
        {                        
        }

        /// <summary>
        /// Prints a database subtree. The shared data object is prepared from the node's own
        /// database before InitParentData receives this printer, the node, the project data and the
        /// image provider.
        /// </summary>
        public void print(IBaseTreeNode a_treeNode, CTroProjectData a_projectData, ITV4ParameterImageProvider a_parameterImageProvider, TPrintOptions a_printOptions)
        {
            InitPrintDataObject(a_treeNode.treeItemDirectory.database);

            m_PrintDaten.InitParentData(this, a_treeNode, a_projectData, a_parameterImageProvider, a_printOptions);

            // Direct printing skips the dialog entirely: pages are built and, unless BuildPages
            // reports false, sent to the printer.
            if (a_printOptions == TPrintOptions.PRINT_DIRECTLY)
            {
                if (m_PrintDaten.BuildPages() == false)
                    return;

                m_PrintDaten.PrintPages();
            }
            else
            {
                m_printSetup = new CPrintSetup(m_PrintDaten);
                // The dialog gets the main window as owner so it stays on top of it; this is
                // skipped when there is no WPF Application or when the dialog itself is the main
                // window.
                if ((Application.Current != null) && (m_printSetup != Application.Current.MainWindow))
                {
                    m_printSetup.Owner = Application.Current.MainWindow;
                }
                m_printSetup.ShowDialog();
                m_printSetup = null;
            }
        }


        /// <summary>
        /// Prints a single WPF element on one page; the control flow is the same as the tree
        /// overload, only InitParentData receives the element instead of a tree.
        /// </summary>
        public void print(FrameworkElement a_frameworkElement, IBaseDatabase a_database, TPrintOptions a_printOptions)
        {
            InitPrintDataObject(a_database);

            m_PrintDaten.InitParentData(this, a_frameworkElement, a_database, a_printOptions);

            if (a_printOptions == TPrintOptions.PRINT_DIRECTLY)
            {
                if (m_PrintDaten.BuildPages() == false)
                    return;

                m_PrintDaten.PrintPages();
            }
            else
            {
                m_printSetup = new CPrintSetup(m_PrintDaten);
                if ((Application.Current != null) && (m_printSetup != Application.Current.MainWindow))
                {
                    m_printSetup.Owner = Application.Current.MainWindow;
                }
                m_printSetup.ShowDialog();
                m_printSetup = null;
            }
        }

        /// <summary>
        /// Prints the SIF drawing of one directory; the control flow is the same as the other two
        /// print overloads.
        /// </summary>
        public void print(CTV4Directory a_directoryWithSIF, IBaseDatabase a_database, TPrintOptions a_printOptions)
        {
            InitPrintDataObject(a_database);
            m_PrintDaten.InitParentData(this, a_directoryWithSIF, a_database, a_printOptions);

            if (a_printOptions == TPrintOptions.PRINT_DIRECTLY)
            {
                if (m_PrintDaten.BuildPages() == false)
                    return;

                m_PrintDaten.PrintPages();
            }
            else
            {
                m_printSetup = new CPrintSetup(m_PrintDaten);
                if (Application.Current != null && m_printSetup != Application.Current.MainWindow)
                {
                    m_printSetup.Owner = Application.Current.MainWindow;
                }
                m_printSetup.ShowDialog();
                m_printSetup = null;
            }
        }

        /// <summary>
        /// Fills ItemListe and ParamListe from the tree and sets maxSeiten. The node must be a
        /// CTV4DirectoryTreeNode because of the cast below, and its database must supply an
        /// ApplicationRemoteControl value for the version text.
        /// </summary>
        public void print_n(IBaseTreeNode a_treeNode, CTroProjectData a_projectData, ITV4ParameterImageProvider a_parameterImageProvider, TPrintOptions a_printOptions)
        {
            // Fresh lists, so items from an earlier job on the shared data object are not carried
            // over.
            m_PrintDaten.MakeNewItemList();
            m_PrintDaten.MakeNewParamList();

            string fileName = Path.GetFileName(m_PrintDaten.fullFileName);

            CTV4DirectoryTreeNode rootNode = (CTV4DirectoryTreeNode)a_treeNode;
            // The device type shown in the header is the name of the tree's root directory, not
            // necessarily the name of the node being printed.
            string geraeteTyp = Geraetetyp(rootNode);
            string translatedGeraetetyp = m_PrintDaten.Translate("TV4Print.Geraetetyp");
            string translatedDateiname = m_PrintDaten.Translate("TV4Print.Dateiname");
            // SetLine1 and SetLine2 are static, so these header lines apply to every page built
            // afterwards until they are set again.
            CPrFixedPage.SetLine1(translatedGeraetetyp + ": " + geraeteTyp);
            CPrFixedPage.SetLine2(translatedDateiname + ": " + fileName);

            // Deckblatt
            IBaseDatabase database = a_treeNode.treeItemDirectory.database;
            // Throws if the database's current user level has no entry in its level table.
            string userLevelName = GetCurrentLevel(database);
            m_PrintDaten.myDoc.UserLevel = userLevelName;

            string geraeteModul = database.versionTable.currentVersionName;
            IApplicationRemoteControl applicationRemoteControl = (IApplicationRemoteControl)database.getAdditionalValue("ApplicationRemoteControl");
            string appVersion = applicationRemoteControl.getVersionInfo().tv4VersionText;

            m_coverSheet = new CPrCoverSheet(this, m_PrintDaten, a_projectData);
            m_coverSheet.GeraeteName = geraeteTyp;
            m_coverSheet.GeraeteModul = geraeteModul;
            m_coverSheet.AppVersion = appVersion;
            m_coverSheet.FillCoverPages();

            treeItemCount = 0;
            // Must run before the traversal, because addTreeNode divides by treeItemCount when it
            // reports progress.
            CountTreeItems(a_treeNode);

            if (m_PrintDaten.PrintDirectly == false)
            {
                // Starts the progress display just above zero before the first 50-item update
                // arrives.
                m_PrintDaten.ProgressValue = 1;
            }
            
            currItemNum = 0;
            addTreeNode(a_treeNode, a_parameterImageProvider, m_PrintDaten.myDoc);

            // A cancel request leaves maxSeiten untouched and skips page preparation.
            if (m_PrintDaten.Stop == true)
                return;


            if (m_PrintDaten.ItemListe.Count > 0)
            {
                // RefineList
                m_PrintDaten.maxSeiten = m_PrintDaten.ItemListe.PreparePrinting(m_PrintDaten);

                if (m_PrintDaten.maxSeiten > 0)
                {
                    m_PrintDaten.maxSeiten = m_PrintDaten.maxSeiten + m_PrintDaten.myDoc.ContentList.Count() + m_PrintDaten.myDoc.CoverList.Count;
                }
            }
            else
            {
                m_PrintDaten.maxSeiten = 0;
            }
        }

        /// <summary>
        /// Lays out one page holding a snapshot of the element, sized to the space left below a
        /// title, and appends it to fullPageList.
        /// </summary>
        public void print_n(FrameworkElement a_frameworkElement, IBaseDatabase a_database, TPrintOptions a_printOptions)
        {
            String FullName = a_database.currentTreeTable.rootNode.treeItemDirectory.name;
            string originalFullName = FullName;
            // These two sizes are passed only as outputs to CheckMinMax, which overwrites them
            // with the element's Min and Max values.
            Size maxSize = new Size(double.NaN, double.NaN);
            Size minSize = new Size(double.PositiveInfinity, double.PositiveInfinity);
            string translatedGeraetetyp = m_PrintDaten.Translate("TV4Print.Geraetetyp");
            string translatedDateiname = m_PrintDaten.Translate("TV4Print.Dateiname");
            CPrFixedPage.SetLine1(translatedGeraetetyp + ": " + FullName);
            CPrFixedPage.SetLine2(translatedDateiname + ": " + m_PrintDaten.fullFileName);

            CPrFixedPage cPrFixedPage = m_PrintDaten.myDoc.GetNewPage(CPrFixedDocument.ListTyp.SINGLELIST, true);
            
            // Landscape pages get a 30-unit top gap before the title, portrait pages 100.
            if (m_PrintDaten.Landscape == true)
            {
                cPrFixedPage.newLine(30);
            }
            else
            {
                cPrFixedPage.newLine(100);
            }

            cPrFixedPage.TitleLeftUnderlined(originalFullName);
            cPrFixedPage.newLine(40);

            double restWidth = cPrFixedPage.RestX;
            double restHeight = cPrFixedPage.RestY;
            Size availablePageSize = new Size(restWidth, restHeight);
            // Clamps the free page area to the element's MinWidth/MinHeight and finite
            // MaxWidth/MaxHeight. A MinHeight larger than the free space would raise the height,
            // so the height is capped to RestY again just below; the width is not capped.
            CheckMinMax(a_frameworkElement, ref availablePageSize, ref maxSize, ref minSize);
            restWidth = availablePageSize.Width;
            restHeight = availablePageSize.Height;

            if (restHeight > cPrFixedPage.RestY)
            {
                restHeight = cPrFixedPage.RestY;
            }

            Thickness margin = a_frameworkElement.Margin;

            // The element is given the tile size minus its margins. Its right and bottom margins
            // are then zeroed so that only the left and top offsets shift it inside the tile.
            Size adjustedSize = new Size(restWidth - margin.Left - margin.Right , restHeight - margin.Top - margin.Bottom);
            Size tileSize = new Size(restWidth, restHeight);

            a_frameworkElement.Width = adjustedSize.Width;
            a_frameworkElement.Height = adjustedSize.Height;
            a_frameworkElement.Margin = new Thickness(margin.Left, margin.Top, 0, 0);

            // Measure and Arrange are run by hand because the element is not necessarily hosted in
            // a visible window; without them the brush would capture an unlaid-out element.
            a_frameworkElement.Measure(adjustedSize);
            a_frameworkElement.Arrange(new Rect(adjustedSize));
            a_frameworkElement.InvalidateVisual();
            a_frameworkElement.UpdateLayout();

            // The brush draws the element unscaled from the top-left corner. Together with the
            // absolute viewbox of tile size set below, anything beyond the tile is cut off rather
            // than shrunk.
            VisualBrush cvbVisualBrush = new VisualBrush(a_frameworkElement)
            {
                AlignmentX = System.Windows.Media.AlignmentX.Left,
                AlignmentY = System.Windows.Media.AlignmentY.Top,
                Stretch = System.Windows.Media.Stretch.None,
                AutoLayoutContent = true
            };

			// A rectangle with a black 1-unit stroke carries the brush, so the snapshot is printed
			// inside a frame of exactly the tile size.
			Rectangle cvbVisualElement = new Rectangle()
			{
				Stroke = Brushes.Black,
				StrokeThickness = 1
            };
            cvbVisualElement.Width = restWidth;
            cvbVisualElement.Height = restHeight;

            cvbVisualBrush.ViewboxUnits = BrushMappingMode.Absolute;
            cvbVisualBrush.Viewbox = new Rect(new Point(0, 0), tileSize);

            cvbVisualElement.Fill = cvbVisualBrush;
            cPrFixedPage.ShowUIElement(cvbVisualElement, restWidth, restHeight);

            // The date text is formatted for the data object's language, lower-cased, rather than
            // for the current culture.
            String Datum = CTextUtils.GetDateTimeString(DateTime.Now, m_PrintDaten.Language.ToLowerInvariant());
            String Fusszeile = m_PrintDaten.Translate("TV4Print.DatumUhrzeit") + ": " + Datum + "       " + m_PrintDaten.Translate("TV4Print.Seite") + " ";
            // This path always yields a single page, so the footer reads page 1 of 1 and also
            // shows the current user level name.
            cPrFixedPage.FootPagination(Fusszeile, 1, 1, GetCurrentLevel(a_database));
            m_PrintDaten.fullPageList.Add(cPrFixedPage);
        }

        /// <summary>
        /// Lays out one page with the directory's SIF drawing, titled with the directory's current
        /// language name, and appends it to fullPageList.
        /// </summary>
        public void print_n(CTV4Directory a_directoryWithSIF, IBaseDatabase a_database, TPrintOptions a_printOptions)
        {
            String FullName = a_database.currentTreeTable.rootNode.treeItemDirectory.name;
            string translatedGeraetetyp = m_PrintDaten.Translate("TV4Print.Geraetetyp");
            string translatedDateiname = m_PrintDaten.Translate("TV4Print.Dateiname");
            CPrFixedPage.SetLine1(translatedGeraetetyp + ": " + FullName);
            CPrFixedPage.SetLine2(translatedDateiname + ": " + m_PrintDaten.fullFileName);

            String currentLanguage = a_directoryWithSIF.currentLanguageName;
            CPrFixedPage cPrFixedPage = m_PrintDaten.myDoc.GetNewPage(CPrFixedDocument.ListTyp.SINGLELIST, true);

            if (m_PrintDaten.Landscape == true)
            {
                cPrFixedPage.newLine(30);
            }
            else
            {
                cPrFixedPage.newLine(100);
            }

            cPrFixedPage.TitleLeftUnderlined(currentLanguage);
            cPrFixedPage.newLine(40);

            double restWidth = cPrFixedPage.RestX;
            double restHeight = cPrFixedPage.RestY;

            if (restHeight > cPrFixedPage.RestY)
            {
                restHeight = cPrFixedPage.RestY;
            }

            Visual drawingVisual = new DrawingVisual();
            DrawingContext dc;
            FrameworkElement sifElement;

            // The SIF is rendered into a DrawingVisual instead of a control tree. The area is 2
            // units smaller than the free space in each direction to leave room for the 1-unit
            // border drawn around it.
            dc = ((DrawingVisual)drawingVisual).RenderOpen();

            CWPF_SIFWrapper sifWrapper = (CWPF_SIFWrapper)a_directoryWithSIF.sifGUI;
            // The cast requires the directory's sifGUI to be a CWPF_SIFWrapper.
            sifWrapper.print(dc, new Rect(new Size(restWidth - 2, restHeight - 2)));
            dc.Close();

            Border wpfVisualElement = new Border()
            {
                BorderBrush = Brushes.Black,
                BorderThickness = new Thickness(1)
            };
            // CMyVisualHost lets the raw DrawingVisual sit inside the Border. The left and top
            // padding of 1 moves the drawing off the border line.
            wpfVisualElement.Child = new CMyVisualHost(drawingVisual);
            wpfVisualElement.Padding = new Thickness(1, 1, 0, 0);
            sifElement = wpfVisualElement;

            sifElement.Width = restWidth;
            sifElement.Height = restHeight;
            cPrFixedPage.ShowUIElement(sifElement, restWidth, restHeight);
                        
            // Footer
            String Datum = System.DateTime.Now.ToString("g", System.Globalization.CultureInfo.CurrentCulture);
            String Fusszeile = m_PrintDaten.Translate("TV4Print.DatumUhrzeit") + ": " + Datum + "       " + m_PrintDaten.Translate("TV4Print.Seite") + " ";

            cPrFixedPage.FootPagination(Fusszeile, 1, 1, GetCurrentLevel(a_database));
            m_PrintDaten.fullPageList.Add(cPrFixedPage);
        }

        /// <summary>
        /// Recursive depth-first walk that turns each visible node into print items. Invisible
        /// nodes add nothing themselves, but their children are still visited. A non-printable
        /// directory returns before its children, so its whole subtree is left out.
        /// </summary>
        private void addTreeNode(IBaseTreeNode a_treeNode, ITV4ParameterImageProvider a_parameterImageProvider, CPrFixedDocument myDoc)
        {
            if (a_treeNode.isItemVisible)
            {
                switch (a_treeNode.treeItemType)
                {
                    case TTreeItemTypes.cDirectory:
                        {
                            CTV4DirectoryTreeNode directoryNode = (CTV4DirectoryTreeNode)a_treeNode;

                            if (directoryNode.directoryType.isPrintable == false)
                                return;

                            addDirectory(a_treeNode.treeItemDirectory, myDoc);
                        }
                        break;

                    case TTreeItemTypes.cParameter:
                        addParameter(a_treeNode, a_parameterImageProvider, myDoc);
                        break;

                    case TTreeItemTypes.Separator:
                        addSeparator(a_treeNode.treeItemSeparator, myDoc);
                        break;
                    default:
                        // Any tree item type other than directory, parameter or separator aborts
                        // the whole traversal.
                        throw new ArgumentException();

                }

                if (!m_PrintDaten.PrintDirectly)
                {
                    // Progress is updated, and Stop polled, only on every 50th item. For example,
                    // item 150 of 600 sets ProgressValue to 25. The return leaves only this node's
                    // children unvisited; callers continue their own loops and poll Stop again
                    // later.
                    if ((++currItemNum) % 50 == 0)
                    {
                        m_PrintDaten.ProgressValue =
                            (double)(100 * currItemNum) / (double)treeItemCount;
                        if (m_PrintDaten.Stop == true)
                            return;
                    }
                }
            }
            
            // go through childs
            foreach (IBaseTreeNode childNode in a_treeNode.childNodes)
            {
                // contentLevel is raised around each child call and restored afterwards, so
                // siblings share one level.
                contentLevel++;
                addTreeNode(childNode, a_parameterImageProvider, myDoc);
                contentLevel--;
            }

        }
        /// <summary>
        /// Creates the shared data object on first use, then on every call refreshes its message
        /// box provider, language and shortened file name from the given database.
        /// </summary>
        private void InitPrintDataObject(IBaseDatabase a_database)
        {
            if (m_PrintDaten == null)
            {
                m_PrintDaten = new CPrintDataObject();
            }
            m_PrintDaten.MsgBox = (IMessageBoxProvider)a_database.getAdditionalValue("MessageBoxProvider");

            if (m_PrintDaten.TranslateEnabled == false)
            {
                // A resource manager is loaded from the named XML file only while TranslateEnabled
                // is false; otherwise the existing ResMgr is kept.
                CWPFLanguageResourceManager resourceManager = new CWPFLanguageResourceManager("TrovisView4DatabasePrinterLanguage.xml");
                m_PrintDaten.ResMgr = resourceManager;
            }
            string language = a_database.language;
            m_PrintDaten.Language = language;
            // The language is set before CheckLanguage runs, so the check sees this database's
            // language.
            m_PrintDaten.CheckLanguage();

            IApplicationRemoteControl tv4RemControl = a_database.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;
            // The file name is only replaced when the remote control exists and reports a
            // non-empty name; otherwise the value from an earlier job stays.
            if ((tv4RemControl != null) && (tv4RemControl.fileName != null) && (tv4RemControl.fileName != ""))
            {
                m_PrintDaten.fullFileName = Path.GetFileName(tv4RemControl.fileName);
                // Only the file part of the path is kept, and names longer than 70 characters are
                // cut to 70 plus "...", giving 73 characters at most.
                if (m_PrintDaten.fullFileName.Length > 70)
                {
                    m_PrintDaten.fullFileName = m_PrintDaten.fullFileName.Substring(0, 70) + "...";
                }
            }
        }

        private void PrepareHeader()
        {
        }

        /// <summary>
        /// Climbs parent links up to the root and returns the root directory's name. Every ancestor
        /// must be a CTV4DirectoryTreeNode, or the cast throws.
        /// </summary>
        private string Geraetetyp(CTV4DirectoryTreeNode currentNode)
        {
            while (currentNode.parentTreeNode != null)
            {
                currentNode = (CTV4DirectoryTreeNode)currentNode.parentTreeNode;
            }

            return currentNode.treeItemDirectory.name;
        }


        /// <summary>
        /// Returns an empty string when there is no current tree table or no root node, and
        /// otherwise the root directory's name.
        /// </summary>
        private string GetFullName(IBaseDatabase a_database)
        {
            if (a_database.currentTreeTable == null)
                return "";

            IBaseDirectoryTreeNode rootNode = a_database.currentTreeTable.rootNode;
            if (rootNode == null)
                return "";

            return rootNode.treeItemDirectory.name;
        }

        /// <summary>
        /// Counts visible nodes with the same subtree pruning as addTreeNode: a non-printable
        /// directory stops the descent into its subtree. Children of invisible nodes are still
        /// counted.
        /// </summary>
        private void CountTreeItems(IBaseTreeNode a_treeNode)
        {
            if (a_treeNode.treeItemType == TTreeItemTypes.cDirectory)
            {
                CTV4DirectoryTreeNode directoryNode = (CTV4DirectoryTreeNode)a_treeNode;

                if (directoryNode.directoryType.isPrintable == false)
                    return;
            }

            if (a_treeNode.isItemVisible)
                treeItemCount++;

            foreach (IBaseTreeNode childNode in a_treeNode.childNodes)
            {
                CountTreeItems(childNode);
            }
        }

        private void addSeparator(IBaseSeparator a_BaseSeparator, CPrFixedDocument myDoc)
        {
            // A named separator becomes a text heading. An empty name marks the end of a separated
            // block.
            if (a_BaseSeparator.name != "")                
            {
                m_PrintDaten.ItemListe.AddItem(new CPrItem(PrItemTypes.SEPARATOR_TEXT, a_BaseSeparator.name, contentLevel));
            }
            else
            {
                m_PrintDaten.ItemListe.AddItem(new CPrItem(PrItemTypes.SEPARATOR_ENDE, "", contentLevel));
            }
        }
        /// <summary>
        /// Builds a CPrParameter for one parameter node and records it twice: in ParamListe under
        /// its parent parameter's id, and in ItemListe as a PARAMETER item at the current
        /// contentLevel.
        /// </summary>
        private void addParameter(IBaseTreeNode a_ParameterTreeNode, ITV4ParameterImageProvider a_parameterImageProvider, CPrFixedDocument myDoc)
        {
            IBaseParameter baseParameter = a_ParameterTreeNode.treeItemParameter;

            IBaseParameter firstParameter = null;
            IBaseTreeNode treeNode = a_ParameterTreeNode;
            bool hasSiblings = false;

            int currentNodeID = treeNode.id;
            int parentNodeID = 0;
			int sublevel = 0;
			// das oberste Element ermitteln
			while ((treeNode.parentTreeNode as CTV4ParameterTreeNode) != null)
            {
				sublevel++;
                treeNode = treeNode.parentTreeNode;
                if (firstParameter == null)
                {
                    firstParameter = treeNode.treeItemParameter;
                    parentNodeID = firstParameter.id;
                }
                bool nodeIDFound = false;
                // Siblings are checked only against the immediate parent: hasSiblings is true when
                // any child follows this node in that parent's childNodes. For children [A, B, C],
                // B gets true and C gets false.
                if (sublevel == 1)
                {
                    foreach (IBaseTreeNode childNode in treeNode.childNodes)
                    {
                        if (nodeIDFound == true)
                        {
                            hasSiblings = true;
                            break;
                        }
                        if (childNode.id == currentNodeID)
                        {
                            nodeIDFound = true;
                        }
                    }
                }
            }

            CPrParameter parameter = new CPrParameter();
            parameter.HasSiblings = hasSiblings;

            ImageSource imageSource;
            bool isCommunicationConnected;
            // Each image slot prefers the overlay image and falls back to the plain image; the
            // value image has no fallback. Every image is fixed at 10 by 10 units.
            imageSource = a_parameterImageProvider.getParameterOverlayImage(a_ParameterTreeNode) as ImageSource;
            if (imageSource != null)
            {
                parameter.FirstImage = new Image()
                                {
                                    Source = imageSource,
                                    Height = 10,
                                    Width = 10
                                };
            }
            else
            {
                imageSource = a_parameterImageProvider.getParameterImage(a_ParameterTreeNode) as ImageSource;
                if (imageSource != null)
                {
                    parameter.FirstImage = new Image()
                                    {
                                        Source = imageSource,
                                        Height = 10,
                                        Width = 10
                                    };
                }
            }

            imageSource = a_parameterImageProvider.getDataSourceOverlayImage(a_ParameterTreeNode) as ImageSource;
            if (imageSource != null)
            {
                parameter.SourceImage = new Image()
                                {
                                    Source = imageSource,
                                    Height = 10,
                                    Width = 10
                                };
            }
            else
            {
                // The connection flag returned here is not used for printing.
                imageSource = a_parameterImageProvider.getDataSourceImage(a_ParameterTreeNode, false, out isCommunicationConnected) as ImageSource;
                if (imageSource != null)
                {
                    parameter.SourceImage = new Image()
                                    {
                                        Source = imageSource,
                                        Height = 10,
                                        Width = 10
                                    };
                }
            }

            imageSource = a_parameterImageProvider.getParameterValueImage(a_ParameterTreeNode) as ImageSource;
            if (imageSource != null)
            {
                parameter.DataImage = new Image()
                            {
                                Source = imageSource,
                                Height = 10,
                                Width = 10
                            };
            }
            parameter.ID = baseParameter.id;
            parameter.Sublevel = sublevel;
            parameter.Name = baseParameter.name;
            // The printed value is the processed value of the parameter, not its raw value.
            parameter.Value = baseParameter.getProcessed();
            parameter.Unit = baseParameter.unit;
            // Comments are copied only when the comment option is checked; otherwise the field is
            // explicitly null.
            if (m_PrintDaten.ChkKommentare)
            {
                parameter.Comment = baseParameter.comment;
            }
            else
            {
                parameter.Comment = null;
            }

            m_PrintDaten.ParamListe.Add(parameter, parentNodeID);
            m_PrintDaten.ItemListe.AddItem(new CPrItem(PrItemTypes.PARAMETER, parameter, contentLevel));
        }

        /// <summary>
        /// Adds a heading item and, when graphics are enabled, an image item for one directory. The
        /// image is either its SIF drawing or the rendered content of its view method.
        /// </summary>
        private void addDirectory(IBaseDirectory a_BaseDirectory, CPrFixedDocument myDoc)
        {
            CTV4Directory directory = (CTV4Directory)a_BaseDirectory;

            FrameworkElement childElement = null;
            // Starts with the page width minus 3 and half of that as height. When the page cannot
            // hold that height plus 200, the height becomes usableHeight minus 200 and the width
            // twice that. For example, usableWidth 703 and usableHeight 500 first give 700 by 350;
            // since 500 is less than 550, this becomes 600 by 300.
            double width = myDoc.CurrentPage.usableWidth - 3;
            double halfWidth = width / 2;
            if (myDoc.CurrentPage != null)
            {
                if (myDoc.CurrentPage.usableHeight < halfWidth + 200)
                {
                    halfWidth = myDoc.CurrentPage.usableHeight - 200;
                    width = 2 * halfWidth;
                }
                // Keeps the width from ever exceeding the page's usable width.
                if (myDoc.CurrentPage.usableWidth < width)
                {
                    width = myDoc.CurrentPage.usableWidth;
                    halfWidth = width / 2;
                }
            }

            Size minSize = new Size(double.NaN, double.NaN);
            Size maxSize = new Size(double.PositiveInfinity, double.PositiveInfinity);

            if (m_PrintDaten.ChkGrafiken)
            {
                if (directory.hasSIF)
                {
                    Visual drawingVisual = new DrawingVisual();
                    DrawingContext dc;

                    dc = ((DrawingVisual)drawingVisual).RenderOpen();
                    Size size = ((CWPF_SIFWrapper)directory.sifGUI).getMinPrintSize();
                    // A SIF that needs more height than planned gets its minimum height, but no
                    // more than the page's usable height.
                    if (size.Height > halfWidth)
                    {
                        halfWidth = Math.Min(myDoc.CurrentPage.usableHeight, size.Height);
                    }
                    ((CWPF_SIFWrapper)directory.sifGUI).print(dc, new Rect(new Size(width, halfWidth)));

                    dc.Close();
                    childElement = new CMyVisualHost(drawingVisual);
                    childElement.Width = width;
                    childElement.Height = halfWidth;
                }
                else
                {
                    // Directories without a SIF are rendered through the content presenter, which
                    // calls the directory's public view method by reflection on the directory's
                    // runtime type.
                    CBaseViewContentPresenter contentPresenter = new CBaseViewContentPresenter();
                    contentPresenter.setDatabase(directory.database as CTV4BaseDatabase);
                    contentPresenter.executeViewFunction(directory.GetType().GetMethod("view"), directory);

                    FrameworkElement childElement2 = contentPresenter.getContent();
                    if (childElement2 != null)
                    {
                        Size sizeToPrint = new Size(width, halfWidth);
                        // Clamps the planned size to the element's min and max sizes, then lays
                        // the element out at exactly that size so the brush below captures a fully
                        // arranged element.
                        CheckMinMax(childElement2, ref sizeToPrint, ref minSize, ref maxSize);

                        width = sizeToPrint.Width;
                        halfWidth = sizeToPrint.Height;
                        childElement2.Width = sizeToPrint.Width;
                        childElement2.Height = sizeToPrint.Height;
                        childElement2.Measure(new Size(width, halfWidth));
                        childElement2.Arrange(new Rect(new Size(width, halfWidth)));
                        childElement2.InvalidateVisual();
                        childElement2.UpdateLayout();
                        VisualBrush cvbVisualBrush = new VisualBrush(childElement2)
                        {
                            Stretch = System.Windows.Media.Stretch.None
                        };
                        Rectangle lineLeft = new Rectangle()
                        {
                            Fill = cvbVisualBrush,
                            Width = width,
                            Height = halfWidth
                        };
                        childElement = lineLeft;
                    }
                }
            }
            // The node passed to print_n sits at level 0 and gets no heading item; headings are
            // added only for nested directories.
            if (contentLevel > 0)
            {
                m_PrintDaten.ItemListe.AddItem(new CPrItem(PrItemTypes.DIRECTORY, a_BaseDirectory.name, contentLevel));
            }

            if (childElement != null && m_PrintDaten.ChkGrafiken == true)
            {
                // The image item records the element's size together with the min and max sizes
                // read from it, so page preparation can resize it later.
                CPrItem item = new CPrItem(PrItemTypes.IMAGE, childElement, contentLevel);
                item.Width = childElement.Width;
                item.Height = childElement.Height;
                item.MinSize = minSize;
                item.MaxSize = maxSize;
                m_PrintDaten.ItemListe.AddItem(item);
            }
        }

        /// <summary>
        /// Linear search of the level table's ids for the database's current user level, returning
        /// the name at the same index in the parallel names array.
        /// </summary>
        private string GetCurrentLevel(IBaseDatabase a_database)
        {
            // make a test for the current user level
            for (int i = 0; i < a_database.currentLevelTable.ids.Length; i++)
            {
                if (a_database.currentLevelTable.ids[i] == a_database.userLevel)
                    return a_database.currentLevelTable.names[i];
            }

            // Reached when no id matches; callers do not catch this, so the whole print job fails.
            throw new Exception("Unknown UserLevel!");
        }

        /// <summary>
        /// Copies the element's min and max sizes into the two output parameters, then clamps
        /// a_size. It is raised to any positive MinWidth/MinHeight it falls below and lowered to
        /// any finite MaxWidth/MaxHeight it exceeds; the result is true if any dimension changed.
        /// For example, 500 by 300 with MinHeight 400 and MaxWidth 450 becomes 450 by 400.
        /// </summary>
        private bool CheckMinMax(FrameworkElement a_fe, ref Size a_size, ref Size a_minSize, ref Size a_maxSize)
        {
            bool returnVal = false;
            a_minSize.Width = a_fe.MinWidth;
            a_minSize.Height = a_fe.MinHeight;
            a_maxSize.Width = a_fe.MaxWidth;
            a_maxSize.Height = a_fe.MaxHeight;
            if (a_fe.MinWidth != double.NaN && a_fe.MinWidth > 0 && a_fe.MinWidth > a_size.Width)
            {
                a_size.Width = a_fe.MinWidth;
                returnVal = true;
            }
            if (a_fe.MinHeight != double.NaN && a_fe.MinHeight > 0 && a_fe.MinHeight > a_size.Height)
            {
                a_size.Height = a_fe.MinHeight;
                returnVal = true;
            }
            // Maximums are applied after minimums, so when an element's max is below its min, the
            // max wins.
            if (a_fe.MaxWidth != double.NaN && !double.IsInfinity(a_fe.MaxWidth) && a_fe.MaxWidth < a_size.Width)
            {
                a_size.Width = a_fe.MaxWidth;
                returnVal = true;
            }
            if (a_fe.MaxHeight != double.NaN && !double.IsInfinity(a_fe.MaxHeight) && a_fe.MaxHeight < a_size.Height)
            {
                a_size.Height = a_fe.MaxHeight;
                returnVal = true;
            }
            return returnVal;
        }
    }
}
