namespace IXRIRIO.Common
{
    /// <summary>
    /// A TurboDataSet file of a class of its own, which is read into a new object of that class.
    /// </summary>
    public abstract class TurboDataSetFileBase<T> : TurboDataSetFileBase where T : TurboDataSetFileBase<T>, new()
    {
        /// <summary>
        /// Reads the file into a new object.
        /// </summary>
        public static T LoadFromXml(string a_strFileName)
        {
            T file = new T();
            file.Load(a_strFileName);
            return file;
        }
    }
}
