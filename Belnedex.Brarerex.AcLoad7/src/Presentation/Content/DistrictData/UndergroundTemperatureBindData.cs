/*
 * Supplies the underground temperature data rows and the row selected in the view to WPF bindings,
 * announcing a change whenever a different collection or row is assigned. The selection setter
 * consults the window manager: a null that arrives while its status is Changing or Selecting is
 * discarded, and the current row remains selected. A static counter, reset by InitID and advanced
 * by NewID, yields sequential IDs for this class.
 */
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using AlriDex.WPF;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Web.Script.Serialization;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.DistrictData
{
    public class UndergroundTemperatureBindData : INotifyPropertyChanged
    {
        #region プロパティ変更通知
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The name is supplied explicitly at each call, so renaming a property also requires
        /// updating its string.
        /// </summary>
        void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region ID生成記憶用クラス変数
        /// <summary>
        /// The counter is shared by every instance of this class and starts at 1000.
        /// </summary>
        private static int maxID = 1000;
        #endregion

        /// <summary>
        /// ID生成
        /// </summary>
        /// <returns></returns>
        static public int NewID()
        {
            // The value is read before the increment: the first call returns 1000 and the second
            // returns 1001.
            return maxID++;
        }

        /// <summary>
        /// ID初期化（仮設用へ）
        /// </summary>
        /// <param name="id"></param>
        static public void InitID(int id = 1000)
        {
            // This call sets the next ID to be issued; omitting the argument sets it to 1000.
            maxID = id;
        }

        #region 地中温度データ
        ObservableCollection<UndergroundTemperature> undergroundTemperatureItemsSource { get; set; }
        /// <summary>
        /// プロパティ 地中温度データ 取得/設定
        /// </summary>
        [DataMember]
        public ObservableCollection<UndergroundTemperature> UndergroundTemperatureItemsSource
        {
            get
            {
                return this.undergroundTemperatureItemsSource;
            }
            set
            {
                // The check is on the reference, so only a genuinely different collection reaches
                // the view as a change.
                if (value != this.undergroundTemperatureItemsSource)
                {
                    this.undergroundTemperatureItemsSource = value;
                    NotifyPropertyChanged("UndergroundTemperatureItemsSource");
                }
            }
        }
        UndergroundTemperature undergroundTemperatureSelectedItem { get; set; }
        /// <summary>
        /// プロパティ 地中温度データ（選択） 取得/設定
        /// </summary>
        [DataMember]
        public UndergroundTemperature UndergroundTemperatureSelectedItem
        {
            get
            {
                return this.undergroundTemperatureSelectedItem;
            }
            set
            {
                if (value != this.undergroundTemperatureSelectedItem)
                {
                    if (value == null)
                    {
                        // During Changing or Selecting, a null leaves the field untouched and
                        // raises nothing; at other times, a null clears the selection.
                        if (WM.Status == WindowStatus.Changing || WM.Status == WindowStatus.Selecting) return;
                    }
                    this.undergroundTemperatureSelectedItem = value;
                    NotifyPropertyChanged("UndergroundTemperatureSelectedItem");
                }
            }
        }
        #endregion

        #region 表示制御に関する要素
        /// <summary>
        /// プロパティ ウインドウ状態遷移管理 取得/設定
        /// </summary>
        [ScriptIgnore]
        [IgnoreDataMember]
        public AppWindowManager WM => AppWindowManager.Get("");

        #endregion


    }
}
