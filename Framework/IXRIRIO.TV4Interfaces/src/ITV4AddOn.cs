using System.Collections.Generic;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// An add-on, created by the program from the add-on configuration.
    /// </summary>
    public interface ITV4AddOn
    {
        void setDatabase(IBaseDatabase a_database);
        void setOtherSettings(Dictionary<string, string> a_otherSettings);
        void startAddOn();
        void startAddOnsCompleted();
        IList<IAddOnWindow> addOnWindows { get; }
        IList<IAddOnMenuItem> addOnMenuItems { get; }
        IList<IAddOnToolBarItem> addOnToolBarItems { get; }
        IList<IAddOnListViewColumn> addOnListViewColumns { get; }
    }
}
