/*
 * Dialog for choosing an import mode and file, then passing the import to ImportManager. Init
 * installs a fresh Import view model as DataContext and wires both buttons. The search button
 * opens a file dialog whose filter depends on the mode. The import button checks the file in
 * order: extension for the mode, existence, then openability. On any failure it shows a message
 * and returns, leaving the dialog open. Otherwise it stores ImportManager's result in
 * DialogResult.
 */
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.DesignCondition;
using AlriDex.Common;
using Belnedex.Brarerex.AcLoad7.Model.Logic.IO.Import;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using AlriDex.WPF;
using System.IO;
using System.Windows;
using System.Windows.Controls;


namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.Import{
    /// <summary>
    /// ImportWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ImportWindow : Window{

        /// <summary>
        /// ロガー
        /// </summary>
        private readonly AlriDex.Common.Logging.Microsoft.Extensions.Logging.ILogger logger
  = CustomLogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ImportWindow() {
            // InitializeComponent must come first because Init attaches handlers to the named
            // buttons it creates.
            this.InitializeComponent();

            this.Init();

            // ログ出力
            this.logger.LogInformation(LogUtility.GetEndLog("[起動]物件データのインポート"));

        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Init() {

            // Both click handlers read the view model back from DataContext, so replacing
            // DataContext elsewhere changes what they act on.
            this.DataContext = new Import();
            this.btnSearch.Click += this.btnSearch_Click;
            this.btnImport.Click += this.btnImport_Click;
        }

        /// <summary>
        /// 検索ボタンを押した場合に行う処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSearch_Click(object sender, RoutedEventArgs e){
            var vm = this.DataContext as Import;
            if (vm == null) return;

            string title = "", filter = "", ext = "";
            // The dialog title is built from the selected radio button's label, and the filter and
            // extension from the constants for that mode.
            if (vm.IsOldData)
            {
                title = this.rdoOldData.Content + "ファイルの指定";
                filter = Constant.OldAppTitle + "ファイル";
                ext = Constant.AppExtension60;
            }
            else
            {
                title = this.rdoJoinData.Content + "ファイルの指定";
                filter = Constant.AppTitle + "ファイル";
                ext = Constant.AppExtension;
            }
            // The current path is passed as the default so the dialog opens on the previously
            // chosen file.
            var filePath = this.getFilePathAndshowDialog(title,filter,ext, vm.ImportFilePath);
            // Cancelling returns "", which leaves the earlier path unchanged.
            if (string.IsNullOrWhiteSpace(filePath)) return;

            vm.ImportFilePath = filePath;
        }

        /// <summary>
        /// インポートボタンを押した場合に行うメソッド
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnImport_Click(object sender, RoutedEventArgs e){

            var vm = this.DataContext as Import;
            if (vm == null) return;

            // 入力値を確定
            this.UpdateLayout();
            
            // 入力値のチェック

            try { 
                // GetExtension includes the leading dot and returns "" for an empty path. The
                // comparison with the constant is exact string equality.
                var ext = Path.GetExtension(vm.ImportFilePath);
                if (vm.IsOldData)
                {
                    if (ext != Constant.AppExtension60){
                        var msg = $"'{vm.ImportFilePath}' は旧バージョン(Ver.{Constant.OldAppVersion})で作成したファイルではありません。";
                        MessageBox.Show(msg, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                        this.logger.LogDebug($"{msg} {ReflectionUtility.GetCurrentMethodName()}");
                        return;
                    }
                }
                else
                {
                if (ext != Constant.AppExtension){
                        var msg = $"'{vm.ImportFilePath}' は{Constant.AppTitle}で作成したファイルではありません。";
                        MessageBox.Show(msg, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                        this.logger.LogDebug($"{msg} {ReflectionUtility.GetCurrentMethodName()}");
                        return;
                    }
                }
                // Existence is checked only after the extension matches, so a wrong-extension path
                // reports the extension message even if it is also missing.
                if (!File.Exists(vm.ImportFilePath)) {
                    var msg = $"{vm.ImportFilePath}は見つかりません。";
                    MessageBox.Show(msg, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                    this.logger.LogDebug($"{msg} {ReflectionUtility.GetCurrentMethodName()}");
                    return;
                }

                // Opening and immediately disposing a reader makes an unreadable file throw here,
                // into the catch below, before any import work begins.
                using (var reader = new StreamReader(vm.ImportFilePath)) { }
            }
            catch (System.Exception ex) {
                // Every exception in the checks above is reported with the same not-found text,
                // together with the exception itself.
                var msg = $"{vm.ImportFilePath}は見つかりません。";
                AppWindowManager.ShowErrorMessage(ex, msg);
                this.logger.LogDebug($"{msg} {ReflectionUtility.GetCurrentMethodName()}");
                return;
            }

            if (vm.IsOldData)
            {
                // The import result becomes the dialog result that the window's opener receives.
                this.DialogResult = ImportManager.ImportOldData(this, vm.ImportFilePath);
                logger.LogInformation(LogUtility.GetEndLog($"[実行]旧データのインポート"));
            }
            else
            {
                this.DialogResult = ImportManager.CombiningData(this, vm.ImportFilePath);
                logger.LogInformation(LogUtility.GetEndLog($"[実行]入力分担データのインポート"));
            }
        }

        /// <summary>
        /// 共通ファイルダイアログ
        /// </summary>
        /// <param name="title"></param>
        /// <param name="fileName"></param>
        /// <param name="extension"></param>
        /// <param name="defaultFile"></param>
        /// <returns></returns>
        private string getFilePathAndshowDialog(string title = "", string fileName = "", string extension = "", string defaultFile = "") {

            // An open-file dialog is used, despite the variable name.
            var sfd = new Microsoft.Win32.OpenFileDialog();
            // タイトルを設定
            sfd.Title = title;

            // ファイルフィルターを設定
            sfd.FilterIndex = 1;
            if (fileName != "" || extension != "")
            {
                sfd.Filter = $"{fileName}\u3000(*{extension})|*{extension}|すべてのファイル\u3000(*.*)|*.*";
            }
            else
            {
                sfd.Filter = "すべてのファイル\u3000(*.*)|*.*";
            }

            // 保存場所を設定
            if (string.IsNullOrWhiteSpace(defaultFile))
            {
                // With no previous file, the dialog starts in the documents folder. Otherwise the
                // previous file name is preset and the initial directory is left alone.
                sfd.InitialDirectory = PresentationUtility.GetCurrentDocumentFolder();
            }
            else
            {
                sfd.FileName = defaultFile;
            }

            // ダイアログを表示し、OKボタンがクリックされたら
            sfd.RestoreDirectory = true;
            // ShowDialog returns bool?, so the pattern treats both null and false as cancel.
            var result = sfd.ShowDialog();
            if (result is true)
                return sfd.FileName; // 選んだファイルパスを返す
            
            // An empty string is the cancel signal that btnSearch_Click checks for.
            return "";
        }

        #endregion
    }
}
