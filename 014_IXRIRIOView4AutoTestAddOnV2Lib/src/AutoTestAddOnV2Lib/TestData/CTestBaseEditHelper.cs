/*
 * Pairs a selected object identifier string with an IMainViewEditHelper. Both are fixed in the
 * constructor and exposed read-only, so callers can pass them as one object.
 */
namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestData
{
    public class CTestBaseEditHelper
    {
        private string _selected_Object_IdentTestExt;
        private IMainViewEditHelper _mainViewEditHelper;

        public CTestBaseEditHelper(string a_Selected_Object_IdentTestExt, IMainViewEditHelper a_mainViewEditHelper)
        {
            this._selected_Object_IdentTestExt = a_Selected_Object_IdentTestExt;

            this._mainViewEditHelper = a_mainViewEditHelper;
        }

        public string Selected_Object_IdentTestExt
        {
            get { return _selected_Object_IdentTestExt; }
        }

        public IMainViewEditHelper MainViewEditHelper
        {
            get { return _mainViewEditHelper; }
        }
    }
}
