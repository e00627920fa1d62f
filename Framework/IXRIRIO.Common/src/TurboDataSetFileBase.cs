using IXRIRIO.TurboDataSet;

namespace IXRIRIO.Common
{
    /// <summary>
    /// A file kept as a TurboDataSet: a derived class reads its content from the data set (and
    /// writes it into a new one to save).
    /// </summary>
    public abstract class TurboDataSetFileBase
    {
        /// <summary>
        /// The name of the file last read or written.
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// The data set of the file last read or written.
        /// </summary>
        protected CTurboDataSet TurboDataSet { get; private set; }

        protected abstract void Load(CTurboDataSet a_turboDataSet);

        protected abstract void Save(CTurboDataSet a_newTurboDataSet);

        public void Load(string a_strFileName)
        {
            CTurboDataSet dataSet = new CTurboDataSet();
            dataSet.readXml(a_strFileName);
            TurboDataSet = dataSet;
            FileName = a_strFileName;
            Load(dataSet);
        }

        public void Save(string a_strFileName)
        {
            CTurboDataSet dataSet = new CTurboDataSet();
            Save(dataSet);
            dataSet.saveXml(a_strFileName);
            TurboDataSet = dataSet;
            FileName = a_strFileName;
        }
    }
}
