/*
 * Base model for test steps stored as turbo data tables: each subclass names its table after its
 * own runtime type, inherits a required, indexed Id column, and can raise PropertyChanged
 * notifications from its property setters.
 */
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.TurboDataSet;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.CompilerServices;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps
{
    public class CTestStepBaseModel : CManagedTurboDataTable, INotifyPropertyChanged
    {
        public override string TableName
        {
            get
            {
                // GetType returns the runtime type, so each derived step class gets its own class
                // name as the table name rather than this base class's name.
                return GetType().Name;
            }
        }
        #region Columns

        /// <summary>
        /// Id holds -1 until a value is assigned.
        /// </summary>
        [CTurboDataSetColumn("Id", Required = true, Index = true)]
        public int Id { get; set; } = -1;

        #endregion

        public CTestStepBaseModel() { }

        //---------------------------------------------
        public override object Clone()
        {
            return new NotImplementedException();
        }


        //---------------------------------------------
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name when the caller omits it.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Unlike OnPropertyChanged, this passes the given value as the event sender instead of
        /// this object.
        /// </summary>
        protected void OnPropertyValueChanged(object value, [CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(value, new PropertyChangedEventArgs(propertyName));
        }
    }
}
