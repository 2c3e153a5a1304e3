using System;

namespace C1.WPF
{
    /// <summary>
    /// Provides data for the <see cref="MaskedTextChangedEventHandler"/> delegate.
    /// </summary>
    public class MaskedTextChangedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Provides data for the <see cref="SelectionChangingEventHandler"/> delegate.
    /// </summary>
    public class SelectionChangingEventArgs : EventArgs
    {
    }
}
