/*
 * Builds the container image shown by this GUI from the current parameter list and prints it
 * scaled to a page rectangle. createGuiObject sets the language, subscribes to language and
 * parameter updates, draws the image once and returns the shared ContentControl. Each update goes
 * through updateContainerImage, which reads the parameters into container objects, draws them into
 * the control, then writes the values back into the same list. getMinPrintSize and print both read
 * the image back from that control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.StandardTrovis5007_TV4;
using IXRIRIO.StandardTrovis5007_TV4.Characteristics;
using IXRIRIO.StandardTrovis5007_TV4.Containers;
using IXRIRIO.StandardTrovisCommonSIF;
using IXRIRIO.TrovisCommonSIF;

namespace IXRIRIO.Trovis5007_TV4.Containers
{
  public class CContainerDrawingSIF_WPFGUI : CBaseSifWPFGui<CContainerDrawingSIF>
  {
    /// <summary>
    /// Holds the single Image produced by updateContainerImage, so print and getMinPrintSize have
    /// nothing to work with before createGuiObject has run.
    /// </summary>
    private ContentControl m_contentControl = new ();

    public override object getMinPrintSize()
    {
      double heightOfImage = m_contentControl.Content != null ? ((Image)m_contentControl.Content).DesiredSize.Height : 0;
      // Width is left at 0 and height never drops below 250, so a 180-high image still reserves
      // 250.
      Size minSize = new (0, System.Math.Max(250, heightOfImage));
      return minSize;
    }

    public override void print (object a_graphics, object a_rect)
    {
      if (m_contentControl.Content == null)
      {
        return;
      }
      Image image = (Image)m_contentControl.Content;

      Rect printRect = (Rect)a_rect;
      double ratio = image.DesiredSize.Height / image.DesiredSize.Width;

      int inset = 10; // pixels
      // calculate the height of the rectangle in which image should by drawn
      double height = ratio * printRect.Width - 2 * inset;
      double width = printRect.Width - 2 * inset;
      // Example: a 200x100 image in a 400x300 rect gives ratio 0.5, height 0.5*400-20 = 180, width
      // 380 and topMargin (300-180)/2+10 = 70, centring it vertically.
      double topMargin = (printRect.Height - height) / 2 + inset;
      Rect rect = new (inset, topMargin, width, height);

      DrawingContext context = (DrawingContext)a_graphics;
      context.DrawImage(image.Source, rect);
    }

    protected override FrameworkElement createGuiObject ()
    {
      // The language is set before the first drawing and again on every LanguageChanged, so each
      // redraw happens after the resource manager has switched.
      CStaticLanguage.rm.setLanguage(dataCore.applicationInfo.language);
      dataCore.LanguageChanged += (object sender, System.EventArgs e) => {
        CStaticLanguage.rm.setLanguage(dataCore.applicationInfo.language);
        updateContainerImage();
      };
      dataCore.UpdateToSIFExecuted += (object sender, System.EventArgs e) => {
        // Parameter updates reach updateContainerImage through invokeObject.invoke instead of
        // being called directly.
        invokeObject.invoke(new System.Action(updateContainerImage));
      };
      updateContainerImage();

      return m_contentControl;
    }

    private void updateContainerImage()
    {
      int offset = 0;

      // These four names come from fixed indexes; offset is still 0 here, so the filling height is
      // read from index 12.
      string tankManufacturer = dataCore.currentParameters[5].shortName;
      string tankModel = dataCore.currentParameters[8].shortName;
      string tankCapacity = dataCore.currentParameters[9].shortName;
      string fillingHeight = dataCore.currentParameters[offset + 12].shortName;
      // The three factory calls share offset by ref, each starting where the previous one stopped,
      // so their order must follow the parameter layout.
      CContainer container = CMediaFactory.createContainerFromData(dataCore.currentParameters, ref offset);
      CCharacteristic characteristic = CMediaFactory.createCharacteristicFromData(dataCore.currentParameters, ref offset);
      CContainerSystem userDefinedValues = CMediaFactory.createContainerSystemFromData(dataCore.currentParameters, ref offset);

      // The container is initialised with the characteristic's grid points before
      // characteristic.init receives it.
      container.init(characteristic.gridPoints);
      bool isValid = container.isValid;
      characteristic.init(container, 1000);

      Image containerImage = CContainerDrawing.drawContainerImage(container, tankManufacturer, tankModel, tankCapacity, container.measuringLineHeight, fillingHeight, userDefinedValues.nominalCapacity, characteristic);
      containerImage.Margin = new System.Windows.Thickness(5);

      m_contentControl.Content = containerImage;

      // extract DM values
      offset = 0;
      // offset is reset to 0 so the values are written back in the same order and at the same
      // positions they were read from.
      CMediaFactory.extractDataFromContainer(container, dataCore.currentParameters, ref offset);
      CMediaFactory.extractDataFromCharacteristic(characteristic, dataCore.currentParameters, ref offset);
      CMediaFactory.extractDataFromContainerSystem(userDefinedValues, dataCore.currentParameters, ref offset);
    }
  }
}
