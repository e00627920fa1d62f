/*
 * Holds the shared state and core-engine hooks for histogram SIFs: axes, bar data, graph meta
 * data, grids, shade marks, title, comment, and the abstract intervalCount that sizes the X axis.
 * Writing does nothing and returns NO_ERROR, and writeToFile only clears isModified.
 * onUpdateFromSIF applies the title, axis names, comment and graph names from a fixed item order,
 * and rebuilds the X labels only when more items follow. A language change sets the resource
 * language, raises WM_UpdateEvent, then refreshes the GUI.
 */
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.IGfAllBase;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TroFileManager;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.StandardTrovisCommonSIF
{
    public abstract class CHistogramSelfReadSIFBase : CBaseSIFDataCore, IHistogramSIF_DataCore, IIGf_DataCoreBase
    {
        protected abstract int intervalCount { get; } //Histogram의 X의 개수
        /// <summary>
        /// Created and stopped by the derived class's verifyOnlineMode; null while offline.
        /// </summary>
        protected IXRIRIO.PureBaseTools.CMyWorkerThread m_OnlineThread;
        protected string m_strExportName;
        protected string m_strTitle;
        /// <summary>
        /// Virtual with a private setter, so a derived class can override it to return its own
        /// instance.
        /// </summary>
        public virtual CAxeBound axeBound { get; private set; } = new CAxeBound(); //IGf_DataCoreBase
        public virtual CBarGraphData barGraphData { get; private set; } = new CBarGraphData();

        public bool isLegendVisible { get; protected set; }
        public string comment { get; protected set; } = "";
        public virtual IList<IValueTableGraph> additionalValueTableGraphs { get { return new IValueTableGraph[0]; } }
        public bool isValueTableVisible => true;
        public virtual IGraphMetaData graphMetaData { get; private set; } = new CGraphMetaData();
        public CGridInfo[] gridInfos { get; protected set; } = new CGridInfo[0];
        public CShadeMarkInfo[] shadeMarkInfos { get; private set; } = new CShadeMarkInfo[0];
        public IIGf_GUI_SIFBase gui { get { return this.SIFGui as IIGf_GUI_SIFBase; } }

        /// <summary>
        /// Always 0, matching onWrite, which writes nothing.
        /// </summary>
        public override int getWriteItemCount()
        {
            return 0;
        }

        public virtual string title { get { return this.m_strTitle; } }

        protected override void onLanguageChanged(string a_language)
        {
            // The language is set first, so the title refresh and the GUI update that follow use
            // strings in the new language.
            CStaticLanguage.rm.setLanguage(a_language);
            WM_UpdateEvent?.Invoke(System.EventArgs.Empty, this);
            this.updateTitle();

            gui?.onLanguageChanged();
        }

        /// <summary>
        /// 모듈창에 그래프 바의 이름과 태그 값을 지정한다.
        /// GUI 갱신
        /// </summary>
        protected virtual void updateTitle()
        {
            gui?.updateTitleAndComment();
        }


        protected override TParameterErrorInfo onWrite(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_ProgressDelegate)
        {
            //Writer SIF가 따로 있으므로, 이 함수가 호출 되더라도 아무런 일도 하지 않고 TParameterErrorInfo.NO_ERROR를 리턴만 한다.
            return TParameterErrorInfo.NO_ERROR;
        }

        public override bool requiresParentDirectoryDataForReading { get { return false; } }

        protected override void onUpdateToSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {

        }

        /// <summary>
        /// [STEP 2] 파일로 저장할 때 자동으로 호출됨.
        /// </summary>
        /// <param name="a_file">저장할 파일</param>
        public override void writeToFile(CTroFile a_file)
        {
            this.isModified = false;
        }

        /// <summary>
        /// [STEP 3] 코어 엔진이 기존 파일 열기 요청을 할 때 자동으로 호출됨.
        /// </summary>
        protected override void onUpdateFromSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            // Item order: title, X axis name, Y axis name, comment, graph name, short name, then
            // optionally intervalCount X labels.
            int nOffset = 0;
            this.m_strTitle = a_params[nOffset].Value; nOffset++;
            this.axeBound.xAxeCore.axeName = a_params[nOffset].Value; nOffset++;
            this.axeBound.yAxeCore.axeName = a_params[nOffset].Value; nOffset++;

            this.comment = a_params[nOffset].Value; nOffset++;
            this.graphMetaData.graphName = a_params[nOffset].Value; nOffset++;
            this.graphMetaData.graphShortName = a_params[nOffset].Value; nOffset++;
            // 아이템들이 수정 되지 않았으면, X축 아이템 값들을 읽지 않는다.
            if (a_params.Count > nOffset)
            {
                // When labels are present, there must be at least intervalCount of them. The new
                // fixed axis copies the name, unit and ranges from the current X axis, so only the
                // labels change.
                string[] xAxeItems = new string[intervalCount];
                for (int i = 0; i < xAxeItems.Length; i++)
                {
                    xAxeItems[i] = a_params[nOffset].Value; nOffset++;
                }

                axeBound.xAxeCore = new CPureFixedAxeCore(xAxeItems)
                {
                    axeName = this.axeBound.xAxeCore.axeName,
                    axeUnit = this.axeBound.xAxeCore.axeUnit,
                    absoluteMin = this.axeBound.xAxeCore.absoluteMin,
                    absoluteRange = this.axeBound.xAxeCore.absoluteRange,
                    currentMin = this.axeBound.xAxeCore.currentMin,
                    currentRange = this.axeBound.xAxeCore.currentRange,
                    defaultMin = this.axeBound.xAxeCore.defaultMin,
                    defaultRange = this.axeBound.xAxeCore.defaultRange
                };
            }
            updateTitle();
        }
    }
}
