using System.ComponentModel;

namespace IXRIRIO.BaseLayoutEngine.DataModel
{
    /// <summary>
    /// The value of a layout entry, read from the value column of its row (parse) and written
    /// back as getValueColumnText; entryValue is the value as the layout uses it.
    /// </summary>
    public abstract class CLayoutTableEntryValue : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public abstract object entryValue { get; set; }

        public abstract void parse(string a_strValue, CLayoutTable a_parentLayoutTable);

        /// <summary>
        /// The text of the value column.
        /// </summary>
        public virtual string getValueColumnText()
        {
            return ToString();
        }

        protected void onPropertyChanged(string a_strProperty)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(a_strProperty));
        }
    }
}
