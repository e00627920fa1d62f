namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestData
{
    /// <summary>
    /// A parameter written while the device is configured for the test (table "Configure_Param").
    /// </summary>
    public class CInstructionConfigureParam : CInstructionParaBase
    {
        public string Value { get; set; } = "";
        public bool VerifyRead { get; set; }
        public string MessageBoxData { get; set; } = "";
        public string MessageBoxLanguageData { get; set; } = "";
        public int PostWriteDelay { get; set; }
        public bool WriteShouldBeSuccessfull { get; set; }
        /// <summary>
        /// Parameter whose value is written instead of Value.
        /// </summary>
        public int? CrossReferenceParameter { get; set; }

        public static CInstructionConfigureParam Read(IXRIRIO.TurboDataSet.CTurboDataTable a_Table, int a_nRow)
        {
            var param = new CInstructionConfigureParam();
            param.readBase(a_Table, a_nRow);
            param.Value = read(a_Table, "Value", a_nRow);
            param.VerifyRead = readBool(a_Table, "verifyRead", a_nRow);
            param.MessageBoxData = read(a_Table, "MessageBoxData", a_nRow);
            param.MessageBoxLanguageData = read(a_Table, "MessageBoxLanguageData", a_nRow);
            // When readInt gives no value, the delay is 0 ms, so no pause follows the write.
            param.PostWriteDelay = readInt(a_Table, "PostWriteDelay [ms]", a_nRow) ?? 0;
            param.WriteShouldBeSuccessfull = readBool(a_Table, "WriteShouldBeSuccessfull", a_nRow);
            // Stays null when the row gives no number, unlike PostWriteDelay, which falls back to
            // 0.
            param.CrossReferenceParameter = readInt(a_Table, "crossReferenceParameter", a_nRow);
            return param;
        }
    }
}
