using System.Windows.Controls;

namespace IXRIRIO.TV4DatabasePrinter
{
    /// <summary>
    /// A legend panel that a page shows above its footer (CPrFixedPage.ShowCaption); its entries
    /// are the panel's children.
    /// </summary>
    public class CPrLegende : StackPanel
    {
    }
}
