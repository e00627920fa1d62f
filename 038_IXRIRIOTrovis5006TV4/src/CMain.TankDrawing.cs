/*
 * Builds a WPF image of a tank from a flat parameter list and hands it back to the host. DrawTank
 * and DrawTank_300 first let a container object read its own block of entries, which moves a
 * shared offset forward. They then read label texts and a flag from where that block ends, in a
 * fixed order. Finally they pass everything to drawImageTank, which copies the container geometry
 * and texts into a CTankDrawingCreator and wraps the resulting drawing in an Image. The image is
 * published through IApplicationInfo under the key "guiElement".
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.Trovis5006_TV4
{
    public partial class CMain
    {
        #region METHODS

        /// <summary>
        /// Creates an image of the tank.
        /// </summary>
        private static Image drawImageTank(CContainer a_container, string a_strTextDI, string a_strTextH, string a_strTextHvalid, double a_fHs, string a_strTextHs, bool a_bMCN)
        {
            CTankDrawingCreator tankCreator = new CTankDrawingCreator(System.Windows.Application.Current.MainWindow);
            
            tankCreator.isOverview = false;
            tankCreator.type = a_container.Type;
            tankCreator.bottom = a_container.Bottom;
            tankCreator.D = a_container.Diameter;
            tankCreator.L = a_container.Length;
            tankCreator.Hmark = a_container.Hmark;
            tankCreator.angle = a_container.Angle;
            tankCreator.radius = a_container.Radius;
            tankCreator.Hs = a_fHs;
            tankCreator.bMCN = a_bMCN;
            // The creator receives exactly 16 characteristic points, so a_container.Line must have
            // at least 16 rows of two columns. Row i becomes the point (Line[i,0], Line[i,1]).
            tankCreator.characteristic = new System.Windows.Point[16];
            
            for (int i = 0; i < 16; ++i)
            {
                tankCreator.characteristic[i] = new System.Windows.Point(a_container.Line[i, 0], a_container.Line[i, 1]);
            }

            tankCreator.textDI = a_strTextDI;
            tankCreator.textH = a_strTextH;
            tankCreator.textHvalid = a_strTextHvalid;
            tankCreator.textHs = a_strTextHs;

            Image image = new Image();
            
            // With uniform stretch in both directions the image scales to its host without
            // distorting the drawing, and it never shrinks below 600 by 300.
            image.MinWidth = 600;
            image.MinHeight = 300;
            image.Stretch = Stretch.Uniform;
            image.StretchDirection = StretchDirection.Both;
            image.Source = new DrawingImage(tankCreator.createTankDrawing());
            
            return image;
        }

        public static void DrawTank(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            int nOffset = 0;
            CContainer container = new CContainer();
            // extractData moves nOffset past the container's own entries, so the texts that follow
            // are read from exactly where the container block ends.
            container.extractData(a_params, ref nOffset);
            string strTextDI = a_params[nOffset].Value;
            ++nOffset;
            string strTextH = a_params[nOffset].Value;
            ++nOffset;
            string strTextHvalid = a_params[nOffset].Value;
            ++nOffset;
            // The flag is true only when the stored integer is 0; any other value gives false.
            bool bMCN = (a_params[nOffset].intValue == 0);
            ++nOffset;

            // create the tank image
            Image image = drawImageTank(container, strTextDI, strTextH, strTextHvalid, 0, "", bMCN);
            a_applicationInfo.setAdditionalValue("guiElement", image);            
        }

        public static void DrawTank_300(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            int nOffset = 0;
            CContainer300 container = new CContainer300();
            container.extractData(a_params, ref nOffset);
            string strTextDI = a_params[nOffset].Value;
            ++nOffset;
            string strTextH = a_params[nOffset].Value;
            ++nOffset;
            string strTextHvalid = a_params[nOffset].Value;
            ++nOffset;
            // The 300 variant carries one extra text entry for Hs, read between the Hvalid text
            // and the flag. Its parameter order is therefore one slot longer than DrawTank's.
            string strTextHs = a_params[nOffset].Value;
            ++nOffset;
            bool bMCN = (a_params[nOffset].intValue == 0);
            ++nOffset;

            // create the tank image
            Image image = drawImageTank(container, strTextDI, strTextH, strTextHvalid, container.Hs, strTextHs, bMCN);
            // Only the 300 variant puts a 5-unit margin around the image; DrawTank leaves the
            // default margin.
            image.Margin = new System.Windows.Thickness(5);
            a_applicationInfo.setAdditionalValue("guiElement", image);
        }
        #endregion METHODS
    }
}
