/*
 * Defines the contract for turning display bytes into pixels, and the record that holds one
 * converted frame with its raw bytes and timestamp.
 */
using System;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Processing.Display.Types;

public record RDisplayPixelsAndBytes
{
    public byte[] Pixels { get; init; }
    public byte[] RawBytes { get; init; }
    public DateTime TakenOn { get; init; }

    public RDisplayPixelsAndBytes(byte[] a_Pixels, byte[] a_RawBytes, DateTime a_TakenOn)
    {
        Pixels = a_Pixels;
        RawBytes = a_RawBytes;
        TakenOn = a_TakenOn;
    }

    /// <summary>
    /// Cloning both arrays gives the copy its own data. Because this is the record's copy
    /// constructor, `with` expressions use it as well.
    /// </summary>
    public RDisplayPixelsAndBytes(RDisplayPixelsAndBytes other)
    {
        Pixels = (byte[])other.Pixels.Clone();
        RawBytes = (byte[])other.RawBytes.Clone();
        TakenOn = other.TakenOn;
    }
}

public interface IParameterValuesToPixels
{
    public int PixelBufferLength { get; }

    public RDisplayPixelsAndBytes BytesToPixels(byte[] a_DisplayBytes, DateTime a_TakenOn);
}
