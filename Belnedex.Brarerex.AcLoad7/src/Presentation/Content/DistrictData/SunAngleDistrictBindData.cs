/*
 * Carries the sun altitude and azimuth table and the row picked in the view, raising
 * PropertyChanged when either is replaced by a different object. The selection setter asks the
 * window manager for its status and ignores a null while that status is Changing or Selecting, so
 * the earlier pick is retained. IDs come from a static counter that every instance of this class
 * shares.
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
    public class SunAngleDistrictBindData : INotifyPropertyChanged
    {
        #region プロパティ変更通知
        public event PropertyChangedEventHandler PropertyChanged;
        void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region ID生成記憶用クラス変数
        /// <summary>
        /// This is one sequence for the whole class, independent of the counters in the other bind
        /// data classes.
        /// </summary>
        private static int maxID = 1000;
        #endregion

        /// <summary>
        /// ID生成
        /// </summary>
        /// <returns></returns>
        static public int NewID()
        {
            // Returns the current value and then increments it: with maxID at 1000, the result is
            // 1000 and the next result is 1001.
            return maxID++;
        }

        /// <summary>
        /// ID初期化（仮設用へ）
        /// </summary>
        /// <param name="id"></param>
        static public void InitID(int id = 1000)
        {
            // Resets the sequence; InitID(2000) makes the next NewID return 2000.
            maxID = id;
        }

        #region 太陽高度・方位角テーブル
        ObservableCollection<SunAngleDistrict> sunAngleDistrictItemsSource { get; set; }
        /// <summary>
        /// プロパティ 太陽高度・方位角テーブル 取得/設定
        /// </summary>
        [DataMember]
        public ObservableCollection<SunAngleDistrict> SunAngleDistrictItemsSource
        {
            get
            {
                return this.sunAngleDistrictItemsSource;
            }
            set
            {
                // No notification is raised when the same collection instance is assigned again.
                if (value != this.sunAngleDistrictItemsSource)
                {
                    this.sunAngleDistrictItemsSource = value;
                    NotifyPropertyChanged("SunAngleDistrictItemsSource");
                }
            }
        }
        SunAngleDistrict sunAngleDistrictSelectedItem { get; set; }
        /// <summary>
        /// プロパティ 太陽高度・方位角テーブル（選択） 取得/設定
        /// </summary>
        [DataMember]
        public SunAngleDistrict SunAngleDistrictSelectedItem
        {
            get
            {
                return this.sunAngleDistrictSelectedItem;
            }
            set
            {
                if (value != this.sunAngleDistrictSelectedItem)
                {
                    if (value == null)
                    {
                        // Only a null is screened here. Any non-null row is stored regardless of
                        // the window status.
                        if (WM.Status == WindowStatus.Changing || WM.Status == WindowStatus.Selecting) return;
                    }
                    this.sunAngleDistrictSelectedItem = value;
                    NotifyPropertyChanged("SunAngleDistrictSelectedItem");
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
