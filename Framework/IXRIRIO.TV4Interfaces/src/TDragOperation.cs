using System;

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// What a drag and drop of tree nodes does.
    /// </summary>
    [Flags]
    public enum TDragOperation
    {
        none = 0,
        copy = 1,
        move = 2
    }
}
