/*
 * Holds one scale mark for CScaleControl: tick height and thickness, which default to 10 and 1,
 * and an optional label. The implicit conversions let a plain string stand for a labelled mark
 * with default tick size.
 */
namespace IXRIRIO.TrovisE71Functions
{
    public class CScaleItem
    {
        public CScaleItem()
        {
            lineHeight = 10.0;
            lineThickness = 1.0;
        }

        public double lineHeight { get; set; }

        public double lineThickness { get; set; }

        public string value { get; set; }

        public static implicit operator string(CScaleItem a_scaleItem)
        {
            return a_scaleItem.value;
        }

        public static implicit operator CScaleItem(string a_string)
        {
            return new CScaleItem()
            {
                value = a_string,
            };
        }
    }
}
