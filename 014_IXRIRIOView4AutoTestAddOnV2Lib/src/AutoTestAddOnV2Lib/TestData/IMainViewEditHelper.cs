/*
 * Gets and sets repetition counts by identifier string, finds a parent wrapper for an identifier,
 * and names special parameters by their numeric ID.
 */
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestData;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestData;

public interface IMainViewEditHelper
{
    uint? GetRepetitionFromObject(string a_ident);
    bool SetRepetitionFromObject(string a_ident, uint a_uiRepetition);
    CWrapperTestBase HasParent(string a_ident);
    string HandleSpecialParameterName(int a_id);
}
