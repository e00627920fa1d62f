namespace IXRIRIO.TrovisLogic.Services
{
    using System.Threading.Tasks;

    /// <summary>
    /// Reports the online state alongside reading one device parameter by identifier; the read
    /// completes asynchronously as a string.
    /// </summary>
    public interface ITrovisCommunicationService
    {
        /// <summary>
        /// Is online mode active.
        /// </summary>
        bool IsOnlineModeActive { get; }

        /// <summary>
        /// Reads the value of a parameter.
        /// </summary>
        /// <param name="a_parameterId">The parameter id.</param>
        /// <returns>The result.</returns>
        Task<string> ReadParameterAsync(string a_parameterId);
    }
}
