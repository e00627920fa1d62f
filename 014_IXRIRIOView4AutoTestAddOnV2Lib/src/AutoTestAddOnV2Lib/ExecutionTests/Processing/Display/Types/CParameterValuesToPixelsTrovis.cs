/*
 * Renders a 128x64 monochrome display into a 32-bit-per-pixel buffer. Each input byte describes
 * one column of eight vertical pixels inside an 8-row band. Bytes fill a band left to right, 128
 * bytes per band. The whole buffer starts white, a set bit turns its pixel's four bytes to zero,
 * and the caller gets a copy of the buffer.
 */
using System;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Processing.Display.Types;

public class CParameterValuesToPixelsTrovis : IParameterValuesToPixels
{
    private static readonly int WIDTH = 128;
    private static readonly int HEIGHT = 64;
    /// <summary>
    /// 128 * 64 * 4 = 32768 bytes, four per pixel.
    /// </summary>
    private static readonly int PIXEL_BUFFER_LENGTH = WIDTH * HEIGHT * 4;

    /// <summary>
    /// One static buffer is reused by every call and every instance.
    /// </summary>
    private static byte[] PIXELS = new byte[PIXEL_BUFFER_LENGTH];

    public int PixelBufferLength
    {
        get { return PIXEL_BUFFER_LENGTH; }
    }

    public RDisplayPixelsAndBytes BytesToPixels(byte[] a_DisplayBytes, DateTime a_TakenOn)
    {
        // Clears the frame first, so rows that no input byte covers stay 0xFF. Empty input gives
        // an all-white image.
        System.Array.Fill(PIXELS, (byte)0xFF);

        for (int i = 0; i < a_DisplayBytes.Length; i++)
        {
            // "line" is an 8-row band, not a pixel row. With 8 bands, 1024 input bytes fill the
            // screen. Byte 1024 would start band 8, past the end of the buffer.
            int line = i / WIDTH;
            var curPosInLine = i % WIDTH;
            byte onePixelX8 = a_DisplayBytes[i];

            // Bits are tested from the highest down, and each set bit is subtracted. Bit 7 maps to
            // row 7 of the band (the lowest) and bit 0 to row 0. Example: i = 130 with value 0x81
            // gives band 1, column 2. Bit 7 writes at 4096 + 8 + 3584 = 7688, which is pixel row
            // 15. Bit 0 writes at 4104, which is row 8.
            if (onePixelX8 >= 128)
            {
                // Band offset is band * 128 * 4 * 8 bytes, column offset is col * 4, and the row
                // within the band adds row * 128 * 4.
                PIXELS[line * WIDTH * 4 * 8 + curPosInLine * 4 + (WIDTH * 4 * 7)] = 0x00;
                PIXELS[line * WIDTH * 4 * 8 + curPosInLine * 4 + 1 + (WIDTH * 4 * 7)] = 0x00;
                PIXELS[line * WIDTH * 4 * 8 + curPosInLine * 4 + 2 + (WIDTH * 4 * 7)] = 0x00;
                PIXELS[line * WIDTH * 4 * 8 + curPosInLine * 4 + 3 + (WIDTH * 4 * 7)] = 0x00; 

                onePixelX8 -= 128;
            }
            if (onePixelX8 >= 64)
            {
                PIXELS[line * WIDTH * 4 * 8 + curPosInLine * 4 + (WIDTH * 4 * 6)] = 0x00;
                PIXELS[line * WIDTH * 4 * 8 + curPosInLine * 4 + 1 + (WIDTH * 4 * 6)] = 0x00;
                PIXELS[line * WIDTH * 4 * 8 + curPosInLine * 4 + 2 + (WIDTH * 4 * 6)] = 0x00;
                PIXELS[line * WIDTH * 4 * 8 + curPosInLine * 4 + 3 + (WIDTH * 4 * 6)] = 0x00;

                onePixelX8 -= 64;
            }
            if (onePixelX8 >= 32)
            {
                PIXELS[line * WIDTH * 4 * 8 + curPosInLine * 4 + (WIDTH * 4 * 5)] = 0x00;
                PIXELS[line * WIDTH * 4 * 8 + curPosInLine * 4 + 1 + (WIDTH * 4 * 5)] = 0x00;
                PIXELS[line * WIDTH * 4 * 8 + curPosInLine * 4 + 2 + (WIDTH * 4 * 5)] = 0x00;
                PIXELS[line * WIDTH * 4 * 8 + curPosInLine * 4 + 3 + (WIDTH * 4 * 5)] = 0x00;

                onePixelX8 -= 32;
            }
            if (onePixelX8 >= 16)
            {
                PIXELS[line * WIDTH * 4 * 8 + curPosInLine * 4 + (WIDTH * 4 * 4)] = 0x00;
                PIXELS[line * WIDTH * 4 * 8 + curPosInLine * 4 + 1 + (WIDTH * 4 * 4)] = 0x00;
                PIXELS[line * WIDTH * 4 * 8 + curPosInLine * 4 + 2 + (WIDTH * 4 * 4)] = 0x00;
                PIXELS[line * WIDTH * 4 * 8 + curPosInLine * 4 + 3 + (WIDTH * 4 * 4)] = 0x00;

                onePixelX8 -= 16;
            }
            if (onePixelX8 >= 8)
            {
                PIXELS[line * WIDTH * 4 * 8 + curPosInLine * 4 + (WIDTH * 4 * 3)] = 0x00;
                PIXELS[line * WIDTH * 4 * 8 + curPosInLine * 4 + 1 + (WIDTH * 4 * 3)] = 0x00;
                PIXELS[line * WIDTH * 4 * 8 + curPosInLine * 4 + 2 + (WIDTH * 4 * 3)] = 0x00;
                PIXELS[line * WIDTH * 4 * 8 + curPosInLine * 4 + 3 + (WIDTH * 4 * 3)] = 0x00;

                onePixelX8 -= 8;
            }
            if (onePixelX8 >= 4)
            {
                PIXELS[line * WIDTH * 4 * 8 + curPosInLine * 4 + (WIDTH * 4 * 2)] = 0x00;
                PIXELS[line * WIDTH * 4 * 8 + curPosInLine * 4 + 1 + (WIDTH * 4 * 2)] = 0x00;
                PIXELS[line * WIDTH * 4 * 8 + curPosInLine * 4 + 2 + (WIDTH * 4 * 2)] = 0x00;
                PIXELS[line * WIDTH * 4 * 8 + curPosInLine * 4 + 3 + (WIDTH * 4 * 2)] = 0x00;

                onePixelX8 -= 4;
            }
            if (onePixelX8 >= 2)
            {
                PIXELS[line * WIDTH * 4 * 8 + curPosInLine * 4 + (WIDTH * 4)] = 0x00;
                PIXELS[line * WIDTH * 4 * 8 + curPosInLine * 4 + 1 + (WIDTH * 4)] = 0x00;
                PIXELS[line * WIDTH * 4 * 8 + curPosInLine * 4 + 2 + (WIDTH * 4)] = 0x00;
                PIXELS[line * WIDTH * 4 * 8 + curPosInLine * 4 + 3 + (WIDTH * 4)] = 0x00;

                onePixelX8 -= 2;
            }
            if (onePixelX8 >= 1)
            {
                // Row 0 of the band needs no row offset.
                PIXELS[line * WIDTH * 4 * 8 + curPosInLine * 4 + 0] = 0x00;
                PIXELS[line * WIDTH * 4 * 8 + curPosInLine * 4 + 1] = 0x00;
                PIXELS[line * WIDTH * 4 * 8 + curPosInLine * 4 + 2] = 0x00;
                PIXELS[line * WIDTH * 4 * 8 + curPosInLine * 4 + 3] = 0x00;

                onePixelX8 -= 1;
            }
        }

        // Cloning matters because the next call overwrites the shared buffer. The returned Pixels
        // keep this frame, while RawBytes is the caller's own array.
        return new RDisplayPixelsAndBytes((byte[])PIXELS.Clone(), a_DisplayBytes, a_TakenOn) ;
    }
}
