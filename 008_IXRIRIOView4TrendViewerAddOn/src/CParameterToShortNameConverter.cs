using System;
using System.Globalization;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.View4.TrendViewerAddOn
{
  /// <summary>
  /// A parameter shown by its short name (in the current language of the database).
  /// </summary>
  public class CParameterToShortNameConverter : CParameterToNameConverter
  {
    public override object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
    {
      return (a_value as IBaseParameter)?.shortName;
    }
  }
}
