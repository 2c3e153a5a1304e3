using System;
using System.Collections.Generic;

namespace Belnedex.Brarerex.AcLoad.Model.EntityRelation
{
    /// <summary>
    /// Excelインポート・エクスポートを行う各エンティティメンバーに対する定義
    /// </summary>
    public class RelationDefinition
    {
        /// <summary>
        /// This single static dictionary is shared by every definition and is not synchronized.
        /// Anything that fills it from several threads must add its own locking.
        /// </summary>
        public static Dictionary<string, object> ActionCache;

        #region プロパティー

        /// <summary>
        /// 下位READ用フラグ（"0":現在のエンティティメンバーまでしかリードしない, "1":さらに下層のモノまでリード）
        /// </summary>
        public string RelationFlg { get; set; }

        /// <summary>
        /// インポート・エクスポート可能なメンバーかどうか?
        /// </summary>
        public bool IsRelation { get; set; }

        /// <summary>
        /// エンティティ上のメンバー名（フルパス）
        /// </summary>
        public string MemberName { get; set; }

        /// <summary>
        /// Excel上のセル位置
        /// </summary>
        public string MemberPath { get; set; }

        /// <summary>
        /// エクスプロラートリー概要
        /// </summary>
        public string MemberDescription1 { get; set; }

        /// <summary>
        /// エクスプロラートリー詳細
        /// </summary>
        public string MemberDescription2 { get; set; }

        /// <summary>
        /// エクスプロラートリーカテゴリ
        /// </summary>
        public string[] Categories { get; set; }

        /// <summary>
        /// エンティティ上のメンバーの型のフルパス
        /// </summary>
        public string MemberTypeName { get; set; }

        /// <summary>
        /// エンティティ上のメンバーの型
        /// </summary>
        public Type MemberType { get; set; }

        /// <summary>
        /// エンティティ上のメンバーの型の型
        /// </summary>
        public Type MemberObjectType { get; set; }

        /// <summary>
        /// インポート対象かどうか
        /// </summary>
        public bool IsImport { get; set; }

        /// <summary>
        /// エクスポート（新規作成）対象かどうか
        /// </summary>
        public bool IsExportNew { get; set; }

        /// <summary>
        /// エクスポート（更新）対象かどうか
        /// </summary>
        public bool IsExportUpdate { get; set; }

        /// <summary>
        /// Excel出力時のExcelブック名
        /// </summary>
        public string BookName { get; set; }

        /// <summary>
        /// Excel出力時のExcelシート名
        /// </summary>
        public string SheetName { get; set; }

        /// <summary>
        /// Excel出力時のキー列番号（Null不可）
        /// </summary>
        public int? KeyColumn { get; set; }

        /// <summary>
        /// Excel出力時の値列番号（Null不可）
        /// </summary>
        public int? ValueColumn { get; set; }

        /// <summary>
        /// Excel出力時のキー列表示位置
        /// </summary>
        public string KeyNo { get; set; }

        /// <summary>
        /// Excel出力時の値列表示位置
        /// </summary>
        public string ValueNo { get; set; }

        /// <summary>
        /// Excel出力時の読み込み開始行
        /// </summary>
        public int? StartRow { get; set; }

        /// <summary>
        /// Excel出力時の読み込み終了行
        /// </summary>
        public int? EndRow { get; set; }

        /// <summary>
        /// Excel出力時の行ずれ数
        /// </summary>
        /// <remarks>通常は1、ただし1つのエンティティが複数セルにマップされている場合は2から</remarks>
        public int? RowIncliment { get; set; }

        /// <summary>
        /// Excel入力時、設定値を読み込んだ後で実行するアクションの名前の配列フラグ
        /// </summary>
        public string RowReaderAction { get; set; }

        /// <summary>
        /// Excel入力時、設定値を変換せずそのまま取得したい時は"t"、
        /// それ以外の時は空
        /// </summary>
        public string InFormat { get; set; }

        /// <summary>
        /// Excel出力時、Excelセルにデータを保存しなくてよい時は"t"、
        /// それ以外の時は空
        /// </summary>
        public string OutFormat { get; set; }

        /// <summary>
        /// Excel入力時の変換アクションの名前
        /// </summary>
        /// <remarks>指定された場合はTryConvertメソッドのアクションの名前</remarks>
        public string InConvert { get; set; }

        /// <summary>
        /// Excel入力時の変換アクション（見つからなかったらnull）
        /// </summary>
        public Func<object, object, bool> InTryConvertAction { get; set; }

        /// <summary>
        /// Excel入力時の変換アクション（見つからなかったらnull）
        /// </summary>
        public Func<object, object> InConvertAction { get; set; }

        /// <summary>
        /// Excel出力時の変換アクションの名前
        /// </summary>
        /// <remarks>指定された場合はTryConvertメソッドのアクションの名前</remarks>
        public string OutConvert { get; set; }

        /// <summary>
        /// Excel出力時の変換アクション（見つからなかったらnull）
        /// </summary>
        public Func<object, object, bool> OutTryConvertAction { get; set; }

        /// <summary>
        /// Excel出力時の変換アクション（見つからなかったらnull）
        /// </summary>
        public Func<object, object> OutConvertAction { get; set; }

        /// <summary>
        /// Excel出力時に参照する別データのExcelのブック名
        /// </summary>
        public string MapBookName { get; set; }

        /// <summary>
        /// Excel出力時に参照する別データのExcelのシート名
        /// </summary>
        public string MapSheetName { get; set; }

        /// <summary>
        /// Excel出力時に参照する別データのExcelのキー列番号
        /// </summary>
        public int? MapKeyColumn { get; set; }

        /// <summary>
        /// Excel出力時に参照する別データのExcelの値列番号
        /// </summary>
        public int? MapValueColumn { get; set; }

        /// <summary>
        /// Excel出力時に参照する別データのExcelの読み込み開始行
        /// </summary>
        public int? MapStartRow { get; set; }

        /// <summary>
        /// Excel出力時に参照する別データのExcelの読み込み終了行
        /// </summary>
        public int? MapEndRow { get; set; }

        /// <summary>
        /// Excel出力時に参照する別データのExcelの行ずれ数
        /// </summary>
        public int? MapRowIncliment { get; set; }

        /// <summary>
        /// Excel出力時に参照する別データのキーと値CSV
        /// </summary>
        public string MappingCSV { get; set; }

        /// <summary>
        /// Excel出力時に参照する別データのキーと値の辞書
        /// </summary>
        public Dictionary<string, string> Mapping { get; set; }

        #endregion
    }
}
