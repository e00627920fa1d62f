/*
 * Chooses the DataTemplate that the property editor uses for one CProperty, based on its Value and
 * on the string form of its propertyType. A value holding "{" is treated as a data binding and
 * gets defaultTemplate, except for ToolTip. Every other property goes through a switch that maps
 * type names to one of the template properties. Those properties must be assigned before the
 * selector is used, and any that is left unassigned is returned as null.
 */
using IXRIRIO.BaseLayoutEngine.DataModel;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.TWizard.Editor
{
    public class CPropertyTypeValueTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The cast throws if item is not a CProperty, and a null item fails on the next line
            // when Value is read.
            CProperty property = (CProperty)item;

            // 如果属性值是数据绑定,统一按照默认模式显示
            string sPropertyValue = property.Value;
            // Null or empty values skip the binding check. ToolTip is excluded so that a tooltip
            // text with braces still reaches lstringTemplate: for example, Value "{Binding X}"
            // gives defaultTemplate for Width but lstringTemplate for ToolTip.
            if (!string.IsNullOrEmpty(sPropertyValue) &&
                property.propertyType.ToString() != "ToolTip" && 
                sPropertyValue.Contains("{"))
            {
                return defaultTemplate;
            }

            // 否则根据类型显示
            switch(property.propertyType.ToString())
            {
                // Matching is exact and case-sensitive on propertyType.ToString(), so a type name
                // must be spelled exactly as listed here to get its editor. Paired names share one
                // template, such as the horizontal alignment and horizontal content alignment
                // pair.
                case "HorizontalAlignment":
                case "HorizontalContentAlignment":
                    return horizontalAlignmentTemplate;

                case "VerticalAlignment":
                case "VerticalContentAlignment":
                    return verticalAlignmentTemplate;

                case "TextAlignment":
                    return textAlignmentTemplate;

                case "TextTrimming":
                    return textTrimmingTemplate;

                case "TextWrapping":
                    return textWrappingTemplate;

                case "Stretch":
                    return stretchTemplate;

                case "StretchDirection":
                    return stretchDirectionTemplate;

                case "Orientation":
                    return orientationTemplate;

                case "HorizontalScrollBarVisibility":
                case "VerticalScrollBarVisibility":
                    return scrollBarVisibilityTemplate;

                case "DockPanel_Dock":
                    return dockTemplate;

                // IsEnabled and limitCurrentValueOnMinMax are the only names that get the boolean
                // editor.
                case "IsEnabled":
                case "limitCurrentValueOnMinMax":
                    return booleanTemplate;

                case "FontStyle":
                    return fontStyleTemplate;

                case "FontWeight":
                    return fontWeightTemplate;

                case "ToolTip":
                    return lstringTemplate;

                case "TextDecorations":
                    return textDecorationsTemplate;

                // Brush-valued names, both standard WPF ones and the gauge and grid ones, all
                // share the single color editor.
                case "Foreground":
                case "Background":
                case "BorderBrush":
                case "columnGridBrush":
                case "rowGridBrush":
                case "Fill":
                case "Stroke":
                case "innerRadiusBrush":
                case "outerRadiusBrush":
                case "needleStroke":
                    return colorTemplate;

                // Counts and table row or column indexes use the integer editor, so fractional
                // input belongs to the names in the next group.
                case "rowCount":
                case "columnCount":
                case "TablePanel_row":
                case "TablePanel_column":
                case "largeScaleCount":
                case "smallScaleInnerCount":
                    return intTemplate;

                // Sizes, margins, border thicknesses, angles, radii, coordinates and gauge values
                // all use the double editor. Margin and border thickness are edited one side at a
                // time here, not as one four-part value.
                case "Width":
                case "Height":
                case "MinWidth":
                case "MinHeight":
                case "MaxWidth":
                case "MaxHeight":
                case "MaxDropDownHeight":
                case "CornerRadius":
                case "columnGridThickness":
                case "rowGridThickness":
                case "LeftMargin":
                case "TopMargin":
                case "RightMargin":
                case "BottomMargin":
                case "LeftBorderThickness":
                case "TopBorderThickness":
                case "RightBorderThickness":
                case "BottomBorderThickness":
                case "FontSize":
                case "Opacity":
                case "StrokeThickness":
                case "RadiusX":
                case "RadiusY":
                case "X1":
                case "X2":
                case "Y1":
                case "Y2":
                case "centerX":
                case "centerY":
                case "innerRadius":
                case "outerRadius":
                case "needleShrinkFactor":
                case "startAngle":
                case "endAngle":
                case "minValue":
                case "maxValue":
                case "currentValue":
                case "imageCenterX":
                case "imageCenterY":
                case "needleStrokeThickness":
                case "largeScaleShrinkFactor":
                case "smallScaleShrinkFactor":
                    return doubleTemplate;

                // Any name not listed above, including an empty type name, falls back to the
                // default editor, the same one used for bound values.
                default:
                    return defaultTemplate;
            }
        }

        // 属性是horizontalAlignment类型的模板,用来创建下拉列表，做属性值枚举
        public DataTemplate horizontalAlignmentTemplate { get; set; }

        // 属性是verticalAlignment类型的模板,用来创建下拉列表，做属性值枚举
        public DataTemplate verticalAlignmentTemplate { get; set; }

        // 属性是textAlignment类型的模板,用来创建下拉列表，做属性值枚举
        public DataTemplate textAlignmentTemplate { get; set; }

        // 属性是textTrimming类型的模板,用来创建下拉列表，做属性值枚举
        public DataTemplate textTrimmingTemplate { get; set; }

        // 属性是textWrapping类型的模板,用来创建下拉列表，做属性值枚举
        public DataTemplate textWrappingTemplate { get; set; }

        // 属性是Stretch类型的模板,用来创建下拉列表，做属性值枚举
        public DataTemplate stretchTemplate { get; set; }

        // 属性是StretchDirection类型的模板,用来创建下拉列表，做属性值枚举
        public DataTemplate stretchDirectionTemplate { get; set; }

        // 属性是Orientation类型的模板,用来创建下拉列表，做属性值枚举
        public DataTemplate orientationTemplate { get; set; }

        // 属性是ScrollBarVisibility类型的模板,用来创建下拉列表，做属性值枚举
        public DataTemplate scrollBarVisibilityTemplate { get; set; }

        // 属性是DockPanel_Dock类型的模板,用来创建下拉列表，做属性值枚举
        public DataTemplate dockTemplate { get; set; }

        // 属性是bool类型的模板
        public DataTemplate booleanTemplate { get; set; }

        // 属性是FontStyle类型的模板
        public DataTemplate fontStyleTemplate { get; set; }

        // 属性是FontWeight类型的模板
        public DataTemplate fontWeightTemplate { get; set; }

        // 属性是LString类型的模板
        public DataTemplate lstringTemplate { get; set; }

        // 属性是颜色类型的模板
        public DataTemplate colorTemplate { get; set; }

        // 属性是int类型的模板
        public DataTemplate intTemplate { get; set; }

        // 属性是double类型的模板
        public DataTemplate doubleTemplate { get; set; }

        // 属性是TextDecorations类型的模板
        public DataTemplate textDecorationsTemplate { get; set; }

        // 默认类型的模板
        public DataTemplate defaultTemplate { get; set; }
    }
}
