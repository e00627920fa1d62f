using IXRIRIO.View4.AutoTestAddOnV2Lib.TestData;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.ViewModel
{
    /// <summary>
    /// A tag of a test control as the tags tree and the tag chips show it. A tag taken over from a
    /// child test control keeps that child (FromChild); repeats of it are counted.
    /// </summary>
    public class CTreeTagItemViewModel : TreeItem
    {
        private string m_strTitle;
        private string m_strColor;
        private bool m_bIsAdded;
        private bool m_bIsEnabled = true;
        private int m_nCount = 1;
        private string m_strToolTipText = string.Empty;
        private bool m_bEdit;

        public CTreeTagItemViewModel(CTestControl a_child)
        {
            Child = a_child;
        }

        /// <summary>
        /// The child test control the tag comes from; null for the control's own tags.
        /// </summary>
        public CTestControl Child { get; }

        public bool FromChild => Child != null;

        public int TagId { get; set; }

        public int? Position { get; set; }

        public string SavedFullPath { get; set; }

        /// <summary>
        /// Set while the tree is being filled, so that the check box events change no test.
        /// </summary>
        public bool LoadingData { get; set; }

        public string Title
        {
            get { return m_strTitle; }
            set { m_strTitle = value; OnPropertyChanged(); }
        }

        public string Color
        {
            get { return m_strColor; }
            set { m_strColor = value; OnPropertyChanged(); }
        }

        public bool IsAdded
        {
            get { return m_bIsAdded; }
            set { m_bIsAdded = value; OnPropertyChanged(); }
        }

        public bool IsEnabled
        {
            get { return m_bIsEnabled; }
            set { m_bIsEnabled = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// How many child test controls carry the tag.
        /// </summary>
        public int Count
        {
            get { return m_nCount; }
            set { m_nCount = value; OnPropertyChanged(); }
        }

        public string ToolTipText
        {
            get { return m_strToolTipText; }
            set { m_strToolTipText = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// The tag's text is being edited in the tags tree.
        /// </summary>
        public bool Edit
        {
            get { return m_bEdit; }
            set { m_bEdit = value; OnPropertyChanged(); }
        }

        public override string ToString()
        {
            return m_strTitle ?? base.ToString();
        }
    }
}
