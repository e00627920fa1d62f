namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TreeView_MVVM_DragDrop.Models;

/// <summary>
/// The identification of a test and its file name.
/// </summary>
public record IdentFilePair<TIdent, TFile>(TIdent Identification, TFile FileName);
