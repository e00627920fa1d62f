namespace IXRIRIO.IGfAllBase
{
    /// <summary>
    /// Something drawn against an x and a y axis.
    /// </summary>
    public interface IAxeBound
    {
        IAxeCore xAxeCore { get; set; }
        IAxeCore yAxeCore { get; set; }
    }
}
