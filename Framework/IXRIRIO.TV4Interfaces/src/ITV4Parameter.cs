using System;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// A parameter of the program with the source and time of its value.
    /// </summary>
    public interface ITV4Parameter : IBaseParameter
    {
        TParameterDataSource parameterSource { get; set; }

        /// <summary>When the value was last read from or written to the device.</summary>
        DateTime lastDeviceTime { get; set; }

        /// <summary>The colour (ARGB) the parameter is drawn with in graphs; 0: none set.</summary>
        int defaultColor { get; }

        /// <summary>
        /// Marks the value as coming from what the program is doing now (the action of the
        /// additional value "OperatingMode"): a read from the device, an edit by the user.
        /// </summary>
        void setParameterSourceAccordingToCurrentAction();
    }
}
