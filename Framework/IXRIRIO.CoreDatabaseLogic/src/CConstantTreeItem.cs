using System.Globalization;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic
{
    /// <summary>
    /// A hook argument that is no parameter: a constant of the hook definition, or the value a
    /// convert hook converts. The hook may overwrite its value.
    /// </summary>
    public class CConstantTreeItem : ITreeItem
    {
        public CConstantTreeItem(string a_strValue)
        {
            // A null argument becomes an empty text, which the numeric getters read as 0.
            Value = a_strValue ?? "";
        }

        public string Value { get; set; }

        public TParameterFlags parameterFlags { get; set; }

        public TTreeItemFlags treeItemFlags { get; set; }

        public TDirectoryFlags directoryFlags { get; set; }

        public IBaseDatabase database
        {
            get { return null; }
        }

        /// <summary>
        /// A constant has no range, so its minimum and maximum are both its own value.
        /// </summary>
        public double minValue
        {
            get { return doubleValue; }
        }

        public double maxValue
        {
            get { return doubleValue; }
        }

        public double doubleValue
        {
            get
            {
                // Text that is not a number leaves dValue at 0. The invariant culture makes "1.5"
                // parse the same on every machine.
                double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double dValue);
                return dValue;
            }
            // "R" writes a text that parses back to the same double.
            set { Value = value.ToString("R", CultureInfo.InvariantCulture); }
        }

        public int intValue
        {
            // The cast truncates toward zero: "2.9" gives 2 and "-2.9" gives -2.
            get { return (int)doubleValue; }
            set { Value = value.ToString(CultureInfo.InvariantCulture); }
        }

        public string name
        {
            get { return Value; }
        }

        public string shortName
        {
            get { return Value; }
        }

        public string unit
        {
            get { return ""; }
        }

        public string comment
        {
            get { return ""; }
        }

        public string help
        {
            get { return ""; }
        }

        public string errorMessage { get; set; } = "";

        public string communicationItem
        {
            get { return ""; }
        }

        public string defaultValue
        {
            get { return ""; }
        }

        public int iconIndex
        {
            get { return -1; }
        }

        public override string ToString()
        {
            return Value;
        }
    }
}
