using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace IXRIRIO.TestDeviceAddOn
{
  /// <summary>
  /// Shows a parameter name in the flat test list: the list holds the parameters of whole
  /// subtrees one after the other, so the name is shown on one line without the tree's
  /// indentation (leading blanks and line breaks are dropped). Used as a markup extension.
  /// </summary>
  public class CTreeDepthListViewConverter : MarkupExtension, IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (value == null)
        return "";
      return value.ToString().Replace("\r", "").Replace("\n", " ").TrimStart();
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return Binding.DoNothing;
    }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      return this;
    }
  }
}
