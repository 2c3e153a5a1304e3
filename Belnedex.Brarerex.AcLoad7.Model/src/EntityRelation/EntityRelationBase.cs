/*
 * Provides the shared shape for loaders that relate entity members to workbook data. A subclass
 * implements LoadDefinition, LoadEntity and LoadExportEntity, using DefinitionPath and
 * EntitySourcePath as inputs and filling Definitions, ColumnNo and Entity. Each RelationDefinition
 * describes one member: its path and type, whether it is imported or exported, the book, sheet,
 * columns and rows to read, and conversion text with matching delegates.
 */
using System;
using System.Collections.Generic;

namespace Belnedex.Brarerex.AcLoad7.Model.EntityRelation
{
	public abstract class EntityRelationBase
	{
		public string DefinitionPath { get; set; }
		public string EntitySourcePath { get; set; }
		/// <summary>
		/// A string key, then a second string key, to an integer; the base class never fills it.
		/// </summary>
		public Dictionary<string, Dictionary<string, int>> ColumnNo { get; set; }
		public List<RelationDefinition> Definitions { get; set; }
		public object Entity { get; set; }

		/// <summary>
		/// Abstract, with no base behaviour; each subclass decides how the definition and source
		/// paths are read.
		/// </summary>
		public abstract void LoadDefinition();
		public abstract void LoadEntity();
		public abstract void LoadExportEntity();
	}

	public class RelationDefinition
	{
		/// <summary>
		/// Static, so one dictionary is shared by every RelationDefinition; it has no initializer
		/// and is null until something assigns it.
		/// </summary>
		public static Dictionary<string, object> ActionCache;
		public string RelationFlg { get; set; }
		public bool IsRelation { get; set; }
		public string MemberName { get; set; }
		public string MemberPath { get; set; }
		public string MemberDescription1 { get; set; }
		public string MemberDescription2 { get; set; }
		public string[] Categories { get; set; }
		public string MemberTypeName { get; set; }
		public Type MemberType { get; set; }
		public Type MemberObjectType { get; set; }
		public bool IsImport { get; set; }
		public bool IsExportNew { get; set; }
		public bool IsExportUpdate { get; set; }
		public string BookName { get; set; }
		public string SheetName { get; set; }
		public int? KeyColumn { get; set; }
		public int? ValueColumn { get; set; }
		public string KeyNo { get; set; }
		public string ValueNo { get; set; }
		public int? StartRow { get; set; }
		public int? EndRow { get; set; }
		public int? RowIncliment { get; set; }
		public string RowReaderAction { get; set; }
		public string InFormat { get; set; }
		public string OutFormat { get; set; }
		public string InConvert { get; set; }
		/// <summary>
		/// Delegates sit beside the string forms InConvert and OutConvert; nothing in this class
		/// builds them from those strings.
		/// </summary>
		public Func<object, object, bool> InTryConvertAction { get; set; }
		public Func<object, object> InConvertAction { get; set; }
		public string OutConvert { get; set; }
		public Func<object, object, bool> OutTryConvertAction { get; set; }
		public Func<object, object> OutConvertAction { get; set; }
		public string MapBookName { get; set; }
		public string MapSheetName { get; set; }
		public int? MapKeyColumn { get; set; }
		public int? MapValueColumn { get; set; }
		public int? MapStartRow { get; set; }
		public int? MapEndRow { get; set; }
		public int? MapRowIncliment { get; set; }
		public string MappingCSV { get; set; }
		/// <summary>
		/// Nothing in this class fills Mapping from MappingCSV; both are set independently.
		/// </summary>
		public Dictionary<string, string> Mapping { get; set; }
	}
}
