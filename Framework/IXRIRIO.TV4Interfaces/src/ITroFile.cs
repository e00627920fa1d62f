using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// A parameter file as add-ons see it: its data set, to which they add tables of their own.
    /// </summary>
    public interface ITroFile
    {
        CTurboDataSet dataSet { get; }
    }
}
