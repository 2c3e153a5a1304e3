/*
 * Supplies a list of developer test commands, each a GenericCommand whose can-execute delegate
 * returns true, paired by GetTestCommands with a key and a Japanese description. The actions
 * export master data to JSON, compare 28 °C ETD rows with 26 °C rows, append presets from a JSON
 * file to user data, probe whether a fixed file opens exclusively, close a held stream, report a
 * flag and delete a temp folder. They share static state: the DocumentManager taken at type
 * initialisation, the stream field, IsReadOnly and the temp folder path.
 */
using AlriDex.WPF;
using System;
using System.Collections.Generic;
using System.IO;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Input;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Presentation;
using Belnedex.Brarerex.AcLoad7.Presentation.Content;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using AlriDex.Common;

namespace Belnedex.Brarerex.AcLoad7.Common
{
    public static class TestCommands
    {
        /// <summary>
        /// Key repeats the command property's name, Name is a Japanese description and Command is
        /// the shared static instance.
        /// </summary>
        public class TestCommand
        {
            public string Key { get; set; }
            public string Name { get; set; }
            public ICommand Command { get; set; }
        }

        #region ExportMasterJson

        public static ICommand ExportMasterJson { get; } = new GenericCommand(
            () => { return true; },
            exportMasterJsonExecute
        );

        /// <summary>
        /// Resolved once, when the class is first used. The export and ETD commands read its
        /// MasterData only when they run, so they see whatever master data the manager holds at
        /// that moment.
        /// </summary>
        private static DocumentManager dm = DocumentManager.Get("");

        private static void exportMasterJsonExecute()
        {
            // The name carries only the date in yyMMdd form, and WriteAllText replaces an existing
            // file, so a second export on the same day overwrites the first. The folder is the
            // process's current directory.
            var fileBasePath = Path.Combine(Environment.CurrentDirectory, "AlmMaster_" + DateTime.Now.ToString("yyMMdd"));
            var srcPath = fileBasePath + ".json";

            System.IO.File.WriteAllText(srcPath,
                Belnedex.CommonEntity.EntityBase.SerializeJson(dm.MasterData, null));
        }

        #endregion

        #region ETDCheck

        public static ICommand ETDCheck { get; } = new GenericCommand(
            () => { return true; },
            etdCheckExecute
        );

        private static void etdCheckExecute()
        {
            var data = dm.MasterData.Etds.FindAll(x => x.RoomTemp == ETDRoomTempType.室温26);

            var data28 = dm.MasterData.Etds.FindAll(x => x.RoomTemp == ETDRoomTempType.室温28);

            bool is_valid = true;
            foreach (var item in data)
            {
                // Rows pair up by district, wall type and direction. A 26 °C row with no 28 °C
                // partner ends the check after its error box.
                var item28 = data28.Find(x => x.DistrictID == item.DistrictID && x.WallType == item.WallType && x.Direction == item.Direction);
                if (item28 == null)
                {
                    MessageBoxUtility.ErrorMessageBox("28℃データが見つかりません", Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                    break;
                }

                // Each 28 °C value must equal the 26 °C value minus 2, floored at 0. For example,
                // At09 5.0 expects 3.0, while 1.5 gives -0.5 and so expects 0.
                decimal correct;
                correct = item.At09.Value - 2;
                correct = correct < 0 ? 0 : correct;
                // item28's values are compared as nullables, so a null 28 °C value never matches.
                is_valid &= item28.At09 == correct;

                correct = item.At12.Value - 2;
                correct = correct < 0 ? 0 : correct;
                is_valid &= item28.At12 == correct;

                correct = item.At14.Value - 2;
                correct = correct < 0 ? 0 : correct;
                is_valid &= item28.At14 == correct;

                correct = item.At16.Value - 2;
                correct = correct < 0 ? 0 : correct;
                is_valid &= item28.At16 == correct;

                // is_valid is only ever cleared, so the first row whose four hours do not all
                // match ends the loop, and the box reports that row's district, wall type and
                // direction.
                if (is_valid == false)
                {
                    MessageBoxUtility.ErrorMessageBox(string.Concat("28℃データが間違っています", Environment.NewLine
                        , "地区ID：", item28.DistrictID, Environment.NewLine
                        , "壁タイプ：", item28.WallType, Environment.NewLine
                        , "方位ID：", item28.Direction), "中断", MessageBoxButton.OK, MessageBoxImage.Hand);
                    break;
                }
            }

            if (is_valid)
            {
                MessageBoxUtility.MessageBox("28℃データは全て正しいです！！", "Congratulations!!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        #endregion

        public static ICommand AddBrarerexPreset { get; } = new GenericCommand(() => { return true; }, addBrarerexPresetExecute);

        private static void addBrarerexPresetExecute()
        {
            // InitialDirectory falls back to the current document folder only when ImportDirectory
            // is null, not when it is empty.
            var ofd = new Microsoft.Win32.OpenFileDialog()
            {
                Title = "STABRO用プリセットデータの選択",
                InitialDirectory = BindManager.Get("").ImportDirectory ?? PresentationUtility.GetCurrentDocumentFolder(),
                DefaultExt = ".json",
                Filter = "jsonファイル (*.json)|*.json",
                FilterIndex = 0
            };

            // ShowDialog returns bool?, so comparing with true treats both false and null as no
            // selection.
            if (ofd.ShowDialog() != true)
            {
                return;
            }

            using (StreamReader sr = new StreamReader(ofd.FileName))
            {
                var js_str = sr.ReadToEnd();
                var js = new JavaScriptSerializer();
                // Both limits are raised to int.MaxValue so that large or deeply nested preset
                // files do not exceed JavaScriptSerializer's default length and depth limits and
                // throw.
                js.MaxJsonLength = int.MaxValue;
                js.RecursionLimit = int.MaxValue;
                var presetList = js.Deserialize<List<TextDataImportPreset>>(js_str);

                foreach (var preset in presetList)
                {
                    // A fresh Uid per preset means importing the same file twice adds second
                    // copies with different Uids rather than replacing the first.
                    preset.Uid = Guid.NewGuid();
                    BindManager.Get("").UserData.TextDataImportPresetContainer.Items.Add(preset);
                }
            }
        }

        #region StartBrarerexByVb

        private static bool startBrarerex(string path)
        {
            return true;
        }
        #endregion

        #region check

        public static ICommand CheckFileReadWrite { get; } = new GenericCommand(
            () => { return true; }, checkFileReadWriteExecute);

        private static FileStream fsBrarerex = null;

        private static FileStream fsText = null;

        private static void checkFileReadWriteExecute()
        {
            string brarerexPath = @"\\fileserver.example\share\User\user01\R6のサンプルデータ.issal7";       
            

            if (File.Exists(brarerexPath))
            {
                if (IsCanOpenReadWriteMode(brarerexPath))
                {
                    AlriDex.Common.MessageBoxUtility.MessageBox("STABROはリードライトモードで開けます", "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else
                {
                    AlriDex.Common.MessageBoxUtility.MessageBox("STABROはリードライトモードで開けません", "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            else
            {
                AlriDex.Common.MessageBoxUtility.MessageBox("ファイルが見つかりません", "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        #endregion

        #region file stream command(set file stream)
        public static ICommand SetFileShareReadWrite { get; } = new GenericCommand(
            () => { return true; }, setFileShareReadWriteExecute);

        private static bool IsReadOnly = false;

        private static void setFileShareReadWriteExecute()
        {
            string brarerexPath = @"\\fileserver.example\share\User\user01\R6のサンプルデータ.issal7";

            if (File.Exists(brarerexPath))
            {
                try
                {
                    IsReadOnly = false;
                    // The null-conditional call does nothing when no stream is held. The catch
                    // repeats the same reset and close with a different message.
                    fsBrarerex?.Close();
                    AlriDex.Common.MessageBoxUtility.MessageBox("STABROファイルのストリームを解除しました。", "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                catch 
                {
                    IsReadOnly = false;
                    fsBrarerex?.Close();
                    AlriDex.Common.MessageBoxUtility.MessageBox("例外発生：STABROファイルのストリームを解除しました。", "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            else
            {
                AlriDex.Common.MessageBoxUtility.MessageBox("指定されたファイルが存在しません。", "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }
        }
        #endregion

        #region check file readonly

        public static ICommand CheckFileReadOnly { get; } = new GenericCommand(
            () => { return true; }, checkFileReadOnlyExecute);

        private static void checkFileReadOnlyExecute()
        {
            if (IsReadOnly)
            {
                AlriDex.Common.MessageBoxUtility.MessageBox("テンポラリファイルは読み取り専用にしましょう", "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                AlriDex.Common.MessageBoxUtility.MessageBox("テンポラリファイルは読み取り専用にしなくていいです", "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }
        #endregion

        #region DeleteTempFolder
        private static string TempFolderPath = string.Empty;
        public static ICommand DeleteTempFolder { get; } = new GenericCommand(
            () => { return true; }, deleteTempFolderExecute);


        private static void deleteTempFolderExecute()
        {

            try
            {
                // Deletes recursively, including files and subfolders. Any failure is shown in one
                // generic message box rather than thrown.
                Directory.Delete(TempFolderPath, true);
            }
            catch (Exception)
            {
                AlriDex.Common.MessageBoxUtility.MessageBox("テンポラリフォルダ削除失敗", "", MessageBoxButton.OK, MessageBoxImage.Asterisk);            
            }
               
        }
        #endregion

        private static bool IsCanOpenReadWriteMode(string filePath)
        {
            try
            {
                // Opening with ReadWrite and FileShare.None succeeds only when no other handle has
                // the file open and the caller may write to it. The using with an empty body
                // disposes the stream at once, so the probe leaves nothing open.
                using (FileStream fsBrarerex = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) ;
                return true;
            }
            catch (IOException ex)
            {
                // IOException covers a sharing violation from another open handle, and
                // UnauthorizedAccessException covers missing rights or a read-only file. Any other
                // exception propagates to the caller.
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        public static ICollection<TestCommand> GetTestCommands()
        {
            // Builds a new list on every call, though the Command objects in it are the same
            // static instances each time.
            return new List<TestCommand>()
            {
                new TestCommand() { Key="ExportMasterJson", Name="マスタJSON出力", Command=ExportMasterJson },
                new TestCommand() { Key="ETDCheck", Name="実効温度差ETD 28℃マスタチェック", Command=ETDCheck },
                new TestCommand() { Key="AddBrarerexPreset", Name="STABRO用プリセットデータをユーザーデータに追加", Command=AddBrarerexPreset },
                new TestCommand() { Key="CheckFileReadWrite", Name="ファイルがリードライトモードで開けるか確認", Command=CheckFileReadWrite },
                new TestCommand() { Key="SetFileShareReadWrite", Name="ストリームを解除", Command=SetFileShareReadWrite },
                new TestCommand() { Key="CheckFileReadOnly", Name="テンポラリファイルを読み取り専用にするか確認", Command=CheckFileReadOnly },
                new TestCommand() { Key="DeleteTempFolder", Name="テンポラリフォルダを削除", Command=DeleteTempFolder },

            };
        }

    }
}
