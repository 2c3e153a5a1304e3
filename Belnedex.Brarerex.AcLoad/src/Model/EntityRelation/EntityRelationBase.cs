using System;
using System.Collections.Generic;

namespace Belnedex.Brarerex.AcLoad.Model.EntityRelation
{
    /// <summary>
    /// エンティティリレーション用定義ベースクラス
    /// </summary>
    public abstract class EntityRelationBase
    {        
        /// <summary>
        /// リレーションを定義を読み込む
        /// </summary>
        public abstract void LoadDefinition();

        /// <summary>
        /// エンティティから定義を生成する
        /// </summary>
        public abstract void LoadEntity();

        /// <summary>
        /// Excel出力専用エンティティから定義を生成する
        /// </summary>
        public abstract void LoadExportEntity();

        #region プロパティー

        /// <summary>
        /// 元定義を保持するファイルのパス
        /// </summary>
        public string DefinitionPath { get; set; }

        /// <summary>
        /// 元エンティティを保持するファイルのパス
        /// </summary>
        public string EntitySourcePath { get; set; }

        /// <summary>
        /// Excel列番号辞書
        /// </summary>
        public Dictionary<string, Dictionary<string, int>> ColumnNo { get; set; }

        /// <summary>
        /// 定義(ファイルに保存し、ユーザーによるリレーションの定義を記録)
        /// </summary>
        public List<RelationDefinition> Definitions { get; set; }

        /// <summary>
        /// リレーション対象エンティティオブジェクト
        /// </summary>
        public Object Entity { get; set; }

        #endregion
    }
}
