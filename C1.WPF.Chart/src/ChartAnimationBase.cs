/*
 * Holds the Settings flags and update-time options shared by chart animators; HasAnimation is true
 * when either the Load or the Update flag is set.
 */
using C1.Chart;

internal class ChartAnimationBase
{
    public AnimationOptions UpdateOptions
    {
        get { return _animationOptions; }
        set { _animationOptions = value; }
    }

    /// <summary>
    /// Starts as a new options object, so reading UpdateOptions before any assignment does not give
    /// null.
    /// </summary>
    private AnimationOptions _animationOptions = new AnimationOptions();

    public AnimationSettings Settings
    {
        get
        {
            return _settings;
        }

        set
        {
            _settings = value;
        }
    }

    private AnimationSettings _settings;

    public bool HasAnimation 
    {
        get
        {
            return (this.Settings & AnimationSettings.Load) != 0 ||
                (this.Settings & AnimationSettings.Update) != 0;
        }
    }

    public ChartAnimationBase()
    {
    }
}
