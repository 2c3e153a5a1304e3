/*
 * Contract exposing a page count plus moving to the next or previous page.
 */
using C1.WPF.DataGrid;

internal interface IPageNavigator
{
	int PageCount
	{
		get;
	}

	void MoveNext();

	void MovePrevious();
}
