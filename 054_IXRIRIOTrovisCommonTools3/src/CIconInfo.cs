/*
 * Holds one icon entry: a raw value with its icon file, tooltip, severity class, default marker
 * and command text, as plain properties with no behavior.
 */
namespace IXRIRIO.TrovisCommonTools3
{
    internal class CIconInfo
        {
            public enum IconClass
            {
                OK,
                WARNING,
                ERROR,
                DONT_CARE
            }
            public int rawValue { get; set; }
            public string iconFileName { get; set; }
            public bool isDefault { get; set; }
            public string toolTipText { get; set; }
            public IconClass iconClass { get; set; }
            public string command { get; set; }
        }
}
