using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// The data part of a screen module (SIF) of a directory.
    /// </summary>
    public interface IfSIF4DataCore
    {
        void create(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo);
        void updateToSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo);
        void updateFromSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo);
        void setLanguage(string a_language);

        /// <summary>Adds the data of the screen module to a data set (export of the directory).</summary>
        void exportToDataSet(CTurboDataSet a_dataSet);
    }
}
