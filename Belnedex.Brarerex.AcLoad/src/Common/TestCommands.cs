/*
 * Supplies developer test menu entries that act on the loaded master data. GetTestCommands builds
 * a fresh list of key, menu name and command for each call, and both commands can always execute.
 * One command writes the whole master data as JSON. The other checks every 26°C effective
 * temperature difference row against its 28°C counterpart. Both read master data through one
 * DocumentManager obtained with an empty key when the class is first used.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Belnedex.CommonEntity;
using Belnedex.Brarerex.AcLoad.Model;
using Belnedex.Brarerex.AcLoad6.Model;
using AlriDex.WPF;

namespace Belnedex.Brarerex.AcLoad.Common
{
    public static class TestCommands
    {
        /// <summary>
        /// Fetched once at type initialization and shared by both commands, which read MasterData
        /// only when they run.
        /// </summary>
        private static DocumentManager dm = DocumentManager.Get("");
        /// <summary>
        /// テストコマンド
        /// </summary>
        public class TestCommand
        {
            /// <summary>
            /// 引数Key
            /// </summary>
            public string Key { get; set; }

            /// <summary>
            /// メニュー表示名
            /// </summary>
            public string Name { get; set; }

            /// <summary>
            /// メニューコマンド
            /// </summary>
            public ICommand Command { get; set; }
        }

        /// <summary>
        /// テストコマンド一覧を取得する
        /// </summary>
        public static ICollection<TestCommand> GetTestCommands()
        {
            return new List<TestCommand>
            {
                new TestCommand { Key = "ExportMasterJson", Name = "マスタJSON出力", Command = ExportMasterJson },
                new TestCommand { Key = "ETDCheck", Name = "実効温度差ETD 28℃マスタチェック", Command = ETDCheck },
            };
        }

        /// <summary>
        /// マスタJSON出力
        /// </summary>
        public static ICommand ExportMasterJson { get; } = new GenericCommand(() => { return true; }, exportMasterJsonExecute);

        private static void exportMasterJsonExecute()
        {
            var ss = EntityBase.SerializeJson(dm.MasterData);
            // The yyMMdd name means a second export on the same day overwrites the first; the
            // folder is the current working directory, not necessarily the executable's.
            System.IO.File.WriteAllText(
                System.IO.Path.Combine(System.Environment.CurrentDirectory , $"AlmMaster_{System.DateTime.Now.ToString("yyMMdd")}.json"), ss);
        }

        /// <summary>
        /// 実効温度差ETD 28℃マスタチェック
        /// </summary>
        public static ICommand ETDCheck { get; } = new GenericCommand(() => { return true; }, etdCheckExecute);

        private static void etdCheckExecute()
        {
            var RT26 = dm.MasterData.Etds.FindAll(x => x.RoomTemp == ETDRoomTempType.Temp26);
            var RT28 = dm.MasterData.Etds.FindAll(x => x.RoomTemp == ETDRoomTempType.Temp28);

            var ret = true;

            // A row's counterpart is the first 28°C row with the same district, wall type and
            // direction.
            foreach(var RT26s in RT26)
            {
                var v28 = RT28.Find(x => x.DistrictID == RT26s.DistrictID &&
                                        x.WallType == RT26s.WallType &&
                                        x.Direction == RT26s.Direction );
                // A missing counterpart ends the whole check at once, with no success message.
                if(v28 is null)
                {
                    System.Windows.MessageBox.Show("28℃データが見つかりません", Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                var nextval = (decimal)0;
                
                // Each 28°C value must equal the 26°C value minus 2, floored at zero: 5 expects 3,
                // and 1 expects 0.
                nextval = System.Math.Max(RT26s.At09.Value - 2, 0);
                // The &= means that once any comparison fails, ret stays false.
                ret &= v28.At09 == nextval;
                nextval = System.Math.Max(RT26s.At12.Value - 2, 0);
                ret &= v28.At12 == nextval;
                nextval = System.Math.Max(RT26s.At14.Value - 2, 0);
                ret &= v28.At14 == nextval;
                nextval = System.Math.Max(RT26s.At16.Value - 2, 0);
                ret &= v28.At16 == nextval;

                if (!ret)
                {
                    System.Windows.MessageBox.Show("28℃データが間違っています" + "\r\n" + 
                                    "地区ID：" + v28.DistrictID.ToString() + "\r\n" +
                                    "壁タイプ：" + v28.WallType.ToString() + "\r\n" +
                                    "方位ID：" + v28.Direction.ToString(), "中断", MessageBoxButton.OK, MessageBoxImage.Error);
                    // Only the first mismatched row is reported.
                    break;
                }

            }
            // After the break ret is false, so the success message appears only when every row
            // matched.
            if(ret)
            {
                System.Windows.MessageBox.Show("28℃データは全て正しいです！！", "Congratulations!!", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
    }
}
