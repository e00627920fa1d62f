// Stand-in for the behavior part of the Microsoft.Xaml.Behaviors.Wpf package, which the package
// registry here does not serve: a behavior attaches to one element, set in XAML through
// Interaction.Behaviors.
using System;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// Adds behaviour to the element it is attached to.
    /// </summary>
    public abstract class Behavior : DependencyObject
    {
        private readonly Type m_associatedType;

        protected Behavior(Type a_associatedType)
        {
            m_associatedType = a_associatedType;
        }

        protected DependencyObject AssociatedObjectBase { get; private set; }

        public void Attach(DependencyObject a_element)
        {
            if (AssociatedObjectBase != null)
            {
                throw new InvalidOperationException("The behavior is attached to another element already.");
            }
            if (!m_associatedType.IsInstanceOfType(a_element))
            {
                throw new InvalidOperationException("The behavior attaches to " + m_associatedType.Name + " only.");
            }
            AssociatedObjectBase = a_element;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObjectBase = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }
}
