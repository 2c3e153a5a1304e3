/*
 * Event data carrying a drop-down width and height that handlers can set.
 */
using System;

namespace C1.WPF
{
    public class PrepareDropDownEventArgs : EventArgs
    {
        public double DropDownWidth { get; set; }
        public double DropDownHeight { get; set; }
    }
}
