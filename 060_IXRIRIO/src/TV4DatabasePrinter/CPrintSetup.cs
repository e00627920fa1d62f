namespace IXRIRIO.TV4DatabasePrinter;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Documents;
using System.Diagnostics;
using System.Threading;
using System.Windows.Threading;
using System.Drawing.Printing;
using System.Printing;
using System.Globalization;

#region über PrintDialog
/* ########################################################################################
  something like a preview/print dialog
  which refers to print data
  
   #######################################################################################*/
#endregion
public partial class CPrintSetup : Window
{
  #region private Variables: 
  private CPrintDataObject m_PrintDaten;      //holds the data to print
  private bool m_bPreviewRequested = true;    //flag that is set in order to request a preview
  private PageSettings m_pageSet;             //page settings to print
  private DocViewerStates m_dvState;          //state instance variable
  private bool m_PrintingEnabled;
  private bool m_bPrintActive;
  private int m_iProgressMode;                //which part of progressbar is to be used 1..4
  private double m_fLastProgressPartValue;    //last value inside the current part
  private double m_fLastProgressValue;        //last value, max of PartValue
  private bool m_bLoadCompleted;              //load routine is done, avoid changes while preview calc is running
  private bool m_bCloseRequested;             //true, if close was requested and calc is running, at the end of the calc, close will be forced
  private bool m_bCalcRunning;                //true, if CalcPreview() owns the thread
  private bool m__bStopRequested;             //true, if Stop() was requested, CalcPreview() should return as soon as possible
  private bool m_bPreviewFinished;            //true when CalcPreview() is done with its current setup, set false if something changed
  #endregion
  #region DocViewerStates
  private enum DocViewerStates
  {
    ZOOM = 0,
    FITPAGE = 1,
    FITWIDTH = 2,
    FITHEIGHT = 3,
    MOREPAGES = 4,
  }
  #endregion
  public delegate void GetPageCompletedEventHandler(object sender, GetPageCompletedEventArgs e);
  #region CPrintSetup() - constructor
  public CPrintSetup(CPrintDataObject a_PrintDaten)
  {
    this.m_PrintDaten = a_PrintDaten;
    this.m_PrintDaten.SetupDialog = this;
    if (Application.Current != null)
      this.Icon = Application.Current.MainWindow.Icon;
    InitializeComponent();
    DataContext = m_PrintDaten;
  }
  #endregion
  #region PrintDialog_Loaded(...)
  private void PrintDialog_Loaded(object sender, RoutedEventArgs e)
  {
    if (m_PrintDaten == null)
    {
      DialogResult = false;
      Close();
    }
    InitControls();
    LoadCheckboxes();
    m_pageSet = m_PrintDaten.PageSettings;
    m_ctrlDocumentViewer.Document = m_PrintDaten.FixedDocument;
    comboBox1.Items.Clear();
    string currentPrinters = m_PrintDaten.PrinterName;
    int iPrinters = -1;             // count added printers
    int iSelected = -1;             //index of printer in use 
    foreach (string sPrinter in m_PrintDaten.GetPrinterList())
    {
      iPrinters++;
      comboBox1.Items.Add(sPrinter);
      if (sPrinter == currentPrinters)
        iSelected = iPrinters;
    }
    if (comboBox1.Items.Count == 0)
    {
      MessageBox.Show(PrintData.Translate("Tv4Print.ErrorNoPrinter"), PrintData.Translate("TV4Print.Setup_DlgTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
      Close();
    }
    if (iSelected < 0)
    {
      iSelected = 0;
      comboBox1.SelectedIndex = iSelected;
      string PrinterName = (string)comboBox1.SelectedValue;
      m_pageSet.PrinterSettings.PrinterName = PrinterName;
    }
    else
    {
      comboBox1.SelectedIndex = iSelected;
    }
    m_bPreviewRequested = true;
    m_bLoadCompleted = true;
    Activate();
  }
  #endregion
  #region Window Activated
  private void PrintDialog_Activated(object sender, System.EventArgs e)
  {
    Stopwatch watch = new Stopwatch();
    watch.Start();
    while (this.m_bPreviewRequested)
    {
      SubstDoEvents();
      if (watch.ElapsedMilliseconds > 5000)
      {
        CalcPreview();
        return;
      }
      else if (m_bLoadCompleted && m_bPreviewRequested)
      {
        CalcPreview();
        break;
      }
      watch.Stop();
    }
  }
  #endregion
  #region InitControls() - initializes the controls
  /**
   * methode: InitControls().<br>
   * 
   * <p><b>Beschreibung:</b><br>
   * initializes all controls and sets the right button symbols.
   * </p>
   * 
   * <p><b>Bemerkung(en):</b>
   * <ul>
   * <li>none
   * </ul>
   * </p>
   *
   * @param none
   **/

  private void InitControls()
  {
    Title = PrintData.Translate("TV4Print.Setup_DlgTitle");
    this.m_ctrlBtnPageSetup.Content = PrintData.Translate("m_ctrlTV4Print.Setup_PageSetup");
    this.m_ctrlGroupSelect.Header = PrintData.Translate("m_ctrlTV4Print.Setup_GrpSelect");
    this.m_ctrlGroupPrinter.Header = PrintData.Translate("m_ctrlTV4Print.Setup_GrpPrinter");
    this.m_ctrlGroupRange.Header = PrintData.Translate("m_ctrlTV4Print.Setup_GrpRange");
    this.m_ctrlCbCustomerData.Content = PrintData.Translate("m_ctrlTV4Print.Setup_CbCustomerData"); // customer data
    this.m_ctrlCbContent.Content = PrintData.Translate("m_ctrlTV4Print.Setup_CbContent");        // Table of content
    this.m_ctrlCbComments.Content = PrintData.Translate("m_ctrlTV4Print.Setup_CbComments");        // comments
    this.m_ctrlCbGraphics.Content = PrintData.Translate("m_ctrlTV4Print.Setup_CbGraphics");        // graphics
    this.m_ctrlRbAllPages.Content = PrintData.Translate("m_ctrlTV4Print.Setup_RbAlles");
    this.m_ctrlRbRange.Content = PrintData.Translate("m_ctrlTV4Print.Setup_RbAuswahl");
    this.m_ctrlLbFrom.Content = PrintData.Translate("m_ctrlTV4Print.Setup_LbVon");
    this.m_ctrlLbTo.Content = PrintData.Translate("m_ctrlTV4Print.Setup_LbBis");
    this.m_ctrlBtnPrint.ToolTip = PrintData.Translate("TV4Print.TTip.m_ctrlBtnPrint");
    this.m_ctrlBtnZoomIn.ToolTip = PrintData.Translate("TV4Print.TTip.m_ctrlBtnZoomIn");
    this.m_ctrlBtnZoomOut.ToolTip = PrintData.Translate("TV4Print.TTip.m_ctrlBtnZoomOut");
    this.m_ctrlBtnPage.ToolTip = PrintData.Translate("TV4Print.TTip.m_ctrlBtnPage");
    this.m_ctrlBtnWidth.ToolTip = PrintData.Translate("TV4Print.TTip.m_ctrlBtnWidth");
    this.m_ctrlBtnHeight.ToolTip = PrintData.Translate("TV4Print.TTip.m_ctrlBtnHeight");
    this.m_ctrlBtn2Pages.ToolTip = PrintData.Translate("TV4Print.TTip.m_ctrlBtn2Pages");
    if (PrintData.PrintType != CPrintDataObject.PrintTypes.MultiplePages)
      m_ctrlGroupSelect.Visibility = Visibility.Collapsed;
    m_ctrlProgressBar.Height = 24;
  }
  #endregion
  #region PrintData - Property
  /**
  * Property: PrintData<br>
  * 
  * <p><b>Beschreibung:</b><br>
  * <p>returns an instance of CPrintDataObject created before in constructor</p>
  * </p>
  * 
  * <p><b>Bemerkung(en):</b>
  * <ul>
  * <li>-none-
  * </ul>
  * </p>
  * 
  * @param -
  * @return CPrintDataObject - instance
  */
  public CPrintDataObject PrintData
  {
    get { return m_PrintDaten; }
  }
  #endregion
  #region LoadCheckboxes() / SaveCheckboxes()
  private bool LoadCheckboxes()
  {
    if (PrintData == null)
      return false;
    m_ctrlCbCustomerData.IsChecked = (PrintData.ChkKundendaten);
    m_ctrlCbContent.IsChecked = (PrintData.ChkInhaltsverzeichnis);
    m_ctrlCbComments.IsChecked = (PrintData.ChkKommentare);
    m_ctrlCbGraphics.IsChecked = (PrintData.ChkGrafiken);
    return true;
  }
  private bool SaveSettings()
  {
    bool bModified = SaveCheckboxes();
    m_PrintDaten.PageSettings = m_pageSet;
    m_PrintDaten.PrinterSettings = m_pageSet.PrinterSettings;
    return bModified;
  }
  private bool SaveCheckboxes()
  {
    bool bRetVal = false;
    if (PrintData.ChkKundendaten != ToBool(m_ctrlCbCustomerData.IsChecked))
      bRetVal = true;
    if (PrintData.ChkInhaltsverzeichnis != ToBool(m_ctrlCbContent.IsChecked))
      bRetVal = true;
    if (PrintData.ChkKommentare != ToBool(m_ctrlCbComments.IsChecked))
      bRetVal = true;
    if (PrintData.ChkGrafiken != ToBool(m_ctrlCbGraphics.IsChecked))
      bRetVal = true;
    PrintData.ChkKundendaten = ToBool(m_ctrlCbCustomerData.IsChecked);
    PrintData.ChkInhaltsverzeichnis = ToBool(m_ctrlCbContent.IsChecked);
    PrintData.ChkKommentare = ToBool(m_ctrlCbComments.IsChecked);
    PrintData.ChkGrafiken = ToBool(m_ctrlCbGraphics.IsChecked);
    return bRetVal;
  }
  #endregion
  #region Click PageSetup-Button
  private void m_ctrlBtnPageSetup_Click(object sender, RoutedEventArgs e)
  {
    System.Windows.Forms.PageSetupDialog pageDialog = new System.Windows.Forms.PageSetupDialog();
    pageDialog.Document = m_PrintDaten.printDocument;
    pageDialog.PageSettings = (PageSettings)m_pageSet.Clone();
    pageDialog.PrinterSettings = (PrinterSettings)m_pageSet.PrinterSettings.Clone();
    Margins margins = (Margins)m_pageSet.Margins.Clone();
    if (RegionInfo.CurrentRegion.IsMetric)
    {
      int iTop = (int)(pageDialog.PageSettings.Margins.Top * 25.4 + 0.5);
      int iBottom = (int)(pageDialog.PageSettings.Margins.Bottom * 25.4 + 0.5);
      int iLeft = (int)(pageDialog.PageSettings.Margins.Left * 25.4 + 0.5);
      int iRight = (int)(pageDialog.PageSettings.Margins.Right * 25.4 + 0.5);
      pageDialog.PageSettings.Margins.Top = (int)(iTop / 10 + 0.099);
      pageDialog.PageSettings.Margins.Bottom = (int)(iBottom / 10 + 0.099);
      pageDialog.PageSettings.Margins.Left = (int)(iLeft / 10 + 0.099);
      pageDialog.PageSettings.Margins.Right = (int)(iRight / 10 + 0.099);
    }
    System.Windows.Forms.DialogResult result = pageDialog.ShowDialog();
    if (result == System.Windows.Forms.DialogResult.OK)
    {
      bool bChanged = false;                             //flag that indicates changed page settings
      bool bPrinterIsChanged = !PrUtils.CPrintUtils.EqualPageSettings(m_pageSet, pageDialog.PageSettings);    // compares page setting object 
      bChanged = bPrinterIsChanged;
      bPrinterIsChanged = !PrUtils.CPrintUtils.EqualPrinterSettings(m_pageSet.PrinterSettings, pageDialog.PrinterSettings);   // compares printer setting objects
      comboBox1.SelectedValue = pageDialog.PrinterSettings.PrinterName;
      bChanged |= bPrinterIsChanged;
      if (bChanged)
      {
        m_pageSet = pageDialog.PageSettings;
        m_pageSet.PrinterSettings = pageDialog.PrinterSettings;
        RequestStop();
        if (!m_bCalcRunning)
        {
          m_bPreviewFinished = false;
          CalcPreview();
        }
        else
        {
          StopRequested = true;
          m_bPreviewRequested = true;
          m_bPreviewFinished = false;
        }
      }
    }
    else
    {
      m_pageSet.Margins = margins;
    }
  }
  #endregion
  #region comboBox1_SelectionChanged()
  private void comboBox1_SelectionChanged(object sender, SelectionChangedEventArgs e)
  {
    if (!m_bLoadCompleted)       //avoid unwanted event in initializing - return if not yet loaded
      return;
    string PrinterName = (string)comboBox1.SelectedValue;
    if ((m_pageSet.PrinterSettings.PrinterName == PrinterName) && m_bPreviewFinished)
      return;
    m_pageSet.PrinterSettings.PrinterName = PrinterName;
    RequestStop();
    if (!m_bCalcRunning)
    {
      m_bPreviewFinished = false;
      CalcPreview();
    }
    else
    {
      StopRequested = true;
      m_bPreviewRequested = true;
      m_bPreviewFinished = false;
    }
  }
  #endregion
  #region CalcPreview - main routine to build pages for preview
  /**
   *  CalcPreview() <br>
   *  
   * <p><b>Beschreibung:</b><br>
   * calculates a preview in respect to the current page setup
   * </p>
   * 
   * <p><b>Bemerkung(en):</b>
   * <ul>
   * <li>-None-
   * </ul>
   * </p>
   * 
   * @param - None -
   */
  private void CalcPreview()
  {
    while (!m_bPreviewFinished)  //loop until set
    {
      HideControl(m_ctrlGroupRange);
      SaveSettings();
      m_bCalcRunning = true;
      PrintData.Rebuild();
      DisableDocumentViewer();
      m_bPreviewRequested = false;  //delete request flag
      this.progressValue = 0;
      progressMode = 1;
      progressShow();
      SubstDoEvents();
      m_PrintDaten.BuildPages();
      EnableDocumentViewer();
      progressHide();
      if (m_bCloseRequested)
      {
        StopRequested = false;
        m_bCalcRunning = false;
        Close();
      }
      if (!StopRequested)
      {
        EnableDocumentViewer();
        m_bCalcRunning = false;
        m_bPreviewFinished = true;
        if (m_PrintDaten.maxSeiten > 1)
        {
          m_ctrlTV4Print_TbFrom.Text = "1";
          m_ctrlTV4Print_TbTo.Text = m_PrintDaten.maxSeiten.ToString();
          ShowControl(m_ctrlGroupRange);
        }
      }
      else
      {
        m_bCalcRunning = false;
        StopRequested = false;
      }
    }
  }
  #endregion
  #region PreviewKeyDown - intercepting keys
  private void PrintDialog_PreviewKeyDown(object sender, KeyEventArgs e)
  {
    if (e.Key == Key.Escape)
    {
      m_ctrlBtnClose_Click(sender, e);
      return;
    }
    if (m_ctrlDocumentViewer.IsEnabled)
      switch (e.Key)
      {
        case Key.PageDown: m_ctrlDocumentViewer.NextPage(); break;
        case Key.PageUp: m_ctrlDocumentViewer.PreviousPage(); break;
        case Key.Home: m_ctrlDocumentViewer.FirstPage(); break;
        case Key.End: m_ctrlDocumentViewer.LastPage(); break;
      }
  }
  #endregion
  #region Window Size-Changed
  private void PrintDialog_SizeChanged(object sender, SizeChangedEventArgs e)
  {
    if (!m_PrintDaten.PrintDirectly)
      SetDocViewerState(m_dvState);
  }
  #endregion
  #region Closing
  private void PrintDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
  {
    if (m_bPrintActive)
    {
      e.Cancel = true;
      return;
    }
    if (!m_bCalcRunning)
      return;
    m_bCloseRequested = true;
    RequestStop();
    e.Cancel = true;
  }
  #endregion
  #region ExecutedPrint - the print command (Strg+p)
  private void ExecutedPrint(object sender, ExecutedRoutedEventArgs e)
  {
    try
    {
      m_PrintingEnabled = true;
      int iFrom = m_PrintDaten.iPrintFromPage;
      int iTo = m_PrintDaten.iPrintToPage;
      if (ToBool(this.m_ctrlRbAllPages.IsChecked))
      {
        int x = m_PrintDaten.maxSeiten;
      }
      if ((PrintData.fullPageList != null) && (PrintData.fullPageList.Count > 0))
      {
        m_iProgressMode = 0;
        m_ctrlProgressBar.Value = 0;
        m_ctrlProgressBar.Visibility = Visibility.Visible;
        m_bPrintActive = true;
        EnableDialog(false);
        this.m_PrintDaten.PrintPages();
        m_bPrintActive = false;
        EnableDialog(true);
        m_ctrlProgressBar.Value = 0;
        m_ctrlProgressBar.Visibility = Visibility.Hidden;
      }
    }
    catch (SystemException se)
    {
      string sMessage = se.Message;
      m_bPrintActive = false;
      EnableDialog(true);
      m_ctrlProgressBar.Value = 0;
      m_ctrlProgressBar.Visibility = Visibility.Hidden;
      MessageBox.Show(sMessage, PrintData.Translate("TV4Print.Setup_DlgTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
    }
  }
  #endregion
  #region Buttons Zoom-In / Zoom-Out / Zoom100%
  private void m_ctrlBtnZoomIn_Click(object sender, RoutedEventArgs e)
  {
    m_dvState = DocViewerStates.ZOOM;
    m_ctrlDocumentViewer.Zoom = m_ctrlDocumentViewer.Zoom * 1.25;
  }
  private void m_ctrlBtnZoomOut_Click(object sender, RoutedEventArgs e)
  {
    m_dvState = DocViewerStates.ZOOM;
    m_ctrlDocumentViewer.Zoom = m_ctrlDocumentViewer.Zoom * 0.75;
  }
  private void m_ctrlBtnZoom11_Click(object sender, RoutedEventArgs e)
  {
    m_dvState = DocViewerStates.ZOOM;
    m_ctrlDocumentViewer.Zoom = 100.0;
  }
  #endregion
  #region Buttons Best Fit
  private void m_ctrlBtnPage_Click(object sender, RoutedEventArgs e)
  {
    SetDocViewerState(DocViewerStates.FITPAGE);
  }
  private void m_ctrlBtnWidth_Click(object sender, RoutedEventArgs e)
  {
    SetDocViewerState(DocViewerStates.FITWIDTH);
  }
  private void m_ctrlBtnHeight_Click(object sender, RoutedEventArgs e)
  {
    SetDocViewerState(DocViewerStates.FITHEIGHT);
  }
  private void m_ctrlBtn2Pages_Click(object sender, RoutedEventArgs e)
  {
    SetDocViewerState(DocViewerStates.MOREPAGES);
  }
  #endregion
  private void GetPageCompletedHandler(object sender, RoutedEventArgs e)
  {
  }
  #region Copy-Command (Grayed)
  private void ExecutedCopy(object sender, CanExecuteRoutedEventArgs e)
  {
    e.CanExecute = false;
  }
  #endregion
  #region Stop-Property
  public bool Stop
  {
    get
    {
      return !m_bCalcRunning;
    }
  }
  #endregion
  #region events on bottom 
  private void m_ctrlBtnClose_Click(object sender, RoutedEventArgs e)
  {
    SaveCheckboxes();
    this.DialogResult = true;
    Close();
  }

  private void m_ctrlCheckBox1_Click(object sender, RoutedEventArgs e)
  {
    CheckBoxChanged();
  }
  private void m_ctrlCheckBox2_Click(object sender, RoutedEventArgs e)
  {
    CheckBoxChanged();
  }
  private void m_ctrlCheckBox3_Click(object sender, RoutedEventArgs e)
  {
    CheckBoxChanged();
  }
  private void m_ctrlCheckBox4_Click(object sender, RoutedEventArgs e)
  {
    CheckBoxChanged();
  }

  private void m_ctrlBtnPrint_Click(object sender, RoutedEventArgs e)
  {
    ExecutedPrint(sender, null);
  }
  #endregion events on bottom 
  #region Progress - Properties und Methoden
  //The problem is 4 step progress
  /// <summary>die Progressbar sichtbar setzen</summary>
  internal void progressShow() { this.m_ctrlProgressBar.Visibility = Visibility.Visible; }
  /// <summary>die Progressbar wieder unsichtbar setzen</summary>
  internal void progressHide() { this.m_ctrlProgressBar.Visibility = Visibility.Hidden; }
  /// <summary>Progressbar wird je nach ProgressMode vierstufig gesetzt. 
  /// fLastPartValue ist der letzte Wert innerhalb der Teilmenge
  /// fLastValue ist nur informativ zu haben... ergibt sich aus partValue und progressMode
  /// </summary>
  /// <param name="a_iValue">Wert im Bereich der aktuellen Progressbarhöhe</param>
  internal double progressValue
  {
    set {
      if (this.StopRequested)
      {
        m_bCalcRunning = false;
        SubstDoEvents();
        return;
      }
      if ((value < m_fLastProgressPartValue) && (progressMode == 1))
        progressMode = 2;
      m_fLastProgressPartValue = value;
      if (value > this.m_ctrlProgressBar.Maximum)
        value = this.m_ctrlProgressBar.Maximum;
      double fPartValue;
      switch (progressMode)
      {
        case 1: fPartValue = ((value / 4) + ((progressMode - 1) * (25))); break;   //Werte 000..024
        case 2: fPartValue = ((value / 4) + ((progressMode - 1) * (25))); break;   //Werte 025..049
        case 3: fPartValue = ((value / 4) + ((progressMode - 1) * (25))); break;   //Werte 050..074
        case 4: fPartValue = ((value / 4) + ((progressMode - 1) * (25))); break;   //Werte 075..100
        default: fPartValue = value; break;
      }
      m_fLastProgressValue = fPartValue;   //Wert merken, nur informativ
      if (fPartValue > this.m_ctrlProgressBar.Maximum)
        this.m_ctrlProgressBar.Value = this.m_ctrlProgressBar.Maximum;
      else if (value < this.m_ctrlProgressBar.Minimum)
        this.m_ctrlProgressBar.Value = this.m_ctrlProgressBar.Minimum;
      else
        this.m_ctrlProgressBar.Value = fPartValue;
      SubstDoEvents();
    }
    get
    {
      return this.m_ctrlProgressBar.Value;
    }
  }
  /// <summary>Stages of the progress bar (progressMode): 3 while the pages are written, 4 while they are combined for the preview.</summary>
  internal static class ePrintMode
  {
    internal const int cPrintModePrint = 3;
    internal const int cPrintModePreview = 4;
  }
  internal int progressMode
  {
    get
    {
      return this.m_iProgressMode;
    }
    set
    {
      this.m_iProgressMode = value;
    }
  }
  #endregion Properties und Methoden für Progress
  //enables/disables the toolbar button
  internal void EnableToolbar(bool a_bValue)
  {
    m_ctrlToolBarDoc.IsEnabled = a_bValue;
    foreach (object item in m_ctrlToolBarDoc.Items)
    {
      if (item is Button)
        ((Button)item).IsEnabled = a_bValue;
    }
  }
  #region PrintingEnabled - Property
  /**
   *  Property: PrintingEnabled<br>
   *  
   * <p><b>Beschreibung:</b><br>
   * ...darf gedruckt werden...
   * </p>
   * 
   * <p><b>Bemerkung(en):</b>
   * <ul>
   * <li>- None -
   * </ul>
   * </p>
   * 
   * @param - None -
   */
  public bool PrintingEnabled
  {
    get
    {
      return m_PrintingEnabled;
    }
    set
    {
      m_PrintingEnabled = value;
    }
  }
  #endregion
  #region SetDocViewerState
  private void SetDocViewerState(DocViewerStates a_newState)
  {
    switch (a_newState)
    {
      case DocViewerStates.FITPAGE:
        if (this.m_pageSet == null) return;
        if (m_PrintDaten.Landscape)
          this.m_ctrlDocumentViewer.FitToWidth();
        else
          this.m_ctrlDocumentViewer.FitToHeight();
        break;
      case DocViewerStates.FITWIDTH:
        if (this.m_pageSet == null) return;
        this.m_ctrlDocumentViewer.FitToWidth();
        break;
      case DocViewerStates.FITHEIGHT:
        if (this.m_pageSet == null) return;
        this.m_ctrlDocumentViewer.FitToHeight();
        break;
      case DocViewerStates.MOREPAGES:
        m_ctrlDocumentViewer.FitToMaxPagesAcross(2);
        break;
      case DocViewerStates.ZOOM:
        break;
      default:
        return;
    }
    m_dvState = a_newState;
  }
  #endregion
  private void m_ctrlBtn_AbortPrinting_Click(object sender, RoutedEventArgs e)
  {
    m_PrintingEnabled = false;
    m_ctrlProgressBar.Visibility = Visibility.Hidden;

  }
  private void Timer_Tick(object s, EventArgs a)
  {
  }
  private bool ToBool(bool? bValue) { return ((bValue.HasValue) && (bValue.Value)); }

  #region CheckBoxChanged
  private void CheckBoxChanged()
  {
    if (!m_bLoadCompleted)
      return;
    if (!m_bCalcRunning)
    {
      this.m_bPreviewFinished = false;
      CalcPreview();
    }
    else
    {
      StopRequested = true;
      this.m_bPreviewRequested = true;
      m_bPreviewFinished = false;
    }
  }
  #endregion
  #region RequestStop()
  private void RequestStop()
  {
    if (m_bCalcRunning)
      StopRequested = true;
    m_bPreviewFinished = false;
  }
  #endregion
  #region StopRequested - Property
  /*
   * the StopRequested property represents the flag whether the process should be stopped or 
   * continued
   */
  private bool StopRequested
  {
    set { m__bStopRequested = value; }
    get
    { return m__bStopRequested; }
  }
  #endregion  
  #region EnableDialog(bool)
  //Hide or Show some controls to reduce wrong using or changing while printing
  private void EnableDialog(bool a_value)
  {
    EnableToolbar(a_value);    //disable toolbar
    m_ctrlDocumentViewer.IsEnabled = a_value;
    m_ctrlGroupPrinter.IsEnabled = a_value;
    m_ctrlGroupRange.IsEnabled = a_value;
    m_ctrlGroupSelect.IsEnabled = a_value;
    SubstDoEvents();
  }
  #endregion
  #region Repair/Break the DocumentViewer - Document
  //this causes the number of pages to be known correctly - don't ask me why!!!
  private void EnableDocumentViewer()
  {
    EnableToolbar(true);
    m_ctrlDocumentViewer.IsEnabled = true;
    m_ctrlDocumentViewer.Document = PrintData.FixedDocument;
    if (m_PrintDaten.Landscape)
      m_ctrlDocumentViewer.FitToWidth();
    else
      m_ctrlDocumentViewer.FitToHeight();
    progressHide();
  }
  // for whitespaces in number of pages we have to keep the last page
  // while reloading the document (which runs async), so we will disable the viewer entire
  // and keep the document intact
  private void DisableDocumentViewer()
  {
    EnableToolbar(false);
    m_ctrlDocumentViewer.IsEnabled = false;
    m_ctrlDocumentViewer.Document = PrintData.FixedDocument;
    if (m_PrintDaten.Landscape)
      m_ctrlDocumentViewer.FitToWidth();
    else
      m_ctrlDocumentViewer.FitToHeight();
  }
  #endregion
  #region hideControl() / showControl()
  //outsourced for reasons of performance and readability
  private void HideControl(Control a_control)
  {
    a_control.Visibility = Visibility.Hidden;
  }
  private void ShowControl(Control a_control)
  {
    a_control.Visibility = Visibility.Visible;
  }
  #endregion
  #region SubstDoEvents()
  //outsourced for reasons of performance and readability
  public static void SubstDoEvents()
  {
    System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(
            System.Windows.Threading.DispatcherPriority.Background,
            new ThreadStart(() => { }));
  }
  #endregion
  private void documentViewer1_ContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e)
  {
    e.Handled = true;
  }
}
