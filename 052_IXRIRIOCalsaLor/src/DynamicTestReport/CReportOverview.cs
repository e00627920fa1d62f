/*
 * Builds a WPF strip that shows one column per report: a number button, a test-status icon, a
 * write-protection checkbox and a diagram indicator, with a label column on each side. createView
 * must run first. It creates the wrap panel and, for each entry in the parent's reports, one empty
 * stack panel, one button and one checkbox, kept in parallel lists that are indexed by report
 * position. updateOverview then refills every column from a report collection, using the parent's
 * current index, active reports and busy flags. A click is turned back into a report index by its
 * position in the list and passed to the parent as a read or write-protection request.
 */
using IXRIRIO.CommonWPFControls;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace IXRIRIO.CalsaLor.DynamicTestReport
{
    internal class CReportOverview
    {
        /// <summary>
        /// m_stackPanelList, m_reportButtonList and m_reportWriteProtectionButtonList are parallel
        /// lists: entry i in each belongs to report i. They are filled only in createView.
        /// </summary>
        private WrapPanel m_wrapPanel;
        private string m_strResourcePath;
        private List<Button> m_reportButtonList;
        private List<CheckBox> m_reportWriteProtectionButtonList;
        private List<StackPanel> m_stackPanelList;
        /// <summary>
        /// The parent supplies the reports, current index, active reports and busy flags, and it
        /// receives the read and write-protection requests.
        /// </summary>
        private IReportOverview m_parentSif;

        /// <summary>
        /// This is null until createView has run.
        /// </summary>
        public UIElement MainUIElement => m_wrapPanel;

        #region ctor
        public CReportOverview(IReportOverview a_parentSif, string a_strResourcePath)
        {
            m_strResourcePath = a_strResourcePath;
            m_parentSif = a_parentSif;
        }

        /// <summary>
        /// This must be called before updateOverview, because it creates the lists that
        /// updateOverview indexes. The per-report columns stay empty here; their button and
        /// checkbox are only added to them by updateOverview.
        /// </summary>
        internal FrameworkElement createView()
        {
            m_wrapPanel = new();
            m_wrapPanel.Orientation = Orientation.Horizontal;

            StackPanel firstStackPanel = new StackPanel();
            firstStackPanel.Orientation = Orientation.Vertical;
            // The rows are number, status, lock and attribute. They line up with each report
            // column's rows: button, status image, checkbox and diagram image.
            firstStackPanel.Children.Add(createText(CStaticLanguage.rm.getString("strReportOverview_TestNumber"), HorizontalAlignment.Right, Brushes.Black, true));
            firstStackPanel.Children.Add(createText(CStaticLanguage.rm.getString("strReportOverview_TestStatus"), HorizontalAlignment.Right, Brushes.Black, true));
            Image imageLock = createImage("Lock.xaml");
            imageLock.HorizontalAlignment = HorizontalAlignment.Right;
            firstStackPanel.Children.Add(imageLock);
            firstStackPanel.Children.Add(createText(CStaticLanguage.rm.getString("strReportOverview_TestAttribute"), HorizontalAlignment.Right, Brushes.Black, true));

            m_wrapPanel.Children.Add(firstStackPanel);

            m_stackPanelList = new List<StackPanel>();
            m_reportButtonList = new List<Button>();
            m_reportWriteProtectionButtonList = new List<CheckBox>();
            
            // The number of columns is fixed here. A later updateOverview call with more reports
            // than this would index past the end of the lists.
            for (int i = 0; i < m_parentSif.reports.Count; i++)
            {
                StackPanel verticalStackPanel = new StackPanel();
                m_stackPanelList.Add(verticalStackPanel);
                m_wrapPanel.Children.Add(verticalStackPanel);

                // The tooltip starts as the label followed by the index, for example index 3 gives
                // the label plus "3". updateOverview rebuilds it on every call.
                Button newButton = new Button
                {
                    Name = "ReportButton" + i,
                    ToolTip = CStaticLanguage.rm.getString("strReportOverview_TestNumber") + i,
                    Padding = new Thickness(0)
                };
                newButton.Click += reportButton_Click;
                m_reportButtonList.Add(newButton);

                CheckBox newCheckbox = new CheckBox
                {
                    Name = "ReportWriteProtectionButton" + i,
                    Padding = new Thickness(0),
                    Margin = new Thickness(2),
                };
                // This lets the write-protection or error tooltip show even while the checkbox is
                // disabled, for example when the report has no diagram.
                newCheckbox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                newCheckbox.HorizontalAlignment = HorizontalAlignment.Center;
                newCheckbox.Click += WriteProtectionButton_Click;
                m_reportWriteProtectionButtonList.Add(newCheckbox);
            }
            // A mirrored, left-aligned label column ends the strip, so labels stay readable next
            // to the last columns.
            StackPanel lastStackPanel = new StackPanel();
            lastStackPanel.Orientation = Orientation.Vertical;
            lastStackPanel.Children.Add(createText(CStaticLanguage.rm.getString("strReportOverview_TestNumber"), HorizontalAlignment.Left, Brushes.Black, true));
            lastStackPanel.Children.Add(createText(CStaticLanguage.rm.getString("strReportOverview_TestStatus"), HorizontalAlignment.Left, Brushes.Black, true));
            Image lastImageLock = createImage("Lock.xaml");
            lastImageLock.HorizontalAlignment = HorizontalAlignment.Left;
            lastStackPanel.Children.Add(lastImageLock);
            lastStackPanel.Children.Add(createText(CStaticLanguage.rm.getString("strReportOverview_TestAttribute"), HorizontalAlignment.Left, Brushes.Black, true));

            m_wrapPanel.Children.Add(lastStackPanel);
            return m_wrapPanel;
        }

        /// <summary>
        /// The column for report n is redrawn from a_reports in enumeration order. The collection
        /// should match the one used by createView, because item n is drawn into column n.
        /// </summary>
        public void updateOverview(ObservableCollection<CReportData> a_reports)
        {
            int nCount = 0;
            foreach (CReportData report in a_reports)
            {
                StackPanel currentStackPanel = m_stackPanelList[nCount];
                // Clearing detaches the button and checkbox added on the previous call. Without
                // it, adding them again would fail, because a WPF element can have only one
                // parent.
                currentStackPanel.Children.Clear();
                currentStackPanel.Background = null;
                currentStackPanel.Orientation = Orientation.Vertical;

                // Gray is the default. Valid reports and the current report get cyan. Only the
                // current report gets an orange second stop.
                Color color = Colors.LightGray;
                Color lastTestColor = Colors.LightGray;

                m_reportButtonList[nCount].BorderBrush = Brushes.LightGray;
                m_reportButtonList[nCount].ToolTip = CStaticLanguage.rm.getString("strReportOverview_TestNumber") + nCount;

                if (report.getIsValid())
                {
                    color = Colors.LightCyan;
                    m_reportButtonList[nCount].ToolTip += ", " + CStaticLanguage.rm.getString("strReportOverview_TestValid");
                }
                else
                {
                    m_reportButtonList[nCount].ToolTip += ", " + CStaticLanguage.rm.getString("strReportOverview_TestInvalid");
                }
                if (report.getIsReference())
                {
                    // Reference reports show their number in red. The number is bold only when the
                    // report is valid.
                    m_reportButtonList[nCount].Content = createText(nCount.ToString(), HorizontalAlignment.Center, Brushes.Red, report.getIsValid());
                    m_reportButtonList[nCount].ToolTip += ", " + CStaticLanguage.rm.getString("strReportOverview_TestReference");
                }
                else
                {
                    m_reportButtonList[nCount].Content = createText(nCount.ToString(), HorizontalAlignment.Center, Brushes.Black, report.getIsValid());
                }
                if (nCount == m_parentSif.currentReportIndex)
                {
                    color = Colors.LightCyan;
                    lastTestColor = Colors.Orange;
                    m_reportButtonList[nCount].ToolTip += ", " + CStaticLanguage.rm.getString("strReportOverview_TestLast");
                }

                // The 90-degree gradient runs from top to bottom. An invalid report that is not
                // current is flat gray. A valid one that is not current fades from cyan to gray.
                // The current report fades from cyan to orange.
                m_reportButtonList[nCount].Background = new LinearGradientBrush(color, lastTestColor, 90);
                // This also re-enables a button that reportButton_Click disabled, once the parent
                // is no longer reading or writing.
                m_reportButtonList[nCount].IsEnabled = !m_parentSif.readingReportData && !m_parentSif.writingWriteProtection;

                // A black border marks reports that the parent lists as active. The others keep
                // the gray border set above.
                foreach (int nReport in m_parentSif.activeReports)
                {
                    if (nReport == nCount)
                    {
                        m_reportButtonList[nCount].BorderBrush = Brushes.Black;
                    }
                }
                currentStackPanel.Children.Add(m_reportButtonList[nCount]);

                Image imageStatus;

                // The raw status is mapped to an icon. 0 and 255 show passive. 1 and 2020 show ok.
                // Any other value shows critical. The ok and critical icons are faded to 25%
                // opacity for invalid reports; the passive icon never is.
                switch (report.getRawIntValue(report.testStatusID))
                {
                    case 0:
                    case 255:
                        imageStatus = createImage("status_passiv.xaml");
                        break;
                    case 1:
                    case 2020:
                        imageStatus = createImage("status_ok.xaml");
                        if (!report.getIsValid())
                            imageStatus.Opacity = 0.25;
                        break;
                    default:
                        imageStatus = createImage("status_critic.xaml");
                        if (!report.getIsValid())
                            imageStatus.Opacity = 0.25;
                        break;
                }

                imageStatus.ToolTip = report.getFormatedProcessedValue(report.testStatusID);
                currentStackPanel.Children.Add(imageStatus);

                //Write Protection Symbol
                string sToolTipText = "";
                // The tooltip joins the write-protection text and the error text. A protected
                // report with error "E" gets the protection text, then ", E", and a red border.
                m_reportWriteProtectionButtonList[nCount].BorderBrush = Brushes.Black;

                if (report.getIsWriteProtected())
                {
                    sToolTipText = CStaticLanguage.rm.getString("strReportOverview_ToolTipWriteProtected");
                }
                if (report.errorText != "")
                {
                    if (sToolTipText != "")
                        sToolTipText += ", ";
                    sToolTipText += report.errorText;
                    m_reportWriteProtectionButtonList[nCount].BorderBrush = Brushes.Red;
                }
                if (sToolTipText != "")
                {
                    m_reportWriteProtectionButtonList[nCount].ToolTip = sToolTipText;
                }
                else
                {
                    m_reportWriteProtectionButtonList[nCount].ToolTip = null;
                }
                // Setting IsChecked here overwrites the toggle WPF made on click, so the box shows
                // the report's state, not the last click.
                m_reportWriteProtectionButtonList[nCount].IsChecked = report.getIsWriteProtected();

                // With no diagram the checkbox is always disabled, whatever the busy flags say.
                if (report.diagram == null)
                {
                    m_reportWriteProtectionButtonList[nCount].IsEnabled = false;
                }
                else
                {
                    m_reportWriteProtectionButtonList[nCount].IsEnabled = !m_parentSif.readingReportData && !m_parentSif.writingWriteProtection;
                    m_reportWriteProtectionButtonList[nCount].Effect = null;
                }
                currentStackPanel.Children.Add(m_reportWriteProtectionButtonList[nCount]);

                if (report.diagram != null)
                {
                  Image imageDiagram = createImage("line-chart_32.png");
                    imageDiagram.ToolTip = CStaticLanguage.rm.getString("strReportOverview_ToolTipHasDiagram");
                    currentStackPanel.Children.Add(imageDiagram);
                }
                else
                {
                    // The passive image fills the diagram row so every column keeps the same row
                    // layout.
                    Image imageDiagram = createImage("status_passiv.xaml");
                    currentStackPanel.Children.Add(imageDiagram);
                }

                nCount++;
            }
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// The button's position in m_reportButtonList gives the report index. It is disabled at
        /// once so repeated clicks are blocked until updateOverview re-enables it. The parent
        /// learns the last active report before the read is requested.
        /// </summary>
        private void reportButton_Click(object sender, RoutedEventArgs e)
        {
            int nCount = 0;
            foreach (Button button in m_reportButtonList)
            {
                if (button == sender)
                {
                    button.IsEnabled = false;
                    m_parentSif.setLastActiveReport(nCount);
                    m_parentSif.requestReadReport(nCount);
                    break;
                }
                nCount++;
            }
        }

        /// <summary>
        /// Works like reportButton_Click, matching by position in the checkbox list. updateOverview
        /// later sets IsChecked and IsEnabled again from the report.
        /// </summary>
        private void WriteProtectionButton_Click(object sender, RoutedEventArgs e)
        {
            int nCount = 0;
            foreach (CheckBox checkBox in m_reportWriteProtectionButtonList)
            {
                if (checkBox == sender)
                {
                    checkBox.IsEnabled = false;
                    m_parentSif.requestWriteProtection(nCount);
                    break;
                }
                nCount++;
            }

        }
        
        /// <summary>
        /// Loads the icon through the shared icon manager from this instance's resource path. The
        /// size is capped at 16 by 16 so the different icons line up in the columns.
        /// </summary>
        private Image createImage(string a_strImage)
        {
            Image image = new Image();
            image.Source = CIconManager.getImage(a_strImage, m_strResourcePath);
            image.Margin = new Thickness(2);

            image.MaxWidth = 16;
            image.MaxHeight = 16;
            return image;
        }

        /// <summary>
        /// Static helper that builds every label and button number. Bold is applied only when
        /// requested; otherwise the default weight stays.
        /// </summary>
        private static TextBlock createText(string a_strText, HorizontalAlignment a_HorizontalAlignement, Brush a_brush, bool a_bBold = false)
        {
            TextBlock text = new TextBlock();
            text.Text = a_strText;
            text.HorizontalAlignment = a_HorizontalAlignement;
            text.Margin = new Thickness(2);
            if (a_bBold)
                text.FontWeight = FontWeights.Bold;
            text.Foreground = a_brush;
            return text;
        }
        #endregion
    }
}
