using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.Events;

/// <summary>
/// The new language of the add-on window and the text manager that holds its texts.
/// </summary>
public class UpdateLanguageArgs
{
    public CWPFLanguageResourceManager LangManager { get; set; }

    public string Language { get; set; }
}
