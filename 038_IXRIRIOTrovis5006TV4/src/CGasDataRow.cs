/*
 * A plain row of one name and four gas text values, with no logic of its own.
 */
using IXRIRIO.TrovisView4Logic;

namespace IXRIRIO.Trovis5006_TV4 {
    public class CGasDataRow
    {
        public string name { get; set; }
        public string gas1 { get; set; }
        public string gas2 { get; set; }
        public string gas3 { get; set; }
        public string gas4 { get; set; }
    }
}
