namespace IXRIRIO.MemopenAddOn
{
  /// <summary>
  /// An entry in a logging choice list. ToString supplies the shown text for controls without a
  /// template.
  /// </summary>
  public class CLoggingEntry
  {
    /// <summary>The value shown to the user.</summary>
    public string name { get; set; }

    /// <summary>The raw value to send to the pen.</summary>
    public uint rawValue { get; set; }

    /// <summary>Get a text representation of this object.</summary>
    /// <returns>The text for the value.</returns>
    public override string ToString()
    {
      return name;
    }
  }
}
