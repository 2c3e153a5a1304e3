/*
 * Holds the rows of the apparent sun altitude table and the row chosen in a WPF view, raising
 * PropertyChanged when either reference is replaced. The selection setter checks the window
 * manager's status. A null selection that arrives while the window is Changing or Selecting is
 * dropped, and the previous row stays selected. A static counter hands out sequential IDs shared
 * by every instance of this class.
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
    public class ApparentSunAngleDistrictBindData : INotifyPropertyChanged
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
        /// This counter is shared by all instances of this class only; each of the other bind data
        /// classes keeps its own counter.
        /// </summary>
        private static int maxID = 1000;
        #endregion

        /// <summary>
        /// ID生成
        /// </summary>
        /// <returns></returns>
        static public int NewID()
        {
            // Returns the current value and then increments it: after InitID(), successive calls
            // yield 1000, 1001, 1002.
            return maxID++;
        }

        /// <summary>
        /// ID初期化（仮設用へ）
        /// </summary>
        /// <param name="id"></param>
        static public void InitID(int id = 1000)
        {
            // Resets the counter so that the next NewID returns id; InitID(5) followed by NewID()
            // gives 5.
            maxID = id;
        }

        #region 見かけの太陽高度テーブル
        ObservableCollection<ApparentSunAngleDistrict> apparentSunAngleDistrictItemsSource { get; set; }
        /// <summary>
        /// プロパティ 見かけの太陽高度テーブル 取得/設定
        /// </summary>
        [DataMember]
        public ObservableCollection<ApparentSunAngleDistrict> ApparentSunAngleDistrictItemsSource
        {
            get
            {
                return this.apparentSunAngleDistrictItemsSource;
            }
            set
            {
                // The comparison is by reference, so reassigning the same collection raises
                // nothing, and edits inside it are reported by the collection itself.
                if (value != this.apparentSunAngleDistrictItemsSource)
                {
                    this.apparentSunAngleDistrictItemsSource = value;
                    NotifyPropertyChanged("ApparentSunAngleDistrictItemsSource");
                }
            }
        }
        ApparentSunAngleDistrict apparentSunAngleDistrictSelectedItem { get; set; }
        /// <summary>
        /// プロパティ 見かけの太陽高度テーブル（選択） 取得/設定
        /// </summary>
        [DataMember]
        public ApparentSunAngleDistrict ApparentSunAngleDistrictSelectedItem
        {
            get
            {
                return this.apparentSunAngleDistrictSelectedItem;
            }
            set
            {
                if (value != this.apparentSunAngleDistrictSelectedItem)
                {
                    if (value == null)
                    {
                        // A null during Changing or Selecting is discarded without notification,
                        // which keeps the stored selection; in any other status, null clears it.
                        if (WM.Status == WindowStatus.Changing || WM.Status == WindowStatus.Selecting) return;
                    }
                    this.apparentSunAngleDistrictSelectedItem = value;
                    NotifyPropertyChanged("ApparentSunAngleDistrictSelectedItem");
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
