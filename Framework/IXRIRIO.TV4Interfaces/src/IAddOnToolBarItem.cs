using System.ComponentModel;

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// A tool bar item of an add-on, placed in the tool bar toolBarName after nextName
    /// (nextOffset positions further).
    /// </summary>
    public interface IAddOnToolBarItem : INotifyPropertyChanged
    {
        /// <summary>The tool bar item (a GUI element).</summary>
        object toolBarItem { get; }
        int order { get; }
        string toolBarName { get; }
        string toolBarTitle { get; }
        string nextName { get; }
        int nextOffset { get; }
    }
}
