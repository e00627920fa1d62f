using IXRIRIO.Common;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest
{
    /// <summary>
    /// A failed display check of a run without an operator: the screen read and the reference, and
    /// the image files they are saved to for the report.
    /// </summary>
    public class CFailedDisplayObject
    {
        public CWriteableBitmapWithPixelsSavedInArray m_ActualScreen;
        public CWriteableBitmapWithPixelsSavedInArray m_SavedScreen;
        public string TestFileName { get; set; } = "";
        public string FileSaveName_Actual { get; set; } = "";
        public string FileSaveName_Saved { get; set; } = "";
    }
}
