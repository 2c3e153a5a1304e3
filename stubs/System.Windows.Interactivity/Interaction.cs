// Stand-in for the Blend SDK assembly System.Windows.Interactivity (Interaction): keeps the
// behavior collection of each element in an attached property.
namespace System.Windows.Interactivity
{
    /// <summary>
    /// Access to the behaviors of an element.
    /// </summary>
    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached(
                "ShadowBehaviors",
                typeof(BehaviorCollection),
                typeof(Interaction),
                new PropertyMetadata(null));

        /// <summary>
        /// Returns the behaviors of the element, creating the empty collection on first use.
        /// </summary>
        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(nameof(obj));
            }
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection(obj);
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }
    }
}
