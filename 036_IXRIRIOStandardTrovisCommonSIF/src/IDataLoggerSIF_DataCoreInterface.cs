namespace IXRIRIO.StandardTrovisCommonSIF
{
    using IXRIRIO.CoreObjects;
	using IXRIRIO.IGfAllBase;
	using System.Collections.Generic;

    /// <summary>
    /// Passed to say why a multi graphic diagram must refresh, so a receiver can skip retranslation
    /// when the language did not change.
    /// </summary>
    public enum EMultiGraphicDiagramDataChangedReason
    {
        DataModelChanged,
        LanguageChanged,
        LanguageNotChanged,
    } // EMultiGraphicDiagramDataChangedReason
}
