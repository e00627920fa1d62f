using System.ComponentModel;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.Utilities
{
    /// <summary>
    /// Event arguments describing a CollectionProperty's item property change event
    /// </summary>
    public class ItemPropertyChangedEventArgs : PropertyChangedEventArgs
    {
        /// <summary>
        /// Index of the item that has been changed
        /// </summary>
        public int CollectionIndex { get; }

        public ItemPropertyChangedEventArgs(int index, string? name) : base(name)
        {
            CollectionIndex = index;
        }

        /// <summary>
        /// Copies only the property name, so args must not be null.
        /// </summary>
        public ItemPropertyChangedEventArgs(int index, PropertyChangedEventArgs args) : this(index, args.PropertyName)
        {
        }
    }
}
