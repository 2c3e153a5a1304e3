/*
 * Wraps a WPF KeyEventArgs with its key and a platform key code, and keeps Handled in step with
 * the wrapped event.
 */
using System.Windows.Input;

namespace C1.WPF
{
    internal class C1KeyEventArgs
    {
        public KeyEventArgs Args { get; set; }
        public Key Key { get; set; }
        public int PlatformKeyCode { get; set; }

        bool _handled;
        public bool Handled
        {
            get { return _handled; }
            set
            {
                _handled = value;
                if (Args != null)
                {
                    Args.Handled = value;
                }
            }
        }

        public C1KeyEventArgs()
        {
        }

        public C1KeyEventArgs(KeyEventArgs e)
        {
            Key = e.Key;
            PlatformKeyCode = PlatformIndependent.C1GetPlatformKeyCode(e);
            // Args is still null here, so the setter only records e.Handled and does not write
            // back to e.
            Handled = e.Handled;
            Args = e;
        }
    }
}
