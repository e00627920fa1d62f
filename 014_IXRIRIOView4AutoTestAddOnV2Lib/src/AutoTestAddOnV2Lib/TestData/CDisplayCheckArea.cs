/*
 * Describes one rectangular or elliptical region of a display image to be checked, with position,
 * size, shape, tolerance and comment mapped to table columns by attributes. Once a comparison has
 * stored MatchSimilarity, CheckSuccessful reports the outcome. DrawAreaOnLockedWriteableBitmap
 * outlines the region on a bitmap the caller passes in, in a given or default colour.
 */
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.TurboDataSet;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.TurboDataSet.Attributes;
using System.Drawing;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Color = System.Windows.Media.Color;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestData
{
    public class CDisplayCheckArea : CManagedTurboDataTable
    {
        public override string TableName => "CDisplayCheckArea";



        public override object Clone()
        {
            return Clone<CDisplayCheckArea>();
        }

        [CTurboDataSetColumn( "Id", Required = true )]
        public int Id { get; set; }



        [CPointColumn("Position", Required = true)]
        public Point Position { get; set; } = new Point(0, 0);

        [CSizeColumn("Size", Required = true)]
        public Size Size { get; set; } = new Size(1, 1);



        [CTurboDataSetColumn( "AreaType", Required = true )]
        public EAreaType AreaType { get; set; }

        [CTurboDataSetColumn("Tolerance", Required = true, Default= 1.0)]
        public double Tolerance { get; set; }

        [CTurboDataSetColumn("Comment", Required = true)]
        public string Comment { get; set; }



        /// <summary>
        /// Carries no column attribute, unlike the members above, and is assigned from outside
        /// before CheckSuccessful is read.
        /// </summary>
        public double MatchSimilarity {  get; set; }

        /// <summary>
        /// The comparison is strict, so a similarity equal to Tolerance fails. For example,
        /// Tolerance 0.95 with similarity 0.95 gives false, and 0.96 gives true.
        /// </summary>
        public bool CheckSuccessful { get { return MatchSimilarity > Tolerance; } }



        public void DrawAreaOnLockedWriteableBitmap(System.Windows.Media.Imaging.WriteableBitmap a_LockedWriteableBitmap, Color? a_BoundaryColor = null)
        {
            var boundryColor = a_BoundaryColor ?? Color.FromRgb(0x00, 0x85, 0x37);
            // The outline starts one pixel up and left of Position. For example, Position (10,20)
            // with Size (5,5) draws a rectangle from (9,19) to (14,24).
            int x = Position.X-1, y = Position.Y-1;

            switch (AreaType)
            {
                case EAreaType.RECT:
                    
                    a_LockedWriteableBitmap.DrawRectangle(x, y, x + Size.Width, y + Size.Height, boundryColor);
                    
                    break;
                case EAreaType.CIRCLE:
                    
                    a_LockedWriteableBitmap.DrawEllipse(x, y, Size.Width, Size.Height, boundryColor);
                    
                    break;
                // Any AreaType value outside the two named members draws nothing.
                default:
                    break;
            }
        }

        public enum EAreaType
        {
            RECT,
            CIRCLE
        }
    }
}
