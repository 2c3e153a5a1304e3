/*
 * Code-behind for the import dialog. It binds a new Import view model and wires the two buttons.
 * Browse opens a file picker whose title and extension filter follow the selected mode, and stores
 * the chosen path back into the view model. Import checks the extension, checks that the file
 * exists, and checks that the file can be opened. Only after these checks does it hand the path to
 * ImportManager, either to convert old data or to merge, and the result becomes the window's
 * DialogResult. Each failed check shows an error box and returns, leaving the dialog open so the
 * user can pick another file.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using log4net;
using Belnedex.Brarerex.AcLoad.Common;

using Belnedex.Brarerex.AcLoad.Model.Logic.Data.Input.Old;
using Belnedex.Brarerex.AcLoad.Model.Logic.IO.Import;
using Belnedex.Brarerex.AcLoad.Model.Logic.Data.Output;








namespace Belnedex.Brarerex.AcLoad.Presentation.Content.Import
{
    public partial class ImportWindow : Window
    {
        private ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public ImportWindow()
        {
            logger.Info(AlriDex.Common.LogUtility.GetStartLog());
            InitializeComponent();
            // Must follow InitializeComponent, because Init uses btnSearch and btnImport, which
            // are created from the XAML.
            Init();
            logger.Info(AlriDex.Common.LogUtility.GetEndLog());
        }

        public void Init()
        {
            logger.Info(AlriDex.Common.LogUtility.GetStartLog());

            this.DataContext = new Import();
            btnSearch.Click += btnSearch_Click;
            btnImport.Click += btnImport_Click;

            logger.Info(AlriDex.Common.LogUtility.GetEndLog());
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            Import d = this.DataContext as Import;
            // Does nothing if the DataContext has been replaced by something other than an Import.
            if (d == null) return;

            string Title = "";
            string fileName = "";
            string ext = "";

            // In old mode, the dialog title comes from the old-data radio button's label and the
            // filter uses AppExtension50; otherwise the merge radio button and AppExtension are
            // used.
            if (d.IsOldData)
            {
                Title = rdoOldData.Content?.ToString() + "ファイルの指定";
                fileName = Common.Constant.OldAppTitle + "ファイル";
                ext = Common.Constant.AppExtension50;
            }
            else
            {
                Title = rdoJoinData.Content?.ToString() + "ファイルの指定";
                fileName = Common.Constant.AppTitle + "ファイル";
                ext = Common.Constant.AppExtension;
            }

            string filePath = getFilePathAndshowDialog(Title, fileName, ext, d.ImportFilePath);

            // Cancelling returns "", so the previously chosen path and its note are kept.
            if(string.IsNullOrWhiteSpace(filePath))
            {
                return;
            }

            d.ImportFilePath = filePath;
        }

        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            logger.Info(AlriDex.Common.LogUtility.GetStartLog());

            Import d = this.DataContext as Import;
            if (d == null)
            {
                logger.Info(AlriDex.Common.LogUtility.GetEndLog());
                return;
            }

            UpdateLayout();

            //ファイルの妥当性チェック
            try
            {
                // GetExtension includes the leading dot, so "D:\x\a.dat" gives ".dat", and an
                // empty path gives "". The != comparison is case-sensitive, so ".DAT" does not
                // match ".dat".
                string Ext = Path.GetExtension(d.ImportFilePath);
                if (d.IsOldData)
                {
                    if (Ext != Constant.AppExtension50)
                    {
                        string errmsg = "'" + d.ImportFilePath + "' は旧バージョン(Ver." + Constant.OldAppVersion + ")で作成したファイルではありません。";

                        MessageBox.Show(errmsg, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                        logger.Debug(errmsg + " " + AlriDex.Common.ReflectionUtility.GetCurrentMethodName(1));
                        logger.Info(AlriDex.Common.LogUtility.GetEndLog());
                        return;

                    }
                }
                else
                {
                    if (Ext != Constant.AppExtension)
                    {
                        string errmsg = "'" + d.ImportFilePath + "' は" + Constant.AppTitle + "で作成したファイルではありません。";

                        MessageBox.Show(errmsg, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                        logger.Debug(errmsg + " " + AlriDex.Common.ReflectionUtility.GetCurrentMethodName(1));
                        logger.Info(AlriDex.Common.LogUtility.GetEndLog());
                        return;
                    }
                }

                //パス指定の妥当性チェック
                if (!File.Exists(d.ImportFilePath))
                {
                    string errmsg = d.ImportFilePath + "は見つかりません。";

                    MessageBox.Show(errmsg, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                    logger.Debug(errmsg + " " + AlriDex.Common.ReflectionUtility.GetCurrentMethodName(1));
                    logger.Info(AlriDex.Common.LogUtility.GetEndLog());
                    return;
                }

                // Opening and immediately disposing a reader proves the file can be opened for
                // reading; any exception goes to the catch below.
                using (StreamReader rd = new StreamReader(d.ImportFilePath))
                {
                }
            }
            catch (Exception ex)
            {
                // Every exception from the checks is reported with the same not-found text, with
                // the exception itself passed to ShowErrorMessage.
                string errmsg = d.ImportFilePath + "は見つかりません。";
                AppWindowManager.ShowErrorMessage(ex, errmsg);
                logger.Info(AlriDex.Common.LogUtility.GetEndLog());
                return;
            }

            //コンバート
            if (d.IsOldData)
            {
                // Reached only when all checks pass. The bool? result of the import becomes the
                // DialogResult.
                DialogResult = ImportManager.ImportOldData(this, d.ImportFilePath);
            }
            else
            {
                DialogResult = ImportManager.CombiningData(this, d.ImportFilePath);
            }

            logger.Info(AlriDex.Common.LogUtility.GetEndLog());
        }

        /// <summary>
        /// Returns the full path the user picked, or "" if the dialog was cancelled.
        /// </summary>
        private string getFilePathAndshowDialog(string title = "", string fileName = "", string extension = "", string defaultFile = "")
        {
            // ファイル選択ダイアログを表示
            Microsoft.Win32.OpenFileDialog sfd = new Microsoft.Win32.OpenFileDialog();
            sfd.Title = title;
            sfd.FilterIndex = 1;

            if (fileName != "" || extension != "")
            {
                sfd.Filter = fileName + "　(*" + extension + ")|*" + extension + "|すべてのファイル　(*.*)|*.*";
            }
            else
            {
                sfd.Filter = "すべてのファイル　(*.*)|*.*";
            }

            //前回ファイルパス
            if (string.IsNullOrWhiteSpace(defaultFile))
            {
                sfd.InitialDirectory = PresentationUtility.GetCurrentDocumentFolder();
            }
            else
            {
                sfd.FileName = defaultFile;
            }

            // Restores the process's current directory after the dialog closes, so browsing does
            // not change relative-path lookups.
            sfd.RestoreDirectory = true;
            // ShowDialog returns bool?, and both false and null fall through to the empty result.
            if (sfd.ShowDialog() == true)
            {
                return sfd.FileName;
            }

            return "";
        }
    }
}
