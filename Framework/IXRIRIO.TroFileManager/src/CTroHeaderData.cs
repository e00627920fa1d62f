namespace IXRIRIO.TroFileManager
{
    /// <summary>
    /// What a parameter file belongs to: the module database (module key), its version, the
    /// format version of the file and a state text.
    /// </summary>
    public class CTroHeaderData
    {
        public const string CURRENT_FILE_VERSION = "1";

        public string database { get; set; } = "";

        public string version { get; set; } = "";

        public string fileVersion { get; set; } = CURRENT_FILE_VERSION;

        public string state { get; set; } = "";
    }
}
