/*
 * Holds one selectable option for a multi-select control: a display text, a value, extra info text
 * and a selection flag. Each setter raises a change notification only when the new value differs,
 * so assigning the same value again stays silent.
 */
using IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.ViewModel
{
    public class CMultiSelectItem : NotificationObject
    {
        #region private vars

        private string m_text;
        private string m_value;
        private string m_infos;
        private bool m_isSelected;

        #endregion // private vars

        #region public accessors

        public string text
        {
            get { return m_text; }
            set
            {
                // String comparison here is by content, so assigning an equal string does not
                // notify.
                if (value != m_text)
                {
                    m_text = value;
                    OnPropertyChanged(nameof(this.text));
                }
            }
        }

        public string value
        {
            get { return m_value; }
            set
            {
                if (value != m_value)
                {
                    m_value = value;
                    OnPropertyChanged(nameof(this.value));
                }
            }
        }

        public string infos
        {
            get { return m_infos; }
            set
            {
                if (value != m_infos)
                {
                    m_infos = value;
                    OnPropertyChanged(nameof(this.infos));
                }
            }
        }


        /// <summary>
        /// Starts false after the default constructor, just as the text members start null.
        /// </summary>
        public bool isSelected
        {
            get { return m_isSelected; }
            set
            {
                if (value != m_isSelected)
                {
                    m_isSelected = value;
                    OnPropertyChanged(nameof(this.isSelected));
                }
            }
        }

        #endregion // public accessors


        #region Constructors

        /// <summary>
        /// Default ctor
        /// </summary>
        public CMultiSelectItem()
        {
            
        }
        #endregion // Constructors

    }
}
