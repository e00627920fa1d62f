using System;

namespace IXRIRIO.PureBaseTools
{
    /// <summary>
    /// Names the source code revision an assembly was built from.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
    public class SourceCodeRevisionAttribute : Attribute
    {
        private string m_strSourceCodeRevInfo;

        public SourceCodeRevisionAttribute(string a_strSourceCodeRevInfo)
        {
            m_strSourceCodeRevInfo = a_strSourceCodeRevInfo;
        }

        public string sourceCodeRevInfo
        {
            get { return m_strSourceCodeRevInfo; }
        }
    }
}
