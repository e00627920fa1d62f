namespace IXRIRIO.StandardTrovisCommonSIF
{
  using IXRIRIO.IGfAllBase;

  /// <summary>
  /// Graph Information to store point line graph information like <see cref="IXRIRIO.IGfAllBase.IDataCore"/> and <see cref="CPointLineGraphMetaData"/> in a single class.
  /// </summary>
  public class CPointLineGraphInfo : CValueTableGraphInfo
  {
    /// <summary>
    /// Gets or sets the data core.
    /// </summary>
    /// <value>
    /// The data core.
    /// </value>
    public IDataCore dataCore { get; set; }

    /// <summary>
    /// Gets or sets the line graph meta data.
    /// </summary>
    public CLineGraphMetaData lineGraphMetaData { get; set; } = new CLineGraphMetaData();

    /// <summary>
    /// Gets or sets the point line graph meta data.
    /// </summary>
    public CPointLineGraphMetaData pointLineGraphMetaData { get; set; } = new CPointLineGraphMetaData();
  }
}
