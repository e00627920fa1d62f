namespace IXRIRIO.BaseLayoutEngine.DataModel
{
    /// <summary>
    /// A property with its value as written in the layout file: a text that may hold terms in
    /// braces ("{&amp;12 * 2}"), which the layout resolves when it shows the entry.
    /// </summary>
    public class CProperty : CBaseLayoutEngineProperty
    {
        private string m_strValue = "";

        public string Value
        {
            get { return m_strValue; }
            set
            {
                if (m_strValue != value)
                {
                    m_strValue = value;
                    onPropertyChanged("Value");
                }
            }
        }
    }
}
