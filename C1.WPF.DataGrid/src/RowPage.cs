/// <summary>
/// Row range of one vertical page and the clone height, headers included, that shows exactly those
/// rows.
/// </summary>
internal class RowPage
{
	private int _startIndex;
	private int _endIndex;
	private double _startTop;

	public int StartRow
	{
		get { return _startIndex; }
		set { _startIndex = value; }
	}

	public int EndRow
	{
		get { return _endIndex; }
		set { _endIndex = value; }
	}

	public double Bottom
	{
		get { return _startTop; }
		set { _startTop = value; }
	}
}
