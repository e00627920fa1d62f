using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.TermResolver;

namespace IXRIRIO.BaseLayoutEngine
{
    /// <summary>
    /// Shows a layout table: each entry becomes a WPF element (createFrameworkElement), gets its
    /// properties and, where its kind shows it under a condition, a visibility that follows the
    /// condition. An element takes as children the number of entries that follow it which
    /// createFrameworkElement asks for (decorators one, a panel with a number that many); a panel
    /// with a panel table shows that table's entries. Entries of kinds that show nothing are left
    /// out. Texts, properties and conditions are resolved by the value resolver: rebuildContent
    /// builds everything anew, updateContent resolves again what can change (texts and
    /// properties with links, conditions, link buttons). Derived controls add their kinds.
    /// </summary>
    public partial class CBaseLayoutManagerControl : UserControl
    {
        protected IValueResolver m_valueResolver;
        protected ILinkResolver m_linkResolver;
        protected string m_strImageDirectory;
        protected readonly List<CConditionEvaluator> m_visibilityConditions = new List<CConditionEvaluator>();

        private readonly List<KeyValuePair<FrameworkElement, CLayoutTableEntry>> m_volatileElements = new List<KeyValuePair<FrameworkElement, CLayoutTableEntry>>();
        private readonly List<KeyValuePair<FrameworkElement, CProperty>> m_volatileProperties = new List<KeyValuePair<FrameworkElement, CProperty>>();
        private readonly List<CButtonLinkControl> m_linkControls = new List<CButtonLinkControl>();
        private CLayoutTable m_layoutTable;

        public void loadFromDataModel(CLayoutTable a_layoutTable, IValueResolver a_valueResolver, ILinkResolver a_linkResolver, string a_strImageDirectory)
        {
            m_layoutTable = a_layoutTable;
            m_valueResolver = a_valueResolver;
            m_linkResolver = a_linkResolver;
            m_strImageDirectory = a_strImageDirectory;
            rebuildContent();
        }

        public void rebuildContent()
        {
            // The lists are cleared first so that updateContent no longer touches elements of the
            // former build.
            m_visibilityConditions.Clear();
            m_volatileElements.Clear();
            m_volatileProperties.Clear();
            m_linkControls.Clear();
            // Cleared before the null check, so a control without a table shows nothing.
            Content = null;
            if (m_layoutTable == null)
            {
                return;
            }
            List<FrameworkElement> elements = buildEntries(m_layoutTable.layoutEntries);
            // A single element is shown directly; none or several go into a StackPanel.
            if (elements.Count == 1)
            {
                Content = elements[0];
            }
            else
            {
                StackPanel panel = new StackPanel();
                elements.ForEach(e => panel.Children.Add(e));
                Content = panel;
            }
            // Conditional elements start collapsed, so this first update is what can make them
            // visible.
            updateContent();
        }

        public void updateContent()
        {
            foreach (KeyValuePair<FrameworkElement, CLayoutTableEntry> element in m_volatileElements)
            {
                setValueForFrameworkElement(element.Key, element.Value);
            }
            foreach (KeyValuePair<FrameworkElement, CProperty> property in m_volatileProperties)
            {
                applyProperty(property.Key, property.Value);
            }
            updateVisiblityConditions();
            m_linkControls.ForEach(c => c.checkLink());
        }

        protected virtual void updateVisiblityConditions()
        {
            foreach (CConditionEvaluator condition in m_visibilityConditions)
            {
                condition.updateResult();
            }
        }

        /// <summary>
        /// The element of the entry with its properties and condition, or null when its kind shows
        /// nothing; a_nAddChildrenCount is the number of entries that follow and belong to it.
        /// </summary>
        protected FrameworkElement parseFrameworkElementEntry(CLayoutTableEntry a_entry, out int a_nAddChildrenCount)
        {
            bool bVolatile;
            FrameworkElement element = createFrameworkElement(a_entry, out bVolatile, out a_nAddChildrenCount);
            if (element == null)
            {
                return null;
            }
            if (bVolatile)
            {
                m_volatileElements.Add(new KeyValuePair<FrameworkElement, CLayoutTableEntry>(element, a_entry));
            }
            foreach (CProperty property in a_entry.properties)
            {
                applyProperty(element, property);
                // Every property is applied once here. Only those whose raw value the resolver
                // calls volatile are applied again on updateContent.
                if (m_valueResolver.isVolatile(property.Value))
                {
                    m_volatileProperties.Add(new KeyValuePair<FrameworkElement, CProperty>(element, property));
                }
            }
            // Only kinds with an independent condition get a visibility here; a blank condition
            // leaves the element always visible.
            if (a_entry.layoutEntryType.conditionType == ConditionType.Independent && a_entry.condition.Trim() != "")
            {
                CConditionEvaluator condition = new CConditionEvaluator(a_entry.condition, m_valueResolver);
                condition.PropertyChanged += (s, e) => element.Visibility = condition.currentValue ? Visibility.Visible : Visibility.Collapsed;
                // Hidden until the condition reports its value through PropertyChanged.
                element.Visibility = Visibility.Collapsed;
                m_visibilityConditions.Add(condition);
            }
            if (element is CButtonLinkControl)
            {
                m_linkControls.Add((CButtonLinkControl)element);
            }
            return element;
        }

        /// <summary>
        /// The element of an entry of the kinds of CLayoutEntryType (null for other kinds).
        /// a_bVolatile tells that its value names links, so that setValueForFrameworkElement must
        /// run again when they change.
        /// </summary>
        protected virtual FrameworkElement createFrameworkElement(CLayoutTableEntry a_entry, out bool a_bVolatile, out int a_nAddChildrenCount)
        {
            a_bVolatile = false;
            a_nAddChildrenCount = 0;
            CLayoutEntryType type = a_entry.layoutEntryType;
            FrameworkElement element = null;
            if (type == CLayoutEntryType.Text || type == CLayoutEntryType.MarkdownText || type == CLayoutEntryType.Image)
            {
                element = type == CLayoutEntryType.Text ? new TextBlock() : type == CLayoutEntryType.Image ? (FrameworkElement)new Image() : new CMarkDownTextBlock();
                setValueForFrameworkElement(element, a_entry);
                // The value is already shown at this point; a_bVolatile only decides whether
                // updateContent shows it again.
                a_bVolatile = m_valueResolver.isVolatile(m_valueResolver.parseText(((CLString)a_entry.Value.entryValue).rawValue, false));
                return element;
            }
            if (type == CLayoutEntryType.Border || type == CLayoutEntryType.ScrollViewer || type == CLayoutEntryType.Viewbox)
            {
                // Decorators take exactly one following entry, not counting entries that show
                // nothing.
                a_nAddChildrenCount = 1;
                return type == CLayoutEntryType.Border ? new Border() : type == CLayoutEntryType.Viewbox ? (FrameworkElement)new Viewbox()
                    : new ScrollViewer() { HorizontalScrollBarVisibility = ScrollBarVisibility.Auto, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            }
            if (type == CLayoutEntryType.StackPanel || type == CLayoutEntryType.DockPanel || type == CLayoutEntryType.WrapPanel || type == CLayoutEntryType.OverlapPanel || type == CLayoutEntryType.TablePanel)
            {
                // OverlapPanel and TablePanel both become a Grid. Without row and column
                // definitions a Grid lays its children on top of each other; a table panel gets
                // its definitions from rowCount and columnCount.
                Panel panel = type == CLayoutEntryType.StackPanel ? new StackPanel() : type == CLayoutEntryType.DockPanel ? new DockPanel()
                    : type == CLayoutEntryType.WrapPanel ? (Panel)new WrapPanel() : new Grid();
                object content = a_entry.Value.entryValue;
                // An int is the number of following entries that become children. A panel table
                // supplies the children itself and leaves the count at 0. No table with a
                // non-empty value means the named table does not exist. An empty value gives an
                // empty panel.
                if (content is int)
                {
                    a_nAddChildrenCount = (int)content;
                }
                else if (content != null)
                {
                    buildEntries(((CPanelTable)content).layoutEntries).ForEach(e => addChild(panel, e));
                }
                else if (a_entry.Value.ToString() != "")
                {
                    throw new InvalidDataException("The panel table " + a_entry.Value + " of entry " + a_entry.id + " in table " + a_entry.layoutTable.name + " does not exist.");
                }
                return panel;
            }
            if (type == CLayoutEntryType.Rectangle)
            {
                return new Rectangle();
            }
            if (type == CLayoutEntryType.Ellipse)
            {
                return new Ellipse();
            }
            if (type == CLayoutEntryType.Line)
            {
                return new Line();
            }
            if (type == CLayoutEntryType.Needle)
            {
                return new CNeedle();
            }
            return null;
        }

        /// <summary>
        /// Shows the entry's value (the text of texts, the image of images) in its element.
        /// </summary>
        protected virtual void setValueForFrameworkElement(FrameworkElement a_frameworkElement, CLayoutTableEntry a_entry)
        {
            // Entries whose value is no text, such as panels and shapes, keep what they show.
            CLString text = a_entry.Value.entryValue as CLString;
            if (text == null)
            {
                return;
            }
            string strText = m_valueResolver.parseText(text.rawValue);
            if (a_frameworkElement is CMarkDownTextBlock)
            {
                ((CMarkDownTextBlock)a_frameworkElement).markDownText = strText;
            }
            else if (a_frameworkElement is TextBlock)
            {
                ((TextBlock)a_frameworkElement).Text = strText;
            }
            else if (a_frameworkElement is Image)
            {
                ((Image)a_frameworkElement).Source = CIconManager.getImage(strText, m_strImageDirectory);
            }
        }

        /// <summary>
        /// The elements of the entries (those that show something), each with the entries that
        /// follow it as its children.
        /// </summary>
        private List<FrameworkElement> buildEntries(IList<CLayoutTableEntry> a_entries)
        {
            List<FrameworkElement> elements = new List<FrameworkElement>();
            int nIndex = 0;
            // Each buildEntry call consumes an entry together with all entries it takes as
            // children, so the index always moves on.
            while (nIndex < a_entries.Count)
            {
                FrameworkElement element = buildEntry(a_entries, ref nIndex);
                if (element != null)
                {
                    elements.Add(element);
                }
            }
            return elements;
        }

        private FrameworkElement buildEntry(IList<CLayoutTableEntry> a_entries, ref int a_nIndex)
        {
            // Children are built recursively, so a child takes its own children first. For
            // example, StackPanel 2, Border, Text A, Text B gives a StackPanel holding a Border
            // around Text A, followed by Text B.
            CLayoutTableEntry entry = a_entries[a_nIndex++];
            int nChildren;
            FrameworkElement element = parseFrameworkElementEntry(entry, out nChildren);
            while (nChildren > 0)
            {
                if (a_nIndex >= a_entries.Count)
                {
                    throw new InvalidDataException("The entry " + entry.id + " of table " + entry.layoutTable.name + " lacks the entries it shows.");
                }
                FrameworkElement child = buildEntry(a_entries, ref a_nIndex);
                // Entries that show nothing do not count as children; the next entry is taken
                // instead.
                if (child != null)
                {
                    addChild(element, child);
                    nChildren--;
                }
            }
            return element;
        }

        private static void addChild(FrameworkElement a_parent, FrameworkElement a_child)
        {
            // Border and Viewbox are Decorators and hold one child; ScrollViewer is a
            // ContentControl.
            if (a_parent is Panel)
            {
                ((Panel)a_parent).Children.Add(a_child);
            }
            else if (a_parent is Decorator)
            {
                ((Decorator)a_parent).Child = a_child;
            }
            else
            {
                ((ContentControl)a_parent).Content = a_child;
            }
        }

        /// <summary>
        /// Sets the property, resolved, on the element: the sides of margins and borders, the place
        /// in a dock or table panel, the rows and columns of a table panel and the highlight here;
        /// any other by the element's property of that name.
        /// </summary>
        private void applyProperty(FrameworkElement a_element, CProperty a_property)
        {
            string strName = a_property.propertyType.ToString();
            string strValue = m_valueResolver.parseText(a_property.Value).Trim();
            // A blank value sets nothing, so a volatile property that resolves to blank keeps its
            // former value.
            if (strValue == "")
            {
                return;
            }
            switch (strName)
            {
                case "LeftMargin":
                case "TopMargin":
                case "RightMargin":
                case "BottomMargin":
                    // Only the named side changes; the other sides keep their values.
                    a_element.Margin = withSide(a_element.Margin, strName, number(strValue));
                    return;
                // These properties require a Border element.
                case "LeftBorderThickness":
                case "TopBorderThickness":
                case "RightBorderThickness":
                case "BottomBorderThickness":
                    ((Border)a_element).BorderThickness = withSide(((Border)a_element).BorderThickness, strName, number(strValue));
                    return;
                case "DockPanel_Dock":
                    // The parse is case-insensitive, so "left" works.
                    DockPanel.SetDock(a_element, (Dock)Enum.Parse(typeof(Dock), strValue, true));
                    return;
                case "TablePanel_row":
                    // The cast truncates, so "1.7" gives row 1.
                    Grid.SetRow(a_element, (int)number(strValue));
                    return;
                case "TablePanel_column":
                    Grid.SetColumn(a_element, (int)number(strValue));
                    return;
                case "rowCount":
                    // Rows are only added up to the count, never removed. With 2 rows and "4", two
                    // Auto rows are added; a lower count later leaves the extra rows in place.
                    for (int i = ((Grid)a_element).RowDefinitions.Count; i < number(strValue); i++)
                    {
                        ((Grid)a_element).RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                    }
                    return;
                case "columnCount":
                    for (int i = ((Grid)a_element).ColumnDefinitions.Count; i < number(strValue); i++)
                    {
                        ((Grid)a_element).ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
                    }
                    return;
                case "highlight":
                    // Boolean.Parse takes "true" or "false" in any case; "1" throws.
                    a_element.Effect = Boolean.Parse(strValue) ? new DropShadowEffect() { Color = Colors.Red, ShadowDepth = 0, BlurRadius = 12 } : null;
                    return;
            }
            // Any other name must match a writable property of the element; the name is the text
            // of the property type.
            PropertyDescriptor descriptor = TypeDescriptor.GetProperties(a_element)[strName];
            if (descriptor == null || descriptor.IsReadOnly)
            {
                throw new InvalidDataException("A " + a_element.GetType().Name + " has no property " + strName + ".");
            }
            // Text properties get the value as it is. Others are converted from the invariant
            // form, e.g. "12.5" for Width.
            bool bText = descriptor.PropertyType == typeof(string) || descriptor.PropertyType == typeof(object);
            descriptor.SetValue(a_element, bText ? strValue : descriptor.Converter.ConvertFromInvariantString(strValue));
        }

        private static double number(string a_strValue)
        {
            // A comma counts as the decimal point: "1,5" gives 1.5, and "1,000" gives 1.
            return Double.Parse(a_strValue.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private static Thickness withSide(Thickness a_thickness, string a_strSide, double a_dValue)
        {
            // The side is chosen by the name's prefix; any name not starting with Left, Top or
            // Right sets Bottom.
            if (a_strSide.StartsWith("Left", StringComparison.Ordinal))
            {
                a_thickness.Left = a_dValue;
            }
            else if (a_strSide.StartsWith("Top", StringComparison.Ordinal))
            {
                a_thickness.Top = a_dValue;
            }
            else if (a_strSide.StartsWith("Right", StringComparison.Ordinal))
            {
                a_thickness.Right = a_dValue;
            }
            else
            {
                a_thickness.Bottom = a_dValue;
            }
            return a_thickness;
        }
    }
}
