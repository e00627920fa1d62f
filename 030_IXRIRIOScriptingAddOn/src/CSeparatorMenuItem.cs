using IXRIRIO.TV4Interfaces;
using System.Windows.Controls;

namespace IXRIRIO.ScriptingAddOn
{
    /// <summary>
    /// A separator placed in the Options menu next to the scripting entry.
    /// </summary>
    class CSeparatorMenuItem : IAddOnMenuItem
    {
        /// <summary>
        /// The name of parent IAddOnMenuItem.
        /// </summary>
        public string parentMenuItemName
        {
            get { return "m_ctrlOptionMenuItem"; }
        }

        /// <summary>
        /// The name of the following IAddOnMenuItem, null if this IAddOnMenuItem as last one should be inserted. 
        /// </summary>
        public string nextName
        {
            get { return null; }
        }

        /// <summary>
        /// The distance to the following IAddOnMenuItem, used if the IAddOnMenuItem with the nextName were not found.
        /// </summary>
        public int nextOffset
        {
            get { return 0; }
        }

        /// <summary>
        /// The order for all IAddOnMenuItems with the same parent and nextName / nextOffset.
        /// </summary>
        public int order
        {
            // 3000 is one below CScriptingMenuItem's 3001, within the same parent and placement.
            get { return 3000; }
        }

        /// <summary>
        /// The MenuItem control.
        /// </summary>
        public object menuItem
        {
            get { return m_separator; }
        }

        /// <summary>
        /// The separator is created once per instance, so every read of menuItem returns the same
        /// element. A WPF element can have only one parent.
        /// </summary>
        private Separator m_separator = new Separator() { Name = "m_ctrlScriptingSeperatorMenuItem" };
    }
}
