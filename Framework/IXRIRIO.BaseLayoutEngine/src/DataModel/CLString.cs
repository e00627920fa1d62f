using System.ComponentModel;
using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.BaseLayoutEngine.DataModel
{
    /// <summary>
    /// A text of a layout file that may stand for a text of the language table: "$$$id" is the
    /// text of id in the current language (variant), any other text stands for itself
    /// (invariant). Terms in braces are left to the value resolver that shows it.
    /// </summary>
    public class CLString : INotifyPropertyChanged
    {
        private const string TEXT_ID_PREFIX = "$$$";

        private string m_strRawValue;

        public CLString(string a_strRawValue, CBaseLanguageResourceManager a_rm)
        {
            m_strRawValue = a_strRawValue ?? "";
            rm = a_rm;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The text as the file writes it.
        /// </summary>
        public string rawValue
        {
            get { return m_strRawValue; }
            set
            {
                if (m_strRawValue != value)
                {
                    m_strRawValue = value ?? "";
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("rawValue"));
                }
            }
        }

        /// <summary>
        /// The language texts the ids are looked up in.
        /// </summary>
        public CBaseLanguageResourceManager rm { get; private set; }

        /// <summary>
        /// Replaces a text id by its text in the current language.
        /// </summary>
        public void makeInvariant()
        {
            if (m_strRawValue.StartsWith(TEXT_ID_PREFIX, System.StringComparison.Ordinal))
            {
                rawValue = rm.getString(m_strRawValue.Substring(TEXT_ID_PREFIX.Length));
            }
        }

        /// <summary>
        /// Makes the text stand for the language text of the id.
        /// </summary>
        public void makeVariant(string a_strToken)
        {
            rawValue = TEXT_ID_PREFIX + a_strToken;
        }

        public override string ToString()
        {
            return m_strRawValue;
        }
    }
}
