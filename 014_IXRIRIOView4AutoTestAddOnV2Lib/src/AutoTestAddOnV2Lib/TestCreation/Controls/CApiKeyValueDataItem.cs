/*
 * Key-value data item with an Added flag that notifies bound views through PropertyChanged, and a
 * public Id field.
 */
using System.ComponentModel;
using static IXRIRIO.View4.AutoTestAddOnV2Lib.TestData.CTestControl;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.Controls
{
    public class CApiKeyValueDataItem : CKeyValueData, INotifyPropertyChanged
    {
        private bool added = false;
        public event PropertyChangedEventHandler PropertyChanged = null;
        public bool Added 
        { 
            get { return added; } 
            set
            {
                added = value;
                // Fires on every assignment, even when the new value equals the old one.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Added"));
            }
        }
        public int Id;
    }
}
