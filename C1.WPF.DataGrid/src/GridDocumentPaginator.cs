/// <summary>
/// Lets WPF printing and document viewers request pages from a DataGridPrinter. Each page wraps the
/// printer's element for the requested page number, and page count, page size and page-count
/// validity are read from the printer. Source is always null, and setting PageSize throws.
/// </summary>
internal class GridDocumentPaginator : System.Windows.Documents.DocumentPaginator
{
	private readonly DataGridPrinter printer;

	public GridDocumentPaginator(DataGridPrinter printer)
	{
		this.printer = printer;
	}

	public override System.Windows.Documents.DocumentPage GetPage(int pageNumber)
	{
		return new System.Windows.Documents.DocumentPage(this.printer.GetPageElement(pageNumber));
	}

	public override int PageCount
	{
		get
		{
			return this.printer.PageCount;
		}
	}

	public override System.Windows.Documents.IDocumentPaginatorSource Source
	{
		get
		{
			return null;
		}
	}

	public override System.Windows.Size PageSize
	{
		get
		{
			return this.printer.PageSize;
		}
		set
		{
			throw new System.NotSupportedException();
		}
	}

	public override bool IsPageCountValid
	{
		get
		{
			return this.printer.IsPaginated;
		}
	}
}
