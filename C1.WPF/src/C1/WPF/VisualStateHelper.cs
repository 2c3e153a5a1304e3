#nullable disable
using System;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;

namespace C1.WPF
{
    /// <summary>
    /// Utility class to help with calling GoToState.
    /// </summary>
    internal static class VisualStateHelper
    {
        public static void GoToState(Control control, string stateName, bool useTransitions)
        {
            try
            {
                // Any failure is rethrown as InvalidOperationException naming the state and the
                // control type, with the original exception kept as the inner exception.
                VisualStateManager.GoToState(control, stateName, useTransitions);
            }
            catch (Exception ex)
            {
                // GoToState may fail because not all states are supplied in the
                // ControlTemplate or due to a crucial storyboard being renamed
                // in the ControlTemplate.
                // Re-throw with infomation about the failing control
                string message = string.Format(CultureInfo.CurrentCulture, "Cannot go to state {0} in {1}.\nPlease verify you have this state in the Style and all the storyboards reference existing elements in the template.", stateName, control.GetType().Name);
                throw new InvalidOperationException(message, ex);
            }
        }
    }
}
