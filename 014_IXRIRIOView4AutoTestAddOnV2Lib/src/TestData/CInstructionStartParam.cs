namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestData
{
    /// <summary>
    /// A parameter written when the test starts (table "Start_Param").
    /// </summary>
    public class CInstructionStartParam : CInstructionParaBase
    {
        public string StartValue { get; set; } = "";
        public int PostActionDelay { get; set; }
        public string MessageBoxData { get; set; } = "";
        /// <summary>
        /// Row ids of the message box texts per language, separated by blanks.
        /// </summary>
        public string MessageBoxLanguageData { get; set; } = "";
        public bool WriteShouldBeSuccessfull { get; set; }

        public static CInstructionStartParam Read(IXRIRIO.TurboDataSet.CTurboDataTable a_Table, int a_nRow)
        {
            var param = new CInstructionStartParam();
            param.readBase(a_Table, a_nRow);
            param.StartValue = read(a_Table, "StartValue", a_nRow);
            param.PostActionDelay = readInt(a_Table, "PostActionDelay [ms]", a_nRow) ?? 0;
            param.MessageBoxData = read(a_Table, "MessageBoxData", a_nRow);
            param.MessageBoxLanguageData = read(a_Table, "MessageBoxLanguageData", a_nRow);
            param.WriteShouldBeSuccessfull = readBool(a_Table, "WriteShouldBeSuccessfull", a_nRow);
            return param;
        }
    }
}
