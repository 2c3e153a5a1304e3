// Stand-in for the ADOX COM library (Microsoft ADO Ext. for DDL and Security, "Interop.ADOX"),
// which no package registry serves and which needs Windows COM. Only the members the converter calls are
// here. Tables, indexes and columns are held in memory; creating a catalog needs the Jet OLE DB
// engine, which this stand-in does not have, so Catalog.Create fails the way ADO does on a machine
// without that provider. The DataTypeEnum values are ADO's published ones (the converter casts them to
// ADODB.DataTypeEnum).
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ADOX
{
	public enum DataTypeEnum
	{
		adSmallInt = 2,
		adInteger = 3,
		adSingle = 4,
		adDouble = 5,
		adCurrency = 6,
		adDate = 7,
		adBoolean = 11,
		adUnsignedTinyInt = 17,
		adBinary = 128,
		adVarWChar = 202,
		adLongVarWChar = 203,
		adLongVarBinary = 205,
	}

	public enum SortOrderEnum
	{
		adSortAscending = 1,
		adSortDescending = 2,
	}

	public class Catalog
	{
		// ADO's error for a connection string whose provider is not installed.
		internal const int ProviderNotFound = unchecked((int)0x800A0E7A);

		public Tables Tables { get; } = new Tables();

		public object ActiveConnection { get; private set; }

		public object Create(string connectString)
		{
			throw new COMException("Provider cannot be found. It may not be properly installed. (" + connectString + ")", ProviderNotFound);
		}
	}

	public class Tables : IEnumerable
	{
		private readonly List<Table> items = new List<Table>();

		public void Append(object item)
		{
			items.Add((Table)item);
		}

		public IEnumerator GetEnumerator()
		{
			return items.GetEnumerator();
		}
	}

	public class Table
	{
		public string Name { get; set; }
		public Columns Columns { get; } = new Columns();
		public Indexes Indexes { get; } = new Indexes();
	}

	public class Column
	{
		public string Name { get; set; }
		public DataTypeEnum Type { get; set; } = DataTypeEnum.adVarWChar;
		public int DefinedSize { get; set; }
		public SortOrderEnum SortOrder { get; set; } = SortOrderEnum.adSortAscending;
	}

	public class Columns : IEnumerable
	{
		private readonly List<Column> items = new List<Column>();

		public Column this[object item]
		{
			get
			{
				if (item is string name)
				{
					foreach (Column column in items)
					{
						if (string.Equals(column.Name, name, System.StringComparison.OrdinalIgnoreCase)) return column;
					}
					throw new COMException("Item cannot be found in the collection corresponding to the requested name or ordinal.");
				}
				return items[System.Convert.ToInt32(item)];
			}
		}

		// ADOX takes a Column or a column name; a name makes a column of the given type and size.
		public void Append(object item, DataTypeEnum type = DataTypeEnum.adVarWChar, int definedSize = 0)
		{
			Column column = item as Column;
			if (column == null)
			{
				column = new Column { Name = (string)item, Type = type, DefinedSize = definedSize };
			}
			items.Add(column);
		}

		public IEnumerator GetEnumerator()
		{
			return items.GetEnumerator();
		}
	}

	public class Index
	{
		public string Name { get; set; }
		public Columns Columns { get; } = new Columns();
		public bool PrimaryKey { get; set; }
	}

	public class Indexes : IEnumerable
	{
		private readonly List<Index> items = new List<Index>();

		public void Append(object item)
		{
			items.Add((Index)item);
		}

		public IEnumerator GetEnumerator()
		{
			return items.GetEnumerator();
		}
	}
}
