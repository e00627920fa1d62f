namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// The action the program is running while it calls the hooks of a module. Each action has a
    /// bit of its own. All is a read or write of the whole device (the global hooks tell which);
    /// Read and Write are reads and writes of single parameters (online mode, an edited value),
    /// Edit the edit of a parameter, Convert the conversion to another version, Start the start
    /// of the program with the module, LoadFile the load of a parameter file, ReadMemoryModule a
    /// read of the device's memory module, ImportExport an import or export of the whole
    /// parameter set, TTV4_ACTION_WRITE_AS_CONFIGURATION_SET the write of a whole configuration set
    /// (to a memory pen).
    /// </summary>
    public enum TTV4Action
    {
        None = 0,
        All = 1,
        Read = 2,
        Edit = 4,
        Write = 8,
        Convert = 16,
        /// <summary>A new configuration is created (level meter modules, 5006).</summary>
        TV4_ACTION_NEW = 32,
        /// <summary>The default values are set.</summary>
        TV4_ACTION_AUTO_DEFAULT = 64,
        /// <summary>The device configuration was created or modified by the device.</summary>
        TTV4ActionConfigCreated = 128,
        TTV4ActionConfigModified = 256,
        Start = 1024,
        LoadFile = 2048,
        ReadMemoryModule = 4096,
        ImportExport = 8192,
        TTV4_ACTION_WRITE_AS_CONFIGURATION_SET = 16384,
        /// <summary>Beside Edit: the program is in online mode, the edited value goes to the
        /// device at once.</summary>
        eEditOnline = 32768,
        /// <summary>Beside the action: it was interrupted by the user (the global post hooks of
        /// a cancelled device read or write).</summary>
        ePause = 65536
    }
}
