namespace IXRIRIO.StandardTrovisCommonSIF
{
  using System;
  using System.Collections.Generic;
  using IXRIRIO.BaseInterfacesAndTypes;
  using IXRIRIO.CoreObjects;
  using IXRIRIO.IGfAllBase;
  using IXRIRIO.SSGUIF;

  /// <summary>
	/// SIF that plots values in an XY-graph.
  /// </summary>
  public class CNewLineXYSIFBase : CBaseSIFDataCore, ILineXYSIF_DataCore
  {
    #region Public Members

    /// <summary>
	/// Gets the cast gui instance.
    /// </summary>
    /// <value>
    /// The cast gui.
    /// </value>
    public IIGf_GUI_SIFBase gui
    {
      get { return (IIGf_GUI_SIFBase)SIFGui; }
    }

    /// <summary>
    /// Combined XY-axe information
	/// Used by the graph to describe the x-axe.
    /// </summary>
    public CPureAxeCore xAxePureCore { get; private set; }

    /// <summary>
    /// Gets the title of the SIF.
    /// </summary>
    public string title { get; private set; }

    /// <summary>
    /// Indicates whether the value table is visible.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is value table visible; otherwise, <c>false</c>.
    /// </value>
    public bool isValueTableVisible { get; private set; }

    /// <summary>
    /// Gets the comment.
    /// </summary>
    /// <value>
    /// The comment.
    /// </value>
    public string comment { get; private set; }

    /// <summary>
    /// Indicates whether the legend is visible.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is legend visible; otherwise, <c>false</c>.
    /// </value>
    public bool isLegendVisible { get; private set; }

    /// <summary>
    /// Gets graph informations.
    /// </summary>
    /// <value>
    /// The graph informations.
    /// </value>
    public CPointLineGraphInfo[] graphInfos { get; protected set; } = new CPointLineGraphInfo[0];

    /// <summary>
    /// Gets a value indicating whether [edit properties possible].
    /// If true, the menu entry "Properties" will be shown when the
    /// TGUIFOpen event is raised.
    /// </summary>
    /// <value>
    ///   <c>true</c> if [edit properties possible]; otherwise, <c>false</c>.
    /// </value>
    public bool isEditGraphPropertiesPossible { get; private set; }

    /// <summary>
    /// Pure YAxes.
    /// </summary>
    public CPureAxeCore[] yAxesPureCores { get; private set; } = new CPureAxeCore[0];

    /// <summary>
    /// The grid infos.
    /// </summary>
    public CGridInfo[] gridInfos { get; private set; } = new CGridInfo[0];

    /// <summary>
    /// Gets the shade mark infos.
    /// </summary>
    public CShadeMarkInfo[] shadeMarkInfos { get; private set; } = new CShadeMarkInfo[0];
    #endregion

    #region Protected Members

    /// <summary>
    /// This is our custom reset method
    /// You have to override this method to reset your
    /// SIF.
    /// </summary>
    protected virtual void clearAllData()
    {
    }


    /// <summary>
    /// The SIF's core is being created.
    /// Use this method to create all stuff in the SIF you need.
    /// </summary>
    /// <param name="a_params">A list of parameters passed to the SIF.</param>
    /// <param name="a_applicationInfo">Information about where the SIF is executed.</param>
    protected override void onCreateDataCore(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
    {
      // Parameters are read in a fixed order starting at index 0; the layout must match
      // createInternal exactly, or later values are read from the wrong slots.
      int nPos = 0;
      this.createInternal(a_params, ref nPos);
    }

    /// <summary>
    /// The SIF's core is being updated.
    /// Use this method to update all your data.
    /// </summary>
    /// <param name="a_params">A list of parameters passed to the SIF.</param>
    /// <param name="a_applicationInfo">Information about where the SIF is executed.</param>
    protected override void onUpdateToSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
    {
    }

    /// <summary>
    /// The init data core.
    /// </summary>
    /// <param name="a_params">The params.</param>
    /// <param name="a_nPos">The position at which we read.</param>
    protected void createInternal(IList<ITreeItem> a_params, ref int a_nPos)
    {
      // The language is set before any parameters are read, so it is already applied when the GUI
      // reads labels.
      this.setLanguage(this.applicationInfo.language);

      this.title = a_params[a_nPos].Value;
      a_nPos++;

      this.isValueTableVisible = a_params[a_nPos].intValue != 0;
      a_nPos++;

      // The x-axe has to be built before the grid infos, because every grid binds to xAxePureCore
      // and to a y-axe created in the next step.
      this.createXAxe(a_params, ref a_nPos);

      this.createYAxes(a_params, ref a_nPos);

      this.comment = a_params[a_nPos].Value;
      a_nPos++;

      this.isLegendVisible = a_params[a_nPos].intValue != 0;
      a_nPos++;

      this.isEditGraphPropertiesPossible = a_params[a_nPos].intValue != 0;
      a_nPos++;

      // Shade marks are not read here; they come later through updateShadeMarks, which starts
      // reading at the offset it is given.
      this.createGridInfos(a_params, ref a_nPos);
    }

    /// <summary>
    /// Extracts the x-axe information from the parameters
    /// and creates pure and non-pure axe core objects.
    /// </summary>
    /// <param name="a_params">The parameters from the layout file as list of ITreeItem objects.</param>
    /// <param name="a_nPos">The position at which we read. (It changes because parameters are removed).</param>
    private void createXAxe(IList<ITreeItem> a_params, ref int a_nPos)
    {
      // The format string sits 7 slots ahead of the current position, after name, unit, absolute
      // min, absolute range, default min, default range and minimum range; it must be read first
      // because it decides which axe core type is created.
      m_strFixedXFormatString = a_params[a_nPos + 7].Value;
      // The marker "time" selects a time axe and is replaced by "0.0", so the stored format string
      // is never "time" afterwards.
      if (m_strFixedXFormatString == "time")
      {
        this.xAxePureCore = new CPureTimeAxeCore();
        m_strFixedXFormatString = "0.0";
      }
      else
      {
        this.xAxePureCore = new CPureAxeCore();
      }
      this.xAxePureCore.axeName = a_params[a_nPos].Value;
      a_nPos++;

      this.xAxePureCore.axeUnit = a_params[a_nPos].Value;
      a_nPos++;

      this.xAxePureCore.absoluteMin = a_params[a_nPos].doubleValue;
      a_nPos++;

      this.xAxePureCore.absoluteRange = a_params[a_nPos].doubleValue;
      a_nPos++;

      this.xAxePureCore.defaultMin = a_params[a_nPos].doubleValue;
      a_nPos++;

      double range = 1.0;
      // The range entry may carry a ",auto" suffix that switches on auto zoom; lower-casing and
      // removing all spaces means "10 , AUTO" is also accepted as "10,auto".
      string strRange = a_params[a_nPos].Value.ToLowerInvariant().Trim().Replace(" ", "");
      if (strRange.EndsWith(",auto"))
      {
        // Only the text before ",auto" is parsed; if parsing fails, range stays at the preset 1.0.
        // For example "25,auto" gives a range of 25 with auto zoom on.
        if (!CMathHelper.tryParseDouble(strRange.Substring(0, strRange.IndexOf(",auto")), out range)) range = 1.0;
        m_bAutoZoomXAxe = true;
      }
      else
      {
        range = a_params[a_nPos].doubleValue;
        m_bAutoZoomXAxe = false;
      }
      a_nPos++;

      // The current values start equal to the defaults, so resetAxes later restores exactly this
      // state.
      this.xAxePureCore.defaultRange = range;

      this.xAxePureCore.currentMin = this.xAxePureCore.defaultMin;
      this.xAxePureCore.currentRange = this.xAxePureCore.defaultRange;

      this.xAxePureCore.minimumRange = a_params[a_nPos].doubleValue;
      a_nPos++;

      // This skips the format string entry that was already read at offset 7, so the x-axe uses
      // eight entries in all.
      a_nPos++;
    }

    /// <summary>
    /// Extracts the y-axes information from the parameters
    /// and creates pure axe core objects.
    /// </summary>
    /// <remarks>Non pure axes are not necessary because we have only
    /// <see cref="CPointLineGraphInfo"/>'s in this same.</remarks>
    /// <param name="a_params">The parameters from the layout file as list of ITreeItem objects.</param>
    /// <param name="a_nPos">The position at which we read. (It changes because parameters are removed).</param>
    private void createYAxes(IList<ITreeItem> a_params, ref int a_nPos)
    {
      // Each y-axe uses eight consecutive entries: name, unit, absolute min, absolute range,
      // default min, default range, minimum range and format string.
      var yNumber = a_params[a_nPos].intValue;
      a_nPos++;

      this.yAxesPureCores = new CPureAxeCore[yNumber];

      for (int yAxeIndex = 0; yAxeIndex < yNumber; yAxeIndex++)
      {
        // Entries 4 and 5 fill both the current and the default values, so a reset returns the axe
        // to its layout values. Quotes are stripped from the name, the same as in onUpdateFromSIF.
        this.yAxesPureCores[yAxeIndex] = new CPureAxeCore
                                         {
                                           axeName = a_params[a_nPos + 0].Value.Replace("\"", ""),
                                           axeUnit = a_params[a_nPos + 1].Value,
                                           absoluteMin = a_params[a_nPos + 2].doubleValue,
                                           absoluteRange = a_params[a_nPos + 3].doubleValue,
                                           currentMin = a_params[a_nPos + 4].doubleValue,
                                           defaultMin = a_params[a_nPos + 4].doubleValue,
                                           currentRange = a_params[a_nPos + 5].doubleValue,
                                           defaultRange = a_params[a_nPos + 5].doubleValue,
                                           minimumRange = a_params[a_nPos + 6].doubleValue,
                                           inverseScreenDirection = true
                                         };


        // Every axe overwrites this field, so only the format string of the last y-axe is kept.
        m_strFixedYFormatString = a_params[a_nPos + 7].Value;

        a_nPos = a_nPos + 8;
      }
    }

    /// <summary>
    /// Extracts the grid infos from the parameters and creates
    /// <see cref="CGridInfo"/>s.
    /// </summary>
    /// <param name="a_params">The parameters.</param>
    /// <param name="a_nPos">Index of the parameter to start with. As the parameters are removed while this method this index is changed.</param>
    private void createGridInfos(IList<ITreeItem> a_params, ref int a_nPos)
    {
      // The count comes from the parameter list; each grid then uses two entries, a color and a
      // y-axe index.
      this.gridInfos = new CGridInfo[a_params[a_nPos].intValue];
      a_nPos++;

      for (int gridInfoIndex = 0; gridInfoIndex < this.gridInfos.Length; gridInfoIndex++)
      {
        this.gridInfos[gridInfoIndex] = new CGridInfo();

        this.gridInfos[gridInfoIndex].gridMetaData.color = a_params[a_nPos].Value;
        a_nPos++;

        this.gridInfos[gridInfoIndex].axeBound.xAxeCore = this.xAxePureCore;
        // The index refers to yAxesPureCores, so it must lie between 0 and the number of y-axes
        // minus one, or indexing throws.
        this.gridInfos[gridInfoIndex].axeBound.yAxeCore = this.yAxesPureCores[a_params[a_nPos].intValue];
        a_nPos++;
      }
    }

    /// <summary>
    /// Creates shade mark infos from the given parameters.
    /// </summary>
    /// <param name="a_params">The parameters.</param>
    /// <param name="a_nOffset">Index of the parameter to start with. As the parameters are removed while this method this index is changed.</param>
    /// <returns>An array of created <see cref="CShadeMarkInfo"/>s.</returns>
    private CShadeMarkInfo[] createShadeMarkInfos(IList<ITreeItem> a_params, ref int a_nOffset)
    {
      // Every shade mark uses a block of ten entries: visible flag, mode, y-axe index, value, base
      // color, shade color, line color, text, text position and tooltip.
      int shadeMarkInfos = a_params[a_nOffset].intValue;
      a_nOffset++;

      List<CShadeMarkInfo> shadeMarkInfoList = new List<CShadeMarkInfo>();
      for (int i = 0; i < shadeMarkInfos; i++)
      {
        // Hidden marks produce no object, but their ten entries are still skipped below, so the
        // result can be shorter than the count.
        if (a_params[a_nOffset].intValue != 0)//only add if visible
        {
          CShadeMarkInfo shadeMarkInfo = new CShadeMarkInfo();
          shadeMarkInfo.axeBound.xAxeCore = this.xAxePureCore;

          int nYAxeIndex = a_params[a_nOffset + 2].intValue;
          shadeMarkInfo.axeBound.yAxeCore = this.yAxesPureCores[nYAxeIndex];

          // The mode decides which side of the threshold value is shaded; anything other than top,
          // bottom, left or right throws.
          string strMode = a_params[a_nOffset + 1].Value.ToLowerInvariant().Trim();

          //angle possibilities:
          //0  = left          - right
          //90 = bottom - top
          //180= right - left
          //270= top - bottom
          double dValue = a_params[a_nOffset + 3].doubleValue;
          string strBaseColor = a_params[a_nOffset + 4].Value;
          string strShadeColor = a_params[a_nOffset + 5].Value;

          shadeMarkInfo.lineShadeBlockData.startColor = a_params[a_nOffset + 6].Value;
          // The threshold line is drawn in a single color, so the end color is set the same as the
          // start color.
          shadeMarkInfo.lineShadeBlockData.endColor = shadeMarkInfo.lineShadeBlockData.startColor;
          shadeMarkInfo.textData.text = a_params[a_nOffset + 7].Value;
          double dTextPosition = a_params[a_nOffset + 8].doubleValue;
          shadeMarkInfo.textData.toolTip = a_params[a_nOffset + 9].Value;
          shadeMarkInfo.textData.avoidClipping = true;

          switch (strMode)
          {
            // Shading runs from the value up to the y maximum; the shade color starts at the
            // threshold line and fades to the base color at the edge.
            case "top":
              shadeMarkInfo.shadeBlockData.startColor = strShadeColor;
              shadeMarkInfo.shadeBlockData.endColor = strBaseColor;
              // The area spans the whole absolute x-range, so it depends on the x-axe limits that
              // were read during creation.
              shadeMarkInfo.shadeBlockData.startPoint = new TPoint(shadeMarkInfo.axeBound.xAxeCore.absoluteMin, dValue);
              shadeMarkInfo.shadeBlockData.endPoint = new TPoint(shadeMarkInfo.axeBound.xAxeCore.absoluteMax, shadeMarkInfo.axeBound.yAxeCore.absoluteMax);
              shadeMarkInfo.shadeBlockData.colorAngle = 90.0;

              shadeMarkInfo.lineShadeBlockData.startPoint = new TPoint(shadeMarkInfo.axeBound.xAxeCore.absoluteMin, dValue);
              shadeMarkInfo.lineShadeBlockData.endPoint = new TPoint(shadeMarkInfo.axeBound.xAxeCore.absoluteMax, dValue);

              shadeMarkInfo.textData.anchorBottom = true;
              shadeMarkInfo.textData.point = new TPoint(dTextPosition, dValue);
              break;

            // The mirror of "top": the area runs from the y minimum up to the value, with the
            // colors swapped so the shade color again ends at the line.
            case "bottom":
              shadeMarkInfo.shadeBlockData.startColor = strBaseColor;
              shadeMarkInfo.shadeBlockData.endColor = strShadeColor;
              shadeMarkInfo.shadeBlockData.startPoint = new TPoint(shadeMarkInfo.axeBound.xAxeCore.absoluteMin, shadeMarkInfo.axeBound.yAxeCore.absoluteMin);
              shadeMarkInfo.shadeBlockData.endPoint = new TPoint(shadeMarkInfo.axeBound.xAxeCore.absoluteMax, dValue);
              shadeMarkInfo.shadeBlockData.colorAngle = 90.0;

              shadeMarkInfo.lineShadeBlockData.startPoint = new TPoint(shadeMarkInfo.axeBound.xAxeCore.absoluteMin, dValue);
              shadeMarkInfo.lineShadeBlockData.endPoint = new TPoint(shadeMarkInfo.axeBound.xAxeCore.absoluteMax, dValue);

              shadeMarkInfo.textData.anchorBottom = false;
              shadeMarkInfo.textData.point = new TPoint(dTextPosition, dValue);
              break;

            // For a vertical threshold the value is an x position, and the text position is a y
            // position; the label is turned by 270 degrees so it lies along the line.
            case "left":
              shadeMarkInfo.shadeBlockData.startColor = strShadeColor;
              shadeMarkInfo.shadeBlockData.endColor = strBaseColor;
              shadeMarkInfo.shadeBlockData.startPoint = new TPoint(shadeMarkInfo.axeBound.xAxeCore.absoluteMin, shadeMarkInfo.axeBound.yAxeCore.absoluteMin);
              shadeMarkInfo.shadeBlockData.endPoint = new TPoint(dValue, shadeMarkInfo.axeBound.yAxeCore.absoluteMax);
              shadeMarkInfo.shadeBlockData.colorAngle = 0.0;

              shadeMarkInfo.lineShadeBlockData.startPoint = new TPoint(dValue, shadeMarkInfo.axeBound.yAxeCore.absoluteMin);
              shadeMarkInfo.lineShadeBlockData.endPoint = new TPoint(dValue, shadeMarkInfo.axeBound.yAxeCore.absoluteMax);

              shadeMarkInfo.textData.anchorBottom = true;
              shadeMarkInfo.textData.rotationAngle = 270.0;
              shadeMarkInfo.textData.point = new TPoint(dValue, dTextPosition);
              break;

            // The area runs from the value to the x maximum; the label is turned by 90 degrees,
            // the reverse of "left".
            case "right":
              shadeMarkInfo.shadeBlockData.startColor = strBaseColor;
              shadeMarkInfo.shadeBlockData.endColor = strShadeColor;
              shadeMarkInfo.shadeBlockData.startPoint = new TPoint(dValue, shadeMarkInfo.axeBound.yAxeCore.absoluteMin);
              shadeMarkInfo.shadeBlockData.endPoint = new TPoint(shadeMarkInfo.axeBound.xAxeCore.absoluteMax, shadeMarkInfo.axeBound.yAxeCore.absoluteMax);
              shadeMarkInfo.shadeBlockData.colorAngle = 0.0;

              shadeMarkInfo.lineShadeBlockData.startPoint = new TPoint(dValue, shadeMarkInfo.axeBound.yAxeCore.absoluteMin);
              shadeMarkInfo.lineShadeBlockData.endPoint = new TPoint(dValue, shadeMarkInfo.axeBound.yAxeCore.absoluteMax);

              shadeMarkInfo.textData.anchorBottom = true;
              shadeMarkInfo.textData.rotationAngle = 90;
              shadeMarkInfo.textData.point = new TPoint(dValue, dTextPosition);
              break;

            default:
              throw new ArgumentException("Unknown :" + strMode);
          }

          shadeMarkInfoList.Add(shadeMarkInfo);
        }
        // The offset moves on by ten whether or not the mark was visible, keeping the next mark
        // lined up.
        a_nOffset = a_nOffset + 10;
      }
      return shadeMarkInfoList.ToArray();
    }

    /// <summary>
    /// Checks whether the shade marks has to be updated.
    /// If so the shade marks are updated otherwise they remain in their state.
    /// </summary>
    /// <param name="a_params">The a_params.</param>
    /// <param name="a_nOffset">The a_n offset.</param>
    protected void updateShadeMarks(IList<ITreeItem> a_params, ref int a_nOffset)
    {
      // When there are no shade parameters at this offset, the current marks are kept as they are.
      if (a_params.Count > a_nOffset)
      {
        int nShadeMarkInfos = a_params[a_nOffset].intValue;
        // The ten entries per mark are compared one by one with the last set applied; if all
        // match, nothing is rebuilt and the GUI is not notified. A different count always forces a
        // rebuild.
        if (nShadeMarkInfos * 10 == m_lastShadeParams.Count)
        {
          bool bCompareOk = true;
          for (int i = 0; i < nShadeMarkInfos * 10; i++)
          {
            // When the cache matches, the method returns without moving a_nOffset, so the caller's
            // offset stays at the count entry.
            if (m_lastShadeParams[i] != a_params[a_nOffset + 1 + i].Value)
            {
              bCompareOk = false;
              break;
            }
          }
          if (bCompareOk == true)
            return;
        }

        // The cache is refilled before the marks are built, so an exception in
        // createShadeMarkInfos still leaves the new values cached.
        m_lastShadeParams.Clear();
        for (int i = 0; i < nShadeMarkInfos * 10; i++)
        {
          m_lastShadeParams.Add(a_params[a_nOffset + 1 + i].Value);
        }

        // The offset is passed on from the count entry, because createShadeMarkInfos reads the
        // count itself.
        this.shadeMarkInfos = this.createShadeMarkInfos(a_params, ref a_nOffset);
        var theGui = this.gui;
        // The GUI may not exist yet, so it is notified only when it is present.
        if (theGui != null)
          theGui.updateShadeMarks();
      }
    }

    /// <summary>
    /// Updates the central data core but not the graph in the user interface
    /// (the <see cref="CBaseSIFDataCore.gui"/> member).
    /// </summary>
    /// <remarks>User interface will be notified about the update on value table's content or the axe's min or range changes..</remarks>
    /// <param name="a_params">The parameters to update from.</param>
    /// <param name="a_applicationInfo">The the invironment info or null if not available.</param>
    protected override void onUpdateFromSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
    {
			// This uses a shorter layout than creation: title, x-axe name, one name per existing
			// y-axe, then comment. The number of y-axes is taken from the current instance and not
			// from the parameters.
			int position = 0;

			this.title = a_params[position].Value;
			position++;

			this.xAxePureCore.axeName = a_params[position].Value;
			position++;

			foreach (CPureAxeCore pureYAxeCore in this.yAxesPureCores)
			{
				pureYAxeCore.axeName = a_params[position].Value.Replace("\"", "");
				position++;
			}

			this.comment = a_params[position].Value;
			position++;

      var theGui = this.gui;
      if(theGui!=null)
			  theGui.updateTitleAndComment();
    }


    /// <summary>
    /// Resets the axe configuration to the default values.
    /// </summary>
    protected void resetAxes()
    {
      this.xAxePureCore.currentMin = this.xAxePureCore.defaultMin;
      this.xAxePureCore.currentRange = this.xAxePureCore.defaultRange;

      foreach (CPureAxeCore axeCore in this.yAxesPureCores)
      {
        axeCore.currentMin = axeCore.defaultMin;
        axeCore.currentRange = axeCore.defaultRange;
      }
    }

    /// <summary>
    /// Clears the graphs.
    /// </summary>
    protected void clearGraphs()
    {
      foreach (CPointLineGraphInfo valueTableGraphInfo in this.graphInfos)
      {
        valueTableGraphInfo.dataCore.graphPoints.Clear();
        valueTableGraphInfo.dataCore.dataUpdated();
      }
    }
    /// <summary>
    /// Event handler. Called by StandardTrovisCommonSIF for notifications when the user
    /// interface language was changed.
    /// </summary>
    /// <param name="a_language">Language string, e.g. "en" or "de".</param>
    protected override void onLanguageChanged(string a_language)
    {
      CStaticLanguage.rm.setLanguage(a_language);
      // The event is raised after the resource manager has switched language, so handlers see the
      // new texts.
      WM_UpdateEvent?.Invoke(EventArgs.Empty, this);
      var theGui = this.gui;
      if(theGui!=null)
        theGui.onLanguageChanged();
    }
    #endregion

    // ###########################################################################################################################
    #region Not Supported stuff

    // not supported

		private readonly List<string> m_lastShadeParams = new List<string>();
	  protected string m_strFixedXFormatString;
	  protected string m_strFixedYFormatString;
	  protected bool m_bAutoZoomXAxe;

	  /// <summary>
	  /// Exports to data set.
    /// </summary>
    /// <param name="a_dataSet">The a_data set.</param>
    public override void exportToDataSet(TurboDataSet.CTurboDataSet a_dataSet)
    {
    }

    /// <summary>
    /// Gets the number of items (parameters) that have to be read to the SIF
    /// every cycle.
    /// </summary>
    /// <returns>The number of read items.</returns>
    public override int getReadItemCount()
    {
      return 0;
    }

    /// <summary>
    /// Gets the write item count.
    /// </summary>
    /// <returns>Returns the number of items (parameters) that
	/// are written from the SIF to the controller.</returns>
	public override int getWriteItemCount()
    {
      return 0;
    }

    /// <summary>
    /// This method is used by the base interpreter framework to read persistent data from the file.
    /// </summary>
    /// <param name="a_file">An instance of <see cref="TroFileManager.CTroFile"/> that is used to read persistent data from.</param>
    public override void readFromFile(TroFileManager.CTroFile a_file)
    {
    }

    /// <summary>
    /// Reinitializes this instance.
    /// This method should reset all update intervals
    /// and the safety parameter to 1
    /// </summary>
    public override void reinitialize()
    {
      // Axes are reset first and clearAllData runs after that; isModified is cleared last, so any
      // changes the reset makes do not leave the instance marked as modified.
      this.resetAxes();
      this.clearAllData();
      this.isModified = false;
    }

    /// <summary>
    /// This method is used by the base interpreter framework to write persistent data to file.
    /// </summary>
    /// <param name="a_file">An instance of <see cref="TroFileManager.CTroFile"/> that is used to write persistent data to.</param>
    public override void writeToFile(TroFileManager.CTroFile a_file)
    {
    }
    #endregion

    /// <summary>
    /// Performs typical read operations - i.e. reads the current values from the device. Optionally it will initiate a
    /// display refresh.
    /// </summary>
    /// <param name="a_params">List of param items; currently unused.</param>
    /// <param name="a_applicationInfo">Environment-level info such as UI language, timeout value etc.</param>
    /// <param name="a_ProgressDelegate">A progress indicator to be called at regular intervals in the expected timeframe; currently unused.</param>
    /// <returns>Returns a TParameterErrorInfo value.</returns>
    protected override TParameterErrorInfo onRead(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, TV4Interfaces.progressDelegate a_ProgressDelegate)
    {
      return TParameterErrorInfo.NO_ERROR;
    }

    /// <summary>
    /// Writes current plot data to the device.
    /// Shall be empty as no oneline control is implemented.
    /// </summary>
    /// <param name="a_params">Unused param list.</param>
    /// <param name="a_applicationInfo">Settings such as UI language.</param>
    /// <param name="a_ProgressDelegate">Unused progress delegate.</param>
    /// <returns>Returns a TParameterErrorInfo value.</returns>
    protected override TParameterErrorInfo onWrite(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, TV4Interfaces.progressDelegate a_ProgressDelegate)
    {
      return TParameterErrorInfo.NO_ERROR;
    }

    /// <summary>
    /// Will be called to give the user a possibility to verify online mode.
    /// Use Case: Before the database synchronisation between controlling PC and WONDE the online mode verify is called.
    /// This allows the user to adress his controller or to program a different database.
    /// </summary>
    public override void verifyOnlineMode()
    {
    }
  }
}
