// Stand-in for the Microsoft.Xaml.Behaviors.Wpf package (see Behavior.cs).
using System.Collections.ObjectModel;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// The behaviors of one element: a behavior added is attached to it, one removed is detached.
    /// </summary>
    public class BehaviorCollection : Collection<Behavior>
    {
        private readonly DependencyObject m_element;

        internal BehaviorCollection(DependencyObject a_element)
        {
            m_element = a_element;
        }

        protected override void InsertItem(int a_nIndex, Behavior a_behavior)
        {
            base.InsertItem(a_nIndex, a_behavior);
            a_behavior.Attach(m_element);
        }

        protected override void RemoveItem(int a_nIndex)
        {
            this[a_nIndex].Detach();
            base.RemoveItem(a_nIndex);
        }
    }
}
