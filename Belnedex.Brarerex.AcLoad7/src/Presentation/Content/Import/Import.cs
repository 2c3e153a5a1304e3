/*
 * View model for the import dialog. It holds two pieces of state: whether old-version data or
 * shared-input data is being imported, and the chosen file path. Switching the mode clears the
 * path. The Note text is derived from both the mode and the path, so it is re-announced whenever
 * either one changes. The two title strings are built from the Constant values on each read.
 */
using Belnedex.Brarerex.AcLoad7.Common;
using AlriDex.Common;
using AlriDex.WPF;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;


namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.Import{
    /// <summary>
    /// データインポート
    /// </summary>
    public class Import : INotifyPropertyChanged{

        #region イベント

        /// <summary>
        /// INotify
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region 非公開メソッド

        /// <summary>
        /// プロパティチェンジャー
        /// </summary>
        /// <param name="propertyName"></param>
        private void notifyPropertyChanged([CallerMemberName] string propertyName = "") => this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        #endregion

        #region プロパティ

        /// <summary>
        /// 旧バージョンインポートをするか
        /// </summary>
        public bool IsOldData {get
            {
                return this.isOldData;
            }
            set
            {
                // 変更がない場合はなにもしない
                if (this.isOldData == value) return;
                this.isOldData = value;

                // プロパティの変更通知を送信する
                this.notifyPropertyChanged(nameof(this.IsOldData));
                // Clearing the path keeps a file picked for the other mode from being carried
                // over. The window checks the file extension separately for each mode.
                this.ImportFilePath = "";
                // This notification is raised even when the path was already empty, because the
                // ImportFilePath setter then returns early and raises nothing.
                this.notifyPropertyChanged(nameof(this.Note));
            }
        }

        /// <summary>
        /// インポートファイルパス
        /// </summary>
        public string ImportFilePath {
            get
            {
                return this.importFilePath;
            }
            set
            {
                // Assigning the same string again raises no notifications. The field starts as "",
                // so assigning "" before any file is chosen is a no-op.
                if (this.importFilePath == value) return;
                this.importFilePath = value;

                this.notifyPropertyChanged(nameof(this.ImportFilePath));
                // Note is computed from the path, so bound views must be told to re-read it
                // whenever the path changes.
                this.notifyPropertyChanged(nameof(this.Note));
            }
        }

        /// <summary>
        /// 旧バージョンラジオボタンタイトル
        /// </summary>
        public string ConvertRadioButtonTitle => $"旧バージョン({Constant.OldAppYear}版 Ver.{Constant.OldAppVersion})のプログラムで作成したデータ";

        /// <summary>
        /// 旧バージョンインポートの補足情報
        /// </summary>
        public string ConvertInfomation => "\u3000\u3000※" + Constant.OldAppYear + "版(Ver." + Constant.OldAppVersion + ")より前のバージョンで作成したデータはサポートしておりません。";

        /// <summary>
        /// ファイルインポートの注釈
        /// </summary>
        public string Note
        {
            get
            {
                // With no file chosen (null, empty or whitespace), the note is blank in both
                // modes.
                if (string.IsNullOrWhiteSpace(this.importFilePath)) return "";
                
                // In old-data mode the note lists the categories that will be replaced with
                // current-year data, plus the wall-type conversion rule.
                if (this.IsOldData)
                {
                    return
                      $"以下は{Constant.AppYear}のデータに更新されます。{Environment.NewLine}" +
                      $"設計用屋外条件{Environment.NewLine}" +
                      $"ガラス面標準日射熱取得IG{Environment.NewLine}" +

                      $"太陽高度、太陽方位{Environment.NewLine}" +
                      $"見掛けの太陽高度と方位角{Environment.NewLine}" +
                      $"実効温度差ETD{Environment.NewLine}" +

                      $"暖房設計用地中温度{Environment.NewLine}" +
                      "窓ガラス・構造体\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000外壁、屋根、ピロティ床に壁タイプⅠを使用している場合" + Environment.NewLine +
                    $"                            \u3000\u3000\u3000\u3000→壁タイプⅡに変更";

                }

                // In shared-input mode each category is matched by the key shown in angle brackets
                // and added only when missing. Systems are matched within the same level.
                return
                    $"設計用屋内条件: \t\t<室名> で検索し、存在しない場合に追加{Environment.NewLine}" +
                    $"照明器具の消費電力:\t<室名> で検索し、存在しない場合に追加{Environment.NewLine}" +
                    $"人体発熱量: \t \t<室名＋室温> で検索し、存在しない場合に追加{Environment.NewLine}" +
                    $"事務機器、OA機器の消費電力: <室名> で検索し、存在しない場合に追加{Environment.NewLine}" +
                    $"非空調隣室温度: \t \t<非空調室名> で検索し、存在しない場合に追加{Environment.NewLine}" +
                    $"ガラス種類: \t \t<番号> で検索し、存在しない場合に追加{Environment.NewLine}" +
                    $"構造体材料: \t \t<番号> で検索し、存在しない場合に追加{Environment.NewLine}" +
                    $"ひさし: \t\t \t<記号> で検索し、存在しない場合に追加{Environment.NewLine}" +
                    $"窓ガラス・構造体: \t\t<記号> で検索し、存在しない場合に追加{Environment.NewLine}" +
                    $"室: \t\t \t<室番号＋室名＋階> で検索し、存在しない場合に追加{Environment.NewLine}" +
                    $"系統: \t\t \t<系統名> で検索し、同じ階層に存在しない場合に追加";

            }
            // Assignments are discarded. The value is always recomputed from the current mode and
            // path.
            set
            {
            }
        }


        #endregion

        #region フィールド
        // 旧データかどうか
        private bool isOldData;

        // インポートファイルパス
        private string importFilePath = "";

        #endregion
    }
}
