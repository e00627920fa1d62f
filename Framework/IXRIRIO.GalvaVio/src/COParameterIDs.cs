namespace TrovisDllGemeinsameKlassen
{
    /// <summary>
    /// Numbers of the configuration levels as the module tree names them.
    /// </summary>
    public static class COParameterIDs
    {
        /// <summary>
        /// eAlgorithmus_Typ: the level of the controller algorithms (CO4).
        /// </summary>
        public enum enImCO4ParamterID
        {
            eAlgorithmus_Typ = 4
        }
    }
}
