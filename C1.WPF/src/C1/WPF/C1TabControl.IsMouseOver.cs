using System.Windows;

namespace C1.WPF
{
    public partial class C1TabControl
    {
        #region OnPropertyChanged
        /// <summary>
        /// Invoked whenever the effective value of any dependency property on this <see cref="C1TabControl" /> has been updated.
        /// </summary>
        /// <param name="e">Event data that describes the property's new value.</param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == IsMouseOverProperty)
            {
                OnIsMouseOverChanged(this, e);
            }
        }
        #endregion OnPropertyChanged

        #region IsMouseOverChanged
        private bool _allowChangeEvents = true;

        /// <summary>
        /// Always updates the visual state, whether or not the event is raised.
        /// </summary>
        private static void OnIsMouseOverChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1TabControl ctrl = d as C1TabControl;
            if (ctrl._isMouseOverChanged != null && ctrl._allowChangeEvents)
            {
                ctrl._isMouseOverChanged(ctrl, new PropertyChangedEventArgs<bool>()
                {
                    OldValue = (bool)e.OldValue,
                    NewValue = (bool)e.NewValue
                });
            }

            ctrl.ChangeVisualStateCommon(true);
        }
        #endregion IsMouseOverChanged
    }
}
