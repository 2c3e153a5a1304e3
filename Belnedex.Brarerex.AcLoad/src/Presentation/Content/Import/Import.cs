/*
 * View model for the import dialog. It holds two user choices: whether the source is old-version
 * data, and the path of the file to import. Every change raises PropertyChanged so that bound
 * controls refresh. Note is derived from both values and has no storage of its own: it stays empty
 * until a non-blank path is set, then shows one of two fixed multi-line explanations depending on
 * the mode. Switching the mode clears the path, so a file picked for one kind of import is not
 * carried over to the other.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

using Belnedex.Brarerex.AcLoad.Common;






namespace Belnedex.Brarerex.AcLoad.Presentation.Content.Import
{
    public class Import : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts as an empty string, so Note shows nothing until a file has been chosen.
        /// </summary>
        private string importFilePath = "";
        private bool isOldData = false;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no argument, the compiler passes the calling property's name, so setters only pass
        /// a name explicitly for the computed Note.
        /// </summary>
        private void notifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public Import()
        {
        }

        public bool IsOldData
        {
            get { return isOldData; }
            set
            {
                // Re-setting the same mode does nothing, so the chosen path is not wiped when a
                // radio button is clicked again.
                if (isOldData == value)
                {
                    return;
                }

                isOldData = value;
                notifyPropertyChanged();

                // Goes through the property rather than the field, so a non-empty path also raises
                // its own change notification.
                ImportFilePath = "";
                // Note depends on the mode as well as the path, so bindings must re-read it after
                // the mode changes.
                notifyPropertyChanged(nameof(Note));
            }
        }

        public string ImportFilePath
        {
            get { return importFilePath; }
            set
            {
                if (importFilePath == value)
                {
                    return;
                }
                
                importFilePath = value;
                notifyPropertyChanged();

                // Note reads importFilePath on each get, so it must be re-announced whenever the
                // path changes.
                notifyPropertyChanged(nameof(Note));
            }
        }


        public string ConvertRadioButtonTitle
        {
            get
            {
                // Built from Constant values on each read, so the label follows whatever the old
                // year and version are set to.
                string rst = "旧バージョン(" + Constant.OldAppYear + "版 Ver." + Constant.OldAppVersion + ")のプログラムで作成したデータ";

                return rst;
            }
        }

        public string ConvertInfomation
        {
            get
            {
                string rst = "　　※" + Constant.OldAppYear + "版(Ver." + Constant.OldAppVersion +")より前のバージョンで作成したデータはサポートしておりません。";
                return rst;
            }
        }

        public string Note
        {
            get
            {
                // A null, "" or whitespace-only path such as "  " yields an empty note, in either
                // mode.
                if (string.IsNullOrWhiteSpace(importFilePath))
                {
                    return "";
                }

                // In old-data mode, the note lists the categories whose values will be replaced
                // with current-year data.
                if (IsOldData)
                {
                    return
                        "以下は" + Constant.AppYear + "のデータに更新されます。" + System.Environment.NewLine +
                        "設計用屋外条件" + System.Environment.NewLine +
                        "実効温度差ETD" + System.Environment.NewLine +
                        "設計用屋内条件" + System.Environment.NewLine +
                        "照明器具の消費電力" + System.Environment.NewLine +
                        "事務機器、OA機器の消費電力\u3000「一般事務室」→「会議室、上級室等」" + System.Environment.NewLine +
                        "                            \u3000\u3000\u3000\u3000\u3000\u3000「OA化を考慮した事務室」→「一般事務室」" + System.Environment.NewLine +
                        "非空調隣室温度\u3000\u3000\u3000\u3000\u3000\u3000\u3000   \u3000「事務室/倉庫ほか」を利用している場合、手入力データとして追加";
                }

                // In merge mode, the note gives, per category, the key used to find an existing
                // entry; an entry is added only when no match is found.
                return
                    "設計用屋内条件: \t\t<室名> で検索し、存在しない場合に追加" + System.Environment.NewLine +
                    "照明器具の消費電力:\t<室名> で検索し、存在しない場合に追加" + System.Environment.NewLine +
                    "人体発熱量: \t \t<室名＋室温> で検索し、存在しない場合に追加" + System.Environment.NewLine +
                    "事務機器、OA機器の消費電力: <室名> で検索し、存在しない場合に追加" + System.Environment.NewLine +
                    "非空調隣室温度: \t \t<非空調室名> で検索し、存在しない場合に追加" + System.Environment.NewLine +
                    "ガラス種類: \t \t<番号> で検索し、存在しない場合に追加" + System.Environment.NewLine +
                    "構造体材料: \t \t<番号> で検索し、存在しない場合に追加" + System.Environment.NewLine +
                    "ひさし: \t\t \t<記号> で検索し、存在しない場合に追加" + System.Environment.NewLine +
                    "窓ガラス・構造体: \t\t<記号> で検索し、存在しない場合に追加" + System.Environment.NewLine +
                    "室: \t\t \t<室番号＋室名＋階> で検索し、存在しない場合に追加" + System.Environment.NewLine +
                    "系統: \t\t \t<系統名> で検索し、同じ階層に存在しない場合に追加" ;
            }

            // Assignments are ignored; the text is always recomputed from the path and the mode.
            set {}
        }

    }
}
