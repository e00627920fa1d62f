using IXRIRIO.GenericSCM2;

namespace IXRIRIO.CoreSCS
{
    /// <summary>
    /// What the communication server core needs of the platform: the communication module (SCM)
    /// of a type name.
    /// </summary>
    public interface ICoreSCSProvider
    {
        ISCM createSCM(string a_strTypeName);
    }
}
