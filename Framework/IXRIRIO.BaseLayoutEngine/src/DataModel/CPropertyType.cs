using System;

namespace IXRIRIO.BaseLayoutEngine.DataModel
{
    /// <summary>
    /// A property an entry may carry (a column of the layout table named like the type). Each type
    /// is one static instance, compared by reference; derived classes add their own. Most names
    /// are those of the WPF property they set; the others are LeftMargin ... BottomMargin,
    /// LeftBorderThickness ... BottomBorderThickness (one side each), DockPanel_Dock,
    /// TablePanel_row and TablePanel_column (the place in the parent panel), rowCount and
    /// columnCount (of a table panel), the needle's values and highlight (marks the entry).
    /// </summary>
    public class CPropertyType
    {
        /// <summary>
        /// CPropertyType has no Equals override, so a type is recognised only as one of these
        /// instances.
        /// </summary>
        public static readonly CPropertyType Width = new CPropertyType();
        public static readonly CPropertyType Height = new CPropertyType();
        public static readonly CPropertyType MinWidth = new CPropertyType();
        public static readonly CPropertyType MinHeight = new CPropertyType();
        public static readonly CPropertyType MaxWidth = new CPropertyType();
        public static readonly CPropertyType MaxHeight = new CPropertyType();
        /// <summary>
        /// Margins are four separate types, one per side, each holding a single value.
        /// </summary>
        public static readonly CPropertyType LeftMargin = new CPropertyType();
        public static readonly CPropertyType TopMargin = new CPropertyType();
        public static readonly CPropertyType RightMargin = new CPropertyType();
        public static readonly CPropertyType BottomMargin = new CPropertyType();
        public static readonly CPropertyType HorizontalAlignment = new CPropertyType();
        public static readonly CPropertyType VerticalAlignment = new CPropertyType();
        public static readonly CPropertyType IsEnabled = new CPropertyType();
        public static readonly CPropertyType Opacity = new CPropertyType();
        public static readonly CPropertyType ToolTip = new CPropertyType();
        public static readonly CPropertyType Background = new CPropertyType();
        public static readonly CPropertyType Foreground = new CPropertyType();
        public static readonly CPropertyType FontSize = new CPropertyType();
        public static readonly CPropertyType FontStyle = new CPropertyType();
        public static readonly CPropertyType FontWeight = new CPropertyType();
        public static readonly CPropertyType TextAlignment = new CPropertyType();
        public static readonly CPropertyType TextDecorations = new CPropertyType();
        public static readonly CPropertyType TextTrimming = new CPropertyType();
        public static readonly CPropertyType TextWrapping = new CPropertyType();
        public static readonly CPropertyType Stretch = new CPropertyType();
        public static readonly CPropertyType StretchDirection = new CPropertyType();
        public static readonly CPropertyType Orientation = new CPropertyType();
        public static readonly CPropertyType HorizontalScrollBarVisibility = new CPropertyType();
        public static readonly CPropertyType VerticalScrollBarVisibility = new CPropertyType();
        public static readonly CPropertyType BorderBrush = new CPropertyType();
        /// <summary>
        /// Border thickness is split per side like the margins.
        /// </summary>
        public static readonly CPropertyType LeftBorderThickness = new CPropertyType();
        public static readonly CPropertyType TopBorderThickness = new CPropertyType();
        public static readonly CPropertyType RightBorderThickness = new CPropertyType();
        public static readonly CPropertyType BottomBorderThickness = new CPropertyType();
        public static readonly CPropertyType CornerRadius = new CPropertyType();
        public static readonly CPropertyType Fill = new CPropertyType();
        public static readonly CPropertyType Stroke = new CPropertyType();
        public static readonly CPropertyType StrokeThickness = new CPropertyType();
        public static readonly CPropertyType RadiusX = new CPropertyType();
        public static readonly CPropertyType RadiusY = new CPropertyType();
        public static readonly CPropertyType X1 = new CPropertyType();
        public static readonly CPropertyType Y1 = new CPropertyType();
        public static readonly CPropertyType X2 = new CPropertyType();
        public static readonly CPropertyType Y2 = new CPropertyType();
        /// <summary>
        /// These give the entry's place in its parent panel: the dock side, or the row and column
        /// of a table panel.
        /// </summary>
        public static readonly CPropertyType DockPanel_Dock = new CPropertyType();
        public static readonly CPropertyType TablePanel_row = new CPropertyType();
        public static readonly CPropertyType TablePanel_column = new CPropertyType();
        /// <summary>
        /// These give the size of a table panel itself, not the entry's place in one.
        /// </summary>
        public static readonly CPropertyType rowCount = new CPropertyType();
        public static readonly CPropertyType columnCount = new CPropertyType();
        public static readonly CPropertyType centerX = new CPropertyType();
        public static readonly CPropertyType centerY = new CPropertyType();
        public static readonly CPropertyType innerRadius = new CPropertyType();
        public static readonly CPropertyType outerRadius = new CPropertyType();
        public static readonly CPropertyType startAngle = new CPropertyType();
        public static readonly CPropertyType endAngle = new CPropertyType();
        public static readonly CPropertyType minValue = new CPropertyType();
        public static readonly CPropertyType maxValue = new CPropertyType();
        public static readonly CPropertyType currentValue = new CPropertyType();
        public static readonly CPropertyType limitCurrentValueOnMinMax = new CPropertyType();
        public static readonly CPropertyType needleStroke = new CPropertyType();
        public static readonly CPropertyType needleStrokeThickness = new CPropertyType();
        public static readonly CPropertyType highlight = new CPropertyType();

        private string m_strName;

        /// <summary>
        /// Protected, so other code cannot create types; a derived class declares its own static
        /// instances.
        /// </summary>
        protected CPropertyType()
        {
        }

        /// <summary>
        /// The class of the properties of this type (CProperty unless a derived type says
        /// otherwise).
        /// </summary>
        protected virtual Type getTypeOfProperty()
        {
            // Overridden by a derived type whose properties need a class other than CProperty.
            return typeof(CProperty);
        }

        internal Type propertyClass
        {
            // Calls the virtual method on each read, so the result follows the override of the
            // instance's actual class.
            get { return getTypeOfProperty(); }
        }

        /// <summary>
        /// The name of the type, as the layout file writes it.
        /// </summary>
        public override string ToString()
        {
            // The name is looked up on the first call and then kept; a null result is not kept and
            // is looked up again next time.
            return m_strName ?? (m_strName = CStaticInstanceNames.nameOf(this));
        }
    }
}
