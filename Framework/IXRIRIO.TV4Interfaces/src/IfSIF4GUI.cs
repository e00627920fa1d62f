using IXRIRIO.PureBaseTools;

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// The GUI part of a screen module (SIF).
    /// </summary>
    public interface IfSIF4GUI
    {
        IfSIF4DataCore IfSIF4DataCore { get; set; }

        /// <summary>The GUI element to show.</summary>
        object guiObject { get; }
        void show();
        void hide();

        /// <summary>The smallest size to print in (a GUI size).</summary>
        object getMinPrintSize();
        void print(object a_graphics, object a_Rect);

        /// <summary>Runs methods on the GUI's thread; null while the GUI element does not exist.</summary>
        IInvokeObject invokeObject { get; }

        /// <summary>Set by the program: the GUI asks it to print the screen.</summary>
        WM_PrintDelegate WM_PrintEvent { get; set; }

        void Dispose();
    }
}
