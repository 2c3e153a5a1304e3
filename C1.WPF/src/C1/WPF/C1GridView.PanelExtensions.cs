namespace C1.WPF { }
