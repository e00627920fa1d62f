using System;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.DataModel
{
    /// <summary>
    /// Value to configure which expected and unexpected errors should be ignored
    /// </summary>
    public class CIgnoreError : IEquatable<CIgnoreError>
    {
        /// <summary>
        /// What class the parameter belongs to
        /// </summary>
        public enum EBelongsTo
        {
            /// <summary>
            /// CAutoTestBasisParameter
            /// </summary>
            CAutoTestBasisParameter,
            /// <summary>
            /// CConfigurationParameterItem
            /// </summary>
            CConfigurationParameterItem,
            /// <summary>
            /// CStartParameterItem
            /// </summary>
            CStartParameterItem,
            /// <summary>
            /// CWatchParameterItem
            /// </summary>
            CWatchParameterItem
        }

        /// <summary>
        /// The specific type of error
        /// </summary>
        public enum EIgnoreErrorType
        {
            /// <summary>
            /// Base_NotVisibleError
            /// </summary>
            Base_NotVisibleError,
            /// <summary>
            /// Config_WriteError
            /// </summary>
            Config_WriteError,
            /// <summary>
            /// Config_CheckWriteSuccessError
            /// </summary>
            Config_CheckWriteSuccessError,
            /// <summary>
            /// Config_ReadError
            /// </summary>
            Config_ReadError,
            /// <summary>
            /// Config_VerifyError
            /// </summary>
            Config_VerifyError,
            /// <summary>
            /// Start_WriteError
            /// </summary>
            Start_WriteError,
            /// <summary>
            /// Start_CheckWriteSuccessError
            /// </summary>
            Start_CheckWriteSuccessError,
            /// <summary>
            /// Watch_PreValuesRead
            /// </summary>
            Watch_PreValuesRead,
            /// <summary>
            /// Watch_PreValuesCheck
            /// </summary>
            Watch_PreValuesCheck,
            /// <summary>
            /// Watch_ActiveValuesRead
            /// </summary>
            Watch_ActiveValuesRead,
            /// <summary>
            /// Watch_ActiveValuesCheck
            /// </summary>
            Watch_ActiveValuesCheck,
            /// <summary>
            /// Watch_ExpectedValuesRead
            /// </summary>
            Watch_ExpectedValuesRead,
            /// <summary>
            /// Watch_ExpectedValuesCheck
            /// </summary>
            Watch_ExpectedValuesCheck,
            /// <summary>
            /// Watch_TimeOut
            /// </summary>
            Watch_TimeOut,
            /// <summary>
            /// Display_ReadError
            /// </summary>
            Display_ReadError,
            /// <summary>
            /// Display_VerifyError
            /// </summary>
            Display_VerifyError,
        }

        /// <summary>
        /// initialize the object
        /// </summary>
        /// <param name="a_SaveName">name of the object</param>
        /// <param name="a_BelongsTo">belongs to value</param>
        /// <param name="a_IgnoreErrorType">distinct type of error</param>
        /// <param name="a_TranslationKey">key to be used for the translation in lang_AutoTestExecutors.xaml</param>
        public CIgnoreError(string a_SaveName, EBelongsTo a_BelongsTo, EIgnoreErrorType a_IgnoreErrorType, string a_TranslationKey = null)
        {
            // The four values are stored as given. Only TranslationKey gets a fallback.
            this.SaveName         = a_SaveName;
            this.BelongsTo        = a_BelongsTo;
            this.IgnoreErrorType  = a_IgnoreErrorType;
            // Without an explicit key the save name doubles as the translation key, so translation
            // entries must then use that same name.
            this.TranslationKey   = a_TranslationKey ?? a_SaveName;
        }

        /// <summary>
        /// prints the name property
        /// </summary>
        /// <returns>save name</returns>
        public override string ToString()
        {
            // Lists or combo boxes that show the object without a template display the save name.
            return SaveName;
        }

        /// <summary>
        /// name of the parameter
        /// </summary>
        public string SaveName { get; set; }

        /// <summary>
        /// key to be used for the translation in lang_AutoTestExecutors.xaml
        /// </summary>
        public string TranslationKey { get; set; }

        /// <summary>
        /// Names the parameter class this entry applies to. The enum value names match those class
        /// names.
        /// </summary>
        public EBelongsTo BelongsTo { get; set; }

        /// <summary>
        /// Not part of equality. Two entries with different error types but the same save name
        /// compare equal.
        /// </summary>
        public EIgnoreErrorType IgnoreErrorType { get; set; }

        /// <inheritdoc/>
        public bool Equals(CIgnoreError a_IgnoreError)
        {
            // A null argument is never equal.
            if (a_IgnoreError == null)
            {
                return false;
            }
            if (ReferenceEquals(this, a_IgnoreError))
            {
                return true;
            }
            // The exact runtime type must match, so a derived instance never equals a base
            // instance with the same save name.
            if (GetType() != a_IgnoreError.GetType())
            {
                return false;
            }
            // Equality rests on SaveName alone, compared ordinally and case-sensitively, so save
            // names must be unique across all ignore errors. Two null names count as equal.
            return this.SaveName == a_IgnoreError.SaveName;
        }
    }
}
