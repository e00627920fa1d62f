/*
 * Holds the three report flags (valid, write-protected, reference) for a dynamic test report
 * entry, plus an error text and a diagram that the page controls use. Each flag lives in an
 * IBaseParameter that is injected from outside. All three parameter objects must be attached
 * through their set...Parameter methods before any flag is read or written, because the accessors
 * use them directly. Flags can be written one at a time or by type through setFlag, and read one
 * at a time or by name through getCurrentValueAsObject. Derived classes supply testStatusID and
 * can raise PropertyChanged through OnPropertyChanged.
 */
using System.ComponentModel;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;


namespace IXRIRIO.CalsaLor.DynamicTestReport
{
    //class used as parent for all other data class objects delivered to the controls of dynamic test report pages
    public class CReportData : CRawData, INotifyPropertyChanged
    {
        public const int NUMBER_OF_FLAGS = 3;
        private const int FRC_DYNAMIC_TEST_OFFSET = 2000;
        /// <summary>
        /// Backing parameter for the valid flag; it stays null until setValidParameter is called,
        /// so getIsValid and setIsValid throw a NullReferenceException before then.
        /// </summary>
        private IBaseParameter m_validParameter;
        private IBaseParameter m_writeProtectedParameter;
        private IBaseParameter m_referenceParameter;

        public enum ReportStatus //From FRC_STATUS_DYN_TEST
        {
            RS_NO_FUNCTION_PERFORMED = 0,
            RS_NO_ERROR = 1,
            RS_OUT_OF_MEMORY = 2020,
            RS_UNKNOWN = 255
        }

        public string errorText
        {
            set;
            get;
        }

        public CDiagramData diagram
        {
            set;
            get;
        }

        public void setValidParameter(IBaseParameter a_Parameter)
        {
            m_validParameter = a_Parameter;
        }
        public void setWriteProtectedParameter(IBaseParameter a_Parameter)
        {
            m_writeProtectedParameter = a_Parameter;
        }

        public void setReferenceParameter(IBaseParameter a_Parameter)
        {
            m_referenceParameter = a_Parameter;
        }


        /// <summary>
        /// Any nonzero intValue counts as true, so a stored 2 reads as valid, but setIsValid only
        /// ever writes 0 or 1.
        /// </summary>
        public bool getIsValid()
        {
            return m_validParameter.intValue != 0;
        }

        /// <summary>
        /// When the value comes from the device, modifiedFlag is cleared so the flag is marked as
        /// unmodified; for any other source the existing modifiedFlag is left as it is.
        /// </summary>
        public void setIsValid(bool a_bIsValid, TParameterDataSource a_source)
        {
            m_validParameter.intValue = a_bIsValid ? 1 : 0;
            m_validParameter.parameterSource = a_source;
            if (a_source == TParameterDataSource.device)
            {
                m_validParameter.modifiedFlag = false;
            }
        }

        public bool getIsWriteProtected()
        {
            return m_writeProtectedParameter.intValue != 0;
        }

        /// <summary>
        /// Follows the same source rule as setIsValid: only a device source clears modifiedFlag.
        /// </summary>
        public void setIsWriteProtected(bool a_bIsWriteProtected, TParameterDataSource a_source)
        {
            m_writeProtectedParameter.intValue = a_bIsWriteProtected ? 1 : 0;
            m_writeProtectedParameter.parameterSource = a_source;
            if (a_source == TParameterDataSource.device)
            {
                m_writeProtectedParameter.modifiedFlag = false;
            }
        }

        public bool getIsReference()
        {
            return m_referenceParameter.intValue != 0;
        }

        /// <summary>
        /// Follows the same source rule as setIsValid: only a device source clears modifiedFlag.
        /// </summary>
        public void setIsReference(bool a_bIsReference, TParameterDataSource a_source)
        {
            m_referenceParameter.intValue = a_bIsReference ? 1 : 0;
            m_referenceParameter.parameterSource = a_source;
            if (a_source == TParameterDataSource.device)
            {
                m_referenceParameter.modifiedFlag = false;
            }
        }

        /// <summary>
        /// This auto-property has a getter only and is never assigned here, so it returns 0 unless
        /// a derived class overrides it.
        /// </summary>
        public virtual int testStatusID { get; }

        public CReportData(CDataDescriptor[] a_descriptors, IApplicationInfo a_appInfo, int a_nRawDataIndex)
            : base(a_descriptors, a_appInfo, a_nRawDataIndex)
        {
            // Starts as an empty string instead of null.
            errorText = "";
        }

        /// <summary>
        /// a_nFlagType is compared with enumReportFlags values cast to int; any other number throws
        /// NotImplementedException instead of being ignored.
        /// </summary>
        public void setFlag(int a_nFlagType, bool a_bValue, TParameterDataSource a_source)
        {
            switch (a_nFlagType)
            {
                case (int)enumReportFlags.FLAG_REPORT_VALID:
                    setIsValid(a_bValue, a_source);
                    break;
                case (int)enumReportFlags.FLAG_REPORT_WRITE_PROTECTED:
                    setIsWriteProtected(a_bValue, a_source);
                    break;
                case (int)enumReportFlags.FLAG_REPORT_REFERENCE:
                    setIsReference(a_bValue, a_source);
                    break;
                default:
                    throw new System.NotImplementedException();
            }
        }

        #region IAttributeAccessor methods
        /// <summary>
        /// The three known names return a boxed bool; any other name returns the name itself, so
        /// "paramFoo" returns the string "paramFoo".
        /// </summary>
        public virtual object getCurrentValueAsObject(string a_strVarName)
        {
            object res = a_strVarName;
            switch (a_strVarName)
            {
                case "paramValidity":
                    res = this.getIsValid();
                    break;
                case "paramWriteProtection":
                    res = this.getIsWriteProtected();
                    break;
                case "paramReference":
                    res = this.getIsReference();
                    break;
            }
            return res;
        }
        #endregion IAttributeAccessor methods

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The null-conditional call does nothing when no handler has subscribed.
        /// </summary>
        protected void OnPropertyChanged(string a_propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(a_propertyName));
        }
        #endregion
    }
}
