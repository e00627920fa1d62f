using System;
using System.Globalization;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.CalsaLor.DynamicTestReport
{
    public class CValueCourse
    {
        IApplicationInfo m_appInfo;

        IApplicationControlManagerBase m_appRemote;
        
        /// <summary>
        /// size of the data.
        /// </summary>
        public int size { get; private set; }
        
        /// <summary>
        /// descriptor of the data.
        /// </summary>
        public CDataDescriptor dataDescriptor {get;}

        /// <summary>
        /// descriptor of the reference parameter.
        /// </summary>
        /// <remarks>
        /// the reference parameter can contain a factor for raw value data to establish the unity to process data.
        /// </remarks>
        public CDataDescriptor referenceParameterDataDescriptor {get; private set;}
        
        /// <summary>
        /// reference parameter factor for raw data.
        /// </summary>
        public int factorRawValue {get; set;}

        /// <summary>
        /// current parameter id of the reference parameter.
        /// </summary>
        /// <returns> current reference parameter id.</returns>
        public int getReferenceParameterID(){
            return m_appInfo.getDatabase().currentParameterTable
                .parameters[referenceParameterDataDescriptor.parameterStartID].intValue;
        }

        /// <summary>
        /// sets the current parameter id of the reference parameter.
        /// </summary>
        /// <param name="a_nParameterID"></param>
        /// <param name="a_source"></param>
        /// <param name="a_bUseParameterConversion"></param>
        public void setReferenceParameterID(int a_nParameterID, TParameterDataSource a_source, bool a_bUseParameterConversion){
            IBaseParameter referenceParameter = m_appInfo.getDatabase().currentParameterTable.parameters[referenceParameterDataDescriptor.parameterStartID];

            referenceParameter.intValue = a_nParameterID;
            referenceParameter.parameterSource = a_source;

            // A value set from the GUI is marked unmodified, so it counts as default rather than
            // as a pending change.
            if (a_source == TParameterDataSource.userAction){
                referenceParameter.modifiedFlag = false;
            }

            if (a_bUseParameterConversion){
                // Both values are parsed with the invariant culture, so the stored strings must
                // use a dot as decimal separator whatever the machine locale is.
                double sensValue = double.Parse(referenceParameter.getValue("ParameterConversion"), CultureInfo.InvariantCulture);
                // The conversion factor is read from the parameter whose id was just stored, so
                // the id must be assigned before this lookup.
                double parameterConversionFactor = double.Parse(m_appInfo.getDatabase().currentParameterTable.parameters[referenceParameter.intValue].getValue("ConversionFactor"), CultureInfo.InvariantCulture);

                // The quotient is truncated toward zero, for example 10.0 / 4.0 gives 2, and a
                // quotient below 1 gives a factor of 0; a zero conversion factor yields infinity
                // and an undefined int cast.
                factorRawValue = (int)(sensValue/parameterConversionFactor);
            }
        }
        /// <summary>
        /// Creates a course data instance.
        /// </summary>
        /// <param name="a_nSize"></param>
        /// <param name="a_descriptor"></param>
        /// <param name="a_appInfo"></param>
        /// <param name="a_appRemote"></param>
        /// <param name="a_nReferenceParameterID"> parameter id for the reference parameter.</param>
        public CValueCourse(int a_nSize, CDataDescriptor a_descriptor, IApplicationInfo a_appInfo, IApplicationControlManagerBase a_appRemote, int a_nReferenceParameterID){
            size = a_nSize;
            dataDescriptor = a_descriptor;
            m_appInfo = a_appInfo;
            m_appRemote = a_appRemote;
            referenceParameterDataDescriptor = new CDataDescriptor(a_nReferenceParameterID, CDataDescriptor.ReportDataType.INT32);
            // A factor of 1 leaves raw values unchanged until a conversion sets a different
            // factor.
            factorRawValue = 1;
        }
        
        /// <summary>
        /// returns the raw data in the given index.
        /// </summary>
        /// <param name="a_nIndex"></param>
        /// <returns></returns>
        public int getRawData(int a_nIndex){
            return getParameter(a_nIndex).intValue;
        }
        
        /// <summary>
        /// returns the post-processed data in the given index.
        /// </summary>
        /// <param name="a_nIndex"> position index of the value.</param>
        /// <returns> post-processed value as string.</returns>
        public String getProcessedData(int a_nIndex){
            IBaseParameter parameter = getParameter(a_nIndex);
            
            // short.MaxValue marks a missing sample and is shown as an empty string instead of a
            // processed value.
            if (parameter.intValue == short.MaxValue){
                return "";
            }
            
            return parameter.getProcessed();
        }

       /// <summary>
       /// returns the value in the database table for parameter at given index.
       /// </summary>
       /// <param name="a_nIndex"> position index.</param>
       /// <returns> value in database table on given index.</returns>
        private IBaseParameter getParameter(int a_nIndex){
            return m_appInfo.getDatabase().currentParameterTable
                .parameters[dataDescriptor.parameterStartID + a_nIndex];
        }
        
        
        /// <summary>
        /// sets the course data of the stored reference parameter from the string.
        /// </summary>
        /// <param name="a_strData"> string which contains the data for this reference parameter.</param>
        /// <param name="a_nIndex"> position index for the first value.</param>
        /// <param name="a_nSize"> amount of data points.</param>
        /// <param name="a_bUseMorolaFormat"> flag if the data is stored in Morola-format.</param>
        public void setAllCourseDataInvoked(string a_strData, int a_nIndex, int a_nSize, bool a_bUseMorolaFormat){
            Action delegateData = () =>
            {
                // Each value takes dataDescriptor.size * 2 characters, for example 4 characters
                // for a 2-byte value, so the string must hold at least a_nSize times that many
                // characters or Substring throws.
                for(int i = 0; i < a_nSize * dataDescriptor.size * 2; i += dataDescriptor.size * 2){
                    // Values are stored from a_nIndex onward with a rising index, and each one is
                    // scaled by factorRawValue inside setCourseData.
                    setCourseData(a_nIndex++,
                        dataDescriptor.extractInteger(a_strData.Substring(i, dataDescriptor.size*2),a_bUseMorolaFormat),
                        TParameterDataSource.device);
                }
            };

            // The writes run through the remote invoke object, so the database is only changed in
            // the context that object invokes into.
            m_appRemote.invokeObject.invoke(delegateData);
        }

        /// <summary>
        /// sets course data by parameter id on the given position in the database table.
        /// </summary>
        /// <param name="a_nIndex"> position index.</param>
        /// <param name="a_nValue">Value which should be stored.</param>
        /// <param name="a_source">the source of the Parameter Data.</param>
        public void setCourseData(int a_nIndex, int a_nValue, TParameterDataSource a_source)
        {
            IBaseParameter parameter = getParameter(a_nIndex);

            parameter.intValue = a_nValue;

            // The missing-value marker is kept unscaled so it can still be recognised when it is
            // read back.
            if(a_nValue != short.MaxValue){
                // Scaling happens in int arithmetic, so a large raw value times the factor can
                // overflow without any error.
                parameter.intValue *= factorRawValue;
            }
            
            // The source is set after the value so the parameter ends up tagged with the caller's
            // source.
            parameter.parameterSource = a_source;

            if (a_source == TParameterDataSource.userAction){
                parameter.modifiedFlag = false;
            }
        }
        /// <summary>
        /// initialize the course data with default values and set them to be loaded from the GUI.
        /// </summary>
        public void initCourseData(){
            // Only the first size entries after parameterStartID are reset to their defaults.
            for(int i = 0; i < size; ++i){
                IBaseParameter parameter = getParameter(i);
                
                parameter.Value = parameter.defaultValue;
                parameter.parameterSource = TParameterDataSource.userAction;
                parameter.modifiedFlag = false;
            }
        }
    }
}
