/*
 * Turns pointer drags, arrow keys and property changes into validated LowerValue and UpperValue
 * updates, and resizes the track grid to match. Every value change enters through a
 * dependency-property callback helper, which passes the new value to OnPropertyValueChanged. That
 * method clamps it between Minimum and UpperValue for the lower end, or between LowerValue and
 * Maximum for the upper end, writes the clamped value back, redraws through UpdateTrackLayout and
 * raises the change events. Drags convert pixel deltas into units with PixelsToUnits and add them
 * up in _start or _previousPosition. The flags _isChangingValue, _isLayoutUpdateAllowed and
 * _isValueChangeAllowed are shared with the main file; they turn off re-entry, redraws and events
 * while several values change together.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace C1.WPF
{
	/// <summary>
	/// <see cref="C1RangeSlider"/> control.
	/// </summary>
	public partial class C1RangeSlider
	{
        /// <summary>
        /// When false, the OrientationChanged and IsMouseOverChanged events are not raised. The
        /// control itself listens to OrientationChanged, so turning this off also stops the
        /// horizontal and vertical templates from being swapped.
        /// </summary>
        private bool _isEventsChangeEnabled = true;

        /// <summary>
        /// Given a coordinate value measured in pixels, converts that value into a a dependency property value.
        /// </summary>
        protected virtual double PixelsToUnits(double pixels)
        {
            // Scales by the track length left after both thumbs are taken out, since a thumb
            // cannot travel across its own size. Example: an ActualWidth of 220 with two 10-pixel
            // thumbs leaves 200 pixels; for Minimum 0 and Maximum 100, a 50-pixel drag gives 50 *
            // 100 / 200 = 25 units. The thumb fields for the current orientation must already hold
            // template parts. A remaining length of zero yields infinity or NaN, which the drag
            // handlers discard.
            double availableLength = Orientation == Orientation.Vertical ? ActualHeight : ActualWidth;
            availableLength -= Orientation == Orientation.Vertical ? _elementVerticalLowerThumb.ActualHeight : _elementLowerThumb.ActualWidth;
            availableLength -= Orientation == Orientation.Vertical ? _elementVerticalUpperThumb.ActualHeight : _elementUpperThumb.ActualWidth;

            return (pixels * (Maximum - Minimum)) / availableLength;
        }


        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Hands the layout refresh to PlatformIndependent.C1BeginInvoke as a callback instead
            // of running it inside the size-change notification.
            PlatformIndependent.C1BeginInvoke(this, PC1BeginInvoke);
        }

        private void PC1BeginInvoke()
        {
            UpdateTrackLayout();
        }
        private void OnMaximumChangedHelper(double oldValue)
        {
            // Runs only after the template is applied and only when the value really moved.
            // InitializeDefaultValues relies on this to skip properties still at their defaults.
            if (Maximum == oldValue || !_isLoaded)
                return;

            // A Maximum below Minimum is pulled up to Minimum. Writing it back re-enters this
            // helper with the rejected value as the old value, and that nested call does the
            // clamping and redraw too. Example: with Minimum 0, setting Maximum to -5 makes
            // Maximum 0, and both values end at or below 0.
            double newMaximum = Math.Max(Minimum, Maximum);
            // Stops the two value writes below from each redrawing the track; one redraw follows
            // at the end.
            _isLayoutUpdateAllowed = false;
           
            if (Maximum != newMaximum)
                Maximum = newMaximum;

            // Lower goes first because its own validation caps it at the current UpperValue, which
            // is still at least as large. Upper is then clamped between the new LowerValue and
            // Maximum.
            LowerValue = Math.Min(LowerValue, Maximum);
            UpperValue = Math.Min(UpperValue, Maximum);

            _isLayoutUpdateAllowed = true;

            UpdateTrackLayout();
        }

        private void OnMinimumChangedHelper(double oldValue)
        {
            if (Minimum == oldValue || !_isLoaded)
                return;

            // A Minimum above Maximum is pulled down to Maximum, re-entering this helper the same
            // way as in the Maximum case.
            double newValue = Math.Min(Maximum, Minimum);
            _isLayoutUpdateAllowed = false;
           
            if (Minimum != newValue)
                Minimum = newValue;

            // Upper must move before Lower, because Lower is validated against UpperValue and
            // raising Lower first would pin it below the new Minimum. Example: Minimum going from
            // 0 to 50 with Lower 10 and Upper 20 gives Upper 50, then Lower 50. The reverse order
            // would stop Lower at 20.
            UpperValue = Math.Max(UpperValue, Minimum);
            LowerValue = Math.Max(LowerValue, Minimum);

            _isLayoutUpdateAllowed = true;

            UpdateTrackLayout();
        }

        private void OnLowerValueChangedHelper(double oldValue)
        {
            // _isChangingValue is true while OnPropertyValueChanged writes back a clamped value.
            // That write-back lands here and stops instead of recursing.
            if (_isChangingValue || !_isLoaded)
                return;

            OnPropertyValueChanged(oldValue, LowerValue, true);         
        }

        private void OnUpperValueChangedHelper(double oldValue)
        {
            if (_isChangingValue || !_isLoaded)
                return;

            OnPropertyValueChanged(oldValue, UpperValue, false);
        }

        private void InitializeDefaultValues()
        {
            // Replays each change helper with the metadata default as the old value, because
            // callbacks that fired before the template was loaded returned early. A helper whose
            // property still equals its default does nothing. For example, a Maximum of 50 set in
            // markup is compared with the default 100, so it is then checked against Minimum.
            // Minimum and Maximum go first so that the values are checked against the final range.
            var minimumMetadata = MinimumProperty.GetMetadata(typeof (C1RangeSlider));
            var maximumMetadata = MaximumProperty.GetMetadata(typeof (C1RangeSlider));
            var lowerValueMetadata = LowerValueProperty.GetMetadata(typeof (C1RangeSlider));
            var upperValueMetadata = UpperValueProperty.GetMetadata(typeof (C1RangeSlider));

            var minimum = (double) minimumMetadata.DefaultValue;
            var maximum = (double) maximumMetadata.DefaultValue;
            var lowerValue = (double) lowerValueMetadata.DefaultValue;
            var upperValue = (double) upperValueMetadata.DefaultValue;

            OnMinimumChangedHelper(minimum);
            OnMaximumChangedHelper(maximum);
            OnLowerValueChangedHelper(lowerValue);
            OnUpperValueChangedHelper(upperValue);
            // The handler reads only Orientation and never its arguments, so null is passed. This
            // shows the template that matches the current orientation.
            OnOrientationChanged(null, null);
            UpdateTrackLayout();
        }

       

        private void OnOrientationChanged(object sender, PropertyChangedEventArgs<Orientation> e)
        {
            // Before the template is applied, no parts have been looked up, so nothing is toggled.
            // InitializeDefaultValues calls this again once they have been.
            if (_isLoaded)
            {
                if (_elementHorizontalTemplate != null)
                {
                    _elementHorizontalTemplate.Visibility =
                        (Orientation == Orientation.Horizontal) ? Visibility.Visible : Visibility.Collapsed;
                }

                if (_elementVerticalTemplate != null)
                {
                    _elementVerticalTemplate.Visibility =
                        (Orientation == Orientation.Horizontal) ? Visibility.Collapsed : Visibility.Visible;
                }

                UpdateTrackLayout();
            }
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Runs the control's own OnKeyDown first; if that marks the key handled, the thumb
            // does nothing with it.
            base.OnKeyDown(e);

            if (!e.Handled && IsEnabled)
            {
                // The sender tells which thumb has focus, and the horizontal and vertical thumbs
                // of each end share one branch. Left and Down decrease while Right and Up
                // increase, in both orientations. Each write goes through the value callback, so a
                // step past the range or the other thumb is clamped. For example, a LowerValue of
                // 0.05 minus a SmallValueChange of 0.1 ends at a Minimum of 0.
                bool isLower = sender == _elementLowerThumb || sender == _elementVerticalLowerThumb;
                bool isUpper = sender == _elementUpperThumb || sender == _elementVerticalUpperThumb;

                if (e.Key == Key.Left || e.Key == Key.Down)
                {
                    if (isLower)
                    {
                        LowerValue = LowerValue - SmallValueChange;
                    }
                    else if(isUpper)
                    {
                        UpperValue = UpperValue - SmallValueChange;
                    }
                }
                else if (e.Key == Key.Right || e.Key == Key.Up)
                {
                    if (isLower)
                    {
                        LowerValue = LowerValue + SmallValueChange;
                    }
                    else if (isUpper)
                    {
                        UpperValue = UpperValue + SmallValueChange;
                    }
                }
                else if (e.Key == Key.Home)
                {
                    // Home sends either thumb toward Minimum and End toward Maximum. The callback
                    // clamps the result, so the upper thumb stops at LowerValue and the lower
                    // thumb stops at UpperValue.
                    if (isLower)
                    {
                        LowerValue = Minimum;
                    }
                    else if (isUpper)
                    {
                        UpperValue = Minimum;
                    }
                }
                else if (e.Key == Key.End)
                {
                    if (isLower)
                    {
                        LowerValue = Maximum;
                    }
                    else if (isUpper)
                    {
                        UpperValue = Maximum;
                    }
                }

                // Marks as handled only the keys it acts on while the control is enabled.
                e.Handled = e.Key == Key.Left || e.Key == Key.Down || e.Key == Key.Right ||
                            e.Key == Key.Up || e.Key == Key.Home || e.Key == Key.End;
            }
        }

        #region private implementation

        /// <summary>
        /// value is the old property value and newValue the one just stored. The new value is
        /// clamped between the limits set by the other thumb and the range, then written back by
        /// UpdateProperties. Example: with Lower 10 and Upper 20, setting LowerValue to 30 gives a
        /// validValue of 20. LowerValue ends at 20, and events fire because 20 differs from 10.
        /// </summary>
        private void OnPropertyValueChanged(double value, double newValue, bool isLower)
        {
            _isChangingValue = true;

            var lowerLimit = isLower ? Minimum : LowerValue;
            var upperLimit = isLower ? UpperValue : Maximum;

            double validValue = Math.Min(upperLimit, Math.Max(lowerLimit, newValue));

            if (newValue != value)
            {
                UpdateProperties(validValue, value, isLower);
            }

            _isChangingValue = false;
        }

        /// <summary>
        /// Writing the clamped value re-enters the value callback, which _isChangingValue stops,
        /// and the track is then redrawn. Events are raised only if the value ended somewhere other
        /// than where it started, so a move clamped straight back to the old value stays silent.
        /// They are also raised only while _isValueChangeAllowed is true; PerformPan turns it off
        /// while it moves both ends.
        /// </summary>
        private void UpdateProperties(double validValue, double prevValue, bool isLower)
        {
            if (isLower)
            {
                LowerValue = validValue;
                UpdateTrackLayout();

                if ((validValue != prevValue) && _isValueChangeAllowed)
                {
                    OnLowerValueChanged(EventArgs.Empty);
                    OnValueChanged(EventArgs.Empty);
                }
            }
            else
            {
                UpperValue = validValue;
                UpdateTrackLayout();

                if ((validValue != prevValue) && _isValueChangeAllowed)
                {
                    OnUpperValueChanged(EventArgs.Empty);
                    OnValueChanged(EventArgs.Empty);
                }
            }
        }

        #endregion private implementation
        #region template part update
        private void UpdateHorizontalTemplateLayout()
        {
            // The horizontal grid is expected to have five columns. Columns 0, 2 and 4 get star
            // widths equal to three spans: below the lower value, between the values, and above
            // the upper value. They therefore share the leftover width in proportion. Example:
            // Minimum 0, Lower 20, Upper 70 and Maximum 100 give 20*, 50* and 30*. Any other
            // column count leaves the grid untouched.
            if (_elementHorizontalTemplate.ColumnDefinitions != null && _elementHorizontalTemplate.ColumnDefinitions.Count == 5)
            {
                _elementHorizontalTemplate.ColumnDefinitions[0].Width = new GridLength(LowerValue - Minimum, GridUnitType.Star);
                _elementHorizontalTemplate.ColumnDefinitions[2].Width = new GridLength(UpperValue - LowerValue, GridUnitType.Star);
                _elementHorizontalTemplate.ColumnDefinitions[4].Width = new GridLength(Maximum - UpperValue, GridUnitType.Star);
            }
        }

        private void UpdateVerticalTemplateLayout()
        {
            if (_elementVerticalTemplate.RowDefinitions != null && _elementVerticalTemplate.RowDefinitions.Count == 5)
            {
                // Rows run from top to bottom, so the order is reversed. Row 4 at the bottom holds
                // the span below LowerValue and row 0 at the top holds the span above UpperValue,
                // which puts higher values higher up.
                _elementVerticalTemplate.RowDefinitions[4].Height = new GridLength(LowerValue - Minimum, GridUnitType.Star);
                _elementVerticalTemplate.RowDefinitions[2].Height = new GridLength(UpperValue - LowerValue, GridUnitType.Star);
                _elementVerticalTemplate.RowDefinitions[0].Height = new GridLength(Maximum - UpperValue, GridUnitType.Star);
            }
        }

        /// <summary>
        /// updates track layout.
        /// </summary>
        protected virtual void UpdateTrackLayout()
        {
            // Skipped until the template is loaded, and while a caller that holds
            // _isLayoutUpdateAllowed false is changing several values; those callers redraw once
            // afterwards.
            if (_isLoaded && _isLayoutUpdateAllowed)
            {
                // horizontal
                if (Orientation == Orientation.Horizontal && _elementHorizontalTemplate != null)
                {
                    UpdateHorizontalTemplateLayout();
                }
                // vertical
                else if ((Orientation == Orientation.Vertical && _elementVerticalTemplate != null))
                {
                    UpdateVerticalTemplateLayout();
                }
            }
        }

        #endregion template part update


        #region thumbs

        #region horizontal
        /// <summary>
        /// Each thumb, horizontal or vertical, reports its drag through the same two helpers, with
        /// isLower telling which value it moves.
        /// </summary>
        private void OnLowerThumbDragStarted(object sender, DragStartedEventArgs e)
        {
            OnDragStartedHelper(_elementLowerThumb, e, true);
        }

        private void OnLowerThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            OnDragDeltaHelper(e, true);
        }

        private void OnUpperThumbDragStarted(object sender, DragStartedEventArgs e)
        {
            OnDragStartedHelper(_elementUpperThumb, e, false);
        }

        private void OnUpperThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            OnDragDeltaHelper(e, false);
        }
      
        #endregion horizontal

        #region vertical
        private void OnVerticalLowerThumbDragStarted(object sender, DragStartedEventArgs e)
        {
            OnDragStartedHelper(_elementVerticalLowerThumb, e, true);
        }

        private void OnVerticalLowerThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            OnDragDeltaHelper(e, true);
        }
             
        private void OnVerticalUpperThumbDragStarted(object sender, DragStartedEventArgs e)
        {
            OnDragStartedHelper(_elementVerticalUpperThumb, e, false);
        }

        private void OnVerticalUpperThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            OnDragDeltaHelper(e, false);
        }

        #endregion vertical

        #region middle

        private void OnMiddleThumbDragStarted(object sender, DragStartedEventArgs e)
        {
            // Focus goes to the control itself, and the pan starts counting from the current
            // LowerValue.
            Focus();

            _previousPosition = LowerValue;
        }

        private void OnMiddleThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            PerformPan(e);
        }
       
        private void OnVerticalMiddleThumbDragStarted(object sender, DragStartedEventArgs e)
        {
            Focus();

            _previousPosition = LowerValue;
        }

        private void OnVerticalMiddleThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            PerformPan(e);
        }


        #endregion middle

        /// <summary>
        /// Moves both values by the same amount, so UpperValue - LowerValue stays fixed.
        /// </summary>
        private void PerformPan(DragDeltaEventArgs e)
        {
            double units;
            if (Orientation == Orientation.Horizontal)
            {
                units = PixelsToUnits(e.HorizontalChange);
            }
            else
            {
                // Screen y grows downward while values grow upward, so the vertical change is
                // negated.
                units = PixelsToUnits(-e.VerticalChange);
            }

            // A zero track length in PixelsToUnits gives NaN or infinity; such a step is ignored.
            if (Double.IsNaN(units) || Double.IsInfinity(units))
                return;

            // _previousPosition keeps the unclamped running position, so after a drag past an end
            // the range moves again only once the pointer comes back. The new LowerValue is
            // clamped to Minimum through Maximum minus the width. Example: with Minimum 0, Maximum
            // 100, Lower 60 and Upper 90, a 20-unit drag gives a position of 80, capped at 70.
            // Both values shift by 10, to 70 and 100.
            _previousPosition += units;
            double minLimit = Minimum;
            double maxLimit = Math.Min(Maximum - (UpperValue - LowerValue), Math.Max(minLimit, _previousPosition));
            double newValue = maxLimit;

            if (newValue != LowerValue)
            {
                double diff = Math.Abs(LowerValue - newValue);
                // Events and redraws are held back so the two writes count as one change; all
                // three events and a single redraw follow.
                _isLayoutUpdateAllowed = _isValueChangeAllowed = false;
                // The end in the direction of travel moves first so that its partner's limit never
                // stops it. Moving down, LowerValue is checked against the old, larger UpperValue.
                // Moving up, UpperValue is checked against Maximum, and only then is LowerValue
                // checked against the new UpperValue. Rounding to ten decimals trims the
                // floating-point residue that repeated additions would leave.
                if (newValue < LowerValue)
                {
                    LowerValue = Math.Round(LowerValue - diff, 10);
                    UpperValue = Math.Round(UpperValue - diff, 10);
                }
                else
                {
                    UpperValue = Math.Round(UpperValue + diff, 10);
                    LowerValue = Math.Round(LowerValue + diff, 10);
                }
                _isLayoutUpdateAllowed = _isValueChangeAllowed = true;
                OnUpperValueChanged(EventArgs.Empty);
                OnLowerValueChanged(EventArgs.Empty);
                OnValueChanged(EventArgs.Empty);
                UpdateTrackLayout();
            }
        }

        

        private void OnDragStartedHelper(Thumb thumb, DragStartedEventArgs e, bool isLower)
        {
            thumb.Focus();

            // _start records the dragged value. Later deltas are added to it rather than to the
            // live value, so clamping does not lose pointer movement.
            _start = isLower ? LowerValue : UpperValue;
        }

        private void OnDragDeltaHelper(DragDeltaEventArgs e, bool isLower)
        {
            double units;

            if (Orientation == Orientation.Horizontal)
            {
                units = PixelsToUnits(e.HorizontalChange);
            }
            else
            {
                units = PixelsToUnits(-e.VerticalChange);
            }

            if (Double.IsNaN(units) || Double.IsInfinity(units))
                return;

            // Example: with LowerValue 30 at drag start and UpperValue 40, deltas of 6 and 6 units
            // give a _start of 36 and then 42, and the second is clamped to 40. Writing the
            // property also runs the value callback, which validates again and raises the change
            // events.
            _start += units;
            double lowerLimit = isLower ? Minimum : LowerValue;
            double upperLimit = isLower ? UpperValue : Maximum;
            double clampedValue = Math.Min(upperLimit, Math.Max(lowerLimit, _start));

            if (isLower && clampedValue != LowerValue)
            {
                LowerValue = clampedValue;
                _previousPosition = clampedValue;
            }
            else if (!isLower && clampedValue != UpperValue)
            {
                UpperValue = clampedValue;
            }
        }

        #endregion thumbs
    }
}
