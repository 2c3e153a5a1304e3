#nullable disable

using System;

namespace C1.WPF
{
    /// <summary>
    /// Event data that carries the object that raised a command.
    /// </summary>
    public class SourcedEventArgs : EventArgs
    {
        private object _source;
        /// <summary>
        /// The source of the command, if any.
        /// </summary>
        public object Source
        {
            get { return _source; }
            set { _source = value; }
        }
    }
}
