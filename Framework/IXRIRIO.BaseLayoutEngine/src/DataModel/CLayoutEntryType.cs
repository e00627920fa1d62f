using System;
using System.Collections.Generic;
using System.Linq;

namespace IXRIRIO.BaseLayoutEngine.DataModel
{
    /// <summary>
    /// The kind of a layout entry: what the layout shows for it, the properties it takes, the class
    /// of its value and how its condition counts. Each kind is one static instance, compared by
    /// reference and named in the layout file by its field name; derived classes add their own
    /// kinds and answer for them in the ...Internal overrides, deferring to this class for the
    /// others.
    /// Texts (Text, MarkdownText) and images (Image, the file name) take a language string; the
    /// panels (StackPanel, DockPanel, WrapPanel, OverlapPanel, TablePanel) take a panel table whose
    /// entries they show, or the number of entries that follow; the others take no value.
    /// Border, ScrollViewer and Viewbox show the entry that follows them.
    /// </summary>
    public class CLayoutEntryType
    {
        public static readonly CLayoutEntryType Text = new CLayoutEntryType();
        public static readonly CLayoutEntryType MarkdownText = new CLayoutEntryType();
        public static readonly CLayoutEntryType Image = new CLayoutEntryType();
        public static readonly CLayoutEntryType Border = new CLayoutEntryType();
        public static readonly CLayoutEntryType ScrollViewer = new CLayoutEntryType();
        public static readonly CLayoutEntryType StackPanel = new CLayoutEntryType();
        public static readonly CLayoutEntryType DockPanel = new CLayoutEntryType();
        public static readonly CLayoutEntryType WrapPanel = new CLayoutEntryType();
        public static readonly CLayoutEntryType OverlapPanel = new CLayoutEntryType();
        public static readonly CLayoutEntryType TablePanel = new CLayoutEntryType();
        public static readonly CLayoutEntryType Rectangle = new CLayoutEntryType();
        public static readonly CLayoutEntryType Ellipse = new CLayoutEntryType();
        public static readonly CLayoutEntryType Needle = new CLayoutEntryType();
        public static readonly CLayoutEntryType Line = new CLayoutEntryType();
        public static readonly CLayoutEntryType Viewbox = new CLayoutEntryType();

        /// <summary>
        /// The properties every shown entry takes.
        /// </summary>
        public static readonly IList<CPropertyType> COMMON_PROPERTIES = new CPropertyType[]
        {
            CPropertyType.Width, CPropertyType.Height, CPropertyType.MinWidth, CPropertyType.MinHeight, CPropertyType.MaxWidth, CPropertyType.MaxHeight,
            CPropertyType.LeftMargin, CPropertyType.TopMargin, CPropertyType.RightMargin, CPropertyType.BottomMargin,
            CPropertyType.HorizontalAlignment, CPropertyType.VerticalAlignment, CPropertyType.IsEnabled, CPropertyType.Opacity, CPropertyType.ToolTip,
            CPropertyType.DockPanel_Dock, CPropertyType.TablePanel_row, CPropertyType.TablePanel_column, CPropertyType.highlight,
        };

        private static readonly CPropertyType[] TEXT_PROPERTIES =
        {
            CPropertyType.FontSize, CPropertyType.FontStyle, CPropertyType.FontWeight, CPropertyType.Foreground, CPropertyType.Background,
            CPropertyType.TextAlignment, CPropertyType.TextDecorations, CPropertyType.TextTrimming, CPropertyType.TextWrapping,
        };

        private static readonly CPropertyType[] STRETCH_PROPERTIES = { CPropertyType.Stretch, CPropertyType.StretchDirection };

        private static readonly CPropertyType[] SHAPE_PROPERTIES = { CPropertyType.Fill, CPropertyType.Stroke, CPropertyType.StrokeThickness };

        private static readonly Dictionary<CLayoutEntryType, IList<CPropertyType>> SUPPORTED_PROPERTIES = new Dictionary<CLayoutEntryType, IList<CPropertyType>>
        {
            { Text, with(TEXT_PROPERTIES) },
            { MarkdownText, with(TEXT_PROPERTIES) },
            { Image, with(STRETCH_PROPERTIES) },
            { Border, with(CPropertyType.Background, CPropertyType.BorderBrush, CPropertyType.LeftBorderThickness, CPropertyType.TopBorderThickness,
                CPropertyType.RightBorderThickness, CPropertyType.BottomBorderThickness, CPropertyType.CornerRadius) },
            { ScrollViewer, with(CPropertyType.HorizontalScrollBarVisibility, CPropertyType.VerticalScrollBarVisibility) },
            { StackPanel, with(CPropertyType.Background, CPropertyType.Orientation) },
            { DockPanel, with(CPropertyType.Background) },
            { WrapPanel, with(CPropertyType.Background, CPropertyType.Orientation) },
            { OverlapPanel, with(CPropertyType.Background) },
            { TablePanel, with(CPropertyType.Background, CPropertyType.rowCount, CPropertyType.columnCount) },
            { Rectangle, with(SHAPE_PROPERTIES.Concat(new[] { CPropertyType.RadiusX, CPropertyType.RadiusY }).ToArray()) },
            { Ellipse, with(SHAPE_PROPERTIES) },
            { Needle, with(CPropertyType.centerX, CPropertyType.centerY, CPropertyType.innerRadius, CPropertyType.outerRadius, CPropertyType.startAngle,
                CPropertyType.endAngle, CPropertyType.minValue, CPropertyType.maxValue, CPropertyType.currentValue, CPropertyType.limitCurrentValueOnMinMax,
                CPropertyType.needleStroke, CPropertyType.needleStrokeThickness) },
            { Line, with(CPropertyType.Stroke, CPropertyType.StrokeThickness, CPropertyType.X1, CPropertyType.Y1, CPropertyType.X2, CPropertyType.Y2) },
            { Viewbox, with(STRETCH_PROPERTIES) },
        };

        private static readonly Dictionary<CLayoutEntryType, Type> VALUE_TYPES = new Dictionary<CLayoutEntryType, Type>
        {
            { Text, typeof(CLayoutTableEntryLStringValue) },
            { MarkdownText, typeof(CLayoutTableEntryLStringValue) },
            { Image, typeof(CLayoutTableEntryLStringValue) },
            { StackPanel, typeof(CLayoutTableEntryPanelValue) },
            { DockPanel, typeof(CLayoutTableEntryPanelValue) },
            { WrapPanel, typeof(CLayoutTableEntryPanelValue) },
            { OverlapPanel, typeof(CLayoutTableEntryPanelValue) },
            { TablePanel, typeof(CLayoutTableEntryPanelValue) },
        };

        private string m_strName;

        protected CLayoutEntryType()
        {
        }

        private static IList<CPropertyType> with(params CPropertyType[] a_properties)
        {
            return COMMON_PROPERTIES.Concat(a_properties).ToArray();
        }

        /// <summary>
        /// The properties an entry of this kind may carry.
        /// </summary>
        public IList<CPropertyType> supportedPropertyTypes
        {
            get { return getSupportedPropertiesInternal(); }
        }

        /// <summary>
        /// The class of the value of an entry of this kind (a CLayoutTableEntryValue).
        /// </summary>
        public Type valueType
        {
            get { return getValueTypeInternal(); }
        }

        public ConditionType conditionType
        {
            get { return getConditionTypeInternal(); }
        }

        protected virtual bool supportsPropertiesInternal()
        {
            return SUPPORTED_PROPERTIES.ContainsKey(this);
        }

        protected virtual IList<CPropertyType> getSupportedPropertiesInternal()
        {
            return supportsPropertiesInternal() && SUPPORTED_PROPERTIES.ContainsKey(this) ? SUPPORTED_PROPERTIES[this] : new CPropertyType[0];
        }

        protected virtual Type getValueTypeInternal()
        {
            return VALUE_TYPES.ContainsKey(this) ? VALUE_TYPES[this] : typeof(CLayoutTableEntryDummyValue);
        }

        /// <summary>
        /// The kinds of this class are all shown, so their condition decides whether they are.
        /// </summary>
        protected virtual ConditionType getConditionTypeInternal()
        {
            return SUPPORTED_PROPERTIES.ContainsKey(this) ? ConditionType.Independent : ConditionType.UNDEFINED;
        }

        /// <summary>
        /// The name of the kind, as the layout file writes it.
        /// </summary>
        public override string ToString()
        {
            return m_strName ?? (m_strName = CStaticInstanceNames.nameOf(this));
        }
    }
}
