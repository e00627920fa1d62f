/*
 * Embeds a picture file in a Word document as an inline drawing. The file's bytes go into a new
 * JPEG image part of the main document part. The relationship id of that part is then wrapped in a
 * Drawing inside a Run inside a Paragraph that the caller must insert. A static counter, raised
 * atomically, gives each drawing made in the process a different DocProperties id.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing.Wordprocessing;
using DocumentFormat.OpenXml.Packaging;
using A = DocumentFormat.OpenXml.Drawing;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using PIC = DocumentFormat.OpenXml.Drawing.Pictures;
using DocumentFormat.OpenXml.Wordprocessing;
using System.IO;
using System.Threading;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestDoku
{
    /// <summary>
    /// Has no instance state; the id counter is shared by all calls, including calls from several
    /// threads.
    /// </summary>
    public class CCreatePicture
    {
        // Gives every drawing its own document property id.
        private static int s_nextDocPropertyId;

        // Creates an Image paragraph either from the passed on filename
        // and added to the passed on main document part
        public static Paragraph InsertAPictureFromFile(MainDocumentPart mainPart, string fileName)
        {
            // Define the reference of the image.
            ImagePart imagePart = mainPart.AddImagePart(ImagePartType.Jpeg);

            // Feed the image data to the image part.
            using (FileStream stream = new FileStream(fileName, FileMode.Open))
            {
                // FeedData copies the stream into the part; FileMode.Open throws if the file does
                // not exist, and the using block closes the file afterwards.
                imagePart.FeedData(stream);
            }

            // Nothing here adds the paragraph to the body, so it only appears once the caller
            // appends it to the same main part's document.
            return AddImage(mainPart.GetIdOfPart(imagePart));
        }

        /// <summary>
        /// Every picture gets the same fixed Extent and is stretched into it through Stretch and
        /// FillRectangle, so its own pixel size does not set its displayed size; NoChangeAspect
        /// only locks resizing. The DocProperties id comes from Interlocked.Increment, so the first
        /// call gets 1, the next 2, while Name stays the same for all.
        /// </summary>
        private static Paragraph AddImage(string relationshipId)
        {
            // Define the reference of the image.
            var element =

                 new Drawing(
                     new DW.Inline(
                         new DW.Extent() { Cx = 5250000L, Cy = 4260000L },
                         new DW.DocProperties()
                         {
                             Id = (UInt32Value)(uint)Interlocked.Increment(ref s_nextDocPropertyId),
                             Name = "Picture 1"
                         },
                         new DW.NonVisualGraphicFrameDrawingProperties(
                             new A.GraphicFrameLocks() { NoChangeAspect = true }),
                         new A.Graphic(
                             new A.GraphicData(
                                 new PIC.Picture(
                                     new PIC.NonVisualPictureProperties(
                                         new PIC.NonVisualDrawingProperties()
                                         {
                                             Id = (UInt32Value)0U,
                                             Name = "New Bitmap Image.jpg"
                                         },
                                         new PIC.NonVisualPictureDrawingProperties()),
                                         new PIC.BlipFill(
                                             new A.Blip(
                                                 new A.BlipExtensionList(
                                                     new A.BlipExtension()
                                                     {
                                                         Uri =
                                                            "{28A0092B-C50C-407E-A947-70E740481C1C}"
                                                     })
                                             )
                                             {
                                                 // The picture is resolved through this id, so it
                                                 // must name an image part related to the main
                                                 // document part that receives the paragraph.
                                                 Embed = relationshipId,
                                                 CompressionState = A.BlipCompressionValues.Print
                                             },
                                         new A.Stretch(
                                             new A.FillRectangle())),
                                         new PIC.ShapeProperties(
                                             new A.Transform2D(
                                                 new A.Offset() { X = 0L, Y = 0L },
                                                 new A.Extents() { Cx = 1100000L, Cy = 882000L }),
                                             new A.PresetGeometry(
                                                 new A.AdjustValueList()
                                             )
                                             { Preset = A.ShapeTypeValues.Rectangle }))
                             )
                             { Uri = "http://schemas.openxmlformats.org/drawingml/2006/picture" })
                     )
                     {
                         // Zero distances leave no gap between the inline drawing and the text
                         // around it.
                         DistanceFromTop = (UInt32Value)0U,
                         DistanceFromBottom = (UInt32Value)0U,
                         DistanceFromLeft = (UInt32Value)0U,
                         DistanceFromRight = (UInt32Value)0U,
                         EditId = "50D07946"
                     });

            // The drawing has to sit inside a Run, and the Run inside a Paragraph, before it can
            // be placed in the document body.
            return new Paragraph(new Run(element));
        }
    }
}
