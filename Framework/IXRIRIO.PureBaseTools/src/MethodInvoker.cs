namespace IXRIRIO.PureBaseTools
{
    /// <summary>
    /// A parameterless method, used for invokes onto another thread.
    /// </summary>
    public delegate void MethodInvoker();
}
