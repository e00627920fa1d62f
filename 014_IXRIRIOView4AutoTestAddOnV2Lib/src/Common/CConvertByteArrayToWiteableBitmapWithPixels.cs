using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Processing.Display.Types;

namespace IXRIRIO.Common
{
    /// <summary>
    /// Turns the display memory of a device (128 x 64, a byte for eight pixels of a column) into an
    /// image.
    /// </summary>
    public static class CConvertByteArrayToWiteableBitmapWithPixels
    {
        private const int WIDTH = 128;
        private const int HEIGHT = 64;

        public static CWriteableBitmapWithPixelsSavedInArray FlexPosBytesAsByteArray(byte[] a_DisplayBytes)
        {
            byte[] pixels = (byte[])new CParameterValuesToPixelsTrovis().BytesToPixels(a_DisplayBytes, DateTime.Now).Pixels.Clone();
            return new CWriteableBitmapWithPixelsSavedInArray(WIDTH, HEIGHT, pixels);
        }

        /// <summary>
        /// The display memory read in parts, joined in their order.
        /// </summary>
        public static CWriteableBitmapWithPixelsSavedInArray FlexPosBytesAsListOfByteArrays(List<byte[]> a_DisplayBytes)
        {
            return FlexPosBytesAsByteArray(a_DisplayBytes.SelectMany(b => b).ToArray());
        }
    }
}
