using System;
using System.Globalization;
using System.Windows.Data;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.View4.TrendViewerAddOn
{
  /// <summary>
  /// A parameter shown by its name (in the current language of the database).
  /// </summary>
  public class CParameterToNameConverter : IValueConverter
  {
    public virtual object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
    {
      return (a_value as IBaseParameter)?.name;
    }

    public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
    {
      throw new NotSupportedException();
    }
  }
}
