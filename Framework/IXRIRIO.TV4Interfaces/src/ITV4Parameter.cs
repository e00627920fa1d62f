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

        /// <summary>Raised whenever lastDeviceTime is set (each read or write of the parameter).</summary>
        event EventHandler lastDeviceTimeChangedEvent;

        /// <summary>The colour of the parameter's graphs as ARGB (0xAARRGGBB); 0 for none.</summary>
        int defaultColor { get; }

        /// <summary>The raw values a graph of the parameter shows at first; NaN when not given.</summary>
        double defaultRangeMin { get; }

        double defaultRangeMax { get; }

        /// <summary>
        /// Marks the value as coming from what the program is doing now (the action of the
        /// additional value "OperatingMode"): a read from the device, an edit by the user.
        /// </summary>
        void setParameterSourceAccordingToCurrentAction();

        /// <summary>
        /// Runs the pre-edit hook (post-edit hook) of the parameter; false if it reports a failure.
        /// </summary>
        bool preEdit();
        bool postEdit();
    }
}
