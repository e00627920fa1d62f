// Stand-in for the Microsoft.Xaml.Behaviors.Wpf package (see Behavior.cs).
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// The attached property Interaction.Behaviors, through which XAML adds behaviors to an
    /// element.
    /// </summary>
    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new FrameworkPropertyMetadata(null));

        public static BehaviorCollection GetBehaviors(DependencyObject a_element)
        {
            BehaviorCollection behaviors = (BehaviorCollection)a_element.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection(a_element);
                a_element.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }
    }
}
