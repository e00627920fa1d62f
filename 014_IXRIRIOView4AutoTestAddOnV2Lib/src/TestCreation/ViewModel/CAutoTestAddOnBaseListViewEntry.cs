/*
 * Wraps one auto test parameter for list view binding, passing reads and writes of id, display
 * area and display check flag straight through to the wrapped object. Derived entries can override
 * where the name comes from and can override Dispose, which does nothing here.
 */
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.DataModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.ViewModel
{
    /// <summary>
    /// Base list view entry wrapping an auto test parameter.
    /// It offers properties for binding.
    /// Contains base members only
    /// </summary>
    public class CAutoTestAddOnBaseListViewEntry : NotificationObject, IDisposable
    {
        /// <summary>
        /// Name of the wrapped parameter.
        /// </summary>
        virtual protected string GetParameterName
        {
            get { return this.baseParameter.name; }
        }

        public string unit
        {
            get
            {
                return this.GetBaseParameter.unitStr;
            }
        }

        public int id { get { return this.baseParameter.id; } set { this.baseParameter.id = value; } }

        public string displayArea {
            get
            {
                // Round trip between list and text: ["A","B"] becomes "A,B", and setting "A,,B,"
                // gives ["A","B"] again because empty parts are dropped; spaces are not trimmed,
                // so "A, B" keeps " B".
                return string.Join(",", this.baseParameter.displayArea);
            } 
            set 
            { 
                this.baseParameter.displayArea = new List<string>(value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)); 
            } 
        }

        public bool isDisplayCheckEnabled { get { return this.baseParameter.isDisplayCheckEnabled; } set { this.baseParameter.isDisplayCheckEnabled = value;}} 

        /// <summary>
        /// The x8 format pads to eight lowercase hex digits, so itemId 255 with treeId 3 gives
        /// "0x000000ff | 3".
        /// </summary>
        public string multiId { get { return string.Format("0x{0:x8} | {1}", this.baseParameter.itemId, this.baseParameter.treeId); } }

        /// <summary>
        /// Format index 0 is used twice, so the same itemId appears in decimal and then in hex.
        /// </summary>
        public string multiIdFull { get { return string.Format("Parameter Id: {0} (0x{0:x8}) | Tree Id: {1}", this.baseParameter.itemId, this.baseParameter.treeId); } }

        public string name { get { return GetParameterName; } } 

        public IAutoTestAddOnParameter baseParameter { get; private set; }

        public CAutoTestBasisParameter GetBaseParameter
        {
            get
            {
                // This is a direct cast, so it throws if the wrapped parameter is another
                // IAutoTestAddOnParameter type; unit reads through it.
                return (CAutoTestBasisParameter)baseParameter;
            }
        }

        public CAutoTestAddOnBaseListViewEntry(IAutoTestAddOnParameter a_parameter)
        {
            this.baseParameter = a_parameter;
        }

        virtual public void Dispose()
        {
        }
    }

}
