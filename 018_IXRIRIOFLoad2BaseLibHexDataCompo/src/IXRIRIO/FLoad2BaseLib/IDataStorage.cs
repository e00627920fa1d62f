using IXRIRIO.FLoad2BaseLib.HexDataComponents;
using System;

namespace IXRIRIO.FLoad2BaseLib
{
    /// <summary>
    /// Implementing instances provide storage facilities for module firmware files.
    /// </summary>
    public interface IDataStorage
    {
        /// <summary>
        /// Gets all module firmware hex file objects stored internally.
        /// </summary>
        CBaseHexFile[] firmwareFiles { get; }
        /// <summary>
        /// Gets all bootload image hex file objects stored internally.
        /// </summary>
        CBaseHexFile[] containerfirmwareFiles { get; }
        /// <summary>
        /// Gets the bootloader protocol used internally for the update processes.
        /// </summary>
        CBootloaderProtocol.Variants bootloaderProtocol { get; }
        /// <summary>
        /// Gets the file name used to store the data as binary.
        /// </summary>
        String fileNameStorage { get; }
        /// <summary>
        /// Gets a <see cref="CFirmwareFileStorage"/> object.
        /// </summary>
        CFirmwareFileStorage Default { get; }
        /// <summary>
        /// Gets a <see cref="CListFirmwareFileStorage"/> object.
        /// </summary>
        CListFirmwareFileStorage List { get; }
    }
}
