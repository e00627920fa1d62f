namespace IXRIRIO.View4.AutoTestAddOnV2Lib.Events;

/// <summary>
/// What a test page reports when its data changed: the kind of update and its data.
/// </summary>
public class UpdateArgs
{
    public enum tagUpdateTyp
    {
        Unknown,
        Stati
    }

    public tagUpdateTyp Src { get; set; }

    public object Data { get; set; }
}
