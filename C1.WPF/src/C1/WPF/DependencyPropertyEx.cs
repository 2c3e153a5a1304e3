using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF
{
    /// <summary>
    /// Provides extension methods for DependencyProperty.
    /// </summary>
    internal static class DependencyPropertyEx
    {
        /// <summary>
        /// Registers a dependency property within the dependency property system.
        /// </summary>
        /// <typeparam name="C">The type of the owner.</typeparam>
        /// <typeparam name="P">The type of the property to register with the dependency property system.</typeparam>
        /// <param name="expr">Expression represent the dependency property.</param>
        /// <param name="defaultValue">The type-specific default metadata.</param>
        /// <param name="propertyChanging">The property changing callback.</param>
        /// <param name="propertyChanged">The property changed callback.</param>
        /// <returns>A dependency property reference that is established to system's property dependency system.</returns>
        public static DependencyProperty Register<C, P>(Expression<Func<C, P>> expr, P defaultValue, Action<C, P, P> propertyChanging = null, Action<C, P, P> propertyChanged = null) where C : DependencyObject
        {
            // The property name is taken from expr, so the registration stays in step with the CLR
            // property. defaultValue is stored once in the metadata and shared by every instance
            // of C.
            return Register(expr.GetPropertyName(), defaultValue, propertyChanging, propertyChanged);
        }

        /// <summary>
        /// Registers a dependency property within the dependency property system.
        /// </summary>
        /// <typeparam name="C">The type of the owner.</typeparam>
        /// <typeparam name="P">The type of the property to register with the dependency property system.</typeparam>
        /// <param name="propertyName">The dependency property name.</param>
        /// <param name="defaultValue">The type-specific default metadata.</param>
        /// <param name="propertyChanging">The property changing callback.</param>
        /// <param name="propertyChanged">The property changed callback.</param>
        /// <returns>A dependency property reference that is established to system's property dependency system.</returns>
        public static DependencyProperty Register<C, P>(string propertyName, P defaultValue, Action<C, P, P> propertyChanging = null, Action<C, P, P> propertyChanged = null) where C : DependencyObject
            => DependencyProperty.Register(propertyName, typeof(P), typeof(C), new PropertyMetadata(defaultValue, (d, a) =>
            {
                // Both callbacks run from the changed callback, after the new value is already
                // set; "changing" only runs first. Old and new values are cast to P.
                propertyChanging?.Invoke(d as C, (P)a.OldValue, (P)a.NewValue);
                propertyChanged?.Invoke(d as C, (P)a.OldValue, (P)a.NewValue);
            }));
    }
}
