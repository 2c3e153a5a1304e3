using System;
using System.ComponentModel;
using System.Windows;

namespace C1.WPF
{
    /// <summary>
    /// The positions the indeterminate animation of a <see cref="C1ProgressBar"/> moves its dots
    /// between, worked out from the width of the bar and updated when the width changes.
    /// </summary>
    public class C1ProgressBarTemplateSettings : INotifyPropertyChanged
    {
        private readonly C1ProgressBar _owner;
        private double _containerAnimationStartPosition;
        private double _containerAnimationEndPosition;
        private double _ellipseAnimationWellPosition;
        private double _ellipseAnimationEndPosition;

        internal C1ProgressBarTemplateSettings(C1ProgressBar owner)
        {
            _owner = owner;
            _owner.SizeChanged += (s, e) => Update();
            Update();
        }

        /// <summary>
        /// Occurs when a position changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets where the row of dots starts, left of the bar.
        /// </summary>
        public double ContainerAnimationStartPosition
        {
            get { return _containerAnimationStartPosition; }
        }

        /// <summary>
        /// Gets where the row of dots ends.
        /// </summary>
        public double ContainerAnimationEndPosition
        {
            get { return _containerAnimationEndPosition; }
        }

        /// <summary>
        /// Gets where each dot pauses, relative to the row.
        /// </summary>
        public double EllipseAnimationWellPosition
        {
            get { return _ellipseAnimationWellPosition; }
        }

        /// <summary>
        /// Gets where each dot leaves, relative to the row.
        /// </summary>
        public double EllipseAnimationEndPosition
        {
            get { return _ellipseAnimationEndPosition; }
        }

        /// <summary>
        /// For a bar of width w the row drifts from -w/3 to 2w/3 while each dot runs to w/3,
        /// pauses, and runs on to 2w/3: during the pause the dots gather near the middle of the
        /// bar, and by the end of their run they have passed its right edge.
        /// </summary>
        private void Update()
        {
            var width = _owner.ActualWidth;
            Set(ref _containerAnimationStartPosition, -width / 3, "ContainerAnimationStartPosition");
            Set(ref _containerAnimationEndPosition, 2 * width / 3, "ContainerAnimationEndPosition");
            Set(ref _ellipseAnimationWellPosition, width / 3, "EllipseAnimationWellPosition");
            Set(ref _ellipseAnimationEndPosition, 2 * width / 3, "EllipseAnimationEndPosition");
        }

        private void Set(ref double field, double value, string name)
        {
            if (field == value)
                return;
            field = value;
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }
    }
}
