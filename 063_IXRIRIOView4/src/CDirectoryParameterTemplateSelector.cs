using System.Windows;
using System.Windows.Controls;

using IXRIRIO.CoreObjects;

namespace IXRIRIO.View4
{
    /// <summary>
    /// This TemolateSelector chooses the template for a directory or for a parameter
    /// </summary>
    class CDirectoryParameterTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// The template for directories, build in code
        /// </summary>
        internal DataTemplate directoryTemplate
        {
            get;
            set;
        }

        /// <summary>
        /// The template for parameters, defined in xaml
        /// </summary>
        internal DataTemplate parameterTemplate
        {
            get;
            set;
        }

        internal DataTemplate separatorTemplate
        {
            get;
            set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public CDirectoryParameterTemplateSelector()
        {
            // An empty template, so separator entries render nothing. The other two templates stay
            // null until they are assigned from outside.
            separatorTemplate = new DataTemplate();
        }

        /// <summary>
        /// overwritten function - SelectTemplate - gets the template for the current item
        /// </summary>
        /// <param name="item">current item</param>
        /// <param name="container">container of this template</param>
        /// <returns>
        /// template for the current item
        /// </returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Every item must be a CListViewEntry; any other item yields null here and fails on
            // the next line.
            CListViewEntry l_listViewEntry = item as CListViewEntry;
            if (l_listViewEntry.treeNode.treeItemType == TTreeItemTypes.cDirectory)
            {
                return directoryTemplate;
            }
            else if (l_listViewEntry.treeNode.treeItemType == TTreeItemTypes.empty)
            {
                return separatorTemplate;
            }
            else
            {
                // Every type other than directory and empty gets the parameter template.
                return parameterTemplate;
            }
        }
    }
}
