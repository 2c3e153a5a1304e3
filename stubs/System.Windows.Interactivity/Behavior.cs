// Stand-in for the Blend SDK assembly System.Windows.Interactivity (Behavior, Behavior<T>),
// which no package registry serves. Only what AcLoad7's behaviors call is here; a behavior
// really attaches to its element and detaches from it.
using System;

namespace System.Windows.Interactivity
{
    /// <summary>
    /// Base of a behavior: an object that is attached to one element and adds handlers to it.
    /// </summary>
    public abstract class Behavior : DependencyObject
    {
        private readonly Type associatedType;

        private DependencyObject associatedObject;

        internal Behavior(Type associatedType)
        {
            this.associatedType = associatedType;
        }

        /// <summary>The element this behavior is attached to, or null.</summary>
        protected DependencyObject AssociatedObject
        {
            get { return this.associatedObject; }
        }

        /// <summary>Attaches this behavior to the element and calls OnAttached.</summary>
        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == this.associatedObject)
            {
                return;
            }
            if (this.associatedObject != null)
            {
                throw new InvalidOperationException("The behavior is already attached to another element.");
            }
            if (dependencyObject != null && !this.associatedType.IsInstanceOfType(dependencyObject))
            {
                throw new InvalidOperationException(
                    "A behavior for " + this.associatedType.Name + " cannot be attached to " + dependencyObject.GetType().Name + ".");
            }
            this.associatedObject = dependencyObject;
            if (dependencyObject != null)
            {
                this.OnAttached();
            }
        }

        /// <summary>Calls OnDetaching and detaches this behavior from its element.</summary>
        public void Detach()
        {
            if (this.associatedObject == null)
            {
                return;
            }
            this.OnDetaching();
            this.associatedObject = null;
        }

        /// <summary>Called after the behavior is attached.</summary>
        protected virtual void OnAttached()
        {
        }

        /// <summary>Called before the behavior is detached.</summary>
        protected virtual void OnDetaching()
        {
        }
    }

    /// <summary>
    /// A behavior for elements of type T.
    /// </summary>
    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior()
            : base(typeof(T))
        {
        }

        /// <summary>The element this behavior is attached to, or null.</summary>
        protected new T AssociatedObject
        {
            get { return (T)base.AssociatedObject; }
        }
    }
}
