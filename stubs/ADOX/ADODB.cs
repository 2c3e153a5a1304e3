// Stand-in for the ADODB COM library (Microsoft ActiveX Data Objects, "ADODB"), which no package
// registry serves and which needs Windows COM. Only the members the converter calls are here. A recordset
// opens only on a live connection, which comes from the Jet OLE DB engine; that engine is not here
// (ADOX.Catalog.Create fails), so Open refuses as ADO does on a closed connection. The
// DataTypeEnum values are ADO's published ones.
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ADODB
{
	public enum DataTypeEnum
	{
		adEmpty = 0,
		adSmallInt = 2,
		adInteger = 3,
		adSingle = 4,
		adDouble = 5,
		adCurrency = 6,
		adDate = 7,
		adBSTR = 8,
		adIDispatch = 9,
		adError = 10,
		adBoolean = 11,
		adVariant = 12,
		adDecimal = 14,
		adUnsignedTinyInt = 17,
		adFileTime = 64,
		adGUID = 72,
		adBinary = 128,
		adChar = 129,
		adWChar = 130,
		adUserDefined = 132,
		adDBDate = 133,
		adDBFileTime = 137,
		adVarChar = 200,
		adLongVarChar = 201,
		adVarWChar = 202,
		adLongVarWChar = 203,
		adLongVarBinary = 205,
		adArray = 0x2000,
	}

	public enum CursorTypeEnum
	{
		adOpenUnspecified = -1,
	}

	public enum LockTypeEnum
	{
		adLockOptimistic = 3,
	}

	public class Connection
	{
		internal bool IsOpen { get; private set; }

		public void Close()
		{
			IsOpen = false;
		}
	}

	public interface _Recordset
	{
		void AddNew();
		void Update();
	}

	public class Recordset : _Recordset
	{
		// ADO's error for an operation on a closed object.
		private const int ObjectClosed = unchecked((int)0x800A0E78);

		private bool open;

		public Fields Fields { get; } = new Fields();

		public void Open(object source, object activeConnection, CursorTypeEnum cursorType, LockTypeEnum lockType, int options)
		{
			Connection connection = activeConnection as Connection;
			if (connection == null || !connection.IsOpen)
			{
				throw new COMException("Operation is not allowed when the object is closed.", ObjectClosed);
			}
			open = true;
		}

		public void AddNew()
		{
			if (!open) throw new COMException("Operation is not allowed when the object is closed.", ObjectClosed);
		}

		public void Update()
		{
			if (!open) throw new COMException("Operation is not allowed when the object is closed.", ObjectClosed);
		}

		public void Close()
		{
			if (!open) throw new COMException("Operation is not allowed when the object is closed.", ObjectClosed);
			open = false;
		}
	}

	public class Field
	{
		public string Name { get; set; }
		public object Value { get; set; }
	}

	public class Fields : IEnumerable
	{
		private readonly List<Field> items = new List<Field>();

		public Field this[object index]
		{
			get
			{
				if (index is string name)
				{
					foreach (Field field in items)
					{
						if (string.Equals(field.Name, name, System.StringComparison.OrdinalIgnoreCase)) return field;
					}
					throw new COMException("Item cannot be found in the collection corresponding to the requested name or ordinal.");
				}
				return items[System.Convert.ToInt32(index)];
			}
		}

		public IEnumerator GetEnumerator()
		{
			return items.GetEnumerator();
		}
	}
}
