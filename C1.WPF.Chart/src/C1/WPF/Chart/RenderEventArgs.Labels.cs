using C1.Chart;
using System.Windows;

namespace C1.WPF.Chart
{
	/// <summary>
	/// Event arguments for custom drawing of data labels.
	/// </summary>
	public class RenderDataLabelEventArgs : RenderSymbolEventArgs
	{
		private string _text;
		/// <summary>
		/// Gets or sets the text content of the label.
		/// </summary>
		public string Text
		{
			get { return _text ; }
			set { _text = value; }
		}

		/// <summary>
		/// Passes the series as a Series to the base class, so any ISeries given here has to be a
		/// Series. The label text is stored separately.
		/// </summary>
		internal RenderDataLabelEventArgs(IRenderEngine engine, string text, ISeries series, int index, Point ul)
			: base(engine, (Series)series,index, ul)
		{
			Text = text;
		}
	}
}
