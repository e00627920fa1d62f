/*
 * Defines an abstract base for test files built on CTurboDataSetFile, with CTestControl as its
 * concrete form; both only pass the file name to the base constructor.
 */
using System.Collections.Concurrent;
using System.IO.Compression;
using DocumentFormat.OpenXml.Wordprocessing;
using log4net;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.TurboDataSet;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Model;

internal abstract class CAutoTestFile : CTurboDataSetFile
{
    #region Construction

    protected CAutoTestFile(string a_FileName) : base(a_FileName)
    {
    }

    #endregion Construction
}

internal class CTestControl : CAutoTestFile
{
    #region <<< Construction >>>

    public CTestControl(string a_FileName) : base(a_FileName)
    {
    }

    #endregion
}
