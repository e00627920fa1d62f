using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IXRIRIO.IGfAllBase;

namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// A scale of an axis core: marks with labels on the steps of the current range, and the axis'
    /// name and unit, in its Foreground. The range properties are those of the axis core. It draws
    /// again whenever the core changes.
    /// </summary>
    public abstract partial class CAxe : Control
    {
        protected const double MARK_LENGTH = 4.0;

        private CAxeCore m_axeCore;
        private bool m_bKeepScalesSmall;

        protected CAxe()
        {
            axeCore = new CAxeCore();
        }

        /// <summary>
        /// The number of scale marks on a scale of that length in pixels (one every 60 pixels, at
        /// least 2); graphs and grids take the same number, so grid lines meet the marks.
        /// </summary>
        public static int getMarkCount(double a_fLength)
        {
            return Math.Max(2, (int)(a_fLength / 60.0));
        }

        public CAxeCore axeCore
        {
            get { return m_axeCore; }
            set
            {
                if (m_axeCore != null)
                {
                    m_axeCore.axeChangedEvent -= axeCore_axeChangedEvent;
                }
                m_axeCore = value;
                m_axeCore.axeChangedEvent += axeCore_axeChangedEvent;
                axeCore_axeChangedEvent(this, EventArgs.Empty);
            }
        }

        public string axeName
        {
            get { return m_axeCore.axeName; }
            set { m_axeCore.axeName = value; }
        }

        public string axeUnit
        {
            get { return m_axeCore.axeUnit; }
            set { m_axeCore.axeUnit = value; }
        }

        public double absoluteMin
        {
            get { return m_axeCore.absoluteMin; }
            set { m_axeCore.absoluteMin = value; }
        }

        public double absoluteRange
        {
            get { return m_axeCore.absoluteRange; }
            set { m_axeCore.absoluteRange = value; }
        }

        public double currentMin
        {
            get { return m_axeCore.currentMin; }
            set { m_axeCore.currentMin = value; }
        }

        public double currentRange
        {
            get { return m_axeCore.currentRange; }
            set { m_axeCore.currentRange = value; }
        }

        public double defaultMin
        {
            get { return m_axeCore.defaultMin; }
            set { m_axeCore.defaultMin = value; }
        }

        public double defaultRange
        {
            get { return m_axeCore.defaultRange; }
            set { m_axeCore.defaultRange = value; }
        }

        public double minimumRange
        {
            get { return m_axeCore.minimumRange; }
            set { m_axeCore.minimumRange = value; }
        }

        public TAxeScrollMode axeScrollMode { get; set; } = TAxeScrollMode.EXTENDABLE;

        /// <summary>
        /// Labels in a smaller font, so that the scale takes less room.
        /// </summary>
        public bool keepScalesSmall
        {
            get { return m_bKeepScalesSmall; }
            set { m_bKeepScalesSmall = value; InvalidateMeasure(); InvalidateVisual(); }
        }

        /// <summary>
        /// Shows the absolute range (see TAxeScrollMode).
        /// </summary>
        public void zoomAll()
        {
            if (axeScrollMode == TAxeScrollMode.DISABLED)
            {
                return;
            }
            if (axeScrollMode == TAxeScrollMode.RIGHT_MOST && currentRange < absoluteRange)
            {
                currentMin = m_axeCore.absoluteMax - currentRange;
                return;
            }
            currentMin = absoluteMin;
            currentRange = absoluteRange;
        }

        /// <summary>
        /// The label of a scale mark.
        /// </summary>
        public virtual string getScaleString(double a_fValue)
        {
            return m_axeCore.getScaleNumberString(a_fValue);
        }

        /// <summary>
        /// Name and unit as the scale shows them: "name [unit]".
        /// </summary>
        protected string title
        {
            get
            {
                string strUnit = string.IsNullOrEmpty(axeUnit) ? "" : "[" + axeUnit + "]";
                return string.IsNullOrEmpty(axeName) ? strUnit : (axeName + " " + strUnit).Trim();
            }
        }

        protected FormattedText createText(string a_strText)
        {
            return new FormattedText(a_strText ?? "", CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface("Segoe UI"), m_bKeepScalesSmall ? 10.0 : 12.0, Foreground, VisualTreeHelper.GetDpi(this).PixelsPerDip);
        }

        private void axeCore_axeChangedEvent(object sender, EventArgs e)
        {
            InvalidateMeasure();
            InvalidateVisual();
        }
    }
}
