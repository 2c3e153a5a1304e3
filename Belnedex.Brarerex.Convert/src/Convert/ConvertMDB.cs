/*
 * Converts a binary data file into an Access database, reshapes that database's schema, and
 * exports it as JSON. BinaryToRenameMDB has ConvertBinary write the .mdb first, then RenameMDB
 * renames columns and after that tables, driven by tab-separated lists held in resources. GetJSON
 * loads every user table into a DataSet, normalizes it through the convertAlm42 steps
 * (renumbering, sorting by ViewOrder, flattening key/value rows), and serializes each table as an
 * object, an array or an Items wrapper. Numeric columns named in a resource are checked during
 * serialization. Any failure replaces the JSON with an error text, and the failures stay in static
 * state that the file-writing GetJSON overload reads afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.Script.Serialization;
using Belnedex.Brarerex.Convert.Common;
using Belnedex.Brarerex.Convert.Properties;

namespace Belnedex.Brarerex.Convert.Convert
{
    public static class ConvertMDB
    {
        /// <summary>
        /// Returns the path of the produced database. With no destPath, the .mdb goes next to the
        /// source with the same base name, so "C:\d\a.isalm" becomes "C:\d\a.mdb". orgnPath is
        /// still passed on to RenameMDB because its extension selects which table-rename list is
        /// used.
        /// </summary>
        public static string BinaryToRenameMDB(string orgnPath, string destPath = "")
        {
            if (destPath == "")
            {
                destPath = Path.Combine(Path.GetDirectoryName(orgnPath),
                    Path.GetFileNameWithoutExtension(orgnPath) + ".mdb");
            }

            ConvertBinary.ToMDB(orgnPath, destPath);
            RenameMDB(orgnPath, destPath);
            return destPath;
        }

        /// <summary>
        /// Columns are renamed before tables because the column list refers to tables by their
        /// names as written by ConvertBinary; renaming tables first would make those lookups fail
        /// and the lines would be skipped.
        /// </summary>
        public static void RenameMDB(string orgnPath, string destPath)
        {
            using (var connection = new OleDbConnection("Provider=" + Constant.MdbProvider + ";Data Source='" + destPath + "';"))
            using (OleDbCommand command = connection.CreateCommand())
            {
                connection.Open();

                #region [ 要素名のリネーム ]
                renameColumn(connection, command);
                #endregion

                #region [ テーブル名のリネーム ]
                renameTable(connection, command, orgnPath);
                #endregion
            }
        }

        /// <summary>
        /// The two-argument GetJSON must run first: it resets and refills errorItems, which this
        /// method then reads. When errors exist, the returned text is the error message, not JSON,
        /// and it is written beside jsonPath with the extension "error" instead.
        /// </summary>
        public static void GetJSON(string mdbPath, string jsonPath)
        {
            string json = ConvertMDB.GetJSON(mdbPath);
            if (errorItems.Any())
            {
                File.WriteAllText(System.IO.Path.ChangeExtension(jsonPath, "error"), json);
            }
            else
            {
                File.WriteAllText(jsonPath, json);
            }
        }

        /// <summary>
        /// MDBからJSONに変換
        /// </summary>
        /// <returns>JSON</returns>
        public static string GetJSON(string mdbPath)
        {
            // Each user table becomes a DataTable with the same name, so the later steps can find
            // tables and columns by name.
            DataSet dtSet = new DataSet();

            using (OleDbConnection connection = new OleDbConnection("Provider=" + Constant.MdbProvider + ";Data Source='" + mdbPath + "';"))
            using (OleDbCommand command = connection.CreateCommand())
            using (OleDbDataAdapter da = new OleDbDataAdapter(command))
            {
                connection.Open();

                // The "TABLE" restriction limits the schema rows to user tables, leaving out
                // system tables and views.
                foreach (DataRow dtRow in connection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" }).Rows)
                {
                    // The shared command is retargeted for each table, and the adapter, built on
                    // that command, fills from whatever text it holds at that moment; brackets
                    // allow names with spaces.
                    command.CommandText = "SELECT * FROM [" + dtRow["TABLE_NAME"] + "]";
                    DataTable dt = new DataTable();
                    da.Fill(dt);
                    dt.TableName = dtRow["TABLE_NAME"].ToString();
                    dtSet.Tables.Add(dt);
                }
            }

            // Must run before serialization: it renumbers IDs, reorders rows and adds the
            // BuildingInfo and DocumentProperty shapes that the switch below expects.
            convertAlm42Data(dtSet);

            // Resets the numeric-check table and the error list for this conversion, so errors
            // from an earlier call are not carried over.
            initializeChkNumeric();
            bool errFlg = false;

            var dRet = new Dictionary<string, object>();

            foreach (DataTable dt in dtSet.Tables)
            {
                // Tables not named in the switch are arrays only with more than one row: a table
                // with one row serializes as a single object, one with three rows as an array.
                bool isList = dt.Rows.Count > 1;
                bool isLookup = false;

                switch (dt.TableName)
                {
                    // These two are single-record tables: only their first row is emitted, as an
                    // object.
                    case "BuildingInfo":
                    case "DocumentProperty":
                        isList = false;
                        break;

                    case "OutdoorConditionsByTime":
                    case "GlassSurfaceSolarHeats":
                    case "SunAngles":
                    case "ApparentSunAngles":
                    case "Etds":
                    case "IndoorConditions":
                    case "LightingPowerConsumptions":
                    case "HumanCalorificValues":
                    case "OfficeMachinePowerConsumptions":
                    case "NonAirconNextRoomTemps":
                    case "GlassesArepo":
                    case "MaterialsArepo":
                    case "RoomStructures":
                    case "CeilingTempCorrectionCoefs":
                    case "DirectionCoefs":
                    case "AluminumSashKinds":
                    case "AluminumSashDrafts":
                    case "Zones":
                        isList = true;
                        break;

                    // Lookup tables are emitted as an object with an Items array, and each row
                    // gets a fresh Uid.
                    case "GlassContainer":
                    case "WallMaterialContainer":
                    case "GlassRoofContainer":
                    case "WallContainer":
                    case "WallStructureContainer":
                    case "RoomContainer":
                        isList = true;
                        isLookup = true;
                        break;
                }

                if (!isLookup)
                {
                    var mRows = new List<Dictionary<string, object>>();

                    foreach (DataRow dr in dt.Rows)
                    {
                        var mRow = new Dictionary<string, object>();
                        foreach (DataColumn dc in dt.Columns)
                        {
                            // DBNull also prints as an empty string, so both missing values and
                            // empty text become JSON null.
                            if (dr[dc].ToString() == "")
                            {
                                mRow.Add(dc.ColumnName, null);
                            }
                            else
                            {
                                // A failed numeric check only raises the error flag; the raw value
                                // is still added, and the whole result is replaced by the error
                                // text at the end.
                                if (!chkNumeric(dr, dc.ColumnName)) { errFlg = true; }

                                mRow.Add(dc.ColumnName, dr[dc]);
                            }
                        }

                        if (!isList)
                        {
                            dRet.Add(dt.TableName, mRow);
                            // For single-record tables, rows after the first are ignored.
                            break;
                        }

                        mRows.Add(mRow);
                    }

                    // A non-lookup table with no rows is left out of the JSON entirely, while an
                    // empty lookup table still appears as {"Items": []}.
                    if (mRows.Count > 0)
                    {
                        dRet.Add(dt.TableName, mRows);
                    }
                }
                else
                {
                    var mLookup = new Dictionary<string, object>();

                    var mRows = new List<object>();

                    foreach (DataRow dr in dt.Rows)
                    {
                        var mRow = new Dictionary<string, object>();
                        // A new Guid is generated on every conversion, so Uids differ between runs
                        // of the same file.
                        mRow.Add("Uid", Guid.NewGuid());
                        foreach (DataColumn dc in dt.Columns)
                        {
                            if (dr[dc].ToString() == "")
                            {
                                mRow.Add(dc.ColumnName, null);
                            }
                            else
                            {
                                if (!chkNumeric(dr, dc.ColumnName)) { errFlg = true; }

                                mRow.Add(dc.ColumnName, dr[dc]);
                            }
                        }

                        mRows.Add(mRow);

                    }

                    mLookup.Add("Items", mRows);
                    dRet.Add(dt.TableName, mLookup);
                }
            }

            // When any check failed, the result is a heading line, a blank line and one line per
            // distinct error item; an item can be empty when the failing table is neither
            // RoomContainer nor RoomStructures.
            if (errFlg)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("室及び室構造体が正しくコンバートできませんでした。");
                sb.AppendLine();

                foreach (string item in errorItems)
                {
                    sb.AppendLine(item);
                }

                return sb.ToString().TrimEnd();
            }
            else
            {
                // The default JavaScriptSerializer length limit would throw on large databases, so
                // it is raised to the maximum.
                return new JavaScriptSerializer() { MaxJsonLength = Int32.MaxValue }.Serialize(dRet);
            }
        }

        /// <summary>
        /// Reshapes the loaded data in place; the order of the steps below matters only in that the
        /// BuildingInfo flattening comes last and reads the fully loaded key/value rows.
        /// </summary>
        private static void convertAlm42Data(DataSet dtSet)
        {
            DataRow dr;

            if (dtSet.Tables.Contains("BuildingInfo") &&
                dtSet.Tables.Contains("DesignDistrict") && dtSet.Tables["DesignDistrict"].Rows.Count > 0)
            {
                foreach (DataRow drI in dtSet.Tables["BuildingInfo"].Rows)
                {
                    // BuildingInfo is read as ID/Value pairs; the cast requires ID to be stored as
                    // a 32-bit integer, otherwise the unboxing throws. The value with ID 100
                    // becomes the ID of the first DesignDistrict row.
                    if ((int)drI["ID"] == 100)
                    {
                        dtSet.Tables["DesignDistrict"].Rows[0]["ID"] = drI["Value"];
                        break;
                    }
                }
            }

            convertAlm42ViewOrderSort(dtSet);
            convertAlm42GlassContainer(dtSet);
            convertAlm42WallMaterialContainer(dtSet);
            convertAlm42RoomContainer(dtSet);
            convertAlm42Zones(dtSet);

            DataTable dtBuildingInfo = new DataTable();
            if (dtSet.Tables.Contains("BuildingInfo"))
            {
                dtBuildingInfo = dtSet.Tables["BuildingInfo"];
            }
            else
            {
                dtBuildingInfo = new DataTable("BuildingInfo");
            }
            // Adds record-style columns to the key/value table; Columns.Add throws if a column
            // with the same name already exists, so the source table must not already hold these
            // names.
            dtBuildingInfo.Columns.Add("Subject", typeof(string));
            dtBuildingInfo.Columns.Add("Name", typeof(string));
            dtBuildingInfo.Columns.Add("Location", typeof(string));
            dtBuildingInfo.Columns.Add("Model", typeof(string));
            dtBuildingInfo.Columns.Add("Construction", typeof(string));
            dtBuildingInfo.Columns.Add("Area", typeof(string));
            dtBuildingInfo.Columns.Add("GroundFloorCount", typeof(string));
            dtBuildingInfo.Columns.Add("PenthouseFloorCount", typeof(string));
            dtBuildingInfo.Columns.Add("UndergroundFloorCount", typeof(string));
            dtBuildingInfo.Columns.Add("Writer", typeof(string));
            dtBuildingInfo.Columns.Add("Note", typeof(string));
            dtBuildingInfo.Columns.Add("Direction", typeof(string));
            dtBuildingInfo.Columns.Add("Uid", typeof(Guid));

            if (!dtSet.Tables.Contains("BuildingInfo")) { dtSet.Tables.Add(dtBuildingInfo); }

            DataTable dtDocumentProperty =
                new DataTable("DocumentProperty");
            dtDocumentProperty.Columns.Add("PrintDateKind", typeof(string));
            dtDocumentProperty.Columns.Add("PrintYear", typeof(string));
            dtDocumentProperty.Columns.Add("PrintMonth", typeof(string));
            dtDocumentProperty.Columns.Add("PrintDay", typeof(string));
            dtDocumentProperty.Columns.Add("PrintMarginTop", typeof(string));
            dtDocumentProperty.Columns.Add("PrintMarginBottom", typeof(string));
            dtDocumentProperty.Columns.Add("PrintMarginLeft", typeof(string));
            dtDocumentProperty.Columns.Add("PrintMarginRight", typeof(string));
            dtDocumentProperty.Columns.Add("PrintMarginHeader", typeof(string));
            dtDocumentProperty.Columns.Add("PrintMarginFooter", typeof(string));
            dtDocumentProperty.Columns.Add("PrintSubjectPrintFlg", typeof(bool));
            // When the source has no ID 1010 row, the subject-print flag defaults to true.
            dtDocumentProperty.Columns["PrintSubjectPrintFlg"].DefaultValue = true;
            dtDocumentProperty.Columns.Add("PrintRoomID", typeof(string));

            // DocumentProperty is built only from BuildingInfo rows and is added even when it
            // stays empty.
            dtSet.Tables.Add(dtDocumentProperty);

            // Without BuildingInfo rows, nothing is flattened and both BuildingInfo and
            // DocumentProperty serialize to nothing, since each is a single-record table with no
            // rows.
            if (dtSet.Tables["BuildingInfo"].Rows.Count > 0)
            {
                // All values are gathered into the first row. For example, rows (ID 1, "A") and
                // (ID 2, "B") give row 0 Subject "A" and Name "B", after which row 1 is removed.
                // PenthouseFloorCount has no ID case and stays null.
                dr = dtSet.Tables["BuildingInfo"].Rows[0];

                dtSet.Tables["DocumentProperty"].Rows.Add(dtSet.Tables["DocumentProperty"].NewRow());
                DataRow drPrint = dtSet.Tables["DocumentProperty"].Rows[0];

                foreach (DataRow drB in dtSet.Tables["BuildingInfo"].Rows)
                {
                    // Reassigned on each pass, so the Uid kept is the one set on the last pass.
                    dr["Uid"] = Guid.NewGuid();

                    // IDs with no case, including 100 (already copied to DesignDistrict), are not
                    // copied into the record.
                    switch ((int)drB["ID"])
                    {
                        case 1: //件名
                            dr["Subject"] = drB["Value"];
                            break;
                        case 2: //建築物名称
                            dr["Name"] = drB["Value"];
                            break;
                        case 3: //建築場所
                            dr["Location"] = drB["Value"];
                            break;
                        case 4: //建築用途
                            dr["Model"] = drB["Value"];
                            break;
                        case 5: //建築構造
                            dr["Construction"] = drB["Value"];
                            break;
                        case 6: //建築規模（延床面積）
                            dr["Area"] = drB["Value"];
                            break;
                        case 7: //地上階数
                            dr["GroundFloorCount"] = drB["Value"];
                            break;
                        case 8: //地下階数
                            dr["UndergroundFloorCount"] = drB["Value"];
                            break;
                        case 9: //作成者
                            dr["Writer"] = drB["Value"];
                            break;
                        case 10: //備考
                            dr["Note"] = drB["Value"];
                            break;
                        case 200: //方位基準
                            dr["Direction"] = drB["Value"];
                            break;
                        //印刷設定
                        case 1000: //印刷の日付記述形式
                            drPrint["PrintDateKind"] = drB["Value"];
                            break;
                        case 1001: //印刷で使用する日付（年）
                            drPrint["PrintYear"] = drB["Value"];
                            break;
                        case 1002: //印刷で使用する日付（月）
                            drPrint["PrintMonth"] = drB["Value"];
                            break;
                        case 1003: //印刷で使用する日付（日）
                            drPrint["PrintDay"] = drB["Value"];
                            break;
                        case 1004: //印刷時余白（上）
                            drPrint["PrintMarginTop"] = drB["Value"];
                            break;
                        case 1005: //印刷時余白（下）
                            drPrint["PrintMarginBottom"] = drB["Value"];
                            break;
                        case 1006: //印刷時余白（左）
                            drPrint["PrintMarginLeft"] = drB["Value"];
                            break;
                        case 1007: //印刷時余白（右）
                            drPrint["PrintMarginRight"] = drB["Value"];
                            break;
                        case 1008: //印刷時余白（ヘッダ部）
                            drPrint["PrintMarginHeader"] = drB["Value"];
                            break;
                        case 1009: //印刷時余白（フッタ部）
                            drPrint["PrintMarginFooter"] = drB["Value"];
                            break;
                        case 1010: //件名を印刷する／しない
                            // Only the exact text "1" gives true; any other value, including
                            // "true", gives false.
                            drPrint["PrintSubjectPrintFlg"] = (drB["Value"].ToString() == "1");
                            break;
                        case 1011: //RoomIdを印刷する／しない
                            drPrint["PrintRoomID"] = drB["Value"];
                            break;
                    }
                }

                //不要データを削除
                while (dtSet.Tables["BuildingInfo"].Rows.Count > 1)
                {
                    // Removing index 1 repeatedly leaves only row 0, the flattened record that
                    // GetJSON emits.
                    dtSet.Tables["BuildingInfo"].Rows.RemoveAt(1);
                }
            }
        }
        /// <summary>
        /// Rewrites the listed tables so their rows are physically in ascending ViewOrder, which is
        /// the order GetJSON serializes them in; each table needs a ViewOrder column.
        /// </summary>
        private static void convertAlm42ViewOrderSort(DataSet dtSet)
        {
            //画面表示順リスト
            List<string> viewList = new List<string>();
            viewList.Add("IndoorConditions");
            viewList.Add("LightingPowerConsumptions");
            viewList.Add("HumanCalorificValues");
            viewList.Add("OfficeMachinePowerConsumptions");
            viewList.Add("NonAirconNextRoomTemps");
            viewList.Add("GlassRoofContainer");
            viewList.Add("WallContainer");

            //画面表示順に行をソートしなす
            foreach (string tableName in viewList)
            {
                if (dtSet.Tables.Contains(tableName) && dtSet.Tables[tableName].Rows.Count > 0)
                {
                    // The rows are copied into a clone first because clearing the original table
                    // detaches its rows; ItemArray copies the values into fresh rows.
                    DataTable sortTable = dtSet.Tables[tableName].Clone();
                    foreach (DataRow dr in dtSet.Tables[tableName].Select(null, "ViewOrder"))
                    {
                        DataRow sortdr = sortTable.NewRow();
                        sortdr.ItemArray = dr.ItemArray;
                        sortTable.Rows.Add(sortdr);
                    }
                    dtSet.Tables[tableName].Rows.Clear();
                    foreach (DataRow dr in sortTable.Rows)
                    {
                        DataRow row = dtSet.Tables[tableName].NewRow();
                        row.ItemArray = dr.ItemArray;
                        dtSet.Tables[tableName].Rows.Add(row);
                    }
                }
            }
        }

        /// <summary>
        /// Renumbers glass rows in ViewOrder order as "101", "102" and so on, and points
        /// WallContainer.GlassID at the new numbers. The rebuilt table also ends up sorted by
        /// ViewOrder.
        /// </summary>
        private static void convertAlm42GlassContainer(DataSet dtSet)
        {
            if (dtSet.Tables.Contains("GlassContainer") && dtSet.Tables["GlassContainer"].Rows.Count > 0)
            {
                int nID = 100;

                DataTable dt_GlassContainer = dtSet.Tables["GlassContainer"].Clone();
                HashSet<DataRow> movedWalls = new HashSet<DataRow>();

                foreach (DataRow dr in dtSet.Tables["GlassContainer"].Select(null, "ViewOrder"))
                {
                    string strID = dr["ID"].ToString();
                    nID++;

                    DataRow tmp_dr = dt_GlassContainer.NewRow();
                    tmp_dr.ItemArray = dr.ItemArray;
                    tmp_dr["ID"] = nID.ToString();
                    dt_GlassContainer.Rows.Add(tmp_dr);

                    if (dtSet.Tables.Contains("WallContainer") && dtSet.Tables["WallContainer"].Rows.Count > 0)
                    {
                        // Walls that pointed to the old glass ID are moved to the new one. A wall
                        // already moved is not matched again, even when its new ID equals a later
                        // old ID.
                        foreach (DataRow tmp_dr2 in dtSet.Tables["WallContainer"].Select("GlassID = " + strID))
                        {
                            // Example: old glass IDs 5 then 101 in ViewOrder. Glass 5 becomes 101
                            // and its walls get GlassID 101. Glass 101 then becomes 102, and its
                            // Select also matches those moved walls, but the set skips them, so
                            // only walls that originally had 101 move to 102.
                            if (!movedWalls.Add(tmp_dr2)) { continue; }
                            tmp_dr2["GlassID"] = nID.ToString();
                        }
                    }
                }

                dtSet.Tables["GlassContainer"].Rows.Clear();
                foreach (DataRow dr in dt_GlassContainer.Rows)
                {
                    DataRow tmp_dr = dtSet.Tables["GlassContainer"].NewRow();
                    tmp_dr.ItemArray = dr.ItemArray;
                    dtSet.Tables["GlassContainer"].Rows.Add(tmp_dr);
                }
            }
        }

        /// <summary>
        /// Same renumbering as the glass step, from 101 upward in ViewOrder order, applied to wall
        /// materials; WallStructureContainer.MaterialID follows the new numbers, and the set keeps
        /// each structure from being remapped twice.
        /// </summary>
        private static void convertAlm42WallMaterialContainer(DataSet dtSet)
        {
            if (dtSet.Tables.Contains("WallMaterialContainer") && dtSet.Tables["WallMaterialContainer"].Rows.Count > 0)
            {
                int nID = 100;

                DataTable dt_WallMaterialContainer = dtSet.Tables["WallMaterialContainer"].Clone();
                HashSet<DataRow> movedStructures = new HashSet<DataRow>();

                foreach (DataRow dr in dtSet.Tables["WallMaterialContainer"].Select(null, "ViewOrder"))
                {
                    string strID = dr["ID"].ToString();
                    nID++;

                    DataRow tmp_dr = dt_WallMaterialContainer.NewRow();
                    tmp_dr.ItemArray = dr.ItemArray;
                    tmp_dr["ID"] = nID.ToString();
                    dt_WallMaterialContainer.Rows.Add(tmp_dr);

                    if (dtSet.Tables.Contains("WallStructureContainer") && dtSet.Tables["WallStructureContainer"].Rows.Count > 0)
                    {
                        foreach (DataRow tmp_dr2 in dtSet.Tables["WallStructureContainer"].Select("MaterialID = " + strID))
                        {
                            if (!movedStructures.Add(tmp_dr2)) { continue; }
                            tmp_dr2["MaterialID"] = nID.ToString();
                        }
                    }
                }

                dtSet.Tables["WallMaterialContainer"].Rows.Clear();
                foreach (DataRow dr in dt_WallMaterialContainer.Rows)
                {
                    DataRow tmp_dr = dtSet.Tables["WallMaterialContainer"].NewRow();
                    tmp_dr.ItemArray = dr.ItemArray;
                    dtSet.Tables["WallMaterialContainer"].Rows.Add(tmp_dr);
                }
            }
        }
        /// <summary>
        /// First clamps LightingLoadUnitCount, then rebuilds the room table in ViewOrder order,
        /// copying the zone settings onto each room.
        /// </summary>
        private static void convertAlm42RoomContainer(DataSet dtSet)
        {
            if (dtSet.Tables.Contains("RoomContainer") && dtSet.Tables["RoomContainer"].Rows.Count > 0)
            {
                foreach (DataRow dr in dtSet.Tables["RoomContainer"].Rows)
                {
                    int nRet;

                    // Non-numeric, empty or DBNull values fail the parse; for example "abc", ""
                    // and "12000" all become "0", while "25" is kept.
                    if (!int.TryParse(dr["LightingLoadUnitCount"].ToString(), out nRet))
                    {
                        dr["LightingLoadUnitCount"] = "0";
                    }
                    else if (nRet < 0 || nRet > 9999)
                    {
                        dr["LightingLoadUnitCount"] = "0";
                    }
                }
            }

            if (dtSet.Tables.Contains("RoomContainer") && dtSet.Tables["RoomContainer"].Rows.Count > 0)
            {
                DataTable convTable = dtSet.Tables["RoomContainer"].Clone();

                foreach (DataRow dr in dtSet.Tables["RoomContainer"].Select(null, "ViewOrder"))
                {
                    DataRow convDr = convTable.NewRow();
                    convDr.ItemArray = dr.ItemArray;

                    // Rooms with an empty ZoneID, or with no matching zone, keep their own
                    // RoomLoadTotalCategory and OtherTotalDirections; with several matches the
                    // first one wins.
                    if (dtSet.Tables.Contains("Zones") && dr["ZoneID"].ToString() != "")
                    {
                        DataRow[] zoneDrArr = dtSet.Tables["Zones"].Select("ID = " + dr["ZoneID"].ToString());
                        if (zoneDrArr != null && zoneDrArr.Length > 0)
                        {
                            convDr["RoomLoadTotalCategory"] = zoneDrArr[0]["RoomLoadTotalCategory"];
                            convDr["OtherTotalDirections"] = zoneDrArr[0]["OtherTotalDirections"];
                        }
                    }

                    convTable.Rows.Add(convDr);
                }

                dtSet.Tables["RoomContainer"].Rows.Clear();
                foreach (DataRow dr in convTable.Rows)
                {
                    DataRow tmp_dr = dtSet.Tables["RoomContainer"].NewRow();
                    tmp_dr.ItemArray = dr.ItemArray;
                    dtSet.Tables["RoomContainer"].Rows.Add(tmp_dr);
                }
            }
        }

        /// <summary>
        /// Reorders Zones by ViewOrder without changing any IDs, so the room-to-zone lookups made
        /// before it are unaffected.
        /// </summary>
        private static void convertAlm42Zones(DataSet dtSet)
        {
            if (dtSet.Tables.Contains("Zones") && dtSet.Tables["Zones"].Rows.Count > 0)
            {
                DataTable sortTable = dtSet.Tables["Zones"].Clone();
                foreach (DataRow dr in dtSet.Tables["Zones"].Select(null, "ViewOrder"))
                {
                    DataRow sortdr = sortTable.NewRow();
                    sortdr.ItemArray = dr.ItemArray;
                    sortTable.Rows.Add(sortdr);
                }
                dtSet.Tables["Zones"].Rows.Clear();
                foreach (DataRow dr in sortTable.Rows)
                {
                    DataRow row = dtSet.Tables["Zones"].NewRow();
                    row.ItemArray = dr.ItemArray;
                    dtSet.Tables["Zones"].Rows.Add(row);
                }
            }
        }

        /// <summary>
        /// Maps table name, then column name, to the expected numeric kind ("int" or "decimal");
        /// rebuilt from a resource by initializeChkNumeric on each GetJSON call.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> chkNumTable;
        /// <summary>
        /// Distinct error lines collected by chkNumeric during the last GetJSON call; it is static,
        /// so the file-writing overload can read it after the conversion returns.
        /// </summary>
        private static List<string> errorItems;

        /// <summary>
        /// One parsed line of the column-rename list; names are already bracketed, and an empty
        /// OldColumn means the new column is only added, with nothing copied or dropped.
        /// </summary>
        private struct ReNameColumnInfo
        {
            public string TableName;
            public string OldColumn;
            public string NewColumn;
            public string ColumnType;
        }

        private struct ReNameTableInfo
        {
            public string OldTable;
            public string NewTable;
        }

        /// <summary>
        /// テーブル名を変換
        /// </summary>
        private static void renameTable(OleDbConnection connection, OleDbCommand command, string filePath)
        {
            // The extension check is case-sensitive, so ".ISALM" selects the master list instead
            // of the regular one.
            string[] lines;

            if (Path.GetExtension(filePath) == ".isalm")
            {
                lines = Resources.ReNameTableList.Replace("\r\n", "\n").Split('\n');
            }
            else
            {
                lines = Resources.ReNameMasterTableList.Replace("\r\n", "\n").Split('\n');

            }

            foreach (string readLine in lines)
            {
                ReNameTableInfo info = new ReNameTableInfo();
                if (getRenameTableInfo(connection, readLine, ref info))
                {
                    //テーブルを新しい名前でコピー
                    command.CommandText = "SELECT * INTO " + info.NewTable + " FROM " + info.OldTable;
                    command.ExecuteNonQuery();
                    //古いテーブルを削除
                    command.CommandText = "DROP TABLE " + info.OldTable;
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// テーブル名を変換情報を取得
        /// </summary>
        private static bool getRenameTableInfo(OleDbConnection connection, string readLine, ref ReNameTableInfo info)
        {
            info = new ReNameTableInfo();

            // A valid line is exactly "old<TAB>new"; blank lines or lines with other field counts
            // are ignored.
            string[] ary = readLine.Split('\t');

            if (ary.Length != 2)
            {
                return false;
            }

            string oldTable = ary[0].Trim();
            string newTable = ary[1].Trim();

            if (oldTable == "" || newTable == "")
            {
                return false;
            }

            if (!tableExist(connection, oldTable))
            {
                return false;
            }

            info.OldTable = "[" + oldTable + "]";
            info.NewTable = "[" + newTable + "]";

            return true;
        }

        /// <summary>
        /// 列名を変換
        /// </summary>
        private static void renameColumn(OleDbConnection connection, OleDbCommand command)
        {
            // Indexes are dropped first because Jet refuses to drop a column that is part of an
            // index, which would block the DROP COLUMN below.
            dropIndexs(connection, command);

            string[] lines = Resources.ReNameColumnList.Replace("\r\n", "\n").Split('\n');

            // Runs of consecutive valid lines for the same table are merged into one set of
            // statements. Invalid lines inside a run are skipped without ending it. Example: lines
            // A.x, A.y, an invalid line, then B.z: the inner loop collects A.x and A.y, leaves
            // index at 2 and breaks on B.z; the outer increment moves to 3, so B.z starts the next
            // group. The same table appearing again after another table forms a separate group.
            for (int index = 0; index < lines.Length; index++)
            {
                //同じテーブル間の変換情報をリストにする
                List<ReNameColumnInfo> infos = new List<ReNameColumnInfo>();
                for (int index2 = index; index2 < lines.Length; index2++)
                {
                    ReNameColumnInfo info = new ReNameColumnInfo();
                    // Existence checks run against the schema as it is before this group executes,
                    // so a line cannot name a column that an earlier line of the same group only
                    // adds.
                    if (getRenameColumnInfo(connection, lines[index2], ref info))
                    {
                        if (infos.Count > 0)
                        {//前回の行がないならkeepしておく
                            if (infos[0].TableName != info.TableName)
                            {//↑とテーブル名が違うならリストに加えず抜け出す
                                break;
                            }
                        }
                        infos.Add(info);
                    }
                    //処理し終わった行までindexを進める
                    index = index2;
                }

                if (infos.Count == 0) { continue; }

                string sqlAdd = "";
                string sqlUpt = "";
                string sqlDel = "";
                // For one line "T, Old, New" with a type mapping to long, this builds ALTER TABLE
                // [T] ADD COLUMN [New] long; UPDATE [T] SET [New] = [Old]; ALTER TABLE [T] DROP
                // COLUMN [Old]. Further lines are appended with " ,".
                foreach (ReNameColumnInfo info in infos)
                {
                    if (string.IsNullOrEmpty(sqlAdd))
                    {
                        sqlAdd = string.Format("ALTER TABLE {0} ADD COLUMN ", info.TableName);
                    }
                    else
                    {
                        sqlAdd += " ,";
                    }
                    sqlAdd += string.Format("{0} {1}", info.NewColumn, info.ColumnType);

                    if (info.OldColumn != "")
                    {
                        if (string.IsNullOrEmpty(sqlUpt))
                        {
                            sqlUpt = string.Format("UPDATE {0} SET ", info.TableName);
                        }
                        else
                        {
                            sqlUpt += " ,";
                        }
                        sqlUpt += string.Format("{0} = {1}", info.NewColumn, info.OldColumn);

                        if (string.IsNullOrEmpty(sqlDel))
                        {
                            sqlDel = string.Format("ALTER TABLE {0} DROP COLUMN ", info.TableName);
                        }
                        else
                        {
                            sqlDel += " ,";
                        }
                        sqlDel += info.OldColumn;
                    }
                }

                //データベースの構造を変更
                if (!string.IsNullOrEmpty(sqlAdd))
                {
                    command.CommandText = sqlAdd;
                    command.ExecuteNonQuery();
                }
                if (!string.IsNullOrEmpty(sqlUpt))
                {
                    command.CommandText = sqlUpt;
                    command.ExecuteNonQuery();
                }
                if (!string.IsNullOrEmpty(sqlDel))
                {
                    command.CommandText = sqlDel;
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// 列名の変換情報を取得
        /// </summary>
        private static bool getRenameColumnInfo(OleDbConnection connection, string readLine, ref ReNameColumnInfo info)
        {
            info = new ReNameColumnInfo();

            // A valid line has exactly four tab-separated fields: table, old column (may be
            // empty), new column and a type label.
            string[] ary = readLine.Split('\t');

            if (ary.Length != 4)
            {
                return false;
            }

            string tableName = ary[0].Trim();
            string oldColumn = ary[1].Trim();
            string newColumn = ary[2].Trim();
            string columnType = ary[3].Trim();
            // Unknown type labels map to an empty string and the line is rejected below.
            columnType = getColumnType(columnType);

            if (tableName == "" || newColumn == "" || columnType == "")
            {
                return false;
            }

            if (!tableExist(connection, tableName))
            {
                return false;
            }

            if (oldColumn != "")
            {
                if (!columnExist(connection, tableName, oldColumn))
                {
                    return false;
                }
            }

            // A line whose old and new names are equal would add a column that already exists, so
            // it is skipped.
            if (oldColumn == newColumn)
            {
                return false;
            }

            info.TableName = "[" + tableName + "]";
            info.OldColumn = oldColumn;
            if (info.OldColumn != "")
            {
                info.OldColumn = "[" + info.OldColumn + "]";
            }

            info.NewColumn = "[" + newColumn + "]";
            info.ColumnType = columnType;

            return true;
        }

        /// <summary>
        /// 列の型を取得
        /// </summary>
        private static string getColumnType(string field)
        {
            // Translates the three type labels used in the resource into Jet DDL types; any other
            // label yields "".
            string ret = "";
            switch (field.Trim())
            {
                case "テキスト型":
                    ret = "text(255)";
                    break;
                case "長整数型":
                    ret = "long";
                    break;
                case "Yes/No型":
                    ret = "bit";
                    break;
            }
            return ret;
        }

        /// <summary>
        /// テーブルの存在チェック
        /// </summary>
        private static bool tableExist(OleDbConnection connection, string tableName)
        {
            foreach (DataRow subSchemaRow in connection.GetSchema("Tables", new[] { null, null, null, "TABLE" }).Rows)
            {
                // The comparison is an exact, case-sensitive string match, so names in the
                // resource lists must match the stored case.
                if (subSchemaRow["TABLE_NAME"].ToString() == tableName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 列の存在チェック
        /// </summary>
        private static bool columnExist(OleDbConnection connection, string tableName, string columnName)
        {
            // The restriction limits the schema rows to the given table, and the column name must
            // match exactly, including case.
            foreach (DataRow subSchemaRow in connection.GetSchema("Columns", new[] { null, null, tableName, null }).Rows)
            {
                if (subSchemaRow["COLUMN_NAME"].ToString() == columnName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// インデックスを削除
        /// </summary>
        private static void dropIndexs(OleDbConnection connection, OleDbCommand command)
        {
            List<Tuple<string, string>> deletedList = new List<Tuple<string, string>>();
            // The Indexes schema returns one row per indexed column, so a multi-column index
            // appears several times; the list of table/index pairs makes each index drop only
            // once, because Tuple compares by value.
            foreach (DataRow xRow in connection.GetSchema("Indexes").Rows)
            {
                string indexName = "[" + xRow["INDEX_NAME"] + "]";
                string tableName = "[" + xRow["TABLE_NAME"] + "]";
                Tuple<string, string> t = Tuple.Create(tableName, indexName);
                if (!deletedList.Contains(t))
                {
                    command.CommandText = "DROP INDEX " + indexName + " ON " + tableName;
                    command.ExecuteNonQuery();
                    deletedList.Add(t);
                }
            }
        }

        #region 数値型か判定処理

        /// <summary>
        /// Each resource line must have exactly three tab-separated fields: table, column and kind.
        /// A later line for the same table and column overwrites the earlier kind.
        /// </summary>
        private static void initializeChkNumeric()
        {
            chkNumTable = new Dictionary<string, Dictionary<string, string>>();
            string[] lines = Resources.CheckNumericColumnList.Replace("\r\n", "\n").Split('\n');
            foreach (string readLine in lines)
            {
                string[] ary = readLine.Split('\t');
                if (ary.Count() == 3)
                {
                    if (!chkNumTable.ContainsKey(ary[0]))
                    {
                        chkNumTable.Add(ary[0], new Dictionary<string, string>());
                    }
                    chkNumTable[ary[0]][ary[1]] = ary[2];
                }
            }

            errorItems = new List<string>();
        }

        /// <summary>
        /// Returns false only when a listed column fails to parse as its configured kind; unlisted
        /// columns and other kinds always pass. GetJSON calls it only for non-empty cells.
        /// </summary>
        private static bool chkNumeric(DataRow dr, string colName)
        {
            bool isOk = true;

            if (chkNumTable.ContainsKey(dr.Table.TableName) && chkNumTable[dr.Table.TableName].ContainsKey(colName))
            {
                switch (chkNumTable[dr.Table.TableName][colName])
                {
                    case "int":
                        int nRet;
                        // Parsing uses the current culture; a stored value such as 1.5 fails an
                        // "int" check even though it is numeric.
                        isOk = int.TryParse(dr[colName].ToString(), out nRet);
                        break;

                    case "decimal":
                        decimal dRet;
                        isOk = decimal.TryParse(dr[colName].ToString(), out dRet);
                        break;
                }

                if (!isOk)
                {
                    string strTemp = "";

                    // Only rooms and room structures get a descriptive message; a failure in any
                    // other table contributes an empty line.
                    if (dr.Table.TableName == "RoomContainer")
                    {
                        strTemp = string.Format("室：[{0}] {1}",
                                    dr["Number"],
                                    dr["Name"]);
                    }
                    else if (dr.Table.TableName == "RoomStructures")
                    {
                        DataSet ds = dr.Table.DataSet;

                        if (ds.Tables.Contains("RoomContainer")
                            && ds.Tables.Contains("WallContainer"))
                        {

                            // The room is found through RoomID and the structure through
                            // WallContainer.StructureID; if either lookup finds nothing, the
                            // message stays empty.
                            DataRow[] roomRows = ds.Tables["RoomContainer"].Select("ID = " + dr["RoomID"].ToString());
                            DataRow[] structureRows = ds.Tables["WallContainer"].Select("ID = " + dr["StructureID"].ToString());

                            if (roomRows.Any() && structureRows.Any())
                            {
                                strTemp = string.Format("室：[{0}]{1}　　構造体：{2}",
                                            roomRows.First()["Number"],
                                            roomRows.First()["Name"],
                                            structureRows.First()["Name"]);
                            }
                        }
                    }

                    // Duplicates are skipped, so several failing cells in the same room produce
                    // one line.
                    if (!errorItems.Contains(strTemp)) { errorItems.Add(strTemp); }
                }
            }

            return isOk;
        }

        #endregion
    }
}
