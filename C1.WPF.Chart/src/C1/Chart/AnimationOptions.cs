using System;
using System.ComponentModel;

#if WINUI
using Point = Windows.Foundation.Point;
#elif WPF
using Point = System.Windows.Point;
#endif

namespace C1.Chart
{
    /// <summary>
    /// Specifies the options for animation.
    /// </summary>
    public class AnimationOptions : INotifyPropertyChanged
    {
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private static int _fps = 60;
        /// <summary>
        /// Gets or sets the FPS value for animation. The default value is 60.
        /// </summary>
        public static int FPS
        {
            get
            {
                return _fps;
            }
            set
            {
                _fps = value;
            }
        }

        private int _duration = 400;
        /// <summary>
        /// Duration of the animation in milliseconds.
        /// </summary>
        public int Duration
        {
            get
            {
                return _duration;
            }
            set
            {
                if (_duration != value)
                {
                    _duration = value;
                    OnPropertyChanged("Duration");
                }
            }
        }

        private Easing _easing;
        /// <summary>
        /// Animation timing function.
        /// </summary>
        public Easing Easing
        {
            get
            {
                return _easing;
            }
            set
            {
                if (_easing != value)
                {
                    _easing = value;
                    OnPropertyChanged("Easing");
                }
            }
        }

        private AnimationType _type;
        /// <summary>
        /// Animation type.
        /// </summary>
        public AnimationType Type
        {
            get
            {
                return _type;
            }
            set
            {
                if (_type != value)
                {
                    _type = value;
                    OnPropertyChanged("Type");
                }
            }
        }

        internal double FrameRatio
        {
            get
            {
                var step = (double)FrameInterval / Duration;
                return step > 1.0 ? 1.0 : step;
            }
        }

        internal static int FrameInterval
        {
            get
            {
                return 1000 / FPS;
            }
        }

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Specifies the options for chart load animation.
    /// </summary>
    public class AnimationLoadOptions : AnimationOptions
    {
        private AnimationDirection _direction = AnimationDirection.Y;
        /// <summary>
        /// Animation playback direction of the animation on load.
        /// </summary>
        public AnimationDirection Direction
        {
            get
            {
                return _direction;
            }
            set
            {
                if (_direction != value)
                {
                    _direction = value;
                    OnPropertyChanged("Direction");
                }
            }
        }
    }
}
