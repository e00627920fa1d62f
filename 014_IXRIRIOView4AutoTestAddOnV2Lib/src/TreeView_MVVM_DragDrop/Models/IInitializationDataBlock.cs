/*
 * Declares read-only startup data: a configuration object, extra string-keyed settings, a test
 * directory, a language file and an operation mode, each exposed only as a getter.
 */
using IXRIRIO.View4.AutoTestAddOnV2Lib;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TreeView_MVVM_DragDrop.Models
{
    public interface IInitializationDataBlock
    {
        AutoTestAddOnV2Window.Config Option { get; }
        Dictionary<string, string> OtherSettings { get; }
        string TestDirectory { get; }
        string LanguageFile { get; }
        AutoTestAddOnV2Window.InitializationDataBlock.StateOperationMode OperationMode { get; }
    }
}
