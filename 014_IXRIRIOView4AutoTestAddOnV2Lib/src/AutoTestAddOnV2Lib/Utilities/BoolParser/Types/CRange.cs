/*
 * Holds a range as two tokens for its bounds, along with optional numeric values for those bounds
 * once they have been evaluated.
 */
using System;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Types
{
    public record CRange
    {
        public CBoolTokenizer.CBoolToken MinRange;
        public CBoolTokenizer.CBoolToken MaxRange;
        /// <summary>
        /// NaN means not yet evaluated; any other value replaces the token in ToString.
        /// </summary>
        public double MinRangeEvaluated = Double.NaN;
        public double MaxRangeEvaluated = Double.NaN;
        public CRange(CBoolTokenizer.CBoolToken minRange, CBoolTokenizer.CBoolToken maxRange)
        {
            MinRange = minRange;
            MaxRange = maxRange;
        }
        public override string ToString()
        {
            // Example: MinRangeEvaluated 1.5 with MaxRangeEvaluated still NaN prints "1.5 .. "
            // followed by the MaxRange token's text.
            return (!Double.IsNaN(MinRangeEvaluated) ? MinRangeEvaluated.ToString() : MinRange.ToString()) + " .. " + (!Double.IsNaN(MaxRangeEvaluated) ? MaxRangeEvaluated.ToString() : MaxRange.ToString());
        }
    }
    
}
