namespace IXRIRIO.CalsaLor.DynamicTestReport
{
    /// <summary>
    /// The report screen of the step tests (full stroke tests): each report holds the values of
    /// CFSTReportData, the configuration those of CFSTConfigData.
    /// </summary>
    public class CFSTReportSif : CReportSif
    {
        protected override void createReportInternal(int a_nReportCount, CDataDescriptor[] a_dataDescriptors, CDataDescriptor[] a_configDescriptors)
        {
            for (int i = 0; i < a_nReportCount; i++)
            {
                m_reports.Add(new CFSTReportData(a_dataDescriptors, applicationInfo, i));
            }
            m_configData = new CFSTConfigData(a_configDescriptors, applicationInfo);
        }
    }
}
