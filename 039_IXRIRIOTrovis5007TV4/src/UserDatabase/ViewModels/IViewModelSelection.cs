using System;

using IXRIRIO.CoreDatabaseLogic;

namespace IXRIRIO.Trovis5007_TV4.UserDatabase.ViewModels
{
    /// <summary>
    /// interface to select the corresponding ViewModel of an item to select an item in viewmodels
    /// </summary>
    public interface IViewModelSelection
    {
        /// <summary>
        /// Select the corresponding ViewModel of an item to select an item in viewmodels
        /// </summary>
        /// <param name="a_item">the selected item</param>
        void SelectViewModelOfItem(Object a_item);
    }
}
