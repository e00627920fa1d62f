/*
 * Collapses a grid row when the Expander placed in it collapses, and gives the row back its
 * earlier height when it expands. OnAttached finds the parent Grid and the Expander's row index
 * once, and registers the handlers only if the parent is a Grid. Collapsed saves the row's current
 * height before shrinking it, and Expanded writes that saved height back.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Behaviours
{
    public class ExpanderGridRowSizeBehavior : Behavior<Expander>
    {
        //fields

        private GridLength m_gridRowHeight = new GridLength(1, GridUnitType.Star);

        private Grid m_parentGrid;
        private int m_position;

        //events

        private void Expander_Collapsed(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            // Saves whatever the row holds at this moment, so a 2* row comes back as 2* on the
            // next expand.
            m_gridRowHeight = m_parentGrid.RowDefinitions[m_position].Height; // get last Height
            // Auto sizes the row to its content, which leaves only the collapsed Expander's
            // header.
            m_parentGrid.RowDefinitions[m_position].Height =
                new GridLength(0, GridUnitType.Auto); // nothing is here so go to zero
        }

        private void Expander_Expanded(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            m_parentGrid.RowDefinitions[m_position].Height = m_gridRowHeight;
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            if (AssociatedObject.GetType() != typeof(Expander)) return;
            m_parentGrid = AssociatedObject.Parent as Grid;
            if (m_parentGrid == null) return;

            // Read once, so moving the Expander to another row later does not change which row is
            // resized.
            m_position = (int)AssociatedObject.GetValue(Grid.RowProperty);

            AssociatedObject.Expanded += Expander_Expanded; // register event
            AssociatedObject.Collapsed += Expander_Collapsed; // register event
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Expanded -= Expander_Expanded; // unregister event
            AssociatedObject.Collapsed -= Expander_Collapsed; // unregister event
        }
    }
}
