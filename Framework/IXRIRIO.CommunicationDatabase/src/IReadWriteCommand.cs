using System.Collections.Generic;
using System.IO;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.CommunicationDatabase
{
    /// <summary>
    /// The protocol part of a database command: how it is read from a command table row or from a
    /// binary database, and how many request bytes it adds.
    /// </summary>
    public interface IReadWriteCommand<R, W>
        where R : class, IReadWriteCommand<R, W>, new()
        where W : class, IReadWriteCommand<R, W>, new()
    {
        int size { get; }
        void parse(CTurboDataTable a_CommandTable, int a_nRow, Dictionary<string, CParameter<R, W>> a_parameterDict);
        void loadCommandBinary(BinaryReader a_binaryReader, Dictionary<string, CParameter<R, W>> a_parameterDict);
    }
}
