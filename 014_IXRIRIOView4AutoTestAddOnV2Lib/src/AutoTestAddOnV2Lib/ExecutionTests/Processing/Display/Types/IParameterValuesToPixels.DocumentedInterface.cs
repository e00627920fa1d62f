/*
 * Turns captured display bytes and their capture time into an RDisplayPixelsAndBytes result, and
 * reports the pixel buffer length.
 */
using System;
using IXRIRIO.Common;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Processing.Display.Types;

public interface IParameterValuesToPixels
{
    int PixelBufferLength { get; }
    RDisplayPixelsAndBytes BytesToPixels(byte[] a_DisplayBytes, DateTime a_TakenOn);
}
