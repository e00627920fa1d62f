using IXRIRIO.CoreDatabaseLogic;

namespace IXRIRIO.TrovisView4Logic
{
    /**
     * \brief Separator of the program's tree (a group heading in the parameter list).
     **/
    public class CTV4Separator : CBaseSeparator
    {
        public CTV4Separator(CBaseDatabase a_database, string a_strNameId)
            : base(a_database, a_strNameId)
        {
        }
    }
}
