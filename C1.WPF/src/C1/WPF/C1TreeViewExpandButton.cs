using System.Windows;
using System.Windows.Controls.Primitives;

namespace C1.WPF
{
    /// <summary>
    /// Represents a control that a user can select to expand or collapse a node of C1TreeView control.
    /// </summary>
    public class C1TreeViewExpandButton : ToggleButton
    {
        internal static readonly DependencyProperty ShowLinesProperty = DependencyProperty.Register(
                "ShowLines", typeof(bool), typeof(C1TreeViewExpandButton), new PropertyMetadata(false, ShowLinesChanged)
            );

        static C1TreeViewExpandButton()
        {
            // Expanding is a two-state action, so the indeterminate state is disabled.
            IsThreeStateProperty.OverrideMetadata(typeof(C1TreeViewExpandButton),
                new FrameworkPropertyMetadata(false));
            // The button starts collapsed; it is shown only when something sets Visibility
            // explicitly, e.g. for nodes that have children.
            VisibilityProperty.OverrideMetadata(typeof(C1TreeViewExpandButton), new FrameworkPropertyMetadata(Visibility.Collapsed));
        }


        /// <summary>
        /// Builds the visual tree for the <see cref="C1TreeViewExpandButton"/> control when a new template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The icon state is applied without transitions on template load so the initial icon
            // appears immediately.
            ChangeVisualStateShowIcon(false);
        }

        internal bool ShowLines
        {
            get => (bool)GetValue(ShowLinesProperty);
            set => SetValue(ShowLinesProperty, value);
        }

        private static void ShowLinesChanged(DependencyObject c, DependencyPropertyChangedEventArgs e)
        {
            (c as C1TreeViewExpandButton).ChangeVisualStateShowIcon(true);
        }

        /// <summary>
        /// Changes the visual state of the show icon.
        /// </summary>
        /// <param name="useTransitions">True if state transitions should be used when changing visual states; false if no transition should occur.</param>
        protected void ChangeVisualStateShowIcon(bool useTransitions)
        {
            // With connector lines shown the plus icon is used; otherwise the triangle icon.
            if (ShowLines)
            {
                VisualStateHelper.GoToState(this, "ShowPlusIcon", useTransitions);
            }
            else
            {
                VisualStateHelper.GoToState(this, "ShowTriangleIcon", useTransitions);
            }
        }
    }
}
