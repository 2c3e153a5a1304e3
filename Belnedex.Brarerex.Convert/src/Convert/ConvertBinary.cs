/*
 * Rebuilds a database file from a sequential binary stream. ToMDB deletes the target, creates a
 * new catalog and reads past a three-string header. Then, for each table, it reads an index block,
 * a field block and a row block, in that fixed order. Every read is positional, so setIndexs,
 * setFields and addRecords must consume exactly the bytes the writer emitted, or every later read
 * drifts. getString decodes length-prefixed text with Constant.SjisEnc, and getADOXType maps
 * stored type codes to ADOX column types. One catalog connection serves both table creation and
 * the recordset that inserts rows.
 */
using Belnedex.Brarerex.Convert.Common;
using System;
using System.IO;

namespace Belnedex.Brarerex.Convert.Convert
{
    public static class ConvertBinary
    {
        /// <summary>
        /// ****************************************************************************
        /// バイナリファイルをmdb化
        /// ****************************************************************************
        /// </summary>
        public static void ToMDB(string binaryPath, string mdbPath)
        {
            string sjisFilename;
            string sjisFieldname;
            string sjisValue;
            short i;
            short tableCount;
            ADOX.Catalog catalog;
            ADOX.Table table;

            using (FileStream fileStream = new FileStream(binaryPath, FileMode.Open, FileAccess.Read))
            using (BinaryReader reader = new BinaryReader(fileStream))
            {
                // The target is removed only after the binary file has opened, so a missing input
                // leaves an existing target untouched; File.Delete does nothing when the target
                // does not exist.
                File.Delete(mdbPath);
                catalog = new ADOX.Catalog();
                catalog.Create("Provider=" + Constant.MdbProvider + ";Data Source=" + mdbPath + ";Jet OLEDB:Engine Type=5;");
                // These three header strings are read in this order to move the reader onto the
                // Int16 table count that follows them.
                sjisFilename = getString(reader);
                sjisFieldname = getString(reader);
                sjisValue = getString(reader);

                // The table count is a signed 16-bit value; zero or a negative count leaves the
                // new database with no tables.
                tableCount = reader.ReadInt16();
                for (i = 1; i <= tableCount; i++)
                {
                    table = new ADOX.Table();
                    table.Name = getString(reader);
                    // The index block comes before the field block in the stream, so these two
                    // calls cannot be swapped.
                    setIndexs(reader, table);
                    setFields(reader, table);
                    // The table must be appended to the catalog before addRecords, because its
                    // SELECT query opens a recordset on that table through the catalog's
                    // connection.
                    catalog.Tables.Append(table);

                    addRecords(reader, catalog, table);

                }
                //動的に組み込むされる場合
                ((ADODB.Connection)catalog.ActiveConnection).Close();
            }
        }

        /// <summary>
        /// ******************************************
        /// インデックスを作成
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="table"></param>
        private static void setIndexs(BinaryReader reader, ADOX.Table table)
        {
            string primaryKey;
            ADOX.Column column;
            ADOX.Index index;
            byte i;
            byte indexCount;
            short j;
            short columnCount;

            // An empty string means no primary key has been chosen yet.
            primaryKey = "";

            // The number of indexes is a single byte, so a table can declare at most 255.
            indexCount = reader.ReadByte();
            for (i = 1; i <= indexCount; i++)
            {
                index = new ADOX.Index();
                index.Name = getString(reader);

                // Each index is stored as its name, an Int16 column count, and then a name and a
                // sort byte for each column.
                columnCount = reader.ReadInt16();
                for (j = 1; j <= columnCount; j++)
                {
                    column = new ADOX.Column();
                    column.Name = getString(reader);
                    // A sort byte of 0 means ascending; any other value means descending.
                    if (reader.ReadByte() == 0)
                    {
                        column.SortOrder = ADOX.SortOrderEnum.adSortAscending;
                    }
                    else
                    {
                        column.SortOrder = ADOX.SortOrderEnum.adSortDescending;
                    }
                    index.Columns.Append(column, ADOX.DataTypeEnum.adVarWChar, 0);
                }
                // The first index read is marked as the primary key and its name is kept, so once
                // that name is non-empty the later indexes are appended as ordinary indexes.
                if (primaryKey.Length == 0)
                {
                    primaryKey = index.Name;
                    index.PrimaryKey = true;
                }
                table.Indexes.Append(index);
            }
        }

        /// <summary>
        /// ******************************************
        /// フィールドを作成する
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="table"></param>
        private static void setFields(BinaryReader reader, ADOX.Table table)
        {
            ADOX.Column column;
            short i;
            short fieldCount;
            // Each field record is its name, an Int32 that is not used, an Int16 type code and an
            // Int32 defined size.
            fieldCount = reader.ReadInt16();
            // The field count is read as a 16-bit value and counted with a 16-bit counter.
            for (i = 1; i <= fieldCount; i++)
            {
                column = new ADOX.Column();
                column.Name = getString(reader);
                // These four bytes are read and discarded so that the type code is read from the
                // right position.
                reader.ReadInt32();
                // For example, code 12 gives adLongVarWChar, whose values addRecords later reads
                // with an Int32 length prefix instead of a single byte.
                column.Type = getADOXType(reader.ReadInt16());
                column.DefinedSize = reader.ReadInt32();
                table.Columns.Append(column, ADOX.DataTypeEnum.adVarWChar, 0);
            }
        }

        /// <summary>
        /// ******************************************
        /// レコードを追加する
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="catalog"></param>
        /// <param name="table"></param>
        private static void addRecords(BinaryReader reader,
                                       ADOX.Catalog catalog,
                                       ADOX.Table table)
        {
            int i;
            string sql;
            ADODB.Recordset recordset;
            ADODB.Field field;
            ADODB.DataTypeEnum itemAdoType;

            var tableName = table.Name;
            // The name is always bracketed so that any valid table name can go into the query.
            tableName = "[" + tableName + "]";
            sql = "SELECT * FROM " + tableName;
            recordset = new ADODB.Recordset();
            //動的に組み込むされる場合
            recordset.Open(sql, catalog.ActiveConnection, ADODB.CursorTypeEnum.adOpenUnspecified, ADODB.LockTypeEnum.adLockOptimistic, 1);

            // The finally block closes the recordset even when a read or an insert throws; rows
            // already saved by Update stay in the table.
            try
            {
                // The row count is an Int32 counted down to 1: a count of 3 adds rows for i = 3,
                // 2, 1, and a count of 0 or less adds none.
                for (i = reader.ReadInt32(); 1 <= i; i--)
                {
                    ((ADODB._Recordset)recordset).AddNew();
                    // Values are read in recordset field order, so the writer must emit each row's
                    // values in the order of the columns appended by setFields.
                    foreach (ADODB.Field recordsetField in recordset.Fields)
                    {
                        field = recordsetField;
                        // The ADOX column type is cast by its numeric value to the ADODB
                        // enumeration, which chooses how many bytes the value occupies.
                        itemAdoType = (ADODB.DataTypeEnum)table.Columns[field.Name].Type;

                        // Every value starts with a marker byte. Markers 0 and 2 have no payload,
                        // and any other marker, including 1, is followed by the value itself.
                        switch (reader.ReadByte())
                        {
                            //Nullはトリム済みの空白に
                            case 0:
                                recordset.Fields[field.Name].Value = "";
                                break;
                            //1: NullValueプロパティに値が入っていたら、NullValueの値になるが、
                            //コンバート時エラーとなるので、型ごとの初期値を弾き出す
                            case 2:
                                // Date and both wide text types get an empty string; every other
                                // type gets 0.
                                switch (itemAdoType)
                                {
                                    case ADODB.DataTypeEnum.adDate:
                                    case ADODB.DataTypeEnum.adVarWChar:
                                    case ADODB.DataTypeEnum.adLongVarWChar:
                                        recordset.Fields[field.Name].Value = "";
                                        break;
                                    default:
                                        recordset.Fields[field.Name].Value = 0;
                                        break;
                                }
                                break;
                            //それ以外は値を取得する
                            default:
                                switch (itemAdoType)
                                {
                                    case ADODB.DataTypeEnum.adBoolean:
                                        // A boolean takes one byte, and any nonzero byte stores
                                        // true.
                                        recordset.Fields[field.Name].Value = (reader.ReadByte() == 0 ? false : true);
                                        break;
                                    case ADODB.DataTypeEnum.adUnsignedTinyInt:
                                        recordset.Fields[field.Name].Value = reader.ReadByte();
                                        break;
                                    case ADODB.DataTypeEnum.adSmallInt:
                                        recordset.Fields[field.Name].Value = reader.ReadInt16();
                                        break;
                                    case ADODB.DataTypeEnum.adInteger:
                                        recordset.Fields[field.Name].Value = reader.ReadInt32();
                                        break;
                                    case ADODB.DataTypeEnum.adSingle:
                                        recordset.Fields[field.Name].Value = reader.ReadSingle();
                                        break;
                                    case ADODB.DataTypeEnum.adDouble:
                                        recordset.Fields[field.Name].Value = reader.ReadDouble();
                                        break;
                                    case ADODB.DataTypeEnum.adDate:
                                        // A date is stored as text with a one-byte length prefix;
                                        // text that does not parse stores 0 instead.
                                        DateTime dateVal;
                                        //TryParseは失敗しても例外を発生させないのでパフォーマンスが良い。
                                        //バイナリ化できたということは日付の書式は正しいはずだと
                                        //思い込んでいたが、よく考えたら空白は0として認識されてしまうので判別ができなかったのだ。
                                        //おとなしくTryParseを利用する
                                        if (DateTime.TryParse(getString(reader, itemAdoType), out dateVal) == true)
                                        {
                                            recordset.Fields[field.Name].Value = dateVal;
                                        }
                                        else
                                        {
                                            recordset.Fields[field.Name].Value = 0;
                                        }
                                        break;
                                    // Every type not matched above, including adCurrency (code 5)
                                    // and the binary codes 9 and 11, is read as length-prefixed
                                    // text. adLongVarWChar also lands here and passes its own
                                    // type, so getString reads an Int32 prefix for it.
                                    case ADODB.DataTypeEnum.adVarChar:
                                    case ADODB.DataTypeEnum.adLongVarChar:
                                    case ADODB.DataTypeEnum.adWChar:
                                    case ADODB.DataTypeEnum.adVarWChar:
                                    case ADODB.DataTypeEnum.adBSTR:
                                    case ADODB.DataTypeEnum.adChar:
                                    case ADODB.DataTypeEnum.adIDispatch:
                                    case ADODB.DataTypeEnum.adError:
                                    case ADODB.DataTypeEnum.adUserDefined:
                                    case ADODB.DataTypeEnum.adArray:
                                    case ADODB.DataTypeEnum.adVariant:
                                    case ADODB.DataTypeEnum.adDBDate:
                                    case ADODB.DataTypeEnum.adDBFileTime:
                                    case ADODB.DataTypeEnum.adDecimal:
                                    case ADODB.DataTypeEnum.adEmpty:
                                    case ADODB.DataTypeEnum.adFileTime:
                                    case ADODB.DataTypeEnum.adGUID:
                                    default:
                                        recordset.Fields[field.Name].Value = getString(reader, itemAdoType);
                                        break;
                                }
                                break;
                        }
                    }
                    ((ADODB._Recordset)recordset).Update();
                }
            }
            finally
            {
                recordset.Close();
            }
        }

        /// <summary>
        /// ******************************************
        /// Dao⇒Adoの列挙型を変換する
        /// </summary>
        /// <param name="daoType"></param>
        /// <returns></returns>
        private static ADOX.DataTypeEnum getADOXType(short daoType)
        {
            // Codes 1 to 12 map one to one; 10 and any unknown code, including 0, give adVarWChar.
            switch (daoType)
            {
                case 1:
                    return ADOX.DataTypeEnum.adBoolean;
                case 2:
                    return ADOX.DataTypeEnum.adUnsignedTinyInt;
                case 3:
                    return ADOX.DataTypeEnum.adSmallInt;
                case 4:
                    return ADOX.DataTypeEnum.adInteger;
                case 5:
                    return ADOX.DataTypeEnum.adCurrency;
                case 6:
                    return ADOX.DataTypeEnum.adSingle;
                case 7:
                    return ADOX.DataTypeEnum.adDouble;
                case 8:
                    return ADOX.DataTypeEnum.adDate;
                case 9:
                    return ADOX.DataTypeEnum.adBinary;
                case 10:
                    return ADOX.DataTypeEnum.adVarWChar;
                case 11:
                    return ADOX.DataTypeEnum.adLongVarBinary;
                case 12:
                    return ADOX.DataTypeEnum.adLongVarWChar;
                default:
                    return ADOX.DataTypeEnum.adVarWChar;
            }
        }

        /// <summary>
        /// The length prefix is an Int32 for adLongVarWChar and a single byte (0 to 255) for every
        /// other type. For example, a prefix of 3 is followed by three bytes that are decoded with
        /// Constant.SjisEnc.
        /// </summary>
        private static string getString(BinaryReader reader, ADODB.DataTypeEnum textType = ADODB.DataTypeEnum.adVarWChar)
        {
            int size;
            byte[] ByteValue;
            switch (textType)
            {
                case ADODB.DataTypeEnum.adLongVarWChar:
                    size = reader.ReadInt32();
                    break;
                default:
                    size = reader.ReadByte();
                    break;
            }

            // A zero length returns an empty string without reading any more bytes, so the stream
            // stays on the next item.
            if (size == 0)
            {
                return "";
            }
            ByteValue = reader.ReadBytes(size);
            return Constant.SjisEnc.GetString(ByteValue);
        }

    }
}
