/*
 * Plain class with four public fields: read and write flags, a name and a translation key.
 */
namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Processing.CustomParameter;

using System.Xml.Serialization;

public class ICustomParameter {

#region Properties (4)

  public bool CanRead;
  
  public bool CanWrite;
  
  public string Name;
  
  public string NameTranslationKey;

#endregion Properties

}
